/*
 * Keeps an in-memory, process-wide copy of every row of the Board table, serves reads from it and
 * writes changes through to the database. The static constructor fills the shared collections once
 * through Load. Every data method calls Load before it touches them, so the cache exists before
 * any lookup. Write methods run their SQL first, then patch the cached model and the passed, open
 * and recommended indexes under _dataLock, which keeps those indexes nested. Readers turn cached
 * models into DataRows, DataTables or pages shaped by _dataStruct, and fall back to SQL for orders
 * or filters the cache does not serve.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LordaTor.DBUtility;
using LordaTor.TieBa.DAL.Model;

namespace LordaTor.TieBa.DAL
{
    /// <summary>
    /// Each instance carries only its own connection and optional transaction id. The board cache
    /// lives in static fields shared by every instance in the process. Two instances therefore see
    /// the same cached model objects, and a change made through one is visible to the other once
    /// its lock is released. All methods on one instance reuse the single connection fetched on
    /// first need.
    /// </summary>
    public class Board
    {
        /// <summary>
        /// Set to true once the first Load has run, even when that query returned no table. Nothing
        /// in this class sets it back, so rows changed in the Board table by other code after that
        /// moment reach the cache only through this class's own write methods.
        /// </summary>
        private static bool _isDataLoaded = false;
        /// <summary>
        /// Single lock for every static collection below and for the cached model objects they
        /// share. Load uses it for its second check. Write methods run their SQL before taking it,
        /// so their database work does not block cache readers. The SQL fallbacks in the paging
        /// methods do run while it is held.
        /// </summary>
        private static object _dataLock = new object();
        /// <summary>
        /// Schema-only template that never holds rows. Clone copies its columns into a fresh empty
        /// table for each list result, and NewRow produces a detached row for single-board results.
        /// The column order fixed in the static constructor is the order every object array passed
        /// to Rows.Add must follow, so adding or moving a column means editing every such array.
        /// </summary>
        private static DataTable _dataStruct = new DataTable("datatable");
        /// <summary>
        /// Every cached board keyed by ID, held in ascending ID order by SortedList. Only the
        /// view-all flag scans walk it by position; lookups go through the dictionaries.
        /// </summary>
        private static SortedList<int, LordaTor.TieBa.DAL.Model.Board> _data = new SortedList<int, LordaTor.TieBa.DAL.Model.Board>();
        /// <summary>
        /// The same model objects keyed by ID for direct lookup. Every update and delete checks
        /// this dictionary first and skips the cache patch when the id is absent. The getters that
        /// index it directly throw for an unknown id.
        /// </summary>
        private static Dictionary<int, LordaTor.TieBa.DAL.Model.Board> _dataIndex = new Dictionary<int, LordaTor.TieBa.DAL.Model.Board>();
        /// <summary>
        /// The same models keyed by the lower-cased board name, which makes Exists and
        /// GetRow(string) case-insensitive. Two names that differ only in case collide here: the
        /// second Dictionary.Add throws ArgumentException.
        /// </summary>
        private static Dictionary<string, LordaTor.TieBa.DAL.Model.Board> _dataIndexByName = new Dictionary<string, LordaTor.TieBa.DAL.Model.Board>();
        /// <summary>
        /// Boards whose IsPassed is true, in ID order. The three positional indexes nest: a board
        /// appears in _openDataIndex only if it is here, and in _recommendedDataIndex only if it is
        /// also in _openDataIndex. Load, Add and every IsPassed, IsOpened and IsRecommended update
        /// keep that nesting. GetPaging reads this list by position.
        /// </summary>
        private static SortedList<int, LordaTor.TieBa.DAL.Model.Board> _passedDataIndex = new SortedList<int, LordaTor.TieBa.DAL.Model.Board>();
        /// <summary>
        /// Passed boards that are also opened, in ID order. GetOpenedTop, GetRandomTop and
        /// GetOpenedPaging read it by position.
        /// </summary>
        private static SortedList<int, LordaTor.TieBa.DAL.Model.Board> _openDataIndex = new SortedList<int, LordaTor.TieBa.DAL.Model.Board>();
        /// <summary>
        /// Passed, opened and recommended boards in ID order, returned in full by
        /// GetRecommendedTop.
        /// </summary>
        private static SortedList<int, LordaTor.TieBa.DAL.Model.Board> _recommendedDataIndex = new SortedList<int, LordaTor.TieBa.DAL.Model.Board>();
        /// <summary>
        /// True only while every cached board has EnableGuestViewTopic set. It starts true, so an
        /// empty Board table leaves it true. The static constructor and UpdateEnableGuestViewTopic
        /// recompute it.
        /// </summary>
        internal static bool EnableGuestViewAllTopic = true;
        /// <summary>
        /// Starts true. The static constructor clears it only when some board denies guests topic
        /// viewing and some board also has EnableUserViewTopic false. UpdateEnableUserViewTopic
        /// recomputes it from every board.
        /// </summary>
        internal static bool EnableUserViewAllTopic = true;

        /// <summary>
        /// Runs once before the class is first used: it builds the column schema, loads every board
        /// through a throwaway instance and derives the two view-all flags. Because it queries the
        /// database, a failure here surfaces as TypeInitializationException on first use, and the
        /// type then stays unusable for the rest of the process.
        /// </summary>
        static Board()
        {
            // Columns.Add with only a name creates string columns. The type assignments that
            // follow are legal only because the table still has no rows. The order of these Add
            // calls is the column order used by every object array in the list methods: BoardName
            // first, ID twenty-second, TopicCount last.
            _dataStruct = new DataTable("datatable");
            _dataStruct.Columns.Add("BoardName");
            _dataStruct.Columns.Add("CreateDate");
            _dataStruct.Columns.Add("EnableApplyManager");
            _dataStruct.Columns.Add("EnableGuestAddReply");
            _dataStruct.Columns.Add("EnableGuestAddTopic");
            _dataStruct.Columns.Add("EnableGuestUploadFile");
            _dataStruct.Columns.Add("EnableGuestViewMember");
            _dataStruct.Columns.Add("EnableGuestViewReply");
            _dataStruct.Columns.Add("EnableGuestViewTopic");
            _dataStruct.Columns.Add("EnableMemberAddReply");
            _dataStruct.Columns.Add("EnableMemberAddTopic");
            _dataStruct.Columns.Add("EnableMemberUploadFile");
            _dataStruct.Columns.Add("EnableMemberViewMember");
            _dataStruct.Columns.Add("EnableMemberViewReply");
            _dataStruct.Columns.Add("EnableMemberViewTopic");
            _dataStruct.Columns.Add("EnableUserAddReply");
            _dataStruct.Columns.Add("EnableUserAddTopic");
            _dataStruct.Columns.Add("EnableUserUploadFile");
            _dataStruct.Columns.Add("EnableUserViewMember");
            _dataStruct.Columns.Add("EnableUserViewReply");
            _dataStruct.Columns.Add("EnableUserViewTopic");
            _dataStruct.Columns.Add("ID");
            _dataStruct.Columns.Add("IsCheckReply");
            _dataStruct.Columns.Add("IsCheckTopic");
            _dataStruct.Columns.Add("IsOpened");
            _dataStruct.Columns.Add("IsPassed");
            _dataStruct.Columns.Add("IsRecommended");
            _dataStruct.Columns.Add("ReplyCount");
            _dataStruct.Columns.Add("TopicCount");
            // Type.GetType with a full system type name resolves the core types. BoardName is the
            // only column left as a string.
            _dataStruct.Columns["CreateDate"].DataType = Type.GetType("System.DateTime");
            _dataStruct.Columns["EnableApplyManager"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableGuestAddReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableGuestAddTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableGuestUploadFile"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableGuestViewMember"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableGuestViewReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableGuestViewTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableMemberAddReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableMemberAddTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableMemberUploadFile"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableMemberViewMember"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableMemberViewReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableMemberViewTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableUserAddReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableUserAddTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableUserUploadFile"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableUserViewMember"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableUserViewReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["EnableUserViewTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["ID"].DataType = Type.GetType("System.Int32");
            _dataStruct.Columns["IsCheckReply"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["IsCheckTopic"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["IsOpened"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["IsPassed"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["IsRecommended"].DataType = Type.GetType("System.Boolean");
            _dataStruct.Columns["ReplyCount"].DataType = Type.GetType("System.Int32");
            _dataStruct.Columns["TopicCount"].DataType = Type.GetType("System.Int32");

            // Load is an instance method because it needs GetConnection. A throwaway instance with
            // transaction id 0 therefore performs the one-time load through a plain pooled
            // connection.
            Board bll = new Board();
            bll.Load();
            // Stops at the first board whose guests may not view topics. With no boards, or with
            // all of them permitting it, EnableGuestViewAllTopic keeps its initial true.
            for (int i = 0; i < _data.Count; i++)
            {
                if (!_data.Values[i].EnableGuestViewTopic)
                {
                    EnableGuestViewAllTopic = false;
                    break;
                }
            }
            // The user scan runs only after some board has denied guests. If every board lets
            // guests view topics, EnableUserViewAllTopic stays true even when a board has
            // EnableUserViewTopic false. For example, a single board with guest true and user
            // false leaves both flags true until an UpdateEnableUserViewTopic call recomputes the
            // user flag.
            if (!EnableGuestViewAllTopic)
            {
                for (int i = 0; i < _data.Count; i++)
                {
                    if (!_data.Values[i].EnableUserViewTopic)
                    {
                        EnableUserViewAllTopic = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses no transaction, so GetConnection asks the pool by name only.
        /// </summary>
        public Board()
        {
        }

        /// <summary>
        /// A non-zero transactionID makes GetConnection request the pooled connection for that id,
        /// so this instance's SQL goes through that connection. Passing 0 behaves like the
        /// parameterless constructor.
        /// </summary>
        public Board(int transactionID)
        {
            _transactionID = transactionID;
        }

        /// <summary>
        /// Zero means no transaction. Only the constructor sets it.
        /// </summary>
        private int _transactionID = 0;
        /// <summary>
        /// Fetched lazily by GetConnection and then reused for every call on this instance. Several
        /// methods read it directly as _connection after GetConnection has assigned it, so it is
        /// non-null there.
        /// </summary>
        private Connection _connection = null;
        /// <summary>
        /// Returns the cached connection. On first use it fetches one from ConnectionPool, with or
        /// without the transaction id. The pool name literal is the same in both branches.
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
        /// Fills every static collection from the Board table once per process. The outer check
        /// skips the lock after loading. The inner check stops a thread that waited on the lock
        /// from loading a second time, which would add every ID again and throw on duplicate keys.
        /// After the static constructor has run, a call here is just a flag test.
        /// </summary>
        private void Load()
        {
            if (!_isDataLoaded)
            {
                lock (_dataLock)
                {
                    if (!_isDataLoaded)
                    {
                        Connection connection = GetConnection();
                        // The selected column list includes Author and UserID, but the loop below
                        // never copies them, so neither the cache nor the DataTables built from it
                        // carry those two values.
                        string sqlCmd = SqlString.SelectTop(connection.Type, "Board", "Author,BoardName,CreateDate,EnableApplyManager,EnableGuestAddReply,EnableGuestAddTopic,EnableGuestUploadFile,EnableGuestViewMember,EnableGuestViewReply,EnableGuestViewTopic,EnableMemberAddReply,EnableMemberAddTopic,EnableMemberUploadFile,EnableMemberViewMember,EnableMemberViewReply,EnableMemberViewTopic,EnableUserAddReply,EnableUserAddTopic,EnableUserUploadFile,EnableUserViewMember,EnableUserViewReply,EnableUserViewTopic,ID,IsCheckReply,IsCheckTopic,IsOpened,IsPassed,IsRecommended,ReplyCount,TopicCount,UserID", null, "ID asc", false, 0, "ID");
                        DataTable dt = connection.SelectTop(sqlCmd);
                        // When the query returns no table, nothing is cached, yet the flag below
                        // is still set. The cache then stays empty for the rest of the process,
                        // apart from boards later added through Add.
                        if (dt != null)
                        {
                            LordaTor.TieBa.DAL.Model.Board board = null;
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                board = new LordaTor.TieBa.DAL.Model.Board();
                                board.BoardName = dt.Rows[i]["BoardName"].ToString();
                                // The lower-cased name is stored once, so keyword searches and
                                // Delete's name-key removal need not lower-case again.
                                board.LowerBoardName = board.BoardName.ToLower();
                                // The column's System.DateTime is wrapped in the DateTime type
                                // used in this namespace. GetRow and the list methods read it back
                                // through .Value.
                                board.CreateDate = new DateTime((System.DateTime)dt.Rows[i]["CreateDate"]);
                                board.EnableApplyManager = Convert.ToBool(dt.Rows[i]["EnableApplyManager"]);
                                board.EnableGuestAddReply = Convert.ToBool(dt.Rows[i]["EnableGuestAddReply"]);
                                board.EnableGuestAddTopic = Convert.ToBool(dt.Rows[i]["EnableGuestAddTopic"]);
                                board.EnableGuestUploadFile = Convert.ToBool(dt.Rows[i]["EnableGuestUploadFile"]);
                                board.EnableGuestViewMember = Convert.ToBool(dt.Rows[i]["EnableGuestViewMember"]);
                                board.EnableGuestViewReply = Convert.ToBool(dt.Rows[i]["EnableGuestViewReply"]);
                                board.EnableGuestViewTopic = Convert.ToBool(dt.Rows[i]["EnableGuestViewTopic"]);
                                board.EnableMemberAddReply = Convert.ToBool(dt.Rows[i]["EnableMemberAddReply"]);
                                board.EnableMemberAddTopic = Convert.ToBool(dt.Rows[i]["EnableMemberAddTopic"]);
                                board.EnableMemberUploadFile = Convert.ToBool(dt.Rows[i]["EnableMemberUploadFile"]);
                                board.EnableMemberViewMember = Convert.ToBool(dt.Rows[i]["EnableMemberViewMember"]);
                                board.EnableMemberViewReply = Convert.ToBool(dt.Rows[i]["EnableMemberViewReply"]);
                                board.EnableMemberViewTopic = Convert.ToBool(dt.Rows[i]["EnableMemberViewTopic"]);
                                board.EnableUserAddReply = Convert.ToBool(dt.Rows[i]["EnableUserAddReply"]);
                                board.EnableUserAddTopic = Convert.ToBool(dt.Rows[i]["EnableUserAddTopic"]);
                                board.EnableUserUploadFile = Convert.ToBool(dt.Rows[i]["EnableUserUploadFile"]);
                                board.EnableUserViewMember = Convert.ToBool(dt.Rows[i]["EnableUserViewMember"]);
                                board.EnableUserViewReply = Convert.ToBool(dt.Rows[i]["EnableUserViewReply"]);
                                board.EnableUserViewTopic = Convert.ToBool(dt.Rows[i]["EnableUserViewTopic"]);
                                // The direct (int) casts unbox, so ID, ReplyCount and TopicCount
                                // must arrive boxed as Int32. Any other numeric type throws
                                // InvalidCastException, and so does DBNull.
                                board.ID = (int)dt.Rows[i]["ID"];
                                board.IsCheckReply = Convert.ToBool(dt.Rows[i]["IsCheckReply"]);
                                board.IsCheckTopic = Convert.ToBool(dt.Rows[i]["IsCheckTopic"]);
                                board.IsOpened = Convert.ToBool(dt.Rows[i]["IsOpened"]);
                                board.IsPassed = Convert.ToBool(dt.Rows[i]["IsPassed"]);
                                board.IsRecommended = Convert.ToBool(dt.Rows[i]["IsRecommended"]);
                                board.ReplyCount = (int)dt.Rows[i]["ReplyCount"];
                                board.TopicCount = (int)dt.Rows[i]["TopicCount"];

                                // Each board goes into all three keyed collections. A repeated ID
                                // or lower-cased name throws ArgumentException from Add before
                                // _isDataLoaded is set.
                                _data.Add(board.ID, board);
                                _dataIndex.Add(board.ID, board);
                                _dataIndexByName.Add(dt.Rows[i]["BoardName"].ToString().ToLower(), board);
                                // The nested ifs build the subset chain. A row with IsPassed true,
                                // IsOpened false and IsRecommended true lands only in
                                // _passedDataIndex, because recommended requires open and open
                                // requires passed.
                                if (board.IsPassed)
                                {
                                    _passedDataIndex.Add(board.ID, board);
                                    if (board.IsOpened)
                                    {
                                        _openDataIndex.Add(board.ID, board);
                                        if (board.IsRecommended)
                                        {
                                            _recommendedDataIndex.Add(board.ID, board);
                                        }
                                    }
                                }
                            }
                            dt.Dispose();
                        }

                        // Set last, still under the lock, so a thread that was waiting finds the
                        // filled collections when it makes the inner check.
                        _isDataLoaded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a row with every field given, reads its ID back by name, then adds a new model
        /// to the cache. Counts and flags are stored exactly as passed; nothing validates them.
        /// Returns the ID found by that lookup.
        /// </summary>
        public int Add(string author
            , string boardName
            , DateTime createDate
            , bool enableApplyManager
            , bool enableGuestAddReply
            , bool enableGuestAddTopic
            , bool enableGuestUploadFile
            , bool enableGuestViewMember
            , bool enableGuestViewReply
            , bool enableGuestViewTopic
            , bool enableMemberAddReply
            , bool enableMemberAddTopic
            , bool enableMemberUploadFile
            , bool enableMemberViewMember
            , bool enableMemberViewReply
            , bool enableMemberViewTopic
            , bool enableUserAddReply
            , bool enableUserAddTopic
            , bool enableUserUploadFile
            , bool enableUserViewMember
            , bool enableUserViewReply
            , bool enableUserViewTopic
            , bool isCheckReply
            , bool isCheckTopic
            , bool isOpened
            , bool isPassed
            , bool isRecommended
            , int replyCount
            , int topicCount
            , int userID)
        {
            // Load must come first. Without it, this method would cache the new board, and the
            // later first Load would read the same row again and throw on the duplicate ID.
            Load();

            Connection connection = GetConnection();
            // Each value goes through FieldValue with the connection's Type before it is placed in
            // the statement. The column array and the value array are matched by position, so
            // their orders must stay identical.
            string sqlCmd = SqlString.Insert(connection.Type
                , "Board"
                , new string[]{ "Author"
					, "BoardName"
					, "CreateDate"
					, "EnableApplyManager"
					, "EnableGuestAddReply"
					, "EnableGuestAddTopic"
					, "EnableGuestUploadFile"
					, "EnableGuestViewMember"
					, "EnableGuestViewReply"
					, "EnableGuestViewTopic"
					, "EnableMemberAddReply"
					, "EnableMemberAddTopic"
					, "EnableMemberUploadFile"
					, "EnableMemberViewMember"
					, "EnableMemberViewReply"
					, "EnableMemberViewTopic"
					, "EnableUserAddReply"
					, "EnableUserAddTopic"
					, "EnableUserUploadFile"
					, "EnableUserViewMember"
					, "EnableUserViewReply"
					, "EnableUserViewTopic"
					, "IsCheckReply"
					, "IsCheckTopic"
					, "IsOpened"
					, "IsPassed"
					, "IsRecommended"
					, "ReplyCount"
					, "TopicCount"
					, "UserID" }
				, new string[]{ FieldValue.String(connection.Type, author)
					, FieldValue.String(connection.Type, boardName)
					, FieldValue.DateTime(connection.Type, createDate)
					, FieldValue.Bool(connection.Type, enableApplyManager)
					, FieldValue.Bool(connection.Type, enableGuestAddReply)
					, FieldValue.Bool(connection.Type, enableGuestAddTopic)
					, FieldValue.Bool(connection.Type, enableGuestUploadFile)
					, FieldValue.Bool(connection.Type, enableGuestViewMember)
					, FieldValue.Bool(connection.Type, enableGuestViewReply)
					, FieldValue.Bool(connection.Type, enableGuestViewTopic)
					, FieldValue.Bool(connection.Type, enableMemberAddReply)
					, FieldValue.Bool(connection.Type, enableMemberAddTopic)
					, FieldValue.Bool(connection.Type, enableMemberUploadFile)
					, FieldValue.Bool(connection.Type, enableMemberViewMember)
					, FieldValue.Bool(connection.Type, enableMemberViewReply)
					, FieldValue.Bool(connection.Type, enableMemberViewTopic)
					, FieldValue.Bool(connection.Type, enableUserAddReply)
					, FieldValue.Bool(connection.Type, enableUserAddTopic)
					, FieldValue.Bool(connection.Type, enableUserUploadFile)
					, FieldValue.Bool(connection.Type, enableUserViewMember)
					, FieldValue.Bool(connection.Type, enableUserViewReply)
					, FieldValue.Bool(connection.Type, enableUserViewTopic)
					, FieldValue.Bool(connection.Type, isCheckReply)
					, FieldValue.Bool(connection.Type, isCheckTopic)
					, FieldValue.Bool(connection.Type, isOpened)
					, FieldValue.Bool(connection.Type, isPassed)
					, FieldValue.Bool(connection.Type, isRecommended)
					, FieldValue.Int(connection.Type, replyCount)
					, FieldValue.Int(connection.Type, topicCount)
					, FieldValue.Int(connection.Type, userID) });
            connection.Insert(sqlCmd);

            // The new ID is recovered by selecting ID where BoardName equals the given name. The
            // value found therefore depends on that name matching only the new row in the table.
            sqlCmd = SqlString.SelectValue(connection.Type
                , "Board"
                , "ID"
                , "BoardName=" + FieldValue.String(connection.Type, boardName)
                , null
                , "ID");
            // The model is built from the arguments rather than re-read from the table. author and
            // userID are stored in the database but not in the cache.
            LordaTor.TieBa.DAL.Model.Board board = new LordaTor.TieBa.DAL.Model.Board();
            board.BoardName = boardName;
            board.LowerBoardName = board.BoardName.ToLower();
            board.CreateDate = createDate;
            board.EnableApplyManager = enableApplyManager;
            board.EnableGuestAddReply = enableGuestAddReply;
            board.EnableGuestAddTopic = enableGuestAddTopic;
            board.EnableGuestUploadFile = enableGuestUploadFile;
            board.EnableGuestViewMember = enableGuestViewMember;
            board.EnableGuestViewReply = enableGuestViewReply;
            board.EnableGuestViewTopic = enableGuestViewTopic;
            board.EnableMemberAddReply = enableMemberAddReply;
            board.EnableMemberAddTopic = enableMemberAddTopic;
            board.EnableMemberUploadFile = enableMemberUploadFile;
            board.EnableMemberViewMember = enableMemberViewMember;
            board.EnableMemberViewReply = enableMemberViewReply;
            board.EnableMemberViewTopic = enableMemberViewTopic;
            board.EnableUserAddReply = enableUserAddReply;
            board.EnableUserAddTopic = enableUserAddTopic;
            board.EnableUserUploadFile = enableUserUploadFile;
            board.EnableUserViewMember = enableUserViewMember;
            board.EnableUserViewReply = enableUserViewReply;
            board.EnableUserViewTopic = enableUserViewTopic;
            board.ID = connection.SelectInt(sqlCmd);
            board.IsCheckReply = isCheckReply;
            board.IsCheckTopic = isCheckTopic;
            board.IsOpened = isOpened;
            board.IsPassed = isPassed;
            board.IsRecommended = isRecommended;
            board.ReplyCount = replyCount;
            board.TopicCount = topicCount;
            // Only the cache edit is locked; the insert and ID lookup above run unlocked. The
            // nesting mirrors Load. A lower-cased name already in _dataIndexByName makes
            // Dictionary.Add throw here, after the row is already in the table.
            lock (_dataLock)
            {
                _data.Add(board.ID, board);
                _dataIndex.Add(board.ID, board);
                _dataIndexByName.Add(boardName.ToLower(), board);
                if (isPassed)
                {
                    _passedDataIndex.Add(board.ID, board);
                    if (isOpened)
                    {
                        _openDataIndex.Add(board.ID, board);
                        if (isRecommended)
                        {
                            _recommendedDataIndex.Add(board.ID, board);
                        }
                    }
                }
            }

            return board.ID;
        }

        /// <summary>
        /// Writes IsCheckReply for one board and returns the database's affected-row count, whether
        /// or not the id is cached. The flag plays no part in the positional indexes, so only the
        /// model changes.
        /// </summary>
        public int UpdateIsCheckReply(int id, bool isCheck)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "IsCheckReply" }
                , new string[] { FieldValue.Bool(connection.Type, isCheck) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            // Load runs after the SQL. If this were the first load, it would read the
            // already-updated row, and the patch below would set the same value again.
            Load();
            // The lock has no braces, so it covers exactly the following if statement, which is
            // the whole cache patch. The same form recurs in every method below.
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].IsCheckReply = isCheck;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Same shape as UpdateIsCheckReply, applied to IsCheckTopic; no index is affected.
        /// </summary>
        public int UpdateIsCheckTopic(int id, bool isCheck)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "IsCheckTopic" }
                , new string[] { FieldValue.Bool(connection.Type, isCheck) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].IsCheckTopic = isCheck;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Stores the recommended flag and moves the board into or out of _recommendedDataIndex. A
        /// board joins that index only if it is already in _openDataIndex. A recommended board that
        /// is closed or not passed keeps the flag but stays out of the index until UpdateIsOpened
        /// or UpdateIsPassed adds it once it qualifies.
        /// </summary>
        public int UpdateIsRecommended(int id, bool isRecommended)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "IsRecommended" }
                , new string[] { FieldValue.Bool(connection.Type, isRecommended) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].IsRecommended = isRecommended;
                // Example: board 7 is passed but closed and is set recommended. Its flag becomes
                // true, but _openDataIndex lacks 7, so _recommendedDataIndex is unchanged.
                // Clearing the flag removes the key, and SortedList.Remove ignores a key that is
                // absent.
                if (isRecommended)
                {
                    if (!_recommendedDataIndex.ContainsKey(id) && _openDataIndex.ContainsKey(id))
                    {
                        _recommendedDataIndex.Add(id, _dataIndex[id]);
                    }
                }
                else
                {
                    _recommendedDataIndex.Remove(id);
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Opening a passed board re-adds it to the open index, and to the recommended index if it is
        /// flagged recommended. Closing removes it from both, because recommended boards must be
        /// open.
        /// </summary>
        public int UpdateIsOpened(int id, bool isOpened)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "IsOpened" }
                , new string[] { FieldValue.Bool(connection.Type, isOpened) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].IsOpened = isOpened;
                // The else branch also handles opening a board that is not passed. Such a board
                // must not enter the open index, and the Remove calls do nothing for keys that are
                // already absent.
                if (isOpened && _dataIndex[id].IsPassed)
                {
                    if (!_openDataIndex.ContainsKey(id))
                    {
                        _openDataIndex.Add(id, _dataIndex[id]);
                    }
                    // Here the recommended flag that UpdateIsRecommended kept while the board was
                    // closed takes effect.
                    if (_dataIndex[id].IsRecommended && !_recommendedDataIndex.ContainsKey(id))
                    {
                        _recommendedDataIndex.Add(id, _dataIndex[id]);
                    }
                }
                else
                {
                    _openDataIndex.Remove(id);
                    _recommendedDataIndex.Remove(id);
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Stores IsPassed and cascades through the nested indexes. Passing adds the board to
        /// _passedDataIndex and, based on its stored IsOpened and IsRecommended, to the open and
        /// recommended indexes as the nesting allows. Unpassing removes it from all three.
        /// </summary>
        public int UpdateIsPassed(int id, bool isPassed)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "IsPassed" }
                , new string[] { FieldValue.Bool(connection.Type, isPassed) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].IsPassed = isPassed;
                if (isPassed)
                {
                    if (!_passedDataIndex.ContainsKey(id))
                    {
                        _passedDataIndex.Add(id, _dataIndex[id]);
                    }

                    // Example: board 4, with IsOpened true and IsRecommended false, is passed. It
                    // enters _passedDataIndex and _openDataIndex, and the next test leaves
                    // _recommendedDataIndex alone.
                    if (_dataIndex[id].IsOpened && !_openDataIndex.ContainsKey(id))
                    {
                        _openDataIndex.Add(id, _dataIndex[id]);
                    }
                    if (_dataIndex[id].IsOpened && _dataIndex[id].IsRecommended && !_recommendedDataIndex.ContainsKey(id))
                    {
                        _recommendedDataIndex.Add(id, _dataIndex[id]);
                    }
                }
                else
                {
                    // All three removals are needed because open and recommended are subsets of
                    // passed; leaving either one would list an unpassed board.
                    _passedDataIndex.Remove(id);
                    _openDataIndex.Remove(id);
                    _recommendedDataIndex.Remove(id);
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Batch form of UpdateIsPassed. It issues one UPDATE with an ID in(...) list, then runs
        /// the same per-board cascade for each cached id. The returned count is the database's
        /// total for that single statement.
        /// </summary>
        public int UpdateIsPassed(int[] ids, bool isPassed)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "IsPassed" }
                , new string[] { FieldValue.Bool(connection.Type, isPassed) }
                , "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")");
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.Count > 0)
            {
                int id = 0;
                for (int i = 0; i < ids.Length; i++)
                {
                    id = ids[i];
                    if (_dataIndex.ContainsKey(id))
                    {
                        _dataIndex[id].IsPassed = isPassed;
                        if (isPassed)
                        {
                            if (!_passedDataIndex.ContainsKey(id))
                            {
                                _passedDataIndex.Add(id, _dataIndex[id]);
                            }

                            if (_dataIndex[id].IsOpened && !_openDataIndex.ContainsKey(id))
                            {
                                _openDataIndex.Add(id, _dataIndex[id]);
                            }
                            if (_dataIndex[id].IsOpened && _dataIndex[id].IsRecommended && !_recommendedDataIndex.ContainsKey(id))
                            {
                                _recommendedDataIndex.Add(id, _dataIndex[id]);
                            }
                        }
                        else
                        {
                            _passedDataIndex.Remove(id);
                            _openDataIndex.Remove(id);
                            _recommendedDataIndex.Remove(id);
                        }
                    }
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Writes EnableApplyManager and copies it into the cached model. No index or view-all flag
        /// depends on it.
        /// </summary>
        public int UpdateEnableApplyManager(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableApplyManager" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableApplyManager = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Guest add-topic flag: the database is updated first, then the cached model if the id is
        /// known.
        /// </summary>
        public int UpdateEnableGuestAddTopic(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableGuestAddTopic" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableGuestAddTopic = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Guest add-reply flag, a plain copy into the model. The return value is the update's
        /// affected-row count.
        /// </summary>
        public int UpdateEnableGuestAddReply(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableGuestAddReply" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableGuestAddReply = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Guest upload flag; the cache patch is skipped for ids the cache does not hold.
        /// </summary>
        public int UpdateEnableGuestUploadFile(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableGuestUploadFile" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableGuestUploadFile = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Guest view-member flag; only the model field changes.
        /// </summary>
        public int UpdateEnableGuestViewMember(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableGuestViewMember" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableGuestViewMember = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Besides the model field, this method keeps EnableGuestViewAllTopic in step with every
        /// cached board.
        /// </summary>
        public int UpdateEnableGuestViewTopic(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableGuestViewTopic" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableGuestViewTopic = enable;
                // Enabling rescans every cached board, because another board may still deny
                // guests. With boards 1, 2 and 3 where 2 and 3 deny, enabling 2 leaves 3 denying,
                // so the flag stays false. Disabling needs no scan, since one denying board is
                // enough. EnableUserViewAllTopic is not touched here.
                if (enable)
                {
                    EnableGuestViewAllTopic = true;
                    for (int i = 0; i < _data.Count; i++)
                    {
                        if (!_data.Values[i].EnableGuestViewTopic)
                        {
                            EnableGuestViewAllTopic = false;
                            break;
                        }
                    }
                }
                else
                {
                    EnableGuestViewAllTopic = false;
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Guest view-reply flag; no index or aggregate flag depends on it.
        /// </summary>
        public int UpdateEnableGuestViewReply(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableGuestViewReply" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableGuestViewReply = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Member add-topic flag, copied into the cached model after the UPDATE.
        /// </summary>
        public int UpdateEnableMemberAddTopic(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableMemberAddTopic" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableMemberAddTopic = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Member add-reply flag; same write-then-patch shape.
        /// </summary>
        public int UpdateEnableMemberAddReply(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableMemberAddReply" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableMemberAddReply = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Member upload flag; the model is patched only when the id is cached.
        /// </summary>
        public int UpdateEnableMemberUploadFile(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableMemberUploadFile" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableMemberUploadFile = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Member view-member flag; only the model field changes.
        /// </summary>
        public int UpdateEnableMemberViewMember(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableMemberViewMember" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableMemberViewMember = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Member view-topic flag. Unlike the guest and user view-topic updates, no aggregate flag
        /// is kept for it.
        /// </summary>
        public int UpdateEnableMemberViewTopic(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableMemberViewTopic" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableMemberViewTopic = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Member view-reply flag; a plain model copy.
        /// </summary>
        public int UpdateEnableMemberViewReply(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableMemberViewReply" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableMemberViewReply = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// User add-topic flag, written to the database and then to the cached model.
        /// </summary>
        public int UpdateEnableUserAddTopic(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableUserAddTopic" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableUserAddTopic = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// User add-reply flag; same pattern, returning the update's row count.
        /// </summary>
        public int UpdateEnableUserAddReply(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableUserAddReply" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableUserAddReply = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// User upload flag; no index is affected.
        /// </summary>
        public int UpdateEnableUserUploadFile(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableUserUploadFile" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableUserUploadFile = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// User view-member flag; only the model field changes.
        /// </summary>
        public int UpdateEnableUserViewMember(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableUserViewMember" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableUserViewMember = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// User view-reply flag; a plain model copy.
        /// </summary>
        public int UpdateEnableUserViewReply(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableUserViewReply" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableUserViewReply = enable;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Besides the model field, this method recomputes EnableUserViewAllTopic from every cached
        /// board.
        /// </summary>
        public int UpdateEnableUserViewTopic(int id, bool enable)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Update(connection.Type
                , "Board"
                , new string[] { "EnableUserViewTopic" }
                , new string[] { FieldValue.Bool(connection.Type, enable) }
                , "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].EnableUserViewTopic = enable;
                // Enabling rescans all boards. With boards 1 and 2 where only 1 denies users,
                // enabling 1 finds no denying board, so the flag becomes true. Disabling sets the
                // flag false at once. EnableGuestViewAllTopic is not touched here.
                if (enable)
                {
                    EnableUserViewAllTopic = true;
                    for (int i = 0; i < _data.Count; i++)
                    {
                        if (!_data.Values[i].EnableUserViewTopic)
                        {
                            EnableUserViewAllTopic = false;
                            break;
                        }
                    }
                }
                else
                {
                    EnableUserViewAllTopic = false;
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Adjusts ReplyCount by addCount inside the database, from the column's current value
        /// rather than a value read here, and then adds the same amount to the cached count.
        /// </summary>
        public int UpdateReplyCount(int id, int addCount)
        {
            Connection connection = GetConnection();
            string sqlCmd = "";
            // The value is a raw SQL expression, not a FieldValue literal. A positive count needs
            // an explicit plus sign, so 3 gives ReplyCount+3. A negative count supplies its own
            // sign when concatenated, so -2 gives ReplyCount-2.
            if (addCount > 0)
            {
                sqlCmd = SqlString.Update(connection.Type
                    , "Board"
                    , new string[] { "ReplyCount" }
                    , new string[] { "ReplyCount+" + addCount }
                    , "ID=" + FieldValue.Int(connection.Type, id));
            }
            else
            {
                sqlCmd = SqlString.Update(connection.Type
                    , "Board"
                    , new string[] { "ReplyCount" }
                    , new string[] { "ReplyCount" + addCount }
                    , "ID=" + FieldValue.Int(connection.Type, id));
            }
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // The cached count is adjusted from its own value, so it tracks the database only
                // while every change goes through this method.
                _dataIndex[id].ReplyCount = _dataIndex[id].ReplyCount + addCount;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Same as UpdateReplyCount for TopicCount: 1 builds TopicCount+1 and -4 builds
        /// TopicCount-4, and the cached count moves by the same amount.
        /// </summary>
        public int UpdateTopicCount(int id, int addCount)
        {
            Connection connection = GetConnection();
            string sqlCmd = "";
            if (addCount > 0)
            {
                sqlCmd = SqlString.Update(connection.Type
                    , "Board"
                    , new string[] { "TopicCount" }
                    , new string[] { "TopicCount+" + addCount }
                    , "ID=" + FieldValue.Int(connection.Type, id));
            }
            else
            {
                sqlCmd = SqlString.Update(connection.Type
                    , "Board"
                    , new string[] { "TopicCount" }
                    , new string[] { "TopicCount" + addCount }
                    , "ID=" + FieldValue.Int(connection.Type, id));
            }
            int rowsAffected = connection.Update(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                _dataIndex[id].TopicCount = _dataIndex[id].TopicCount + addCount;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Deletes the row, then removes the board from every cache collection when its id is
        /// cached.
        /// </summary>
        public int Delete(int id)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Delete(connection.Type, "Board", "ID=" + FieldValue.Int(connection.Type, id));
            int rowsAffected = connection.Delete(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                // The order matters only for the name key. That key is read from _dataIndex[id],
                // so its removal must come before _dataIndex.Remove(id).
                _recommendedDataIndex.Remove(id);
                _openDataIndex.Remove(id);
                _passedDataIndex.Remove(id);
                _dataIndexByName.Remove(_dataIndex[id].LowerBoardName);
                _dataIndex.Remove(id);
                _data.Remove(id);
            }

            return rowsAffected;
        }

        /// <summary>
        /// Batch delete with one ID in(...) statement. Each cached id is then removed from every
        /// collection, as in Delete(int), and ids that are not cached are skipped.
        /// </summary>
        public int Delete(int[] ids)
        {
            Connection connection = GetConnection();
            string sqlCmd = SqlString.Delete(connection.Type, "Board", "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")");
            int rowsAffected = connection.Delete(sqlCmd);

            Load();
            lock (_dataLock)
            if (_dataIndex.Count > 0)
            {
                int id = 0;
                for (int i = 0; i < ids.Length; i++)
                {
                    id = ids[i];
                    if (_dataIndex.ContainsKey(id))
                    {
                        _recommendedDataIndex.Remove(id);
                        _openDataIndex.Remove(id);
                        _passedDataIndex.Remove(id);
                        _dataIndexByName.Remove(_dataIndex[id].LowerBoardName);
                        _dataIndex.Remove(id);
                        _data.Remove(id);
                    }
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Case-insensitive existence test against the cache only. A null name throws
        /// NullReferenceException at ToLower, before Load runs.
        /// </summary>
        public bool Exists(string boardName)
        {
            boardName = boardName.ToLower();
            Load();
            lock (_dataLock)
            return _dataIndexByName.ContainsKey(boardName);
        }

        /// <summary>
        /// Unlike GetModel, these single-field getters index _dataIndex directly, so an unknown id
        /// throws KeyNotFoundException instead of returning a default.
        /// </summary>
        public string GetBoardName(int id)
        {
            Load();
            lock (_dataLock)
            return _dataIndex[id].BoardName;
        }

        /// <summary>
        /// Returns the model's wrapped date, not a System.DateTime; the same KeyNotFoundException
        /// rule applies.
        /// </summary>
        public DateTime GetCreateDate(int id)
        {
            Load();
            lock (_dataLock)
            return _dataIndex[id].CreateDate;
        }

        /// <summary>
        /// Reads the cached flag only, with no database query.
        /// </summary>
        public bool GetIsCheckReply(int id)
        {
            Load();
            lock (_dataLock)
            return _dataIndex[id].IsCheckReply;
        }

        /// <summary>
        /// Same lookup rule as GetIsCheckReply.
        /// </summary>
        public bool GetIsCheckTopic(int id)
        {
            Load();
            lock (_dataLock)
            return _dataIndex[id].IsCheckTopic;
        }

        /// <summary>
        /// Returns the cached model object itself, or null for an unknown id. Callers get the
        /// shared instance, so setting its properties changes the cache without touching the
        /// database and without taking _dataLock.
        /// </summary>
        internal LordaTor.TieBa.DAL.Model.Board GetModel(int id)
        {
            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                return _dataIndex[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a detached row with _dataStruct.NewRow(). The row is never added to the template,
        /// which therefore stays empty. Returns null for an unknown id. Fields are assigned by name
        /// here, so their order does not matter, unlike the object arrays in the list methods.
        /// </summary>
        public DataRow GetRow(int id)
        {
            Load();

            lock (_dataLock)
            if (_dataIndex.ContainsKey(id))
            {
                LordaTor.TieBa.DAL.Model.Board board = _dataIndex[id];

                DataRow dr = _dataStruct.NewRow();
                dr["BoardName"] = board.BoardName;
                // .Value unwraps the model's date into the System.DateTime that the column
                // expects.
                dr["CreateDate"] = board.CreateDate.Value;
                dr["EnableApplyManager"] = board.EnableApplyManager;
                dr["EnableGuestAddReply"] = board.EnableGuestAddReply;
                dr["EnableGuestAddTopic"] = board.EnableGuestAddTopic;
                dr["EnableGuestUploadFile"] = board.EnableGuestUploadFile;
                dr["EnableGuestViewMember"] = board.EnableGuestViewMember;
                dr["EnableGuestViewReply"] = board.EnableGuestViewReply;
                dr["EnableGuestViewTopic"] = board.EnableGuestViewTopic;
                dr["EnableMemberAddReply"] = board.EnableMemberAddReply;
                dr["EnableMemberAddTopic"] = board.EnableMemberAddTopic;
                dr["EnableMemberUploadFile"] = board.EnableMemberUploadFile;
                dr["EnableMemberViewMember"] = board.EnableMemberViewMember;
                dr["EnableMemberViewReply"] = board.EnableMemberViewReply;
                dr["EnableMemberViewTopic"] = board.EnableMemberViewTopic;
                dr["EnableUserAddReply"] = board.EnableUserAddReply;
                dr["EnableUserAddTopic"] = board.EnableUserAddTopic;
                dr["EnableUserUploadFile"] = board.EnableUserUploadFile;
                dr["EnableUserViewMember"] = board.EnableUserViewMember;
                dr["EnableUserViewReply"] = board.EnableUserViewReply;
                dr["EnableUserViewTopic"] = board.EnableUserViewTopic;
                dr["ID"] = board.ID;
                dr["IsCheckReply"] = board.IsCheckReply;
                dr["IsCheckTopic"] = board.IsCheckTopic;
                dr["IsOpened"] = board.IsOpened;
                dr["IsPassed"] = board.IsPassed;
                dr["IsRecommended"] = board.IsRecommended;
                dr["ReplyCount"] = board.ReplyCount;
                dr["TopicCount"] = board.TopicCount;
                return dr;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Name-lookup version of GetRow(int). The argument is lower-cased to match the dictionary
        /// keys, so "Abc" and "abc" return the same board. Returns null when no such name is
        /// cached.
        /// </summary>
        public DataRow GetRow(string boardName)
        {
            boardName = boardName.ToLower();
            Load();
            lock (_dataLock)
            if (_dataIndexByName.ContainsKey(boardName))
            {
                LordaTor.TieBa.DAL.Model.Board board = _dataIndexByName[boardName];

                DataRow dr = _dataStruct.NewRow();
                dr["BoardName"] = board.BoardName;
                dr["CreateDate"] = board.CreateDate.Value;
                dr["EnableApplyManager"] = board.EnableApplyManager;
                dr["EnableGuestAddReply"] = board.EnableGuestAddReply;
                dr["EnableGuestAddTopic"] = board.EnableGuestAddTopic;
                dr["EnableGuestUploadFile"] = board.EnableGuestUploadFile;
                dr["EnableGuestViewMember"] = board.EnableGuestViewMember;
                dr["EnableGuestViewReply"] = board.EnableGuestViewReply;
                dr["EnableGuestViewTopic"] = board.EnableGuestViewTopic;
                dr["EnableMemberAddReply"] = board.EnableMemberAddReply;
                dr["EnableMemberAddTopic"] = board.EnableMemberAddTopic;
                dr["EnableMemberUploadFile"] = board.EnableMemberUploadFile;
                dr["EnableMemberViewMember"] = board.EnableMemberViewMember;
                dr["EnableMemberViewReply"] = board.EnableMemberViewReply;
                dr["EnableMemberViewTopic"] = board.EnableMemberViewTopic;
                dr["EnableUserAddReply"] = board.EnableUserAddReply;
                dr["EnableUserAddTopic"] = board.EnableUserAddTopic;
                dr["EnableUserUploadFile"] = board.EnableUserUploadFile;
                dr["EnableUserViewMember"] = board.EnableUserViewMember;
                dr["EnableUserViewReply"] = board.EnableUserViewReply;
                dr["EnableUserViewTopic"] = board.EnableUserViewTopic;
                dr["ID"] = board.ID;
                dr["IsCheckReply"] = board.IsCheckReply;
                dr["IsCheckTopic"] = board.IsCheckTopic;
                dr["IsOpened"] = board.IsOpened;
                dr["IsPassed"] = board.IsPassed;
                dr["IsRecommended"] = board.IsRecommended;
                dr["ReplyCount"] = board.ReplyCount;
                dr["TopicCount"] = board.TopicCount;
                return dr;
            }

            return null;
        }

        /// <summary>
        /// Returns up to top open boards, in ascending ID order, in a new table cloned from
        /// _dataStruct, or null when no board is open. A top of 0 or less, or one larger than the
        /// open count, means all boards: with 5 open boards, top 0 or 9 yields 5 rows, and top 3
        /// yields the three lowest IDs.
        /// </summary>
        public DataTable GetOpenedTop(int top)
        {
            Load();

            lock (_dataLock)
            if (_openDataIndex.Count > 0)
            {
                DataTable dt = _dataStruct.Clone();
                LordaTor.TieBa.DAL.Model.Board board = null;

                if (top <= 0 || top > _openDataIndex.Count)
                {
                    top = _openDataIndex.Count;
                }

                for (int i = 0; i < top; i++)
                {
                    board = _openDataIndex.Values[i];
                    // This array must follow _dataStruct's column order exactly, because
                    // Rows.Add(object[]) assigns values by position.
                    dt.Rows.Add(new object[] { board.BoardName
                        , board.CreateDate.Value
                        , board.EnableApplyManager
                        , board.EnableGuestAddReply
                        , board.EnableGuestAddTopic
                        , board.EnableGuestUploadFile
                        , board.EnableGuestViewMember
                        , board.EnableGuestViewReply
                        , board.EnableGuestViewTopic
                        , board.EnableMemberAddReply
                        , board.EnableMemberAddTopic
                        , board.EnableMemberUploadFile
                        , board.EnableMemberViewMember
                        , board.EnableMemberViewReply
                        , board.EnableMemberViewTopic
                        , board.EnableUserAddReply
                        , board.EnableUserAddTopic
                        , board.EnableUserUploadFile
                        , board.EnableUserViewMember
                        , board.EnableUserViewReply
                        , board.EnableUserViewTopic
                        , board.ID
                        , board.IsCheckReply
                        , board.IsCheckTopic
                        , board.IsOpened
                        , board.IsPassed
                        , board.IsRecommended
                        , board.ReplyCount
                        , board.TopicCount });
                }

                return dt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns top consecutive open boards, starting at a random position and wrapping to the
        /// start. When top is 0 or less or not smaller than the open count, it returns every open
        /// board. Returns null when none is open.
        /// </summary>
        public DataTable GetRandomTop(int top)
        {
            Load();

            lock (_dataLock)
            if (_openDataIndex.Count > 0)
            {
                DataTable dt = _dataStruct.Clone();
                int randomFrom = 0;
                int randomTo = _openDataIndex.Count;
                int randomFrom2 = 0;
                int randomTo2 = 0;

                // Example with 10 open boards and top 3: if the draw gives 8, randomTo is 11,
                // which overshoots by 1. randomTo2 becomes 1 and randomTo becomes 10, so the first
                // loop takes positions 8 and 9 and the second loop takes position 0.
                if (top > 0 && _openDataIndex.Count > top)
                {
                    randomFrom = Random.Next(0, _openDataIndex.Count);
                    randomTo = randomFrom + top;
                    if (randomTo > _openDataIndex.Count)
                    {
                        randomTo2 = randomTo - _openDataIndex.Count;
                        randomTo = _openDataIndex.Count;
                    }
                }

                LordaTor.TieBa.DAL.Model.Board board = null;
                for (int i = randomFrom; i < randomTo; i++)
                {
                    board = _openDataIndex.Values[i];
                    dt.Rows.Add(new object[] { board.BoardName
                        , board.CreateDate.Value
                        , board.EnableApplyManager
                        , board.EnableGuestAddReply
                        , board.EnableGuestAddTopic
                        , board.EnableGuestUploadFile
                        , board.EnableGuestViewMember
                        , board.EnableGuestViewReply
                        , board.EnableGuestViewTopic
                        , board.EnableMemberAddReply
                        , board.EnableMemberAddTopic
                        , board.EnableMemberUploadFile
                        , board.EnableMemberViewMember
                        , board.EnableMemberViewReply
                        , board.EnableMemberViewTopic
                        , board.EnableUserAddReply
                        , board.EnableUserAddTopic
                        , board.EnableUserUploadFile
                        , board.EnableUserViewMember
                        , board.EnableUserViewReply
                        , board.EnableUserViewTopic
                        , board.ID
                        , board.IsCheckReply
                        , board.IsCheckTopic
                        , board.IsOpened
                        , board.IsPassed
                        , board.IsRecommended
                        , board.ReplyCount
                        , board.TopicCount });
                }

                // When no wrap was needed, randomTo2 stays 0 and this loop does nothing.
                for (int i = randomFrom2; i < randomTo2; i++)
                {
                    board = _openDataIndex.Values[i];
                    dt.Rows.Add(new object[] { board.BoardName
                        , board.CreateDate.Value
                        , board.EnableApplyManager
                        , board.EnableGuestAddReply
                        , board.EnableGuestAddTopic
                        , board.EnableGuestUploadFile
                        , board.EnableGuestViewMember
                        , board.EnableGuestViewReply
                        , board.EnableGuestViewTopic
                        , board.EnableMemberAddReply
                        , board.EnableMemberAddTopic
                        , board.EnableMemberUploadFile
                        , board.EnableMemberViewMember
                        , board.EnableMemberViewReply
                        , board.EnableMemberViewTopic
                        , board.EnableUserAddReply
                        , board.EnableUserAddTopic
                        , board.EnableUserUploadFile
                        , board.EnableUserViewMember
                        , board.EnableUserViewReply
                        , board.EnableUserViewTopic
                        , board.ID
                        , board.IsCheckReply
                        , board.IsCheckTopic
                        , board.IsOpened
                        , board.IsPassed
                        , board.IsRecommended
                        , board.ReplyCount
                        , board.TopicCount });
                }

                return dt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every recommended board in ascending ID order, with no row limit, or null when
        /// there are none.
        /// </summary>
        public DataTable GetRecommendedTop()
        {
            Load();

            lock (_dataLock)
            if (_recommendedDataIndex.Count > 0)
            {
                DataTable dt = _dataStruct.Clone();
                LordaTor.TieBa.DAL.Model.Board board = null;

                for (int i = 0; i < _recommendedDataIndex.Count; i++)
                {
                    board = _recommendedDataIndex.Values[i];
                    dt.Rows.Add(new object[] { board.BoardName
                        , board.CreateDate.Value
                        , board.EnableApplyManager
                        , board.EnableGuestAddReply
                        , board.EnableGuestAddTopic
                        , board.EnableGuestUploadFile
                        , board.EnableGuestViewMember
                        , board.EnableGuestViewReply
                        , board.EnableGuestViewTopic
                        , board.EnableMemberAddReply
                        , board.EnableMemberAddTopic
                        , board.EnableMemberUploadFile
                        , board.EnableMemberViewMember
                        , board.EnableMemberViewReply
                        , board.EnableMemberViewTopic
                        , board.EnableUserAddReply
                        , board.EnableUserAddTopic
                        , board.EnableUserUploadFile
                        , board.EnableUserViewMember
                        , board.EnableUserViewReply
                        , board.EnableUserViewTopic
                        , board.ID
                        , board.IsCheckReply
                        , board.IsCheckTopic
                        , board.IsOpened
                        , board.IsPassed
                        , board.IsRecommended
                        , board.ReplyCount
                        , board.TopicCount });
                }

                return dt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Pages the passed boards from the cache for an empty order, "ID", "ID asc" or "ID desc",
        /// but only when isPassed is true. Any other order, or isPassed false, drops to the SQL
        /// query at the end, which still filters on IsPassed true. With no passed board cached it
        /// returns null without querying.
        /// </summary>
        public DataPaging GetPaging(bool isPassed
            , string order
            , int pageSize
            , int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_passedDataIndex.Count > 0)
            {
                if (string.IsNullOrEmpty(order) || order == "ID asc" || order == "ID")
                {
                    if (isPassed)
                    {
                        DataPaging dp = new DataPaging();
                        // pageSize 0 means 10. The page count rounds up, so 23 boards at 10 per
                        // page give 2 full pages plus 1, which is 3.
                        if (pageSize == 0)
                        {
                            pageSize = 10;
                        }
                        dp.PageSize = pageSize;
                        dp.RowsCount = _passedDataIndex.Count;
                        dp.PageCount = dp.RowsCount / pageSize;
                        if (dp.RowsCount % pageSize > 0)
                        {
                            dp.PageCount++;
                        }
                        // Page 0 or a page past the end selects the last page. A negative page
                        // selects a random page from 1 to PageCount when there is more than one
                        // page. PageNo, PrevPageNo and NextPageNo all use the resolved number.
                        if (pageNo == 0 || pageNo > dp.PageCount)
                        {
                            pageNo = dp.PageCount;
                        }
                        else if (pageNo < 0)
                        {
                            if (dp.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dp.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                        }
                        dp.PageNo = pageNo;
                        dp.Value = _dataStruct.Clone();
                        LordaTor.TieBa.DAL.Model.Board data = null;
                        // Ascending positions: with 23 boards and 10 per page, page 3 gives from
                        // 20 and to 30, clamped to 23, so positions 20 to 22 are copied.
                        int from = pageSize * (pageNo - 1);
                        int to = from + pageSize;
                        if (to > dp.RowsCount)
                        {
                            to = dp.RowsCount;
                        }
                        for (int i = from; i < to; i++)
                        {
                            data = _passedDataIndex.Values[i];
                            dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                        }
                        // 0 marks no previous or next page: page 1 has PrevPageNo 0, and the last
                        // page has NextPageNo 0.
                        if (pageNo == 1)
                        {
                            dp.PrevPageNo = 0;
                        }
                        else
                        {
                            dp.PrevPageNo = pageNo - 1;
                        }
                        if (pageNo == dp.PageCount)
                        {
                            dp.NextPageNo = 0;
                        }
                        else
                        {
                            dp.NextPageNo = pageNo + 1;
                        }
                        return dp;
                    }
                }
                else if (order == "ID desc")
                {
                    if (isPassed)
                    {
                        DataPaging dp = new DataPaging();
                        if (pageSize == 0)
                        {
                            pageSize = 10;
                        }
                        dp.PageSize = pageSize;
                        dp.RowsCount = _passedDataIndex.Count;
                        dp.PageCount = dp.RowsCount / pageSize;
                        if (dp.RowsCount % pageSize > 0)
                        {
                            dp.PageCount++;
                        }
                        if (pageNo == 0 || pageNo > dp.PageCount)
                        {
                            pageNo = dp.PageCount;
                        }
                        else if (pageNo < 0)
                        {
                            if (dp.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dp.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                        }
                        dp.PageNo = pageNo;
                        dp.Value = _dataStruct.Clone();
                        LordaTor.TieBa.DAL.Model.Board data = null;
                        // Descending positions count back from the end. With 23 boards and 10 per
                        // page, page 1 runs from 22 down to 13. Page 3 starts at 2 with to -8
                        // clamped to -1, so positions 2, 1 and 0 are copied.
                        int from = dp.RowsCount - pageSize * (pageNo - 1) - 1;
                        int to = from - pageSize;
                        if (to < -1)
                        {
                            to = -1;
                        }
                        for (int i = from; i > to; i--)
                        {
                            data = _passedDataIndex.Values[i];
                            dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                        }
                        if (pageNo == 1)
                        {
                            dp.PrevPageNo = 0;
                        }
                        else
                        {
                            dp.PrevPageNo = pageNo - 1;
                        }
                        if (pageNo == dp.PageCount)
                        {
                            dp.NextPageNo = 0;
                        }
                        else
                        {
                            dp.NextPageNo = pageNo + 1;
                        }
                        return dp;
                    }
                }

                // SQL fallback: counts matching rows, then asks SqlString for a paged select with
                // the caller's order passed through FormatOrder. It runs while _dataLock is held.
                // _connection is the object GetConnection just returned.
                Connection connection = GetConnection();
                string sqlCmd = "";
                string sqlWhere = "IsPassed=" + FieldValue.Bool(connection.Type, true);
                sqlCmd = SqlString.SelectValue(connection.Type, "Board", "count(ID)", sqlWhere, null, "ID");
                int rowsCount = _connection.SelectInt(sqlCmd);
                sqlCmd = SqlString.SelectPaging(_connection.Type, "Board", "Author,BoardName,CreateDate,EnableApplyManager,EnableGuestAddReply,EnableGuestAddTopic,EnableGuestUploadFile,EnableGuestViewMember,EnableGuestViewReply,EnableGuestViewTopic,EnableMemberAddReply,EnableMemberAddTopic,EnableMemberUploadFile,EnableMemberViewMember,EnableMemberViewReply,EnableMemberViewTopic,EnableUserAddReply,EnableUserAddTopic,EnableUserUploadFile,EnableUserViewMember,EnableUserViewReply,EnableUserViewTopic,ID,IsCheckReply,IsCheckTopic,IsOpened,IsPassed,IsRecommended,ReplyCount,TopicCount,UserID", sqlWhere, SqlString.FormatOrder(_connection.Type, order), false, pageSize, pageNo, rowsCount, "ID");
                return _connection.SelectPaging(sqlCmd, rowsCount, pageNo, pageSize);
            }

            // Reached only when _passedDataIndex is empty.
            return null;
        }

        /// <summary>
        /// Keyword version of GetPaging. A null or empty keyword hands the call to the plain
        /// version.
        /// </summary>
        public DataPaging GetPaging(bool isPassed
            , string keyword
            , string order
            , int pageSize
            , int pageNo)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return GetPaging(isPassed, order, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_passedDataIndex.Count > 0)
            {
                if (string.IsNullOrEmpty(order) || order == "ID asc" || order == "ID")
                {
                    if (isPassed)
                    {
                        // Matching uses Text.Contains on the stored lower-cased names with this
                        // lower-cased keyword, so the search ignores case. Unlike the plain
                        // version, the page count is unknown until the scan has counted the
                        // matches.
                        keyword = keyword.ToLower();
                        DataPaging dp = new DataPaging();
                        if (pageSize == 0)
                        {
                            pageSize = 10;
                        }
                        dp.PageSize = pageSize;
                        // PageNo is recorded as requested. If that page turns out to be out of
                        // range, the method calls itself again with the resolved page and returns
                        // that call's result instead.
                        dp.PageNo = pageNo;
                        dp.Value = _dataStruct.Clone();
                        LordaTor.TieBa.DAL.Model.Board data = null;
                        // Matches are numbered from 1 in scan order, and only numbers rowsFrom to
                        // rowsTo are copied: pageSize 10 and pageNo 2 give 11 to 20. For page 0
                        // the range is -9 to 0, so nothing is copied before the retry.
                        int rowsFrom = pageSize * (pageNo - 1) + 1;
                        int rowsTo = rowsFrom + pageSize - 1;

                        for (int i = 0; i < _passedDataIndex.Count; i++)
                        {
                            data = _passedDataIndex.Values[i];
                            if (Text.Contains(data.LowerBoardName, keyword))
                            {
                                dp.RowsCount++;
                                if (dp.RowsCount >= rowsFrom && dp.RowsCount <= rowsTo)
                                {
                                    dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                                }
                            }
                        }
                        if (dp.RowsCount > 0)
                        {
                            dp.PageCount = dp.RowsCount / pageSize;
                            if (dp.RowsCount % pageSize > 0)
                            {
                                dp.PageCount++;
                            }
                            // The retry re-enters lock(_dataLock) on the same thread, which
                            // Monitor allows, and repeats the whole scan with the resolved page.
                            // For page 0 or a page past the end, the retry asks for PageCount,
                            // which is in range, so it does not recurse again.
                            if (pageNo == 0 || pageNo > dp.PageCount)
                            {
                                pageNo = dp.PageCount;
                                return GetPaging(isPassed, keyword, order, pageSize, pageNo);
                            }
                            else if (pageNo < 0)
                            {
                                if (dp.PageCount > 1)
                                {
                                    pageNo = Random.Next(1, dp.PageCount + 1);
                                }
                                else
                                {
                                    pageNo = 1;
                                }
                                return GetPaging(isPassed, keyword, order, pageSize, pageNo);
                            }
                            if (pageNo == 1)
                            {
                                dp.PrevPageNo = 0;
                            }
                            else
                            {
                                dp.PrevPageNo = pageNo - 1;
                            }
                            if (pageNo == dp.PageCount)
                            {
                                dp.NextPageNo = 0;
                            }
                            else
                            {
                                dp.NextPageNo = pageNo + 1;
                            }

                            return dp;
                        }
                        else
                        {
                            // No match returns null rather than an empty page, after disposing the
                            // unused result.
                            dp.Dispose();
                            return null;
                        }
                    }
                }
                else if (order == "ID desc")
                {
                    if (isPassed)
                    {
                        keyword = keyword.ToLower();
                        DataPaging dp = new DataPaging();
                        if (pageSize == 0)
                        {
                            pageSize = 10;
                        }
                        dp.PageSize = pageSize;
                        dp.PageNo = pageNo;
                        dp.Value = _dataStruct.Clone();
                        LordaTor.TieBa.DAL.Model.Board data = null;
                        int rowsFrom = pageSize * (pageNo - 1) + 1;
                        int rowsTo = rowsFrom + pageSize - 1;

                        // Descending scan from the highest ID, so match number 1 is the matching
                        // board with the largest ID. The range and retry rules are the same as in
                        // the ascending branch.
                        for (int i = _passedDataIndex.Count - 1; i > -1; i--)
                        {
                            data = _passedDataIndex.Values[i];
                            if (Text.Contains(data.LowerBoardName, keyword))
                            {
                                dp.RowsCount++;
                                if (dp.RowsCount >= rowsFrom && dp.RowsCount <= rowsTo)
                                {
                                    dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                                }
                            }
                        }
                        if (dp.RowsCount > 0)
                        {
                            dp.PageCount = dp.RowsCount / pageSize;
                            if (dp.RowsCount % pageSize > 0)
                            {
                                dp.PageCount++;
                            }
                            if (pageNo == 0 || pageNo > dp.PageCount)
                            {
                                pageNo = dp.PageCount;
                                return GetPaging(isPassed, keyword, order, pageSize, pageNo);
                            }
                            else if (pageNo < 0)
                            {
                                if (dp.PageCount > 1)
                                {
                                    pageNo = Random.Next(1, dp.PageCount + 1);
                                }
                                else
                                {
                                    pageNo = 1;
                                }
                                return GetPaging(isPassed, keyword, order, pageSize, pageNo);
                            }
                            if (pageNo == 1)
                            {
                                dp.PrevPageNo = 0;
                            }
                            else
                            {
                                dp.PrevPageNo = pageNo - 1;
                            }
                            if (pageNo == dp.PageCount)
                            {
                                dp.NextPageNo = 0;
                            }
                            else
                            {
                                dp.NextPageNo = pageNo + 1;
                            }

                            return dp;
                        }
                        else
                        {
                            dp.Dispose();
                            return null;
                        }
                    }
                }

                // SQL fallback for other orders or for isPassed false. The keyword goes through
                // FieldValue.Format and is wrapped in % signs for a LIKE match on BoardName,
                // combined with IsPassed true.
                Connection connection = GetConnection();
                string sqlCmd = "";
                string sqlWhere = "IsPassed=" + FieldValue.Bool(connection.Type, true) + " and BoardName like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%");
                sqlCmd = SqlString.SelectValue(connection.Type, "Board", "count(ID)", sqlWhere, null, "ID");
                int rowsCount = _connection.SelectInt(sqlCmd);
                sqlCmd = SqlString.SelectPaging(_connection.Type, "Board", "Author,BoardName,CreateDate,EnableApplyManager,EnableGuestAddReply,EnableGuestAddTopic,EnableGuestUploadFile,EnableGuestViewMember,EnableGuestViewReply,EnableGuestViewTopic,EnableMemberAddReply,EnableMemberAddTopic,EnableMemberUploadFile,EnableMemberViewMember,EnableMemberViewReply,EnableMemberViewTopic,EnableUserAddReply,EnableUserAddTopic,EnableUserUploadFile,EnableUserViewMember,EnableUserViewReply,EnableUserViewTopic,ID,IsCheckReply,IsCheckTopic,IsOpened,IsPassed,IsRecommended,ReplyCount,TopicCount,UserID", sqlWhere, SqlString.FormatOrder(_connection.Type, order), false, pageSize, pageNo, rowsCount, "ID");
                return _connection.SelectPaging(sqlCmd, rowsCount, pageNo, pageSize);
            }

            // Null when no passed board is cached, whatever the keyword.
            return null;
        }

        /// <summary>
        /// Pages the open boards, which are passed and opened, from the cache. Unlike GetPaging
        /// there is no isPassed switch, so the order alone decides between cache and SQL. Returns
        /// null without querying when nothing is open.
        /// </summary>
        public DataPaging GetOpenedPaging(string order
            , int pageSize
            , int pageNo)
        {
            Load();

            lock (_dataLock)
            if (_openDataIndex.Count > 0)
            {
                if (string.IsNullOrEmpty(order) || order == "ID asc" || order == "ID")
                {
                    DataPaging dp = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dp.PageSize = pageSize;
                    dp.RowsCount = _openDataIndex.Count;
                    dp.PageCount = dp.RowsCount / pageSize;
                    if (dp.RowsCount % pageSize > 0)
                    {
                        dp.PageCount++;
                    }
                    // Same page resolution as GetPaging: 0 or a page past the end gives the last
                    // page, and a negative number gives a random page.
                    if (pageNo == 0 || pageNo > dp.PageCount)
                    {
                        pageNo = dp.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dp.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dp.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dp.PageNo = pageNo;
                    dp.Value = _dataStruct.Clone();
                    LordaTor.TieBa.DAL.Model.Board data = null;
                    // With 7 open boards and 5 per page, page 2 gives from 5 and to 10, clamped to
                    // 7, so positions 5 and 6 are copied.
                    int from = pageSize * (pageNo - 1);
                    int to = from + pageSize;
                    if (to > dp.RowsCount)
                    {
                        to = dp.RowsCount;
                    }
                    for (int i = from; i < to; i++)
                    {
                        data = _openDataIndex.Values[i];
                        dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                    }
                    if (pageNo == 1)
                    {
                        dp.PrevPageNo = 0;
                    }
                    else
                    {
                        dp.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == dp.PageCount)
                    {
                        dp.NextPageNo = 0;
                    }
                    else
                    {
                        dp.NextPageNo = pageNo + 1;
                    }
                    return dp;
                }
                else if (order == "ID desc")
                {
                    DataPaging dp = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dp.PageSize = pageSize;
                    dp.RowsCount = _openDataIndex.Count;
                    dp.PageCount = dp.RowsCount / pageSize;
                    if (dp.RowsCount % pageSize > 0)
                    {
                        dp.PageCount++;
                    }
                    if (pageNo == 0 || pageNo > dp.PageCount)
                    {
                        pageNo = dp.PageCount;
                    }
                    else if (pageNo < 0)
                    {
                        if (dp.PageCount > 1)
                        {
                            pageNo = Random.Next(1, dp.PageCount + 1);
                        }
                        else
                        {
                            pageNo = 1;
                        }
                    }
                    dp.PageNo = pageNo;
                    dp.Value = _dataStruct.Clone();
                    LordaTor.TieBa.DAL.Model.Board data = null;
                    // Reverse range as in GetPaging: with 7 open boards and 5 per page, page 2
                    // starts at 1 and to -4 is clamped to -1, giving positions 1 and 0.
                    int from = dp.RowsCount - pageSize * (pageNo - 1) - 1;
                    int to = from - pageSize;
                    if (to < -1)
                    {
                        to = -1;
                    }
                    for (int i = from; i > to; i--)
                    {
                        data = _openDataIndex.Values[i];
                        dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                    }
                    if (pageNo == 1)
                    {
                        dp.PrevPageNo = 0;
                    }
                    else
                    {
                        dp.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == dp.PageCount)
                    {
                        dp.NextPageNo = 0;
                    }
                    else
                    {
                        dp.NextPageNo = pageNo + 1;
                    }
                    return dp;
                }

                // Orders the cache cannot serve go to SQL, which requires both IsPassed and
                // IsOpened to be true.
                Connection connection = GetConnection();
                string sqlCmd = "";
                string sqlWhere = "IsPassed=" + FieldValue.Bool(connection.Type, true) + " and IsOpened=" + FieldValue.Bool(connection.Type, true);
                sqlCmd = SqlString.SelectValue(connection.Type, "Board", "count(ID)", sqlWhere, null, "ID");
                int rowsCount = _connection.SelectInt(sqlCmd);
                sqlCmd = SqlString.SelectPaging(_connection.Type, "Board", "Author,BoardName,CreateDate,EnableApplyManager,EnableGuestAddReply,EnableGuestAddTopic,EnableGuestUploadFile,EnableGuestViewMember,EnableGuestViewReply,EnableGuestViewTopic,EnableMemberAddReply,EnableMemberAddTopic,EnableMemberUploadFile,EnableMemberViewMember,EnableMemberViewReply,EnableMemberViewTopic,EnableUserAddReply,EnableUserAddTopic,EnableUserUploadFile,EnableUserViewMember,EnableUserViewReply,EnableUserViewTopic,ID,IsCheckReply,IsCheckTopic,IsOpened,IsPassed,IsRecommended,ReplyCount,TopicCount,UserID", sqlWhere, SqlString.FormatOrder(_connection.Type, order), false, pageSize, pageNo, rowsCount, "ID");
                return _connection.SelectPaging(sqlCmd, rowsCount, pageNo, pageSize);
            }

            return null;
        }

        /// <summary>
        /// Keyword search over the open boards, with the same numbering and retry rules as the
        /// keyword GetPaging. A null or empty keyword defers to GetOpenedPaging(order, pageSize,
        /// pageNo).
        /// </summary>
        public DataPaging GetOpenedPaging(string keyword
            , string order
            , int pageSize
            , int pageNo)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return GetOpenedPaging(order, pageSize, pageNo);
            }

            Load();

            lock (_dataLock)
            if (_openDataIndex.Count > 0)
            {
                if (string.IsNullOrEmpty(order) || order == "ID asc" || order == "ID")
                {
                    keyword = keyword.ToLower();
                    DataPaging dp = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dp.PageSize = pageSize;
                    dp.PageNo = pageNo;
                    dp.Value = _dataStruct.Clone();
                    LordaTor.TieBa.DAL.Model.Board data = null;
                    // Match numbers rowsFrom to rowsTo form the requested page: pageSize 5 and
                    // pageNo 3 give matches 11 to 15.
                    int rowsFrom = pageSize * (pageNo - 1) + 1;
                    int rowsTo = rowsFrom + pageSize - 1;

                    for (int i = 0; i < _openDataIndex.Count; i++)
                    {
                        data = _openDataIndex.Values[i];
                        if (Text.Contains(data.LowerBoardName, keyword))
                        {
                            dp.RowsCount++;
                            if (dp.RowsCount >= rowsFrom && dp.RowsCount <= rowsTo)
                            {
                                dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                            }
                        }
                    }
                    if (dp.RowsCount > 0)
                    {
                        dp.PageCount = dp.RowsCount / pageSize;
                        if (dp.RowsCount % pageSize > 0)
                        {
                            dp.PageCount++;
                        }
                        // The retry calls this method again with the resolved page, re-entering
                        // the lock on the same thread, and that call's page is returned.
                        if (pageNo == 0 || pageNo > dp.PageCount)
                        {
                            pageNo = dp.PageCount;
                            return GetOpenedPaging(keyword, order, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dp.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dp.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetOpenedPaging(keyword, order, pageSize, pageNo);
                        }
                        if (pageNo == 1)
                        {
                            dp.PrevPageNo = 0;
                        }
                        else
                        {
                            dp.PrevPageNo = pageNo - 1;
                        }
                        if (pageNo == dp.PageCount)
                        {
                            dp.NextPageNo = 0;
                        }
                        else
                        {
                            dp.NextPageNo = pageNo + 1;
                        }

                        return dp;
                    }
                    else
                    {
                        // No open board's name contains the keyword, so the unused page is
                        // disposed and null is returned.
                        dp.Dispose();
                        return null;
                    }
                }
                else if (order == "ID desc")
                {
                    keyword = keyword.ToLower();
                    DataPaging dp = new DataPaging();
                    if (pageSize == 0)
                    {
                        pageSize = 10;
                    }
                    dp.PageSize = pageSize;
                    dp.PageNo = pageNo;
                    dp.Value = _dataStruct.Clone();
                    LordaTor.TieBa.DAL.Model.Board data = null;
                    int rowsFrom = pageSize * (pageNo - 1) + 1;
                    int rowsTo = rowsFrom + pageSize - 1;

                    // Scans from the highest ID downward, so match number 1 is the matching open
                    // board with the largest ID.
                    for (int i = _openDataIndex.Count - 1; i > -1; i--)
                    {
                        data = _openDataIndex.Values[i];
                        if (Text.Contains(data.LowerBoardName, keyword))
                        {
                            dp.RowsCount++;
                            if (dp.RowsCount >= rowsFrom && dp.RowsCount <= rowsTo)
                            {
                                dp.Value.Rows.Add(new object[] { data.BoardName, data.CreateDate.Value, data.EnableApplyManager, data.EnableGuestAddReply, data.EnableGuestAddTopic, data.EnableGuestUploadFile, data.EnableGuestViewMember, data.EnableGuestViewReply, data.EnableGuestViewTopic, data.EnableMemberAddReply, data.EnableMemberAddTopic, data.EnableMemberUploadFile, data.EnableMemberViewMember, data.EnableMemberViewReply, data.EnableMemberViewTopic, data.EnableUserAddReply, data.EnableUserAddTopic, data.EnableUserUploadFile, data.EnableUserViewMember, data.EnableUserViewReply, data.EnableUserViewTopic, data.ID, data.IsCheckReply, data.IsCheckTopic, data.IsOpened, data.IsPassed, data.IsRecommended, data.ReplyCount, data.TopicCount });
                            }
                        }
                    }
                    if (dp.RowsCount > 0)
                    {
                        dp.PageCount = dp.RowsCount / pageSize;
                        if (dp.RowsCount % pageSize > 0)
                        {
                            dp.PageCount++;
                        }
                        if (pageNo == 0 || pageNo > dp.PageCount)
                        {
                            pageNo = dp.PageCount;
                            return GetOpenedPaging(keyword, order, pageSize, pageNo);
                        }
                        else if (pageNo < 0)
                        {
                            if (dp.PageCount > 1)
                            {
                                pageNo = Random.Next(1, dp.PageCount + 1);
                            }
                            else
                            {
                                pageNo = 1;
                            }
                            return GetOpenedPaging(keyword, order, pageSize, pageNo);
                        }
                        if (pageNo == 1)
                        {
                            dp.PrevPageNo = 0;
                        }
                        else
                        {
                            dp.PrevPageNo = pageNo - 1;
                        }
                        if (pageNo == dp.PageCount)
                        {
                            dp.NextPageNo = 0;
                        }
                        else
                        {
                            dp.NextPageNo = pageNo + 1;
                        }

                        return dp;
                    }
                    else
                    {
                        dp.Dispose();
                        return null;
                    }
                }

                // SQL fallback for other orders: IsPassed and IsOpened must both be true, and
                // BoardName must match the formatted keyword wrapped in % signs.
                Connection connection = GetConnection();
                string sqlCmd = "";
                string sqlWhere = "IsPassed=" + FieldValue.Bool(connection.Type, true) + " and IsOpened=" + FieldValue.Bool(connection.Type, true) + " and BoardName like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%");
                sqlCmd = SqlString.SelectValue(connection.Type, "Board", "count(ID)", sqlWhere, null, "ID");
                int rowsCount = _connection.SelectInt(sqlCmd);
                sqlCmd = SqlString.SelectPaging(_connection.Type, "Board", "Author,BoardName,CreateDate,EnableApplyManager,EnableGuestAddReply,EnableGuestAddTopic,EnableGuestUploadFile,EnableGuestViewMember,EnableGuestViewReply,EnableGuestViewTopic,EnableMemberAddReply,EnableMemberAddTopic,EnableMemberUploadFile,EnableMemberViewMember,EnableMemberViewReply,EnableMemberViewTopic,EnableUserAddReply,EnableUserAddTopic,EnableUserUploadFile,EnableUserViewMember,EnableUserViewReply,EnableUserViewTopic,ID,IsCheckReply,IsCheckTopic,IsOpened,IsPassed,IsRecommended,ReplyCount,TopicCount,UserID", sqlWhere, SqlString.FormatOrder(_connection.Type, order), false, pageSize, pageNo, rowsCount, "ID");
                return _connection.SelectPaging(sqlCmd, rowsCount, pageNo, pageSize);
            }

            // Null only when no open board is cached.
            return null;
        }
    }
}
