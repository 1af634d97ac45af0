/*
 * Reads and writes rows of the Account table, building each SQL statement through SqlString with
 * values formatted by FieldValue for the connection's database type. Every method gets its
 * connection from GetConnection, which an instance opens once and then reuses, either plain or
 * bound to the transaction ID given to the constructor. A static dictionary of ID to CreateDate,
 * filled once by Load and shared by all instances, answers Exists(int) and GetCreateDate without a
 * query. Add and Delete keep that dictionary in step with the rows they change, while the other
 * methods query or update the table directly.
 */
using System;
using System.Data;
using System.Collections.Generic;

using LordaTor.DBUtility;

namespace LordaTor.UserServer.DAL
{
    public class Account
    {
        /// <summary>
        /// Zero means no transaction; any other value makes GetConnection ask the pool for the
        /// connection registered under that ID, the same lookup Utilty.BeginTransaction uses.
        /// </summary>
        private int _transactionID = 0;
        /// <summary>
        /// Opened lazily by GetConnection and kept for the life of the instance, so all calls on
        /// one Account object share one connection.
        /// </summary>
        private Connection _connection = null;

        public Account() { }

        /// <summary>
        /// Pass an ID already given to Utilty.BeginTransaction so that this instance's statements
        /// run on that transaction's connection; commit or roll back through Utilty afterwards.
        /// </summary>
        public Account(int transactionID)
        {
            _transactionID = transactionID;
        }

        /// <summary>
        /// Returns the cached connection, creating it on first use; the choice between plain and
        /// transactional is fixed by _transactionID at that first call.
        /// </summary>
        private Connection GetConnection()
        {
            if (_connection == null)
            {
                if (_transactionID == 0) //无事务处理模式(直接访问数据)
                    _connection = ConnectionPool.GetConnection("hailiuserserver");
                else //有事务处理模式
                    _connection = ConnectionPool.GetConnection("hailiuserserver", _transactionID);
            }

            return _connection;
        }

        # region 静态数据

        /// <summary>
        /// Static, so the index is loaded once per process, not once per instance.
        /// </summary>
        private static bool _isDataLoaded = false;
        private static object _dataLock = new object();
        /// <summary>
        /// Maps each account ID to its CreateDate; every read and write of it outside Load's first
        /// fill happens under _dataLock.
        /// </summary>
        private static Dictionary<int, DateTime> _dataIndex = new Dictionary<int, DateTime>();

