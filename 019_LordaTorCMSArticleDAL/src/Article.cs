/*
 * Keeps one article table per site, named "Article" plus the site ID, and a shared in-memory index
 * of the article IDs each site holds. Every public method first calls Load. On first use for a
 * site, Load reads all IDs into the index under a lock; if that read fails because the table is
 * absent, it creates the table with SQL for the connection's database type, adds indexes and
 * registers an empty index. Add picks the lowest free ID from that index, inserts the row and
 * records the ID. The other methods each run one UPDATE on a TopNumber or flag column and return
 * conn.Update's result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        #region Private Fields

        /// <summary>
        /// Zero means work outside a transaction; any other value makes GetConnection ask the pool
        /// for the connection bound to that transaction, so every statement this instance runs
        /// joins it.
        /// </summary>
        private int _transactionID;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves _transactionID at 0, so each call takes an ordinary pooled connection for the
        /// site.
        /// </summary>
        public Article()
        {
        }

        /// <summary>
        /// Use this when the article writes must commit or roll back together with other work
        /// already running under the given transaction ID.
        /// </summary>
        public Article(int transactionID)
        {
            _transactionID = transactionID;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Resolves the site's connection name through _site and fetches a connection from
        /// ConnectionPool, so the site ID alone decides which database a call touches.
        /// </summary>
        private Connection GetConnection(int siteID)
        {
            if (_transactionID == 0)
                return ConnectionPool.GetConnection(_site.GetConnectionName(siteID));
            else
                return ConnectionPool.GetConnection(_site.GetConnectionName(siteID), _transactionID);
        }

        /// <summary>
        /// Makes sure _dataIndex holds an entry for the site, reading existing IDs or creating the
        /// table on first use. If _site.Exists returns false, no entry is added and the next call
        /// tries again. Add indexes _dataIndex[siteID] directly, so it needs a site that exists.
        /// </summary>
        private void Load(int siteID)
        {
            // This check without the lock is the fast path: once a site is indexed, later calls
            // return at once and never wait on _dataLock.
            if (!_dataIndex.ContainsKey(siteID))
            {
                lock (_dataLock)
                {
                    // The key is tested again under the lock because another thread may have
                    // loaded the site between the first check and taking the lock. Without this
                    // second test, the final Dictionary.Add would throw on a duplicate key.
                    if (!_dataIndex.ContainsKey(siteID) && _site.Exists(siteID))
                    {
                        Connection conn = GetConnection(siteID);

                        // The query names several columns and orders by ID, but only ID is read
                        // from each row below. The other values stay in the database and are
                        // changed through the update methods.
                        string cmdText = SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,IsImage,IsMedia,IsOther,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished", null, "ID asc", false, 0, "ID");

                        try
                        {
                            // A missing table is expected to make this call throw, which moves
                            // control to the catch block that decides whether to create the table.
                            DataTable dt = conn.SelectTop(cmdText);
                            Model.Article model = null;

                            // The site entry is filled first and registered after the rows are
                            // read, so another thread never sees it half filled.
                            Dictionary<int, Model.Article> articles = new Dictionary<int, Model.Article>();

                            // A null table is treated as a site with no articles, so an empty
                            // dictionary is still registered for it.
                            if (dt != null)
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    model = new Model.Article();
                                    // Convert.ToInt32 turns the provider's numeric type into an
                                    // int, so the same code works whether the database returns an
                                    // int, a long or a decimal for ID.
                                    model.ID = System.Convert.ToInt32(dt.Rows[i]["ID"]);
                                    // IDs are the primary key in every table definition below, so
                                    // Dictionary.Add should not meet a duplicate key here.
                                    articles.Add(model.ID, model);
                                }

                                dt.Dispose();
                            }
                            // The entry is registered only after every row was read; if reading
                            // throws, no partial set of IDs is left in the shared index.
                            _dataIndex.Add(siteID, articles);
                        }
                        catch (Exception ex)
                        {
                            // Despite its name, this flag turns true when the site's table is not
                            // among those the connection lists, and it leads to creating the
                            // table.
                            bool isHaveTable = false;
                            String[] tables = conn.ShowTablesAndViews();

                            // When the connection cannot list its tables, the table is assumed
                            // missing and creation is attempted.
                            if (tables == null)
                            {
                                isHaveTable = true;
                            }
                            else
                            {
                                // Walks the listed names, matching them to the table name
                                // case-insensitively through ToLower. For site 3 with tables
                                // {"channel", "Article3"}, the loop breaks at index 1 and the flag
                                // stays false. For site 5, index 1 is the last entry and does not
                                // match, so the flag becomes true. An empty array never enters the
                                // loop, so the flag stays false and the error is rethrown.
                                for (int i = 0; i < tables.Length; i++)
                                {
                                    if (tables[i].ToLower() == "article" + siteID)
                                        break;

                                    if (i == tables.Length - 1)
                                        isHaveTable = true;
                                }
                            }

                            // Only a table that is confirmed missing, or a table list that cannot
                            // be read, leads to creation. Any other read failure with the table
                            // present is rethrown to the caller.
                            if (isHaveTable)
                            {
                                #region 创建表

                                // All four branches build the same 30 columns in the same order,
                                // only with each database's type names. A column added to one
                                // branch and to Add's insert list must be added to the others too.
                                if (conn.Type == ConnectionType.Access)
                                {
                                    StringBuilder tableCmd = new StringBuilder();

                                    // The table name is built from the numeric site ID, so each
                                    // site gets its own table, such as Article7 for site 7.
                                    tableCmd.Append("CREATE TABLE Article" + siteID + "(");
                                    tableCmd.Append("ID integer not null,");
                                    tableCmd.Append("ChannelID integer not null,");
                                    tableCmd.Append("Title nvarchar(50) not null,");
                                    tableCmd.Append("TitleStyle nvarchar(50) null,");
                                    tableCmd.Append("IsImage bit not null,");
                                    tableCmd.Append("IsMedia bit not null,");
                                    tableCmd.Append("IsOther bit not null,");
                                    tableCmd.Append("Content ntext null,");
                                    tableCmd.Append("Url varchar(255) not null,");
                                    tableCmd.Append("WapUrl varchar(255) not null,");
                                    tableCmd.Append("CreateDate datetime not null,");
                                    tableCmd.Append("UpdateDate datetime not null,");
                                    tableCmd.Append("Source nvarchar(50) null,");
                                    tableCmd.Append("Author nvarchar(50) null,");
                                    tableCmd.Append("Summary nvarchar(255) null,");
                                    tableCmd.Append("ImageUrl varchar(150) null,");
                                    tableCmd.Append("Tags nvarchar(100) null,");
                                    tableCmd.Append("SeoTitle nvarchar(50) null,");
                                    tableCmd.Append("SeoKeywords nvarchar(255) null,");
                                    tableCmd.Append("SeoDescription nvarchar(255) null,");
                                    tableCmd.Append("TopNumber integer not null,");
                                    tableCmd.Append("IsDeleted bit not null,");
                                    tableCmd.Append("IsChecked bit not null,");
                                    tableCmd.Append("IsPassed bit not null,");
                                    tableCmd.Append("IsPublished bit not null,");
                                    tableCmd.Append("NoPassedReason nvarchar(255) null,");
                                    tableCmd.Append("CreateAccountID integer not null,");
                                    tableCmd.Append("CreateAccountName nvarchar(50) not null,");
                                    tableCmd.Append("UpdateAccountID integer not null,");
                                    tableCmd.Append("UpdateAccountName nvarchar(50) not null,");
                                    tableCmd.Append("PRIMARY KEY(ID)");
                                    tableCmd.Append(")");

                                    conn.CreateTable(tableCmd.ToString());
                                }
                                else if (conn.Type == ConnectionType.SqlServer)
                                {
                                    StringBuilder tableCmd = new StringBuilder();

                                    tableCmd.Append("CREATE TABLE Article" + siteID + "(");
                                    tableCmd.Append("ID int primary key,");
                                    tableCmd.Append("ChannelID int not null,");
                                    tableCmd.Append("Title nvarchar(50) not null,");
                                    tableCmd.Append("TitleStyle nvarchar(50) null,");
                                    tableCmd.Append("IsImage bit not null,");
                                    tableCmd.Append("IsMedia bit not null,");
                                    tableCmd.Append("IsOther bit not null,");
                                    tableCmd.Append("Content ntext null,");
                                    tableCmd.Append("Url varchar(255) not null,");
                                    tableCmd.Append("WapUrl varchar(255) not null,");
                                    tableCmd.Append("CreateDate datetime not null,");
                                    tableCmd.Append("UpdateDate datetime not null,");
                                    tableCmd.Append("Source nvarchar(50) null,");
                                    tableCmd.Append("Author nvarchar(50) null,");
                                    tableCmd.Append("Summary nvarchar(255) null,");
                                    tableCmd.Append("ImageUrl varchar(150) null,");
                                    tableCmd.Append("Tags nvarchar(100) null,");
                                    tableCmd.Append("SeoTitle nvarchar(50) null,");
                                    tableCmd.Append("SeoKeywords nvarchar(255) null,");
                                    tableCmd.Append("SeoDescription nvarchar(255) null,");
                                    tableCmd.Append("TopNumber int not null,");
                                    tableCmd.Append("IsDeleted bit not null,");
                                    tableCmd.Append("IsChecked bit not null,");
                                    tableCmd.Append("IsPassed bit not null,");
                                    tableCmd.Append("IsPublished bit not null,");
                                    tableCmd.Append("NoPassedReason nvarchar(255) null,");
                                    tableCmd.Append("CreateAccountID int not null,");
                                    tableCmd.Append("CreateAccountName nvarchar(50) not null,");
                                    tableCmd.Append("UpdateAccountID int not null,");
                                    tableCmd.Append("UpdateAccountName nvarchar(50) not null");
                                    tableCmd.Append(")");

                                    conn.CreateTable(tableCmd.ToString());
                                }
                                else if (conn.Type == ConnectionType.MySql)
                                {
                                    StringBuilder tableCmd = new StringBuilder();

                                    tableCmd.Append("CREATE TABLE Article" + siteID + "(");
                                    tableCmd.Append("ID int(11) not null,");
                                    tableCmd.Append("ChannelID int(11) not null,");
                                    tableCmd.Append("Title varchar(50) not null,");
                                    tableCmd.Append("TitleStyle varchar(50) default null,");
                                    tableCmd.Append("IsImage bit not null,");
                                    tableCmd.Append("IsMedia bit not null,");
                                    tableCmd.Append("IsOther bit not null,");
                                    tableCmd.Append("Content longtext default null,");
                                    tableCmd.Append("Url varchar(255) not null,");
                                    tableCmd.Append("WapUrl varchar(255) not null,");
                                    tableCmd.Append("CreateDate datetime not null,");
                                    tableCmd.Append("UpdateDate datetime not null,");
                                    tableCmd.Append("Source varchar(50) default null,");
                                    tableCmd.Append("Author varchar(50) default null,");
                                    tableCmd.Append("Summary varchar(255) default null,");
                                    tableCmd.Append("ImageUrl varchar(150) default null,");
                                    tableCmd.Append("Tags varchar(100) default null,");
                                    tableCmd.Append("SeoTitle varchar(50) default null,");
                                    tableCmd.Append("SeoKeywords varchar(255) default null,");
                                    tableCmd.Append("SeoDescription varchar(255) default null,");
                                    tableCmd.Append("TopNumber int(11) not null,");
                                    tableCmd.Append("IsDeleted bit not null,");
                                    tableCmd.Append("IsChecked bit not null,");
                                    tableCmd.Append("IsPassed bit not null,");
                                    tableCmd.Append("IsPublished bit not null,");
                                    tableCmd.Append("NoPassedReason varchar(255) default null,");
                                    tableCmd.Append("CreateAccountID int(11) not null,");
                                    tableCmd.Append("CreateAccountName varchar(50) not null,");
                                    tableCmd.Append("UpdateAccountID int(11) not null,");
                                    tableCmd.Append("UpdateAccountName varchar(50) not null,");
                                    tableCmd.Append("PRIMARY KEY(ID)");
                                    tableCmd.Append(")");

                                    conn.CreateTable(tableCmd.ToString());
                                }
                                else if (conn.Type == ConnectionType.Oracle)
                                {
                                    StringBuilder tableCmd = new StringBuilder();

                                    tableCmd.Append("CREATE TABLE Article" + siteID + "(");
                                    tableCmd.Append("ID number(19,0) primary key,");
                                    tableCmd.Append("ChannelID number(10,0) not null,");
                                    tableCmd.Append("Title nvarchar2(50) not null,");
                                    tableCmd.Append("TitleStyle nvarchar2(50) default null,");
                                    tableCmd.Append("IsImage number(1,0) not null,");
                                    tableCmd.Append("IsMedia number(1,0) not null,");
                                    tableCmd.Append("IsOther number(1,0) not null,");
                                    tableCmd.Append("Content clob default null,");
                                    tableCmd.Append("Url varchar2(255) not null,");
                                    tableCmd.Append("WapUrl varchar2(255) not null,");
                                    tableCmd.Append("CreateDate date not null,");
                                    tableCmd.Append("UpdateDate date not null,");
                                    tableCmd.Append("Source nvarchar2(50) default null,");
                                    tableCmd.Append("Author nvarchar2(50) default null,");
                                    tableCmd.Append("Summary nvarchar2(255) default null,");
                                    tableCmd.Append("ImageUrl varchar2(150) default null,");
                                    tableCmd.Append("Tags nvarchar2(100) default null,");
                                    tableCmd.Append("SeoTitle nvarchar2(50) default null,");
                                    tableCmd.Append("SeoKeywords nvarchar2(255) default null,");
                                    tableCmd.Append("SeoDescription nvarchar2(255) default null,");
                                    tableCmd.Append("TopNumber number(10,0) not null,");
                                    tableCmd.Append("IsDeleted number(1,0) not null,");
                                    tableCmd.Append("IsChecked number(1,0) not null,");
                                    tableCmd.Append("IsPassed number(1,0) not null,");
                                    tableCmd.Append("IsPublished number(1,0) not null,");
                                    tableCmd.Append("NoPassedReason nvarchar2(255) default null,");
                                    tableCmd.Append("CreateAccountID number(10,0) not null,");
                                    tableCmd.Append("CreateAccountName nvarchar2(50) not null,");
                                    tableCmd.Append("UpdateAccountID number(10,0) not null,");
                                    tableCmd.Append("UpdateAccountName nvarchar2(50) not null");
                                    tableCmd.Append(")");

                                    conn.CreateTable(tableCmd.ToString());
                                }

                                // These indexes match the filters and ordering the update methods
                                // and listings rely on: TopIndex sorts by TopNumber, then newest
                                // CreateDate, then highest ID. The separate ChannelID index serves
                                // the channel-scoped updates. Each index is named by the third
                                // argument, so a second run on the same table would collide on
                                // names.
                                conn.CreateIndex(SqlString.CreateIndex(conn.Type, "Article" + siteID, "TopIndex", "TopNumber asc,CreateDate desc,ID desc", false));
                                conn.CreateIndex(SqlString.CreateIndex(conn.Type, "Article" + siteID, "ChannelID", "ChannelID asc", false));
                                conn.CreateIndex(SqlString.CreateIndex(conn.Type, "Article" + siteID, "Title", "Title asc", false));
                                conn.CreateIndex(SqlString.CreateIndex(conn.Type, "Article" + siteID, "CreateDate", "CreateDate asc", false));
                                conn.CreateIndex(SqlString.CreateIndex(conn.Type, "Article" + siteID, "UpdateDate", "UpdateDate asc", false));

                                // The new table holds no rows, so the site starts with an empty ID
                                // set, and Add will hand out ID 1 first.
                                _dataIndex.Add(siteID, new Dictionary<int, Model.Article>());
                                #endregion
                            }
                            else
                            {
                                // Rethrowing leaves _dataIndex without an entry for the site, so
                                // the next call tries to load it again.
                                throw ex;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// Inserts one article and returns nothing. The new ID is chosen here rather than by the
        /// database, so callers cannot learn it from this method.
        /// </summary>
        public void Add(int siteID, int channelID, string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string content, string url, string wapUrl, DateTime createDate, DateTime updateDate, string source, string author, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, int topNumber, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string noPassedReason, int createAccountID, string createAccountName, int updateAccountID, string updateAccountName)
        {
            // Load runs before the lock is taken, because it takes _dataLock itself and then
            // leaves the lock again before this method enters it.
            Load(siteID);

            // Choosing the ID, inserting the row and recording the ID all happen under one lock.
            // This keeps two concurrent Add calls for the same process from choosing the same ID.
            lock (_dataLock)
            {
                // Finds the smallest positive ID not yet in the index, filling gaps. With IDs {1,
                // 2, 4} stored, the loop tests 1 and 2, stops at 3 and uses 3. The next Add then
                // skips 4 and gets 5.
                int id = 1;
                while (_dataIndex[siteID].ContainsKey(id))
                {
                    id++;
                }

                Connection conn = GetConnection(siteID);
                ConnectionType connectionType = conn.Type;
                string tableName = "Article" + siteID;
                // Column names and values are passed as two parallel arrays, so the order of the
                // 30 names must match the order of the 30 FieldValue conversions exactly.
                string cmdText = SqlString.Insert(connectionType, tableName, new string[] { "ID", "ChannelID", "Title", "TitleStyle", "IsImage", "IsMedia", "IsOther", "Content", "Url", "WapUrl", "CreateDate", "UpdateDate", "Source", "Author", "Summary", "ImageUrl", "Tags", "SeoTitle", "SeoKeywords", "SeoDescription", "TopNumber", "IsDeleted", "IsChecked", "IsPassed", "IsPublished", "NoPassedReason", "CreateAccountID", "CreateAccountName", "UpdateAccountID", "UpdateAccountName" }, new string[] { FieldValue.Int(conn.Type, id), FieldValue.Int(conn.Type, channelID), FieldValue.String(conn.Type, title), FieldValue.String(conn.Type, titleStyle), FieldValue.Bool(conn.Type, isImage), FieldValue.Bool(conn.Type, isMedia), FieldValue.Bool(conn.Type, isOther), FieldValue.String(conn.Type, content), FieldValue.String(conn.Type, url), FieldValue.String(conn.Type, wapUrl), FieldValue.DateTime(conn.Type, createDate), FieldValue.DateTime(conn.Type, updateDate), FieldValue.String(conn.Type, source), FieldValue.String(conn.Type, author), FieldValue.String(conn.Type, summary), FieldValue.String(conn.Type, imageUrl), FieldValue.String(conn.Type, tags), FieldValue.String(conn.Type, seoTitle), FieldValue.String(conn.Type, seoKeywords), FieldValue.String(conn.Type, seoDescription), FieldValue.Int(conn.Type, topNumber), FieldValue.Bool(conn.Type, isDeleted), FieldValue.Bool(conn.Type, isChecked), FieldValue.Bool(conn.Type, isPassed), FieldValue.Bool(conn.Type, isPublished), FieldValue.String(conn.Type, noPassedReason), FieldValue.Int(conn.Type, createAccountID), FieldValue.String(conn.Type, createAccountName), FieldValue.Int(conn.Type, updateAccountID), FieldValue.String(conn.Type, updateAccountName) });
                // If the insert throws, the lock is released and the ID is never recorded, so the
                // same ID is offered again on the next call.
                conn.Insert(cmdText);

                // The cached model carries only the ID; the index is used here to track which IDs
                // are taken, not as a copy of the row.
                Model.Article model = new Model.Article();
                model.ID = id;

                // The ID is recorded only after a successful insert. Under a transaction that
                // later rolls back, the index still lists this ID, so Add will not reuse it.
                _dataIndex[siteID].Add(id, model);
            }
        }

        /// <summary>
        /// Lowers one article's TopNumber by 1 inside the database, so the new value depends on the
        /// stored value, not on anything cached. Nothing here stops it from going below zero.
        /// </summary>
        public int DecTopNumber(int siteID, int id)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            // The new value is passed as the SQL expression "TopNumber-1" rather than a FieldValue
            // literal, so the database computes the decrement row by row.
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "TopNumber" }, new string[] { "TopNumber-1" }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Shifts a whole block of pinned positions in one channel down by 1. Both bounds are
        /// inclusive: with begin 3 and end 5, rows at 3, 4 and 5 become 2, 3 and 4. This keeps an
        /// order free of gaps when an item between them is moved.
        /// </summary>
        public int DecTopNumber(int siteID, int channelID, int beginTopNumber, int endTopNumber)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            // Reversed bounds, with begin greater than end, match no rows and change nothing.
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "TopNumber" }, new string[] { "TopNumber-1" }, "ChannelID=" + FieldValue.Int(conn.Type, channelID) + " and TopNumber<=" + FieldValue.Int(conn.Type, endTopNumber) + " and TopNumber>=" + FieldValue.Int(conn.Type, beginTopNumber));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Raises one article's TopNumber by 1 with the expression "TopNumber+1", computed by the
        /// database in the same way as the decrement.
        /// </summary>
        public int IncTopNumber(int siteID, int id)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "TopNumber" }, new string[] { "TopNumber+1" }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Sets an absolute TopNumber for one article. Unlike the increment and decrement methods,
        /// the value comes from the caller and does not depend on what is stored.
        /// </summary>
        public int UpdateTopNumber(int siteID, int id, int topNumber)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "TopNumber" }, new string[] { FieldValue.Int(conn.Type, topNumber) }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Writes the IsDeleted flag of one row. The row stays in the table and its ID stays in the
        /// index, so Add never reuses the ID of a row flagged this way.
        /// </summary>
        public int UpdateIsDeleted(int siteID, int id, bool isDeleted)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsDeleted" }, new string[] { FieldValue.Bool(conn.Type, isDeleted) }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Applies the same flag to every listed ID in one statement, using an "ID in(...)"
        /// condition built by FieldValue.Ints.
        /// </summary>
        public int UpdateIsDeleted(int siteID, int[] ids, bool isDeleted)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsDeleted" }, new string[] { FieldValue.Bool(conn.Type, isDeleted) }, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Writes only IsChecked for one row; the pass/fail and published flags are left as they
        /// are.
        /// </summary>
        public int UpdateIsChecked(int siteID, int id, bool isChecked)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsChecked" }, new string[] { FieldValue.Bool(conn.Type, isChecked) }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Bulk form of the IsChecked update, using an "ID in(...)" condition over the given IDs.
        /// </summary>
        public int UpdateIsChecked(int siteID, int[] ids, bool isChecked)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsChecked" }, new string[] { FieldValue.Bool(conn.Type, isChecked) }, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Writes the pass flag and the rejection reason together in one statement, so the two
        /// columns never disagree about the same review.
        /// </summary>
        public int UpdateIsPassed(int siteID, int id, bool isPassed, string noPassedReason)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPassed", "NoPassedReason" }, new string[] { FieldValue.Bool(conn.Type, isPassed), FieldValue.String(conn.Type, noPassedReason) }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Gives every listed row the same pass flag and the same reason text.
        /// </summary>
        public int UpdateIsPassed(int siteID, int[] ids, bool isPassed, string noPassedReason)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPassed", "NoPassedReason" }, new string[] { FieldValue.Bool(conn.Type, isPassed), FieldValue.String(conn.Type, noPassedReason) }, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Writes only IsPassed and leaves NoPassedReason as stored, so a reason from an earlier
        /// rejection survives if the caller does not clear it.
        /// </summary>
        public int UpdateIsPassed(int siteID, int id, bool isPassed)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPassed" }, new string[] { FieldValue.Bool(conn.Type, isPassed) }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Bulk form of the IsPassed update that leaves NoPassedReason untouched on every listed
        /// row.
        /// </summary>
        public int UpdateIsPassed(int siteID, int[] ids, bool isPassed)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPassed" }, new string[] { FieldValue.Bool(conn.Type, isPassed) }, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Sets IsPublished for one row, whatever its current value.
        /// </summary>
        public int UpdateIsPublished(int siteID, int id, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPublished" }, new string[] { FieldValue.Bool(conn.Type, isPublished) }, "ID=" + FieldValue.Int(conn.Type, id));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Bulk form that sets IsPublished on every listed ID in one statement.
        /// </summary>
        public int UpdateIsPublished(int siteID, int[] ids, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPublished" }, new string[] { FieldValue.Bool(conn.Type, isPublished) }, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Switches every article of one channel to the given published state.
        /// </summary>
        public int UpdateIsPublishedByChannelID(int siteID, int channelID, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            // The extra "IsPublished = opposite value" condition limits the update to rows that
            // will change. Rows already in the target state are not written.
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPublished" }, new string[] { FieldValue.Bool(conn.Type, isPublished) }, "ChannelID=" + FieldValue.Int(conn.Type, channelID) + " and IsPublished=" + FieldValue.Bool(conn.Type, !isPublished));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Same as the single-channel form, but for several channels at once through a "ChannelID
        /// in(...)" condition.
        /// </summary>
        public int UpdateIsPublishedByChannelID(int siteID, int[] channelIDs, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPublished" }, new string[] { FieldValue.Bool(conn.Type, isPublished) }, "ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsPublished=" + FieldValue.Bool(conn.Type, !isPublished));

            return conn.Update(cmdText);
        }

        /// <summary>
        /// Switches every article in the site's table to the given published state, whatever its
        /// channel.
        /// </summary>
        public int UpdateIsPublishedBySiteID(int siteID, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            ConnectionType connectionType = conn.Type;
            string tableName = "Article" + siteID;
            // Only rows whose flag differs from the target are matched, so rows already in the
            // target state are not written.
            string cmdText = SqlString.Update(connectionType, tableName, new string[] { "IsPublished" }, new string[] { FieldValue.Bool(conn.Type, isPublished) }, "IsPublished=" + FieldValue.Bool(conn.Type, !isPublished));

            return conn.Update(cmdText);
        }
        #endregion
    }
}
