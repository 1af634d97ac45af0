/*
 * Keeps, for each site, the set of account IDs stored in a table named Editor followed by the site
 * ID, and mirrors that set in a static in-memory dictionary. Every public method first calls Load,
 * which reads the table once per site under a shared lock. If that read fails and the table is
 * absent, Load creates the table in the dialect of the connection's database type and caches an
 * empty list. Add, Delete and DeleteBySiteID change the database first and then the cache under
 * the same lock, while Exists and GetAccountIDs answer from the cache alone. An instance built
 * with a non-zero transaction ID sends its statements through the connection requested with that
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Threading;
using LordaTor.DBUtility;

namespace LordaTor.CMS.DAL
{
    /// <summary>
    /// 编辑权限数据访问层
    /// </summary>
    public class Editor
    {
        /// <summary>
        /// Zero means no transaction; only the second constructor sets it, and GetConnection reads
        /// it.
        /// </summary>
        private int _transactionID;

        /// <summary>
        /// 数据访问层构造函数
        /// </summary>
        public Editor()
        {

        }

        /// <summary>
        /// 数据访问层构造函数
        /// </summary>
        public Editor(int transactionID)
        {
            _transactionID = transactionID;
        }

        /// <summary>
        /// These fields are static, so this one lock guards the cache for every site and every
        /// Editor instance, whatever transaction ID each one holds.
        /// </summary>
        private static object _dataLock = new object();
        /// <summary>
        /// Maps a site ID to its cached AccountID list; an entry appears only after Load has read
        /// or created that site's table, and DeleteBySiteID takes it away again.
        /// </summary>
        private static Dictionary<int, List<int>> _dataIndex = new Dictionary<int, List<int>>();
        private static Site _site = new Site();

        private Connection GetConnection(int siteID)
        {
            // With a zero ID the pool is asked by connection name alone; otherwise the ID is
            // passed too, the same pair Utilty's per-site BeginTransaction and CommitTransaction
            // use for this site.
            if (_transactionID == 0)
            {
                return ConnectionPool.GetConnection(_site.GetConnectionName(siteID));
            }
            return ConnectionPool.GetConnection(_site.GetConnectionName(siteID), _transactionID);
        }

        private void Load(int siteID)
        {
            // The first check skips the lock for sites already loaded; the repeat check inside the
            // lock keeps two threads that both missed from loading one site twice. When
            // _site.Exists is false nothing is added and the site stays absent from the cache.
            if (_dataIndex.ContainsKey(siteID) == false)
            {
                Monitor.Enter(_dataLock);
                try
                {
                    if (_dataIndex.ContainsKey(siteID) == false && _site.Exists(siteID))
                    {
                        Connection conn = this.GetConnection(siteID);
                        // For site 3 this reads the AccountID column of table Editor3.
                        string commandText = SqlString.SelectTop(conn.Type, "Editor" + siteID, "AccountID", null, null, false, 0, "AccountID");
                        try
                        {
                            DataTable table = conn.SelectTop(commandText);
                            // The list is filled first and added after the rows are read, so another
                            // thread never sees it half filled; an empty table leaves an empty list.
                            List<int> accountIDs = new List<int>();
                            if (table != null)
                            {
                                for (int i = 0; i < table.Rows.Count; i++)
                                {
                                    // Convert.ToInt32 takes whatever numeric type the provider
                                    // returns for the column.
                                    accountIDs.Add(System.Convert.ToInt32(table.Rows[i]["AccountID"]));
                                }
                                table.Dispose();
                            }
                            _dataIndex.Add(siteID, accountIDs);
                        }
                        catch (Exception ex)
                        {
                            // flag becomes true only when no table name matches "editor" plus the
                            // site ID in lower case; a null or empty name list also counts as missing.
                            bool flag = false;
                            // Any failure of the read ends up here, and the list of table names
                            // decides whether the cause was a missing table or something else.
                            string[] tableNames = conn.ShowTablesAndViews();
                            if (tableNames == null || tableNames.Length == 0)
                            {
                                flag = true;
                            }
                            else
                            {
                                for (int i = 0; i < tableNames.Length; i++)
                                {
                                    // Example: siteID 3 and names {"Site", "Editor3"}: index 0
                                    // misses and is not last, index 1 lowercases to "editor3" and
                                    // breaks, so flag stays false and the exception is rethrown.
                                    if (tableNames[i].ToLower() == "editor" + siteID)
                                    {
                                        break;
                                    }
                                    // Reaching the last name without a match sets flag.
                                    if (i == (tableNames.Length - 1))
                                    {
                                        flag = true;
                                    }
                                }
                            }
                            #region 建表&索引
                            // Each branch builds a single AccountID primary-key column in its
                            // dialect; for any ConnectionType not listed no table is created, yet
                            // the empty list below is still cached.
                            if (flag == true)
                            {
                                #region sqlcommand="CREATE TABLE Editor({0}) primary key(AccountID))";
                                if (conn.Type == ConnectionType.SqlServer)
                                {
                                    StringBuilder sqlCommand = new StringBuilder();
                                    sqlCommand.Append("CREATE TABLE Editor" + siteID + "(");
                                    sqlCommand.Append("AccountID integer not null,");
                                    sqlCommand.Append("PRIMARY KEY(AccountID)");
                                    sqlCommand.Append(")");
                                    conn.CreateTable(sqlCommand.ToString());
                                }
                                #endregion
                                #region sqlcommand="CREATE TABLE Editor({0}))";
                                else if (conn.Type == ConnectionType.Access)
                                {
                                    StringBuilder sqlCommand = new StringBuilder();
                                    sqlCommand.Append("CREATE TABLE Editor" + siteID + "(");
                                    sqlCommand.Append("AccountID int primary key");
                                    sqlCommand.Append(")");
                                    conn.CreateTable(sqlCommand.ToString());
                                }
                                #endregion
                                #region sqlcommand="CREATE TABLE Editor({0}) primary key(AccountID))";
                                else if (conn.Type == ConnectionType.MySql)
                                {
                                    StringBuilder sqlCommand = new StringBuilder();
                                    sqlCommand.Append("CREATE TABLE Editor" + siteID + "(");
                                    sqlCommand.Append("AccountID int(11) not null,");
                                    sqlCommand.Append("PRIMARY KEY(AccountID)");
                                    sqlCommand.Append(")");
                                    conn.CreateTable(sqlCommand.ToString());
                                }
                                #endregion
                                #region sqlcommand="CREATE TABLE Editor({0}) primary key(AccountID))";
                                else if (conn.Type == ConnectionType.Oracle)
                                {
                                    StringBuilder sqlCommand = new StringBuilder();
                                    sqlCommand.Append("CREATE TABLE Editor" + siteID + "(");
                                    sqlCommand.Append("AccountID number(10,0) primary key");
                                    sqlCommand.Append(")");
                                    conn.CreateTable(sqlCommand.ToString());
                                }
                                #endregion

                                // A newly created table has no rows, so an empty list is the
                                // matching cache entry.
                                _dataIndex.Add(siteID, new List<int>());
                            }
                            else
                            {
                                // The table is present, so the failure had another cause; no entry
                                // is cached, and the next call tries the read again.
                                throw ex;
                            }
                            #endregion
                        }
                    }
                }
                finally
                {
                    // Releasing in finally frees the lock even when CreateTable throws or the
                    // exception is rethrown.
                    Monitor.Exit(_dataLock);
                }
            }
        }

        /// <summary>
        /// 增加一条记录
        /// </summary>
        public void Add(int siteID, int accountID)
        {
            this.Load(siteID);
            Connection conn = this.GetConnection(siteID);
            ConnectionType type = conn.Type;
            string tableName = "Editor" + siteID;
            string[] columns = new string[]{
                "AccountID"
            };
            string[] values = new string[]{
                FieldValue.Int(conn.Type, accountID)
            };
            string commandText = SqlString.Insert(type, tableName, columns, values);
            // The insert runs before the cache update, so if it throws, the cached list keeps its
            // old contents.
            conn.Insert(commandText);
            lock (_dataLock)
            {
                _dataIndex[siteID].Add(accountID);
            }
        }

        /// <summary>
        /// 删除一条记录
        /// </summary>
        public int Delete(int siteID, int accountID)
        {
            this.Load(siteID);
            Connection conn = this.GetConnection(siteID);
            string commandText = SqlString.Delete(conn.Type, "Editor" + siteID, "AccountID=" + FieldValue.Int(conn.Type, accountID));
            int result = conn.Delete(commandText);
            lock (_dataLock)
            {
                // List.Remove drops only the first matching ID, does nothing if the ID is absent,
                // and runs whatever row count the delete reported.
                _dataIndex[siteID].Remove(accountID);
            }
            return result;
        }

        /// <summary>
        /// 根据SiteID删除记录
        /// </summary>
        public void DeleteBySiteID(int siteID)
        {
            this.Load(siteID);
            Connection conn = this.GetConnection(siteID);
            string commandText = SqlString.DropTable(conn.Type, "Editor" + siteID);
            // Once the table is dropped and the entry removed, the next call for this site goes
            // through Load again, which creates a fresh empty table if the read fails and the
            // table is absent.
            conn.DropTable(commandText);
            lock (_dataLock)
            {
                _dataIndex.Remove(siteID);
            }
        }

        /// <summary>
        /// 判断相关记录是否已经存在
        /// </summary>
        public bool Exists(int siteID, int accountID)
        {
            this.Load(siteID);
            lock (_dataLock)
            {
                // Answered from the cache only; no query is sent to the database.
                return _dataIndex[siteID].Contains(accountID);
            }
        }

        /// <summary>
        /// 获取帐号ID集
        /// </summary>
        public int[] GetAccountIDs(int siteID)
        {
            this.Load(siteID);
            lock (_dataLock)
            {
                // An empty list gives null instead of an empty array; otherwise ToArray returns a
                // copy that later Add or Delete calls do not change.
                if (_dataIndex[siteID].Count > 0)
                {
                    return _dataIndex[siteID].ToArray();
                }
            }
            return null;
        }
    }
}
