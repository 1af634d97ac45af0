/*
 * Keeps every unexpired advertisement row in two static in-memory indexes keyed by ID and serves
 * random or keyword-filtered windows of them as DataTables that share one schema. The text index
 * holds non-custom ads. The media index holds custom ads and also non-custom ads that have an
 * image or media URL. Each public data method takes the one static lock and, apart from ReLoad,
 * calls Load before it touches the indexes, so the data is filled on first use and refilled on the
 * first call of a later day. Add, both Update overloads and Delete write the row through SQL and
 * then patch the indexes inside the same lock, so memory follows the table without a reload.
 * Keyword searches keep, per lowercased keyword, the first and last matching positions and the
 * match count in a 1000-slot array, and each index change drops the matching array because the
 * stored positions would no longer line up.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using LordaTor.DBUtility;
using LordaTor.AdvertisementServer.DAL.Model;
namespace LordaTor.AdvertisementServer.DAL
{
	/// <summary>
	/// 数据访问类:Advertisement
	/// </summary>
    public class Advertisement
    {
        /// <summary>
        /// 表示广告列表是否已经加载
        /// </summary>
        private static bool _isDataLoaded = false;
        /// <summary>
        /// 广告列表读写锁
        /// </summary>
        private static object _dataLock = new object();
        /// <summary>
        /// 广告列表数据表结构
        /// </summary>
        private static DataTable dataStruct = new DataTable("datatable");
        /// <summary>
        /// 文字广告索引
        /// </summary>
        private static SortedList<int, Model.Advertisement> _validTextDataIndex = new SortedList<int, Model.Advertisement>();
        /// <summary>
        /// 非文字广告索引
        /// </summary>
        private static SortedList<int, Model.Advertisement> _validMediaDataIndex = new SortedList<int, Model.Advertisement>();
        /// <summary>
        /// 文字广告关键字缓存
        /// </summary>
        private static SearchKeyword[] _searchTextCache;
        /// <summary>
        /// 非文字广告关键字缓存
        /// </summary>
        private static SearchKeyword[] _searchMediaCache;
        /// <summary>
        /// 广告列表最后加载日期
        /// </summary>
        private static System.DateTime _lastLoadDate;
        /// <summary>
        /// 广告数据事务ID
        /// </summary>
        private int _transactionID = 0;

        /// <summary>
        /// 初始化静态数据
        /// </summary>
        static Advertisement()
        {
            // The order of these columns is the order of the positional values in every Rows.Add
            // call below: Content, ContentAbstract, CreateDate, ID, ImageUrl, IsCustom, LinkUrl,
            // MediaHeight, MediaUrl, MediaWidth, Title. Inserting or reordering a column here
            // shifts every value in those calls. ExpirationDate and Keywords are indexed in memory
            // but never returned, so they have no column.
            dataStruct.Columns.Add("Content");
            dataStruct.Columns.Add("ContentAbstract");
            dataStruct.Columns.Add("CreateDate");
            dataStruct.Columns.Add("ID");
            dataStruct.Columns.Add("ImageUrl");
            dataStruct.Columns.Add("IsCustom");
            dataStruct.Columns.Add("LinkUrl");
            dataStruct.Columns.Add("MediaHeight");
            dataStruct.Columns.Add("MediaUrl");
            dataStruct.Columns.Add("MediaWidth");
            dataStruct.Columns.Add("Title");
            // Only these five columns are typed. The rest default to string, which matches the
            // string properties copied into them.
            dataStruct.Columns["CreateDate"].DataType = Type.GetType("System.DateTime");
            dataStruct.Columns["ID"].DataType = Type.GetType("System.Int32");
            dataStruct.Columns["IsCustom"].DataType = Type.GetType("System.Boolean");
            dataStruct.Columns["MediaHeight"].DataType = Type.GetType("System.Int16");
            dataStruct.Columns["MediaWidth"].DataType = Type.GetType("System.Int16");
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Advertisement()
        {
        }
        /// <summary>
        /// 构造带事务处理的构造函数
        /// </summary>
        public Advertisement(int transactionID)
        {
            // A non-zero ID makes GetConnection request a connection bound to that transaction.
            // Zero, the default of the parameterless constructor, requests a plain one.
            this._transactionID = transactionID;
        }
        /// <summary>
        /// 当前连接对象
        /// </summary>
        private Connection _connection = null;
        /// <summary>
        /// 获得本对象的实例
        /// </summary>
        private Connection GetConnection()
        {
            // The connection is fetched once per instance and then reused by every later call on
            // the same object.
            if (this._connection == null)
            {
                // The transaction choice is fixed when the first call fetches the connection.
                // Changing _transactionID afterwards would have no effect.
                if (_transactionID == 0)
                {
                    _connection = ConnectionPool.GetConnection("hailiadvertisementserver");
                }
                else
                {
                    _connection = ConnectionPool.GetConnection("hailiadvertisementserver", _transactionID);
                }
            }
            return _connection;

        }
        /// <summary>
        /// 加载数据表到内存
        /// </summary>
        private void Load()
        {
            // This is a double check. The cheap test outside the lock skips locking once data is
            // loaded. The repeat test inside the lock stops a second thread that waited on the
            // lock from loading the rows twice. A double load would throw, because SortedList.Add
            // rejects a duplicate ID.
            if (!_isDataLoaded)
            {
                lock (_dataLock)
                {
                    if (!_isDataLoaded)
                    {
                        Connection connection = this.GetConnection();
                        // Only rows whose ExpirationDate is later than the moment of loading are
                        // read, ordered by ID ascending. That order matches the order the
                        // SortedList keeps, so positions inside the indexes follow ascending ID.
                        string sqlString = SqlString.SelectTop(connection.Type, "Advertisement", "Content,ContentAbstract,CreateDate,ExpirationDate,ID,ImageUrl,IsCustom,Keywords,LinkUrl,MediaHeight,MediaUrl,MediaWidth,Title", "ExpirationDate>" + FieldValue.DateTime(connection.Type, System.DateTime.Now), "ID asc", false, 0, "ID");

                        //获得数据集
                        DataTable dataTable = connection.SelectTop(sqlString);
                        // When the query returns no table, the code still falls through to set the
                        // load date and the loaded flag. The indexes stay empty until the next
                        // daily reload or an explicit ReLoad.
                        if (dataTable != null)
                        {
                            Model.Advertisement masterModel = null;
                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                #region 添加索引数据
                                masterModel = new LordaTor.AdvertisementServer.DAL.Model.Advertisement();
                                // IsCustom is read first because Content is copied only for custom
                                // ads. For every other ad, Content stays at its default and is
                                // returned that way in result tables.
                                masterModel.IsCustom = Convert.ToBool(dataTable.Rows[i]["IsCustom"]);
                                if (masterModel.IsCustom)
                                {
                                    masterModel.Content = dataTable.Rows[i]["Content"].ToString();
                                }
                                masterModel.ContentAbstract = dataTable.Rows[i]["ContentAbstract"].ToString();
                                // The lowercased copies of ContentAbstract, Keywords and Title are
                                // what the keyword searches compare against. Every place that sets
                                // one of these fields also resets its lowered twin.
                                masterModel.LowerContentAbstract = masterModel.ContentAbstract.ToLower();
                                masterModel.CreateDate = Convert.ToDateTime(dataTable.Rows[i]["CreateDate"]);
                                masterModel.ExpirationDate = Convert.ToDateTime(dataTable.Rows[i]["ExpirationDate"]);
                                masterModel.ID = System.Convert.ToInt32(dataTable.Rows[i]["ID"]);
                                masterModel.ImageUrl = dataTable.Rows[i]["ImageUrl"].ToString();
                                masterModel.Keywords = dataTable.Rows[i]["Keywords"].ToString();
                                masterModel.LowerKeywords = masterModel.Keywords.ToLower();
                                masterModel.LinkUrl = dataTable.Rows[i]["LinkUrl"].ToString();
                                masterModel.MediaHeight = System.Convert.ToInt16(dataTable.Rows[i]["MediaHeight"]);
                                masterModel.MediaUrl = dataTable.Rows[i]["MediaUrl"].ToString();
                                masterModel.MediaWidth = System.Convert.ToInt16(dataTable.Rows[i]["MediaWidth"]);
                                masterModel.Title = dataTable.Rows[i]["Title"].ToString();
                                masterModel.LowerTitle = masterModel.Title.ToLower();
                                //加载自定义广告数据
                                if (masterModel.IsCustom)
                                {
                                    // A custom ad goes into the media index only, so text searches
                                    // and GetValidHtmlTop never see it.
                                    _validMediaDataIndex.Add(masterModel.ID, masterModel);
                                }
                                //加载文字广告数据
                                else
                                {
                                    // A non-custom ad always enters the text index. It enters the
                                    // media index too when ImageUrl or MediaUrl is non-empty. In
                                    // that case both lists hold the same model object, so a field
                                    // change made through one index is visible through the other.
                                    _validTextDataIndex.Add(masterModel.ID, masterModel);
                                    //加载非文字广告数据
                                    if (masterModel.ImageUrl != "" || masterModel.MediaUrl != "")
                                    {
                                        _validMediaDataIndex.Add(masterModel.ID, masterModel);

                                    }
                                }
                                #endregion
                            }
                            // The loaded table is released and a full garbage collection is forced
                            // right after its rows have been copied into the models.
                            dataTable.Dispose();
                            System.GC.Collect();
                        }
                        // Only the date part is stored. The check before ReLoad compares whole
                        // days, so at most one automatic reload happens per calendar day.
                        _lastLoadDate = System.DateTime.Now.Date;
                        _isDataLoaded = true;

                    }

                }

            }
            else if (System.DateTime.Today.CompareTo(_lastLoadDate) > 0)
            {
                // The first call on a day later than the last load rebuilds everything. Ads that
                // expire during the day stay in the indexes until this reload, because the only
                // expiry filter is in the query and in the Add and Update paths.
                ReLoad();
            }
        }
        /// <summary>
        /// 重新加载广告数据
        /// </summary>
        public void ReLoad()
        {
            // Monitor locks are re-entrant. Callers such as Add already hold _dataLock when Load
            // calls ReLoad, and ReLoad calls Load again, all on the same thread without deadlock.
            lock (_dataLock)
            {
                // The flag must be cleared before Load is called. Otherwise Load would see data as
                // loaded and return without reading the table again.
                _isDataLoaded = false;
                // The thread sleeps two seconds while it still holds _dataLock. Every other caller
                // of this class is blocked for at least that long on each reload.
                Thread.Sleep(2000);
                _validTextDataIndex.Clear();
                _validMediaDataIndex.Clear();
                // The keyword caches store positions into the indexes. After a clear they point at
                // nothing valid, so they are dropped and rebuilt on the next search.
                _searchTextCache = null;
                _searchMediaCache = null;
                Load();
            }
        }
        /// <summary>
        /// 添加一条数据
        /// </summary>
        public int Add(string content, string contentAbstract, DateTime createDate, DateTime expirationDate, string imageUrl, bool isCustom,string keywords,string linkUrl,short mediaHeight,string mediaUrl,short mediaWidth,string title)
        {
            // Load runs before the INSERT. If it ran after, it would read the new row from the
            // table and then this method would add the same ID again, which SortedList.Add
            // rejects.
            lock (_dataLock)
            {
            #region SQL
             Load();
            // The new row's ID is not returned by the insert itself. It is read back with a second
            // query further down.
            Connection connection = this.GetConnection();
            //广告主数据
            string sqlString = SqlString.Insert(connection.Type, "Advertisement", new string[] { "Content", "ContentAbstract", "CreateDate", "ExpirationDate", "ImageUrl", "IsCustom", "Keywords", "LinkUrl", "MediaHeight", "MediaUrl", "MediaWidth", "Title" }, new string[] { FieldValue.String(connection.Type, content), FieldValue.String(connection.Type, contentAbstract), FieldValue.DateTime(connection.Type, createDate), FieldValue.DateTime(connection.Type, expirationDate), FieldValue.String(connection.Type, imageUrl), FieldValue.Bool(connection.Type, isCustom), FieldValue.String(connection.Type, keywords), FieldValue.String(connection.Type, linkUrl), FieldValue.Int(connection.Type, mediaHeight), FieldValue.String(connection.Type, mediaUrl), FieldValue.Int(connection.Type, mediaWidth), FieldValue.String(connection.Type, title) });

            //执行添加
            connection.Insert(sqlString);

            //广告主数据表主键值
            sqlString = SqlString.SelectValue(connection.Type, "Advertisement", "ID", "Title=" + FieldValue.String(connection.Type, title), "ID desc", "ID");
            // The new ID is read back by searching on the title. If several rows have the same
            // title, the highest ID is taken.
            int masterID = connection.SelectInt(sqlString);
            #endregion

            #region 添加索引数据
            // This matches the filter in Load: an ad that is already expired is written to the
            // table but never indexed. The ID is still returned.
            if (expirationDate > DateTime.GetNow())
            {
                Model.Advertisement masterModel = new Model.Advertisement();
                if (isCustom)
                {
                    masterModel.Content = content;
                }
                masterModel.ContentAbstract = contentAbstract;
                // A null abstract stays null instead of throwing. Text.Contains is the only reader
                // of the lowered value.
                masterModel.LowerContentAbstract = contentAbstract == null ? null : contentAbstract.ToLower();
                masterModel.CreateDate = createDate;
                masterModel.ExpirationDate = expirationDate;
                masterModel.ID = masterID;
                masterModel.ImageUrl = imageUrl;
                masterModel.IsCustom = isCustom;
                masterModel.Keywords = keywords;
                masterModel.LowerKeywords = keywords == null ? null : keywords.ToLower();
                masterModel.LinkUrl = linkUrl;
                masterModel.MediaHeight = mediaHeight;
                masterModel.MediaUrl = mediaUrl;
                masterModel.MediaWidth = mediaWidth;
                masterModel.Title = title;
                masterModel.LowerTitle = title == null ? null : title.ToLower();
                //添加自定义广告数据
                if (isCustom)
                {
                    // This uses the same text and media split as Load. The cache array of each
                    // index that changes is set to null, so the next keyword search starts from
                    // empty slots.
                    _validMediaDataIndex.Add(masterModel.ID, masterModel);
                    _searchMediaCache = null;
                }
                //添加文字广告数据
                else
                {
                    _validTextDataIndex.Add(masterModel.ID, masterModel);
                    _searchTextCache = null;
                    //添加非文字广告数据
                    if (!string.IsNullOrEmpty(imageUrl) || !string.IsNullOrEmpty(mediaUrl))
                    {
                        _validMediaDataIndex.Add(masterModel.ID, masterModel);
                        _searchMediaCache = null;
                    }
                }
            }
            #endregion
            // The returned value is whatever the ID lookup found for this title, whether or not
            // the ad was indexed.
            return masterID;
            }
        }
        /// <summary>
        /// 更新一条文本数据
        /// </summary>
        public int Update(int id, string content, string contentAbstract, DateTime expirationDate,string imageUrl, string keywords, string linkUrl, short mediaHeight, string mediaUrl, short mediaWidth, string title)
        {
            // This overload rewrites the fields of a text ad. It then moves the in-memory entry
            // between the indexes to match the new expiry and URLs.
            lock (_dataLock)
            {
            #region SQL
             // As in Add, the indexes are loaded before the UPDATE runs. The not-in-memory branch
             // below can then add the row without Load adding it a second time.
             Load();
            Connection connection = this.GetConnection();
            //广告主数据
            string sqlString = SqlString.Update(connection.Type, "Advertisement", new string[] { "Content", "ContentAbstract", "ExpirationDate", "ImageUrl", "Keywords", "LinkUrl", "MediaHeight", "MediaUrl", "MediaWidth", "Title" }, new string[] { FieldValue.String(connection.Type, content), FieldValue.String(connection.Type, contentAbstract), FieldValue.DateTime(connection.Type, expirationDate), FieldValue.String(connection.Type, imageUrl), FieldValue.String(connection.Type, keywords), FieldValue.String(connection.Type, linkUrl), FieldValue.Int(connection.Type, mediaHeight), FieldValue.String(connection.Type, mediaUrl), FieldValue.Int(connection.Type, mediaWidth), FieldValue.String(connection.Type, title) }, "ID="+FieldValue.Int(connection.Type,id));

            //执行更新
            
            int ret = connection.Update(sqlString);
            #endregion

            #region 更新索引数据
            //文本广告索引
            if (_validTextDataIndex.ContainsKey(id))
            {
                // The existing model is changed in place. Content, CreateDate and IsCustom keep
                // their loaded values, and any copy of the same object in the media index changes
                // with it.
                Model.Advertisement masterModel = _validTextDataIndex[id];
                //更新的数据在有效期限内（更新文本数据）
                if (expirationDate > DateTime.GetNow())
                {
                    masterModel.ContentAbstract = contentAbstract;
                    masterModel.LowerContentAbstract = contentAbstract == null ? null : contentAbstract.ToLower();
                    masterModel.ExpirationDate = expirationDate;
                    masterModel.ImageUrl = imageUrl;
                    masterModel.Keywords = keywords;
                    masterModel.LowerKeywords = keywords == null ? null : keywords.ToLower();
                    masterModel.LinkUrl = linkUrl;
                    masterModel.MediaHeight = mediaHeight;
                    masterModel.MediaUrl = mediaUrl;
                    masterModel.MediaWidth = mediaWidth;
                    masterModel.Title = title;
                    // title must not be null in this branch, because it is lowered without the
                    // null check used for the other fields.
                    masterModel.LowerTitle = title.ToLower();
                    //更新后包含非文本的数据
                    if (_validMediaDataIndex.ContainsKey(id))
                    {
                        // This keeps the rule from Load. The model stays in the media index only
                        // while ImageUrl or MediaUrl is non-empty. For example, clearing both URLs
                        // removes it, and setting one adds it back.
                        if (string.IsNullOrEmpty(imageUrl) && string.IsNullOrEmpty(mediaUrl))
                        {
                            _validMediaDataIndex.Remove(id);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(imageUrl) || !string.IsNullOrEmpty(mediaUrl))
                        {
                            _validMediaDataIndex.Add(id, masterModel);
                        }
                    }
                }
                //更新的数据超出有效期限
                else
                {
                    // An expired date takes the ad out of both indexes. SortedList.Remove just
                    // returns false when the ID is not in the media index.
                    _validTextDataIndex.Remove(id);
                    _validMediaDataIndex.Remove(id);

                }
                // Both caches are dropped whether or not the media index changed, since the text
                // index was always touched.
                _searchTextCache = null;
                _searchMediaCache = null;
            }
            //非文本广告索引
            else if (_validMediaDataIndex.ContainsKey(id))
            {
                // An ID found only in the media index was loaded as a custom ad or was moved there
                // by the other overload.
                Model.Advertisement masterModel = _validMediaDataIndex[id];
                //更新的数据在有效期限内（更新数据，并新增文本数据）
                if (expirationDate > DateTime.GetNow())
                {
                    masterModel.ContentAbstract = contentAbstract;
                    masterModel.LowerContentAbstract = contentAbstract == null ? null : contentAbstract.ToLower();
                    masterModel.ExpirationDate = expirationDate;
                    masterModel.ImageUrl = imageUrl;
                    masterModel.Keywords = keywords;
                    masterModel.LowerKeywords = keywords == null ? null : keywords.ToLower();
                    masterModel.LinkUrl = linkUrl;
                    masterModel.MediaHeight = mediaHeight;
                    masterModel.MediaUrl = mediaUrl;
                    masterModel.MediaWidth = mediaWidth;
                    masterModel.Title = title;
                    masterModel.LowerTitle = title.ToLower();
                    // The model is added to the text index while IsCustom and Content keep the
                    // values they already had. After this call the ad is found by text searches
                    // and, if it keeps a URL, by media searches.
                    _validTextDataIndex.Add(id, masterModel);
                    //更新后不包含非文本的数据
                    if (string.IsNullOrEmpty(imageUrl) && string.IsNullOrEmpty(mediaUrl))
                    {
                        // This uses the same URL rule as the text branch. Without an image or
                        // media URL the ad leaves the media index and stays only in the text
                        // index.
                        _validMediaDataIndex.Remove(id);
                    }
                }
                //更新的数据超出有效期限
                else
                {
                    // When expired, the ad leaves the media index. Nothing is done for the text
                    // index because the ad was not in it.
                    _validMediaDataIndex.Remove(id);
                }
                _searchTextCache = null;
                _searchMediaCache = null;
            }
            //不在已加载的广告索引中
            else
            {
                //如果在有效期内
                if (expirationDate > DateTime.GetNow())
                {
                    // The ad was not in memory, which means it had expired or had never been
                    // loaded. Its ID and create date are re-read from the row with the given ID.
                    sqlString = SqlString.SelectRow(connection.Type, "Advertisement", "CreateDate,ID", "ID=" + FieldValue.Int(connection.Type, id), null, "ID");
                    // The ad was not in memory, so only CreateDate and ID come from the table.
                    // Every other field comes from the arguments.
                    DataRow row = connection.SelectRow(sqlString);
                    Model.Advertisement masterModel = new Model.Advertisement();
                    masterModel.ContentAbstract = contentAbstract;
                    masterModel.LowerContentAbstract = contentAbstract == null ? null : contentAbstract.ToLower();
                    masterModel.CreateDate = Convert.ToDateTime(row["CreateDate"]);
                    masterModel.ExpirationDate = expirationDate;
                    masterModel.ID = System.Convert.ToInt32(row["ID"]);
                    masterModel.ImageUrl = imageUrl;
                    // IsCustom is set to false because this overload builds text ads. Content is
                    // left unset, as it is in Load for non-custom rows.
                    masterModel.IsCustom = false;
                    masterModel.Keywords = keywords;
                    masterModel.LowerKeywords = keywords == null ? null : keywords.ToLower();
                    masterModel.LinkUrl = linkUrl;
                    masterModel.MediaHeight = mediaHeight;
                    masterModel.MediaUrl = mediaUrl;
                    masterModel.MediaWidth = mediaWidth;
                    masterModel.Title = title;
                    masterModel.LowerTitle = title.ToLower();
                    _validTextDataIndex.Add(masterModel.ID, masterModel);
                    _searchTextCache = null;
                    //更新后包含非文本的数据
                    if (!string.IsNullOrEmpty(imageUrl) || !string.IsNullOrEmpty(mediaUrl))
                    {
                        _validMediaDataIndex.Add(masterModel.ID, masterModel);
                        _searchMediaCache = null;
                    }
                    // The row belongs to a table created by SelectRow. That table is disposed once
                    // the values have been copied.
                    row.Table.Dispose();
                }
            }
            #endregion
            // The index changes do not affect the returned count. It is still the count reported
            // by the UPDATE.
            return ret;
            }
        }
        /// <summary>
        /// 更新一条非文本数据
        /// </summary>
        public int Update(int id, string content, DateTime expirationDate, string title)
        {
            // This overload rewrites only Content, ExpirationDate and Title. Its index logic
            // treats the ad as a media-only entry.
            lock (_dataLock)
            {
            #region SQL
             Load();
            Connection connection = this.GetConnection();
            //广告主数据
            string sqlString = SqlString.Update(connection.Type, "Advertisement", new string[] { "Content", "ExpirationDate", "Title" }, new string[] { FieldValue.String(connection.Type, content), FieldValue.DateTime(connection.Type, expirationDate), FieldValue.String(connection.Type, title) }, "ID=" + FieldValue.Int(connection.Type, id));

            //执行更新
            int ret = connection.Update(sqlString);

            #endregion

            #region 更新索引数据
            //文本广告索引
            if (_validTextDataIndex.ContainsKey(id))
            {
                // The model keeps its other fields, such as ImageUrl and LinkUrl. Only the three
                // fields written by this overload change.
                Model.Advertisement masterModel = _validTextDataIndex[id];
                //更新的数据在有效期限内（更新为非文本数据）
                if (expirationDate > DateTime.GetNow())
                {
                    masterModel.Content = content;
                    masterModel.ExpirationDate = expirationDate;
                    masterModel.Title = title;
                    masterModel.LowerTitle = title.ToLower();
                    //非文本索引中没有该数据
                    if (!_validMediaDataIndex.ContainsKey(id))
                    {
                        // A valid ad is placed in the media index if it is not there yet, so it
                        // stays reachable after it leaves the text index below.
                        _validMediaDataIndex.Add(id, masterModel);
                    }
                }
                //更新的数据超出有效期限
                else
                {
                    _validMediaDataIndex.Remove(id);
                }
                // In both cases the ad ends outside the text index, since this overload turns it
                // into a media-only entry.
                _validTextDataIndex.Remove(id);
                _searchTextCache = null;
                _searchMediaCache = null;
            }
            //非文本广告索引
            else if (_validMediaDataIndex.ContainsKey(id))
            {
                Model.Advertisement masterModel = _validMediaDataIndex[id];
                //更新的数据在有效期限内
                if (expirationDate > DateTime.GetNow())
                {
                    masterModel.Content = content;
                    masterModel.ExpirationDate = expirationDate;
                    masterModel.Title = title;
                    masterModel.LowerTitle = title.ToLower();
                }
                //更新的数据超出有效期限
                else
                {
                    _validMediaDataIndex.Remove(id);
                }
                // Only the media cache is dropped here, because the text index was not touched in
                // this branch.
                _searchMediaCache = null;
            }
            //不在已加载的广告索引中
            else
            {
                //如果在有效期内
                if (expirationDate > DateTime.GetNow())
                {
                    // As in the other overload, the row is found by its ID.
                    sqlString = SqlString.SelectRow(connection.Type, "Advertisement", "CreateDate,ID", "ID=" + FieldValue.Int(connection.Type, id), null, "ID");
                    DataRow row = connection.SelectRow(sqlString);
                    Model.Advertisement masterModel = new Model.Advertisement();
                    masterModel.Content = content;
                    masterModel.CreateDate = Convert.ToDateTime(row["CreateDate"]);
                    masterModel.ExpirationDate = expirationDate;
                    masterModel.ID = System.Convert.ToInt32(row["ID"]);
                    // The rebuilt entry is marked custom. That means it matches every keyword in
                    // GetValidMediaTop(string, int) and is never added to the text index.
                    masterModel.IsCustom = true;
                    masterModel.Title = title;
                    masterModel.LowerTitle = title.ToLower();
                    _validMediaDataIndex.Add(masterModel.ID, masterModel);
                    _searchMediaCache = null;
                    row.Table.Dispose();
                }
            }
            #endregion
            return ret;
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(int id)
        {
            lock (_dataLock)
            {
            // As in Add, Load runs first, so a later daily reload cannot bring the deleted row
            // back into memory in the middle of this call.
            Load();
            Connection connection = this.GetConnection();
            //广告主数据
            string sqlString = SqlString.Delete(connection.Type, "Advertisement", "ID=" + FieldValue.Int(connection.Type, id));

            // The DELETE result is returned as is. The index removals below run even when it
            // reports that no rows were deleted.
            int ret = connection.Delete(sqlString);
            //删除索引数据
            if (_validTextDataIndex.ContainsKey(id))
            {
                _validTextDataIndex.Remove(id);
                _searchTextCache = null;
            }
            // This is checked separately from the text index because one non-custom ad with a URL
            // sits in both indexes.
            if (_validMediaDataIndex.ContainsKey(id))
            {
                
                _validMediaDataIndex.Remove(id);
                _searchMediaCache = null;
            }
            return ret;
            }
        }
        /// <summary>
        /// 获得指定广告的初始日期
        /// </summary>
        /// <param name="id">广告ID</param>
        /// <returns></returns>
        public DateTime GetCreateDate(int id)
        {
            // Memory is tried first. Only an ID in neither index, such as an expired or unknown
            // ad, costs a database query.
            lock (_dataLock)
            {
            Load();
            //搜索文本索引
            if (_validTextDataIndex.ContainsKey(id))
            {
                return _validTextDataIndex[id].CreateDate;
            }
            //搜索媒体索引
            else if (_validMediaDataIndex.ContainsKey(id))
            {
                return _validMediaDataIndex[id].CreateDate;
            }
            //如果以上都不是从数据库搜索
            else
            {
                Connection connection = this.GetConnection();
                string sqlString = SqlString.SelectValue(connection.Type, "Advertisement", "CreateDate", "ID=" + FieldValue.Int(connection.Type, id), "", "ID");
                // The fallback reads CreateDate from the table. What it returns for an ID with no
                // row depends on SelectDateTime.
                return connection.SelectDateTime(sqlString);
            }
            }
        }
        /// <summary>
        /// 获得文本广告关键词缓存
        /// </summary>
        private SearchKeyword GetSearchTextCache(string keyword)
        {
            // This returns a slot for the lowercased keyword. A slot whose Keyword is non-null is
            // a hit whose stored range can be reused. A slot whose Keyword is null is a miss that
            // the caller fills. Slots fill in order, so the first null slot marks the end of the
            // used part of the array.
            lock (_dataLock)
            {
                //初始化文本广告关键词缓存
                if (_searchTextCache == null)
                {
                    // The array is created on the first search after a reset. Any index change
                    // sets it to null, which discards all 1000 slots at once.
                    _searchTextCache = new SearchKeyword[1000];
                }
                // First pass. It returns the first empty slot as a fresh entry, or a non-busy slot
                // that already holds this keyword. Because slots fill in order, no used slot lies
                // after the first empty one.
                for (int i = 0; i < 1000; i++)
                {
                    //如果关键词始终没有初始化
                    if (_searchTextCache[i] == null)
                    {
                        // The new entry is not marked busy. The caller sees a null Keyword, treats
                        // the call as a miss, and fills the entry itself.
                        _searchTextCache[i] = new SearchKeyword();
                        return _searchTextCache[i];
                    }
                    else if (_searchTextCache[i].Keyword == keyword && _searchTextCache[i].IsBusy == false)
                    {
                        // This is a hit: the caller skips its counting scan and reuses BeginIndex,
                        // EndIndex and RowsCount.
                        return _searchTextCache[i];
                    }
                }
                //如果未命中缓存，则依照循环顺序依次返回空闲的关键词缓存
                for (int i = 0; i < 1000; i++)
                {
                    //如果关键词为空白
                    if (_searchTextCache[i].Keyword == null && _searchTextCache[i].IsBusy == false)
                    {
                        // All 1000 slots exist and none holds the keyword. The first cleared,
                        // non-busy slot is used and the next slot, wrapping from 999 to 0, is
                        // cleared, so the following miss finds it. For example, after slot 0 is
                        // reused, slot 1 is cleared, then slot 1 is taken and slot 2 cleared, and
                        // so on round the array.
                        if (i == 999)
                        {
                            _searchTextCache[0].Keyword = null;
                            _searchTextCache[0].IsBusy = false;
                        }
                        else
                        {
                            _searchTextCache[i + 1].Keyword = null;
                            _searchTextCache[i + 1].IsBusy = false;
                        }
                        // The slot stays busy until the caller has finished its counting scan. A
                        // busy slot is never returned as a hit.
                        _searchTextCache[i].IsBusy = true;
                        return _searchTextCache[i];
                    }
                }
                // No cleared slot exists, as happens when all 1000 slots hold keywords. Slot 0 is
                // cleared and reused, and slot 1 is cleared to start the round-robin walk
                // described above.
                _searchTextCache[0].Keyword = null;
                _searchTextCache[0].IsBusy = true;
                _searchTextCache[1].Keyword = null;
                _searchTextCache[1].IsBusy = false;
                return _searchTextCache[0];
            }
        }
        /// <summary>
        /// 获得非文本广告关键词缓存
        /// </summary>
        private SearchKeyword GetSearchMediaCache(string keyword)
        {
            // This works the same way as GetSearchTextCache, but on the separate media array. Text
            // and media results for one keyword are never shared.
            lock (_dataLock)
            {
                //初始化非文本广告关键词缓存
                if (_searchMediaCache == null)
                {
                    _searchMediaCache = new SearchKeyword[1000];
                }
                // First pass: the first empty slot is a miss, and a matching non-busy slot is a
                // hit.
                for (int i = 0; i < 1000; i++)
                {
                    //如果关键词始终没有初始化
                    if (_searchMediaCache[i] == null)
                    {
                        _searchMediaCache[i] = new SearchKeyword();
                        return _searchMediaCache[i];
                    }
                    else if (_searchMediaCache[i].Keyword == keyword && _searchMediaCache[i].IsBusy == false)
                    {
                        return _searchMediaCache[i];
                    }
                }
                //如果未命中缓存，则依照循环顺序依次返回空闲的关键词缓存
                for (int i = 0; i < 1000; i++)
                {
                    //如果关键词为空白
                    if (_searchMediaCache[i].Keyword == null && _searchMediaCache[i].IsBusy == false)
                    {
                        // Slot 999 wraps to slot 0, so the cleared slot always follows the one
                        // just handed out.
                        if (i == 999)
                        {
                            _searchMediaCache[0].Keyword = null;
                            _searchMediaCache[0].IsBusy = false;
                        }
                        else
                        {
                            _searchMediaCache[i + 1].Keyword = null;
                            _searchMediaCache[i + 1].IsBusy = false;
                        }
                        _searchMediaCache[i].IsBusy = true;
                        return _searchMediaCache[i];
                    }
                }
                // If every slot holds a keyword, the walk restarts at slot 0.
                _searchMediaCache[0].Keyword = null;
                _searchMediaCache[0].IsBusy = true;
                _searchMediaCache[1].Keyword = null;
                _searchMediaCache[1].IsBusy = false;
                return _searchMediaCache[0];
            }
        }
        /// <summary>
        /// 获得有效的文字广告列表
        /// </summary>
        /// <param name="top">返回数据行数。小于0时返回全部符合条件的数据</param>
        public DataTable GetValidTextTop(int top)
        {
            // Without a keyword, this returns every text ad in ID order, or a random run of top
            // ads that wraps from the end of the index to its start. It returns null when the
            // index is empty.
            lock (_dataLock)
            {
            Load();
            //如果索引中有数据
            if (_validTextDataIndex.Count > 0)
            {
                #region 要返回的数据集
                // Clone copies the column layout without rows, so each call returns its own table
                // that callers can change freely.
                DataTable dataTable = dataStruct.Clone();
                #endregion

                int startIndex = 0;
                int endIndex = _validTextDataIndex.Count;
                int headEndIndex = 0;
                int tailStartIndex = 0;
                #region 如果top大于0
                // A window is drawn only when top is positive and smaller than the count.
                // Otherwise both loops together cover the whole index.
                if (top > 0 && _validTextDataIndex.Count > top)
                {
                    // For example, with Count 10, top 4 and a drawn start of 8, endIndex becomes
                    // 12. That is past 10, so tailStartIndex becomes 2 and endIndex 10. The result
                    // holds positions 8, 9, 0 and 1 in that order.
                    startIndex = Random.Next(0, _validTextDataIndex.Count);
                    endIndex = startIndex + top;
                    if (endIndex > _validTextDataIndex.Count)
                    {
                        tailStartIndex = endIndex - _validTextDataIndex.Count;
                        endIndex = _validTextDataIndex.Count;
                    }
                }
                #endregion

                #region 添加数据
                // CreateDate.Value requires a date on every indexed model. Load and Add always set
                // one, and the Update paths keep or read it.
                for (int i = startIndex; i < endIndex; i++)
                {
                    dataTable.Rows.Add(_validTextDataIndex.Values[i].Content, _validTextDataIndex.Values[i].ContentAbstract, _validTextDataIndex.Values[i].CreateDate.Value, _validTextDataIndex.Values[i].ID, _validTextDataIndex.Values[i].ImageUrl, _validTextDataIndex.Values[i].IsCustom, _validTextDataIndex.Values[i].LinkUrl, _validTextDataIndex.Values[i].MediaHeight, _validTextDataIndex.Values[i].MediaUrl, _validTextDataIndex.Values[i].MediaWidth, _validTextDataIndex.Values[i].Title);
                }
                // headEndIndex is always 0 and tailStartIndex is 0 unless the window wrapped, so
                // this loop adds rows only in the wrap case.
                for (int i = headEndIndex; i < tailStartIndex; i++)
                {
                    dataTable.Rows.Add(_validTextDataIndex.Values[i].Content, _validTextDataIndex.Values[i].ContentAbstract, _validTextDataIndex.Values[i].CreateDate.Value, _validTextDataIndex.Values[i].ID, _validTextDataIndex.Values[i].ImageUrl, _validTextDataIndex.Values[i].IsCustom, _validTextDataIndex.Values[i].LinkUrl, _validTextDataIndex.Values[i].MediaHeight, _validTextDataIndex.Values[i].MediaUrl, _validTextDataIndex.Values[i].MediaWidth, _validTextDataIndex.Values[i].Title);
                }
                #endregion

                return dataTable;
            }
            else
            {
                // An empty index gives null, not an empty table, so callers must test for null.
                return null;
            }
            }
        }
        /// <summary>
        /// 获得有效的文字广告列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <param name="top">返回数据行数。小于0时返回全部符合条件的数据</param>
        public DataTable GetValidTextTop(string keyword, int top)
        {
            lock (_dataLock)
            {
            // An empty or null keyword means no filter. That call does its own Load under the same
            // re-entrant lock.
            if (string.IsNullOrEmpty(keyword))
            {
                return GetValidTextTop(top);
            }
            Load();
            //如果索引中有数据
            if (_validTextDataIndex.Count > 0)
            {
                // The keyword is lowered once so it can be compared with the lowered Title and
                // ContentAbstract, and so that cache lookups ignore case.
                keyword = keyword.ToLower();
                // The slot is fetched while _dataLock is held, and that lock stays held through
                // the scan, so no index change can happen between filling the slot and reading it
                // back.
                SearchKeyword tmpCache = GetSearchTextCache(keyword);
                //如果没有命中缓存
                if (tmpCache.Keyword == null)
                {
                    // On a miss, one full pass records the position of the first match, the
                    // position of the last match and the match count. Later calls with the same
                    // keyword scan only from BeginIndex to EndIndex.
                    tmpCache.Keyword = keyword;
                    int searchRange = _validTextDataIndex.Count;
                    int match = 0;
                    int lastMatchIndex = 0;
                    for (int i = 0; i < searchRange; i++)
                    {
                        //匹配广告数据，包括Title、ContentAbstract
                        if (Text.Contains(_validTextDataIndex.Values[i].LowerTitle, keyword) || Text.Contains(_validTextDataIndex.Values[i].LowerContentAbstract, keyword))
                        {
                            match++;
                            if (match == 1)
                            {
                                tmpCache.BeginIndex = i;
                            }
                            lastMatchIndex = i;
                        }
                    }
                    // When nothing matched, EndIndex stays 0 and RowsCount is 0. The RowsCount
                    // test below then returns null without using the range.
                    tmpCache.EndIndex = lastMatchIndex;
                    tmpCache.RowsCount = match;
                    // Clearing IsBusy lets the next call with this keyword take the slot as a hit.
                    tmpCache.IsBusy = false;
                }
                //如果有匹配的行数
                if (tmpCache.RowsCount > 0)
                {
                    #region 如果top大于0
                    // Positions here are 1-based ordinals among matches, not positions in the
                    // index. startRows 1 and endRows RowsCount select every match.
                    int startRows = 1;
                    int endRows = tmpCache.RowsCount;
                    int headEndRow = 0;
                    int tailStartRows = -1;
                    if (top > 0 && tmpCache.RowsCount > top)
                    {
                        // With RowsCount 10, top 4 and a drawn start of 9, endRows becomes 12. So
                        // tailStartRows becomes 2 and endRows 10, and ordinals 1–2 and 9–10 are
                        // selected. tailStartRows stays -1 when there is no wrap.
                        startRows = Random.Next(1, tmpCache.RowsCount + 1);
                        endRows = startRows + top - 1;
                        if (endRows > tmpCache.RowsCount)
                        {
                            tailStartRows = endRows - tmpCache.RowsCount;
                            endRows = tmpCache.RowsCount;
                        }
                    }
                    #endregion

                    #region 准备搜索
                    int rows = 0;
                    DataTable dataTable = dataStruct.Clone();
                    #endregion

                    #region 执行搜索
                    // In the wrap case, one forward pass collects both the head run and the tail
                    // run. Rows therefore come out in ID order, for example 1, 2, 9, 10, unlike
                    // the unfiltered method, which puts the tail first.
                    if (tailStartRows > -1)
                    {
                        for (int i = tmpCache.EndIndex + 1, j = tmpCache.BeginIndex; j < i; j++)
                        {
                                if (Text.Contains(_validTextDataIndex.Values[j].LowerTitle, keyword) || Text.Contains(_validTextDataIndex.Values[j].LowerContentAbstract, keyword))
                            {
                                rows++;
                                // headEndRow is 0, so the first range is ordinals 1 up to
                                // tailStartRows, since rows is at least 1 once counted.
                                if ((rows >= headEndRow && rows <= tailStartRows) || (rows >= startRows && rows <= endRows))
                                {
                                    dataTable.Rows.Add(_validTextDataIndex.Values[j].Content, _validTextDataIndex.Values[j].ContentAbstract, _validTextDataIndex.Values[j].CreateDate.Value, _validTextDataIndex.Values[j].ID, _validTextDataIndex.Values[j].ImageUrl, _validTextDataIndex.Values[j].IsCustom, _validTextDataIndex.Values[j].LinkUrl, _validTextDataIndex.Values[j].MediaHeight, _validTextDataIndex.Values[j].MediaUrl, _validTextDataIndex.Values[j].MediaWidth, _validTextDataIndex.Values[j].Title);
                                    // Here endRows equals RowsCount, so the break falls on the
                                    // last match, which is also where the loop would end.
                                    if (rows == endRows)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (endRows == tmpCache.RowsCount || endRows * 2 <= tmpCache.RowsCount)
                    {
                        // A forward scan is chosen when the window reaches the last match or ends
                        // within the first half. For example, with RowsCount 10, a window of 2–4
                        // gives 4×2=8≤10, so the scan runs forward and stops at the fourth match.
                        for (int i = tmpCache.EndIndex + 1, j = tmpCache.BeginIndex; j < i; j++)
                        {
                            if (Text.Contains(_validTextDataIndex.Values[j].LowerTitle, keyword) || Text.Contains(_validTextDataIndex.Values[j].LowerContentAbstract, keyword))
                            {
                                rows++;
                                if (rows >= startRows && rows <= endRows)
                                {
                                    dataTable.Rows.Add(_validTextDataIndex.Values[j].Content, _validTextDataIndex.Values[j].ContentAbstract, _validTextDataIndex.Values[j].CreateDate.Value, _validTextDataIndex.Values[j].ID, _validTextDataIndex.Values[j].ImageUrl, _validTextDataIndex.Values[j].IsCustom, _validTextDataIndex.Values[j].LinkUrl, _validTextDataIndex.Values[j].MediaHeight, _validTextDataIndex.Values[j].MediaUrl, _validTextDataIndex.Values[j].MediaWidth, _validTextDataIndex.Values[j].Title);
                                    if (rows == endRows)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For windows that end in the second half, the ordinals are flipped so
                        // counting can start from the last match. For example, with RowsCount 10
                        // and window 5–7, startRows becomes 6 and endRows 4.
                        startRows = tmpCache.RowsCount - startRows + 1;
                        endRows = tmpCache.RowsCount - endRows + 1;
                        // The backward scan stops at the sixth match from the end in that example,
                        // so fewer entries are visited. Rows are added in descending ID order, for
                        // example ordinals 7, 6, 5.
                        for (int i = tmpCache.BeginIndex - 1, j = tmpCache.EndIndex; j > i; j--)
                        {
                            if (Text.Contains(_validTextDataIndex.Values[j].LowerTitle, keyword) || Text.Contains(_validTextDataIndex.Values[j].LowerContentAbstract, keyword))
                            {
                                rows++;
                                if (rows >= endRows && rows <= startRows)
                                {
                                    dataTable.Rows.Add(_validTextDataIndex.Values[j].Content, _validTextDataIndex.Values[j].ContentAbstract, _validTextDataIndex.Values[j].CreateDate.Value, _validTextDataIndex.Values[j].ID, _validTextDataIndex.Values[j].ImageUrl, _validTextDataIndex.Values[j].IsCustom, _validTextDataIndex.Values[j].LinkUrl, _validTextDataIndex.Values[j].MediaHeight, _validTextDataIndex.Values[j].MediaUrl, _validTextDataIndex.Values[j].MediaWidth, _validTextDataIndex.Values[j].Title);
                                    if (rows == startRows)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    return dataTable;
                }
                //如果没有匹配的行数
                else
                {
                    // No match gives null. The cached count of 0 means later calls with this
                    // keyword return null at once, until the cache is dropped.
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
        /// 获得有效的非文字广告列表
        /// </summary>
        /// <param name="top">返回数据行数。小于0时返回全部符合条件的数据</param>
        public DataTable GetValidMediaTop(int top)
        {
            // This works like GetValidTextTop(int) on the media index: all entries, or a random
            // run of top entries that wraps past the end.
            lock (_dataLock)
            {
            Load();
            //如果索引中有数据
            if (_validMediaDataIndex.Count > 0)
            {
                //要返回的数据集
                DataTable dataTable = dataStruct.Clone();

                int startIndex = 0;
                int endIndex = _validMediaDataIndex.Count;
                int headEndIndex = 0;
                int tailStartIndex = 0;
                //如果top大于0
                if (top > 0 && _validMediaDataIndex.Count > top)
                {
                    // For example, with Count 5, top 3 and a drawn start of 4, the run covers
                    // positions 4, 0 and 1.
                    startIndex = Random.Next(0, _validMediaDataIndex.Count);
                    endIndex = startIndex + top;
                    if (endIndex > _validMediaDataIndex.Count)
                    {
                        tailStartIndex = endIndex - _validMediaDataIndex.Count;
                        endIndex = _validMediaDataIndex.Count;
                    }
                }
                for (int i = startIndex; i < endIndex; i++)
                {
                    dataTable.Rows.Add(_validMediaDataIndex.Values[i].Content, _validMediaDataIndex.Values[i].ContentAbstract, _validMediaDataIndex.Values[i].CreateDate.Value, _validMediaDataIndex.Values[i].ID, _validMediaDataIndex.Values[i].ImageUrl, _validMediaDataIndex.Values[i].IsCustom, _validMediaDataIndex.Values[i].LinkUrl, _validMediaDataIndex.Values[i].MediaHeight, _validMediaDataIndex.Values[i].MediaUrl, _validMediaDataIndex.Values[i].MediaWidth, _validMediaDataIndex.Values[i].Title);

                }
                for (int i = headEndIndex; i < tailStartIndex; i++)
                {
                    dataTable.Rows.Add(_validMediaDataIndex.Values[i].Content, _validMediaDataIndex.Values[i].ContentAbstract, _validMediaDataIndex.Values[i].CreateDate.Value, _validMediaDataIndex.Values[i].ID, _validMediaDataIndex.Values[i].ImageUrl, _validMediaDataIndex.Values[i].IsCustom, _validMediaDataIndex.Values[i].LinkUrl, _validMediaDataIndex.Values[i].MediaHeight, _validMediaDataIndex.Values[i].MediaUrl, _validMediaDataIndex.Values[i].MediaWidth, _validMediaDataIndex.Values[i].Title);

                }
                return dataTable;
            }
            else
            {
                return null;
            }
            }
        }
        /// <summary>
        /// 获得有效的非文字广告列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <param name="top">返回数据行数。小于0时返回全部符合条件的数据</param>
        public DataTable GetValidMediaTop(string keyword, int top)
        {
            // This works like the text keyword search, except that custom ads count as matches for
            // any keyword, so they are always among the candidates.
            lock (_dataLock)
            {
            if (string.IsNullOrEmpty(keyword))
            {
                return GetValidMediaTop(top);
            }
            Load();
            //如果索引中有数据
            if (_validMediaDataIndex.Count > 0)
            {
                keyword = keyword.ToLower();
                SearchKeyword tmpCache = GetSearchMediaCache(keyword);
                //如果没有命中缓存
                if (tmpCache.Keyword == null)
                {
                    tmpCache.Keyword = keyword;
                    int searchRange = _validMediaDataIndex.Count;
                    int match = 0;
                    int lastMatchIndex = 0;
                    for (int i = 0; i < searchRange; i++)
                    {
                        //匹配广告数据，包括自定义广告、Title、ContentAbstract
                        if (_validMediaDataIndex.Values[i].IsCustom || Text.Contains(_validMediaDataIndex.Values[i].LowerTitle, keyword) || Text.Contains(_validMediaDataIndex.Values[i].LowerContentAbstract, keyword))
                        {
                            // Custom ads count toward RowsCount and the range even when their
                            // title and abstract do not contain the keyword.
                            match++;
                            if (match == 1)
                            {
                                tmpCache.BeginIndex = i;
                            }
                            lastMatchIndex = i;
                        }
                    }
                    tmpCache.EndIndex = lastMatchIndex;
                    tmpCache.RowsCount = match;
                    tmpCache.IsBusy = false;
                }
                //如果有匹配的行数
                if (tmpCache.RowsCount > 0)
                {
                    #region 如果top大于0
                    int startRows = 1;
                    int endRows = tmpCache.RowsCount;
                    int headEndRow = 0;
                    int tailStartRows = -1;
                    if (top > 0 && tmpCache.RowsCount > top)
                    {
                        // The window is drawn over match ordinals exactly as in the text search,
                        // and custom entries take part in it.
                        startRows = Random.Next(1, tmpCache.RowsCount + 1);
                        endRows = startRows + top - 1;
                        if (endRows > tmpCache.RowsCount)
                        {
                            tailStartRows = endRows - tmpCache.RowsCount;
                            endRows = tmpCache.RowsCount;
                        }
                    }
                    #endregion

                    #region 准备搜索
                    int rows = 0;
                    DataTable dataTable = dataStruct.Clone();
                    #endregion

                    #region 执行搜索
                    // This is the wrap case: one forward pass collects the head and tail ordinals
                    // in ID order.
                    if (tailStartRows > -1)
                    {
                        for (int i = tmpCache.EndIndex + 1, j = tmpCache.BeginIndex; j < i; j++)
                        {
                            if (_validMediaDataIndex.Values[j].IsCustom || Text.Contains(_validMediaDataIndex.Values[j].LowerTitle, keyword) || Text.Contains(_validMediaDataIndex.Values[j].LowerContentAbstract, keyword))
                            {
                                rows++;
                                if ((rows >= headEndRow && rows <= tailStartRows) || (rows >= startRows && rows <= endRows))
                                {
                                    dataTable.Rows.Add(_validMediaDataIndex.Values[j].Content, _validMediaDataIndex.Values[j].ContentAbstract, _validMediaDataIndex.Values[j].CreateDate.Value, _validMediaDataIndex.Values[j].ID, _validMediaDataIndex.Values[j].ImageUrl, _validMediaDataIndex.Values[j].IsCustom, _validMediaDataIndex.Values[j].LinkUrl, _validMediaDataIndex.Values[j].MediaHeight, _validMediaDataIndex.Values[j].MediaUrl, _validMediaDataIndex.Values[j].MediaWidth, _validMediaDataIndex.Values[j].Title);
                                    if (rows == endRows)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (endRows == tmpCache.RowsCount || endRows * 2 <= tmpCache.RowsCount)
                    {
                        // A forward scan is used when the window reaches the last match or ends
                        // within the first half of the matches.
                        for (int i = tmpCache.EndIndex + 1, j = tmpCache.BeginIndex; j < i; j++)
                        {
                            if (_validMediaDataIndex.Values[j].IsCustom || Text.Contains(_validMediaDataIndex.Values[j].LowerTitle, keyword) || Text.Contains(_validMediaDataIndex.Values[j].LowerContentAbstract, keyword))
                            {
                                rows++;
                                if (rows >= startRows && rows <= endRows)
                                {
                                    dataTable.Rows.Add(_validMediaDataIndex.Values[j].Content, _validMediaDataIndex.Values[j].ContentAbstract, _validMediaDataIndex.Values[j].CreateDate.Value, _validMediaDataIndex.Values[j].ID, _validMediaDataIndex.Values[j].ImageUrl, _validMediaDataIndex.Values[j].IsCustom, _validMediaDataIndex.Values[j].LinkUrl, _validMediaDataIndex.Values[j].MediaHeight, _validMediaDataIndex.Values[j].MediaUrl, _validMediaDataIndex.Values[j].MediaWidth, _validMediaDataIndex.Values[j].Title);
                                    if (rows == endRows)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The ordinals are flipped for a backward scan from EndIndex. Rows are
                        // therefore added in descending ID order.
                        startRows = tmpCache.RowsCount - startRows + 1;
                        endRows = tmpCache.RowsCount - endRows + 1;
                        for (int i = tmpCache.BeginIndex - 1, j = tmpCache.EndIndex; j > i; j--)
                        {
                            if (_validMediaDataIndex.Values[j].IsCustom || Text.Contains(_validMediaDataIndex.Values[j].LowerTitle, keyword) || Text.Contains(_validMediaDataIndex.Values[j].LowerContentAbstract, keyword))
                            {
                                rows++;
                                if (rows >= endRows && rows <= startRows)
                                {
                                    dataTable.Rows.Add(_validMediaDataIndex.Values[j].Content, _validMediaDataIndex.Values[j].ContentAbstract, _validMediaDataIndex.Values[j].CreateDate.Value, _validMediaDataIndex.Values[j].ID, _validMediaDataIndex.Values[j].ImageUrl, _validMediaDataIndex.Values[j].IsCustom, _validMediaDataIndex.Values[j].LinkUrl, _validMediaDataIndex.Values[j].MediaHeight, _validMediaDataIndex.Values[j].MediaUrl, _validMediaDataIndex.Values[j].MediaWidth, _validMediaDataIndex.Values[j].Title);
                                    if (rows == startRows)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    return dataTable;
                }
                //如果没有匹配的行数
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
        /// 获得有效的Html广告列表
        /// </summary>
        ///<returns>
        /// 一个排除了存在转向地址（即非转向地址广告）的文字广告列表
        /// </returns>
        public DataTable GetValidHtmlTop()
        {
            // This returns every text ad with an empty or null LinkUrl, in ID order. It has no top
            // limit and no randomness.
            lock (_dataLock)
            {
            Load();
            //如果索引中有数据
            if (_validTextDataIndex.Count > 0)
            {
                //要返回的数据集
                DataTable dataTable = dataStruct.Clone();

                // Custom ads are never in the text index, so they are never returned here,
                // whatever their LinkUrl.
                for (int i = _validTextDataIndex.Count, j = 0; j < i; j++)
                {
                    //如果是转向地址为空
                    if (string.IsNullOrEmpty(_validTextDataIndex.Values[j].LinkUrl))
                    {
                        dataTable.Rows.Add(_validTextDataIndex.Values[j].Content, _validTextDataIndex.Values[j].ContentAbstract, _validTextDataIndex.Values[j].CreateDate.Value, _validTextDataIndex.Values[j].ID, _validTextDataIndex.Values[j].ImageUrl, _validTextDataIndex.Values[j].IsCustom, _validTextDataIndex.Values[j].LinkUrl, _validTextDataIndex.Values[j].MediaHeight, _validTextDataIndex.Values[j].MediaUrl, _validTextDataIndex.Values[j].MediaWidth, _validTextDataIndex.Values[j].Title);
                    }
                }
                // When no ad qualifies, the empty table is disposed and null is returned, as when
                // the index itself is empty.
                if (dataTable.Rows.Count > 0)
                {
                    return dataTable;
                }
                else
                {
                    dataTable.Dispose();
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
}