        /// <summary>
        /// Fills _dataIndex on first use with double-checked locking: the unlocked check skips the
        /// lock once loaded, and the second check inside the lock stops two threads that both saw
        /// false from loading twice, which would make Dictionary.Add throw on the repeated IDs.
        /// </summary>
        private void Load()
        {
            //判断数据是否已加载
            if (!_isDataLoaded)
            {
                # region 加载数据
                lock (_dataLock)
                {
                    if (!_isDataLoaded)
                    {
                        // The connection of whichever instance runs Load first supplies the data,
                        // so if that instance is transactional the read happens inside its
                        // transaction.
                        Connection conn = GetConnection();

                        // Only ID and CreateDate are read, ordered by ID ascending.
                        string cmdText = SqlString.SelectTop(conn.Type, "Account", "ID,CreateDate", null, "ID asc", false, 0, "ID");
                        DataTable dt = conn.SelectTop(cmdText);
                        // When no table comes back, the flag is still set below, leaving the index
                        // empty until the process restarts.
                        if (dt != null)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // Dictionary.Add throws if the same ID appears twice; the throw
                                // skips the flag assignment, so _isDataLoaded stays false and a
                                // later call tries again.
                                _dataIndex.Add((int)dt.Rows[i]["ID"],
                                    new DateTime((System.DateTime)dt.Rows[i]["CreateDate"]));
                            }
                            dt.Dispose();
                        }

                        // Set last, only after every row has been added.
                        _isDataLoaded = true;
                    }
                }
                # endregion
            }
        }

        #endregion

        # region Add
        /// <summary>
        /// Returns the ID of the inserted account and records its createDate in the shared index.
        /// </summary>
        public int Add(
                string accountName,
                string accountPassword,
                DateTime createDate,
                string introduction,
                bool isOpened,
                bool isPassed,
                bool isUpdatePassed,
                bool isUpdateProcessed,
                DateTime lastLoginDate,
                string lastLoginIP,
                string loginCode,
                int loginCount,
                int passwordErrorCount,
                DateTime passwordErrorDate,
                string photoPath,
                string protectCode,
                string qq,
                string sex
            )
        {
            // Loading first matters: if the index were loaded after the new row exists, Load would
            // read the new ID and the Add into _dataIndex below would then throw on the duplicate
            // key.
            Load();
            Connection conn = GetConnection();
            // All 18 columns except ID are written; the name array and the value array must stay
            // in the same order, position for position.
            string cmdText = SqlString.Insert(conn.Type, "Account",
                new string[18] { "AccountName", "AccountPassword", "CreateDate", "Introduction", "IsOpened", "IsPassed", "IsUpdatePassed", "IsUpdateProcessed", "LastLoginDate", "LastLoginIP", "LoginCode", "LoginCount", "PasswordErrorCount", "PasswordErrorDate", "PhotoPath", "ProtectCode", "QQ", "Sex" },
                new string[18] { FieldValue.String(conn.Type, accountName),
					FieldValue.String(conn.Type, accountPassword),
					FieldValue.DateTime(conn.Type, createDate),
					FieldValue.String(conn.Type, introduction),
					FieldValue.Bool(conn.Type, isOpened),
					FieldValue.Bool(conn.Type, isPassed),
					FieldValue.Bool(conn.Type, isUpdatePassed),
					FieldValue.Bool(conn.Type, isUpdateProcessed),
					FieldValue.DateTime(conn.Type, lastLoginDate),
					FieldValue.String(conn.Type, lastLoginIP),
					FieldValue.String(conn.Type, loginCode),
					FieldValue.Int(conn.Type, loginCount),
					FieldValue.Int(conn.Type, passwordErrorCount),
					FieldValue.DateTime(conn.Type, passwordErrorDate),
					FieldValue.String(conn.Type, photoPath),
					FieldValue.String(conn.Type, protectCode),
					FieldValue.String(conn.Type, qq),
					FieldValue.String(conn.Type, sex)
				}
        );
            conn.Insert(cmdText);
            // The new ID is fetched back by searching for accountName rather than taken from the
            // insert, so Add returns the ID that this lookup finds for that name.
            cmdText = SqlString.SelectValue(conn.Type, "Account", "ID",
                "AccountName=" + FieldValue.String(conn.Type, accountName), "", "ID");
            int id = conn.SelectInt(cmdText);

            // This write to the shared dictionary happens under the lock. It also runs even if
            // the surrounding transaction is later rolled back, leaving the cache ahead of the
            // table.
            lock (_dataLock)
                _dataIndex.Add(id, createDate);

            return id;
        }
        #endregion

        #region Update
        public int Update(
            int id,
            string introduction,
            string qq,
            string sex
            )
        {
            // Neither Update overload touches _dataIndex, because the index holds only CreateDate
            // and no update method in this class writes that column; the result of conn.Update is
            // returned unchanged.
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[3] { "Introduction", "QQ", "Sex" },
                new string[3] {
						FieldValue.String(conn.Type, introduction),
					    FieldValue.String(conn.Type, qq),
					    FieldValue.String(conn.Type, sex)
                },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Same as the three-field overload, but it also sets the IsUpdatePassed and
        /// IsUpdateProcessed flags in the same statement.
        /// </summary>
        public int Update(
                int id,
                string introduction,
                bool isUpdatePassed,
                bool isUpdateProcessed,
                string qq,
                string sex
            )
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[5] { "Introduction", "IsUpdatePassed", "IsUpdateProcessed", "QQ", "Sex" },
                new string[5] { FieldValue.String(conn.Type, introduction),
					FieldValue.Bool(conn.Type, isUpdatePassed),
					FieldValue.Bool(conn.Type, isUpdateProcessed),
					FieldValue.String(conn.Type, qq),
					FieldValue.String(conn.Type, sex)
				},
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// The password and the protect code change in one statement, so they are written together.
        /// </summary>
        public int UpdateAccountPassword(int id, string accountPassword, string protectCode)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[2] { "AccountPassword", "ProtectCode" },
                new string[2] { FieldValue.String(conn.Type, accountPassword),
					FieldValue.String(conn.Type, protectCode)
				},
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        public int UpdateAccountPassword(int id, string accountPassword)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "AccountPassword" },
                new string[1] { FieldValue.String(conn.Type, accountPassword) },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        public int UpdateIsPassed(int id, bool isPassed)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "IsPassed" },
                new string[1] { FieldValue.Bool(conn.Type, isPassed) },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Batch form: a single statement with ID in(...) covers every ID in the array.
        /// </summary>
        public int UpdateIsPassed(int[] ids, bool isPassed)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "IsPassed" },
                new string[1] { FieldValue.Bool(conn.Type, isPassed) },
                "ID in(" + FieldValue.Ints(conn.Type, ids) + ")"
            );
            return conn.Update(cmdText);
        }

        public int UpdateIsOpened(int id, bool isOpened)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "IsOpened" },
                new string[1] { FieldValue.Bool(conn.Type, isOpened) },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Records a successful login: it stores the date, IP and code, adds one to LoginCount and
        /// resets PasswordErrorCount to 0 and PasswordErrorDate to whatever FieldValue.DateTime
        /// gives for null.
        /// </summary>
        public int UpdateLastLogin(int id, DateTime lastLoginDate, string lastLoginIP, string loginCode)
        {
            Connection conn = GetConnection();
            // LoginCount+1 goes in unformatted, unlike the other values, so the statement adds one
            // to the stored count (41 becomes 42) without reading it first.
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[6] { "LastLoginDate", "LastLoginIP", "LoginCode", "LoginCount", "PasswordErrorCount", "PasswordErrorDate" },
                new string[6] { FieldValue.DateTime(conn.Type, lastLoginDate),
					FieldValue.String(conn.Type, lastLoginIP),
					FieldValue.String(conn.Type, loginCode),
					"LoginCount+1",
					FieldValue.Int(conn.Type, 0),
					FieldValue.DateTime(conn.Type, null)
				},
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Stores the count and date as given; the caller works out the new count, and this method
        /// does no incrementing.
        /// </summary>
        public int UpdatePasswordError(int id, int passwordErrorCount, DateTime passwordErrorDate)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[2] { "PasswordErrorCount", "PasswordErrorDate" },
                new string[2] { FieldValue.Int(conn.Type, passwordErrorCount),
					FieldValue.DateTime(conn.Type, passwordErrorDate)
				},
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Changes only the count and leaves PasswordErrorDate as it was.
        /// </summary>
        public int UpdatePasswordErrorCount(int id, int passwordErrorCount)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "PasswordErrorCount" },
                new string[1] { FieldValue.Int(conn.Type, passwordErrorCount) },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        public int UpdatePhotoPath(int id, string photoPath)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "PhotoPath" },
                new string[1] { FieldValue.String(conn.Type, photoPath) },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Sets both update flags together for one account.
        /// </summary>
        public int UpdateProcess(int id, bool isUpdatePassed, bool isUpdateProcessed)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[2] { "IsUpdatePassed", "IsUpdateProcessed" },
                new string[2] {FieldValue.Bool(conn.Type, isUpdatePassed),
				   FieldValue.Bool(conn.Type, isUpdateProcessed)},
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }

        /// <summary>
        /// Batch form of UpdateProcess, with a single ID in(...) statement.
        /// </summary>
        public int UpdateProcess(int[] ids, bool isUpdatePassed, bool isUpdateProcessed)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[2] { "IsUpdatePassed", "IsUpdateProcessed" },
                new string[2] {FieldValue.Bool(conn.Type, isUpdatePassed),
				   FieldValue.Bool(conn.Type, isUpdateProcessed)},
                "ID in(" + FieldValue.Ints(conn.Type, ids) + ")"
            );
            return conn.Update(cmdText);
        }

        public int UpdateProtectCode(int id, string protectCode)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Update(conn.Type, "Account",
                new string[1] { "ProtectCode" },
                new string[1] { FieldValue.String(conn.Type, protectCode) },
                "ID=" + FieldValue.Int(conn.Type, id)
            );
            return conn.Update(cmdText);
        }
        #endregion

        #region Delete
        /// <summary>
        /// The index entry is removed after the row delete and under the lock; Dictionary.Remove
        /// returns false instead of throwing for an ID not cached, so an unknown ID does not throw
        /// here.
        /// </summary>
        public int Delete(int id)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Delete(conn.Type, "Account", "ID=" + FieldValue.Int(conn.Type, id));

            int result = conn.Delete(cmdText);

            lock (_dataLock)
                _dataIndex.Remove(id);

            return result;
        }

        /// <summary>
        /// Removes each listed ID from the index whether or not a row was actually deleted for it.
        /// </summary>
        public int Delete(int[] ids)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.Delete(conn.Type, "Account", "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            int result = conn.Delete(cmdText);

            lock (_dataLock)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    _dataIndex.Remove(ids[i]);
                }
            }

            return result;
        }
        #endregion

        #region Exists
        /// <summary>
        /// Queries the table on every call; unlike Exists(int), it does not use the cached index.
        /// </summary>
        public bool Exists(string accountName)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "ID",
                "AccountName=" + FieldValue.String(conn.Type, accountName), "", "ID");
            // A non-null result means a row with this name was found.
            if (conn.SelectObject(cmdText) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Answers from _dataIndex only, which holds what Load read plus this process's own Add and
        /// Delete calls.
        /// </summary>
        public bool Exists(int id)
        {
            Load();
            lock (_dataLock)
                return _dataIndex.ContainsKey(id);
        }
        #endregion

        # region Get
        public string GetAccountPassword(int id)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "AccountPassword",
                "ID=" + FieldValue.Int(conn.Type, id), "", "ID");
            return conn.SelectString(cmdText);
        }

        /// <summary>
        /// Served from the index; the indexer throws KeyNotFoundException for an ID not in it, so
        /// check Exists(int) first.
        /// </summary>
        public DateTime GetCreateDate(int id)
        {
            Load();
            lock (_dataLock)
                return _dataIndex[id];
        }

        /// <summary>
        /// Same query that Add uses to find a new account's ID.
        /// </summary>
        public int GetID(string accountName)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "ID",
                "AccountName=" + FieldValue.String(conn.Type, accountName), "", "ID");
            return conn.SelectInt(cmdText);
        }

        public string GetIntroduction(int id)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "Introduction",
                "ID=" + FieldValue.Int(conn.Type, id), "", "ID");
            return conn.SelectString(cmdText);
        }

        public bool GetIsUpdatePassed(int id)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "IsUpdatePassed",
                "ID=" + FieldValue.Int(conn.Type, id), "", "ID");
            return conn.SelectBool(cmdText);
        }

        public string GetPhotoPath(int id)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "PhotoPath",
                "ID=" + FieldValue.Int(conn.Type, id), "", "ID");
            return conn.SelectString(cmdText);
        }

        public string GetProtectCode(int id)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectValue(conn.Type, "Account", "ProtectCode",
                "ID=" + FieldValue.Int(conn.Type, id), "", "ID");
            return conn.SelectString(cmdText);
        }
        #endregion

        /// <summary>
        /// Returns all 19 columns, ID included, for the account with this name as one row from
        /// conn.SelectRow.
        /// </summary>
        public DataRow GetRow(string accountName)
        {
            Connection conn = GetConnection();
            string cmdText = SqlString.SelectRow(conn.Type, "Account",
                "AccountName,AccountPassword,CreateDate,ID,Introduction,IsOpened,IsPassed,IsUpdatePassed,IsUpdateProcessed,LastLoginDate,LastLoginIP,LoginCode,LoginCount,PasswordErrorCount,PasswordErrorDate,PhotoPath,ProtectCode,QQ,Sex",
                "AccountName=" + FieldValue.String(conn.Type, accountName), null, "ID");
            return conn.SelectRow(cmdText);
        }
    }
}
