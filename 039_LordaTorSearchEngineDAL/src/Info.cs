/*
 * Keeps a process-wide copy of each Info row's ID with its lowercased title and content. Approved
 * rows are held in query order, both overall and grouped by province and city, and all other rows
 * sit in a map keyed by ID. Paging and keyword search run over these arrays, and only the IDs on
 * the requested page are sent to the database to fetch display columns. Load fills the static
 * caches once under one shared lock, ReLoad rebuilds them, and the paging methods call ReLoad
 * themselves when the table returns fewer rows than the cache expected. Keyword paging keeps ring
 * caches that remember each keyword's match count and its first and last match positions, so later
 * pages can scan from the nearer end. Write methods change only the table, apart from Add, which
 * also records the new row in the map; each instance keeps its own connection, optionally tied to
 * a transaction ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using LordaTor.DBUtility;
using LordaTor.SearchEngine.DAL.Model;

namespace LordaTor.SearchEngine.DAL
{
    /// <summary>
    /// 数据库访问类。
    /// </summary>		
    public class Info
    {
        /// <summary>
        /// Set only after Load's query completes without throwing, even when it returns no table.
        /// It is read outside the lock as a fast check and read again inside the lock; ReLoad
        /// clears it to force a rebuild.
        /// </summary>
        private static bool _isDataLoaded = false;
        /// <summary>
        /// One static lock guards every static cache below. A thread can re-enter its own lock, so
        /// ReLoad can call Load, and GetPaging can call ReLoad and GetSearchCache while it already
        /// holds the lock.
        /// </summary>
        private static object _dataLock = new object();
        /// <summary>
        /// Holds the rows Load found not approved, keyed by ID, plus every row Add inserts whatever
        /// its approval. Exists(content, title) scans it, and SortedList.Add throws on a duplicate
        /// ID.
        /// </summary>
        private static SortedList<int, Model.Info> _data = new SortedList<int, Model.Info>();//数据
        /// <summary>
        /// Approved rows in Load's query order, or null when no row was approved. Paging treats a
        /// position in this array as a row's rank, and the keyword caches store positions into it.
        /// </summary>
        private static Model.Info[] _passedData;
        /// <summary>
        /// Has 30 slots indexed by province ID minus one. A slot stays null when that province has
        /// no approved row, and every slot stays null when the first loaded row has province 0.
        /// </summary>
        private static Model.Info[][] _passedProvinceData;
        /// <summary>
        /// Has 371 slots indexed by city ID minus one. A city gets rows only from approved rows
        /// whose province is also above 0.
        /// </summary>
        private static Model.Info[][] _passedCityData;

        /// <summary>
        /// Holds 1000 remembered keyword searches over _passedData, handed out by GetSearchCache.
        /// The entries store positions into the current arrays, so ReLoad and Load discard them
        /// whenever the arrays are replaced.
        /// </summary>
        private static Model.SearchKeyword[] _searchCache;
        /// <summary>
        /// Per-province search caches, indexed like _passedProvinceData; each slot's 500-entry
        /// array is created on that province's first keyword search.
        /// </summary>
        private static Model.SearchKeyword[][] _provinceSearchCache;
        /// <summary>
        /// Per-city search caches, indexed like _passedCityData and created lazily per city in the
        /// same way.
        /// </summary>
        private static Model.SearchKeyword[][] _citySearchCache;

        /// <summary>
        /// A value of 0 means no transaction; any other value is passed to the connection pool with
        /// the connection name.
        /// </summary>
        private int _transactionID = 0;
        /// <summary>
        /// Fetched on first use and then reused by every call on this instance; the static caches,
        /// by contrast, are shared across instances.
        /// </summary>
        private Connection _connection = null;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public Info() { }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public Info(int transactionID)
        {
            // A non-zero value makes GetConnection use the pool overload that takes this ID.
            _transactionID = transactionID;
        }

        /// <summary>
        /// Returns this instance's cached connection. On the first call it asks the pool for the
        /// named connection, adding the transaction ID only when that ID is non-zero.
        /// </summary>
        private Connection GetConnection()
        {
            if (_connection == null)
            {
                if (_transactionID == 0)
                {
                    _connection = ConnectionPool.GetConnection("hailisearchengine");
                }
                else
                {
                    _connection = ConnectionPool.GetConnection("hailisearchengine", _transactionID);
                }
            }

            return _connection;
        }

        /// <summary>
        /// Builds every row cache in two passes over one query result. The unlocked flag test skips
        /// the lock once loading is done, and the second test inside the lock stops a thread that
        /// waited on the lock from loading a second time.
        /// </summary>
        private void Load()
        {
            if (!_isDataLoaded)
            {
                lock (_dataLock)
                {
                    if (!_isDataLoaded)
                    {
                        // Forces a full garbage collection before the table is read; the finally
                        // block does the same afterward, whether or not loading succeeded.
                        GC.Collect();
                        DataTable dt = null;
                        try
                        {
                            Connection conn = GetConnection();
                            // Reads only the columns the cache needs, sorted by TopNumber
                            // ascending, then CreateDate descending, then ID descending. That
                            // order becomes the order of _passedData and of every page, and GetTop
                            // sorts by the same keys.
                            string sql = SqlString.SelectTop(conn.Type, "Info", "CityID,Content,ID,IsPassed,ProvinceID,Title", null, "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");
                            // If the query returns no table, every cache is left as it was and the
                            // method still marks the data as loaded.
                            dt = conn.SelectTop(sql);
                            if (dt != null)
                            {
                                int count = dt.Rows.Count;

                                // Sized for every row first; after the second pass it is trimmed
                                // to the number of approved rows.
                                _passedData = new Model.Info[count];
                                _passedProvinceData = new Model.Info[30][];
                                _passedCityData = new Model.Info[371][];

                                // New, empty search caches are created on every load, because old
                                // entries would point at positions in arrays that no longer exist.
                                _searchCache = new Model.SearchKeyword[1000];
                                _provinceSearchCache = new Model.SearchKeyword[30][];
                                _citySearchCache = new Model.SearchKeyword[371][];

                                byte provinceID = 0;
                                short cityID = 0;
                                int[] provinceCount = new int[30];
                                int[] cityCount = new int[371];
                                bool isProvince = true;
                                // Province grouping is on or off for the whole load, decided by
                                // the first row alone. ToByte yields 0 to 255, so the test only
                                // catches a ProvinceID of 0; when grouping is off the group arrays
                                // stay all null and province and city paging return null.
                                if (count > 0 && System.Convert.ToByte(dt.Rows[0]["ProvinceID"]) <= 0)
                                {
                                    isProvince = false;
                                }
                                if (isProvince)
                                {
                                    // The first pass only counts approved rows per province and
                                    // city, so each group's array can be allocated at its exact
                                    // size. A city is counted only when its row also has a
                                    // province above 0.
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        provinceID = System.Convert.ToByte(dt.Rows[i]["ProvinceID"]);
                                        if (provinceID > 0 && Convert.ToBool(dt.Rows[i]["IsPassed"]))
                                        {
                                            // Province IDs must lie in 1 to 30 and city IDs in 1
                                            // to 371, since ID minus one is the array index. For
                                            // example, province 1 goes to slot 0.
                                            provinceCount[provinceID - 1] += 1;
                                            cityID = System.Convert.ToInt16(dt.Rows[i]["CityID"]);
                                            if (cityID > 0)
                                            {
                                                cityCount[cityID - 1] += 1;
                                            }
                                        }
                                    }
                                    for (int i = 0; i < 30; i++)
                                    {
                                        if (provinceCount[i] > 0)
                                        {
                                            _passedProvinceData[i] = new Model.Info[provinceCount[i]];
                                        }

                                        // Each counter is reset to 0 after its array is allocated,
                                        // so the second pass can reuse it as the next free write
                                        // position in that group.
                                        provinceCount[i] = 0;
                                    }
                                    for (int i = 0; i < 371; i++)
                                    {
                                        if (cityCount[i] > 0)
                                        {
                                            _passedCityData[i] = new Model.Info[cityCount[i]];
                                        }
                                        
                                        // Same reset for cities. A city with no approved row keeps
                                        // a null slot, which city paging reads as "no data".
                                        cityCount[i] = 0;
                                    }
                                }

                                // Second pass over every row. Approved rows go into _passedData
                                // and their groups; all other rows go into _data.
                                int passedCount = 0;
                                for (int i = 0; i < count; i++)
                                {
                                    Model.Info info = new Model.Info();
                                    info.ID = System.Convert.ToInt32(dt.Rows[i]["ID"]);
                                    // Title and content are lowercased here so keyword matching
                                    // can compare them with a lowercased keyword. DBNull.ToString
                                    // returns an empty string, so a loaded content or title is
                                    // never null.
                                    info.Content = dt.Rows[i]["Content"].ToString().ToLower();
                                    info.Title = dt.Rows[i]["Title"].ToString().ToLower();

                                    if (Convert.ToBool(dt.Rows[i]["IsPassed"]))
                                    {
                                        // Approved rows fill _passedData from index 0 in query
                                        // order, so passedCount ends as the number of approved
                                        // rows.
                                        _passedData[passedCount] = info;
                                        
                                        if (isProvince)
                                        {
                                            provinceID = System.Convert.ToByte(dt.Rows[i]["ProvinceID"]);
                                            if (provinceID > 0)
                                            {
                                                // The counter now acts as the write position. For
                                                // example, the third approved row of province 5
                                                // lands in _passedProvinceData[4][2], and the
                                                // counter for slot 4 becomes 3.
                                                _passedProvinceData[provinceID - 1][provinceCount[provinceID - 1]] = info;
                                                provinceCount[provinceID - 1]++;

                                                cityID = System.Convert.ToInt16(dt.Rows[i]["CityID"]);
                                                if (cityID > 0)
                                                {
                                                    // A row is placed in a city only inside the province
                                                    // branch, matching the first pass, which counted a
                                                    // city only when its province was above 0.
                                                    _passedCityData[cityID - 1][cityCount[cityID - 1]] = info;
                                                    cityCount[cityID - 1] += 1;
                                                }
                                            }
                                        }

                                        passedCount++;
                                    }
                                    else
                                    {
                                        // A repeated ID here makes SortedList.Add throw. The flag
                                        // assignment below is then skipped, so the next call tries
                                        // the whole load again.
                                        _data.Add(info.ID, info);
                                    }
                                }
                                // The approved list keeps only the approved rows, and is null
                                // when none is approved, as for an empty table.
                                Array.Resize(ref _passedData, passedCount);
                                // Array.Resize above cannot produce null, so the zero case is set
                                // to null explicitly; every paging method tests _passedData for
                                // null rather than for length.
                                if (passedCount == 0)
                                {
                                    _passedData = null;
                                }

                                // Nulled after disposal so the finally block does not dispose it
                                // twice; the finally block covers the path where an exception
                                // leaves the table undisposed.
                                dt.Dispose();
                                dt = null;
                            }
                        }
                        finally
                        {
                            if (dt != null)
                            {
                                dt.Dispose();
                                dt = null;
                            }
                            GC.Collect();
                        }

                        // Reached only when the try block finished without throwing.
                        _isDataLoaded = true;
                    }
                }
            }
        }

        /// <summary>
        /// 重新加载。
        /// </summary>
        public void ReLoad()
        {
            // Holds the lock for the whole rebuild, including the one-second pause, so every other
            // cache reader and writer waits until the new data is in place.
            lock (_dataLock)
            {
                // The flag is cleared first so that the nested Load call, which re-enters this
                // same lock, actually runs the query instead of returning at once.
                _isDataLoaded = false;
                Thread.Sleep(1000);

                _data.Clear();
                _passedData = null;
                _passedProvinceData = null;
                _passedCityData = null;

                // Search caches are dropped together with the arrays, because their begin and end
                // indexes only make sense for the arrays they were built from.
                _searchCache = null;
                _provinceSearchCache = null;
                _citySearchCache = null;

                Load();
            }
        }

        #region 数据载入

        #region ADD
        /// <summary>
        /// 数据载入：增加 。
        /// </summary>
        public void Add(string additional, string author, short cityID, string content, DateTime createDate, string imageUrl, bool isPassed, string linkUrl, byte provinceID, string title, int topNumber)
        {
            // Load runs before anything else because Load itself adds each unapproved table row to
            // _data with SortedList.Add. An entry added here before the first load could collide
            // with the same ID coming from the table.
            Load();

            Connection conn = GetConnection();
            string[] fieldNames = { "Additional", "Author", "CityID", "Content", "CreateDate", "ImageUrl", "IsPassed", "LinkUrl", "ProvinceID", "Title", "TopNumber" };
            string[] fieldValues = {FieldValue.String(conn.Type, additional), FieldValue.String(conn.Type, author), FieldValue.Int(conn.Type, cityID), FieldValue.String(conn.Type, content), FieldValue.DateTime(conn.Type, createDate), FieldValue.String(conn.Type, imageUrl), FieldValue.Bool(conn.Type, isPassed), FieldValue.String(conn.Type, linkUrl), FieldValue.Int(conn.Type, provinceID), FieldValue.String(conn.Type, title), FieldValue.Int(conn.Type, topNumber)};
            string sql = SqlString.Insert(conn.Type, "Info", fieldNames, fieldValues);
            conn.Insert(sql);

            // Reads back the new row's ID as the highest ID among rows with this LinkUrl; if the
            // link appears more than once, the highest ID wins.
            sql = SqlString.SelectValue(conn.Type, "Info", "ID", "LinkUrl=" + FieldValue.String(conn.Type, linkUrl), "ID desc", "ID");
            Model.Info info = new Model.Info();
            info.ID = conn.SelectInt(sql);
            // A null content stays null in the cache entry. Title has no such guard, so it must
            // not be null here.
            if (content != null)
            {
                info.Content = content.ToLower();
            }
            info.Title = title.ToLower();
            // The entry goes into _data whatever isPassed is, so Exists(content, title) sees it at
            // once. The approved arrays and every paging method pick the row up only after a
            // ReLoad.
            lock (_dataLock)
            _data.Add(info.ID, info);
        }
        #endregion

        #region Dec
        /// <summary>
        /// 数据载入：减少 。
        /// </summary>
        public int DecTopNumber(int id)
        {
            Connection conn = GetConnection();
            string[] fieldNames = { "TopNumber" };
            // The value is a raw SQL expression rather than a FieldValue literal, so the database
            // computes the new value from each row's current TopNumber. The cache is untouched, so
            // the page order changes only after a ReLoad.
            string[] fieldValues = { "TopNumber-1" };
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(sql);
        }

        /// <summary>
        /// 数据载入：减少 。
        /// </summary>
        public int DecTopNumber(int beginTopNumber, int endTopNumber)
        {
            Connection conn = GetConnection();
            string[] fieldNames = { "TopNumber" };
            string[] fieldValues = { "TopNumber-1" };
            // Both bounds are inclusive. For example, begin 3 and end 5 turn TopNumbers 3, 4 and 5
            // into 2, 3 and 4, while rows outside the range keep theirs.
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "TopNumber<=" + FieldValue.Int(conn.Type, endTopNumber) + " and TopNumber>=" + FieldValue.Int(conn.Type, beginTopNumber));

            return conn.Update(sql);
        }

        #endregion

        #region INC
        /// <summary>
        /// 数据载入：增加 。
        /// </summary>
        public int IncTopNumber(int id)
        {
            Connection conn = GetConnection();
            string[] fieldNames = { "TopNumber" };
            string[] fieldValues = { "TopNumber+1" };
            // Same raw-expression update as DecTopNumber, applied to one row; the return value is
            // whatever conn.Update reports.
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(sql);
        }

        #endregion

        #region UPDATE
        /// <summary>
        /// 数据载入：修改 。
        /// </summary>
        public int Update(int id, string additional, string author, short cityID, string content, DateTime createDate, string imageUrl, string linkUrl, byte provinceID, string title)
        {
            // Load is called, but the cached title and content of this ID stay as they were until
            // the next ReLoad. IsPassed and TopNumber are not among the columns written.
            Load();

            Connection conn = GetConnection();
            string[] fieldNames = { "Additional", "Author", "CityID", "Content", "CreateDate", "ImageUrl", "LinkUrl", "ProvinceID", "Title" };
            string[] fieldValues = { FieldValue.String(conn.Type, additional), FieldValue.String(conn.Type, author), FieldValue.Int(conn.Type, cityID), FieldValue.String(conn.Type, content), FieldValue.DateTime(conn.Type, createDate), FieldValue.String(conn.Type, imageUrl), FieldValue.String(conn.Type, linkUrl), FieldValue.Int(conn.Type, provinceID), FieldValue.String(conn.Type, title) };
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(sql);
        }

        /// <summary>
        /// 数据载入：修改 。
        /// </summary>
        public int UpdateAuthor(string author,string newAuthor, int cityID)
        {
            Load();

            Connection conn = GetConnection();
            string[] fieldNames = { "Author" };
            string[] fieldValues = { FieldValue.String(conn.Type, newAuthor) };
            // Only rows matching both the city and the old author are renamed; the same author in
            // another city keeps the old name.
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "CityID=" + FieldValue.Int(conn.Type, cityID) + " and Author=" + FieldValue.String(conn.Type, author));

            return conn.Update(sql);
        }

        /// <summary>
        /// 数据载入：修改 。
        /// </summary>
        public int UpdateIsPassed(int id, bool isPassed)
        {
            Connection conn = GetConnection();
            string[] fieldNames = { "IsPassed" };
            string[] fieldValues = { FieldValue.Bool(conn.Type, isPassed) };
            // Approval changes only the table. The row moves between _data and the approved arrays
            // only when a ReLoad rebuilds them.
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(sql);
        }

        /// <summary>
        /// 数据载入：修改 。
        /// </summary>
        public int UpdateIsPassed(int[] ids, bool isPassed)
        {
            Connection conn = GetConnection();
            string[] fieldNames = { "IsPassed" };
            string[] fieldValues = { FieldValue.Bool(conn.Type, isPassed) };
            // FieldValue.Ints renders the ID list placed inside the IN clause, so every listed row
            // gets the same approval value.
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Update(sql);
        }

        /// <summary>
        /// 数据载入：修改 。
        /// </summary>
        public int UpdateTopNumber(int id, int topNumber)
        {
            Connection conn = GetConnection();
            string[] fieldNames = { "TopNumber" };
            // Writes an absolute value, unlike IncTopNumber and DecTopNumber, which shift the
            // current value by one.
            string[] fieldValues = { FieldValue.Int(conn.Type, topNumber) };
            string sql = SqlString.Update(conn.Type, "Info", fieldNames, fieldValues, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(sql);
        }
        #endregion

        #region DELETE

        /// <summary>
        /// 数据载入：删除。
        /// </summary>
        public int Delete(int id)
        {
            Load();

            Connection conn = GetConnection();
            // The row is removed from the table only, and its ID stays in the cache until ReLoad.
            // Paging detects this when GetTop returns fewer rows than requested, and then reloads.
            string sql = SqlString.Delete(conn.Type, "Info", "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Delete(sql);
        }

        /// <summary>
        /// 数据载入：删除。
        /// </summary>
        public int Delete(int[] ids)
        {
            Load();

            Connection conn = GetConnection();
            // Deletes every listed ID in one statement; the cache is left as it was, as with the
            // single-ID overload.
            string sql = SqlString.Delete(conn.Type, "Info", "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Delete(sql);
        }

        /// <summary>
        /// 数据载入：删除。
        /// </summary>
        public int DeleteBefore(string author, DateTime before, short cityID, byte provinceID)
        {
            Load();

            Connection conn = GetConnection();
            // All four conditions must hold. CreateDate must be strictly earlier than the given
            // time, so a row created exactly at that time is kept.
            string sql = SqlString.Delete(conn.Type, "Info", "CityID=" + FieldValue.Int(conn.Type, cityID) + " and ProvinceID=" + FieldValue.Int(conn.Type, provinceID) + " and CreateDate<" + FieldValue.DateTime(conn.Type, before) + " and Author=" + FieldValue.String(conn.Type, author));

            return conn.Delete(sql);
        }

        /// <summary>
        /// 数据载入：删除。
        /// </summary>
        public int DeleteByAuthor(string author)
        {
            Load();

            Connection conn = GetConnection();
            string sql = SqlString.Delete(conn.Type, "Info", "Author=" + FieldValue.String(conn.Type, author));

            return conn.Delete(sql);
        }

        #endregion

        #region EXISTS

        /// <summary>
        /// 数据载入：数据是否存在。
        /// </summary>
        public bool Exists(string linkUrl)
        {
            Load();

            Connection conn = GetConnection();
            // Asks the table rather than the cache, so rows added by other processes are seen; any
            // row with exactly this link counts.
            string sql = SqlString.SelectValue(conn.Type, "Info", "LinkUrl", "LinkUrl=" + FieldValue.String(conn.Type, linkUrl), "", "ID");
            if (conn.SelectObject(sql) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 数据载入：相似标题是否存在。
        /// </summary>
        public bool Exists(string content, string title)
        {
            // Near-duplicate test run only against the cache: a stored row is similar when its
            // lowercased title equals this title and its content passes the short prefix test
            // below.
            Load();

            // The lock is held across both scans, so ReLoad cannot swap the arrays in the middle
            // of the check.
            lock (_dataLock)
            {
            int count = _data.Count;
            // With nothing cached, the method returns false without touching either argument.
            if (count > 0 || _passedData != null)
            {
                // Both inputs are lowercased to match the cached text. Content may be null, but
                // title is required whenever anything is cached.
                content = content?.ToLower();
                title = title.ToLower();

                for (int i = 0; i < count; i++)
                {
                    if (_data.Values[i].Title == title)
                    {
                        // An empty or null given content matches only a stored row whose content
                        // is also empty.
                        if (string.IsNullOrEmpty(content))
                        {
                            if (string.IsNullOrEmpty(_data.Values[i].Content))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_data.Values[i].Content))
                            {
                                // The compared length is the smallest of 10, the stored length and
                                // the given length. For example, a 15-character stored text and a
                                // 7-character given text compare their first 7 characters; two
                                // texts of 10 or more characters compare their first 10.
                                int len = 10;
                                if (_data.Values[i].Content.Length > content.Length)
                                {
                                    if (content.Length < 10)
                                    {
                                        len = content.Length;
                                    }
                                }
                                else
                                {
                                    if (_data.Values[i].Content.Length < 10)
                                    {
                                        len = _data.Values[i].Content.Length;
                                    }
                                }

                                // With the shorter text fully inside the compared length, the rule
                                // holds when the shorter text is a prefix of the longer one.
                                if (_data.Values[i].Content.Substring(0, len) == content.Substring(0, len))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                // The same title and prefix rule is then applied to the approved rows.
                if (_passedData != null)
                {
                    count = _passedData.Length;
                    for (int i = 0; i < count; i++)
                    {
                        if (_passedData[i].Title == title)
                        {
                            if (string.IsNullOrEmpty(content))
                            {
                                // Content in _passedData comes only from Load, where DBNull
                                // becomes an empty string, so this test compares against the empty
                                // string directly.
                                if (_passedData[i].Content == "")
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(_passedData[i].Content))
                                {
                                    int len = 10;
                                    if (_passedData[i].Content.Length > content.Length)
                                    {
                                        if (content.Length < 10)
                                        {
                                            len = content.Length;
                                        }
                                    }
                                    else
                                    {
                                        if (_passedData[i].Content.Length < 10)
                                        {
                                            len = _passedData[i].Content.Length;
                                        }
                                    }

                                    if (_passedData[i].Content.Substring(0, len) == content.Substring(0, len))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
            }

            return false;
        }

        /// <summary>
        /// 数据载入：是否存在不大于指定编码序号的数据。
        /// </summary>
        public bool ExistsTopNumber(int maxTopNumber)
        {
            Load();

            Connection conn = GetConnection();
            // True when any row in the table has a TopNumber at or below the given bound; the
            // cache is not consulted.
            string sql = SqlString.SelectValue(conn.Type, "Info", "ID", "TopNumber<=" + FieldValue.Int(conn.Type, maxTopNumber), "", "ID");
            if (conn.SelectObject(sql) != null)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region GET

        /// <summary>
        /// 数据载入：获取ID。
        /// </summary>
        public int GetID(int topNumber)
        {
            Load();

            Connection conn = GetConnection();
            // Reads from the table, not the cache, so TopNumber changes made since the last load
            // are reflected.
            string sql = SqlString.SelectValue(conn.Type, "Info", "ID", "TopNumber=" + FieldValue.Int(conn.Type, topNumber), "", "ID");

            return conn.SelectInt(sql);
        }

        /// <summary>
        /// 数据载入：获取链接地址。
        /// </summary>
        public string GetLinkUrl(int id)
        {
            Load();

            Connection conn = GetConnection();
            string sql = SqlString.SelectValue(conn.Type, "Info", "LinkUrl", "ID=" + FieldValue.Int(conn.Type, id), "", "ID");

            return conn.SelectString(sql);
        }

        /// <summary>
        /// 数据载入：获取最大编码序号。
        /// </summary>
        public int GetMaxTopNumber(int maxTopNumber)
        {
            Load();

            Connection conn = GetConnection();
            // Sorting descending and taking the first value gives the largest TopNumber not above
            // the bound. For example, TopNumbers 1, 4 and 9 with a bound of 6 give 4.
            string sql = SqlString.SelectValue(conn.Type, "Info", "TopNumber", "TopNumber<=" + FieldValue.Int(conn.Type, maxTopNumber), "TopNumber desc", "ID");

            return conn.SelectInt(sql);
        }

        /// <summary>
        /// 数据载入：获取标题列表。
        /// </summary>
        public DataTable GetTopTitle()
        {
            Load();

            Connection conn = GetConnection();
            // Selects ID and Title with an empty filter and an empty sort, so the row order is
            // whatever the database returns.
            string sql = SqlString.SelectTop(conn.Type, "Info", "ID,Title", "", "", false, 0, "ID");
            
            return conn.SelectTop(sql);
        }

        /// <summary>
        /// Fetches the display columns for a comma-separated ID list. The list goes into the IN
        /// clause as it is, and callers build it only from the integer IDs of cached rows.
        /// </summary>
        private DataTable GetTop(string ids)
        {
            Load();

            Connection conn = GetConnection();
            // The ORDER BY uses Load's sort keys, so rows come back in cache order no matter the
            // order in which the IDs were gathered.
            string sql = SqlString.SelectTop(conn.Type, "Info", "Additional,Author,CityID,Content,CreateDate,ImageUrl,LinkUrl,Title", "ID in(" + ids + ")", "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");

            return conn.SelectTop(sql);
        }
        

        /// <summary>
        /// 数据载入：获取编码序号。
        /// </summary>
        public int GetTopNumber(int id)
        {
            Load();

            Connection conn = GetConnection();
            // Reads the current value from the table, so it reflects IncTopNumber and DecTopNumber
            // calls that the cache has not seen yet.
            string sql = SqlString.SelectValue(conn.Type, "Info", "TopNumber", "ID=" + FieldValue.Int(conn.Type, id), "", "ID");

            return conn.SelectInt(sql);
        }

        /// <summary>
        /// 数据载入：分页读取。
        /// </summary>
        public DataPaging GetPaging(int pageSize, int pageNo)
        {
            // Pages through all approved rows and returns null when none were loaded; the page is
            // taken from cache positions and only its IDs are fetched from the table.
            Load();
            // This lock covers the whole body, including the nested ReLoad and the recursive
            // retry; both re-enter the lock on the same thread.
            lock (_dataLock)
            if (_passedData != null)
            {
                DataPaging p = new DataPaging();
                p.PageSize = pageSize;
                p.PageNo = pageNo;
                // A page number of 0 or less becomes 1, and a page size of 0 or less becomes 10.
                if (p.PageNo <= 0)
                {
                    p.PageNo = 1;
                }
                if (p.PageSize <= 0)
                {
                    p.PageSize = 10;
                }

                p.RowsCount = _passedData.Length;
                // The page count is the row count divided by page size, rounded up. For example,
                // 23 rows with size 10 give 2 full pages and a remainder of 3, so 3 pages.
                p.PageCount = p.RowsCount / p.PageSize;
                if (p.RowsCount % p.PageSize > 0)
                {
                    p.PageCount++;
                }
                // A page number past the end is clamped to the last page. For example, page 5 of 3
                // becomes page 3.
                if (p.PageNo > p.PageCount)
                {
                    p.PageNo = p.PageCount;
                }

                // A previous or next value of 0 means there is no such page.
                if (p.PageNo == 1)
                {
                    p.PrevPageNo = 0;
                }
                else
                {
                    p.PrevPageNo = p.PageNo - 1;
                }
                if (p.PageNo == p.PageCount)
                {
                    p.NextPageNo = 0;
                }
                else
                {
                    p.NextPageNo = p.PageNo + 1;
                }

                // Converts the page into array positions. Page 3 of 23 rows with size 10 gives
                // index 20 and stop 30, which is then cut to 23, so positions 20 to 22 are
                // fetched.
                int index = p.PageSize * (p.PageNo - 1);
                int stopIndex = index + p.PageSize;
                if (stopIndex > p.RowsCount)
                {
                    stopIndex = p.RowsCount;
                }
                // Builds the comma-separated ID list that GetTop places in its IN clause.
                string ids = null;
                for (int i = index; i < stopIndex; i++)
                {
                    if (ids == null)
                    {
                        ids = _passedData[i].ID.ToString();
                    }
                    else
                    {
                        ids = ids + "," + _passedData[i].ID.ToString();
                    }
                }
                p.Value = GetTop(ids);
                // No table at all from GetTop rebuilds the cache and tries again, passing the
                // caller's original page number.
                if (p.Value == null)
                {
                    ReLoad();
                    return GetPaging(p.PageSize, pageNo);
                }
                else if (p.PageNo != p.PageCount && p.Value.Rows.Count < p.PageSize - 2)
                {
                    // On a page that is not the last, more than two missing rows mean the cache
                    // lists IDs the table no longer returns. For size 10 that is fewer than 8
                    // rows, and sizes of 1 or 2 never trigger this; the result is dropped, the
                    // cache is rebuilt and the call is retried.
                    p.Dispose();
                    ReLoad();
                    return GetPaging(p.PageSize, pageNo);
                }

                return p;
            }

            return null;
        }

        


        /// <summary>
        /// 数据载入：分页读取。
        /// </summary>
        public DataPaging GetPaging(byte provinceID, int pageSize, int pageNo)
        {
            Load();

            // Byte arithmetic maps province IDs 1 to 30 onto indexes 0 to 29.
            byte provinceIndex = (byte)(provinceID - 1);
            // Returns null when province grouping was off at load or the province has no approved
            // rows; the rest works like the unfiltered overload but over that province's array.
            lock (_dataLock)
            if (_passedProvinceData != null && _passedProvinceData[provinceIndex] != null)
            {
                DataPaging d = new DataPaging();
                d.PageSize = pageSize;
                d.PageNo = pageNo;
                if (d.PageNo <= 0)
                {
                    d.PageNo = 1;
                }
                if (d.PageSize <= 0)
                {
                    d.PageSize = 10;
                }

                // The province array holds exactly that province's approved rows, so its length is
                // the row count.
                d.RowsCount = _passedProvinceData[provinceIndex].Length;
                d.PageCount = d.RowsCount / d.PageSize;
                if (d.RowsCount % d.PageSize > 0)
                {
                    d.PageCount++;
                }
                if (d.PageNo > d.PageCount)
                {
                    d.PageNo = d.PageCount;
                }

                if (d.PageNo == 1)
                {
                    d.PrevPageNo = 0;
                }
                else
                {
                    d.PrevPageNo = d.PageNo - 1;
                }
                if (d.PageNo == d.PageCount)
                {
                    d.NextPageNo = 0;
                }
                else
                {
                    d.NextPageNo = d.PageNo + 1;
                }

                int index = d.PageSize * (d.PageNo - 1);
                int stopIndex = index + d.PageSize;
                if (stopIndex > d.RowsCount)
                {
                    stopIndex = d.RowsCount;
                }
                string ids = null;
                for (int i = index; i < stopIndex; i++)
                {
                    if (ids == null)
                    {
                        ids = _passedProvinceData[provinceIndex][i].ID.ToString();
                    }
                    else
                    {
                        ids = ids + "," + _passedProvinceData[provinceIndex][i].ID.ToString();
                    }
                }
                // The same null-table and missing-row retry rules apply, and the retry passes
                // provinceID so the same province is paged again.
                d.Value = GetTop(ids);
                if (d.Value == null)
                {
                    ReLoad();
                    return GetPaging(provinceID, d.PageSize, pageNo);
                }
                else if (d.PageNo != d.PageCount && d.Value.Rows.Count < d.PageSize - 2)
                {
                    d.Dispose();
                    ReLoad();
                    return GetPaging(provinceID, d.PageSize, pageNo);
                }

                return d;
            }

            return null;
        }

        /// <summary>
        /// 数据载入：分页读取。
        /// </summary>
        public DataPaging GetPaging(short cityID, int pageSize, int pageNo)
        {
            Load();

            // Short arithmetic maps city IDs 1 to 371 onto indexes 0 to 370.
            short cityIndex = (short)(cityID - 1);
            // Returns null when the city array was never built or that city has no approved rows;
            // otherwise it pages exactly as the province overload does.
            lock (_dataLock)
            if (_passedCityData != null && _passedCityData[cityIndex] != null)
            {
                DataPaging d = new DataPaging();
                d.PageSize = pageSize;
                d.PageNo = pageNo;
                if (d.PageNo <= 0)
                {
                    d.PageNo = 1;
                }
                if (d.PageSize <= 0)
                {
                    d.PageSize = 10;
                }

                // The row count is the length of the city's array, which Load sized exactly.
                d.RowsCount = _passedCityData[cityIndex].Length;
                d.PageCount = d.RowsCount / d.PageSize;
                if (d.RowsCount % d.PageSize > 0)
                {
                    d.PageCount++;
                }
                if (d.PageNo > d.PageCount)
                {
                    d.PageNo = d.PageCount;
                }

                if (d.PageNo == 1)
                {
                    d.PrevPageNo = 0;
                }
                else
                {
                    d.PrevPageNo = d.PageNo - 1;
                }
                if (d.PageNo == d.PageCount)
                {
                    d.NextPageNo = 0;
                }
                else
                {
                    d.NextPageNo = d.PageNo + 1;
                }

                int index = d.PageSize * (d.PageNo - 1);
                int stopIndex = index + d.PageSize;
                if (stopIndex > d.RowsCount)
                {
                    stopIndex = d.RowsCount;
                }
                string ids = null;
                for (int i = index; i < stopIndex; i++)
                {
                    if (ids == null)
                    {
                        ids = _passedCityData[cityIndex][i].ID.ToString();
                    }
                    else
                    {
                        ids = ids + "," + _passedCityData[cityIndex][i].ID.ToString();
                    }
                }
                // The ID list is fetched and checked with the same reload-and-retry rules, keyed
                // by cityID.
                d.Value = GetTop(ids);
                if (d.Value == null)
                {
                    ReLoad();
                    return GetPaging(cityID, d.PageSize, pageNo);
                }
                else if (d.PageNo != d.PageCount && d.Value.Rows.Count < d.PageSize - 2)
                {
                    d.Dispose();
                    ReLoad();
                    return GetPaging(cityID, d.PageSize, pageNo);
                }

                return d;
            }

            return null;
        }

        /// <summary>
        /// 数据载入：分页读取。
        /// </summary>
        public DataPaging GetPaging(string keyword, int pageSize, int pageNo)
        {
            // A null keyword, or one that is blank after trimming, falls back to plain paging over
            // all approved rows.
            if (keyword == null)
            {
                return GetPaging(pageSize, pageNo);
            }
            keyword = keyword.Trim();
            if (keyword == "")
            {
                return GetPaging(pageSize, pageNo);
            }

            Load();
            lock (_dataLock)
            if (_passedData != null)
            {
                // Page inputs are normalised here as in plain paging, before they are used to
                // compute scan windows.
                if (pageNo <= 0)
                {
                    pageNo = 1;
                }
                if (pageSize <= 0)
                {
                    pageSize = 10;
                }

                DataPaging d = new DataPaging();
                string ids = null;
                int rowsCount = 0;

                // Lowercased because cached titles and contents are lowercase, and so that search
                // cache slots are keyed case-insensitively.
                keyword = keyword.ToLower();
                // A slot with a null keyword is unfilled, so a full scan is needed; a filled slot
                // already knows the total match count and the range of positions that hold
                // matches.
                SearchKeyword searchKeyword = GetSearchCache(keyword);
                if (searchKeyword.Keyword == null)
                {
                    // The slot is claimed for this keyword before scanning, so once the scan ends
                    // a later call with the same keyword finds it as a hit.
                    searchKeyword.Keyword = keyword;

                    // The page covers matches numbered index+1 to stopIndex. For example, page 2
                    // of size 10 covers the 11th to the 20th match, because rowsCount must be
                    // above 10 and below 21.
                    int index = pageSize * (pageNo - 1);
                    int stopIndex = index + pageSize;
                    int canStopIndex = stopIndex + 1;
                    int endIndex = 0;
                    int maxIndex = _passedData.Length;
                    // A full forward scan: it counts matches, remembers where the first and last
                    // ones are, and collects IDs only inside the page window.
                    for (int i = 0; i < maxIndex; i++)
                    {
                        if (Text.Contains(_passedData[i].Title, keyword) || Text.Contains(_passedData[i].Content, keyword))
                        {
                            rowsCount++;
                            if (rowsCount == 1)
                            {
                                // BeginIndex is the position of the first match, so later scans
                                // for this keyword can start there instead of at 0.
                                searchKeyword.BeginIndex = i;
                            }
                                
                            // endIndex follows the latest match; after the scan it is the position
                            // of the last match.
                            endIndex = i;

                            if (rowsCount > index && rowsCount < canStopIndex)
                            {
                                if (ids == null)
                                {
                                    ids = _passedData[i].ID.ToString();
                                }
                                else
                                {
                                    ids = ids + "," + _passedData[i].ID.ToString();
                                }

                                // Once the page is full, the rest of the array is counted without
                                // collecting IDs, so RowsCount and EndIndex still cover every
                                // match.
                                if (rowsCount == stopIndex)
                                {
                                    CountRemainingMatches(ref rowsCount, ref endIndex, keyword, i + 1, maxIndex);
                                    break;
                                }
                            }
                        }
                    }

                    // Stores the totals in the slot and clears IsBusy, so later calls with the
                    // same keyword reuse them instead of counting again.
                    searchKeyword.EndIndex = endIndex;
                    searchKeyword.RowsCount = rowsCount;
                    searchKeyword.IsBusy = false;
                    d.RowsCount = rowsCount;
                    d.PageCount = rowsCount / pageSize;
                    if (rowsCount % pageSize > 0)
                    {
                        d.PageCount++;
                    }
                    // When the page is past the end, the call repeats with the last page. That
                    // call finds this now-filled slot and takes the cached branch.
                    if (pageNo > d.PageCount)
                    {
                        return GetPaging(keyword, pageSize, d.PageCount);
                    }
                }
                else
                {
                    // Cached branch: totals come from the slot, and only the positions between
                    // BeginIndex and EndIndex are scanned.
                    d.RowsCount = searchKeyword.RowsCount;
                    d.PageCount = d.RowsCount / pageSize;
                    if (d.RowsCount % pageSize > 0)
                    {
                        d.PageCount++;
                    }
                    if (pageNo > d.PageCount)
                    {
                        pageNo = d.PageCount;
                    }

                    // Scans forward when the requested page ends within the first half of the
                    // matches, and backward from the last match otherwise. For example, with 23
                    // matches and size 10, page 1 scans forward because 20 is at most 23, and
                    // pages 2 and 3 scan backward.
                    if (pageSize * pageNo * 2 <= d.RowsCount)
                    {
                        int index = pageSize * (pageNo - 1);
                        int stopIndex = index + pageSize;
                        int canStopIndex = stopIndex + 1;
                        // The forward scan stops at EndIndex, since no match lies beyond it.
                        int maxIndex = searchKeyword.EndIndex + 1;

                        for (int i = searchKeyword.BeginIndex; i < maxIndex; i++)
                        {
                            if (Text.Contains(_passedData[i].Title, keyword) || Text.Contains(_passedData[i].Content, keyword))
                            {
                                rowsCount++;

                                if (rowsCount > index && rowsCount < canStopIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = _passedData[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids = ids + "," + _passedData[i].ID.ToString();
                                    }

                                    if (rowsCount == stopIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        int index;
                        int stopIndex;
                        // Backward windows are counted from the end. With 23 matches and size 10,
                        // the last page takes the first 3 matches from the end (23 minus 20), and
                        // page 2 takes matches 4 to 13 from the end, which are the 11th to the
                        // 20th from the start.
                        if (pageNo == d.PageCount)
                        {
                            index = 0;
                            stopIndex = d.RowsCount - pageSize * (d.PageCount - 1);
                        }
                        else
                        {
                            index = d.RowsCount - pageSize * pageNo;
                            stopIndex = index + pageSize;
                        }
                        int canStopIndex = stopIndex + 1;
                        int maxIndex = searchKeyword.BeginIndex - 1;

                        // IDs are gathered in reverse here, but GetTop sorts by Load's keys, so
                        // the returned rows come back in forward order.
                        for (int i = searchKeyword.EndIndex; i > maxIndex; i--)
                        {
                            if (Text.Contains(_passedData[i].Title, keyword) || Text.Contains(_passedData[i].Content, keyword))
                            {
                                rowsCount++;

                                if (rowsCount > index && rowsCount < canStopIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = _passedData[i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids = ids + "," + _passedData[i].ID.ToString();
                                    }

                                    if (rowsCount == stopIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // A search with no match leaves RowsCount at 0, and the method returns null
                // instead of an empty page.
                if (d.RowsCount > 0)
                {
                    d.PageSize = pageSize;
                    d.PageNo = pageNo;

                    if (pageNo == 1)
                    {
                        d.PrevPageNo = 0;
                    }
                    else
                    {
                        d.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == d.PageCount)
                    {
                        d.NextPageNo = 0;
                    }
                    else
                    {
                        d.NextPageNo = pageNo + 1;
                    }
                    // The fetched page goes through the same checks as plain paging: a null table
                    // or a short page that is not the last triggers ReLoad and a retry.
                    d.Value = GetTop(ids);
                    if (d.Value == null)
                    {
                        ReLoad();
                        return GetPaging(keyword, pageSize, pageNo);
                    }
                    else if (pageNo != d.PageCount && d.Value.Rows.Count < d.PageSize - 2)
                    {
                        d.Dispose();
                        ReLoad();
                        return GetPaging(keyword, pageSize, pageNo);
                    }

                    return d;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// 数据载入：分页读取。
        /// </summary>
        public DataPaging GetPaging(byte provinceID, string keyword, int pageSize, int pageNo)
        {
            // Same keyword paging as the global overload, run over one province's array, with its
            // own per-province search cache.
            if (keyword == null)
            {
                return GetPaging(provinceID, pageSize, pageNo);
            }
            keyword = keyword.Trim();
            if (keyword == "")
            {
                return GetPaging(provinceID, pageSize, pageNo);
            }

            Load();
            // The index is province ID minus one, as in plain province paging.
            byte provinceIndex = (byte)(provinceID - 1);
            // Null unless province grouping was on at load and this province has approved rows.
            lock (_dataLock)
            if (_passedProvinceData != null && _passedProvinceData[provinceIndex] != null)
            {
                if (pageNo <= 0)
                {
                    pageNo = 1;
                }
                if (pageSize <= 0)
                {
                    pageSize = 10;
                }

                DataPaging d = new DataPaging();
                string ids = null;
                int rowsCount = 0;

                keyword = keyword.ToLower();
                // The slot comes from this province's 500-entry cache, so the same keyword in two
                // provinces keeps separate counts and positions.
                SearchKeyword searchKeyword = GetSearchCache(provinceIndex, keyword);
                if (searchKeyword.Keyword == null)
                {
                    searchKeyword.Keyword = keyword;

                    int index = pageSize * (pageNo - 1);
                    int stopIndex = index + pageSize;
                    int canStopIndex = stopIndex + 1;
                    int endIndex = 0;
                    int maxIndex = _passedProvinceData[provinceIndex].Length;
                    for (int i = 0; i < maxIndex; i++)
                    {
                        if (Text.Contains(_passedProvinceData[provinceIndex][i].Title, keyword) || Text.Contains(_passedProvinceData[provinceIndex][i].Content, keyword))
                        {
                            rowsCount++;
                            if (rowsCount == 1)
                            {
                                searchKeyword.BeginIndex = i;
                            }

                            endIndex = i;

                            if (rowsCount > index && rowsCount < canStopIndex)
                            {
                                if (ids == null)
                                {
                                    ids = _passedProvinceData[provinceIndex][i].ID.ToString();
                                }
                                else
                                {
                                    ids = ids + "," + _passedProvinceData[provinceIndex][i].ID.ToString();
                                }

                                if (rowsCount == stopIndex)
                                {
                                    // Finishes counting within the province array only, so the
                                    // stored totals describe this province alone.
                                    CountRemainingMatches(ref rowsCount, ref endIndex, provinceIndex, keyword, i + 1, maxIndex);
                                    break;
                                }
                            }
                        }
                    }

                    searchKeyword.EndIndex = endIndex;
                    searchKeyword.RowsCount = rowsCount;
                    searchKeyword.IsBusy = false;
                    d.RowsCount = rowsCount;
                    d.PageCount = rowsCount / pageSize;
                    if (rowsCount % pageSize > 0)
                    {
                        d.PageCount++;
                    }
                    if (pageNo > d.PageCount)
                    {
                        // Repeats with the province's last page; that call finds the filled slot
                        // and uses the cached totals.
                        return GetPaging(provinceID, keyword, pageSize, d.PageCount);
                    }
                }
                else
                {
                    d.RowsCount = searchKeyword.RowsCount;
                    d.PageCount = d.RowsCount / pageSize;
                    if (d.RowsCount % pageSize > 0)
                    {
                        d.PageCount++;
                    }
                    if (pageNo > d.PageCount)
                    {
                        pageNo = d.PageCount;
                    }

                    // Chooses between a forward and a backward scan by the same half-way rule as
                    // the global overload, over this province's positions.
                    if (pageSize * pageNo * 2 <= d.RowsCount)
                    {
                        int index = pageSize * (pageNo - 1);
                        int stopIndex = index + pageSize;
                        int canStopIndex = stopIndex + 1;
                        int maxIndex = searchKeyword.EndIndex + 1;

                        for (int i = searchKeyword.BeginIndex; i < maxIndex; i++)
                        {
                            if (Text.Contains(_passedProvinceData[provinceIndex][i].Title, keyword) || Text.Contains(_passedProvinceData[provinceIndex][i].Content, keyword))
                            {
                                rowsCount++;

                                if (rowsCount > index && rowsCount < canStopIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = _passedProvinceData[provinceIndex][i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids = ids + "," + _passedProvinceData[provinceIndex][i].ID.ToString();
                                    }

                                    if (rowsCount == stopIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        int index;
                        int stopIndex;
                        if (pageNo == d.PageCount)
                        {
                            index = 0;
                            stopIndex = d.RowsCount - pageSize * (d.PageCount - 1);
                        }
                        else
                        {
                            index = d.RowsCount - pageSize * pageNo;
                            stopIndex = index + pageSize;
                        }
                        int canStopIndex = stopIndex + 1;
                        int maxIndex = searchKeyword.BeginIndex - 1;

                        // The backward scan from the last match, with IDs collected in reverse;
                        // GetTop restores the sort order.
                        for (int i = searchKeyword.EndIndex; i > maxIndex; i--)
                        {
                            if (Text.Contains(_passedProvinceData[provinceIndex][i].Title, keyword) || Text.Contains(_passedProvinceData[provinceIndex][i].Content, keyword))
                            {
                                rowsCount++;

                                if (rowsCount > index && rowsCount < canStopIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = _passedProvinceData[provinceIndex][i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids = ids + "," + _passedProvinceData[provinceIndex][i].ID.ToString();
                                    }

                                    if (rowsCount == stopIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (d.RowsCount > 0)
                {
                    d.PageSize = pageSize;
                    d.PageNo = pageNo;

                    if (pageNo == 1)
                    {
                        d.PrevPageNo = 0;
                    }
                    else
                    {
                        d.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == d.PageCount)
                    {
                        d.NextPageNo = 0;
                    }
                    else
                    {
                        d.NextPageNo = pageNo + 1;
                    }
                    d.Value = GetTop(ids);
                    if (d.Value == null)
                    {
                        ReLoad();
                        return GetPaging(provinceID, keyword, pageSize, pageNo);
                    }
                    else if (pageNo != d.PageCount && d.Value.Rows.Count < d.PageSize - 2)
                    {
                        d.Dispose();
                        ReLoad();
                        return GetPaging(provinceID, keyword, pageSize, pageNo);
                    }

                    return d;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// 数据载入：分页读取。
        /// </summary>
        public DataPaging GetPaging(short cityID, string keyword, int pageSize, int pageNo)
        {
            // City counterpart of keyword paging; a blank keyword falls back to plain city paging.
            if (keyword == null)
            {
                return GetPaging(cityID, pageSize, pageNo);
            }
            keyword = keyword.Trim();
            if (keyword == "")
            {
                return GetPaging(cityID, pageSize, pageNo);
            }

            Load();
            // The index is city ID minus one and must fall in 0 to 370.
            short cityIndex = (short)(cityID - 1);
            lock (_dataLock)
            if (_passedCityData != null && _passedCityData[cityIndex] != null)
            {
                if (pageNo <= 0)
                {
                    pageNo = 1;
                }
                if (pageSize <= 0)
                {
                    pageSize = 10;
                }

                DataPaging d = new DataPaging();
                string ids = null;
                int rowsCount = 0;
                
                keyword = keyword.ToLower();
                // Uses this city's own 500-entry search cache.
                SearchKeyword searchKeyword = GetSearchCache(cityIndex, keyword);
                if (searchKeyword.Keyword == null)
                {
                    searchKeyword.Keyword = keyword;

                    int index = pageSize * (pageNo - 1);
                    int stopIndex = index + pageSize;
                    int canStopIndex = stopIndex + 1;
                    int endIndex = 0;
                    int maxIndex = _passedCityData[cityIndex].Length;
                    for (int i = 0; i < maxIndex; i++)
                    {
                        if (Text.Contains(_passedCityData[cityIndex][i].Title, keyword) || Text.Contains(_passedCityData[cityIndex][i].Content, keyword))
                        {
                            rowsCount++;
                            if (rowsCount == 1)
                            {
                                searchKeyword.BeginIndex = i;
                            }

                            endIndex = i;

                            if (rowsCount > index && rowsCount < canStopIndex)
                            {
                                if (ids == null)
                                {
                                    ids = _passedCityData[cityIndex][i].ID.ToString();
                                }
                                else
                                {
                                    ids = ids + "," + _passedCityData[cityIndex][i].ID.ToString();
                                }

                                if (rowsCount == stopIndex)
                                {
                                    // Counts the remaining city matches so that RowsCount and
                                    // EndIndex cover the whole city array.
                                    CountRemainingMatches(ref rowsCount, ref endIndex, cityIndex, keyword, i + 1, maxIndex);
                                    break;
                                }
                            }
                        }
                    }

                    searchKeyword.EndIndex = endIndex;
                    searchKeyword.RowsCount = rowsCount;
                    searchKeyword.IsBusy = false;
                    d.RowsCount = rowsCount;
                    d.PageCount = rowsCount / pageSize;
                    if (rowsCount % pageSize > 0)
                    {
                        d.PageCount++;
                    }
                    if (pageNo > d.PageCount)
                    {
                        return GetPaging(cityID, keyword, pageSize, d.PageCount);
                    }
                }
                else
                {
                    d.RowsCount = searchKeyword.RowsCount;
                    d.PageCount = d.RowsCount / pageSize;
                    if (d.RowsCount % pageSize > 0)
                    {
                        d.PageCount++;
                    }
                    if (pageNo > d.PageCount)
                    {
                        pageNo = d.PageCount;
                    }

                    // The same half-way rule picks the forward or backward scan over the city's
                    // matches.
                    if (pageSize * pageNo * 2 <= d.RowsCount)
                    {
                        int index = pageSize * (pageNo - 1);
                        int stopIndex = index + pageSize;
                        int canStopIndex = stopIndex + 1;
                        int maxIndex = searchKeyword.EndIndex + 1;
                        
                        for (int i = searchKeyword.BeginIndex; i < maxIndex; i++)
                        {
                            if (Text.Contains(_passedCityData[cityIndex][i].Title, keyword) || Text.Contains(_passedCityData[cityIndex][i].Content, keyword))
                            {
                                rowsCount++;

                                if (rowsCount > index && rowsCount < canStopIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = _passedCityData[cityIndex][i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids = ids + "," + _passedCityData[cityIndex][i].ID.ToString();
                                    }

                                    if (rowsCount == stopIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        int index;
                        int stopIndex;
                        if (pageNo == d.PageCount)
                        {
                            index = 0;
                            stopIndex = d.RowsCount - pageSize * (d.PageCount - 1);
                        }
                        else
                        {
                            index = d.RowsCount - pageSize * pageNo;
                            stopIndex = index + pageSize;
                        }
                        int canStopIndex = stopIndex + 1;
                        int maxIndex = searchKeyword.BeginIndex - 1;

                        // The backward scan collects IDs in reverse, and GetTop puts them back in
                        // sort order.
                        for (int i = searchKeyword.EndIndex; i > maxIndex; i--)
                        {
                            if (Text.Contains(_passedCityData[cityIndex][i].Title, keyword) || Text.Contains(_passedCityData[cityIndex][i].Content, keyword))
                            {
                                rowsCount++;

                                if (rowsCount > index && rowsCount < canStopIndex)
                                {
                                    if (ids == null)
                                    {
                                        ids = _passedCityData[cityIndex][i].ID.ToString();
                                    }
                                    else
                                    {
                                        ids = ids + "," + _passedCityData[cityIndex][i].ID.ToString();
                                    }

                                    if (rowsCount == stopIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (d.RowsCount > 0)
                {
                    d.PageSize = pageSize;
                    d.PageNo = pageNo;

                    if (pageNo == 1)
                    {
                        d.PrevPageNo = 0;
                    }
                    else
                    {
                        d.PrevPageNo = pageNo - 1;
                    }
                    if (pageNo == d.PageCount)
                    {
                        d.NextPageNo = 0;
                    }
                    else
                    {
                        d.NextPageNo = pageNo + 1;
                    }
                    d.Value = GetTop(ids);
                    if (d.Value == null)
                    {
                        ReLoad();
                        return GetPaging(cityID, keyword, pageSize, pageNo);
                    }
                    else if (pageNo != d.PageCount && d.Value.Rows.Count < d.PageSize - 2)
                    {
                        d.Dispose();
                        ReLoad();
                        return GetPaging(cityID, keyword, pageSize, pageNo);
                    }

                    return d;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Continues a keyword scan of _passedData from position i up to, but not including,
        /// stopIndex. Callers pass the array length as stopIndex, so after the call rowsCount is
        /// the total match count and endIndex is the position of the last match.
        /// </summary>
        private void CountRemainingMatches(ref int rowsCount, ref int endIndex, string keyword, int i, int stopIndex)
        {
            // Only counting happens here; no IDs are collected, because the page's IDs were
            // already gathered before this call.
            while (i < stopIndex)
            {
                if (Text.Contains(_passedData[i].Title, keyword) || Text.Contains(_passedData[i].Content, keyword))
                {
                    rowsCount++;
                    endIndex = i;
                }

                i++;
            }
        }

        /// <summary>
        /// Province version of the counting helper. It scans the province array selected by provinceIndex.
        /// </summary>
        private void CountRemainingMatches(ref int rowsCount, ref int endIndex, byte provinceIndex, string keyword, int i, int stopIndex)
        {
            // For example, with 8 approved rows in the province and a page filled at position 3,
            // this checks positions 4 to 7.
            while (i < stopIndex)
            {
                if (Text.Contains(_passedProvinceData[provinceIndex][i].Title, keyword) || Text.Contains(_passedProvinceData[provinceIndex][i].Content, keyword))
                {
                    rowsCount++;
                    endIndex = i;
                }

                i++;
            }
        }

        /// <summary>
        /// City version of the counting helper. It scans the city array selected by cityIndex.
        /// </summary>
        private void CountRemainingMatches(ref int rowsCount, ref int endIndex, short cityIndex, string keyword, int i, int stopIndex)
        {
            // Scans the rest of the city's array the same way, updating both counters by
            // reference.
            while (i < stopIndex)
            {
                if (Text.Contains(_passedCityData[cityIndex][i].Title, keyword) || Text.Contains(_passedCityData[cityIndex][i].Content, keyword))
                {
                    rowsCount++;
                    endIndex = i;
                }

                i++;
            }
        }

        /// <summary>
        /// Hands out a slot for a keyword from a 1000-entry ring. It returns the first never-used
        /// slot as new, or a cached hit, or else a cleared slot, and it keeps the slot after the
        /// one handed out cleared so the next miss has somewhere to go.
        /// </summary>
        private SearchKeyword GetSearchCache(string keyword)
        {
            lock (_dataLock)
            {
                // Slots are created from index 0 upward, so every used slot lies before the first
                // null one, and a hit always shows up before an unused slot.
                for (int i = 0; i < 1000; i++)
                {
                    // A fresh slot has a null keyword, so the caller takes its full-scan branch.
                    // This slot is not marked busy.
                    if (_searchCache[i] == null)
                    {
                        _searchCache[i] = new SearchKeyword();
                        return _searchCache[i];
                    }
                    // A hit needs the same lowercased keyword and a slot that is not busy.
                    if (_searchCache[i].Keyword == keyword && !_searchCache[i].IsBusy)
                    {
                        return _searchCache[i];
                    }
                }

                // Reached only when all 1000 slots exist and none is a hit; it looks for a cleared
                // slot that is not busy.
                for (int i = 0; i < 1000; i++)
                {
                    if (_searchCache[i].Keyword == null && !_searchCache[i].IsBusy)
                    {
                        // The slot after the chosen one is cleared, wrapping from 999 back to 0.
                        // Each miss therefore evicts the entry just ahead of it, so the free slot
                        // moves around the ring.
                        if (i == 999)
                        {
                            _searchCache[0].Keyword = null;
                            _searchCache[0].IsBusy = false;
                        }
                        else
                        {
                            _searchCache[i + 1].Keyword = null;
                            _searchCache[i + 1].IsBusy = false;
                        }

                        // Marked busy until the caller finishes its scan and resets IsBusy, so
                        // lookups skip it in the meantime.
                        _searchCache[i].IsBusy = true;
                        return _searchCache[i];
                    }
                }

                // When no cleared slot is found, the ring restarts: slot 0 is taken busy and slot
                // 1 is cleared for the next miss.
                _searchCache[0].Keyword = null;
                _searchCache[0].IsBusy = true;
                _searchCache[1].Keyword = null;
                _searchCache[1].IsBusy = false;
                return _searchCache[0];
            }
        }

        /// <summary>
        /// Same ring scheme as the global cache, but with 500 slots per province. A province's
        /// array is created on its first search. provinceIndex is the province ID minus one.
        /// </summary>
        private SearchKeyword GetSearchCache(byte provinceIndex, string keyword)
        {
            lock (_dataLock)
            {
                // The province's 500 slots are created on first use, and all later lookups for
                // that province share them.
                if (_provinceSearchCache[provinceIndex] == null)
                {
                    _provinceSearchCache[provinceIndex] = new SearchKeyword[500];
                }

                for (int i = 0; i < 500; i++)
                {
                    if (_provinceSearchCache[provinceIndex][i] == null)
                    {
                        _provinceSearchCache[provinceIndex][i] = new SearchKeyword();
                        return _provinceSearchCache[provinceIndex][i];
                    }
                    if (_provinceSearchCache[provinceIndex][i].Keyword == keyword && !_provinceSearchCache[provinceIndex][i].IsBusy)
                    {
                        return _provinceSearchCache[provinceIndex][i];
                    }
                }

                // Second pass over the province ring, looking for a cleared slot that is not busy,
                // as in the global version.
                for (int i = 0; i < 500; i++)
                {
                    if (_provinceSearchCache[provinceIndex][i].Keyword == null && !_provinceSearchCache[provinceIndex][i].IsBusy)
                    {
                        // Wraps from the last slot, 499, back to slot 0 when clearing the next
                        // entry.
                        if (i == 499)
                        {
                            _provinceSearchCache[provinceIndex][0].Keyword = null;
                            _provinceSearchCache[provinceIndex][0].IsBusy = false;
                        }
                        else
                        {
                            _provinceSearchCache[provinceIndex][i + 1].Keyword = null;
                            _provinceSearchCache[provinceIndex][i + 1].IsBusy = false;
                        }

                        _provinceSearchCache[provinceIndex][i].IsBusy = true;
                        return _provinceSearchCache[provinceIndex][i];
                    }
                }

                // The same restart at slots 0 and 1 as the global ring, applied to this province
                // only.
                _provinceSearchCache[provinceIndex][0].Keyword = null;
                _provinceSearchCache[provinceIndex][0].IsBusy = true;
                _provinceSearchCache[provinceIndex][1].Keyword = null;
                _provinceSearchCache[provinceIndex][1].IsBusy = false;
                return _provinceSearchCache[provinceIndex][0];
            }
        }
        
        /// <summary>
        /// Same ring scheme as the global cache, but with 500 slots per city. A city's array is
        /// created on its first search. cityIndex is the city ID minus one.
        /// </summary>
        private SearchKeyword GetSearchCache(short cityIndex, string keyword)
        {
            lock (_dataLock)
            {
                // The city's 500 slots are created on its first keyword search and kept until
                // ReLoad.
                if (_citySearchCache[cityIndex] == null)
                {
                    _citySearchCache[cityIndex] = new SearchKeyword[500];
                }

                for (int i = 0; i < 500; i++)
                {
                    if (_citySearchCache[cityIndex][i] == null)
                    {
                        _citySearchCache[cityIndex][i] = new SearchKeyword();
                        return _citySearchCache[cityIndex][i];
                    }
                    if (_citySearchCache[cityIndex][i].Keyword == keyword && !_citySearchCache[cityIndex][i].IsBusy)
                    {
                        return _citySearchCache[cityIndex][i];
                    }
                }

                // With every city slot in use and no hit, a cleared slot is sought and the entry
                // after it is cleared.
                for (int i = 0; i < 500; i++)
                {
                    if (_citySearchCache[cityIndex][i].Keyword == null && !_citySearchCache[cityIndex][i].IsBusy)
                    {
                        if (i == 499)
                        {
                            _citySearchCache[cityIndex][0].Keyword = null;
                            _citySearchCache[cityIndex][0].IsBusy = false;
                        }
                        else
                        {
                            _citySearchCache[cityIndex][i + 1].Keyword = null;
                            _citySearchCache[cityIndex][i + 1].IsBusy = false;
                        }

                        _citySearchCache[cityIndex][i].IsBusy = true;
                        return _citySearchCache[cityIndex][i];
                    }
                }

                // Restarts the city ring at slot 0 and clears slot 1, so the next miss still finds
                // a free slot.
                _citySearchCache[cityIndex][0].Keyword = null;
                _citySearchCache[cityIndex][0].IsBusy = true;
                _citySearchCache[cityIndex][1].Keyword = null;
                _citySearchCache[cityIndex][1].IsBusy = false;
                return _citySearchCache[cityIndex][0];
            }
        }
        #endregion

        #endregion

    }
}
