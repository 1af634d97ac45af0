/*
 * Reads and writes rows of the Account table. Every method builds SQL text with SqlString from
 * column names and values formatted by FieldValue, then runs it on the one Connection the
 * constructor took from ConnectionPool. Passing a transactionID ties that connection to an ID, and
 * Utilty begins, commits or rolls back a transaction for the same pool key and ID. The older
 * methods use AccountName, while the B-version methods use FullName and Email. Every GetPaging
 * overload reaches the private Paging, which builds an optional filter, counts the matching rows
 * and then fetches one page.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.AdminServer.DAL
{
    public class Account
	{
        /// <summary>
        /// Used by every method; its Type is passed to SqlString and FieldValue so the SQL text and
        /// literals follow that connection's dialect.
        /// </summary>
        Connection _connection;

		public Account()
		{
			_connection = ConnectionPool.GetConnection("hailiadminserver");
		}

        /// <summary>
        /// Use this constructor when the calls must run inside a transaction that Utilty opened
        /// with the same transactionID.
        /// </summary>
        public Account(int transactionID)
		{
			_connection = ConnectionPool.GetConnection("hailiadminserver", transactionID);
		}

		/// <summary>
		/// Inserts with AccountName as the login name. FullName and Email are not written by this
		/// overload.
		/// </summary>
		public void Add(string accountName, string accountPassword, DateTime createDate, bool isOpened, DateTime lastLoginDate, string lastLoginIP, string loginCode, int loginCount, int passwordErrorCount, DateTime passwordErrorDate)
		{
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[]{"AccountName","AccountPassword","CreateDate","IsOpened","LastLoginDate","LastLoginIP","LoginCode","LoginCount","PasswordErrorCount","PasswordErrorDate"};
            string[] values = new string[]{FieldValue.String(_connection.Type, accountName),FieldValue.String(_connection.Type, accountPassword),FieldValue.DateTime(_connection.Type, createDate),FieldValue.Bool(_connection.Type, isOpened),FieldValue.DateTime(_connection.Type, lastLoginDate),FieldValue.String(_connection.Type, lastLoginIP),FieldValue.String(_connection.Type, loginCode),FieldValue.Int(_connection.Type, loginCount),FieldValue.Int(_connection.Type, passwordErrorCount),FieldValue.DateTime(_connection.Type, passwordErrorDate)};
            string sql = SqlString.Insert(connectionType, tableName, names, values);
            _connection.Insert(sql);
		}

        public int Update(int id, string accountName)
        {
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[] { "AccountName" };
            string[] values = new string[] { FieldValue.String(_connection.Type, accountName) };
            // The row is chosen only by the ID condition, and the int returned is whatever
            // _connection.Update reports for that statement.
            string sql = SqlString.Update(connectionType, tableName, names, values, "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Update(sql);
        }

        /// <summary>
        /// 添加账号(B版:姓名+邮箱)
        /// </summary>
        public void Add(string fullName, string email, string accountPassword, DateTime createDate, bool isOpened, DateTime lastLoginDate, string lastLoginIP, string loginCode, int loginCount, int passwordErrorCount, DateTime passwordErrorDate)
        {
            // Unlike the first Add, this writes FullName and Email and no AccountName column.
            string[] names = new string[] { "FullName", "Email", "AccountPassword", "CreateDate", "IsOpened", "LastLoginDate", "LastLoginIP", "LoginCode", "LoginCount", "PasswordErrorCount", "PasswordErrorDate" };
            string[] values = new string[] { FieldValue.String(_connection.Type, fullName), FieldValue.String(_connection.Type, email), FieldValue.String(_connection.Type, accountPassword), FieldValue.DateTime(_connection.Type, createDate), FieldValue.Bool(_connection.Type, isOpened), FieldValue.DateTime(_connection.Type, lastLoginDate), FieldValue.String(_connection.Type, lastLoginIP), FieldValue.String(_connection.Type, loginCode), FieldValue.Int(_connection.Type, loginCount), FieldValue.Int(_connection.Type, passwordErrorCount), FieldValue.DateTime(_connection.Type, passwordErrorDate) };
            _connection.Insert(SqlString.Insert(_connection.Type, "Account", names, values));
        }

        /// <summary>
        /// 更新姓名和邮箱(B版)
        /// </summary>
        public int Update(int id, string fullName, string email)
        {
            string[] names = new string[] { "FullName", "Email" };
            string[] values = new string[] { FieldValue.String(_connection.Type, fullName), FieldValue.String(_connection.Type, email) };
            return _connection.Update(SqlString.Update(_connection.Type, "Account", names, values, "ID=" + FieldValue.Int(_connection.Type, id)));
        }

        public int UpdateAccountPassword(int id, string accountPassword)
        {
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[] { "AccountPassword" };
            string[] values = new string[] { FieldValue.String(_connection.Type, accountPassword) };
            string sql = SqlString.Update(connectionType, tableName, names, values, "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Update(sql);
        }

        public int UpdateIsOpened(int id, bool isOpened)
        {
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[] { "IsOpened" };
            string[] values = new string[] { FieldValue.Bool(_connection.Type, isOpened) };
            string sql = SqlString.Update(connectionType, tableName, names, values, "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Update(sql);
        }

        public int UpdateLastLogin(int id, DateTime lastLoginDate, string lastLoginIP, string loginCode)
        {
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[] { "LastLoginDate", "LastLoginIP", "LoginCode", "LoginCount", "PasswordErrorCount", "PasswordErrorDate" };
            // "LoginCount+1" goes into the SQL as an expression rather than through FieldValue, so
            // the stored count is incremented, not replaced. A successful login also sets
            // PasswordErrorCount to 0 and passes null for PasswordErrorDate.
            string[] values = new string[] { FieldValue.DateTime(_connection.Type, lastLoginDate), FieldValue.String(_connection.Type, lastLoginIP), FieldValue.String(_connection.Type, loginCode), "LoginCount+1", FieldValue.Int(_connection.Type, 0), FieldValue.DateTime(_connection.Type, null) };
            string sql = SqlString.Update(connectionType, tableName, names, values, "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Update(sql);
        }

        public int UpdatePasswordError(int id, int passwordErrorCount, DateTime passwordErrorDate)
        {
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[] { "PasswordErrorCount", "PasswordErrorDate" };
            // The caller supplies the new count; nothing is incremented here.
            string[] values = new string[] { FieldValue.Int(_connection.Type, passwordErrorCount), FieldValue.DateTime(_connection.Type, passwordErrorDate) };
            string sql = SqlString.Update(connectionType, tableName, names, values, "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Update(sql);
        }

        public int UpdatePasswordErrorCount(int id, int passwordErrorCount)
        {
            ConnectionType connectionType = _connection.Type;
            string tableName = "Account";
            string[] names = new string[] { "PasswordErrorCount" };
            // Only the count changes; PasswordErrorDate keeps its value.
            string[] values = new string[] { FieldValue.Int(_connection.Type, passwordErrorCount) };
            string sql = SqlString.Update(connectionType, tableName, names, values, "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Update(sql);
        }

        public int Delete(int id)
        {
            string sql = SqlString.Delete(_connection.Type, "Account", "ID=" + FieldValue.Int(_connection.Type, id));
            return _connection.Delete(sql);
        }

        /// <summary>
        /// 账号名称(A版)或邮箱(B版)是否存在
        /// </summary>
        public Boolean Exists(string accountName)
       	{
            string sql = SqlString.SelectValue(_connection.Type, "Account", "ID", "AccountName=" + FieldValue.String(_connection.Type, accountName) + " or Email=" + FieldValue.String(_connection.Type, accountName), "", "ID");
            object obj  = _connection.SelectObject(sql);
            if (obj != null) return true;
            return false;
        }

        public string GetAccountPassword(int id)
        {
            string sql = SqlString.SelectValue(_connection.Type, "Account", "AccountPassword", "ID=" + FieldValue.Int(_connection.Type, id), "", "ID");
            return _connection.SelectString(sql);
        }

        /// <summary>
        /// 按账号名称(A版)或邮箱(B版)取得ID
        /// </summary>
        public int GetID(string accountName)
        {
            // Uses the same AccountName-or-Email condition as Exists.
            string sql = SqlString.SelectValue(_connection.Type, "Account", "ID", "AccountName=" + FieldValue.String(_connection.Type, accountName) + " or Email=" + FieldValue.String(_connection.Type, accountName), "", "ID");
            return _connection.SelectInt(sql);
        }

        public DataRow GetRow(string accountName)
        {
            // Matches AccountName only, not Email, and the column list has no FullName or Email.
            string sql = SqlString.SelectRow(_connection.Type, "Account", "AccountName,AccountPassword,CreateDate,ID,IsOpened,LastLoginDate,LastLoginIP,LoginCode,LoginCount,PasswordErrorCount,PasswordErrorDate", "AccountName=" + FieldValue.String(_connection.Type, accountName), null, "ID");
            return _connection.SelectRow(sql);
        }

        /// <summary>
        /// 按ID取得账号(B版),不存在时为null
        /// </summary>
        public DataRow GetRow(int id)
        {
            // Unlike GetRow(string), this also selects Email and FullName.
            string sql = SqlString.SelectRow(_connection.Type, "Account", "AccountName,AccountPassword,CreateDate,Email,FullName,ID,IsOpened,LastLoginDate,LastLoginIP,LoginCode,LoginCount,PasswordErrorCount,PasswordErrorDate", "ID=" + FieldValue.Int(_connection.Type, id), null, "ID");
            return _connection.SelectRow(sql);
        }

        #region 分页

        public DataPaging GetPaging(string order, int pageSize, int pageNo)
        {
            // Passes null ids, so Paging applies no ID filter.
            return Paging(null, null, null, order, pageSize, pageNo);
        }

        public DataPaging GetPaging(string keyword, string order, int pageSize, int pageNo)
        {
            return Paging(null, null, keyword, order, pageSize, pageNo);
        }

        public DataPaging GetPaging(bool isOpened, string order, int pageSize, int pageNo)
        {
            return Paging(null, isOpened, null, order, pageSize, pageNo);
        }

        public DataPaging GetPaging(bool isOpened, string keyword, string order, int pageSize, int pageNo)
        {
            return Paging(null, isOpened, keyword, order, pageSize, pageNo);
        }

        public DataPaging GetPaging(int[] ids, string order, int pageSize, int pageNo)
        {
            return GetPaging(ids, null, null, order, pageSize, pageNo);
        }

        public DataPaging GetPaging(int[] ids, string keyword, string order, int pageSize, int pageNo)
        {
            return GetPaging(ids, null, keyword, order, pageSize, pageNo);
        }

        public DataPaging GetPaging(int[] ids, bool isOpened, string order, int pageSize, int pageNo)
        {
            return GetPaging(ids, isOpened, null, order, pageSize, pageNo);
        }

        /// <summary>
        /// 指定ID的账号分页(B版列)。ids为null或空数组时没有数据(返回null)
        /// </summary>
        public DataPaging GetPaging(int[] ids, bool? isOpened, string keyword, string order, int pageSize, int pageNo)
        {
            // A null ids becomes an empty array, so this overload returns null instead of listing
            // every account, which is what passing null straight to Paging would do.
            return Paging(ids ?? new int[0], isOpened, keyword, order, pageSize, pageNo);
        }

        /// <summary>
        /// 账号分页(B版列)。ids为null时不按ID筛选,为空数组时没有数据(返回null);
        /// keyword匹配姓名或邮箱;order为空或含有列表以外的列时按"CreateDate asc"
        /// </summary>
        private DataPaging Paging(int[] ids, bool? isOpened, string keyword, string order, int pageSize, int pageNo)
        {
            // Returns before any query runs, so callers must handle null rather than an empty
            // page.
            if (ids != null && ids.Length == 0)
            {
                return null;
            }
            ConnectionType connectionType = _connection.Type;
            string where = "";
            // Each later condition adds " and " only when where is already non-empty. For example,
            // ids {3,5}, isOpened true and keyword "li" give ID in(...) and IsOpened=... and
            // (FullName like ... or Email like ...).
            if (ids != null)
            {
                where = "ID in(" + FieldValue.Ints(connectionType, ids) + ")";
            }
            if (isOpened != null)
            {
                where += (where == "" ? "" : " and ") + "IsOpened=" + FieldValue.Bool(connectionType, isOpened.Value);
            }
            if (keyword != null && keyword.Trim() != "")
            {
                // The trimmed keyword goes through FieldValue.Format and is then wrapped in % on
                // both sides, so it matches anywhere in FullName or Email.
                string like = FieldValue.String(connectionType, "%" + FieldValue.Format(connectionType, keyword.Trim()) + "%");
                where += (where == "" ? "" : " and ") + "(FullName like " + like + " or Email like " + like + ")";
            }
            // Any order that fails the column whitelist is replaced as a whole, not trimmed to its
            // valid items.
            if (!IsValidOrder(order))
            {
                order = "CreateDate asc";
            }
            // The count uses the same where, and rowsCount then feeds both the paging SQL and
            // SelectPaging.
            string sql = SqlString.SelectValue(connectionType, "Account", "count(ID)", where, "", "");
            int rowsCount = _connection.SelectInt(sql);
            // These columns are the ones IsValidOrder accepts, so a sort never names a column
            // outside this list.
            sql = SqlString.SelectPaging(connectionType, "Account", "ID,FullName,Email,CreateDate,LoginCount,LastLoginDate,LastLoginIP,IsOpened", where, SqlString.FormatOrder(connectionType, order), false, pageSize, pageNo, rowsCount, "ID");
            return _connection.SelectPaging(sql, rowsCount, pageNo, pageSize);
        }

        /// <summary>
        /// 排序只能是列表中的列,每项为"列"或"列 asc|desc"
        /// </summary>
        private static bool IsValidOrder(string order)
        {
            if (string.IsNullOrEmpty(order))
            {
                return false;
            }
            // The leading and trailing commas make Contains match whole names only: "name" fails
            // because ",name," does not occur, although "fullname" contains it.
            string columns = ",id,fullname,email,createdate,logincount,lastlogindate,lastloginip,isopened,";
            foreach (string item in order.Split(','))
            {
                // Items are split on single spaces, so "Email  desc" with two spaces yields three
                // parts and is rejected.
                string[] parts = item.Trim().Split(' ');
                // The check ignores case. "email DESC, ID" passes, while "Email desc nulls" or
                // "Email down" fails.
                if (parts.Length > 2 || !columns.Contains("," + parts[0].ToLower() + ",") || (parts.Length == 2 && parts[1].ToLower() != "asc" && parts[1].ToLower() != "desc"))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
	}
}
