/*
 * Keeps a process-wide in-memory copy of the BoardManager table, which links users to boards with
 * an approval flag. Every write first changes the database through a pooled connection and then
 * patches the cache, so the database and the cache stay in step within this process. The cache is
 * built lazily by Load on the first call that needs it and is then reused by all instances; all
 * reads and cache edits happen under one shared lock. Rows are reached through several
 * dictionaries: by record ID, by user, and by board split into approved and unapproved, each list
 * sorted by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LordaTor.TieBa.DAL.Model;
using LordaTor.DBUtility;
using System.Collections;

namespace LordaTor.TieBa.DAL
{
    /// <summary>
    /// 用户版块管理,替代原来的boards表的user_id
    /// 规则：
    /// 此表的IsPassed不允许为外部数据
    /// 用户创建的版块默认立即通过
    /// 系统管理员的版块默认立即通过,如果是创建其他用户版块的话,通过与否也是外部数据
    /// </summary>
    public class BoardManager
    {

        /// <summary>
        /// Set once by Load and never reset, so the table is read from the database at most once
        /// per process.
        /// </summary>
        static bool _isDataLoaded = false;
        /// <summary>
        /// Guards the cached table and all index dictionaries below, for both Load and every read
        /// or write of the cache.
        /// </summary>
        static object _dataLock = new object();
        /// <summary>
        /// Holds only BoardID, ID, IsPassed, UserID and UserName; Content and CreateDate are
        /// written by Add but never cached, so rows returned from here lack them.
        /// </summary>
        static DataTable _data = null;
        /// <summary>
        /// Record ID to its cached row; every cached row is in here exactly once, and
        /// Dictionary.Add throws if an ID is added twice.
        /// </summary>
        static Dictionary<int, DataRow> _dataIndex = new Dictionary<int, DataRow>();
        /// <summary>
        /// BoardID to its approved rows keyed by ID, so iteration goes in ascending ID order; a row
        /// sits in this index or in the unapproved one according to its IsPassed value.
        /// </summary>
        static Dictionary<int, SortedList<int, DataRow>> _passedBoardDataIndex = new Dictionary<int, SortedList<int, DataRow>>();
        static Dictionary<int, SortedList<int, DataRow>> _noPassedBoardDataIndex = new Dictionary<int, SortedList<int, DataRow>>();
        /// <summary>
        /// UserID to all of that user's rows keyed by ID, holding both approved and unapproved
        /// rows.
        /// </summary>
        static Dictionary<int, SortedList<int, DataRow>> _userDataIndex = new Dictionary<int, SortedList<int, DataRow>>();
        /// <summary>
        /// 事务标识
        /// </summary>
        int _transactionID;
        /// <summary>
        /// 连接对象
        /// </summary>
        Connection _connection;

        /// <summary>
        /// Sets up the cache schema once; UserName keeps the default column type, which is string.
        /// </summary>
        static BoardManager()
        {
            _data = new DataTable("datatable");
            _data.Columns.Add("BoardID");
            _data.Columns.Add("ID");
            _data.Columns.Add("IsPassed");
            _data.Columns.Add("UserID");
            _data.Columns.Add("UserName");
            _data.Columns["BoardID"].DataType = Type.GetType("System.Int32");
            _data.Columns["ID"].DataType = Type.GetType("System.Int32");
            _data.Columns["IsPassed"].DataType = Type.GetType("System.Boolean");
            _data.Columns["UserID"].DataType = Type.GetType("System.Int32");
        }

        /// <summary>
        /// 创建BoardManager的实例
        /// </summary>
        public BoardManager()
        {
        }

        /// <summary>
        /// 创建BoardManager的实例
        /// </summary>
        /// <param name="transactionID">事务标识</param>
        public BoardManager(int transactionID)
        {
            // A nonzero value makes GetConnection enlist in that transaction; 0 means no
            // transaction.
            _transactionID = transactionID;
        }

        #region 私有方法
        /// <summary>
        /// 获得数据库连接对象
        /// </summary>
        /// <returns></returns>
        private Connection GetConnection()
        {
            // The connection is fetched once per instance and reused by every later call on the
            // same instance.
            if (_connection == null)
            {
                // The transaction ID decides which pool overload is used: 0 takes a plain
                // connection to "hailitieba", any other value joins that transaction.
                if (_transactionID == 0)
                    _connection = ConnectionPool.GetConnection("hailitieba");
                else
                    _connection = ConnectionPool.GetConnection("hailitieba", _transactionID);
            }
            return _connection;
        }

        /// <summary>
        /// Fills the static cache from the database the first time; every public method calls it
        /// before touching the indexes.
        /// </summary>
        private void Load()
        {
            // Double-checked locking: the outer test skips the lock once loading is done, and the
            // inner test stops a second thread that waited on the lock from loading the rows
            // twice.
            if (!_isDataLoaded)
            {
                lock (_dataLock)
                {
                    if (!_isDataLoaded)
                    {
                        Connection connection = GetConnection();
                        // Reads all five cached columns ordered by ID ascending, which is the
                        // order in which rows are appended below.
                        string selectValue = SqlString.SelectTop(connection.Type, "BoardManager", "BoardID,ID,IsPassed,UserID,UserName", null, "ID asc", false, 0, "ID");
                        DataTable dt = connection.SelectTop(selectValue);
                        // A null result still sets the loaded flag below, so the cache then stays
                        // empty for the life of the process.
                        if (dt != null)
                        {
                            int id = 0;
                            int boardID = 0;
                            bool isPassed = true;
                            int userID = 0;
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                boardID = (int)dt.Rows[i]["BoardID"];
                                id = (int)dt.Rows[i]["ID"];
                                // IsPassed goes through Convert so that stored values of any type
                                // that converts to a bool are accepted.
                                isPassed = Convert.ToBool(dt.Rows[i]["IsPassed"]);
                                userID = (int)dt.Rows[i]["UserID"];
                                _data.Rows.Add(new object[] {
                                    boardID,
                                    id,
                                    isPassed,
                                    userID,
                                    dt.Rows[i]["UserName"],
                                });
                                // _data.Rows[i] is the row just added only because _data is empty
                                // when loading starts, so result row i and cache row i line up.
                                _dataIndex.Add(id, _data.Rows[i]);
                                if (!_userDataIndex.ContainsKey(userID))
                                    _userDataIndex.Add(userID, new SortedList<int, DataRow>());
                                _userDataIndex[userID].Add(id, _data.Rows[i]);

                                // Each row goes into exactly one of the two board indexes, chosen
                                // by its approval flag.
                                if (isPassed)
                                {
                                    if (!_passedBoardDataIndex.ContainsKey(boardID))
                                        _passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                                    _passedBoardDataIndex[boardID].Add(id, _data.Rows[i]);
                                }
                                else
                                {
                                    if (!_noPassedBoardDataIndex.ContainsKey(boardID))
                                        _noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                                    _noPassedBoardDataIndex[boardID].Add(id, _data.Rows[i]);
                                }
                            }
                            dt.Dispose();
                        }

                        // Set inside the lock after all indexes are filled, so a thread that sees
                        // true finds the data complete.
                        _isDataLoaded = true;
                    }
                }
            }
        }
        #endregion

        #region 重要方法
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <param name="content">版块简介</param>
        /// <param name="createDate">创建日期</param>
        /// <param name="isPassed">是否通过审核</param>
        /// <param name="userID">用户ID</param>
        /// <param name="userName">用户名</param>
        /// <returns>记录ID</returns>
        public int Add(int boardID, string content, DateTime createDate, bool isPassed, int userID, string userName)
        {
            // Load runs before the insert: if it ran after, the new row would already come back
            // from the database and the later _dataIndex.Add would throw on the duplicate ID.
            Load();

            Connection connection = GetConnection();
            ConnectionType connectionType = connection.Type;
            string tableName = "BoardManager";
            // Content and CreateDate are stored in the database only; the cached row below gets
            // just the other fields.
            string sqlString = SqlString.Insert(connectionType, tableName, new string[] {
                    "BoardID",
                    "Content",
                    "CreateDate",
                    "IsPassed",
                    "UserID",
                    "UserName" },
                new string[] {
                    FieldValue.Int(connection.Type,boardID),
                    FieldValue.String(connection.Type,content),
                    FieldValue.DateTime(connection.Type,createDate),
                    FieldValue.Bool(connection.Type,isPassed),
                    FieldValue.Int(connection.Type,userID),
                    FieldValue.String(connection.Type,userName),
                }
            );
            connection.Insert(sqlString);

            // The new ID is read back by looking up the row with this board and user, so this
            // relies on that pair finding the row just inserted.
            sqlString = SqlString.SelectValue(connection.Type, "BoardManager", "ID", "BoardID=" + FieldValue.Int(connection.Type, boardID) + " and UserID=" + FieldValue.Int(connection.Type, userID), null, "ID");
            int id = connection.SelectInt(sqlString);
            // From here on the new row is put into every index the same way Load does, so all
            // lookups see it at once.
            lock (_dataLock)
            {
            DataRow row = _data.NewRow();
            row["BoardID"] = boardID;
            row["ID"] = id;
            row["IsPassed"] = isPassed;
            row["UserID"] = userID;
            row["UserName"] = userName;
            _data.Rows.Add(row);
            // The same DataRow object is shared by all indexes, so a change made through one index
            // shows in the others.
            _dataIndex.Add(id, row);
            if (isPassed)
            {
                if (!_passedBoardDataIndex.ContainsKey(boardID))
                    _passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                _passedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
            }
            else
            {
                if (!_noPassedBoardDataIndex.ContainsKey(boardID))
                    _noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());

                _noPassedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
            }

            if (!_userDataIndex.ContainsKey(userID))
                _userDataIndex.Add(userID, new SortedList<int, DataRow>());
            _userDataIndex[userID].Add(id, _dataIndex[id]);
            }

            return id;
        }

        /// <summary>
        /// 更新版块的状态
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="isPassed">审核状态</param>
        /// <returns>影响的行数</returns>
        public int UpdateIsPassed(int id, bool isPassed)
        {
            // Writes the database first; the cache is patched only after the update returns, and
            // only for an ID the cache already holds.
            Connection connection = GetConnection();
            ConnectionType connectionType = connection.Type;
            string tableName = "BoardManager";
            string sqlString = SqlString.Update(connectionType, tableName,
                new string[] { "IsPassed" },
                new string[] { FieldValue.Bool(connection.Type, isPassed) },
                "ID=" + FieldValue.Int(connection.Type, id)
            );
            int num = connection.Update(sqlString);
            // Called after the update, so on a first call the loaded cache already has the new
            // flag and the ContainsKey test below finds the row in the right index.
            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // The flag is set on the shared row, which updates it in every index that holds
                // the row.
                _dataIndex[id]["IsPassed"] = isPassed;
                int boardID = (int)_dataIndex[id]["BoardID"];
                if (isPassed)
                {
                    if (!_passedBoardDataIndex.ContainsKey(boardID))
                        _passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                    // Moves the row between the approved and unapproved lists only when it is not
                    // already in the target list, so repeating the same update changes nothing.
                    if (!_passedBoardDataIndex[boardID].ContainsKey(id))
                    {
                        _passedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
                        _noPassedBoardDataIndex[boardID].Remove(id);
                    }
                }
                else
                {
                    if (!_noPassedBoardDataIndex.ContainsKey(boardID))
                        _noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                    if (!_noPassedBoardDataIndex[boardID].ContainsKey(id))
                    {
                        _noPassedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
                        _passedBoardDataIndex[boardID].Remove(id);
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// 更新版块的状态
        /// </summary>
        /// <param name="ids">ID数组</param>
        /// <param name="isPassed">审核状态</param>
        /// <returns>影响的行数</returns>
        public int UpdateIsPassed(int[] ids, bool isPassed)
        {
            Connection connection = GetConnection();
            ConnectionType connectionType = connection.Type;
            string tableName = "BoardManager";
            // Same as the single-ID update but for a whole set; _connection is not null here
            // because GetConnection has just set it.
            string sqlString = SqlString.Update(connectionType, tableName,
                new string[] { "IsPassed" },
                new string[] { FieldValue.Bool(connection.Type, isPassed) },
                "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")"
            );
            int num = connection.Update(sqlString);
            Load();
            lock (_dataLock)
            if (_dataIndex.Count > 0)
            {
                int id = 0;
                int boardID = 0;
                for (int i = 0; i < ids.Length; i++)
                {
                    id = ids[i];
                    // IDs not in the cache are ignored; the database update and its row count
                    // still cover them.
                    if (_dataIndex.ContainsKey(id))
                    {
                        _dataIndex[id]["IsPassed"] = isPassed;
                        boardID = (int)_dataIndex[id]["BoardID"];
                        if (isPassed)
                        {
                            if (!_passedBoardDataIndex.ContainsKey(boardID))
                                _passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                            if (!_passedBoardDataIndex[boardID].ContainsKey(id))
                            {
                                _passedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
                                _noPassedBoardDataIndex[boardID].Remove(id);
                            }
                        }
                        else
                        {
                            if (!_noPassedBoardDataIndex.ContainsKey(boardID))
                                _noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                            if (!_noPassedBoardDataIndex[boardID].ContainsKey(id))
                            {
                                _noPassedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
                                _passedBoardDataIndex[boardID].Remove(id);
                            }
                        }
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// 删除关系
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <param name="userID">用户ID</param>
        /// <returns>受影响的行数</returns>
        /// <remarks>
        /// <para>无论审核与否,用户需要离开圈子或者拒绝邀请时调用</para>
        /// </remarks>
        public int Delete(int boardID, int userID)
        {
            // Removes every link between the board and the user, whether approved or not, in the
            // database and then in the cache.
            Connection connection = GetConnection();
            string sqlString = SqlString.Delete(
                connection.Type,
                "BoardManager",
                "BoardID=" + FieldValue.Int(connection.Type, boardID) + " and UserID=" + FieldValue.Int(connection.Type, userID)
            );
            int num = connection.Delete(sqlString);
            Load();
            lock (_dataLock)
            {
            // Rows are found by scanning the board's two lists for the user, since no index is
            // keyed by board and user together.
            DataRow _row = null;
            int id = 0;
            // A matching row is removed from its user list, its board list, the ID index and the
            // table, in that order.
            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    _row = _passedBoardDataIndex[boardID].Values[i];
                    if ((int)_row["UserID"] == userID)
                    {
                        id = (int)_row["ID"];
                        _userDataIndex[userID].Remove(id);
                        _passedBoardDataIndex[boardID].Remove(id);
                        _dataIndex.Remove(id);
                        _data.Rows.Remove(_row);
                    }
                }
            }

            // The unapproved list is scanned the same way, since the user's row may sit in either
            // list.
            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    _row = _noPassedBoardDataIndex[boardID].Values[i];
                    if ((int)_row["UserID"] == userID)
                    {
                        id = (int)_row["ID"];
                        _userDataIndex[userID].Remove(id);
                        _noPassedBoardDataIndex[boardID].Remove(id);
                        _dataIndex.Remove(id);
                        _data.Rows.Remove(_row);
                    }
                }
            }
            }
            return num;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>受影响的行数</returns>
        public int Delete(int id)
        {
            // Deletes one record by ID; the cache is patched only when the ID is cached.
            Connection connection = GetConnection();
            string sqlString = SqlString.Delete(
                connection.Type,
                "BoardManager",
                "ID=" + FieldValue.Int(connection.Type, id)
            );
            int num = connection.Delete(sqlString);
            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // The row supplies its own user and board, which give the lists it must also be
                // removed from.
                DataRow row = _dataIndex[id];
                int _userID = (int)row["UserID"];
                _userDataIndex[_userID].Remove(id);
                int boardID = (int)row["BoardID"];
                if (_passedBoardDataIndex.ContainsKey(boardID))
                    _passedBoardDataIndex[boardID].Remove(id);
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                    _noPassedBoardDataIndex[boardID].Remove(id);
                _dataIndex.Remove(id);
                _data.Rows.Remove(row);
            }
            return num;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids">ID数组</param>
        /// <returns>受影响的行数</returns>
        public int Delete(int[] ids)
        {
            Connection connection = GetConnection();
            string sqlString = SqlString.Delete(
                connection.Type,
                "BoardManager",
                "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")"
            );
            int num = connection.Delete(sqlString);
            Load();
            int _id = 0;
            int _userID = 0;
            int _boardID = 0;
            DataRow _row = null;
            // The lock covers the whole loop, so readers never see a set that is only partly
            // removed.
            lock (_dataLock)
            for (int i = 0; i < ids.Length; i++)
            {
                _id = ids[i];
                if (_dataIndex.ContainsKey(_id))
                {
                    _row = _dataIndex[_id];
                    _userID = (int)_row["UserID"];
                    _userDataIndex[_userID].Remove(_id);
                    _boardID = (int)_row["BoardID"];
                    if (_passedBoardDataIndex.ContainsKey(_boardID))
                        _passedBoardDataIndex[_boardID].Remove(_id);
                    if (_noPassedBoardDataIndex.ContainsKey(_boardID))
                        _noPassedBoardDataIndex[_boardID].Remove(_id);
                    _dataIndex.Remove(_id);
                    _data.Rows.Remove(_row);
                }
            }
            return num;
        }

        /// <summary>
        /// 删除指定用户的所有记录
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns>受影响的行数</returns>
        public int DeleteByUserID(int userID)
        {
            // Removes every record of one user from the database, then uses that user's list to
            // find each cached row.
            Connection connection = GetConnection();
            string sqlString = SqlString.Delete(
                connection.Type,
                "BoardManager",
                "UserID=" + FieldValue.Int(connection.Type, userID)
            );
            int num = connection.Delete(sqlString);
            Load();
            lock (_dataLock)
            if (_userDataIndex.ContainsKey(userID))
            {
                DataRow _row = null;
                int _id = 0;
                int _boardID = 0;
                for (int i = 0; i < _userDataIndex[userID].Count; i++)
                {
                    _row = _userDataIndex[userID].Values[i];
                    _id = (int)_row["ID"];
                    _boardID = (int)_row["BoardID"];

                    if (_passedBoardDataIndex.ContainsKey(_boardID))
                        _passedBoardDataIndex[_boardID].Remove(_id);

                    if (_noPassedBoardDataIndex.ContainsKey(_boardID))
                        _noPassedBoardDataIndex[_boardID].Remove(_id);

                    _dataIndex.Remove(_id);
                    _data.Rows.Remove(_row);
                }
                _userDataIndex.Remove(userID);
            }

            return num;
        }

        /// <summary>
        /// 删除指定版块的所有记录
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <returns>受影响的行数</returns>
        public int DeleteByBoardID(int boardID)
        {
            // Removes every record of one board; cached rows are found through the board's two
            // lists, and each row is also taken out of its owner's user list.
            Connection connection = GetConnection();
            string sqlString = SqlString.Delete(
                connection.Type,
                "BoardManager",
                "BoardID=" + FieldValue.Int(connection.Type, boardID)
            );
            int num = connection.Delete(sqlString);
            Load();
            lock (_dataLock)
            {
            DataRow row = null;
            int id = 0;
            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    row = _passedBoardDataIndex[boardID].Values[i];
                    id = (int)row["ID"];
                    _userDataIndex[(int)row["UserID"]].Remove(id);
                    _dataIndex.Remove(id);
                    _data.Rows.Remove(row);
                }
                // The board's whole approved entry is dropped after its rows are cleared from the
                // other indexes.
                _passedBoardDataIndex.Remove(boardID);
            }
            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    row = _noPassedBoardDataIndex[boardID].Values[i];
                    id = (int)row["ID"];
                    _userDataIndex[(int)row["UserID"]].Remove(id);
                    _dataIndex.Remove(id);
                    _data.Rows.Remove(row);
                }
                _noPassedBoardDataIndex.Remove(boardID);
            }
            }

            return num;
        }


        /// <summary>
        /// 存在
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <param name="userID">用户ID</param>
        /// <returns>存在返回true</returns>
        /// <remarks>不关心是否已审核</remarks>
        public bool Exists(int boardID, int userID)
        {
            // Reports whether the user has any row on the board, approved or not, by scanning the
            // board's two lists.
            Load();
            lock (_dataLock)
            {
            // The approved list is checked first; a match in either list returns true.
            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_passedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                        return true;
                }
            }
            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_noPassedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                        return true;
                }
            }
            return false;
            }
        }

        /// <summary>
        /// 存在
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <param name="isPassed">是否已经通过审核</param>
        /// <param name="userID">用户ID</param>
        /// <returns>存在返回true</returns>
        public bool Exists(int boardID, bool isPassed, int userID)
        {
            // Checks only the list chosen by isPassed, so a user with an unapproved row gives
            // false when isPassed is true.
            Load();
            lock (_dataLock)
            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                    {
                        if ((int)_passedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                            return true;
                    }
                }
            }
            else
            {
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                    {
                        if ((int)_noPassedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获得用户所有版块ID
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="isPassed">是否已经通过审核</param>
        /// <returns>记录行</returns>
        public int[] GetBoardIDs(int userID, bool isPassed)
        {
            // Returns the board IDs of the user's rows whose flag equals isPassed, in ascending
            // record ID order; no match gives null, not an empty array.
            Load();
            lock (_dataLock)
            if (_userDataIndex.ContainsKey(userID))
            {
                List<int> list = new List<int>();
                DataRow row = null;
                for (int i = 0; i < _userDataIndex[userID].Count; i++)
                {
                    row = _userDataIndex[userID].Values[i];
                    // The flag is read from the row, which UpdateIsPassed keeps current.
                    if (Convert.ToBool(row["IsPassed"]) == isPassed)
                        list.Add((int)row["BoardID"]);
                }

                if (list.Count > 0)
                    return list.ToArray();
            }
            return null;
        }

        /// <summary>
        /// 获得版块的审核状态
        /// </summary>
        /// <returns>版块的审核状态</returns>
        public bool GetIsPassed(int boardID, int userID)
        {
            // Returns true when the pair is in the approved list and false when it is in the
            // unapproved list.
            Load();
            lock (_dataLock)
            {
            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_passedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                        return true;
                }
            }

            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_noPassedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                        return false;
                }
            }
            }
            // Reached only when neither list holds the pair, so callers should check Exists before
            // calling when the record may be absent.
            throw new Exception("不存在 BoardID=" + boardID + ",UserID=" + userID + " 的记录");
        }


        /// <summary>
        /// 获得记录
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>记录行</returns>
        public DataRow GetRow(int id)
        {
            // Returns the cached row itself rather than a copy, so changes made by the caller
            // alter the cache; an unknown ID gives null.
            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
                return _dataIndex[id];
            return null;

        }

        /// <summary>
        /// 获得关系
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <param name="userID">用户ID</param>
        /// <returns>记录行</returns>
        /// <remarks>不关心是否已审核</remarks>
        public DataRow GetRow(int boardID, int userID)
        {
            // Returns the first row of the user on the board, approved rows before unapproved
            // ones; the row is the cached one, not a copy, and no match gives null.
            Load();
            lock (_dataLock)
            {
            DataRow row = null;
            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    row = _passedBoardDataIndex[boardID].Values[i];
                    if ((int)row["UserID"] == userID)
                        return row;
                }
            }

            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    row = _noPassedBoardDataIndex[boardID].Values[i];
                    if ((int)row["UserID"] == userID)
                        return row;
                }
            }
            }
            return null;

        }

        /// <summary>
        /// 获得版块中最前面的记录集
        /// </summary>
        /// <param name="top">返回行数</param>
        /// <returns>记录集</returns>
        public DataTable GetTop(int boardID, bool isPassed, int top)
        {
            // Copies up to top rows of the board's chosen list, in ascending ID order, into a new
            // table with the cache's schema.
            Load();
            lock (_dataLock)
            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    SortedList<int, DataRow> list = _passedBoardDataIndex[boardID];
                    if (list.Count > 0)
                    {
                        // Clone copies only the schema, and ItemArray copies values, so the
                        // returned table is detached from the cache.
                        DataTable dt = _data.Clone();
                        for (int i = 0; i < list.Count; i++)
                        {
                            dt.Rows.Add(list.Values[i].ItemArray);
                            // The count is checked only after each add, so a top of 0 or less
                            // never matches and the whole list is returned.
                            if (dt.Rows.Count == top)
                                return dt;
                        }
                        return dt;
                    }
                }
            }
            else
            {
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    SortedList<int, DataRow> list = _noPassedBoardDataIndex[boardID];
                    if (list.Count > 0)
                    {
                        DataTable dt = _data.Clone();
                        for (int i = 0; i < list.Count; i++)
                        {
                            dt.Rows.Add(list.Values[i].ItemArray);
                            if (dt.Rows.Count == top)
                                return dt;
                        }
                        return dt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获得用户关系
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="isPassed">审核状态为真返回已经通过的圈子,否则返回未通过的圈子</param>
        /// <returns>记录集</returns>
        public DataTable GetTop(int userID, bool isPassed)
        {
            // Gives the user's rows whose flag equals isPassed as a detached table; no match gives
            // null.
            Load();
            lock (_dataLock)
            if (_userDataIndex.ContainsKey(userID))
            {
                SortedList<int, DataRow> list = _userDataIndex[userID];
                if (list.Count > 0)
                {
                    DataTable dt = _data.Clone();
                    for (int i = 0; i < _userDataIndex[userID].Count; i++)
                    {
                        if (Convert.ToBool(_userDataIndex[userID].Values[i]["IsPassed"]) == isPassed)
                            dt.Rows.Add(_userDataIndex[userID].Values[i].ItemArray);
                    }
                    if (dt.Rows.Count > 0)
                        return dt;
                    // The empty table is disposed and null is returned instead of an empty table.
                    dt.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// 获得记录集
        /// </summary>
        /// <param name="boardID">版块ID</param>
        /// <param name="isPassed">是否已经批准</param>
        /// <param name="order">排序字段</param>
        /// <param name="pageSize">页面大小</param>
        /// <param name="pageNo">页编号</param>
        /// <returns>记录集</returns>
        public DataPaging GetPaging(int boardID, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Pages a board's approved or unapproved rows from the cache; a board with no rows in
            // the chosen list gives null.
            Load();
            lock (_dataLock)
            {
            SortedList<int, DataRow> boardRows = null;
            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    boardRows = _passedBoardDataIndex[boardID];
                    if (boardRows.Count == 0)
                        return null;
                }
                else
                    return null;
            }
            else
            {
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    boardRows = _noPassedBoardDataIndex[boardID];
                    if (boardRows.Count == 0)
                        return null;
                }
                else
                    return null;
            }
            // Ordering by ID, ascending or descending, is served straight from the sorted list;
            // any other order goes to DataTableTool at the end.
            if (string.IsNullOrEmpty(order) || order == "ID asc" || order == "ID")
            {
                DataPaging result = new DataPaging();
                // A page size of 0 falls back to 10.
                if (pageSize == 0)
                    pageSize = 10;
                result.PageSize = pageSize;
                result.RowsCount = boardRows.Count;
                // Page count is rounded up: 23 rows at size 10 give 23/10 = 2, and the remainder 3
                // adds one, making 3 pages.
                result.PageCount = result.RowsCount / pageSize;
                if (result.RowsCount % pageSize > 0) result.PageCount++;

                // A page number of 0 or past the end gives the last page; a negative one gives a
                // page chosen by Random.Next, or page 1 when there is only one page.
                if (pageNo == 0 || pageNo > result.PageCount)
                    pageNo = result.PageCount;
                else if (pageNo < 0)
                {
                    if (result.PageCount > 1)
                        pageNo = Random.Next(1, result.PageCount + 1);
                    else
                        pageNo = 1;
                }

                result.PageNo = pageNo;
                result.Value = _data.Clone();

                // Page 2 of 23 rows at size 10 gives startIndex 10 and endIndex 20, so rows 10 to
                // 19; on page 3 endIndex 30 is cut to 23.
                int startIndex = pageSize * (pageNo - 1);
                int endIndex = startIndex + pageSize;

                if (endIndex > result.RowsCount) endIndex = result.RowsCount;
                for (int i = startIndex; i < endIndex; i++)
                {
                    result.Value.Rows.Add(boardRows.Values[i].ItemArray);
                }

                // A previous or next page number of 0 means there is no such page.
                if (pageNo == 1)//没有上一页
                    result.PrevPageNo = 0;
                else
                    result.PrevPageNo = pageNo - 1;

                if (pageNo == result.PageCount)//没有下一页
                    result.NextPageNo = 0;
                else
                    result.NextPageNo = pageNo + 1;
                return result;
            }
            else if (order == "ID desc")
            {
                DataPaging result = new DataPaging();
                if (pageSize == 0)
                    pageSize = 10;
                result.PageSize = pageSize;
                result.RowsCount = boardRows.Count;
                result.PageCount = result.RowsCount / pageSize;
                if (result.RowsCount % pageSize > 0) result.PageCount++;

                if (pageNo == 0 || pageNo > result.PageCount)
                    pageNo = result.PageCount;
                else if (pageNo < 0)
                {
                    if (result.PageCount > 1)
                        pageNo = Random.Next(1, result.PageCount + 1);
                    else
                        pageNo = 1;
                }

                result.PageNo = pageNo;
                result.Value = _data.Clone();

                // Counts back from the last row: with 23 rows at size 10, page 1 takes indexes 22
                // down to 13 and page 2 takes 12 down to 3.
                int startIndex = result.RowsCount - pageSize * (pageNo - 1) - 1;
                int endIndex = startIndex - pageSize;

                // On the last page the lower bound is clamped: page 3 gives startIndex 2 and
                // endIndex -8, raised to -1, so indexes 2, 1 and 0 are taken.
                if (endIndex < -1) endIndex = -1;
                for (int i = startIndex; i > endIndex; i--)
                {
                    result.Value.Rows.Add(boardRows.Values[i].ItemArray);
                }

                if (pageNo == 1)//没有上一页
                    result.PrevPageNo = 0;
                else
                    result.PrevPageNo = pageNo - 1;

                if (pageNo == result.PageCount)//没有下一页
                    result.NextPageNo = 0;
                else
                    result.NextPageNo = pageNo + 1;
                return result;
            }
            // The filter is built from the board ID and the flag's text, True or False, and passed
            // to DataTableTool together with the order string and paging values.
            return DataTableTool.SelectPaging(_data, "BoardID=" + boardID + " and IsPassed=" + isPassed, order, pageSize, pageNo);
            }
        }
        #endregion
    }
}
