/*
 * Keeps a process-wide in-memory copy of the BoardMember table and answers membership reads from
 * it. Every write goes to the database first and is then mirrored into that copy. The static
 * DataTable holds the cached rows, and four static indexes point at the same DataRow objects: one
 * by ID, one by user, and one per board split into passed and not-passed lists, each a SortedList
 * keyed by ID so iteration runs in ascending ID. Load fills the cache once on first use, and each
 * public method calls it before touching the indexes while holding the shared _dataLock. Each
 * instance carries only its own lazily opened connection, optionally bound to a transaction ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using LordaTor.DBUtility;
using LordaTor.TieBa.DAL.Model;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.DAL
{
	// DAL 类。
	public class BoardMember
	{
		#region Fields

		/// <summary>
		/// Set once Load has filled the cache; Load checks it before and again after taking the
		/// lock, so later calls skip locking.
		/// </summary>
		private static bool _isDataLoaded;
		/// <summary>
		/// Guards _data and all four indexes; public methods hold it while reading or changing
		/// them, and Load can take it again inside those sections because C# locks are reentrant on
		/// the same thread.
		/// </summary>
		private static object _dataLock;
		/// <summary>
		/// Cached rows hold only BoardID, ID, IsPassed, UserID and UserName; Content and CreateDate
		/// are written by Add but never cached. GetPaging clones this table's schema for result
		/// pages.
		/// </summary>
		private static DataTable _data;
        /// <summary>
        /// Maps each cached member ID to its row.
        /// </summary>
        private static Dictionary<int, DataRow> _dataIndex;
        /// <summary>
        /// Board ID to that board's passed members keyed by member ID; Add and UpdateIsPassed keep
        /// a row in this list or in _noPassedBoardDataIndex according to its IsPassed value.
        /// </summary>
        private static Dictionary<int, SortedList<int, DataRow>> _passedBoardDataIndex;
        private static Dictionary<int, SortedList<int, DataRow>> _noPassedBoardDataIndex;
        /// <summary>
        /// User ID to that user's memberships across boards, keyed by member ID.
        /// </summary>
        private static Dictionary<int, SortedList<int, DataRow>> _userDataIndex;

		/// <summary>
		/// Zero means no transaction; any other value makes GetConnection ask the pool for the
		/// connection bound to that transaction.
		/// </summary>
		private int _transactionID;
		private Connection _connection;

		#endregion

		#region Constructors
		
		/// <summary>
		/// Builds the empty cache schema. BoardID, ID and UserID are typed Int32 and IsPassed
		/// Boolean, so the (int) casts elsewhere work on cached rows; UserName keeps the default
		/// string type.
		/// </summary>
		static BoardMember()
		{
            _isDataLoaded = false;
			_dataLock = new object();
            _dataIndex = new Dictionary<int, DataRow>();
            _passedBoardDataIndex = new Dictionary<int, SortedList<int, DataRow>>();
            _noPassedBoardDataIndex = new Dictionary<int, SortedList<int, DataRow>>();
            _userDataIndex = new Dictionary<int, SortedList<int, DataRow>>();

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

		public BoardMember()
		{
		}

		/// <summary>
		/// Work done through this instance runs on the connection the pool holds for this
		/// transaction ID, which Utilty begins, commits or rolls back.
		/// </summary>
		public BoardMember(int transactionID)
		{
			_transactionID = transactionID;
		}
		
		#endregion

		#region Private methods

		/// <summary>
		/// Opens the connection on first use and reuses it for the life of this instance.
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
					_connection = ConnectionPool.GetConnection("hailitieba",
						_transactionID);
				}
			}

			return _connection;
		}

		/// <summary>
		/// Fills the cache from the database on the first call; later calls return at once.
		/// </summary>
		private void Load()
		{
			if (!_isDataLoaded)
			{
				lock (_dataLock)
				{
					// Second check inside the lock, so a thread that waited while another thread
					// loaded does not load the rows twice, which would throw on duplicate
					// _dataIndex keys.
					if (!_isDataLoaded)
					{
						Connection connection = GetConnection();
						// Selects the five cached columns ordered by ID ascending.
						string sqlString = SqlString.SelectTop(connection.Type, "BoardMember", "BoardID,ID,IsPassed,UserID,UserName", null, "ID asc", false, 0, "ID");
						DataTable dataTable = connection.SelectTop(sqlString);

                        if (dataTable != null)
                        {
                            int id = 0;
                            int boardID = 0;
                            bool isPassed = true;
                            int userID = 0;

                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                boardID = (int)dataTable.Rows[i]["BoardID"];

                                id = (int)dataTable.Rows[i]["ID"];

                                isPassed = Convert.ToBool(dataTable.Rows[i]["IsPassed"]);

                                userID = (int)dataTable.Rows[i]["UserID"];

                                // The new row lands at index i of _data because _data is still
                                // empty before this single load; Add, the only other source of
                                // rows, calls Load first. So _data.Rows[i] below is the row just
                                // added.
                                _data.Rows.Add(boardID, id, isPassed, userID, dataTable.Rows[i]["UserName"]);

                                // 索引。
                                _dataIndex.Add(id, _data.Rows[i]);

                                if (!_userDataIndex.ContainsKey(userID))
                                {
                                    _userDataIndex.Add(userID, new SortedList<int, DataRow>());
                                }
                                _userDataIndex[userID].Add(id, _data.Rows[i]);

                                // Reads the value back from the cached row, so the row is filed as
                                // passed or not passed exactly as it is stored in _data.
                                if (Convert.ToBool(_data.Rows[i]["IsPassed"]))
                                {
                                    if (!_passedBoardDataIndex.ContainsKey(boardID))
                                    {
                                        _passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                                    }
                                    _passedBoardDataIndex[boardID].Add(id, _data.Rows[i]);
                                }
                                else
                                {
                                    if (!_noPassedBoardDataIndex.ContainsKey(boardID))
                                    {
                                        _noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                                    }
                                    _noPassedBoardDataIndex[boardID].Add(id, _data.Rows[i]);
                                }
                            }

                            dataTable.Dispose();
                        }

						// Set whether or not a table came back, so from here on Load never queries
						// again in this process.
						_isDataLoaded = true;
					}
				}
			}
		}

		#endregion

		#region Public methods
		
		/// <summary>
		/// Inserts a member, reads back its new ID, and files the row into _data and all three
		/// indexes; returns that ID.
		/// </summary>
		public int Add(int boardID, string content, DateTime createDate, bool isPassed, int userID, string userName)
		{
            // Loading before the insert matters: a load run afterwards would pull the new row in
            // from the database, and the code below would then add it again and throw on the
            // duplicate ID.
            Load();

			Connection connection = GetConnection();
			string sqlString = SqlString.Insert(connection.Type, "BoardMember", new string[] {
					"BoardID" ,
					"Content" ,
					"CreateDate" ,
					"IsPassed" ,
					"UserID" ,
					"UserName" 
			}, new string[] {
					FieldValue.Int(connection.Type, boardID),
					FieldValue.String(connection.Type, content),
					FieldValue.DateTime(connection.Type, createDate),
					FieldValue.Bool(connection.Type, isPassed),
					FieldValue.Int(connection.Type, userID),
					FieldValue.String(connection.Type, userName)
				}
			);

			connection.Insert(sqlString);

			// The new ID is fetched with a separate select on BoardID and UserID.
			sqlString = SqlString.SelectValue(connection.Type, "BoardMember",
				"ID", "BoardID=" + FieldValue.Int(connection.Type, boardID) + " and " + "UserID=" + FieldValue.Int(connection.Type, userID), null, "ID");
			int id = connection.SelectInt(sqlString);

            // The board and user indexes store the same DataRow instance as _dataIndex, so a later
            // IsPassed change made through _dataIndex is seen through all of them.
            lock (_dataLock)
            {
            DataRow row = _data.NewRow();
            row["BoardID"] = boardID;
            row["ID"] = id;
            row["IsPassed"] = isPassed;
            row["UserID"] = userID;
            row["UserName"] = userName;
            _data.Rows.Add(row);

            // 索引。
            _dataIndex.Add(id, row);
            
            if (isPassed)
            {
                if (!_passedBoardDataIndex.ContainsKey(boardID))
                {
                    _passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                }
                _passedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
            }
            else
            {
                if (!_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    _noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
                }
                _noPassedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
            }

            if (!_userDataIndex.ContainsKey(userID))
            {
                _userDataIndex.Add(userID, new SortedList<int, DataRow>());
            }
            _userDataIndex[userID].Add(id, _dataIndex[id]);
            }

			return id;
		}
		
		/// <summary>
		/// Updates one member's IsPassed in the database, then moves its cached row between the
		/// passed and not-passed lists of its board; returns what connection.Update returns.
		/// </summary>
		public int UpdateIsPassed(int id, bool isPassed)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Update(connection.Type, "BoardMember", new string[] {
					"IsPassed" }, new string[] {
					FieldValue.Bool(connection.Type, isPassed) }, "ID="+FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sqlString);

            lock (_dataLock)
            {
            // Because the load runs after the database update, a first-time load already reads the
            // new value.
            Load();
			if (_dataIndex.ContainsKey(id))
			{
				_dataIndex[id]["IsPassed"] = isPassed;
				int boardID = (int)_dataIndex[id]["BoardID"];
				if (isPassed)
				{
					if (!_passedBoardDataIndex.ContainsKey(boardID))
					{
						_passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
					}

					// The row moves only when it is not already in the target list, so setting the
					// current value again changes nothing in the indexes.
					if (!_passedBoardDataIndex[boardID].ContainsKey(id))
					{
						_passedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
						_noPassedBoardDataIndex[boardID].Remove(id);
					}
				}
				else
				{
					if (!_noPassedBoardDataIndex.ContainsKey(boardID))
					{
						_noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
					}

					if (!_noPassedBoardDataIndex[boardID].ContainsKey(id))
					{
						_noPassedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
						_passedBoardDataIndex[boardID].Remove(id);
					}
				}
			}

            }
			return result;
		}

		/// <summary>
		/// Batch form of UpdateIsPassed for several IDs; IDs that are not in the cache are skipped.
		/// </summary>
		public int UpdateIsPassed(int[] ids, bool isPassed)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Update(connection.Type, "BoardMember", new string[] {
					"IsPassed" }, new string[] {
					FieldValue.Bool(connection.Type, isPassed) }, "ID in(" + FieldValue.Ints(_connection.Type, ids) + ")"
			);
			int result = connection.Update(sqlString);

            lock (_dataLock)
            {
            Load();
			// An empty cache has nothing to move, so the loop is skipped.
			if (_dataIndex.Count > 0)
			{
				int id = 0;
				int boardID = 0;
				for (int i = 0; i < ids.Length; i++)
				{
					id = ids[i];
					if (_dataIndex.ContainsKey(id))
					{
						_dataIndex[id]["IsPassed"] = isPassed;
						boardID = (int)_dataIndex[id]["BoardID"];
						if (isPassed)
						{
							if (!_passedBoardDataIndex.ContainsKey(boardID))
							{
								_passedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
							}

							if (!_passedBoardDataIndex[boardID].ContainsKey(id))
							{
								_passedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
								_noPassedBoardDataIndex[boardID].Remove(id);
							}
						}
						else
						{
							if (!_noPassedBoardDataIndex.ContainsKey(boardID))
							{
								_noPassedBoardDataIndex.Add(boardID, new SortedList<int, DataRow>());
							}

							if (!_noPassedBoardDataIndex[boardID].ContainsKey(id))
							{
								_noPassedBoardDataIndex[boardID].Add(id, _dataIndex[id]);
								_passedBoardDataIndex[boardID].Remove(id);
							}
						}
					}
				}
			}

            }
			return result;
		}

		/// <summary>
		/// Deletes the rows for a board and user pair in the database, then scans both board lists
		/// for cached rows of that user and removes each match from the user index, the board list,
		/// _dataIndex and _data.
		/// </summary>
		public int Delete(int boardID, int userID)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Delete(connection.Type, "BoardMember",
				"BoardID=" + FieldValue.Int(connection.Type, boardID) + " and " + "UserID=" + FieldValue.Int(connection.Type, userID)
			);
			int result = connection.Delete(sqlString);

            lock (_dataLock)
            {
            Load();
            DataRow row = null;
            int id = 0;
            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    row = _passedBoardDataIndex[boardID].Values[i];
                    if ((int)row["UserID"] == userID)
                    {
                        id = (int)row["ID"];
                        
                        _userDataIndex[userID].Remove(id);
                        
                        _passedBoardDataIndex[boardID].Remove(id);
                        
                        _dataIndex.Remove(id);

                        _data.Rows.Remove(row);
                    }
                }
            }

            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    row = _noPassedBoardDataIndex[boardID].Values[i];
                    if ((int)row["UserID"] == userID)
                    {
                        id = (int)row["ID"];
                        
                        _userDataIndex[userID].Remove(id);
                        
                        _noPassedBoardDataIndex[boardID].Remove(id);
                        
                        _dataIndex.Remove(id);

                        _data.Rows.Remove(row);
                    }
                }
            }
            }

			return result;
		}
		
		/// <summary>
		/// Deletes one member by ID in the database and, if the ID is cached, removes it from _data
		/// and every index.
		/// </summary>
		public int Delete(int id)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Delete(connection.Type, "BoardMember",
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Delete(sqlString);

            lock (_dataLock)
            {
            Load();
			if (_dataIndex.ContainsKey(id))
			{
                DataRow row = _dataIndex[id];

                _userDataIndex[(int)row["UserID"]].Remove(id);

				int boardID = (int)row["BoardID"];
                // The row sits in only one of the two board lists; removing it from both is
                // harmless because SortedList.Remove on a missing key just returns false.
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    _passedBoardDataIndex[boardID].Remove(id);
                }
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    _noPassedBoardDataIndex[boardID].Remove(id);
                }
                
                _dataIndex.Remove(id);

                _data.Rows.Remove(row);
			}
            }

			return result;
		}

		/// <summary>
		/// Batch form of Delete(int id); IDs missing from the cache are skipped.
		/// </summary>
		public int Delete(int[] ids)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Delete(connection.Type, "BoardMember",
				"ID in(" + FieldValue.Ints(_connection.Type, ids) + ")"
			);
			int result = connection.Delete(sqlString);

            lock (_dataLock)
            {
			Load();
            int id = 0;
            int boardID = 0;
            DataRow row = null;
            for (int i = 0; i < ids.Length; i++)
            {
                id = ids[i];
                if (_dataIndex.ContainsKey(id))
                {
                    row = _dataIndex[id];

                    _userDataIndex[(int)row["UserID"]].Remove(id);

                    boardID = (int)row["BoardID"];
                    if (_passedBoardDataIndex.ContainsKey(boardID))
                    {
                        _passedBoardDataIndex[boardID].Remove(id);
                    }
                    if (_noPassedBoardDataIndex.ContainsKey(boardID))
                    {
                        _noPassedBoardDataIndex[boardID].Remove(id);
                    }

                    _dataIndex.Remove(id);

                    _data.Rows.Remove(row);
                }
            }
            }

            return result;
		}

		/// <summary>
		/// Deletes all of a user's memberships in the database, then walks that user's cached list
		/// and clears each row from the board lists, _dataIndex and _data. The user's own entry is
		/// dropped last, so the list is not changed while it is being walked.
		/// </summary>
		public int DeleteByUserID(int userID)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Delete(connection.Type, "BoardMember",
				"UserID=" + FieldValue.Int(connection.Type, userID)
			);
			int result = connection.Delete(sqlString);

            lock (_dataLock)
            {
            Load();
            if (_userDataIndex.ContainsKey(userID))
            {
                DataRow row = null;
                int id = 0;
                int boardID = 0;

                for (int i = 0; i < _userDataIndex[userID].Count; i++)
                {
                    row = _userDataIndex[userID].Values[i];

                    id = (int)row["ID"];

                    boardID = (int)row["BoardID"];
                    if (_passedBoardDataIndex.ContainsKey(boardID))
                    {
                        _passedBoardDataIndex[boardID].Remove(id);
                    }
                    if (_noPassedBoardDataIndex.ContainsKey(boardID))
                    {
                        _noPassedBoardDataIndex[boardID].Remove(id);
                    }

                    _dataIndex.Remove(id);

                    _data.Rows.Remove(row);
                }

                _userDataIndex.Remove(userID);
            }
            }

			return result;
		}

		/// <summary>
		/// Deletes all memberships of a board in the database, then clears each cached row of both
		/// board lists from the user index, _dataIndex and _data. Each board entry is dropped only
		/// after its loop, so the list is not changed while it is being walked.
		/// </summary>
		public int DeleteByBoardID(int boardID)
		{
			Connection connection = GetConnection();
			string sqlString = SqlString.Delete(connection.Type, "BoardMember",
				"BoardID=" + FieldValue.Int(connection.Type, boardID)
			);
			int result = connection.Delete(sqlString);

            lock (_dataLock)
            {
			Load();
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

            return result;
		}

        /// <summary>
        /// True only when the member ID is cached and its board is one of boardIDs; a null list
        /// returns false without loading.
        /// </summary>
        public bool Exists(int id, int[] boardIDs)
        {
            if (boardIDs == null)
            {
                return false;
            }

            // Called before the lock is taken; Load does its own locking.
            Load();
            
            lock (_dataLock)
            {
            if (_dataIndex.ContainsKey(id))
            {
                int boardID = (int)_dataIndex[id]["BoardID"];

                for (int i = 0; i < boardIDs.Length; i++)
                {
                    if (boardIDs[i] == boardID)
                    {
                        return true;
                    }
                }
            }
            }

            return false;
        }

        /// <summary>
        /// Linear scan of the board's passed rows and then its not-passed rows for the user.
        /// </summary>
        public bool Exists(int boardID, int userID)
        {
            lock (_dataLock)
            {
            Load();

            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_passedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                    {
                        return true;
                    }
                }
            }

            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_noPassedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                    {
                        return true;
                    }
                }
            }

            return false;
            }
        }

        /// <summary>
        /// Like Exists(boardID, userID), but scans only the list that matches isPassed.
        /// </summary>
        public bool Exists(int boardID, bool isPassed, int userID)
        {
            lock (_dataLock)
            {
            Load();

            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                    {
                        if ((int)_passedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                        {
                            return true;
                        }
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
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
            }
        }

        /// <summary>
        /// Returns the size of the board's list for that status, or 0 for a board with no such
        /// list.
        /// </summary>
        public int GetCount(int boardID, bool isPassed)
        {
            lock (_dataLock)
            {
            Load();

            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    return _passedBoardDataIndex[boardID].Count;
                }
            }
            else
            {
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    return _noPassedBoardDataIndex[boardID].Count;
                }
            }

            return 0;
            }
        }
        
        /// <summary>
        /// Returns user IDs in ascending member-ID order; returns null rather than an empty array
        /// when the board has no list or the list is empty.
        /// </summary>
        public int[] GetUserIDs(int boardID, bool isPassed)
        {
            lock (_dataLock)
            {
            Load();

            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    List<int> userIDList = new List<int>();
                    for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                    {
                        userIDList.Add((int)_passedBoardDataIndex[boardID].Values[i]["UserID"]);
                    }

                    if (userIDList.Count > 0)
                    {
                        return userIDList.ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    List<int> userIDList = new List<int>();
                    for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                    {
                        userIDList.Add((int)_noPassedBoardDataIndex[boardID].Values[i]["UserID"]);
                    }

                    if (userIDList.Count > 0)
                    {
                        return userIDList.ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return null;
            }
        }

        /// <summary>
        /// Keeps the ids whose cached board is in boardIDs, in input order; returns null for null
        /// input or when nothing matches. Each check goes through Exists, which locks once per ID.
        /// </summary>
        public int[] GetIDs(int[] ids, int[] boardIDs)
        {
            if (ids == null || boardIDs == null)
            {
                return null;
            }

            List<int> boardMemberIDList = new List<int>();
            for (int i = 0; i < ids.Length; i++)
            {
                if (Exists(ids[i], boardIDs))
                {
                    boardMemberIDList.Add(ids[i]);
                }
            }

            if (boardMemberIDList.Count > 0)
            {
                return boardMemberIDList.ToArray();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True if the user is in the board's passed list, false if the user is in its not-passed
        /// list. Throws when the pair is not cached at all, so callers that may miss should check
        /// Exists first.
        /// </summary>
        public bool GetIsPassed(int boardID, int userID)
        {
            lock (_dataLock)
            {
            Load();

            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_passedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                    {
                        return true;
                    }
                }
            }

            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    if ((int)_noPassedBoardDataIndex[boardID].Values[i]["UserID"] == userID)
                    {
                        return false;
                    }
                }
            }

            throw new Exception("不存在 BoardID=" + boardID + ",UserID=" + userID + " 的记录");
            }
        }

		/// <summary>
		/// Returns the cached row itself or null; writing to that row changes the cache.
		/// </summary>
		public DataRow GetRow(int id)
		{
			lock (_dataLock)
			{
			Load();

            if (_dataIndex.ContainsKey(id))
            {
                return _dataIndex[id];
            }

            return null;
			}
		}

        /// <summary>
        /// Finds the cached row for a board and user, checking the passed list first; returns null
        /// if neither list has it.
        /// </summary>
        public DataRow GetRow(int boardID, int userID)
        {
            lock (_dataLock)
            {
            Load();

            DataRow row = null;

            if (_passedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _passedBoardDataIndex[boardID].Count; i++)
                {
                    row = _passedBoardDataIndex[boardID].Values[i];
                    if ((int)row["UserID"] == userID)
                    {
                        return row;
                    }
                }
            }

            if (_noPassedBoardDataIndex.ContainsKey(boardID))
            {
                for (int i = 0; i < _noPassedBoardDataIndex[boardID].Count; i++)
                {
                    row = _noPassedBoardDataIndex[boardID].Values[i];
                    if ((int)row["UserID"] == userID)
                    {
                        return row;
                    }
                }
            }

            return null;
            }
        }

        /// <summary>
        /// Returns one page of a board's passed or not-passed members, or null when the board has
        /// no such list or the list is empty.
        /// </summary>
        public DataPaging GetPaging(int boardID, bool isPassed, string order, int pageSize, int pageNo)
        {
            lock (_dataLock)
            {
            Load();
            
            //截取链表。
            SortedList<int, DataRow> list = null;
            if (isPassed)
            {
                if (_passedBoardDataIndex.ContainsKey(boardID))
                {
                    list = _passedBoardDataIndex[boardID];
                    if (list.Count == 0) { return null; }
                }
                else { return null; }
            }
            else
            {
                if (_noPassedBoardDataIndex.ContainsKey(boardID))
                {
                    list = _noPassedBoardDataIndex[boardID];
                    if (list.Count == 0) { return null; }
                }
                else { return null; }
            }

            //默认按 ID 升序排列。
            if (string.IsNullOrEmpty(order) || order == "ID asc" || order == "ID")
            {
                // Ascending ID order pages directly over the SortedList, whose Values already run
                // in ascending ID.
                DataPaging paging = new DataPaging();

                // A page size of 0 falls back to 10.
                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                paging.PageSize = pageSize;

                paging.RowsCount = list.Count;

                // Rounded up: 25 rows at page size 10 give 2 full pages plus 1 for the remainder,
                // so PageCount is 3.
                paging.PageCount = paging.RowsCount / pageSize;

                if (paging.RowsCount % pageSize > 0)
                {
                    paging.PageCount++;
                }

                // A pageNo of 0 or one past the end selects the last page; a negative pageNo picks
                // a random page when there are several pages, and page 1 otherwise.
                if (pageNo == 0 || pageNo > paging.PageCount)
                {
                    pageNo = paging.PageCount;
                }
                else if (pageNo < 0)
                {
                    if (paging.PageCount > 1)
                    {
                        pageNo = LordaTor.Random.Next(1, paging.PageCount + 1);
                    }
                    else
                    {
                        pageNo = 1;
                    }
                }

                paging.PageNo = pageNo;

                // Clone copies only the schema, and rows are added from ItemArray values, so the
                // page is detached from the cache.
                paging.Value = _data.Clone();

                // For page 3 of 25 rows at size 10, start is 20 and end is 30, which is clamped to
                // 25, giving indexes 20 to 24.
                int start = pageSize * (pageNo - 1);
                int end = start + pageSize;
                if (end > paging.RowsCount)
                {
                    end = paging.RowsCount;
                }

                for (int i = start; i < end; i++)
                {
                    paging.Value.Rows.Add(list.Values[i].ItemArray);
                }

                // A PrevPageNo or NextPageNo of 0 means there is no such page.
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

            //按 ID 降序排序。
            if (order == "ID desc")
            {
                // Descending order reads the same ascending list from the back.
                DataPaging paging = new DataPaging();

                if (pageSize == 0)
                {
                    pageSize = 10;
                }
                paging.PageSize = pageSize;

                paging.RowsCount = list.Count;

                paging.PageCount = paging.RowsCount / pageSize;

                if (paging.RowsCount % pageSize > 0)
                {
                    paging.PageCount++;
                }

                if (pageNo == 0 || pageNo > paging.PageCount)
                {
                    pageNo = paging.PageCount;
                }
                else if (pageNo < 0)
                {
                    if (paging.PageCount > 1)
                    {
                        pageNo = LordaTor.Random.Next(1, paging.PageCount + 1);
                    }
                    else
                    {
                        pageNo = 1;
                    }
                }

                paging.PageNo = pageNo;

                paging.Value = _data.Clone();

                // For page 1 of 25 rows at size 10, start is 24 and end is 14, giving indexes 24
                // down to 15; page 3 starts at 4 with end clamped to -1, giving indexes 4 down to
                // 0.
                int start = paging.RowsCount - 1 - pageSize * (pageNo - 1);
                int end = start - pageSize;
                if (end < -1)
                {
                    end = -1;
                }
                for (int i = start; i > end; i--)
                {
                    paging.Value.Rows.Add(list.Values[i].ItemArray);
                }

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
                // Any other order goes to DataTableTool.SelectPaging over the whole cached table,
                // filtered by board and by isPassed, which is written as True or False.
                return DataTableTool.SelectPaging(_data, "BoardID=" + boardID + " and " + "IsPassed=" + isPassed, order, pageSize, pageNo);
            }
            }
        }

		#endregion
	}
}
