/*
 * Keeps a process-wide in-memory index of the Topic table beside the database and answers most
 * lookups, Top lists and paging requests from it. Load fills the static indexes once, under
 * _dataLock with a double check, from one query ordered by ID. Most write methods run their SQL
 * first through this instance's connection, then call Load, then patch the indexes while holding
 * _dataLock. _dataIndex holds one Model.Topic per cached topic, and the pin, board, flag and user
 * lists hold those same objects, but only for topics whose IsPassed is true. Pin keys are doubles
 * of the form pin number + ID / 10^10, and Int32.MaxValue in TopNumber or BoardTopNumber means not
 * pinned. Paging methods choose the IDs of a page from the indexes and then fetch the full rows
 * from the database through the private GetTop overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.TieBa.DAL.Model;

namespace LordaTor.TieBa.DAL
{
    /// <summary>
    /// 数据访问类:Topic
    /// </summary>
    public class Topic
    {
        /// <summary>
        /// Connection taken from the pool on first use by GetConnection and reused by every later
        /// call on this instance; it belongs to the instance, while all the indexes below are
        /// static and shared by every instance.
        /// </summary>
        private Connection _connection;
        /// <summary>
        /// Zero means no transaction; any other value is handed to ConnectionPool.GetConnection
        /// together with the pool name, and it is set only by the constructor that takes it.
        /// </summary>
        private int _transactionID;

        /// <summary>
        /// Set true once Load has filled the indexes and never set back to false in this class, so
        /// the cache lives for the whole process. It is read without the lock for the fast path and
        /// read again inside the lock.
        /// </summary>
        private static bool _isDataLoaded = false;
        /// <summary>
        /// Guards every static index below; Load, the write methods and the readers that touch the
        /// indexes lock it. Monitor locks are reentrant, so locked code can call GetID, GetBoardID
        /// and the paging methods recursively on the same thread without deadlocking.
        /// </summary>
        private static object _dataLock = new object();
        /// <summary>
        /// Schema-only table whose column order (BoardID, CreateDate, ID, ImageUrl, IsOpened,
        /// IsPassed, Title) matches the positional values passed to Rows.Add in the Top methods;
        /// GetSimpleRow makes detached rows from it and the Top methods Clone it for their results.
        /// </summary>
        private static DataTable _dataStruct = new DataTable("datatable");
        /// <summary>
        /// Every cached topic keyed by ID, approved or not. It is the only index holding unapproved
        /// topics, and the lookups by ID (GetBoardID, GetTitle, GetUserID and others) read it
        /// through the Dictionary indexer.
        /// </summary>
        private static Dictionary<int, Model.Topic> _dataIndex = new Dictionary<int, Model.Topic>();
        /// <summary>
        /// Site-wide pinned topics that are passed and have TopNumber below Int32.MaxValue. The key
        /// is TopNumber + ID / 10^10: TopNumber 3 and ID 12345 give 3.0000012345. The largest int
        /// ID adds under 0.22, so the integer part stays the pin number, equal pin numbers stay
        /// distinct and sort by ID, and casting a key to int gives the pin number back.
        /// </summary>
        private static SortedList<double, Model.Topic> _topDataIndex = new SortedList<double, Model.Topic>();
        /// <summary>
        /// Per board, passed topics whose BoardTopNumber is Int32.MaxValue, meaning not pinned in
        /// the board. Keyed and sorted by ID, so the last entries are the highest IDs, and the
        /// paging code walks it from the end to list newest first.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _boardDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();
        /// <summary>
        /// Per board, passed topics that were marked recommended, keyed by ID; pinned and unpinned
        /// topics both appear here, so it can overlap either the board pin list or the plain list.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _boardRecommendedDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();
        /// <summary>
        /// Per board, passed topics pinned in that board, keyed by BoardTopNumber + ID / 10^10 in
        /// the same way as _topDataIndex. Each passed topic sits in either this list or
        /// _boardDataIndex for its board, never in both, and the move methods keep it that way.
        /// </summary>
        private static Dictionary<int, SortedList<double, Model.Topic>> _boardTopDataIndex = new Dictionary<int, SortedList<double, Model.Topic>>();
        /// <summary>
        /// Per board, passed topics marked elite, keyed by ID; UpdateIsElite, UpdateIsPassed and
        /// the delete methods keep it in step with the database flag.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _boardEliteDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();
        /// <summary>
        /// Per board, passed topics with ContainImageUrl set, keyed by ID. GetContainImageUrl and
        /// the image Top methods test membership here instead of reading the flag from the
        /// database.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _boardImageDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();
        /// <summary>
        /// Per board, passed topics with ContainLinkUrl set, keyed by ID; GetContainLinkUrl and
        /// GetLinkPaging answer from this list.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _boardLinkDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();
        /// <summary>
        /// Per board, passed topics with ContainMediaUrl set, keyed by ID; GetContainMediaUrl and
        /// GetMediaPaging answer from this list.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _boardMediaDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();
        /// <summary>
        /// Per user, passed topics across all boards, keyed by ID. Topics with a UserID of zero or
        /// below are never indexed by user, which is why every removal path checks UserID &gt; 0
        /// first.
        /// </summary>
        private static Dictionary<int, SortedList<int, Model.Topic>> _userDataIndex = new Dictionary<int, SortedList<int, Model.Topic>>();

        /// <summary>
        /// Builds the _dataStruct schema once per process. It replaces the table made by the field
        /// initializer, and ImageUrl and Title get no DataType, so they keep the DataColumn default
        /// of string.
        /// </summary>
        static Topic()
        {
            _dataStruct = new DataTable("datatable");
            _dataStruct.Columns.Add("BoardID");
            _dataStruct.Columns.Add("CreateDate");
            _dataStruct.Columns.Add("ID");
            _dataStruct.Columns.Add("ImageUrl");
            _dataStruct.Columns.Add("IsOpened");
            _dataStruct.Columns.Add("IsPassed");
            _dataStruct.Columns.Add("Title");

            // The typed columns fix what the positional Rows.Add calls in the Top methods must
            // pass: an int for BoardID and ID, a DateTime for CreateDate and bools for IsOpened
            // and IsPassed.
            _dataStruct.Columns["BoardID"].DataType = Type.GetType("System.Int32");
            _dataStruct.Columns["CreateDate"].DataType = Type.GetType("System.DateTime");
            _dataStruct.Columns["ID"].DataType = Type.GetType("System.Int32");
            _dataStruct.Columns["IsOpened"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["IsPassed"].DataType = Type.GetType("System.Boolean");
        }

        /// <summary>
        /// Instance outside any transaction: _transactionID stays 0, so GetConnection asks the pool
        /// for a plain connection.
        /// </summary>
        public Topic()
        { }

        /// <summary>
        /// Binds this instance to a transaction ID that GetConnection passes to the pool; a value
        /// of 0 behaves the same as the parameterless constructor.
        /// </summary>
        public Topic(int transactionID)
        {
            _transactionID = transactionID;
        }

        #region 内部方法
        /// <summary>
        /// Lazily gets the connection for this instance and caches it in _connection, so every
        /// later statement on the instance uses the same connection. The pool name is fixed, and
        /// the transaction ID is passed only when it is nonzero.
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

        /// <summary>
        /// Fills all the static indexes from one SELECT of the Topic table, once per process. It
        /// reads only the columns the indexes need, so CreateDate and ImageUrl stay unset on the
        /// cached objects; the Top methods fetch them later through GetCreateDate and GetImageUrl
        /// and keep them on the item.
        /// </summary>
        private void Load()
        {
            // The first check without the lock keeps the common, already-loaded path free of
            // locking; the second check inside the lock stops a thread that waited for the lock
            // from loading every row again, which would hit duplicate-key exceptions in
            // Dictionary.Add.
            if (!_isDataLoaded)
            {
                lock (_dataLock)
                {
                    if (!_isDataLoaded)
                    {
                        Connection connection = GetConnection();
                        ConnectionType type = connection.Type;
                        // Rows come back ordered by ID ascending, so each ID-keyed SortedList
                        // receives its keys in rising order and every Add appends at the end of
                        // the list instead of inserting in the middle.
                        string sql = SqlString.SelectTop(
                            type, "Topic",
                                "BoardID" +
                                ",BoardTopNumber" +
                                ",ContainImageUrl" +
                                ",ContainLinkUrl" +
                                ",ContainMediaUrl" +
                                ",ID" +
                                ",IsElite" +
                                ",IsOpened" +
                                ",IsPassed" +
                                ",IsRecommended" +
                                ",Title" +
                                ",TopNumber" +
                                ",UserID",
                            null, "ID asc", false, 0, "ID");
                        // A null table leaves every index empty but still falls through to set
                        // _isDataLoaded, so no later call retries the load.
                        DataTable table = connection.SelectTop(sql);
                        if (table != null)
                        {
                            DataRow row = null;
                            for (int i = 0; i < table.Rows.Count; i++)
                            {
                                row = table.Rows[i];

                                Model.Topic item = new Model.Topic();
                                // The direct casts expect BoardID, ID and UserID to come back as
                                // non-null Int32 values; a DBNull or another numeric type throws
                                // InvalidCastException here and the load stops before
                                // _isDataLoaded is set.
                                item.BoardID = (int)row["BoardID"];
                                item.ID = (int)row["ID"];
                                // The two bool columns are read through Convert.ToBool rather than
                                // cast, while the int columns are cast directly.
                                item.IsOpened = Convert.ToBool(row["IsOpened"]);
                                item.IsPassed = Convert.ToBool(row["IsPassed"]);
                                item.Title = row["Title"].ToString();
                                // LowerTitle is stored once here so the keyword paging overloads
                                // can compare it with a lower-cased keyword through Text.Contains
                                // without lower-casing each title on every search.
                                item.LowerTitle = item.Title.ToLower();
                                item.UserID = (int)row["UserID"];

                                // Every row is added to _dataIndex; unapproved rows stop here, so
                                // they can be found by ID but appear in no list, page or Top
                                // result.
                                _dataIndex.Add(item.ID, item);

                                if (item.IsPassed)
                                {
                                    // Int32.MaxValue means not pinned site-wide; any smaller
                                    // TopNumber, including zero or a negative number, puts the
                                    // topic in the site pin list.
                                    if ((int)row["TopNumber"] < Int32.MaxValue)
                                    {
                                        // For example TopNumber 2 and ID 500 give 2 + 500 / 10^10
                                        // = 2.00000005, which sorts after every key with pin
                                        // number 1 and before 2.0000000501.
                                        double key = (int)row["TopNumber"] + item.ID / Math.Pow(10, 10);
                                        _topDataIndex.Add(key, item);
                                    }

                                    // BoardTopNumber equal to Int32.MaxValue sends the topic to
                                    // the board's plain ID-keyed list; any other value sends it to
                                    // the board's pinned list instead, so a passed topic lands in
                                    // exactly one of the two.
                                    if ((int)row["BoardTopNumber"] == Int32.MaxValue)
                                    {
                                        if (!_boardDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardDataIndex.Add(item.BoardID, new SortedList<int,Model.Topic>());
                                        }
                                        _boardDataIndex[item.BoardID].Add(item.ID, item);
                                    }
                                    else
                                    {
                                        if (!_boardTopDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardTopDataIndex.Add(item.BoardID, new SortedList<double,Model.Topic>());
                                        }
                                        // Same key scheme as the site pin list: BoardTopNumber 1
                                        // and ID 77 give 1.0000000077.
                                        double key = (int)row["BoardTopNumber"] + item.ID / Math.Pow(10, 10);
                                        _boardTopDataIndex[item.BoardID].Add(key, item);
                                    }

                                    // The recommended, elite, link, image and media flags are not
                                    // set on the item; this class keeps them only as membership in
                                    // the board lists below, so they are read straight from the
                                    // row here.
                                    if (Convert.ToBool(row["IsRecommended"]))
                                    {
                                        if (!_boardRecommendedDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardRecommendedDataIndex.Add(item.BoardID, new SortedList<int,Model.Topic>());
                                        }
                                        _boardRecommendedDataIndex[item.BoardID].Add(item.ID, item);
                                    }

                                    if (Convert.ToBool(row["IsElite"]))
                                    {
                                        if (!_boardEliteDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardEliteDataIndex.Add(item.BoardID, new SortedList<int,Model.Topic>());
                                        }
                                        _boardEliteDataIndex[item.BoardID].Add(item.ID, item);
                                    }

                                    if (Convert.ToBool(row["ContainLinkUrl"]))
                                    {
                                        if (!_boardLinkDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardLinkDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                        }
                                        _boardLinkDataIndex[item.BoardID].Add(item.ID, item);
                                    }

                                    if (Convert.ToBool(row["ContainImageUrl"]))
                                    {
                                        if (!_boardImageDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardImageDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                        }
                                        _boardImageDataIndex[item.BoardID].Add(item.ID, item);
                                    }

                                    if (Convert.ToBool(row["ContainMediaUrl"]))
                                    {
                                        if (!_boardMediaDataIndex.ContainsKey(item.BoardID))
                                        {
                                            _boardMediaDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                        }
                                        _boardMediaDataIndex[item.BoardID].Add(item.ID, item);
                                    }

                                    // Topics with UserID 0 or below are not indexed by user, so
                                    // user paging never shows them.
                                    if (item.UserID > 0)
                                    {
                                        if (!_userDataIndex.ContainsKey(item.UserID))
                                        {
                                            _userDataIndex.Add(item.UserID, new SortedList<int, Model.Topic>());
                                        }
                                        _userDataIndex[item.UserID].Add(item.ID, item);
                                    }
                                }
                            }

                            // The loaded table is disposed as soon as its rows are copied into
                            // Model.Topic objects, and a full garbage collection is forced right
                            // after.
                            table.Dispose();
                            GC.Collect();
                        }

                        // Set only after all rows are indexed, still inside the lock; threads that
                        // waited on the lock see true on their second check and skip the whole
                        // load.
                        _isDataLoaded = true;
                    }
                }
            }
        }
        #endregion

        #region 增删改
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(string author, int boardID, int boardTopNumber, bool containImageUrl, bool containLinkUrl, bool containMediaUrl, DateTime createDate, int hitCount, string imageUrl, bool isElite, bool isOpened, bool isPassed, bool isRecommended, string lastReplyAuthor, DateTime lastReplyDate, int lastReplyUserID, int replyCount, string title, int topNumber, int userID)
        {
            // Inserts the row, reads its new ID back, then indexes a new Model.Topic the same way
            // Load does. Load runs before the INSERT because, run afterwards on a cold cache, it
            // would already read the new row and the _dataIndex.Add below would throw on the
            // duplicate ID.
            this.Load();

            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            // The names and values arrays are written in matching order, one value per column
            // name, so a new column has to be added at the same place in both.
            string[] names = { "Author", "BoardID", "BoardTopNumber", "ContainImageUrl", "ContainLinkUrl", "ContainMediaUrl", "CreateDate", "HitCount", "ImageUrl", "IsElite", "IsOpened", "IsPassed", "IsRecommended", "LastReplyAuthor", "LastReplyDate", "LastReplyUserID", "ReplyCount", "Title", "TopNumber", "UserID" };
            // FieldValue formats each parameter as SQL text for the connection's database type;
            // SqlString.Insert then builds the statement from those strings.
            string[] values = {
                FieldValue.String(connection.Type, author),
                FieldValue.Int(connection.Type, boardID),
                FieldValue.Int(connection.Type, boardTopNumber),
                FieldValue.Bool(connection.Type, containImageUrl),
                FieldValue.Bool(connection.Type, containLinkUrl),
                FieldValue.Bool(connection.Type, containMediaUrl),
                FieldValue.DateTime(connection.Type, createDate),
                FieldValue.Int(connection.Type, hitCount),
                FieldValue.String(connection.Type, imageUrl),
                FieldValue.Bool(connection.Type, isElite),
                FieldValue.Bool(connection.Type, isOpened),
                FieldValue.Bool(connection.Type, isPassed),
                FieldValue.Bool(connection.Type, isRecommended),
                FieldValue.String(connection.Type, lastReplyAuthor),
                FieldValue.DateTime(connection.Type, lastReplyDate),
                FieldValue.Int(connection.Type, lastReplyUserID),
                FieldValue.Int(connection.Type, replyCount),
                FieldValue.String(connection.Type, title),
                FieldValue.Int(connection.Type, topNumber),
                FieldValue.Int(connection.Type, userID) };
            string sql = SqlString.Insert(type, table, names, values);
            connection.Insert(sql);

            string idField = "ID";
            // The new ID is found by matching Title, Author and CreateDate; the "ID desc" order
            // puts the highest matching ID first when earlier rows share all three values.
            string condition = "Title=" + FieldValue.String(connection.Type, title) +
                " and Author=" + FieldValue.String(connection.Type, author) + 
                " and CreateDate=" + FieldValue.DateTime(connection.Type, createDate);
            string idSql = SqlString.SelectValue(type, table, idField, condition, "ID desc", "ID");
            // The cache item gets only the fields Load fills, so CreateDate and ImageUrl remain
            // unset until a Top method loads them lazily.
            Model.Topic item = new Model.Topic();
            item.BoardID = boardID;
            item.ID = connection.SelectInt(idSql);
            item.IsOpened = isOpened;
            item.IsPassed = isPassed;
            item.Title = title;
            item.LowerTitle = title.ToLower();
            item.UserID = userID;

            // Everything from here, including the return, runs under _dataLock; the insert and the
            // ID lookup above run outside it.
            lock (_dataLock)
            {
            _dataIndex.Add(item.ID, item);

            // Same placement rules as the passed branch of Load, but driven by the parameters
            // instead of a row; an unapproved topic ends up cached by ID only.
            if (isPassed)
            {
                if (topNumber < Int32.MaxValue)
                {
                    // For example topNumber 0 and new ID 42 give the key 0.0000000042.
                    double key = topNumber + item.ID / Math.Pow(10, 10);
                    _topDataIndex.Add(key, item);
                }

                // Int32.MaxValue puts the topic in the board's plain list, any other value in the
                // board's pinned list with the same pin-plus-ID key.
                if (boardTopNumber == Int32.MaxValue)
                {
                    if (!_boardDataIndex.ContainsKey(boardID))
                    {
                        _boardDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }
                    _boardDataIndex[boardID].Add(item.ID, item);
                }
                else
                {
                    if (!_boardTopDataIndex.ContainsKey(boardID))
                    {
                        _boardTopDataIndex.Add(boardID, new SortedList<double, Model.Topic>());
                    }
                    double key = boardTopNumber + item.ID / Math.Pow(10, 10);
                    _boardTopDataIndex[boardID].Add(key, item);
                }

                // Recommended, elite, link, image and media membership follow the flags passed in,
                // exactly as Load follows the row's columns.
                if (isRecommended)
                {
                    if (!_boardRecommendedDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardRecommendedDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                    }
                    _boardRecommendedDataIndex[item.BoardID].Add(item.ID, item);
                }

                if (isElite)
                {
                    if (!_boardEliteDataIndex.ContainsKey(boardID))
                    {
                        _boardEliteDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }
                    _boardEliteDataIndex[boardID].Add(item.ID, item);
                }

                if (containLinkUrl)
                {
                    if (!_boardLinkDataIndex.ContainsKey(boardID))
                    {
                        _boardLinkDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }
                    _boardLinkDataIndex[boardID].Add(item.ID, item);
                }

                if (containImageUrl)
                {
                    if (!_boardImageDataIndex.ContainsKey(boardID))
                    {
                        _boardImageDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }
                    _boardImageDataIndex[boardID].Add(item.ID, item);
                }

                if (containMediaUrl)
                {
                    if (!_boardMediaDataIndex.ContainsKey(boardID))
                    {
                        _boardMediaDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }
                    _boardMediaDataIndex[boardID].Add(item.ID, item);
                }

                // A UserID of zero or below skips the user index, so GetUserPaging will not list
                // the topic.
                if (userID > 0)
                {
                    if (!_userDataIndex.ContainsKey(item.UserID))
                    {
                        _userDataIndex.Add(item.UserID, new SortedList<int, Model.Topic>());
                    }
                    _userDataIndex[userID].Add(item.ID, item);
                }
            }

            // Returns the ID read back from the database, which is also the key just used in
            // _dataIndex.
            return item.ID;
            }
        }

        /// <summary>
        /// 减少板块置顶指数
        /// </summary>
        public int DecBoardTopNumber(int id)
        {
            // Lowers one topic's BoardTopNumber by one in the database, then moves its key in the
            // board pin list down by one. The cache changes only when the topic is cached and sits
            // in its board's pinned list.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "BoardTopNumber" };
            // The value is a SQL expression rather than a literal, so the database computes the
            // new number from the stored one.
            string[] values = { "BoardTopNumber-1" };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            // num is the count returned by Connection.Update, and the method hands it back
            // unchanged.
            int num = connection.Update(sql);

            Load();

            // Without braces the lock covers only the if statement that follows; the return below
            // runs after the lock is released.
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // GetBoardID runs Load and takes _dataLock again; both are harmless here because
                // the data is already loaded and the lock is reentrant.
                int boardID = GetBoardID(id);
                if (_boardTopDataIndex.ContainsKey(boardID) && _boardTopDataIndex[boardID].ContainsValue(_dataIndex[id]))
                {
                    // SortedList has no lookup by value, so IndexOfValue scans the values to find
                    // this topic and its current key.
                    int index = _boardTopDataIndex[boardID].IndexOfValue(_dataIndex[id]);
                    double boardTopNumber = _boardTopDataIndex[boardID].Keys[index];
                    // The lowered key keeps the same ID fraction, so 4.0000000077 becomes
                    // 3.0000000077; a topic already at pin 3 has a different fraction, so this Add
                    // does not meet a duplicate key before the old key is removed.
                    _boardTopDataIndex[boardID].Add(boardTopNumber - 1, _dataIndex[id]);
                    _boardTopDataIndex[boardID].Remove(boardTopNumber);
                }
            }

            return num;
        }

        /// <summary>
        /// 减少板块置顶指数
        /// </summary>
        public int DecBoardTopNumber(int boardID, int beginBoardTopNumber, int endBoardTopNumber)
        {
            // Lowers by one every board-pinned topic whose BoardTopNumber lies between the two
            // bounds inclusive, first in the database and then in the board pin list.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "BoardTopNumber" };
            string[] values = { "BoardTopNumber-1" };
            // Both bounds are inclusive: begin 2 and end 4 update the board's rows with
            // BoardTopNumber 2, 3 and 4.
            string sql = SqlString.Update(type, table, names, values, "BoardID=" + FieldValue.Int(connection.Type, boardID) + " and BoardTopNumber<=" + FieldValue.Int(connection.Type, endBoardTopNumber) + " and BoardTopNumber>=" + FieldValue.Int(connection.Type, beginBoardTopNumber));
            int num = connection.Update(sql);

            Load();

            // The braced lock block here covers the loop and the return.
            lock (_dataLock)
            {
            int id = 0;
            int index = 0;
            double boardTopNumber = 0;
            // Pin numbers are walked upward: each topic moves into the number the previous step
            // just left, so GetID(boardID, i) only meets topics not yet moved. Walking downward
            // would put two topics at the same number before the next lookup.
            for (int i = beginBoardTopNumber; i <= endBoardTopNumber; i++)
            {
                // GetID throws when no topic of the board holds pin number i, and
                // _boardTopDataIndex[boardID] throws when the board has no pin list, so every
                // number in the range must be taken.
                id = GetID(boardID, i);
                index = _boardTopDataIndex[boardID].IndexOfValue(_dataIndex[id]);
                boardTopNumber = _boardTopDataIndex[boardID].Keys[index];
                // Same shift as the single-topic version: the ID fraction is kept and only the
                // integer part drops by one.
                _boardTopDataIndex[boardID].Add(boardTopNumber - 1, _dataIndex[id]);
                _boardTopDataIndex[boardID].Remove(boardTopNumber);
            }

            return num;
            }
        }

        /// <summary>
        /// 减少置顶指数
        /// </summary>
        public int DecTopNumber(int id)
        {
            // Site-wide version of DecBoardTopNumber(int): lowers one topic's TopNumber by one in
            // SQL, then moves its key in the site pin list down by one.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "TopNumber" };
            string[] values = { "TopNumber-1" };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            // The lock wraps only the following if; the key moves only for a topic that is cached
            // and already in the site pin list.
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id) && _topDataIndex.ContainsValue(_dataIndex[id]))
            {
                int index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                double topNumber = _topDataIndex.Keys[index];
                // For example 2.00000005 becomes 1.00000005; the topic keeps its ID tie-break
                // among any topics sharing its new pin number.
                _topDataIndex.Add(topNumber - 1, _dataIndex[id]);
                _topDataIndex.Remove(topNumber);
            }

            return num;
        }

        /// <summary>
        /// 减少置顶指数
        /// </summary>
        public int DecTopNumber(int beginTopNumber, int endTopNumber)
        {
            // Site-wide range version: lowers every TopNumber in the inclusive range by one in the
            // database, then moves each matching key in _topDataIndex down by one, walking pin
            // numbers upward as in the board range version.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "TopNumber" };
            string[] values = { "TopNumber-1" };
            string sql = SqlString.Update(type, table, names, values, "TopNumber<=" + FieldValue.Int(connection.Type, endTopNumber) + " and TopNumber>=" + FieldValue.Int(connection.Type, beginTopNumber));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            {
            int id = 0;
            int index = 0;
            double topNumber = 0;
            // Walking upward means each topic moves into a number already vacated, so GetID(i)
            // finds only the topic still at i.
            for (int i = beginTopNumber; i <= endTopNumber; i++)
            {
                // GetID(i) throws when no site-pinned topic has TopNumber i, so every number from
                // beginTopNumber to endTopNumber must be in use.
                id = GetID(i);
                index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                topNumber = _topDataIndex.Keys[index];
                _topDataIndex.Add(topNumber - 1, _dataIndex[id]);
                _topDataIndex.Remove(topNumber);
            }

            return num;
            }
        }

        /// <summary>
        /// 增加板块置顶指数
        /// </summary>
        public int IncBoardTopNumber(int id)
        {
            // Raises one topic's BoardTopNumber by one in the database; the cached key moves up by
            // one only when the topic is in its board's pin list.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "BoardTopNumber" };
            string[] values = { "BoardTopNumber+1" };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = GetBoardID(id);
                if (_boardTopDataIndex.ContainsKey(boardID) && _boardTopDataIndex[boardID].ContainsValue(_dataIndex[id]))
                {
                    int index = _boardTopDataIndex[boardID].IndexOfValue(_dataIndex[id]);
                    double boardTopNumber = _boardTopDataIndex[boardID].Keys[index];
                    // For example 1.0000000077 becomes 2.0000000077, placing the topic after all
                    // topics at pin 1 and among those at pin 2 by ID.
                    _boardTopDataIndex[boardID].Add(boardTopNumber + 1, _dataIndex[id]);
                    _boardTopDataIndex[boardID].Remove(boardTopNumber);
                }
            }

            return num;
        }

        /// <summary>
        /// 增加点击数
        /// </summary>
        public int IncHitCount(int id)
        {
            // Database-only counter: the cache keeps no hit count, so this method neither loads
            // nor locks anything.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "HitCount" };
            // The increment is done in SQL, so each call adds one to whatever value is stored,
            // without reading it first.
            string[] values = { "HitCount+1" };

            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            return connection.Update(sql);
        }

        /// <summary>
        /// 增加置顶指数
        /// </summary>
        public int IncTopNumber(int id)
        {
            // Raises one topic's TopNumber by one in SQL; the site pin key moves up by one only
            // for a topic already in _topDataIndex.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "TopNumber" };
            string[] values = { "TopNumber+1" };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id) && _topDataIndex.ContainsValue(_dataIndex[id]))
            {
                int index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                double topNumber = _topDataIndex.Keys[index];
                // 0.0000000012 becomes 1.0000000012, keeping the ID fraction as the tie-break.
                _topDataIndex.Add(topNumber + 1, _dataIndex[id]);
                _topDataIndex.Remove(topNumber);
            }

            return num;
        }

        /// <summary>
        /// 更新板块置顶指数
        /// </summary>
        public int UpdateBoardTopNumber(int id, int boardTopNumber)
        {
            // Writes an absolute BoardTopNumber and moves the cached topic between its board's
            // plain list and pinned list to match. Int32.MaxValue unpins, any other value pins or
            // re-pins; an unapproved topic changes only in the database.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "BoardTopNumber" };
            string[] values = { FieldValue.Int(connection.Type, boardTopNumber) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                Model.Topic item = _dataIndex[id];
                // Unapproved topics are in neither board list, so nothing in the cache is touched
                // for them.
                if (item.IsPassed)
                {
                    // Unpinning: the topic joins the plain list and its entry in the pinned list
                    // is removed.
                    if (boardTopNumber == Int32.MaxValue)
                    {
                        if (!_boardDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                        }

                        // A topic already in the plain list is left as it is, so unpinning an
                        // unpinned topic changes nothing in the cache.
                        if (!_boardDataIndex[item.BoardID].ContainsKey(id))
                        {
                            _boardDataIndex[item.BoardID].Add(id, _dataIndex[id]);

                            // A passed topic missing from the plain list sits in the pinned list,
                            // so its entry there is found by scanning values and removed by
                            // position.
                            int index = _boardTopDataIndex[item.BoardID].IndexOfValue(_dataIndex[id]);
                            _boardTopDataIndex[item.BoardID].RemoveAt(index);
                        }
                    }
                    else
                    {
                        // Pinning: a topic coming from the plain list gets a new key in the pinned
                        // list and leaves the plain list; a topic already pinned has its key
                        // replaced in the else branch.
                        if (_boardDataIndex[item.BoardID].ContainsKey(id))
                        {
                            if (!_boardTopDataIndex.ContainsKey(item.BoardID))
                            {
                                _boardTopDataIndex.Add(item.BoardID, new SortedList<double, Model.Topic>());
                            }
                            // For example boardTopNumber 5 and id 300 give 5.00000003.
                            double key = boardTopNumber + id / Math.Pow(10, 10);
                            _boardTopDataIndex[item.BoardID].Add(key, _dataIndex[id]);
                            _boardDataIndex[item.BoardID].Remove(id);
                        }
                        else
                        {
                            // The old entry is removed before the new key is added, so re-setting
                            // the same number ends with the same key instead of a duplicate-key
                            // exception from SortedList.Add.
                            int index = _boardTopDataIndex[item.BoardID].IndexOfValue(_dataIndex[id]);
                            _boardTopDataIndex[item.BoardID].RemoveAt(index);
                            double key = boardTopNumber + id / Math.Pow(10, 10);
                            _boardTopDataIndex[item.BoardID].Add(key, _dataIndex[id]);
                        }
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateContainLinkUrl(int id, bool containLinkUrl)
        {
            // Stores ContainLinkUrl in the database, then adds the topic to or removes it from its
            // board's link list.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "ContainLinkUrl" };
            string[] values = { FieldValue.Bool(connection.Type, containLinkUrl) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            // Only passed topics enter the link list, as in Load and Add; approval adds the others.
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = _dataIndex[id].BoardID;
                if (containLinkUrl && _dataIndex[id].IsPassed)
                {
                    if (!_boardLinkDataIndex.ContainsKey(boardID))
                    {
                        _boardLinkDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }

                    // The ContainsKey guard turns a second true into a no-op instead of a
                    // duplicate-key exception from SortedList.Add.
                    if (!_boardLinkDataIndex[boardID].ContainsKey(id))
                    {
                        _boardLinkDataIndex[boardID].Add(id, _dataIndex[id]);
                    }
                }
                else if (_boardLinkDataIndex.ContainsKey(boardID))
                {
                    // Clearing the flag removes the ID; SortedList.Remove on an absent key does
                    // nothing, so no membership check is needed first.
                    _boardLinkDataIndex[boardID].Remove(id);
                }
            }

            return num;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateContainMediaUrl(int id, bool containMediaUrl)
        {
            // Stores ContainMediaUrl in the database and keeps the board's media list in step,
            // following the same rules as UpdateContainLinkUrl.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "ContainMediaUrl" };
            string[] values = { FieldValue.Bool(connection.Type, containMediaUrl) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = _dataIndex[id].BoardID;
                // A topic that is not passed is never added here, matching Load and Add, which
                // index only passed topics.
                if (containMediaUrl && _dataIndex[id].IsPassed)
                {
                    if (!_boardMediaDataIndex.ContainsKey(boardID))
                    {
                        _boardMediaDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }

                    // The ContainsKey guard makes setting the flag twice harmless.
                    if (!_boardMediaDataIndex[boardID].ContainsKey(id))
                    {
                        _boardMediaDataIndex[boardID].Add(id, _dataIndex[id]);
                    }
                }
                else if (_boardMediaDataIndex.ContainsKey(boardID))
                {
                    // Clearing the flag removes the ID, and removing an ID that is not in the list
                    // does nothing.
                    _boardMediaDataIndex[boardID].Remove(id);
                }
            }

            return num;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateImageUrl(int id, string imageUrl)
        {
            // Stores the URL and derives ContainImageUrl from it in one UPDATE: a null or empty
            // URL writes false, any other value true. The board image list follows the same test.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = {"ContainImageUrl", "ImageUrl" };
            // The flag is computed from the argument, so the two columns are always written
            // together and stay consistent in the database.
            string[] values = { FieldValue.Bool(connection.Type, !String.IsNullOrEmpty(imageUrl)), FieldValue.String(connection.Type, imageUrl) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = _dataIndex[id].BoardID;
                // Membership in the image list follows the same null-or-empty test as the flag
                // written above, and only passed topics are added.
                if (!String.IsNullOrEmpty(imageUrl) && _dataIndex[id].IsPassed)
                {
                    if (!_boardImageDataIndex.ContainsKey(boardID))
                    {
                        _boardImageDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                    }

                    // Setting a non-empty URL twice leaves a single entry thanks to this guard.
                    if (!_boardImageDataIndex[boardID].ContainsKey(id))
                    {
                        _boardImageDataIndex[boardID].Add(id, _dataIndex[id]);
                    }
                }
                else if (_boardImageDataIndex.ContainsKey(boardID))
                {
                    // An empty URL removes the ID from the board's image list; nothing happens if
                    // it was not there.
                    _boardImageDataIndex[boardID].Remove(id);
                }
            }

            return num;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateIsElite(int id, bool isElite)
        {
            // Stores IsElite and keeps the board's elite list in step. There is no ContainsKey
            // check before GetBoardID and _dataIndex[id], so the id must be cached or a
            // KeyNotFoundException is thrown.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "IsElite" };
            string[] values = { FieldValue.Bool(connection.Type, isElite) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            // Here the lock is a braced block, so the return inside it also runs under the lock.
            lock (_dataLock)
            {
            int boardID = GetBoardID(id);
            // A true flag on an unapproved topic falls to the else branch, which removes it, so
            // the elite list holds only passed topics.
            if (isElite && _dataIndex[id].IsPassed)
            {
                if (!_boardEliteDataIndex.ContainsKey(boardID))
                {
                    _boardEliteDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                }

                // The guard avoids a duplicate-key exception when the topic is already listed as
                // elite.
                if (!_boardEliteDataIndex[boardID].ContainsKey(id))
                {
                    _boardEliteDataIndex[boardID].Add(id, _dataIndex[id]);
                }
            }
            else if (_boardEliteDataIndex.ContainsKey(boardID))
            {
                _boardEliteDataIndex[boardID].Remove(id);
            }

            return num;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateIsOpened(int id, bool isOpened)
        {
            // Only IsOpened changes; it is held on the shared Model.Topic itself, so every list
            // holding the topic sees the new value at once, and the Top methods filter on it.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "IsOpened" };
            string[] values = { FieldValue.Bool(connection.Type, isOpened) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // Setting the property through the Dictionary indexer compiles only because
                // Model.Topic is a class, so this updates the one object all the lists share.
                _dataIndex[id].IsOpened = isOpened;
            }

            return num;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateIsPassed(int id, bool isPassed)
        {
            // Approves or unapproves one topic. The WHERE clause adds IsPassed = !isPassed, so the
            // row is written only when it actually flips, and num is 0 when it was already in the
            // requested state.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "IsPassed" };
            string[] values = { FieldValue.Bool(connection.Type, isPassed) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id) + " and IsPassed=" + FieldValue.Bool(connection.Type, !isPassed));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                Model.Topic item = _dataIndex[id];
                // The cache changes only when its state differs, so a repeated call does not add
                // the topic to the lists a second time.
                if (item.IsPassed != isPassed)
                {
                    item.IsPassed = isPassed;
                    if (isPassed)
                    {
                        // The flags not cached on Model.Topic (pin numbers, recommended, elite,
                        // link, image, media) are read fresh from the database to decide which
                        // lists get the topic, so flags set while it awaited review take effect.
                        DataRow row = GetRow(id);
                        // The flags are read from this freshly fetched row rather than from the
                        // cache, which has no copy of them for an unapproved topic.
                        if (row != null)
                        {
                            // Pin placement first, then the flag lists, in the same order Load
                            // uses.
                            AddPassedByPin(item, row);

                            if (Convert.ToBool(row["IsRecommended"]))
                            {
                                if (!_boardRecommendedDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardRecommendedDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                // An unapproved topic is in none of these lists, so these Add
                                // calls do not meet an existing key.
                                _boardRecommendedDataIndex[item.BoardID].Add(id, item);
                            }

                            if (Convert.ToBool(row["IsElite"]))
                            {
                                if (!_boardEliteDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardEliteDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardEliteDataIndex[item.BoardID].Add(id, item);
                            }

                            if (Convert.ToBool(row["ContainLinkUrl"]))
                            {
                                if (!_boardLinkDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardLinkDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardLinkDataIndex[item.BoardID].Add(id, item);
                            }

                            if (Convert.ToBool(row["ContainImageUrl"]))
                            {
                                if (!_boardImageDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardImageDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardImageDataIndex[item.BoardID].Add(id, item);
                            }

                            if (Convert.ToBool(row["ContainMediaUrl"]))
                            {
                                if (!_boardMediaDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardMediaDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardMediaDataIndex[item.BoardID].Add(id, item);
                            }

                            // UserID comes from the cached item, not from the row; zero or below
                            // skips the user index as elsewhere.
                            if (item.UserID > 0)
                            {
                                if (!_userDataIndex.ContainsKey(item.UserID))
                                {
                                    _userDataIndex.Add(item.UserID, new SortedList<int, Model.Topic>());
                                }
                                _userDataIndex[item.UserID].Add(item.ID, item);
                            }

                            // Disposes the table the fetched row belongs to once its flags have
                            // been read.
                            row.Table.Dispose();
                        }
                    }
                    else
                    {
                        // Un-approving takes the topic out of the same lists as Delete does; it
                        // stays in _dataIndex with IsPassed false.
                        RemovePassed(item);
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateIsPassed(int[] ids, bool isPassed)
        {
            // Batch version: one UPDATE for every id whose IsPassed differs from the requested
            // value, then the cache is patched topic by topic. Approving re-reads all the ids in
            // one query through GetTop(int[]).
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "IsPassed" };
            string[] values = { FieldValue.Bool(connection.Type, isPassed) };
            // _connection is the object GetConnection has just returned, so its Type is the same
            // as connection.Type.
            string sql = SqlString.Update(type, table, names, values, "ID in(" + FieldValue.Ints(_connection.Type, ids) + ") and IsPassed=" + FieldValue.Bool(connection.Type, !isPassed));
            int num = connection.Update(sql);

            Load();

            // Without braces the lock covers the whole if/else that follows, and the return after
            // it runs unlocked.
            lock (_dataLock)
            if (isPassed)
            {
                // Rows come back for every requested id whatever its state; the !item.IsPassed
                // check below skips topics that were already approved.
                DataTable table2 = GetTop(ids);
                if (table2 != null)
                {
                    DataRow row = null;
                    Model.Topic item = null;
                    for (int i = 0; i < table2.Rows.Count; i++)
                    {
                        row = table2.Rows[i];
                        // IDs missing from _dataIndex are skipped, so no new cache entry is
                        // created here.
                        if(_dataIndex.ContainsKey(int.Parse(row["ID"].ToString())))
                        {
                          item = _dataIndex[int.Parse(row["ID"].ToString())];
                        if (!item.IsPassed)
                        {
                            // IsPassed is set before the topic is placed in the lists, matching
                            // the single-topic path.
                            item.IsPassed = true;
                            AddPassedByPin(item, row);

                            if (Convert.ToBool(row["IsRecommended"]))
                            {
                                if (!_boardRecommendedDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardRecommendedDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardRecommendedDataIndex[item.BoardID].Add(item.ID, item);
                            }

                            if (Convert.ToBool(row["IsElite"]))
                            {
                                if (!_boardEliteDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardEliteDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardEliteDataIndex[item.BoardID].Add(item.ID, item);
                            }

                            if (Convert.ToBool(row["ContainLinkUrl"]))
                            {
                                if (!_boardLinkDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardLinkDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardLinkDataIndex[item.BoardID].Add(item.ID, item);
                            }

                            if (Convert.ToBool(row["ContainImageUrl"]))
                            {
                                if (!_boardImageDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardImageDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardImageDataIndex[item.BoardID].Add(item.ID, item);
                            }

                            if (Convert.ToBool(row["ContainMediaUrl"]))
                            {
                                if (!_boardMediaDataIndex.ContainsKey(item.BoardID))
                                {
                                    _boardMediaDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                                }
                                _boardMediaDataIndex[item.BoardID].Add(item.ID, item);
                            }

                            if (item.UserID > 0)
                            {
                                if (!_userDataIndex.ContainsKey(item.UserID))
                                {
                                    _userDataIndex.Add(item.UserID, new SortedList<int, Model.Topic>());
                                }
                                _userDataIndex[item.UserID].Add(item.ID, item);
                            }
                        }
                    	}
                    }

                    // The fetched table is disposed after all rows are indexed.
                    table2.Dispose();
                }
            }
            else
            {
                // Un-approving takes each passed topic out of the same lists as Delete does; it
                // stays in _dataIndex with IsPassed false.
                foreach (int id in ids)
                {
                    // Only topics that are cached and currently passed are changed; anything else
                    // in ids is left as it is.
                    if (_dataIndex.ContainsKey(id) && _dataIndex[id].IsPassed)
                    {
                        _dataIndex[id].IsPassed = false;
                        RemovePassed(_dataIndex[id]);
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// Puts an approved topic into the site pin list when its row's TopNumber is set, and into
        /// its board's pinned list or plain list by the row's BoardTopNumber, as Load does.
        /// The caller holds _dataLock.
        /// </summary>
        private void AddPassedByPin(Model.Topic item, DataRow row)
        {
            // For example TopNumber 1 and ID 9 give the key 1.0000000009; Int32.MaxValue leaves
            // the topic out of the site pin list.
            if ((int)row["TopNumber"] < Int32.MaxValue)
            {
                _topDataIndex.Add((int)row["TopNumber"] + item.ID / Math.Pow(10, 10), item);
            }

            // Int32.MaxValue sends the topic to the board's plain ID-keyed list, any other value
            // to the pinned list keyed like the site list.
            if ((int)row["BoardTopNumber"] == Int32.MaxValue)
            {
                if (!_boardDataIndex.ContainsKey(item.BoardID))
                {
                    _boardDataIndex.Add(item.BoardID, new SortedList<int, Model.Topic>());
                }
                _boardDataIndex[item.BoardID].Add(item.ID, item);
            }
            else
            {
                if (!_boardTopDataIndex.ContainsKey(item.BoardID))
                {
                    _boardTopDataIndex.Add(item.BoardID, new SortedList<double, Model.Topic>());
                }
                _boardTopDataIndex[item.BoardID].Add((int)row["BoardTopNumber"] + item.ID / Math.Pow(10, 10), item);
            }
        }

        /// <summary>
        /// Takes an un-approved topic out of the lists that hold passed topics, as Delete does.
        /// The caller holds _dataLock.
        /// </summary>
        private void RemovePassed(Model.Topic item)
        {
            // The user list is indexed without a ContainsKey check because a passed topic with
            // UserID above zero was put into it when it was loaded or approved.
            if (item.UserID > 0)
            {
                _userDataIndex[item.UserID].Remove(item.ID);
            }

            if (_boardMediaDataIndex.ContainsKey(item.BoardID))
            {
                _boardMediaDataIndex[item.BoardID].Remove(item.ID);
            }

            if (_boardImageDataIndex.ContainsKey(item.BoardID))
            {
                _boardImageDataIndex[item.BoardID].Remove(item.ID);
            }

            if (_boardLinkDataIndex.ContainsKey(item.BoardID))
            {
                _boardLinkDataIndex[item.BoardID].Remove(item.ID);
            }

            if (_boardEliteDataIndex.ContainsKey(item.BoardID))
            {
                _boardEliteDataIndex[item.BoardID].Remove(item.ID);
            }

            if (_boardRecommendedDataIndex.ContainsKey(item.BoardID))
            {
                _boardRecommendedDataIndex[item.BoardID].Remove(item.ID);
            }

            // Pin lists are keyed by pin number, not ID, so the entry is found by scanning values
            // and removed by position.
            if (_boardTopDataIndex.ContainsKey(item.BoardID) && _boardTopDataIndex[item.BoardID].ContainsValue(item))
            {
                int index = _boardTopDataIndex[item.BoardID].IndexOfValue(item);
                _boardTopDataIndex[item.BoardID].RemoveAt(index);
            }

            if (_boardDataIndex.ContainsKey(item.BoardID))
            {
                _boardDataIndex[item.BoardID].Remove(item.ID);
            }

            // ContainsValue and IndexOfValue each scan the whole site pin list.
            if (_topDataIndex.ContainsValue(item))
            {
                int index = _topDataIndex.IndexOfValue(item);
                _topDataIndex.RemoveAt(index);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateIsRecommended(int id, bool isRecommended)
        {
            // Stores IsRecommended and keeps the board's recommended list in step; as with
            // UpdateIsElite, the id must be cached or GetBoardID and the indexer throw
            // KeyNotFoundException.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "IsRecommended" };
            string[] values = { FieldValue.Bool(connection.Type, isRecommended) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            // The braced lock block covers the list change and the return.
            lock (_dataLock)
            {
            int boardID = GetBoardID(id);
            // Only passed topics are added; a true flag on an unapproved topic ends in the else
            // branch and removes it.
            if (isRecommended && _dataIndex[id].IsPassed)
            {
                if (!_boardRecommendedDataIndex.ContainsKey(boardID))
                {
                    _boardRecommendedDataIndex.Add(boardID, new SortedList<int, Model.Topic>());
                }

                // The guard keeps a second true from throwing a duplicate-key exception.
                if (!_boardRecommendedDataIndex[boardID].ContainsKey(id))
                {
                    _boardRecommendedDataIndex[boardID].Add(id, _dataIndex[id]);
                }
            }
            else if (_boardRecommendedDataIndex.ContainsKey(boardID))
            {
                _boardRecommendedDataIndex[boardID].Remove(id);
            }

            return num;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateReply(int id, DateTime lastReplyDate, string lastReplyAuthor, int lastReplyUserID)
        {
            // Database only: stores the last reply date, author and user ID. The cache holds none
            // of these, so no Load or lock is needed.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "LastReplyDate", "LastReplyAuthor", "LastReplyUserID" };
            string[] values = { FieldValue.DateTime(connection.Type, lastReplyDate), FieldValue.String(connection.Type, lastReplyAuthor), FieldValue.Int(connection.Type, lastReplyUserID) };

            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            return connection.Update(sql);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateReplyCount(int id, int addCount)
        {
            // Adds addCount to ReplyCount in SQL, with a negative count subtracting; nothing in
            // the cache changes.
            Connection connection = GetConnection();
            string Sql = "";
            if (addCount >= 0)
            {
                ConnectionType type = connection.Type;
                string table = "Topic";
                string[] names = { "ReplyCount" };
                // A positive int prints without a sign, so "+" is written explicitly: addCount 3
                // gives "ReplyCount+3" and 0 gives "ReplyCount+0".
                string[] values = { "ReplyCount+" + addCount };

                Sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            }
            else//小于零执行减操作，因为减操作时排子执行的sql语句减是负数已经带了符号
            {
                ConnectionType type = connection.Type;
                string table = "Topic";
                string[] names = { "ReplyCount" };
                // For example addCount -2 gives "ReplyCount-2".
                string[] values = { "ReplyCount" + addCount };

                Sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            }

            return connection.Update(Sql);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateTopNumber(int id, int topNumber)
        {
            // Writes an absolute TopNumber and adds, removes or re-keys the topic in the site pin
            // list; only passed topics are changed in the cache.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string[] names = { "TopNumber" };
            string[] values = { FieldValue.Int(connection.Type, topNumber) };
            string sql = SqlString.Update(type, table, names, values, "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Update(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                Model.Topic item = _dataIndex[id];
                if (item.IsPassed)
                {
                    // Int32.MaxValue unpins: the entry is removed if present, and nothing happens
                    // otherwise.
                    if (topNumber == int.MaxValue)
                    {
                        if (_topDataIndex.ContainsValue(_dataIndex[id]))
                        {
                            int index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                            _topDataIndex.RemoveAt(index);
                        }
                    }
                    else if (!_topDataIndex.ContainsValue(_dataIndex[id]))
                    {
                        // The topic was not site-pinned: for example topNumber 0 and id 12 give
                        // the key 0.0000000012.
                        double key = topNumber + id / Math.Pow(10, 10);
                        _topDataIndex.Add(key, _dataIndex[id]);
                    }
                    else
                    {
                        // Already pinned: the old entry is removed by position before the new key
                        // is added, so re-setting the same number does not collide with its own
                        // key.
                        int index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                        _topDataIndex.RemoveAt(index);
                        double key = topNumber + id / Math.Pow(10, 10);
                        _topDataIndex.Add(key, _dataIndex[id]);
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(int id)
        {
            // Deletes one topic row, then removes the topic from every list it can be in and
            // finally from _dataIndex; the cleanup repeats RemovePassed's steps inline.
            Connection connection = GetConnection();
            string sql = SqlString.Delete(connection.Type, "Topic", "ID=" + FieldValue.Int(connection.Type, id));
            int num = connection.Delete(sql);

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                Model.Topic item = _dataIndex[id];
                // Unapproved topics are in no list, so only the _dataIndex entry needs removing
                // for them.
                if (item.IsPassed)
                {
                    if (item.UserID > 0)
                    {
                        // No ContainsKey check is needed: passed topics with UserID above zero
                        // were added to their user list when they were indexed.
                        _userDataIndex[item.UserID].Remove(id);
                    }

                    if (_boardMediaDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardMediaDataIndex[item.BoardID].Remove(id);
                    }

                    if (_boardImageDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardImageDataIndex[item.BoardID].Remove(id);
                    }

                    if (_boardLinkDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardLinkDataIndex[item.BoardID].Remove(id);
                    }

                    if (_boardEliteDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardEliteDataIndex[item.BoardID].Remove(id);
                    }

                    if (_boardRecommendedDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardRecommendedDataIndex[item.BoardID].Remove(id);
                    }

                    // Pin lists are keyed by pin number, so the entry is located with IndexOfValue
                    // and removed by position.
                    if (_boardTopDataIndex.ContainsKey(item.BoardID) && _boardTopDataIndex[item.BoardID].ContainsValue(_dataIndex[id]))
                    {
                        int index = _boardTopDataIndex[item.BoardID].IndexOfValue(_dataIndex[id]);
                        _boardTopDataIndex[item.BoardID].RemoveAt(index);
                    }

                    if (_boardDataIndex.ContainsKey(item.BoardID))
                    {
                        _boardDataIndex[item.BoardID].Remove(id);
                    }

                    if (_topDataIndex.ContainsValue(_dataIndex[id]))
                    {
                        int index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                        _topDataIndex.RemoveAt(index);
                    }
                }
                // The _dataIndex entry is removed last because every step above looks the item up
                // through _dataIndex[id].
                _dataIndex.Remove(id);
            }

            return num;
        }

        /// <summary>
        /// 删除一批数据
        /// </summary>
        public int Delete(int[] ids)
        {
            // Batch delete in one IN query, then the same per-ID cleanup as Delete(int). IDs not
            // cached are skipped, and a duplicate ID in the array is passed over the second time
            // because its _dataIndex entry is already gone.
            Connection connection = GetConnection();
            string sql = SqlString.Delete(connection.Type, "Topic", "ID in(" + FieldValue.Ints(connection.Type, ids) + ")");
            int num = connection.Delete(sql);

            Load();

            // The braced lock block covers the whole loop and the return.
            lock (_dataLock)
            {
            int id = 0;
            Model.Topic item = null;
            int index = 0;
            for (int i = 0; i < ids.Length; i++)
            {
                id = ids[i];
                if (_dataIndex.ContainsKey(id))
                {
                    item = _dataIndex[id];
                    // Only passed topics are in the lists; unapproved ones go straight to the
                    // _dataIndex removal below.
                    if (item.IsPassed)
                    {
                        if (item.UserID > 0)
                        {
                            _userDataIndex[item.UserID].Remove(id);
                        }

                        if (_boardMediaDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardMediaDataIndex[item.BoardID].Remove(id);
                        }

                        if (_boardImageDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardImageDataIndex[item.BoardID].Remove(id);
                        }

                        if (_boardLinkDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardLinkDataIndex[item.BoardID].Remove(id);
                        }

                        if (_boardEliteDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardEliteDataIndex[item.BoardID].Remove(id);
                        }

                        if (_boardRecommendedDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardRecommendedDataIndex[item.BoardID].Remove(id);
                        }

                        if (_boardTopDataIndex.ContainsKey(item.BoardID) && _boardTopDataIndex[item.BoardID].ContainsValue(_dataIndex[id]))
                        {
                            index = _boardTopDataIndex[item.BoardID].IndexOfValue(_dataIndex[id]);
                            _boardTopDataIndex[item.BoardID].RemoveAt(index);
                        }

                        if (_boardDataIndex.ContainsKey(item.BoardID))
                        {
                            _boardDataIndex[item.BoardID].Remove(id);
                        }

                        if (_topDataIndex.ContainsValue(_dataIndex[id]))
                        {
                            index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                            _topDataIndex.RemoveAt(index);
                        }
                    }
                    // Removed from _dataIndex after the list cleanup, which reads the item through
                    // it.
                    _dataIndex.Remove(id);
                }
            }

            return num;
            }
        }

        /// <summary>
        /// 删除该板块的所有数据
        /// </summary>
        public int DeleteByBoardID(int boardID)
        {
            // Deletes all of a board's topics from the database and drops the board from every
            // board-keyed index. Topics found in the board's pinned and plain lists are also
            // removed from their user lists and from _dataIndex.
            Connection connection = GetConnection();
            string sql = SqlString.Delete(connection.Type, "Topic", "BoardID=" + FieldValue.Int(connection.Type, boardID));
            int num = connection.Delete(sql);

            Load();

            lock (_dataLock)
            {
            // The board's flag lists are dropped whole; Dictionary.Remove on a board with no entry
            // does nothing.
            _boardMediaDataIndex.Remove(boardID);
            _boardImageDataIndex.Remove(boardID);
            _boardLinkDataIndex.Remove(boardID);
            _boardEliteDataIndex.Remove(boardID);
            _boardRecommendedDataIndex.Remove(boardID);

            // The site pin list is keyed by pin number, not board, so every entry has to be
            // checked.
            if (_topDataIndex.Count > 0)
            {
                int i = 0;
                while (i < _topDataIndex.Count)
                {
                    if (_topDataIndex.Values[i].BoardID == boardID)
                    {
                        // RemoveAt shifts the later entries down one place; resetting i to 0
                        // restarts the scan so none is skipped. Removing index 2 of 5 leaves 4
                        // entries, and the next pass begins again at index 0.
                        _topDataIndex.RemoveAt(i);
                        i = 0;
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            // The pinned list is read, not changed, inside the loop, so indexing it by position
            // stays stable while the user lists and _dataIndex shrink.
            if (_boardTopDataIndex.ContainsKey(boardID))
            {
                SortedList<double, Model.Topic> list = _boardTopDataIndex[boardID];
                for (int i = 0; i < list.Count; i++)
                {
                    if (list.Values[i].UserID > 0)
                    {
                        // The user list is indexed without a check, as in Delete, since a passed
                        // topic with UserID above zero is in it.
                        _userDataIndex[list.Values[i].UserID].Remove(list.Values[i].ID);
                    }
                    _dataIndex.Remove(list.Values[i].ID);
                }
            }

            if (_boardDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardDataIndex[boardID];
                for (int i = 0; i < list.Count; i++)
                {
                    if (list.Values[i].UserID > 0)
                    {
                        _userDataIndex[list.Values[i].UserID].Remove(list.Values[i].ID);
                    }
                    // In this ID-keyed list Keys[i] is the same number as Values[i].ID.
                    _dataIndex.Remove(list.Keys[i]);
                }
            }

            // The board's pin and plain lists are dropped only after the loops above, which read
            // them.
            _boardTopDataIndex.Remove(boardID);
            _boardDataIndex.Remove(boardID);

            return num;
            }
        }
        #endregion

        #region 判断是否存在
        /// <summary>
        /// 判断是否存在
        /// </summary>
        public bool Exists(int id)
        {
            // Answers from the cache alone, so an unapproved topic still counts as existing.
            Load();

            // The lock covers only the if; the final return false runs unlocked and reads nothing.
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断是否存在
        /// </summary>
        public bool Exists(int id, int[] boardIDs)
        {
            // A null boardIDs array gives false without loading; an empty array also gives false,
            // after the loop finds nothing.
            if (boardIDs == null)
            {
                return false;
            }

            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = _dataIndex[id].BoardID;
                // Linear scan of boardIDs for the topic's cached board; duplicates in the array
                // make no difference.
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
        /// Tells whether the board has a pinned topic with BoardTopNumber at most
        /// maxBoardTopNumber; a board with no pin list gives false.
        /// </summary>
        public bool ExistsBoardTopNumber(int boardID, int maxBoardTopNumber)
        {
            Load();

            lock (_dataLock)
            if (_boardTopDataIndex.ContainsKey(boardID))
            {
                // Keys carry a fraction below 1, so the bound is raised by one: max 5 becomes 6,
                // key 5.0000000077 passes and key 6.0000000077 does not.
                maxBoardTopNumber++;
                // The scan runs from the largest key down and returns at the first key within the
                // bound.
                for (int index = _boardTopDataIndex[boardID].Count - 1; index > -1; index--)
                {
                    if (_boardTopDataIndex[boardID].Keys[index] <= maxBoardTopNumber)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tells whether any site-pinned topic has TopNumber at most maxTopNumber; an empty pin
        /// list gives false.
        /// </summary>
        public bool ExistsTopNumber(int maxTopNumber)
        {
            Load();

            lock (_dataLock)
            {
            // The bound is raised by one to absorb the ID fraction, as in ExistsBoardTopNumber.
            maxTopNumber++;
            for (int index = _topDataIndex.Count - 1; index > -1; index--)
            {
                if (_topDataIndex.Keys[index] <= maxTopNumber)
                {
                    return true;
                }
            }

            return false;
            }
        }
        #endregion

        #region 获得数据列表
        /// <summary>
        /// Returns the largest board pin number at or below maxBoardTopNumber, truncating the
        /// matching key back to an int, or throws when the board has none.
        /// </summary>
        public int GetMaxBoardTopNumber(int boardID, int maxBoardTopNumber)
        {
            Load();

            lock (_dataLock)
            {
            if (_boardTopDataIndex.ContainsKey(boardID))
            {
                // The bound is raised by one to absorb the ID fraction of each key.
                maxBoardTopNumber++;
                for (int index = _boardTopDataIndex[boardID].Count - 1; index > -1; index--)
                {
                    if (_boardTopDataIndex[boardID].Keys[index] <= maxBoardTopNumber)
                    {
                        // For example max 4 with keys 1.00000001, 3.00000002 and 7.00000003: the
                        // bound is 5, the downward scan skips 7.x and returns 3.
                        return (int)_boardTopDataIndex[boardID].Keys[index];
                    }
                }
            }

            throw new Exception("不存在 BoardID=" + boardID + ",BoardTopNumber<=" + maxBoardTopNumber + " 的记录");
            }
        }

        /// <summary>
        /// Returns the largest site pin number at or below maxTopNumber, or throws a plain
        /// Exception when none exists.
        /// </summary>
        public int GetMaxTopNumber(int maxTopNumber)
        {
            Load();
            lock (_dataLock)
            {
            maxTopNumber++;
            for (int index = _topDataIndex.Count - 1; index > -1; index--)
            {
                if (_topDataIndex.Keys[index] <= maxTopNumber)
                {
                    // The cast drops the ID fraction, so 2.00000005 is returned as 2.
                    return (int)_topDataIndex.Keys[index];
                }
            }

            throw new Exception("不存在 TopNumber<=" + maxTopNumber + " 的记录");
            }
        }
        #endregion

        #region 获得单条数据
        /// <summary>
        /// 获取板块ID
        /// </summary>
        public int GetBoardID(int id)
        {
            // Reads from the cache; an id that is not cached throws KeyNotFoundException from the
            // Dictionary indexer.
            Load();

            // The lock applies to the return statement only.
            lock (_dataLock)
            return _dataIndex[id].BoardID;
        }

        /// <summary>
        /// 获取板块ID
        /// </summary>
        public int[] GetBoardIDs(int[] ids)
        {
            // A null array gives null; otherwise one board ID per input ID in the same order, each
            // read through GetBoardID, so a single uncached ID throws for the whole call.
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
        /// 获取板块置顶指数
        /// </summary>
        public int GetBoardTopNumber(int id)
        {
            // Returns the topic's board pin number, or Int32.MaxValue when it is not pinned in its
            // board, which is also what an unapproved topic reports.
            Load();

            lock (_dataLock)
            {
            Model.Topic item = _dataIndex[id];
            if (_boardTopDataIndex.ContainsKey(item.BoardID))
            {
                if (_boardTopDataIndex[item.BoardID].ContainsValue(_dataIndex[id]))
                {
                    int index = _boardTopDataIndex[item.BoardID].IndexOfValue(_dataIndex[id]);
                    // The cast drops the ID fraction: 3.00000002 returns 3.
                    return (int)_boardTopDataIndex[item.BoardID].Keys[index];
                }
                else
                {
                    return Int32.MaxValue;
                }
            }
            else
            {
                return Int32.MaxValue;
            }
            }
        }

        /// <summary>
        /// 是否包含图片地址
        /// </summary>
        public bool GetContainImageUrl(int id)
        {
            // Answers from the board image list rather than the database, so an unapproved topic
            // reports false whatever its stored flag.
            Load();

            lock (_dataLock)
            {
            Model.Topic item = _dataIndex[id];
            if (_boardImageDataIndex.ContainsKey(item.BoardID) && _boardImageDataIndex[item.BoardID].ContainsKey(id))
            {
                return true;
            }

            return false;
            }
        }

        /// <summary>
        /// 是否包含连接地址
        /// </summary>
        public bool GetContainLinkUrl(int id)
        {
            // Answers from the board link list rather than the database, so an unapproved topic
            // reports false.
            Load();

            lock (_dataLock)
            {
            Model.Topic item = _dataIndex[id];
            if (_boardLinkDataIndex.ContainsKey(item.BoardID) && _boardLinkDataIndex[item.BoardID].ContainsKey(id))
            {
                return true;
            }

            return false;
            }
        }

        /// <summary>
        /// 是否包含音视频地址
        /// </summary>
        public bool GetContainMediaUrl(int id)
        {
            // Answers from the board media list rather than the database, so an unapproved topic
            // reports false.
            Load();

            lock (_dataLock)
            {
            Model.Topic item = _dataIndex[id];
            if (_boardMediaDataIndex.ContainsKey(item.BoardID) && _boardMediaDataIndex[item.BoardID].ContainsKey(id))
            {
                return true;
            }

            return false;
            }
        }

        /// <summary>
        /// 获取创建时间
        /// </summary>
        public DateTime GetCreateDate(int id)
        {
            // Reads CreateDate from the database on every call; the Top methods call it once per
            // topic and keep the result on the cached item.
            Connection connection = GetConnection();
            string sql = SqlString.SelectValue(connection.Type, "Topic", "CreateDate", "ID=" + FieldValue.Int(connection.Type, id), null, "ID");
            return connection.SelectDateTime(sql);
        }

        /// <summary>
        /// Returns the ID of the site-pinned topic whose key lies strictly between topNumber and
        /// topNumber + 1, that is, whose TopNumber equals topNumber.
        /// </summary>
        public int GetID(int topNumber)
        {
            Load();

            lock (_dataLock)
            {
            int nextTopNumber = topNumber + 1;
            for (int i = 0; i < _topDataIndex.Count; i++)
            {
                // The list is scanned from its start, so with two topics at the same pin number
                // the lower key, and so the lower ID, is returned.
                if (_topDataIndex.Keys[i] > topNumber && _topDataIndex.Keys[i] < nextTopNumber)
                {
                    return _topDataIndex.Values[i].ID;
                }
            }

            // Throws a plain Exception when no key falls in the range.
            throw new Exception("不存在 TopNumber=" + topNumber + " 的记录");
            }
        }

        /// <summary>
        /// Board version of GetID: _boardTopDataIndex[boardID] throws KeyNotFoundException when the
        /// board has no pin list, and a plain Exception is thrown when no key matches.
        /// </summary>
        public int GetID(int boardID, int boardTopNumber)
        {
            Load();

            lock (_dataLock)
            {
            int nextBoardTopNumber = boardTopNumber + 1;
            SortedList<double, Model.Topic> list = _boardTopDataIndex[boardID];
            for (int i = 0; i < list.Count; i++)
            {
                // The key must be above boardTopNumber and below the next integer; 3.00000002
                // matches boardTopNumber 3.
                if (list.Keys[i] > boardTopNumber && list.Keys[i] < nextBoardTopNumber)
                {
                    return list.Values[i].ID;
                }
            }

            throw new Exception("不存在 BoardID=" + boardID + ",BoardTopNumber=" + boardTopNumber + " 的记录");
            }
        }

        /// <summary>
        /// 获得Top
        /// </summary>
        public int[] GetIDs(int boardID, int maxTopNumber)
        {
            // Database query, not cache: the IDs of the board's rows whose site-wide TopNumber is
            // at most maxTopNumber, or null when SelectTop returns no table.
            Connection connection = GetConnection();
            string sql = SqlString.SelectTop(
                connection.Type, "Topic", "ID",
                "TopNumber<=" + FieldValue.Int(connection.Type, maxTopNumber) +
                " and BoardID=" + FieldValue.Int(connection.Type, boardID),
                    null, false, 0, "ID");
            DataTable table = connection.SelectTop(sql);
            if (table != null)
            {
                int[] list = new int[table.Rows.Count];
                for (int i = 0; i <= table.Rows.Count - 1; i++)
                {
                    // Parsing through ToString accepts whatever numeric type the ID column comes
                    // back as.
                    list[i] = Int32.Parse(table.Rows[i][0].ToString());
                }
                table.Dispose();

                return list;
            }

            return null;
        }

        /// <summary>
        /// 获取主题ID
        /// </summary>
        public int[] GetIDs(int[] ids, int[] boardIDs)
        {
            // Keeps the ids whose cached board is in boardIDs, in input order; null in either
            // argument, or no match at all, gives null rather than an empty array.
            if (ids == null || boardIDs == null)
            {
                return null;
            }

            List<int> list = new List<int>();
            for (int i = 0; i < ids.Length; i++)
            {
                // Exists throws nothing for an uncached id; it just returns false, so such ids are
                // dropped.
                if (Exists(ids[i], boardIDs))
                {
                    list.Add(ids[i]);
                }
            }

            if (list.Count > 0)
            {
                return list.ToArray();
            }

            return null;
        }

        /// <summary>
        /// 获取图片地址
        /// </summary>
        public string GetImageUrl(int id)
        {
            // Database read of one topic's ImageUrl; the image Top methods use it to fill the
            // cached item lazily.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string name = "ImageUrl";
            string condition = "ID=" + FieldValue.Int(connection.Type, id);
            string sql = SqlString.SelectValue(type, table, name, condition, null, "ID");
            return connection.SelectString(sql);
        }

        /// <summary>
        /// 获取置顶指数
        /// </summary>
        public int GetTopNumber(int id)
        {
            // Site pin number of the topic, or Int32.MaxValue when it is not site-pinned; an
            // uncached id throws KeyNotFoundException.
            Load();

            lock (_dataLock)
            {
            if (_topDataIndex.ContainsValue(_dataIndex[id]))
            {
                int index = _topDataIndex.IndexOfValue(_dataIndex[id]);
                // The cast drops the ID fraction of the key.
                return (int)_topDataIndex.Keys[index];
            }

            return Int32.MaxValue;
            }
        }

        /// <summary>
        /// 获取回复数
        /// </summary>
        public int GetReplyCount(int id)
        {
            // Database read of ReplyCount; the cache keeps no reply count.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string name = "ReplyCount";
            string condition = "ID=" + FieldValue.Int(connection.Type, id);
            string sql = SqlString.SelectValue(type, table, name, condition, null, "ID");
            return connection.SelectInt(sql);
        }

        /// <summary>
        /// 获取主题标题
        /// </summary>
        public string GetTitle(int id)
        {
            // Cached title; an uncached id throws KeyNotFoundException.
            Load();

            lock (_dataLock)
            return _dataIndex[id].Title;
        }

        /// <summary>
        /// Cached lower-case title, the same string the keyword searches match against.
        /// </summary>
        public string GetLowerTitle(int id)
        {
            Load();

            lock (_dataLock)
            return _dataIndex[id].LowerTitle;
        }

        /// <summary>
        /// 获取用户ID
        /// </summary>
        public int GetUserID(int id)
        {
            // Cached UserID; an uncached id throws KeyNotFoundException.
            Load();

            lock (_dataLock)
            return _dataIndex[id].UserID;
        }

        /// <summary>
        /// 获得一行数据
        /// </summary>
        public DataRow GetRow(int id)
        {
            // Full row from the database with every column, including those the cache lacks;
            // UpdateIsPassed uses it to read the flags when approving one topic.
            Connection connection = GetConnection();
            ConnectionType type = connection.Type;
            string table = "Topic";
            string names = "Author" +
                ",BoardID" +
                ",BoardTopNumber" +
                ",ContainImageUrl" +
                ",ContainLinkUrl" +
                ",ContainMediaUrl" +
                ",CreateDate" +
                ",HitCount" +
                ",ID" +
                ",ImageUrl" +
                ",IsElite" +
                ",IsOpened" +
                ",IsPassed" +
                ",IsRecommended" +
                ",LastReplyAuthor" +
                ",LastReplyDate" +
                ",LastReplyUserID" +
                ",ReplyCount" +
                ",Title" +
                ",TopNumber" +
                ",UserID";
            string condition = "ID=" + FieldValue.Int(connection.Type, id);
            string sql = SqlString.SelectRow(type, table, names, condition, null, "ID");
            return connection.SelectRow(sql);
        }

        /// <summary>
        /// Builds a detached row on the shared _dataStruct schema from cached fields only, or
        /// returns null when the id is not cached.
        /// </summary>
        public DataRow GetSimpleRow(int id)
        {
            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // NewRow creates the row without adding it to _dataStruct, so the shared table
                // never gains rows.
                DataRow row = _dataStruct.NewRow();

                Model.Topic item = _dataIndex[id];
                row["BoardID"] = item.BoardID;
                row["ID"] = item.ID;
                row["IsOpened"] = item.IsOpened;
                row["IsPassed"] = item.IsPassed;
                row["Title"] = item.Title;

                // CreateDate and ImageUrl are not set, so they hold the column defaults in the
                // returned row.
                return row;
            }

            return null;
        }

        /// <summary>
        /// Fetches full rows for a comma-separated ID list built by the caller from integer IDs.
        /// </summary>
        private DataTable GetTop(string ids)
        {
            Connection connection = GetConnection();
            string sql = SqlString.SelectTop(
                connection.Type, "Topic",
                    "Author" +
                    ",BoardID" +
                    ",BoardTopNumber" +
                    ",ContainImageUrl" +
                    ",ContainLinkUrl" +
                    ",ContainMediaUrl" +
                    ",CreateDate" +
                    ",HitCount" +
                    ",ID" +
                    ",ImageUrl" +
                    ",IsElite" +
                    ",IsOpened" +
                    ",IsPassed" +
                    ",IsRecommended" +
                    ",LastReplyAuthor" +
                    ",LastReplyDate" +
                    ",LastReplyUserID" +
                    ",ReplyCount" +
                    ",Title" +
                    ",TopNumber" +
                    ",UserID",
                "ID in(" + ids + ")",
                null, false, 0, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// Like GetTop(string) but passes an ORDER BY and the top argument through to
        /// SqlString.SelectTop; the paging methods pass 0 and the order that fixes each page's
        /// final row order.
        /// </summary>
        private DataTable GetTop(string ids, string order, int top)
        {
            Connection connection = GetConnection();
            string sql = SqlString.SelectTop(
                connection.Type, "Topic",
                    "Author" +
                    ",BoardID" +
                    ",BoardTopNumber" +
                    ",ContainImageUrl" +
                    ",ContainLinkUrl" +
                    ",ContainMediaUrl" +
                    ",CreateDate" +
                    ",HitCount" +
                    ",ID" +
                    ",ImageUrl" +
                    ",IsElite" +
                    ",IsOpened" +
                    ",IsPassed" +
                    ",IsRecommended" +
                    ",LastReplyAuthor" +
                    ",LastReplyDate" +
                    ",LastReplyUserID" +
                    ",ReplyCount" +
                    ",Title" +
                    ",TopNumber" +
                    ",UserID",
                "ID in(" + ids + ")",
                order, false, top, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// Array form used by UpdateIsPassed(int[]); FieldValue.Ints formats the IN list from the
        /// ids.
        /// </summary>
        private DataTable GetTop(int[] ids)
        {
            Connection connection = GetConnection();
            string sql = SqlString.SelectTop(
                connection.Type, "Topic",
                    "Author" +
                    ",BoardID" +
                    ",BoardTopNumber" +
                    ",ContainImageUrl" +
                    ",ContainLinkUrl" +
                    ",ContainMediaUrl" +
                    ",CreateDate" +
                    ",HitCount" +
                    ",ID" +
                    ",ImageUrl" +
                    ",IsElite" +
                    ",IsOpened" +
                    ",IsPassed" +
                    ",IsRecommended" +
                    ",LastReplyAuthor" +
                    ",LastReplyDate" +
                    ",LastReplyUserID" +
                    ",ReplyCount" +
                    ",Title" +
                    ",TopNumber" +
                    ",UserID",
                "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")",
                null, false, 0, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// Array form with an ORDER BY and a top argument passed through to SqlString.SelectTop.
        /// </summary>
        private DataTable GetTop(int[] ids, string order, int top)
        {
            Connection connection = GetConnection();
            string sql = SqlString.SelectTop(
                connection.Type, "Topic",
                    "Author" +
                    ",BoardID" +
                    ",BoardTopNumber" +
                    ",ContainImageUrl" +
                    ",ContainLinkUrl" +
                    ",ContainMediaUrl" +
                    ",CreateDate" +
                    ",HitCount" +
                    ",ID" +
                    ",ImageUrl" +
                    ",IsElite" +
                    ",IsOpened" +
                    ",IsPassed" +
                    ",IsRecommended" +
                    ",LastReplyAuthor" +
                    ",LastReplyDate" +
                    ",LastReplyUserID" +
                    ",ReplyCount" +
                    ",Title" +
                    ",TopNumber" +
                    ",UserID",
                "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")", order, false, top, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// Builds up to top rows of opened topics with images in one board: recommended ones first,
        /// highest ID first, then unpinned ones that are not recommended, also highest ID first.
        /// CreateDate and ImageUrl are fetched from the database the first time and stored on the
        /// cached item.
        /// </summary>
        public DataTable GetRecommendedImageTop(int boardID, int top)
        {
            Load();

            lock (_dataLock)
            {
            SortedList<int, Model.Topic> recommendedList = null;
            SortedList<int, Model.Topic> boardList = null;
            SortedList<int, Model.Topic> imageList = null;
            // Empty lists are turned into null so the branches below only test for null.
            if (_boardRecommendedDataIndex.ContainsKey(boardID))
            {
                recommendedList = _boardRecommendedDataIndex[boardID];
                if (recommendedList.Count == 0)
                {
                    recommendedList = null;
                }
            }
            if (_boardDataIndex.ContainsKey(boardID))
            {
                boardList = _boardDataIndex[boardID];
                if (boardList.Count == 0)
                {
                    boardList = null;
                }
            }
            if (_boardImageDataIndex.ContainsKey(boardID))
            {
                imageList = _boardImageDataIndex[boardID];
                if (imageList.Count == 0)
                {
                    imageList = null;
                }
            }

            // With no recommended list the else-if branch uses the plain list alone; with no plain
            // list the method returns null even when recommended topics exist.
            if (recommendedList != null && boardList != null)
            {
                // A top of zero or below means all there are: 3 recommended and 20 plain topics
                // with top 0 give a limit of 23.
                if (top <= 0 || top > boardList.Count + recommendedList.Count)
                {
                    top = boardList.Count + recommendedList.Count;
                }

                if (imageList != null)
                {
                    Model.Topic item = null;
                    // Clone copies the schema but no rows, so each call gets its own result table.
                    DataTable newDataTable = _dataStruct.Clone();
                    // Walking from the last index lists the highest IDs first.
                    for (int i = recommendedList.Count - 1; i > -1; i--)
                    {
                        item = recommendedList.Values[i];
                        if (item.IsOpened && imageList.ContainsKey(item.ID))
                        {
                            // CreateDate is nullable; GetCreateDate runs only while it is null,
                            // and the value stays on the shared item for later calls.
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            if (item.ImageUrl == null)
                            {
                                item.ImageUrl = GetImageUrl(item.ID);
                            }
                            // Values are positional in _dataStruct column order; CreateDate.Value
                            // unwraps the nullable filled just above.
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }

                    // Reached only when the recommended pass did not fill the table; the plain
                    // list tops it up.
                    if (newDataTable.Rows.Count < top)
                    {
                        for (int i = boardList.Count - 1; i > -1; i--)
                        {
                            item = boardList.Values[i];
                            // Recommended topics were already considered in the first pass, so
                            // they are skipped here to avoid listing one twice.
                            if (item.IsOpened && !recommendedList.ContainsKey(item.ID) && imageList.ContainsKey(item.ID))
                            {
                                if (item.CreateDate == null)
                                {
                                    item.CreateDate = GetCreateDate(item.ID);
                                }
                                if (item.ImageUrl == null)
                                {
                                    item.ImageUrl = GetImageUrl(item.ID);
                                }
                                newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                if (newDataTable.Rows.Count == top)
                                {
                                    return newDataTable;
                                }
                            }
                        }
                    }

                    // In this branch the table is returned even when it holds no rows.
                    return newDataTable;
                }
                // With no image list there is nothing to return, so the result is null.
                return null;
            }
            else if (boardList != null)
            {
                // Plain list only: top is clamped to the plain list's size.
                if (top <= 0 || top > boardList.Count)
                {
                    top = boardList.Count;
                }

                if (imageList != null)
                {
                    Model.Topic item = null;
                    DataTable newDataTable = _dataStruct.Clone();
                    // Newest first; the break below stops at the limit and the table is returned
                    // after the loop.
                    for (int i = boardList.Count - 1; i > -1; i--)
                    {
                        item = boardList.Values[i];
                        if (item.IsOpened && imageList.ContainsKey(item.ID))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            if (item.ImageUrl == null)
                            {
                                item.ImageUrl = GetImageUrl(item.ID);
                            }
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                break;
                            }
                        }
                    }

                    return newDataTable;
                }
                return null;
            }
            return null;
            }
        }

        /// <summary>
        /// Builds up to top rows from a board's recommended and then plain lists, leaving out
        /// closed topics and topics pinned site-wide, and skipping the first imageUrlCount topics
        /// that have images. The skip count runs across both lists.
        /// </summary>
        public DataTable GetIndexRecommendedTop(int boardID, int top, int imageUrlCount)
        {
            Load();

            lock (_dataLock)
            {
            SortedList<int, Model.Topic> recommendedList = null;
            SortedList<int, Model.Topic> boardList = null;
            SortedList<int, Model.Topic> imageList = null;
            if (_boardRecommendedDataIndex.ContainsKey(boardID))
            {
                recommendedList = _boardRecommendedDataIndex[boardID];
                if (recommendedList.Count == 0)
                {
                    recommendedList = null;
                }
            }
            if (_boardDataIndex.ContainsKey(boardID))
            {
                boardList = _boardDataIndex[boardID];
                if (boardList.Count == 0)
                {
                    boardList = null;
                }
            }
            if (_boardImageDataIndex.ContainsKey(boardID))
            {
                imageList = _boardImageDataIndex[boardID];
                if (imageList.Count == 0)
                {
                    imageList = null;
                }
            }

            if (recommendedList != null && boardList != null)
            {
                if (top <= 0 || top > boardList.Count + recommendedList.Count)
                {
                    top = boardList.Count + recommendedList.Count;
                }

                DataTable newDataTable = _dataStruct.Clone();
                Model.Topic item = null;
                if (imageList != null)
                {
                    // For example imageUrlCount 2 and candidates in order A (image), B, C (image),
                    // D (image): A and C are skipped, B and D are added.
                    int imageUrlIndex = 0;
                    for (int i = recommendedList.Count - 1; i > -1; i--)
                    {
                        item = recommendedList.Values[i];
                        // _topDataIndex.ContainsValue scans the whole site pin list for each
                        // candidate.
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            if (imageList.ContainsKey(item.ID))
                            {
                                imageUrlIndex++;
                                if (imageUrlIndex > imageUrlCount)
                                {
                                    // ImageUrl is whatever the item already holds; this method
                                    // does not fetch it.
                                    newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                    if (newDataTable.Rows.Count == top)
                                    {
                                        return newDataTable;
                                    }
                                }
                            }
                            else
                            {
                                newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                if (newDataTable.Rows.Count == top)
                                {
                                    return newDataTable;
                                }
                            }
                        }
                    }

                    // Reaching this loop means the recommended pass ended without returning, so
                    // the plain list fills the rest.
                    for (int i = boardList.Count - 1; i > -1; i--)
                    {
                        item = boardList.Values[i];
                        // Recommended topics are skipped here because the first loop has already
                        // considered them.
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item) && !recommendedList.ContainsKey(item.ID))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }

                            if (imageList.ContainsKey(item.ID))
                            {
                                imageUrlIndex++;
                                if (imageUrlIndex > imageUrlCount)
                                {
                                    newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                    if (newDataTable.Rows.Count == top)
                                    {
                                        return newDataTable;
                                    }
                                }
                            }
                            else
                            {
                                newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                if (newDataTable.Rows.Count == top)
                                {
                                    return newDataTable;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without an image list no topic is skipped for having an image.
                    for (int i = recommendedList.Count - 1; i > -1; i--)
                    {
                        item = recommendedList.Values[i];
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }

                    for (int i = boardList.Count - 1; i > -1; i--)
                    {
                        item = boardList.Values[i];
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item) && !recommendedList.ContainsKey(item.ID))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }
                }
                // An empty result is disposed and null is returned.
                if (newDataTable.Rows.Count > 0)
                {
                    return newDataTable;
                }
                newDataTable.Dispose();
                return null;
            }
            else if (boardList != null)
            {
                // Plain list only: top is clamped to its size and the same filters apply.
                if (top <= 0 || top > boardList.Count)
                {
                    top = boardList.Count;
                }

                DataTable newDataTable = _dataStruct.Clone();
                Model.Topic item = null;
                if (imageList != null)
                {
                    int imageUrlIndex = 0;
                    // The image skip count here covers the plain list alone.
                    for (int i = boardList.Count - 1; i > -1; i--)
                    {
                        item = boardList.Values[i];
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }

                            if (imageList.ContainsKey(item.ID))
                            {
                                imageUrlIndex++;
                                if (imageUrlIndex > imageUrlCount)
                                {
                                    newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                    if (newDataTable.Rows.Count == top)
                                    {
                                        return newDataTable;
                                    }
                                }
                            }
                            else
                            {
                                newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                if (newDataTable.Rows.Count == top)
                                {
                                    return newDataTable;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = boardList.Count - 1; i > -1; i--)
                    {
                        item = boardList.Values[i];
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }
                }
                if (newDataTable.Rows.Count > 0)
                {
                    return newDataTable;
                }
                newDataTable.Dispose();
                return null;
            }
            return null;
            }
        }

        /// <summary>
        /// Like GetRecommendedImageTop but also leaves out topics pinned site-wide, and it returns
        /// null instead of an empty table when nothing qualifies.
        /// </summary>
        public DataTable GetIndexRecommendedImageTop(int boardID, int top)
        {
            Load();

            lock (_dataLock)
            {
            SortedList<int, Model.Topic> recommendedList = null;
            SortedList<int, Model.Topic> boardList = null;
            SortedList<int, Model.Topic> imageList = null;
            if (_boardRecommendedDataIndex.ContainsKey(boardID))
            {
                recommendedList = _boardRecommendedDataIndex[boardID];
                if (recommendedList.Count == 0)
                {
                    recommendedList = null;
                }
            }
            if (_boardDataIndex.ContainsKey(boardID))
            {
                boardList = _boardDataIndex[boardID];
                if (boardList.Count == 0)
                {
                    boardList = null;
                }
            }
            if (_boardImageDataIndex.ContainsKey(boardID))
            {
                imageList = _boardImageDataIndex[boardID];
                if (imageList.Count == 0)
                {
                    imageList = null;
                }
            }

            if (recommendedList != null && boardList != null)
            {
                if (top <= 0 || top > boardList.Count + recommendedList.Count)
                {
                    top = boardList.Count + recommendedList.Count;
                }

                if (imageList != null)
                {
                    Model.Topic item = null;
                    DataTable newDataTable = _dataStruct.Clone();
                    for (int i = recommendedList.Count - 1; i > -1; i--)
                    {
                        item = recommendedList.Values[i];
                        // All three conditions must hold: opened, not site-pinned, and present in
                        // the board's image list.
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item) && imageList.ContainsKey(item.ID))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            if (item.ImageUrl == null)
                            {
                                item.ImageUrl = GetImageUrl(item.ID);
                            }
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }

                    // The plain list is consulted only when the recommended pass left room under
                    // the limit.
                    if (newDataTable.Rows.Count < top)
                    {
                        for (int i = boardList.Count - 1; i > -1; i--)
                        {
                            item = boardList.Values[i];
                            if (item.IsOpened && !_topDataIndex.ContainsValue(item) && !recommendedList.ContainsKey(item.ID) && imageList.ContainsKey(item.ID))
                            {
                                if (item.CreateDate == null)
                                {
                                    item.CreateDate = GetCreateDate(item.ID);
                                }
                                if (item.ImageUrl == null)
                                {
                                    item.ImageUrl = GetImageUrl(item.ID);
                                }
                                newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                if (newDataTable.Rows.Count == top)
                                {
                                    return newDataTable;
                                }
                            }
                        }
                    }

                    // Returns null rather than an empty table when no topic qualified.
                    if (newDataTable.Rows.Count > 0)
                    {
                        return newDataTable;
                    }
                    newDataTable.Dispose();
                    return null;
                }
                return null;
            }
            else if (boardList != null)
            {
                // Plain list only: top is clamped to the plain list's size.
                if (top <= 0 || top > boardList.Count)
                {
                    top = boardList.Count;
                }

                if (imageList != null)
                {
                    Model.Topic item = null;
                    DataTable newDataTable = _dataStruct.Clone();
                    for (int i = boardList.Count - 1; i > -1; i--)
                    {
                        item = boardList.Values[i];
                        if (item.IsOpened && !_topDataIndex.ContainsValue(item) && imageList.ContainsKey(item.ID))
                        {
                            if (item.CreateDate == null)
                            {
                                item.CreateDate = GetCreateDate(item.ID);
                            }
                            if (item.ImageUrl == null)
                            {
                                item.ImageUrl = GetImageUrl(item.ID);
                            }
                            // The limit check follows Rows.Add on the same line.
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title); if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }

                    if (newDataTable.Rows.Count > 0)
                    {
                        return newDataTable;
                    }
                    newDataTable.Dispose();
                    return null;
                }
                return null;
            }
            return null;
            }
        }

        /// <summary>
        /// Walks the site pin list from the lowest pin number up and returns up to top opened
        /// topics, skipping the first imageUrlCount that are in their board's image list; null when
        /// nothing qualifies.
        /// </summary>
        public DataTable GetIndexTop(int top, int imageUrlCount)
        {
            Load();

            // Without braces the lock covers the whole if; the final return null runs unlocked.
            lock (_dataLock)
            if (_topDataIndex.Count > 0)
            {
                // A top of zero or below, or one above the list size, becomes the list size.
                if (top <= 0 || top > _topDataIndex.Count)
                {
                    top = _topDataIndex.Count;
                }

                DataTable newDataTable = _dataStruct.Clone();
                Model.Topic item = null;
                // Counts image topics seen so far; only opened topics are counted.
                int imageUrlIndex = 0;
                for (int i = 0; i < _topDataIndex.Count; i++)
                {
                    item = _topDataIndex.Values[i];
                    if (item.IsOpened)
                    {
                        if (item.CreateDate == null)
                        {
                            item.CreateDate = GetCreateDate(item.ID);
                        }
                        // Each topic's own board image list decides whether it counts as an image
                        // topic.
                        if (_boardImageDataIndex.ContainsKey(item.BoardID) && _boardImageDataIndex[item.BoardID].ContainsKey(item.ID))
                        {
                            imageUrlIndex++;
                            if (imageUrlIndex > imageUrlCount)
                            {
                                newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                                if (newDataTable.Rows.Count == top)
                                {
                                    return newDataTable;
                                }
                            }
                        }
                        else
                        {
                            newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                            if (newDataTable.Rows.Count == top)
                            {
                                return newDataTable;
                            }
                        }
                    }
                }

                if (newDataTable.Rows.Count > 0)
                {
                    return newDataTable;
                }
                newDataTable.Dispose();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Lists up to top site-pinned opened topics that have images, lowest pin number first,
        /// filling CreateDate and ImageUrl lazily on the cached items.
        /// </summary>
        public DataTable GetIndexImageTop(int top)
        {
            Load();

            lock (_dataLock)
            if (_topDataIndex.Count > 0)
            {
                if (top <= 0 || top > _topDataIndex.Count)
                {
                    top = _topDataIndex.Count;
                }

                DataTable newDataTable = _dataStruct.Clone();
                Model.Topic item = null;
                for (int i = 0; i < _topDataIndex.Count; i++)
                {
                    item = _topDataIndex.Values[i];
                    // Only topics in their board's image list qualify.
                    if (item.IsOpened && _boardImageDataIndex.ContainsKey(item.BoardID) && _boardImageDataIndex[item.BoardID].ContainsKey(item.ID))
                    {
                        if (item.CreateDate == null)
                        {
                            item.CreateDate = GetCreateDate(item.ID);
                        }
                        if (item.ImageUrl == null)
                        {
                            item.ImageUrl = GetImageUrl(item.ID);
                        }
                        newDataTable.Rows.Add(item.BoardID, item.CreateDate.Value, item.ID, item.ImageUrl, item.IsOpened, item.IsPassed, item.Title);
                        if (newDataTable.Rows.Count == top)
                        {
                            return newDataTable;
                        }
                    }
                }

                if (newDataTable.Rows.Count > 0)
                {
                    return newDataTable;
                }
                newDataTable.Dispose();
                return null;
            }
            return null;
        }
        #endregion

        #region 获得数据列表
        /// <summary>
        /// Pages a board's passed topics: pinned ones first, in pin order, then unpinned ones
        /// newest first. The page's IDs are chosen from the cache and the rows then fetched with
        /// GetTop, whose ORDER BY sets the final order within the page.
        /// </summary>
        public DataPaging GetPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            {
            SortedList<double, Model.Topic> topList = null;
            SortedList<int, Model.Topic> boardList = null;
            if (_boardTopDataIndex.ContainsKey(boardID))
            {
                topList = _boardTopDataIndex[boardID];
                if (topList.Count == 0)
                {
                    topList = null;
                }
            }
            if (_boardDataIndex.ContainsKey(boardID))
            {
                boardList = _boardDataIndex[boardID];
                if (boardList.Count == 0)
                {
                    boardList = null;
                }
            }

            // Three cases: pinned and plain topics, plain only, pinned only; a board with neither
            // gives null.
            if (boardList != null && topList != null)
            {
                DataPaging dataPaging = new DataPaging();

                // A pageSize of 0 falls back to 10.
                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                dataPaging.PageSize = pageSize;
                // For example 3 pinned and 20 plain topics give RowsCount 23; with pageSize 10, 23
                // / 10 is 2 and the remainder 3 adds one, so PageCount is 3.
                dataPaging.RowsCount = topList.Count + boardList.Count;
                dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                if (dataPaging.RowsCount % pageSize > 0)
                {
                    dataPaging.PageCount++;
                }

                // pageNo 0 or beyond the end selects the last page; a negative pageNo selects a
                // page from Random.Next(1, PageCount + 1), or page 1 when there is only one page.
                if (pageNo == 0 || pageNo > dataPaging.PageCount)
                {
                    pageNo = dataPaging.PageCount;
                }
                else if (pageNo < 0)
                {
                    if (dataPaging.PageCount > 1)
                    {
                        pageNo = Random.Next(1, dataPaging.PageCount + 1);
                    }
                    else
                    {
                        pageNo = 1;
                    }
                }
                dataPaging.PageNo = pageNo;

                string ids = null;
                // begin and end are zero-based positions in the combined sequence, pinned topics
                // first; end is clipped to RowsCount.
                int begin = pageSize * (pageNo - 1);
                int end = begin + pageSize;
                if (end > dataPaging.RowsCount)
                {
                    end = dataPaging.RowsCount;
                }

                // Positions below topList.Count are pinned topics, taken in ascending key order.
                if (topList.Count > begin)
                {
                    int topEnd = end;
                    if (topList.Count < end)
                    {
                        topEnd = topList.Count;
                    }
                    for (int i = begin; i < topEnd; i++)
                    {
                        if (ids == null)
                        {
                            ids = topList.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + topList.Values[i].ID;
                        }
                    }
                }

                // Positions from topList.Count onward map onto the plain list counted back from
                // its last entry. With 3 pinned, 20 plain and pageSize 10, page 1 takes pinned 0
                // to 2 and plain indexes 19 down to 13, page 2 takes 12 down to 3, and page 3
                // takes 2 down to 0.
                if (end > topList.Count)
                {
                    int fromIndex;
                    if (topList.Count > begin)
                    {
                        // When this page also holds pinned topics, the plain part starts at the
                        // newest entry.
                        fromIndex = boardList.Count - 1;
                    }
                    else
                    {
                        // Otherwise the pinned topics fill earlier pages, and the start skips the
                        // plain topics those pages used: page 2 above gives 20 - (10 - 3) - 1 =
                        // 12.
                        fromIndex = boardList.Count - (begin - topList.Count) - 1;
                    }
                    // toIndex is exclusive: page 1 above gives 20 - 7 - 1 = 12, so the loop stops
                    // after index 13.
                    int toIndex = boardList.Count - (end - topList.Count) - 1;

                    for (int i = fromIndex; i > toIndex; i--)
                    {
                        if (ids == null)
                        {
                            ids = boardList.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + boardList.Values[i].ID;
                        }
                    }
                }

                // Unpinned topics store BoardTopNumber Int32.MaxValue, so "BoardTopNumber asc"
                // puts them after the pinned ones and "ID desc" orders them newest first.
                dataPaging.Value = GetTop(ids, "BoardTopNumber asc,ID desc",0);

                // PrevPageNo and NextPageNo use 0 to mean there is no such page.
                if (pageNo == 1)
                {
                    dataPaging.PrevPageNo = 0;
                }
                else
                {
                    dataPaging.PrevPageNo = pageNo - 1;
                }

                if (pageNo == dataPaging.PageCount)
                {
                    dataPaging.NextPageNo = 0;
                }
                else
                {
                    dataPaging.NextPageNo = pageNo + 1;
                }

                return dataPaging;
            }
            else if (boardList != null)
            {
                DataPaging dataPaging = new DataPaging();

                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                dataPaging.PageSize = pageSize;
                // Plain list only: positions count back from the newest topic.
                dataPaging.RowsCount = boardList.Count;
                dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                if (dataPaging.RowsCount % pageSize > 0)
                {
                    dataPaging.PageCount++;
                }

                if (pageNo == 0 || pageNo > dataPaging.PageCount)
                {
                    pageNo = dataPaging.PageCount;
                }
                else if (pageNo < 0)
                {
                    if (dataPaging.PageCount > 1)
                    {
                        pageNo = Random.Next(1, dataPaging.PageCount + 1);
                    }
                    else
                    {
                        pageNo = 1;
                    }
                }
                dataPaging.PageNo = pageNo;

                string ids = null;
                // For example 23 rows, pageSize 10, page 3: fromIndex is 23 - 20 - 1 = 2 and
                // toIndex -8, clipped to -1, so indexes 2, 1 and 0 are taken.
                int fromIndex = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                int toIndex = fromIndex - pageSize;
                if (toIndex < -1)
                {
                    toIndex = -1;
                }
                for (int i = fromIndex; i > toIndex; i--)
                {
                    if (ids == null)
                    {
                        ids = boardList.Values[i].ID.ToString();
                    }
                    else
                    {
                        ids += "," + boardList.Values[i].ID;
                    }
                }

                // "ID desc" keeps the page newest first, matching the order the IDs were picked
                // in.
                dataPaging.Value = GetTop(ids, "ID desc",0);

                if (pageNo == 1)
                {
                    dataPaging.PrevPageNo = 0;
                }
                else
                {
                    dataPaging.PrevPageNo = pageNo - 1;
                }

                if (pageNo == dataPaging.PageCount)
                {
                    dataPaging.NextPageNo = 0;
                }
                else
                {
                    dataPaging.NextPageNo = pageNo + 1;
                }

                return dataPaging;
            }
            else if (topList != null)
            {
                DataPaging dataPaging = new DataPaging();

                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                dataPaging.PageSize = pageSize;
                // Pinned list only: positions run in ascending key order.
                dataPaging.RowsCount = topList.Count;
                dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                if (dataPaging.RowsCount % pageSize > 0)
                {
                    dataPaging.PageCount++;
                }

                if (pageNo == 0 || pageNo > dataPaging.PageCount)
                {
                    pageNo = dataPaging.PageCount;
                }
                else if (pageNo < 0)
                {
                    if (dataPaging.PageCount > 1)
                    {
                        pageNo = Random.Next(1, dataPaging.PageCount + 1);
                    }
                    else
                    {
                        pageNo = 1;
                    }
                }
                dataPaging.PageNo = pageNo;

                string ids = null;
                // Page 2 with pageSize 10 takes pinned positions 10 to 19, or fewer on the last
                // page.
                int begin = pageSize * (pageNo - 1);
                int end = begin + pageSize;
                if (end > dataPaging.RowsCount)
                {
                    end = dataPaging.RowsCount;
                }

                for (int i = begin; i < end; i++)
                {
                    if (ids == null)
                    {
                        ids = topList.Values[i].ID.ToString();
                    }
                    else
                    {
                        ids += "," + topList.Values[i].ID;
                    }
                }

                // "BoardTopNumber asc" returns the page in pin order.
                dataPaging.Value = GetTop(ids, "BoardTopNumber asc",0);

                if (pageNo == 1)
                {
                    dataPaging.PrevPageNo = 0;
                }
                else
                {
                    dataPaging.PrevPageNo = pageNo - 1;
                }

                if (pageNo == dataPaging.PageCount)
                {
                    dataPaging.NextPageNo = 0;
                }
                else
                {
                    dataPaging.NextPageNo = pageNo + 1;
                }

                return dataPaging;
            }
            return null;
            }
        }

        /// <summary>
        /// Same sequence as the plain GetPaging, filtered by a case-insensitive title match.
        /// Matches are counted in one pass, and only those whose 1-based rank falls on the
        /// requested page are kept; a null or empty keyword goes to the unfiltered overload.
        /// </summary>
        public DataPaging GetPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword))
            {
                return GetPaging(boardID, isPassed, pageSize, pageNo);
            }
            // Lower-casing the keyword matches the pre-lower-cased LowerTitle.
            keyword = keyword.ToLower();

            Load();

            lock (_dataLock)
            {
            SortedList<double, Model.Topic> topList = null;
            SortedList<int, Model.Topic> boardList = null;
            if (_boardTopDataIndex.ContainsKey(boardID))
            {
                topList = _boardTopDataIndex[boardID];
                if (topList.Count == 0)
                {
                    topList = null;
                }
            }
            if (_boardDataIndex.ContainsKey(boardID))
            {
                boardList = _boardDataIndex[boardID];
                if (boardList.Count == 0)
                {
                    boardList = null;
                }
            }

            DataPaging dataPaging = new DataPaging();
            if (pageSize == 0)
            {
                pageSize = 10;
            }
            dataPaging.PageSize = pageSize;

            string ids = null;
            // Ranks are 1-based: page 2 of size 10 keeps matches ranked 11 to 20.
            int begin = pageSize * (pageNo - 1) + 1;
            int end = begin + pageSize - 1;
            // Pinned topics are scanned first in pin order, so they take the lowest ranks.
            if (topList != null)
            {
                for (int i = 0; i < topList.Count; i++)
                {
                    if (Text.Contains(topList.Values[i].LowerTitle, keyword))
                    {
                        dataPaging.RowsCount++;
                        if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                        {
                            if (ids == null)
                            {
                                ids = topList.Values[i].ID.ToString();
                            }
                            else
                            {
                                ids += "," + topList.Values[i].ID;
                            }
                        }
                    }
                }
            }
            if (boardList != null)
            {
                // Plain topics are scanned from the newest, continuing the same rank count.
                for (int i = boardList.Count - 1; i > -1; i--)
                {
                    if (Text.Contains(boardList.Values[i].LowerTitle, keyword))
                    {
                        dataPaging.RowsCount++;
                        if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                        {
                            if (ids == null)
                            {
                                ids = boardList.Values[i].ID.ToString();
                            }
                            else
                            {
                                ids += "," + boardList.Values[i].ID;
                            }
                        }
                    }
                }
            }

            // No match at all gives null.
            if (dataPaging.RowsCount > 0)
            {
                dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                if (dataPaging.RowsCount % pageSize > 0)
                {
                    dataPaging.PageCount++;
                }

                // For page 0, a page past the end, or a negative page, the page number is fixed
                // and the method calls itself; the second call sees a valid page and picks the IDs
                // for it.
                if (pageNo == 0 || pageNo > dataPaging.PageCount)
                {
                    pageNo = dataPaging.PageCount;
                    return GetPaging(boardID, isPassed, keyword, pageSize, pageNo);
                }
                else if (pageNo < 0)
                {
                    if (dataPaging.PageCount > 1)
                    {
                        pageNo = Random.Next(1, dataPaging.PageCount + 1);
                    }
                    else
                    {
                        pageNo = 1;
                    }
                    return GetPaging(boardID, isPassed, keyword, pageSize, pageNo);
                }

                // The chosen rows are returned ordered by ID ascending.
                dataPaging.Value = GetTop(ids, "ID asc",0);

                if (pageNo == 1)
                {
                    dataPaging.PrevPageNo = 0;
                }
                else
                {
                    dataPaging.PrevPageNo = pageNo - 1;
                }

                if (pageNo == dataPaging.PageCount)
                {
                    dataPaging.NextPageNo = 0;
                }
                else
                {
                    dataPaging.NextPageNo = pageNo + 1;
                }

                return dataPaging;
            }

            return null;
            }
        }

        /// <summary>
        /// Pages the board's recommended list newest first, with the same page-number rules as
        /// GetPaging; a missing or empty list gives null.
        /// </summary>
        public DataPaging GetRecommendedPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_boardRecommendedDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardRecommendedDataIndex[boardID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();

                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;
                    // Every recommended topic of the board counts, pinned or not.
                    dataPaging.RowsCount = list.Count;
                    dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                    if (dataPaging.RowsCount % pageSize > 0)
                    {
                        dataPaging.PageCount++;
                    }

                    if (pageNo == 0 || pageNo > dataPaging.PageCount)
                    {
                        pageNo = dataPaging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dataPaging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dataPaging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dataPaging.PageNo = pageNo;

                    string ids = null;
                    // begin and end are indexes counted back from the newest topic: 25 topics,
                    // pageSize 10, page 1 gives begin 24 and end 14, so indexes 24 down to 15 are
                    // taken.
                    int begin = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                    // end is exclusive and is clipped to -1 on the last page.
                    int end = begin - pageSize;
                    if (end < -1)
                    {
                        end = -1;
                    }

                    for (int i = begin; i > end; i--)
                    {
                        if (ids == null)
                        {
                            ids = list.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + list.Values[i].ID;
                        }
                    }

                    // "ID desc" keeps the page newest first.
                    dataPaging.Value = GetTop(ids, "ID desc",0);

                    if (pageNo == 1)
                    {
                        dataPaging.PrevPageNo = 0;
                    }
                    else
                    {
                        dataPaging.PrevPageNo = pageNo - 1;
                    }

                    if (pageNo == dataPaging.PageCount)
                    {
                        dataPaging.NextPageNo = 0;
                    }
                    else
                    {
                        dataPaging.NextPageNo = pageNo + 1;
                    }

                    return dataPaging;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Keyword version of GetRecommendedPaging: counts title matches newest first and keeps
        /// those ranked on the requested page; a null or empty keyword uses the unfiltered
        /// overload.
        /// </summary>
        public DataPaging GetRecommendedPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword))
            {
                return GetRecommendedPaging(boardID, isPassed, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_boardRecommendedDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardRecommendedDataIndex[boardID];
                if (list.Count > 0)
                {
                    // The keyword is lower-cased to match LowerTitle.
                    keyword = keyword.ToLower();

                    DataPaging dataPaging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;

                    string ids = null;
                    // 1-based ranks: page 3 of size 10 keeps matches ranked 21 to 30.
                    int begin = pageSize * (pageNo - 1) + 1;
                    int end = begin + pageSize - 1;
                    if (list != null)
                    {
                        for (int i = list.Count - 1; i > -1; i--)
                        {
                            if (Text.Contains(list.Values[i].LowerTitle, keyword))
                            {
                                dataPaging.RowsCount++;
                                if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                                {
                                    if (ids == null)
                                    {
                                        ids = list.Values[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids += "," + list.Values[i].ID;
                                    }
                                }
                            }
                        }
                    }

                    if (dataPaging.RowsCount > 0)
                    {
                        dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                        if (dataPaging.RowsCount % pageSize > 0)
                        {
                            dataPaging.PageCount++;
                        }

                        // An out-of-range or negative page is replaced and the method calls itself
                        // with the corrected number.
                        if (pageNo == 0 || pageNo > dataPaging.PageCount)
                        {
                            pageNo = dataPaging.PageCount;
                            return GetRecommendedPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dataPaging.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dataPaging.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetRecommendedPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }

                        // The returned rows are ordered by ID ascending.
                        dataPaging.Value = GetTop(ids, "ID asc",0);

                        if (pageNo == 1)
                        {
                            dataPaging.PrevPageNo = 0;
                        }
                        else
                        {
                            dataPaging.PrevPageNo = pageNo - 1;
                        }

                        if (pageNo == dataPaging.PageCount)
                        {
                            dataPaging.NextPageNo = 0;
                        }
                        else
                        {
                            dataPaging.NextPageNo = pageNo + 1;
                        }

                        return dataPaging;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Pages the board's elite list newest first with the same page rules as GetPaging; null
        /// when the board has no elite topics.
        /// </summary>
        public DataPaging GetElitePaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_boardEliteDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardEliteDataIndex[boardID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();

                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;
                    dataPaging.RowsCount = list.Count;
                    dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                    if (dataPaging.RowsCount % pageSize > 0)
                    {
                        dataPaging.PageCount++;
                    }

                    if (pageNo == 0 || pageNo > dataPaging.PageCount)
                    {
                        pageNo = dataPaging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dataPaging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dataPaging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dataPaging.PageNo = pageNo;

                    string ids = null;
                    // Indexes count back from the newest elite topic, as in GetRecommendedPaging.
                    int begin = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                    int end = begin - pageSize;
                    if (end < -1)
                    {
                        end = -1;
                    }

                    for (int i = begin; i > end; i--)
                    {
                        if (ids == null)
                        {
                            ids = list.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + list.Values[i].ID;
                        }
                    }

                    // "ID desc" keeps the page newest first.
                    dataPaging.Value = GetTop(ids, "ID desc",0);

                    if (pageNo == 1)
                    {
                        dataPaging.PrevPageNo = 0;
                    }
                    else
                    {
                        dataPaging.PrevPageNo = pageNo - 1;
                    }

                    if (pageNo == dataPaging.PageCount)
                    {
                        dataPaging.NextPageNo = 0;
                    }
                    else
                    {
                        dataPaging.NextPageNo = pageNo + 1;
                    }

                    return dataPaging;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Keyword version of GetElitePaging, filtering elite topics by lower-cased title.
        /// </summary>
        public DataPaging GetElitePaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword))
            {
                return GetElitePaging(boardID, isPassed, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_boardEliteDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardEliteDataIndex[boardID];
                if (list.Count > 0)
                {
                    keyword = keyword.ToLower();

                    DataPaging dataPaging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;

                    string ids = null;
                    // 1-based ranks over the matches, counted newest first.
                    int begin = pageSize * (pageNo - 1) + 1;
                    int end = begin + pageSize - 1;
                    if (list != null)
                    {
                        for (int i = list.Count - 1; i > -1; i--)
                        {
                            if (Text.Contains(list.Values[i].LowerTitle, keyword))
                            {
                                dataPaging.RowsCount++;
                                if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                                {
                                    if (ids == null)
                                    {
                                        ids = list.Values[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids += "," + list.Values[i].ID;
                                    }
                                }
                            }
                        }
                    }

                    if (dataPaging.RowsCount > 0)
                    {
                        dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                        if (dataPaging.RowsCount % pageSize > 0)
                        {
                            dataPaging.PageCount++;
                        }

                        // Fixes an out-of-range or negative page and calls itself again.
                        if (pageNo == 0 || pageNo > dataPaging.PageCount)
                        {
                            pageNo = dataPaging.PageCount;
                            return GetElitePaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dataPaging.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dataPaging.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetElitePaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }

                        dataPaging.Value = GetTop(ids, "ID asc",0);

                        if (pageNo == 1)
                        {
                            dataPaging.PrevPageNo = 0;
                        }
                        else
                        {
                            dataPaging.PrevPageNo = pageNo - 1;
                        }

                        if (pageNo == dataPaging.PageCount)
                        {
                            dataPaging.NextPageNo = 0;
                        }
                        else
                        {
                            dataPaging.NextPageNo = pageNo + 1;
                        }

                        return dataPaging;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Pages the board's link list newest first with the same page rules as GetPaging; null
        /// when the board has no link topics.
        /// </summary>
        public DataPaging GetLinkPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_boardLinkDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardLinkDataIndex[boardID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();

                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;
                    dataPaging.RowsCount = list.Count;
                    dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                    if (dataPaging.RowsCount % pageSize > 0)
                    {
                        dataPaging.PageCount++;
                    }

                    if (pageNo == 0 || pageNo > dataPaging.PageCount)
                    {
                        pageNo = dataPaging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dataPaging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dataPaging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dataPaging.PageNo = pageNo;

                    string ids = null;
                    // Indexes count back from the newest link topic.
                    int begin = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                    int end = begin - pageSize;
                    if (end < -1)
                    {
                        end = -1;
                    }

                    for (int i = begin; i > end; i--)
                    {
                        if (ids == null)
                        {
                            ids = list.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + list.Values[i].ID;
                        }
                    }

                    dataPaging.Value = GetTop(ids, "ID desc",0);

                    if (pageNo == 1)
                    {
                        dataPaging.PrevPageNo = 0;
                    }
                    else
                    {
                        dataPaging.PrevPageNo = pageNo - 1;
                    }

                    if (pageNo == dataPaging.PageCount)
                    {
                        dataPaging.NextPageNo = 0;
                    }
                    else
                    {
                        dataPaging.NextPageNo = pageNo + 1;
                    }

                    return dataPaging;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Keyword version of GetLinkPaging, filtering link topics by lower-cased title.
        /// </summary>
        public DataPaging GetLinkPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword))
            {
                return GetLinkPaging(boardID, isPassed, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_boardLinkDataIndex.ContainsKey(boardID))
            {
                keyword = keyword.ToLower();

                SortedList<int, Model.Topic> list = _boardLinkDataIndex[boardID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;

                    string ids = null;
                    // 1-based ranks over the matches, counted newest first.
                    int begin = pageSize * (pageNo - 1) + 1;
                    int end = begin + pageSize - 1;
                    if (list != null)
                    {
                        for (int i = list.Count - 1; i > -1; i--)
                        {
                            if (Text.Contains(list.Values[i].LowerTitle, keyword))
                            {
                                dataPaging.RowsCount++;
                                if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                                {
                                    if (ids == null)
                                    {
                                        ids = list.Values[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids += "," + list.Values[i].ID;
                                    }
                                }
                            }
                        }
                    }

                    if (dataPaging.RowsCount > 0)
                    {
                        dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                        if (dataPaging.RowsCount % pageSize > 0)
                        {
                            dataPaging.PageCount++;
                        }

                        // Fixes an out-of-range or negative page and calls itself again.
                        if (pageNo == 0 || pageNo > dataPaging.PageCount)
                        {
                            pageNo = dataPaging.PageCount;
                            return GetLinkPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dataPaging.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dataPaging.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetLinkPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }

                        dataPaging.Value = GetTop(ids, "ID asc",0);

                        if (pageNo == 1)
                        {
                            dataPaging.PrevPageNo = 0;
                        }
                        else
                        {
                            dataPaging.PrevPageNo = pageNo - 1;
                        }

                        if (pageNo == dataPaging.PageCount)
                        {
                            dataPaging.NextPageNo = 0;
                        }
                        else
                        {
                            dataPaging.NextPageNo = pageNo + 1;
                        }

                        return dataPaging;
                    }

                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Pages the board's image list newest first with the same page rules as GetPaging; null
        /// when the board has no image topics.
        /// </summary>
        public DataPaging GetImagePaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_boardImageDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardImageDataIndex[boardID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();

                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;
                    dataPaging.RowsCount = list.Count;
                    dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                    if (dataPaging.RowsCount % pageSize > 0)
                    {
                        dataPaging.PageCount++;
                    }

                    if (pageNo == 0 || pageNo > dataPaging.PageCount)
                    {
                        pageNo = dataPaging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dataPaging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dataPaging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dataPaging.PageNo = pageNo;

                    string ids = null;
                    // Indexes count back from the newest image topic.
                    int begin = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                    int end = begin - pageSize;
                    if (end < -1)
                    {
                        end = -1;
                    }

                    for (int i = begin; i > end; i--)
                    {
                        if (ids == null)
                        {
                            ids = list.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + list.Values[i].ID;
                        }
                    }

                    dataPaging.Value = GetTop(ids, "ID desc",0);

                    if (pageNo == 1)
                    {
                        dataPaging.PrevPageNo = 0;
                    }
                    else
                    {
                        dataPaging.PrevPageNo = pageNo - 1;
                    }

                    if (pageNo == dataPaging.PageCount)
                    {
                        dataPaging.NextPageNo = 0;
                    }
                    else
                    {
                        dataPaging.NextPageNo = pageNo + 1;
                    }

                    return dataPaging;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Keyword version of GetImagePaging, filtering image topics by lower-cased title.
        /// </summary>
        public DataPaging GetImagePaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword))
            {
                return GetImagePaging(boardID, isPassed, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_boardImageDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardImageDataIndex[boardID];
                if (list.Count > 0)
                {
                    keyword = keyword.ToLower();

                    DataPaging dataPaging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;

                    string ids = null;
                    // 1-based ranks over the matches, counted newest first.
                    int begin = pageSize * (pageNo - 1) + 1;
                    int end = begin + pageSize - 1;
                    if (list != null)
                    {
                        for (int i = list.Count - 1; i > -1; i--)
                        {
                            if (Text.Contains(list.Values[i].LowerTitle, keyword))
                            {
                                dataPaging.RowsCount++;
                                if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                                {
                                    if (ids == null)
                                    {
                                        ids = list.Values[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids += "," + list.Values[i].ID;
                                    }
                                }
                            }
                        }
                    }

                    if (dataPaging.RowsCount > 0)
                    {
                        dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                        if (dataPaging.RowsCount % pageSize > 0)
                        {
                            dataPaging.PageCount++;
                        }

                        // Fixes an out-of-range or negative page and calls itself again.
                        if (pageNo == 0 || pageNo > dataPaging.PageCount)
                        {
                            pageNo = dataPaging.PageCount;
                            return GetImagePaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dataPaging.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dataPaging.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetImagePaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }

                        dataPaging.Value = GetTop(ids, "ID asc",0);

                        if (pageNo == 1)
                        {
                            dataPaging.PrevPageNo = 0;
                        }
                        else
                        {
                            dataPaging.PrevPageNo = pageNo - 1;
                        }

                        if (pageNo == dataPaging.PageCount)
                        {
                            dataPaging.NextPageNo = 0;
                        }
                        else
                        {
                            dataPaging.NextPageNo = pageNo + 1;
                        }

                        return dataPaging;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Pages the board's media list newest first with the same page rules as GetPaging; null
        /// when the board has no media topics.
        /// </summary>
        public DataPaging GetMediaPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_boardMediaDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardMediaDataIndex[boardID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();

                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;
                    dataPaging.RowsCount = list.Count;
                    dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                    if (dataPaging.RowsCount % pageSize > 0)
                    {
                        dataPaging.PageCount++;
                    }

                    if (pageNo == 0 || pageNo > dataPaging.PageCount)
                    {
                        pageNo = dataPaging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dataPaging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dataPaging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dataPaging.PageNo = pageNo;

                    string ids = null;
                    // Indexes count back from the newest media topic.
                    int begin = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                    int end = begin - pageSize;
                    if (end < -1)
                    {
                        end = -1;
                    }

                    for (int i = begin; i > end; i--)
                    {
                        if (ids == null)
                        {
                            ids = list.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + list.Values[i].ID;
                        }
                    }

                    dataPaging.Value = GetTop(ids, "ID desc",0);

                    if (pageNo == 1)
                    {
                        dataPaging.PrevPageNo = 0;
                    }
                    else
                    {
                        dataPaging.PrevPageNo = pageNo - 1;
                    }

                    if (pageNo == dataPaging.PageCount)
                    {
                        dataPaging.NextPageNo = 0;
                    }
                    else
                    {
                        dataPaging.NextPageNo = pageNo + 1;
                    }

                    return dataPaging;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Keyword version of GetMediaPaging, filtering media topics by lower-cased title.
        /// </summary>
        public DataPaging GetMediaPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword))
            {
                return GetMediaPaging(boardID, isPassed, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_boardMediaDataIndex.ContainsKey(boardID))
            {
                SortedList<int, Model.Topic> list = _boardMediaDataIndex[boardID];
                if (list.Count > 0)
                {
                    keyword = keyword.ToLower();

                    DataPaging dataPaging = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;

                    string ids = null;
                    // 1-based ranks over the matches, counted newest first.
                    int begin = pageSize * (pageNo - 1) + 1;
                    int end = begin + pageSize - 1;
                    if (list != null)
                    {
                        for (int i = list.Count - 1; i > -1; i--)
                        {
                            if (Text.Contains(list.Values[i].LowerTitle, keyword))
                            {
                                dataPaging.RowsCount++;
                                if (dataPaging.RowsCount >= begin && dataPaging.RowsCount <= end)
                                {
                                    if (ids == null)
                                    {
                                        ids = list.Values[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids += "," + list.Values[i].ID;
                                    }
                                }
                            }
                        }
                    }

                    if (dataPaging.RowsCount > 0)
                    {
                        dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                        if (dataPaging.RowsCount % pageSize > 0)
                        {
                            dataPaging.PageCount++;
                        }

                        // Fixes an out-of-range or negative page and calls itself again.
                        if (pageNo == 0 || pageNo > dataPaging.PageCount)
                        {
                            pageNo = dataPaging.PageCount;
                            return GetMediaPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dataPaging.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dataPaging.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetMediaPaging(boardID, isPassed, keyword, pageSize, pageNo);
                        }

                        dataPaging.Value = GetTop(ids, "ID asc",0);

                        if (pageNo == 1)
                        {
                            dataPaging.PrevPageNo = 0;
                        }
                        else
                        {
                            dataPaging.PrevPageNo = pageNo - 1;
                        }

                        if (pageNo == dataPaging.PageCount)
                        {
                            dataPaging.NextPageNo = 0;
                        }
                        else
                        {
                            dataPaging.NextPageNo = pageNo + 1;
                        }

                        return dataPaging;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Pages one user's passed topics across all boards, newest first, with the same page rules
        /// as GetPaging; null when the user has none.
        /// </summary>
        public DataPaging GetUserPaging(int userID, bool isPassed, int pageSize, int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_userDataIndex.ContainsKey(userID))
            {
                SortedList<int, Model.Topic> list = _userDataIndex[userID];
                if (list.Count > 0)
                {
                    DataPaging dataPaging = new DataPaging();

                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dataPaging.PageSize = pageSize;
                    // The user list holds pinned and unpinned topics alike, so RowsCount is the
                    // user's total of passed topics.
                    dataPaging.RowsCount = list.Count;
                    dataPaging.PageCount = dataPaging.RowsCount / pageSize;
                    if (dataPaging.RowsCount % pageSize > 0)
                    {
                        dataPaging.PageCount++;
                    }

                    if (pageNo == 0 || pageNo > dataPaging.PageCount)
                    {
                        pageNo = dataPaging.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dataPaging.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dataPaging.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dataPaging.PageNo = pageNo;

                    string ids = null;
                    // Indexes count back from the user's newest topic: 12 topics, pageSize 10,
                    // page 2 gives begin 1 and end -9, clipped to -1, so indexes 1 and 0 are
                    // taken.
                    int begin = dataPaging.RowsCount - pageSize * (pageNo - 1) - 1;
                    int end = begin - pageSize;
                    if (end < -1)
                    {
                        end = -1;
                    }

                    for (int i = begin; i > end; i--)
                    {
                        if (ids == null)
                        {
                            ids = list.Values[i].ID.ToString();
                        }
                        else
                        {
                            ids += "," + list.Values[i].ID;
                        }
                    }

                    // "ID desc" returns the page newest first.
                    dataPaging.Value = GetTop(ids, "ID desc",0);

                    if (pageNo == 1)
                    {
                        dataPaging.PrevPageNo = 0;
                    }
                    else
                    {
                        dataPaging.PrevPageNo = pageNo - 1;
                    }

                    if (pageNo == dataPaging.PageCount)
                    {
                        dataPaging.NextPageNo = 0;
                    }
                    else
                    {
                        dataPaging.NextPageNo = pageNo + 1;
                    }

                    return dataPaging;
                }
                return null;
            }
            return null;
        }
        #endregion
    }
}
