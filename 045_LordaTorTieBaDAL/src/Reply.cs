/*
 * Keeps a process-wide, in-memory cache of every Reply row and serves existence checks, counts and
 * paged searches from it, going to the database only for writes and for the full rows of the page
 * it returns. Load fills all cache collections once from the Reply table. Every write runs its SQL
 * first, then calls Load and updates the cached models and index lists under _dataLock so later
 * reads match the table. Paging methods pick IDs from the cache and then fetch only those rows
 * through GetTop. Deleted replies are dropped from the lookup indexes, but their models stay in
 * _data and the board lists with BoardID set to 0, and the paging scans skip them on that value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.TieBa.DAL
{
	/// <summary>
	/// 数据访问类:回复
	/// </summary>
	public partial class Reply
	{
        #region 构造函数
        /// <summary>
        /// Zero means no transaction; any other value is passed to ConnectionPool.GetConnection so
        /// this instance's statements run on that transaction's connection.
        /// </summary>
        private int _transactionID = 0;
        /// <summary>
        /// Fetched lazily by GetConnection and then reused for every later call on this instance.
        /// </summary>
        private Connection _connection;
		public Reply()
		{ }
        /// <summary>
        /// The cache fields are static, so an instance built for a transaction reads and updates
        /// the same cache as every other instance.
        /// </summary>
        public Reply(int transactionID)
        {
            this._transactionID = transactionID;
        }
        #endregion

        #region 连接
        /// <summary>
        /// Picks the pooled connection for "hailitieba" on the first call, with or without the
        /// transaction ID, and returns that same object afterwards.
        /// </summary>
        private Connection GetConnection()
        {
            if (_connection == null)
            {
                if (_transactionID == 0)
                {
                    _connection = ConnectionPool.GetConnection("hailitieba");
                }
                else
                {
                    _connection = ConnectionPool.GetConnection("hailitieba", _transactionID);
                }
            }
            return _connection;
        }
        #endregion

        #region 数据加载
        /// <summary>
        /// Set only after a load pass finishes; Load reads it once before taking the lock and once
        /// inside it, so most calls skip the lock.
        /// </summary>
        private static bool _isDataLoaded = false;
        /// <summary>
        /// Guards every static collection below; C# lock is reentrant, so code already holding it
        /// can call ReLoad, Load or a recursive GetPaging without deadlock.
        /// </summary>
        private static object _dataLock = new object();
        /// <summary>
        /// Every loaded or added reply keyed by ID in ascending order, including deleted ones,
        /// whose BoardID becomes 0; the global paging scans walk it from the end to list the newest
        /// first.
        /// </summary>
        private static SortedList<int, LordaTor.TieBa.DAL.Model.Reply> _data = new SortedList<int, LordaTor.TieBa.DAL.Model.Reply>();
        /// <summary>
        /// Same models keyed by ID for constant-time lookups; a reply leaves this dictionary when
        /// it is deleted, so Exists and the getters treat it as gone.
        /// </summary>
        private static Dictionary<int, LordaTor.TieBa.DAL.Model.Reply> _dataIndex = new Dictionary<int, LordaTor.TieBa.DAL.Model.Reply>();
        /// <summary>
        /// Board ID to that board's replies sorted by ID, passed or not; deleted replies are never
        /// removed here, only marked by BoardID 0.
        /// </summary>
        private static Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>> _boardDataIndex = new Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>>();
        /// <summary>
        /// Topic ID to the topic's approved replies sorted by ID; a cached reply sits in this list
        /// or in the not-passed list, matching its IsPassed flag.
        /// </summary>
        private static Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>> _passedTopicDataIndex = new Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>>();
        /// <summary>
        /// Topic ID to the topic's unapproved replies sorted by ID.
        /// </summary>
        private static Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>> _noPassedTopicDataIndex = new Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>>();
        /// <summary>
        /// User ID to that user's approved replies above floor 1; replies with UserID 0 or less and
        /// floor-1 replies are never listed here.
        /// </summary>
        private static Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>> _userDataIndex = new Dictionary<int, SortedList<int, LordaTor.TieBa.DAL.Model.Reply>>();
        /// <summary>
        /// Builds all six collections from a single query ordered by ID, so each SortedList
        /// receives keys in ascending order.
        /// </summary>
        private void Load()
        {
            if (!_isDataLoaded)
            {
                lock (_dataLock)
                {
                    // Second check inside the lock: a thread that waited while another finished
                    // loading sees the flag set and returns without querying again.
                    if (!_isDataLoaded)
                    {
                        Connection connection = GetConnection();

                        // Only the columns that the cache and keyword search need are selected;
                        // the full rows are read later by GetTop or GetRow.
                        string sqlStr = SqlString.SelectTop(
                            connection.Type,
                            "Reply",
                            "BoardID,Content,Floor,ID,IsPassed,TopicID,UserID",
                            null,
                            "ID asc", false, 0, "ID");

                        DataTable table = connection.SelectTop(sqlStr);
                        if (table != null)
                        {
                            DataRow row = null;
                            // One Topic instance is reused for all floor-1 title lookups in the
                            // loop.
                            Topic topic = new Topic();
                            for (int i = 0; i < table.Rows.Count; i++)
                            {
                                row = table.Rows[i];
                                LordaTor.TieBa.DAL.Model.Reply model = new LordaTor.TieBa.DAL.Model.Reply();
                                model.BoardID = (int)row["BoardID"];
                                // Content is stored lower-cased so paging can match a lower-cased
                                // keyword with Text.Contains.
                                model.LowerContent = row["Content"].ToString().ToLower();
                                model.Floor = (int)row["Floor"];
                                model.ID = (int)row["ID"];
                                model.IsPassed = Convert.ToBool(row["IsPassed"]);
                                model.TopicID = (int)row["TopicID"];
                                // Only the floor-1 reply carries the topic title, so a keyword
                                // search on the title matches once per topic, through its first
                                // floor.
                                if (model.Floor == 1)
                                {
                                    model.LowerTitle = topic.GetLowerTitle(model.TopicID);
                                }
                                model.UserID = (int)row["UserID"];
                                // SortedList.Add and Dictionary.Add throw on a duplicate key, so
                                // each reply ID must appear once in the result.
                                _data.Add(model.ID, model);
                                _dataIndex.Add(model.ID, model);
                                // Index lists are created on first use of a key, so a board, topic
                                // or user with no cached replies has no entry at all.
                                if (!_boardDataIndex.ContainsKey(model.BoardID))
                                {
                                    _boardDataIndex.Add(model.BoardID, new SortedList<int, Model.Reply>());
                                }
                                _boardDataIndex[model.BoardID].Add(model.ID, model);
                                // Approval decides which topic list gets the reply; only approved
                                // replies can enter the user list.
                                if (model.IsPassed)
                                {
                                    if (model.UserID > 0 && model.Floor>1)
                                    {
                                        if (!_userDataIndex.ContainsKey(model.UserID))
                                        {
                                            _userDataIndex.Add(model.UserID, new SortedList<int, Model.Reply>());
                                        }
                                        _userDataIndex[model.UserID].Add(model.ID, model);
                                    }
                                    if (!_passedTopicDataIndex.ContainsKey(model.TopicID))
                                    {
                                        _passedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                                    }
                                    _passedTopicDataIndex[model.TopicID].Add(model.ID, model);
                                }
                                else
                                {
                                    if (!_noPassedTopicDataIndex.ContainsKey(model.TopicID))
                                    {
                                        _noPassedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                                    }
                                    _noPassedTopicDataIndex[model.TopicID].Add(model.ID, model);
                                }
                            }
                            table.Dispose();
                            GC.Collect();
                        }
                        // Set even when the query returned null, so a failed load leaves the cache
                        // empty until ReLoad runs.
                        _isDataLoaded = true;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the whole cache from the database while holding the lock, so no reader sees the
        /// collections half cleared.
        /// </summary>
        private void ReLoad()
        {
            lock (_dataLock)
            {
                // Clearing the flag first is what makes the Load call at the end query again
                // instead of returning at once.
                _isDataLoaded = false;
                System.Threading.Thread.Sleep(1000);
                _dataIndex.Clear();
                _data.Clear();
                _boardDataIndex.Clear();
                _passedTopicDataIndex.Clear();
                _noPassedTopicDataIndex.Clear();
                _userDataIndex.Clear();
                // Load takes _dataLock again; this works because the lock is reentrant for the
                // thread that already holds it.
                Load();
            }
        }
        #endregion

        #region 增加
        /// <summary>
        /// 增加
        /// </summary>
        public int Add(
            string author,
            int boardID,
            string content,
            DateTime? createDate,
            int floor,
            string imageUrl,
            bool isOpened,
            bool isPassed,
            string linkUrl,
            string mediaUrl,
            int topicID,
            int userID)
        {
            // Load runs first so the cache exists before the new reply is added to it; otherwise a
            // later first Load would also read the new row and fail on its duplicate ID.
            Load();

            // createDate must have a value; .Value on a null DateTime? throws
            // InvalidOperationException before anything is written. The time part is dropped, e.g.
            // 14:30 on a given day becomes midnight of that day for ShortCreateDate.
            DateTime shortCreateDate = new DateTime(createDate.Value.Year, createDate.Value.Month, createDate.Value.Day);

            Connection connection = GetConnection();
            string sqlStr = SqlString.Insert(connection.Type,
                "Reply",
                new string[] { "Author", "BoardID", "Content", "CreateDate", "Floor", "ImageUrl", "IsOpened", "IsPassed", "LinkUrl", "MediaUrl", "ShortCreateDate", "TopicID", "UserID" },
                new string[] { FieldValue.String(connection.Type, author), FieldValue.Int(connection.Type, boardID), FieldValue.String(connection.Type, content), FieldValue.DateTime(connection.Type, createDate), FieldValue.Int(connection.Type, floor), FieldValue.String(connection.Type, imageUrl), FieldValue.Bool(connection.Type, isOpened), FieldValue.Bool(connection.Type, isPassed), FieldValue.String(connection.Type, linkUrl), FieldValue.String(connection.Type, mediaUrl), FieldValue.DateTime(connection.Type, shortCreateDate), FieldValue.Int(connection.Type, topicID), FieldValue.Int(connection.Type, userID) });
            connection.Insert(sqlStr);

            // The new ID is read back by TopicID and Floor, so that pair has to single out the
            // inserted row for the cache to get the right ID.
            sqlStr = SqlString.SelectValue(connection.Type, "Reply", "ID", "TopicID=" + FieldValue.Int(connection.Type, topicID) + " and Floor=" + FieldValue.Int(connection.Type, floor), null, "ID");

            LordaTor.TieBa.DAL.Model.Reply model = new LordaTor.TieBa.DAL.Model.Reply();
            model.BoardID = boardID;
            // Empty or null content leaves LowerContent unset.
            if (!string.IsNullOrEmpty(content))
            {
                model.LowerContent = content.ToLower();
            }
            model.Floor = floor;
            model.ID = connection.SelectInt(sqlStr);
            model.IsPassed = isPassed;
            model.TopicID = topicID;
            // As in Load, only the floor-1 reply gets the topic's lower-cased title for keyword
            // matching.
            if (floor == 1)
            {
                Topic topic = new Topic();
                model.LowerTitle = topic.GetLowerTitle(topicID);
            }
            model.UserID = userID;
            // The cache updates here repeat Load's per-row rules, so an added reply lands in the
            // same lists it would get after a reload.
            lock (_dataLock)
            {
            _data.Add(model.ID, model);
            _dataIndex.Add(model.ID, model);
            if (!_boardDataIndex.ContainsKey(boardID))
            {
                _boardDataIndex.Add(boardID, new SortedList<int, Model.Reply>());
            }
            _boardDataIndex[boardID].Add(model.ID, model);
            if (isPassed)
            {
                if (userID > 0 && floor > 1)
                {
                    if (!_userDataIndex.ContainsKey(model.UserID))
                    {
                        _userDataIndex.Add(model.UserID, new SortedList<int, Model.Reply>());
                    }
                    _userDataIndex[model.UserID].Add(model.ID, model);
                }
                if (!_passedTopicDataIndex.ContainsKey(topicID))
                {
                    _passedTopicDataIndex.Add(topicID, new SortedList<int, Model.Reply>());
                }
                _passedTopicDataIndex[topicID].Add(model.ID, model);
            }
            else
            {
                if (!_noPassedTopicDataIndex.ContainsKey(topicID))
                {
                    _noPassedTopicDataIndex.Add(topicID, new SortedList<int, Model.Reply>());
                }
                _noPassedTopicDataIndex[topicID].Add(model.ID, model);
            }
            }
            // Returns the ID read back from the table, which is also the key used in every cache
            // list.
            return model.ID;
        }
        #endregion

        #region 更改
        /// <summary>
        /// 更改开放设置
        /// </summary>
        public int UpdateIsOpened(int id, bool isOpened)
        {
            // Changes only the database; IsOpened is not cached, so no cache update is needed.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Update(
                connection.Type,
                "Reply",
                new string[] { "IsOpened" },
                new string[] { FieldValue.Bool(connection.Type, isOpened) },
                "ID=" + FieldValue.Int(connection.Type, id));

            // Returns the number of rows the update affected, as reported by Connection.Update.
            return connection.Update(sqlStr);
        }

        /// <summary>
        /// 更改审核设置
        /// </summary>
        public int UpdateIsPassed(int id, bool isPassed)
        {
            // The WHERE clause also requires the opposite flag, so a reply already in the
            // requested state is not counted in the returned row count.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Update(
                connection.Type,
                "Reply",
                new string[] { "IsPassed" },
                new string[] { FieldValue.Bool(connection.Type,isPassed)},
                "ID=" + FieldValue.Int(connection.Type,id) + " and IsPassed=" + FieldValue.Bool(connection.Type,!isPassed));
            // The cache is updated on its own test of model.IsPassed below, whatever row count the
            // database returned.
            int returnValue = connection.Update(sqlStr);
            // Ensures the cache is built before it is edited.
            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                LordaTor.TieBa.DAL.Model.Reply model = _dataIndex[id];
                // Nothing changes when the cached flag already matches, which keeps a reply from
                // being added twice to a list.
                if (model.IsPassed != isPassed)
                {
                    model.IsPassed = isPassed;
                    // Approving moves the model from the not-passed topic list to the passed one
                    // and, for a registered user above floor 1, into the user list; revoking
                    // reverses each step.
                    if (isPassed)
                    {

                        if (model.UserID > 0 && model.Floor>1)
                        {
                            if (!_userDataIndex.ContainsKey(model.UserID))
                            {
                                _userDataIndex.Add(model.UserID, new SortedList<int, Model.Reply>());
                            }
                            _userDataIndex[model.UserID].Add(model.ID, model);
                        }
                        if (!_passedTopicDataIndex.ContainsKey(model.TopicID))
                        {
                            _passedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                        }
                        _passedTopicDataIndex[model.TopicID].Add(id, model);
                        _noPassedTopicDataIndex[model.TopicID].Remove(id);
                    }
                    else
                    {
                        // Mirrors the entry condition used when approving, so only replies that
                        // can be in the user list are removed from it.
                        if (model.UserID > 0 && model.Floor>1)
                        {
                            _userDataIndex[model.UserID].Remove(id);
                        }
                        _passedTopicDataIndex[model.TopicID].Remove(id);
                        if (!_noPassedTopicDataIndex.ContainsKey(model.TopicID))
                        {
                            _noPassedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                        }
                        _noPassedTopicDataIndex[model.TopicID].Add(id, model);
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 更改审核设置
        /// </summary>
        public int UpdateIsPassed(int[] ids, bool isPassed)
        {
            // Same rules as the single-ID overload, applied to each ID; the SQL puts all IDs in
            // one "ID in(...)" clause.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Update(
                connection.Type,
                "Reply",
                new string[] { "IsPassed" },
                new string[] { FieldValue.Bool(connection.Type,isPassed) },
                "ID in(" + FieldValue.Ints(_connection.Type, ids) + ") and IsPassed=" + FieldValue.Bool(connection.Type, !isPassed));
            // A single count of changed rows for the whole batch.
            int returnValue = connection.Update(sqlStr);
            Load();
            int id = 0;
            // The lock covers the whole loop, so readers see the batch either before any change or
            // after all of them.
            lock (_dataLock)
            for (int i = 0; i < ids.Length; i++)
            {
                id = ids[i];
                if (_dataIndex.ContainsKey(id))
                {
                    LordaTor.TieBa.DAL.Model.Reply model = _dataIndex[id];
                    // IDs not in the cache, or already in the requested state, are skipped one by
                    // one.
                    if (model.IsPassed != isPassed)
                    {
                        model.IsPassed = isPassed;
                        if (isPassed)
                        {

                            if (model.UserID > 0 && model.Floor>1)
                            {
                                if (!_userDataIndex.ContainsKey(model.UserID))
                                {
                                    _userDataIndex.Add(model.UserID, new SortedList<int, Model.Reply>());
                                }
                                _userDataIndex[model.UserID].Add(model.ID, model);
                            }
                            if (!_passedTopicDataIndex.ContainsKey(model.TopicID))
                            {
                                _passedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                            }
                            _passedTopicDataIndex[model.TopicID].Add(id, model);
                            _noPassedTopicDataIndex[model.TopicID].Remove(id);
                        }
                        else
                        {
                            if (model.UserID > 0 && model.Floor>1)
                            {
                                _userDataIndex[model.UserID].Remove(id);
                            }
                            _passedTopicDataIndex[model.TopicID].Remove(id);
                            if (!_noPassedTopicDataIndex.ContainsKey(model.TopicID))
                            {
                                _noPassedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                            }
                            _noPassedTopicDataIndex[model.TopicID].Add(id, model);
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 楼主通过
        /// </summary>
        public int UpdatePassed(int topicID)
        {
            // Approves only the floor-1 reply of the topic, both in the table and in the cache.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Update(
                connection.Type,
                "Reply",
                new string[] { "IsPassed" },
                new string[] { FieldValue.Bool(connection.Type, true) },
                "TopicID=" + FieldValue.Int(connection.Type, topicID) + " and Floor=" + FieldValue.Int(connection.Type, 1));
            // The cache step runs after the SQL whatever count it returns.
            int returnValue = connection.Update(sqlStr);
            Load();
            // The not-passed list is sorted by ID, so Values[0] is its lowest ID; the Floor == 1
            // check confirms that this entry is the first floor before it is moved.
            lock (_dataLock)
            if (_noPassedTopicDataIndex.ContainsKey(topicID) && _noPassedTopicDataIndex[topicID].Count > 0 && _noPassedTopicDataIndex[topicID].Values[0].Floor == 1)
            {
                // Only this one model moves from the not-passed list to the passed list; other
                // unapproved replies of the topic stay where they are.
                LordaTor.TieBa.DAL.Model.Reply model = _noPassedTopicDataIndex[topicID].Values[0];
                model.IsPassed = true;
                if (model.UserID > 0 && model.Floor>1)
                {
                    if (!_userDataIndex.ContainsKey(model.UserID))
                    {
                        _userDataIndex.Add(model.UserID, new SortedList<int, Model.Reply>());
                    }
                    _userDataIndex[model.UserID].Add(model.ID, model);
                }
                if (!_passedTopicDataIndex.ContainsKey(model.TopicID))
                {
                    _passedTopicDataIndex.Add(model.TopicID, new SortedList<int, Model.Reply>());
                }
                _passedTopicDataIndex[model.TopicID].Add(model.ID, model);
                _noPassedTopicDataIndex[model.TopicID].Remove(model.ID);
            }
            return returnValue;
        }
        #endregion

        #region 删除
        /// <summary>
        /// 根据ID删除
        /// </summary>
        public int Delete(int id)
        {
            // Deletes the row from the table, then removes the reply from the cache lookups.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Delete(connection.Type, "Reply", "ID=" + FieldValue.Int(connection.Type, id));
            int returnValue = connection.Delete(sqlStr);
            // Builds the cache if needed so the model can be found and unlinked.
            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                LordaTor.TieBa.DAL.Model.Reply model = _dataIndex[id];
                // Same condition used to enter the user list, so the Remove targets a list that
                // holds this reply.
                if (model.UserID > 0 && model.Floor>1 && model.IsPassed)
                {
                    _userDataIndex[model.UserID].Remove(id);
                }
                if (_passedTopicDataIndex.ContainsKey(model.TopicID))
                {
                    _passedTopicDataIndex[model.TopicID].Remove(id);
                }
                if (_noPassedTopicDataIndex.ContainsKey(model.TopicID))
                {
                    _noPassedTopicDataIndex[model.TopicID].Remove(id);
                }
                // Removing the ID from _dataIndex makes Exists return false and GetBoardID or
                // GetTopicID throw for this ID.
                _dataIndex.Remove(id);
                // The model stays in _data and in its board list; BoardID 0 is what the paging
                // scans test to skip it.
                model.BoardID = 0;
            }
            return returnValue;
        }
        /// <summary>
        /// Batch version of Delete(int): one SQL statement for all IDs, then the same cache steps
        /// for each ID found in the cache.
        /// </summary>
        public int Delete(int[] ids)
        {
            Connection connection = GetConnection();
            string sqlStr = SqlString.Delete(connection.Type, "Reply", "ID in(" + FieldValue.Ints(connection.Type, ids) + ")");
            int returnValue = connection.Delete(sqlStr);
            int id = 0;
            Load();
            lock (_dataLock)
            for (int i = 0; i < ids.Length; i++)
            {
                id = ids[i];
                if (_dataIndex.ContainsKey(id))
                {
                    LordaTor.TieBa.DAL.Model.Reply model = _dataIndex[id];
                    if (model.UserID > 0 && model.Floor>1 && model.IsPassed)
                    {
                        _userDataIndex[model.UserID].Remove(id);
                    }
                    if (_passedTopicDataIndex.ContainsKey(model.TopicID))
                    {
                        _passedTopicDataIndex[model.TopicID].Remove(id);
                    }
                    if (_noPassedTopicDataIndex.ContainsKey(model.TopicID))
                    {
                        _noPassedTopicDataIndex[model.TopicID].Remove(id);
                    }
                    _dataIndex.Remove(id);
                    model.BoardID = 0;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 根据板块ID删除所有相关记录
        /// </summary>
        public int DeleteByBoardID(int boardID)
        {
            // Deletes every reply of the board from the table.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Delete(connection.Type, "Reply", "BoardID=" + FieldValue.Int(connection.Type, boardID));
            int returnValue = connection.Delete(sqlStr);
            Load();
            // The cache is rebuilt only when the board had cached replies; otherwise nothing in
            // memory refers to it.
            lock (_dataLock)
            if (_boardDataIndex.ContainsKey(boardID))
            {
                // Instead of unlinking each reply, the whole cache is reloaded from the table,
                // which no longer holds the board's rows.
                ReLoad();
            }
            return returnValue;
        }
        /// <summary>
        /// 根据帖子ID删除所有相关记录
        /// </summary>
        public int DeleteByTopicID(int topicID, bool isPassed)
        {
            // Deletes only the topic's replies whose IsPassed equals the argument, so the cache
            // step clears just the matching topic list.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Delete(connection.Type, "Reply", "TopicID=" + FieldValue.Int(connection.Type, topicID) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed));
            int returnValue = connection.Delete(sqlStr);
            Load();
            lock (_dataLock)
            {
            // Each model in the list is dropped from _dataIndex and the user list and marked with
            // BoardID 0; then the whole topic entry is removed.
            if (isPassed && _passedTopicDataIndex.ContainsKey(topicID))
            {
                SortedList<int, LordaTor.TieBa.DAL.Model.Reply> models = _passedTopicDataIndex[topicID];
                for (int i = 0; i < models.Count; i++)
                {
                    LordaTor.TieBa.DAL.Model.Reply model = models.Values[i];
                    if (model.UserID > 0 && model.Floor>1 && model.IsPassed)
                    {
                        _userDataIndex[model.UserID].Remove(model.ID);
                    }
                    // The model remains in _data and the board list, where BoardID 0 keeps it out
                    // of paging results.
                    _dataIndex.Remove(model.ID);
                    model.BoardID = 0;
                }
                // Removing the key, rather than emptying the list, makes later lookups for this
                // topic see no passed replies at all.
                _passedTopicDataIndex.Remove(topicID);
            }
            // Unapproved replies are handled the same way through the not-passed list.
            if (!isPassed && _noPassedTopicDataIndex.ContainsKey(topicID))
            {
                SortedList<int, LordaTor.TieBa.DAL.Model.Reply> models = _noPassedTopicDataIndex[topicID];
                for (int i = 0; i < models.Count; i++)
                {
                    LordaTor.TieBa.DAL.Model.Reply model = models.Values[i];
                    if (model.UserID > 0 && model.Floor>1 && model.IsPassed)
                    {
                        _userDataIndex[model.UserID].Remove(model.ID);
                    }
                    _dataIndex.Remove(model.ID);
                    model.BoardID = 0;
                }
                _noPassedTopicDataIndex.Remove(topicID);
            }
            }
            return returnValue;
        }
        /// <summary>
        /// 根据多个帖子ID删除所有相关记录
        /// </summary>
        public int DeleteByTopicIDs(int[] topicIDs, bool isPassed)
        {
            // Batch version of DeleteByTopicID: one SQL statement for all topic IDs, then the same
            // cache steps topic by topic.
            Connection connection = GetConnection();
            string sqlStr = SqlString.Delete(connection.Type, "Reply", "TopicID in(" + FieldValue.Ints(connection.Type, topicIDs) + ") and IsPassed=" + FieldValue.Bool(connection.Type, isPassed));
            int returnValue = connection.Delete(sqlStr);
            int topicID = 0;
            SortedList<int, LordaTor.TieBa.DAL.Model.Reply> models = null;
            Load();
            // The lock covers the whole loop over topic IDs.
            lock (_dataLock)
            for (int i = 0; i < topicIDs.Length; i++)
            {
                topicID = topicIDs[i];
                if (isPassed && _passedTopicDataIndex.ContainsKey(topicID))
                {
                    models = _passedTopicDataIndex[topicID];
                    for (int n = 0; n < models.Count; n++)
                    {
                        LordaTor.TieBa.DAL.Model.Reply model = models.Values[n];
                        if (model.UserID > 0 && model.Floor>1 && model.IsPassed)
                        {
                            _userDataIndex[model.UserID].Remove(model.ID);
                        }
                        _dataIndex.Remove(model.ID);
                        model.BoardID = 0;
                    }
                    _passedTopicDataIndex.Remove(topicID);
                }
                if (!isPassed && _noPassedTopicDataIndex.ContainsKey(topicID))
                {
                    models = _noPassedTopicDataIndex[topicID];
                    for (int n = 0; n < models.Count; n++)
                    {
                        LordaTor.TieBa.DAL.Model.Reply model = models.Values[n];
                        if (model.UserID > 0 && model.Floor>1 && model.IsPassed)
                        {
                            _userDataIndex[model.UserID].Remove(model.ID);
                        }
                        _dataIndex.Remove(model.ID);
                        model.BoardID = 0;
                    }
                    _noPassedTopicDataIndex.Remove(topicID);
                }
            }
            return returnValue;
        }
        #endregion

        /// <summary>
        /// Answers from the cache, so a reply counts as existing from its Add or load until one of
        /// the delete methods removes it.
        /// </summary>
        public bool Exists(int id)
        {
            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only if the reply is cached and its board is one of boardIDs; a null list gives
        /// false and an empty list never matches.
        /// </summary>
        public bool Exists(int id, int[] boardIDs)
        {
            if (boardIDs == null)
            {
                return false;
            }

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = _dataIndex[id].BoardID;
                // A linear scan; e.g. a reply on board 7 with boardIDs {3, 7} matches on the
                // second entry.
                for (int i = 0; i < boardIDs.Length; i++)
                {
                    if (boardIDs[i] == boardID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The ID must be cached; the dictionary indexer throws KeyNotFoundException for an unknown
        /// or deleted ID.
        /// </summary>
        public int GetBoardID(int id)
        {
            Load();
            lock (_dataLock)
            return _dataIndex[id].BoardID;
        }

        /// <summary>
        /// 获取板块ID
        /// </summary>
        public int GetBoardIDByTopicID(int topicID)
        {
            // The board is read from the topic's lowest-ID approved reply when there is one, else
            // from its lowest-ID unapproved reply.
            Load();
            lock (_dataLock)
            if (_passedTopicDataIndex.ContainsKey(topicID) && _passedTopicDataIndex[topicID].Count > 0)
            {
                return _passedTopicDataIndex[topicID].Values[0].BoardID;
            }
            else
            {
                // If the topic has no entry in either list, this indexer throws
                // KeyNotFoundException.
                return _noPassedTopicDataIndex[topicID].Values[0].BoardID;
            }
        }

        /// <summary>
        /// Returns one board ID per input ID in the same order; null input gives null, and any
        /// unknown ID makes GetBoardID throw.
        /// </summary>
        public int[] GetBoardIDs(int[] ids)
        {
            if (ids == null)
            {
                return null;
            }

            int[] boardIDs = new int[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                boardIDs[i] = GetBoardID(ids[i]);
            }
            return boardIDs;
        }

        /// <summary>
        /// Counts the topic's replies in the chosen list with an ID up to and including maxID,
        /// because the list is sorted by ID. E.g. passed IDs 5, 8, 12 and maxID 8 give IndexOfKey
        /// 1, so 2. If maxID is not in that list, the result is 0.
        /// </summary>
        public int GetCount(int topicID, int maxID, bool isPassed)
        {
            Load();
            lock (_dataLock)
            if (isPassed)
            {
                if (_passedTopicDataIndex.ContainsKey(topicID) && _passedTopicDataIndex[topicID].ContainsKey(maxID))
                {
                    return _passedTopicDataIndex[topicID].IndexOfKey(maxID) + 1;
                }
            }
            else
            {
                if (_noPassedTopicDataIndex.ContainsKey(topicID) && _noPassedTopicDataIndex[topicID].ContainsKey(maxID))
                {
                    return _noPassedTopicDataIndex[topicID].IndexOfKey(maxID) + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Keeps the input order of the IDs that pass Exists(id, boardIDs); returns null, not an
        /// empty array, when either input is null or nothing matches.
        /// </summary>
        public int[] GetIDs(int[] ids, int[] boardIDs)
        {
            if (ids == null || boardIDs == null)
            {
                return null;
            }
            
            List<int> idsList = new List<int>();
            for (int i = 0; i < ids.Length; i++)
            {
                if (Exists(ids[i], boardIDs))
                {
                    idsList.Add(ids[i]);
                }
            }
            if (idsList.Count > 0)
            {
                return idsList.ToArray();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the Floor of the highest-ID reply in the passed list and in the not-passed list
        /// and returns the larger; 0 when the topic has neither.
        /// </summary>
        public int GetMaxFloor(int topicID)
        {
            int floor = 0;

            Load();
            lock (_dataLock)
            {
            if (_passedTopicDataIndex.ContainsKey(topicID) && _passedTopicDataIndex[topicID].Count > 0)
            {
                // Values[Count - 1] is the reply with the largest ID in the sorted list.
                floor = _passedTopicDataIndex[topicID].Values[_passedTopicDataIndex[topicID].Count - 1].Floor;
            }
            if (_noPassedTopicDataIndex.ContainsKey(topicID) && _noPassedTopicDataIndex[topicID].Count > 0)
            {
                int tempFloor = _noPassedTopicDataIndex[topicID].Values[_noPassedTopicDataIndex[topicID].Count - 1].Floor;
                if (tempFloor > floor)
                {
                    floor = tempFloor;
                }
            }
            }

            return floor;
        }

        /// <summary>
        /// Like GetBoardID, the ID must be in _dataIndex or the indexer throws.
        /// </summary>
        public int GetTopicID(int id)
        {
            Load();
            lock (_dataLock)
            return _dataIndex[id].TopicID;
        }

        /// <summary>
        /// Maps each reply ID to its topic ID in input order; null input gives null.
        /// </summary>
        public int[] GetTopicIDs(int[] ids)
        {
            if (ids == null)
            {
                return null;
            }

            int[] topicIDs = new int[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                topicIDs[i] = GetTopicID(ids[i]);
            }
            return topicIDs;
        }

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
        public DataRow GetRow(int id)
        {
            // Reads all columns straight from the table, not from the cache, so it also sees
            // columns the cache does not hold.
            Connection connection = GetConnection();
            string sqlStr = SqlString.SelectRow(
                connection.Type,
                "Reply",
                "Author,BoardID,Content,CreateDate,Floor,ID,ImageUrl,IsOpened,IsPassed,LinkUrl,MediaUrl,ShortCreateDate,TopicID,UserID",
                "ID=" + FieldValue.Int(connection.Type, id), null, "ID");

            return connection.SelectRow(sqlStr);
        }
        /// <summary>
        /// Looks the row up by topic and floor instead of by ID, again directly in the table.
        /// </summary>
        public DataRow GetRow(int topicID, int floor)
        {
            Connection connection = GetConnection();
            string sqlStr = SqlString.SelectRow(
                connection.Type,
                "Reply",
                "Author,BoardID,Content,CreateDate,Floor,ID,ImageUrl,IsOpened,IsPassed,LinkUrl,MediaUrl,ShortCreateDate,TopicID,UserID",
                "TopicID="+FieldValue.Int(connection.Type,topicID)+" and Floor=" + FieldValue.Int(connection.Type, floor), null, "ID");

            return connection.SelectRow(sqlStr);
        }

        /// <summary>
        /// ids is a comma-joined list of integer IDs that the paging methods build from cached
        /// models and place unquoted inside "ID in(...)".
        /// </summary>
        private DataTable GetTop(string ids, string order)
        {
            Connection connection = GetConnection();
            // The order argument decides the row order of the returned page, independent of the
            // order in which the IDs were collected.
            string sqlStr = SqlString.SelectTop(
                connection.Type,
                "Reply",
                "Author,BoardID,Content,CreateDate,Floor,ID,ImageUrl,IsOpened,IsPassed,LinkUrl,MediaUrl,ShortCreateDate,TopicID,UserID",
                "ID in("+ids+")", order, false, 0, "ID");

            return connection.SelectTop(sqlStr);
        }

        /// <summary>
        /// Searches every cached reply with the given approval state for the keyword in its title
        /// or content, newest first, and returns one page of full rows. Null is returned when the
        /// cache is empty or nothing matches.
        /// </summary>
        public DataPaging GetPaging(bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_dataIndex.Count > 0)
            {
                // keyword must not be null, since ToLower is called on it; an empty keyword is
                // passed to Text.Contains as it is.
                keyword = keyword.ToLower();

                DataPaging paging = new DataPaging();
                // A pageSize of 0 falls back to 10; the value is used as a divisor below.
                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                paging.PageSize = pageSize;
                paging.PageNo = pageNo;

                string ids = null;
                // Window in 1-based match numbers: pageSize 10 and pageNo 3 give matches 21 to 30.
                int beginIndex = pageSize * (pageNo - 1) + 1;
                int endIndex = beginIndex + pageSize - 1;

                // Walks from the highest ID down, so match number 1 is the newest matching reply.
                for (int i = _data.Count - 1; i > -1; i--)
                {
                    // BoardID > 0 skips replies marked deleted, which still sit in _data.
                    if (_data.Values[i].IsPassed == isPassed && _data.Values[i].BoardID > 0)
                    {
                        // Matches on the lower-cased title, set only on floor-1 replies, or the
                        // lower-cased content.
                        if (Text.Contains(_data.Values[i].LowerTitle, keyword) || Text.Contains(_data.Values[i].LowerContent, keyword))
                        {
                            paging.RowsCount++;
                            // Every match is counted to size the page set, but only those inside
                            // the window add their ID.
                            if (paging.RowsCount >= beginIndex && paging.RowsCount <= endIndex)
                            {
                                if (ids == null)
                                {
                                    ids = _data.Values[i].ID.ToString();
                                }
                                else
                                {
                                    ids += "," + _data.Values[i].ID;
                                }
                            }
                        }
                    }
                }
                // No matches at all gives null instead of an empty page.
                if (paging.RowsCount > 0)
                {
                    // Rounds up: 25 matches with pageSize 10 give 2, plus 1 for the remainder of
                    // 5, so 3 pages.
                    paging.PageCount = paging.RowsCount / pageSize;
                    if (paging.RowsCount % pageSize > 0) paging.PageCount++;

                    // Page 0 or a page past the end is turned into the last page and the search
                    // reruns with it, still inside the reentrant lock; e.g. pageNo 9 of 3 pages
                    // becomes 3.
                    if (pageNo == 0 || pageNo > paging.PageCount)
                    {
                        pageNo = paging.PageCount;
                        return GetPaging(isPassed, keyword, pageSize, pageNo);
                    }
                    // A negative page number is replaced by the value of Random.Next(1, PageCount
                    // + 1), or 1 when there is a single page, and the search reruns.
                    if (pageNo < 0)
                    {
                        if (paging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, paging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                        return GetPaging(isPassed, keyword, pageSize, pageNo);
                    }

                    // Fetches only the selected IDs from the table, returned in ascending ID
                    // order, though they were picked newest first.
                    paging.Value = GetTop(ids, "ID asc");

                    // Zero in PrevPageNo or NextPageNo stands for no previous or next page.
                    if (pageNo == 1)
                    {
                        paging.PrevPageNo = 0;
                    }
                    else
                    {
                        paging.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == paging.PageCount)
                    {
                        paging.NextPageNo = 0;
                    }
                    else
                    {
                        paging.NextPageNo = pageNo + 1;
                    }

                    return paging;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same search as the overload without userID, but when viewing every topic is not enabled
        /// for guests or for users, each reply is kept only if its board lets this viewer see
        /// topics. A userID of 0 or less is treated as a guest.
        /// </summary>
        public DataPaging GetPaging(bool isPassed, string keyword, int pageSize, int pageNo, int userID)
        {
            // Board.EnableGuestViewAllTopic applies to guests and Board.EnableUserViewAllTopic to
            // signed-in users; when the one that applies is on, no per-board check is done.
            if (userID <= 0)
            {
                if (Board.EnableGuestViewAllTopic)
                {
                    return GetPaging(isPassed, keyword, pageSize, pageNo);
                }
            }
            else
            {
                if (Board.EnableUserViewAllTopic)
                {
                    return GetPaging(isPassed, keyword, pageSize, pageNo);
                }
            }

            Load();

            lock (_dataLock)
            if (_dataIndex.Count > 0)
            {
                keyword = keyword.ToLower();

                DataPaging paging = new DataPaging();
                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                paging.PageSize = pageSize;
                paging.PageNo = pageNo;

                // Helper objects are created once here and reused for every reply in the scan.
                Board board = new Board();
                LordaTor.TieBa.DAL.Model.Board modelBoard = null;
                BoardMember boardMember = new BoardMember();
                BoardManager boardManager = new BoardManager();

                string ids = null;
                int beginIndex = pageSize * (pageNo - 1) + 1;
                int endIndex = beginIndex + pageSize - 1;

                // Same newest-first scan and window counting as the unfiltered overload, with the
                // access check before the keyword test.
                for (int i = _data.Count - 1; i > -1; i--)
                {
                    if (_data.Values[i].IsPassed == isPassed && _data.Values[i].BoardID > 0)
                    {
                        // The board model is fetched for every candidate reply.
                        modelBoard = board.GetModel(_data.Values[i].BoardID);
                        // Access order: guest viewing on lets everyone through; otherwise guests
                        // are skipped, then user viewing on lets any signed-in user through;
                        // otherwise membership is required when member viewing is on, and board
                        // manager status when it is off.
                        if (!modelBoard.EnableGuestViewTopic)
                        {
                            if (userID <= 0)
                            {
                                continue;
                            }
                            else if (!modelBoard.EnableUserViewTopic)
                            {
                                if (modelBoard.EnableMemberViewTopic)
                                {
                                    if (!boardMember.Exists(modelBoard.ID, true, userID))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (!boardManager.Exists(modelBoard.ID, true, userID))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        // Skipped replies are neither counted nor collected, so RowsCount and
                        // PageCount reflect only what this viewer may see.
                        if (Text.Contains(_data.Values[i].LowerTitle, keyword) || Text.Contains(_data.Values[i].LowerContent, keyword))
                        {
                            paging.RowsCount++;
                            if (paging.RowsCount >= beginIndex && paging.RowsCount <= endIndex)
                            {
                                if (ids == null)
                                {
                                    ids = _data.Values[i].ID.ToString();
                                }
                                else
                                {
                                    ids += "," + _data.Values[i].ID;
                                }
                            }
                        }
                    }
                }
                if (paging.RowsCount > 0)
                {
                    paging.PageCount = paging.RowsCount / pageSize;
                    if (paging.RowsCount % pageSize > 0) paging.PageCount++;

                    if (pageNo == 0 || pageNo > paging.PageCount)
                    {
                        pageNo = paging.PageCount;
                        // The rerun passes userID again, so the same access filter applies to the
                        // corrected page number.
                        return GetPaging(isPassed, keyword, pageSize, pageNo, userID);
                    }
                    if (pageNo < 0)
                    {
                        if (paging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, paging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                        return GetPaging(isPassed, keyword, pageSize, pageNo, userID);
                    }

                    paging.Value = GetTop(ids, "ID asc");

                    if (pageNo == 1)
                    {
                        paging.PrevPageNo = 0;
                    }
                    else
                    {
                        paging.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == paging.PageCount)
                    {
                        paging.NextPageNo = 0;
                    }
                    else
                    {
                        paging.NextPageNo = pageNo + 1;
                    }

                    return paging;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Keyword search limited to one board's list, with the same window, page correction and
        /// null results as the global overload.
        /// </summary>
        public DataPaging GetPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Load();
            
            lock (_dataLock)
            if (_boardDataIndex.ContainsKey(boardID))
            {
                // The board list still holds deleted replies, which carry BoardID 0, so the
                // BoardID > 0 test below is what leaves them out.
                SortedList<int, LordaTor.TieBa.DAL.Model.Reply> topics = _boardDataIndex[boardID];
                if (topics.Count > 0)
                {
                    keyword = keyword.ToLower();

                    DataPaging paging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    paging.PageSize = pageSize;
                    paging.PageNo = pageNo;

                    string ids = null;
                    int beginIndex = pageSize * (pageNo - 1) + 1;
                    int endIndex = beginIndex + pageSize - 1;

                    // Walks the board list from its highest ID down, so match 1 is the board's
                    // newest matching reply.
                    for (int i = topics.Count - 1; i > -1; i--)
                    {
                        // Filters by approval state here because the board list holds passed and
                        // unapproved replies together.
                        if (topics.Values[i].IsPassed == isPassed && topics.Values[i].BoardID > 0)
                        {
                            if (Text.Contains(topics.Values[i].LowerTitle, keyword) || Text.Contains(topics.Values[i].LowerContent, keyword))
                            {
                                paging.RowsCount++;
                                if (paging.RowsCount >= beginIndex && paging.RowsCount <= endIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = topics.Values[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids += "," + topics.Values[i].ID;
                                    }
                                }
                            }
                        }
                    }
                    if (paging.RowsCount > 0)
                    {
                        paging.PageCount = paging.RowsCount / pageSize;
                        if (paging.RowsCount % pageSize > 0) paging.PageCount++;

                        // Corrected page numbers rerun this board-scoped overload, not the global
                        // one.
                        if (pageNo == 0 || pageNo > paging.PageCount)
                        {
                            pageNo = paging.PageCount;
                            return GetPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }
                        if (pageNo < 0)
                        {
                            if (paging.PageCount > 1)
                            {
                                pageNo = Random.Next(1, paging.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }

                        paging.Value = GetTop(ids, "ID asc");

                        if (pageNo == 1)
                        {
                            paging.PrevPageNo = 0;
                        }
                        else
                        {
                            paging.PrevPageNo = pageNo - 1;
                        }
                        if (pageNo == paging.PageCount)
                        {
                            paging.NextPageNo = 0;
                        }
                        else
                        {
                            paging.NextPageNo = pageNo + 1;
                        }

                        return paging;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Pages through one topic's replies in the chosen approval state, oldest first, with no
        /// keyword; every entry in the topic list counts as a row.
        /// </summary>
        public DataPaging GetPaging(int topicID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            {
            SortedList<int, LordaTor.TieBa.DAL.Model.Reply> topics = null;
            // Either list may be missing for the topic; both missing cases end in null.
            if (isPassed)
            {
                if (_passedTopicDataIndex.ContainsKey(topicID))
                {
                    topics = _passedTopicDataIndex[topicID];
                }
            }
            else
            {
                if (_noPassedTopicDataIndex.ContainsKey(topicID))
                {
                    topics = _noPassedTopicDataIndex[topicID];
                }
            }
            if (topics != null)
            {
                if (topics.Count > 0)
                {
                    DataPaging paging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    paging.PageSize = pageSize;
                    // Each reply in the list is one row, so the page count comes straight from the
                    // list size, e.g. 25 replies at pageSize 10 give 3 pages.
                    paging.RowsCount = topics.Count;
                    paging.PageCount = paging.RowsCount / pageSize;
                    if (paging.RowsCount % pageSize > 0) paging.PageCount++;
                    // Out-of-range pages are corrected in place rather than by a rerun, because
                    // the count does not depend on the page.
                    if (pageNo == 0 || pageNo > paging.PageCount)
                    {
                        pageNo = paging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (paging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, paging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    paging.PageNo = pageNo;

                    string ids = null;
                    // 0-based list indexes: pageSize 10 and pageNo 3 give indexes 20 up to but not
                    // including 30.
                    int beginIndex = pageSize * (pageNo - 1);
                    int endIndex = beginIndex + pageSize;
                    // Clips the last page to the list size, e.g. 25 replies make page 3 cover
                    // indexes 20 to 24.
                    if (endIndex > paging.RowsCount)
                    {
                        endIndex = paging.RowsCount;
                    }

                    // Ascending indexes on an ID-sorted list take the oldest replies first.
                    for (int i = beginIndex; i < endIndex; i++)
                    {
                        if (ids == null)
                        {
                            ids = topics.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids = ids + "," + topics.Values[i].ID;
                        }
                    }

                    // Rows come back by ascending ID, the same order the IDs were taken.
                    paging.Value = GetTop(ids, "ID asc");

                    if (pageNo == 1)
                    {
                        paging.PrevPageNo = 0;
                    }
                    else
                    {
                        paging.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == paging.PageCount)
                    {
                        paging.NextPageNo = 0;
                    }
                    else
                    {
                        paging.NextPageNo = pageNo + 1;
                    }

                    return paging;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            }
        }

        /// <summary>
        /// Pages through one user's approved replies above floor 1, newest first; null when the
        /// user has none in the cache.
        /// </summary>
        public DataPaging GetPaging(int userID, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_userDataIndex.ContainsKey(userID))
            {
                // The user list holds only approved replies, so no approval filter is needed here.
                SortedList<int, LordaTor.TieBa.DAL.Model.Reply> topics = _userDataIndex[userID];
                if (topics.Count > 0)
                {
                    DataPaging paging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    paging.PageSize = pageSize;
                    // As in the topic overload, each list entry is one row, and out-of-range pages
                    // are corrected in place.
                    paging.RowsCount = topics.Count;
                    paging.PageCount = paging.RowsCount / pageSize;
                    if (paging.RowsCount % pageSize > 0) paging.PageCount++;
                    if (pageNo == 0 || pageNo > paging.PageCount)
                    {
                        pageNo = paging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (paging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, paging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    paging.PageNo = pageNo;

                    string ids = null;
                    // Counts back from the end of the list: with 25 replies and pageSize 10, page
                    // 1 starts at index 24 and page 3 at index 4.
                    int beginIndex = paging.RowsCount - pageSize * (pageNo - 1) - 1;
                    int endIndex = beginIndex - pageSize;
                    // Stops the walk at index 0, e.g. page 3 of 25 would give -6 and is clipped to
                    // -1 so indexes 4 down to 0 are used.
                    if (endIndex < -1)
                    {
                        endIndex = -1;
                    }

                    // Descending indexes take the newest replies first.
                    for (int i = beginIndex; i > endIndex; i--)
                    {
                        if (ids == null)
                        {
                            ids = topics.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids = ids + "," + topics.Values[i].ID;
                        }
                    }

                    // "ID desc" keeps the fetched rows in the same newest-first order as the
                    // selection.
                    paging.Value = GetTop(ids, "ID desc");

                    if (pageNo == 1)
                    {
                        paging.PrevPageNo = 0;
                    }
                    else
                    {
                        paging.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == paging.PageCount)
                    {
                        paging.NextPageNo = 0;
                    }
                    else
                    {
                        paging.NextPageNo = pageNo + 1;
                    }

                    return paging;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
	}
}
