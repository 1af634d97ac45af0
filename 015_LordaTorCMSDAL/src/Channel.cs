/*
 * Keeps an in-memory copy of each site's channel table and answers channel lookups, trees, lists
 * and pages from it, while writes go to the database first and then patch that copy. Load fills
 * two shared static maps for a site on first use, under a lock: one finds a channel by id, the
 * other groups channels by parent, sorted by a key built from TopNumber and ID. Both maps hold the
 * same model objects, so every write has to keep them in step. If the select fails because the
 * site's table is missing, Load creates the table in the connection's dialect and caches the site
 * as empty. Read methods copy models into rows shaped by a shared DataTable template, resolving
 * URL and image placeholders through the site, file-server, article and quote helpers. Almost
 * every public method calls Load(siteID) first; GetUrls, GetUrl and GetWapUrl do not, so they need
 * the site already cached.
 */
using System;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.CMS.DAL
{
	/// <summary>
	/// 栏目操作
	/// </summary>
	public class Channel
	{
		/// <summary>
		/// Lock object used only inside Load, to serialise the first load of a site. Later reads
		/// and writes of the two maps do not take it.
		/// </summary>
		private static object _dataLock;
		/// <summary>
		/// Column template for every row and table returned here. NewRow gives detached rows and
		/// Clone gives empty tables with the same columns. RealImageUrl, ChildCount, IsFolded and
		/// Depth are not read from the database; the read methods compute them.
		/// </summary>
		private static DataTable _dataStruct;
		/// <summary>
		/// Maps siteID to parentID to that parent's children, sorted by the decimal key TopNumber +
		/// ID / 10^10. Top-level channels sit under parent 0. A parent may have no entry or an
		/// empty list, so readers check both ContainsKey and Count.
		/// </summary>
		private static System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<decimal, Model.Channel>>> _data;
		/// <summary>
		/// Maps siteID to id to channel model. These are the same objects stored as values in
		/// _data, so a field set through one map shows in the other. An entry for siteID here is
		/// what marks the site as loaded.
		/// </summary>
		private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, Model.Channel>> _dataIndex;
		/// <summary>
		/// Helpers shared by all instances: _site supplies connection names, existence checks and
		/// base URLs; _server supplies file names and image addresses; _manager and _permissions
		/// decide editor access; _article and _quote supply first-item URLs.
		/// </summary>
		private static Site _site;
		private static FileServer.DAL.Server _server;
		private static Manager _manager;
		private static Permissions _permissions;
		private static CMSArticle.DAL.Article _article;
		private static CMSQuote.DAL.Quote _quote;

		/// <summary>
		/// A value of 0 means the instance was built without a transaction. Any other value comes
		/// from the transaction constructor, and GetConnection adds it to the pool request.
		/// </summary>
		private int _transactionID;


		/// <summary>
		/// Runs once, before the type is first used. It creates the shared caches and helpers and
		/// defines the row template. Columns are added untyped, so they default to string, and the
		/// typed ones are switched afterwards. Changing DataType is allowed at this point because
		/// the table holds no rows yet.
		/// </summary>
		static Channel()
		{
			_dataLock = new object();
			_dataStruct = new DataTable("datatable");
			_data = new System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<decimal, Model.Channel>>>();
			_dataIndex = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, Model.Channel>>();
			_site = new Site();
			_server = new FileServer.DAL.Server();
			_manager = new Manager();
			_permissions = new Permissions();
			_article = new CMSArticle.DAL.Article();
			_quote = new CMSQuote.DAL.Quote();

			_dataStruct = new DataTable("datatable");
			_dataStruct.Columns.Add("ID");
			_dataStruct.Columns.Add("ParentID");
			_dataStruct.Columns.Add("FullName");
			_dataStruct.Columns.Add("Type");
			_dataStruct.Columns.Add("Url");
			_dataStruct.Columns.Add("WapUrl");
			_dataStruct.Columns.Add("Summary");
			_dataStruct.Columns.Add("ImageUrl");
			_dataStruct.Columns.Add("RealImageUrl");
			_dataStruct.Columns.Add("Tags");
			_dataStruct.Columns.Add("SeoTitle");
			_dataStruct.Columns.Add("SeoKeywords");
			_dataStruct.Columns.Add("SeoDescription");
			_dataStruct.Columns.Add("TopNumber");
			_dataStruct.Columns.Add("IsOpened");
			_dataStruct.Columns.Add("IsCheck");
			_dataStruct.Columns.Add("IsShowComment");
			_dataStruct.Columns.Add("IndexTemplatePath");
			_dataStruct.Columns.Add("ContentTemplatePath");
			_dataStruct.Columns.Add("SearchTemplatePath");
			_dataStruct.Columns.Add("SearchQuoteTemplatePath");
			_dataStruct.Columns.Add("SearchArticleTemplatePath");
			_dataStruct.Columns.Add("WapIndexTemplatePath");
			_dataStruct.Columns.Add("WapContentTemplatePath");
			_dataStruct.Columns.Add("WapSearchTemplatePath");
			_dataStruct.Columns.Add("WapSearchQuoteTemplatePath");
			_dataStruct.Columns.Add("WapSearchArticleTemplatePath");
			_dataStruct.Columns.Add("RootPath");
			_dataStruct.Columns.Add("ChildCount");
			_dataStruct.Columns.Add("IsFolded");
			_dataStruct.Columns.Add("Depth");
			// Only the columns below get non-string types. A new typed column must have its
			// DataType set here, before any row or clone is made from the template.
			_dataStruct.Columns["ID"].DataType = System.Type.GetType("System.Int32");
			_dataStruct.Columns["ParentID"].DataType = System.Type.GetType("System.Int32");
			_dataStruct.Columns["Type"].DataType = System.Type.GetType("System.Byte");
			_dataStruct.Columns["TopNumber"].DataType = System.Type.GetType("System.Int32");
			_dataStruct.Columns["IsOpened"].DataType = System.Type.GetType("System.Boolean");
			_dataStruct.Columns["IsCheck"].DataType = System.Type.GetType("System.Boolean");
			_dataStruct.Columns["IsShowComment"].DataType = System.Type.GetType("System.Boolean");
			_dataStruct.Columns["ChildCount"].DataType = System.Type.GetType("System.Int32");
			_dataStruct.Columns["IsFolded"].DataType = System.Type.GetType("System.Boolean");
			_dataStruct.Columns["Depth"].DataType = System.Type.GetType("System.Int32");
		}

		/// <summary>
		/// 无事务构造函数
		/// </summary>
		public Channel()
		{

		}
		
		/// <summary>
		/// 事务构造函数
		/// </summary>
		/// <param name="transactionID">TransactionID</param>
		public Channel(int transactionID)
		{
			_transactionID = transactionID;
		}

		/// <summary>
		/// Looks up the site's connection name through _site on every call. With _transactionID 0
		/// the pool is asked by name only; otherwise the transaction id is passed as well, so all
		/// SQL from this instance uses that pool entry.
		/// </summary>
		private Connection GetConnection(int siteID)
		{
			if (_transactionID == 0)
			{
				return ConnectionPool.GetConnection(_site.GetConnectionName(siteID));
			}
			else
			{
				return ConnectionPool.GetConnection(_site.GetConnectionName(siteID), _transactionID);
			}
		}

		/// <summary>
		/// Loads a site's channels into both maps the first time any method needs them. The outer
		/// ContainsKey check lets an already loaded site skip the lock entirely. A site for which
		/// _site.Exists returns false is never cached, so the _dataIndex[siteID] lookups in callers
		/// then throw KeyNotFoundException.
		/// </summary>
		private void Load(int siteID)
		{
			if (!_dataIndex.ContainsKey(siteID))
			{
				lock (_dataLock)
				{
					// Checked again inside the lock, because another thread may have finished
					// loading this site while this one was waiting.
					if (!_dataIndex.ContainsKey(siteID) && _site.Exists(siteID))
					{
						Connection conn = GetConnection(siteID);

						// Selects all 27 stored columns of table Channel{siteID}, ordered by ID
						// ascending. The remaining arguments are passed to SqlString.SelectTop as
						// given.
						string sql = SqlString.SelectTop(conn.Type, "Channel" + siteID, "ID,ParentID,FullName,Type,RootPath,Url,WapUrl,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsOpened,IsCheck,IsShowComment,IndexTemplatePath,ContentTemplatePath,SearchTemplatePath,SearchQuoteTemplatePath,SearchArticleTemplatePath,WapIndexTemplatePath,WapContentTemplatePath,WapSearchTemplatePath,WapSearchQuoteTemplatePath,WapSearchArticleTemplatePath", null, "ID asc", false, 0, "ID");
						try
						{
							// The select runs inside the try so that a missing table can be
							// detected and created in the catch block below.
							DataTable result = conn.SelectTop(sql);

							Model.Channel model = null;
							decimal number = 0;
							// The per-site containers are filled locally and registered only after
							// every row is read. If a row fails to convert, the site is not cached.
							System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<decimal, Model.Channel>> data = new System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<decimal, Model.Channel>>();
							System.Collections.Generic.Dictionary<int, Model.Channel> dataIndex = new System.Collections.Generic.Dictionary<int, Model.Channel>();

							// A null result is treated like an empty table: the loop is skipped
							// and the site is cached with no channels.
							if (result != null)
							{
								// Each row becomes one model stored in both local maps. A
								// duplicate ID makes dataIndex.Add throw ArgumentException, which
								// ends up in the catch block below; since the table exists, the
								// exception is rethrown.
								for (int index = 0; index < result.Rows.Count; index++)
								{
									model = new Model.Channel();
									model.ID = System.Convert.ToInt32(result.Rows[index]["ID"]);
									model.ParentID = System.Convert.ToInt32(result.Rows[index]["ParentID"]);
									model.FullName = result.Rows[index]["FullName"].ToString();
									model.Type = System.Convert.ToByte(result.Rows[index]["Type"]);
									model.RootPath = result.Rows[index]["RootPath"].ToString();
									model.Url = result.Rows[index]["Url"].ToString();
									model.WapUrl = result.Rows[index]["WapUrl"].ToString();
									model.Summary = result.Rows[index]["Summary"].ToString();
									model.ImageUrl = result.Rows[index]["ImageUrl"].ToString();
									model.Tags = result.Rows[index]["Tags"].ToString();
									model.SeoTitle = result.Rows[index]["SeoTitle"].ToString();
									model.SeoKeywords = result.Rows[index]["SeoKeywords"].ToString();
									model.SeoDescription = result.Rows[index]["SeoDescription"].ToString();
									model.TopNumber = System.Convert.ToInt32(result.Rows[index]["TopNumber"]);
									// This unqualified Convert is not System.Convert, which has no
									// ToBool method. The numeric fields use System.Convert
									// explicitly.
									model.IsOpened = Convert.ToBool(result.Rows[index]["IsOpened"]);
									model.IsCheck = Convert.ToBool(result.Rows[index]["IsCheck"]);
									model.IsShowComment = Convert.ToBool(result.Rows[index]["IsShowComment"]);
									model.IndexTemplatePath = result.Rows[index]["IndexTemplatePath"].ToString();
									model.ContentTemplatePath = result.Rows[index]["ContentTemplatePath"].ToString();
									model.SearchTemplatePath = result.Rows[index]["SearchTemplatePath"].ToString();
									model.SearchQuoteTemplatePath = result.Rows[index]["SearchQuoteTemplatePath"].ToString();
									model.SearchArticleTemplatePath = result.Rows[index]["SearchArticleTemplatePath"].ToString();
									model.WapIndexTemplatePath = result.Rows[index]["WapIndexTemplatePath"].ToString();
									model.WapContentTemplatePath = result.Rows[index]["WapContentTemplatePath"].ToString();
									model.WapSearchTemplatePath = result.Rows[index]["WapSearchTemplatePath"].ToString();
									model.WapSearchQuoteTemplatePath = result.Rows[index]["WapSearchQuoteTemplatePath"].ToString();
									model.WapSearchArticleTemplatePath = result.Rows[index]["WapSearchArticleTemplatePath"].ToString();
									dataIndex.Add(model.ID, model);
									// A parent's list is created the first time one of its
									// children is read, so only parents that have children get an
									// entry from Load.
									if (!data.ContainsKey(model.ParentID))
									{
										data.Add(model.ParentID, new System.Collections.Generic.SortedList<decimal, Model.Channel>());
									}
									// Sort key within the parent's list: the integer part is
									// TopNumber and the fraction is the ID. TopNumber 3 with ID 25
									// gives 3.0000000025, which sorts after 3.0000000007 (ID 7)
									// and before 4.0000000001. int.MaxValue / 10^10 is below 0.22,
									// so for positive IDs the key always lies strictly between
									// TopNumber and TopNumber + 1, and two IDs never share a key.
									number = model.TopNumber + (decimal)model.ID / 10000000000M;
									data[model.ParentID].Add(number, model);
								}
								// The DataTable is no longer needed once every row has been copied
								// into models.
								result.Dispose();
							}
							// _data is registered before _dataIndex because Load treats the
							// _dataIndex entry as the loaded flag. A reader that sees the flag
							// outside the lock therefore also finds the _data entry.
							_data.Add(siteID, data);
							_dataIndex.Add(siteID, dataIndex);
						}
						catch (Exception ex)
						{
							// Works out whether the failure came from a missing table. A null list
							// from ShowTablesAndViews counts as missing. Otherwise the flag is set
							// only when the last name is reached without matching channel{siteID}
							// after lowercasing. An empty array leaves the flag false, so the
							// original exception is rethrown.
							bool isTableNotExists = false;
							string[] objects = conn.ShowTablesAndViews();
							if (objects == null)
							{
								isTableNotExists = true;
							}
							else
							{
								for (int index = 0; index < objects.Length; index++)
								{
									if (objects[index].ToLower() == "channel" + siteID)
									{
										break;
									}
									else if (index == objects.Length - 1)
									{
										isTableNotExists = true;
									}
								}
							}
							if (isTableNotExists)
							{
								// SQL Server and Access both take this branch and share one
								// script; only the Type column differs, as tinyint or byte. A
								// connection type that matches none of the branches creates no
								// table but still gets the empty caches below.
								if (conn.Type == ConnectionType.Access || conn.Type == ConnectionType.SqlServer)
								{
									//创建表
									System.Text.StringBuilder strSql = new System.Text.StringBuilder();
									strSql.Append("CREATE TABLE Channel" + siteID + "(");
									strSql.Append("ID integer not null,");
									strSql.Append("ParentID integer not null,");
									strSql.Append("FullName nvarchar(50) not null,");
									// The column order and NOT NULL rules match what Add inserts:
									// ID, ParentID, FullName, Type, TopNumber and the three flags
									// are always supplied.
									strSql.Append(conn.Type == ConnectionType.SqlServer ? "Type tinyint not null," : "Type byte not null,");
									strSql.Append("RootPath nvarchar(50) null,");
									strSql.Append("Url varchar(255) null,");
									strSql.Append("WapUrl varchar(255) null,");
									strSql.Append("Summary nvarchar(255) null,");
									strSql.Append("ImageUrl varchar(150) null,");
									strSql.Append("Tags nvarchar(100) null,");
									strSql.Append("SeoTitle nvarchar(50) null,");
									strSql.Append("SeoKeywords nvarchar(255) null,");
									strSql.Append("SeoDescription nvarchar(255) null,");
									strSql.Append("TopNumber integer not null,");
									strSql.Append("IsOpened bit not null,");
									strSql.Append("IsCheck bit not null,");
									strSql.Append("IsShowComment bit not null,");
									strSql.Append("IndexTemplatePath nvarchar(50) null,");
									strSql.Append("ContentTemplatePath nvarchar(50) null,");
									strSql.Append("SearchTemplatePath nvarchar(50) null,");
									strSql.Append("SearchQuoteTemplatePath nvarchar(50) null,");
									strSql.Append("SearchArticleTemplatePath nvarchar(50) null,");
									strSql.Append("WapIndexTemplatePath nvarchar(50) null,");
									strSql.Append("WapContentTemplatePath nvarchar(50) null,");
									strSql.Append("WapSearchTemplatePath nvarchar(50) null,");
									strSql.Append("WapSearchQuoteTemplatePath nvarchar(50) null,");
									strSql.Append("WapSearchArticleTemplatePath nvarchar(50) null,");
									strSql.Append("PRIMARY KEY(ID)");
									strSql.Append(")");
									conn.CreateTable(strSql.ToString());
								}
								else if (conn.Type == ConnectionType.Access)
								{
									//创建表
									System.Text.StringBuilder strSql = new System.Text.StringBuilder();
									strSql.Append("CREATE TABLE Channel" + siteID + "(");
									strSql.Append("ID int primary key,");
									strSql.Append("ParentID int not null,");
									strSql.Append("FullName nvarchar(50) not null,");
									strSql.Append("Type tinyint not null,");
									strSql.Append("RootPath nvarchar(50) null,");
									strSql.Append("Url varchar(255) null,");
									strSql.Append("WapUrl varchar(255) null,");
									strSql.Append("Summary nvarchar(255) null,");
									strSql.Append("ImageUrl varchar(150) null,");
									strSql.Append("Tags nvarchar(100) null,");
									strSql.Append("SeoTitle nvarchar(50) null,");
									strSql.Append("SeoKeywords nvarchar(255) null,");
									strSql.Append("SeoDescription nvarchar(255) null,");
									strSql.Append("TopNumber int not null,");
									strSql.Append("IsOpened bit not null,");
									strSql.Append("IsCheck bit not null,");
									strSql.Append("IsShowComment bit not null,");
									strSql.Append("IndexTemplatePath nvarchar(50) null,");
									strSql.Append("ContentTemplatePath nvarchar(50) null,");
									strSql.Append("SearchTemplatePath nvarchar(50) null,");
									strSql.Append("SearchQuoteTemplatePath nvarchar(50) null,");
									strSql.Append("SearchArticleTemplatePath nvarchar(50) null,");
									strSql.Append("WapIndexTemplatePath nvarchar(50) null,");
									strSql.Append("WapContentTemplatePath nvarchar(50) null,");
									strSql.Append("WapSearchTemplatePath nvarchar(50) null,");
									strSql.Append("WapSearchQuoteTemplatePath nvarchar(50) null,");
									strSql.Append("WapSearchArticleTemplatePath nvarchar(50) null");
									strSql.Append(")");
									conn.CreateTable(strSql.ToString());
								}
								else if (conn.Type == ConnectionType.MySql)
								{
									//创建表
									System.Text.StringBuilder strSql = new System.Text.StringBuilder();
									// MySQL script: text columns use varchar rather than nvarchar,
									// and the optional ones declare default null.
									strSql.Append("CREATE TABLE Channel" + siteID + "(");
									strSql.Append("ID int(11) not null,");
									strSql.Append("ParentID int(11) not null,");
									strSql.Append("FullName varchar(50) not null,");
									strSql.Append("Type tinyint(11) not null,");
									strSql.Append("RootPath varchar(50) default null,");
									strSql.Append("Url varchar(255) default null,");
									strSql.Append("WapUrl varchar(255) default null,");
									strSql.Append("Summary varchar(255) default null,");
									strSql.Append("ImageUrl varchar(150) default null,");
									strSql.Append("Tags varchar(100) default null,");
									strSql.Append("SeoTitle varchar(50) default null,");
									strSql.Append("SeoKeywords varchar(255) default null,");
									strSql.Append("SeoDescription varchar(255) default null,");
									strSql.Append("TopNumber int(11) not null,");
									strSql.Append("IsOpened bit not null,");
									strSql.Append("IsCheck bit not null,");
									strSql.Append("IsShowComment bit not null,");
									strSql.Append("IndexTemplatePath varchar(50) default null,");
									strSql.Append("ContentTemplatePath varchar(50) default null,");
									strSql.Append("SearchTemplatePath varchar(50) default null,");
									strSql.Append("SearchQuoteTemplatePath varchar(50) default null,");
									strSql.Append("SearchArticleTemplatePath varchar(50) default null,");
									strSql.Append("WapIndexTemplatePath varchar(50) default null,");
									strSql.Append("WapContentTemplatePath varchar(50) default null,");
									strSql.Append("WapSearchTemplatePath varchar(50) default null,");
									strSql.Append("WapSearchQuoteTemplatePath varchar(50) default null,");
									strSql.Append("WapSearchArticleTemplatePath varchar(50) default null,");
									strSql.Append("PRIMARY KEY(ID)");
									strSql.Append(")");
									conn.CreateTable(strSql.ToString());
								}
								else if (conn.Type == ConnectionType.Oracle)
								{
									//创建表
									System.Text.StringBuilder strSql = new System.Text.StringBuilder();
									// Oracle script: integers are number(10,0), the three flags
									// are number(1,0), and the primary key is declared inline on
									// ID.
									strSql.Append("CREATE TABLE Channel" + siteID + "(");
									strSql.Append("ID number(10,0) primary key,");
									strSql.Append("ParentID number(10,0) not null,");
									strSql.Append("FullName nvarchar2(50) not null,");
									strSql.Append("Type number(3,0) not null,");
									strSql.Append("RootPath varchar2(50) default null,");
									strSql.Append("Url varchar2(255) default null,");
									strSql.Append("WapUrl varchar2(255) default null,");
									strSql.Append("Summary nvarchar2(255) default null,");
									strSql.Append("ImageUrl varchar2(150) default null,");
									strSql.Append("Tags nvarchar2(100) default null,");
									strSql.Append("SeoTitle nvarchar2(50) default null,");
									strSql.Append("SeoKeywords nvarchar2(255) default null,");
									strSql.Append("SeoDescription nvarchar2(255) default null,");
									strSql.Append("TopNumber number(10,0) not null,");
									strSql.Append("IsOpened number(1,0) not null,");
									strSql.Append("IsCheck number(1,0) not null,");
									strSql.Append("IsShowComment number(1,0) not null,");
									strSql.Append("IndexTemplatePath nvarchar2(50) default null,");
									strSql.Append("ContentTemplatePath nvarchar2(50) default null,");
									strSql.Append("SearchTemplatePath nvarchar2(50) default null,");
									strSql.Append("SearchQuoteTemplatePath nvarchar2(50) default null,");
									strSql.Append("SearchArticleTemplatePath nvarchar2(50) default null,");
									strSql.Append("WapIndexTemplatePath nvarchar2(50) default null,");
									strSql.Append("WapContentTemplatePath nvarchar2(50) default null,");
									strSql.Append("WapSearchTemplatePath nvarchar2(50) default null,");
									strSql.Append("WapSearchQuoteTemplatePath nvarchar2(50) default null,");
									strSql.Append("WapSearchArticleTemplatePath nvarchar2(50) default null");
									strSql.Append(")");
									conn.CreateTable(strSql.ToString());
								}
								// A freshly created table has no rows, so the site is cached as
								// empty at once. From then on it counts as loaded and the select
								// is not run again.
								_data.Add(siteID, new System.Collections.Generic.SortedList<int, System.Collections.Generic.SortedList<decimal, Model.Channel>>());
								_dataIndex.Add(siteID, new System.Collections.Generic.Dictionary<int, Model.Channel>());
							}
							else
							{
								// Any other failure, such as a bad value in an existing table,
								// reaches the caller. Nothing was registered, so the next call for
								// this site runs the whole load again.
								throw ex;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 添加
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="fullName">栏目名称</param>
		/// <param name="type">栏目类型</param>
		/// <param name="rootPath">相对于根目录的URL目录</param>
		/// <param name="url">URL</param>
		/// <param name="wapUrl">WAPURL</param>
		/// <param name="summary">摘要</param>
		/// <param name="imageUrl">图片地址</param>
		/// <param name="tags">标签</param>
		/// <param name="seoTitle">SEO标题</param>
		/// <param name="seoKeywords">SEO关键词</param>
		/// <param name="seoDescription">SEO描述</param>
		/// <param name="topNumber">顺序</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="isCheck">是否需审核</param>
		/// <param name="isShowComment">是否允许评论</param>
		/// <param name="indexTemplatePath">栏目页面模板</param>
		/// <param name="contentTemplatePath">内容页面模板</param>
		/// <param name="searchTemplatePath">搜索页面模板</param>
		/// <param name="searchQuoteTemplatePath">搜索引用内容页面模板</param>
		/// <param name="searchArticleTemplatePath">搜索文章内容页面模板</param>
		/// <param name="wapIndexTemplatePath">WAP栏目页面模板</param>
		/// <param name="wapContentTemplatePath">WAP内容页面模板</param>
		/// <param name="wapSearchTemplatePath">WAP搜索页面模板</param>
		/// <param name="wapSearchQuoteTemplatePath">WAP搜索引用内容页面模板</param>
		/// <param name="wapSearchArticleTemplatePath">WAP搜索文章内容页面模板</param>
		public int Add(int siteID, int parentID, string fullName, byte type, string rootPath, string url, string wapUrl, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, int topNumber, bool isOpened, bool isCheck, bool isShowComment, string indexTemplatePath, string contentTemplatePath, string searchTemplatePath, string searchQuoteTemplatePath, string searchArticleTemplatePath, string wapIndexTemplatePath, string wapContentTemplatePath, string wapSearchTemplatePath, string wapSearchQuoteTemplatePath, string wapSearchArticleTemplatePath)
		{
			// Load must run first, because the free-id search below reads _dataIndex[siteID].
			Load(siteID);

			// IDs are chosen here, not by the database: the smallest positive integer missing from
			// the cache, so gaps left by deletions are reused. With IDs 1, 2 and 4 cached, the new
			// channel gets 3.
			int id = 1;
			System.Collections.Generic.Dictionary<int, Model.Channel> dataIndex = _dataIndex[siteID];
			while (dataIndex.ContainsKey(id)) { id++; }

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "ID", "ParentID", "FullName", "Type", "RootPath", "Url", "WapUrl", "Summary", "ImageUrl", "Tags", "SeoTitle", "SeoKeywords", "SeoDescription", "TopNumber", "IsOpened", "IsCheck", "IsShowComment", "IndexTemplatePath", "ContentTemplatePath", "SearchTemplatePath", "SearchQuoteTemplatePath", "SearchArticleTemplatePath", "WapIndexTemplatePath", "WapContentTemplatePath", "WapSearchTemplatePath", "WapSearchQuoteTemplatePath", "WapSearchArticleTemplatePath" };
			// FieldValue formats each value for the connection's dialect, in the same order as
			// fields. Type is a byte but is written through FieldValue.Int.
			string[] values = new string[] { FieldValue.Int(conn.Type, id), FieldValue.Int(conn.Type, parentID), FieldValue.String(conn.Type, fullName), FieldValue.Int(conn.Type, type), FieldValue.String(conn.Type, rootPath), FieldValue.String(conn.Type, url), FieldValue.String(conn.Type, wapUrl), FieldValue.String(conn.Type, summary), FieldValue.String(conn.Type, imageUrl), FieldValue.String(conn.Type, tags), FieldValue.String(conn.Type, seoTitle), FieldValue.String(conn.Type, seoKeywords), FieldValue.String(conn.Type, seoDescription), FieldValue.Int(conn.Type, topNumber), FieldValue.Bool(conn.Type, isOpened), FieldValue.Bool(conn.Type, isCheck), FieldValue.Bool(conn.Type, isShowComment), FieldValue.String(conn.Type, indexTemplatePath), FieldValue.String(conn.Type, contentTemplatePath), FieldValue.String(conn.Type, searchTemplatePath), FieldValue.String(conn.Type, searchQuoteTemplatePath), FieldValue.String(conn.Type, searchArticleTemplatePath), FieldValue.String(conn.Type, wapIndexTemplatePath), FieldValue.String(conn.Type, wapContentTemplatePath), FieldValue.String(conn.Type, wapSearchTemplatePath), FieldValue.String(conn.Type, wapSearchQuoteTemplatePath), FieldValue.String(conn.Type, wapSearchArticleTemplatePath) };
			string sql = SqlString.Insert(connType, table, fields, values);
			// The insert runs before the cache is touched, so if it throws the cache stays
			// unchanged.
			conn.Insert(sql);

			Model.Channel model = new Model.Channel();
			model.ID = id;
			model.ParentID = parentID;
			model.FullName = fullName;
			model.Type = type;
			model.RootPath = rootPath;
			model.Url = url;
			model.WapUrl = wapUrl;
			model.Summary = summary;
			model.ImageUrl = imageUrl;
			model.Tags = tags;
			model.SeoTitle = seoTitle;
			model.SeoKeywords = seoKeywords;
			model.SeoDescription = seoDescription;
			model.TopNumber = topNumber;
			model.IsOpened = isOpened;
			model.IsCheck = isCheck;
			model.IsShowComment = isShowComment;
			model.IndexTemplatePath = indexTemplatePath;
			model.ContentTemplatePath = contentTemplatePath;
			model.SearchTemplatePath = searchTemplatePath;
			model.SearchQuoteTemplatePath = searchQuoteTemplatePath;
			model.SearchArticleTemplatePath = searchArticleTemplatePath;
			model.WapIndexTemplatePath = wapIndexTemplatePath;
			model.WapContentTemplatePath = wapContentTemplatePath;
			model.WapSearchTemplatePath = wapSearchTemplatePath;
			model.WapSearchQuoteTemplatePath = wapSearchQuoteTemplatePath;
			model.WapSearchArticleTemplatePath = wapSearchArticleTemplatePath;
			// The new model goes into both maps under the same key formula Load uses, and the
			// parent's list is created if missing. parentID is stored as given; nothing here
			// checks that it names a cached channel.
			_dataIndex[siteID].Add(model.ID, model);
			if (!_data[siteID].ContainsKey(model.ParentID))
			{
				_data[siteID].Add(model.ParentID, new System.Collections.Generic.SortedList<decimal, Model.Channel>());
			}
			decimal number = model.TopNumber + (decimal)model.ID / 10000000000M;
			_data[siteID][model.ParentID].Add(number, model);

			return model.ID;
		}

		/// <summary>
		/// 降低排列顺序
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		public int DecTopNumber(int siteID, int id)
		{
			// Returns the database's affected-row count. If the id is not cached, only the
			// database changes.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "TopNumber" };
			// The value is the SQL expression TopNumber-1, so the database computes the new number
			// from its own stored value rather than from the cache.
			string[] values = new string[] { "TopNumber-1" };
			string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Update(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				decimal number = model.TopNumber + (decimal)model.ID / 10000000000M;
				// The old key is computed from the unchanged TopNumber and removed first. If
				// TopNumber changed first, the recomputed key would miss the stored entry.
				// TopNumber 5 with ID 7 moves from 5.0000000007 to 4.0000000007.
				_data[siteID][model.ParentID].Remove(number);
				_data[siteID][model.ParentID].Add(--number, model);
				model.TopNumber--;
			}

			return count;
		}

		/// <summary>
		/// 降低排列顺序
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="beginTopNumber">开始topnumber</param>
		/// <param name="endTopNumber">结束topnumber</param>
		public int DecTopNumber(int siteID, int parentID, int beginTopNumber, int endTopNumber)
		{
			// Moves every sibling under parentID whose TopNumber lies in [beginTopNumber,
			// endTopNumber] down by one, first in SQL and then in the cache.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "TopNumber" };
			string[] values = new string[] { "TopNumber-1" };
			string sql = SqlString.Update(connType, table, fields, values, "ParentID=" + FieldValue.Int(conn.Type, parentID) + " and TopNumber<=" + FieldValue.Int(conn.Type, endTopNumber) + " and TopNumber>=" + FieldValue.Int(conn.Type, beginTopNumber));
			int count = conn.Update(sql);

			Model.Channel model = null;
			decimal number = 0;
			// The loop walks the numbers upward, so the number being looked up has not been moved
			// yet. With begin 2 and end 4: the channel at 2 goes to 1, then the one at 3 goes to
			// 2, then the one at 4 goes to 3.
			for(int index=beginTopNumber; index<=endTopNumber; index++)
			{
				// GetIDByTopNumber returns only the first channel at each number in sort order,
				// and throws when no channel has that number. The range must therefore cover
				// occupied numbers only.
				model = _dataIndex[siteID][GetIDByTopNumber(siteID,parentID,index)];
				number = model.TopNumber + (decimal)model.ID / 10000000000M;
				_data[siteID][model.ParentID].Remove(number);
				_data[siteID][model.ParentID].Add(--number, model);
				model.TopNumber--;
			}

			return count;
		}

		/// <summary>
		/// 提高排列顺序
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		public int IncTopNumber(int siteID, int id)
		{
			// Mirror of the single-id DecTopNumber. The SQL adds 1, and the cached key moves up by
			// exactly 1.0, for example from 5.0000000007 to 6.0000000007.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "TopNumber" };
			string[] values = new string[] { "TopNumber+1" };
			string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Update(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				decimal number = model.TopNumber + (decimal)model.ID / 10000000000M;
				_data[siteID][model.ParentID].Remove(number);
				_data[siteID][model.ParentID].Add(++number, model);
				model.TopNumber++;
			}

			return count;
		}

        /// <summary>
        /// 修改排列顺序
        /// </summary>
        /// <param name="siteID">站点id</param>
        /// <param name="id">id</param>
        /// <param name="topNumber">排列顺序</param>
        public int UpdateTopNumber(int siteID, int id, int topNumber)
        {
            // Sets TopNumber to an absolute value instead of shifting it. Siblings keep their
            // numbers, so two channels can end up with the same TopNumber; their keys still differ
            // through the ID fraction.
            Load(siteID);

            Connection conn = GetConnection(siteID);
            ConnectionType connType = conn.Type;
            string table = "Channel" + siteID;
            string[] fields = new string[] { "TopNumber" };
            string[] values = new string[] { FieldValue.Int(conn.Type, topNumber) };
            string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
            int count = conn.Update(sql);

            if (_dataIndex[siteID].ContainsKey(id))
            {
                Model.Channel model = _dataIndex[siteID][id];
                decimal number = model.TopNumber + (decimal)model.ID / 10000000000M;
                _data[siteID][model.ParentID].Remove(number);
                // The new key is rebuilt from the requested number: topNumber 9 on ID 7 gives
                // 9.0000000007.
                number = topNumber + (decimal)id / 10000000000M;
                _data[siteID][model.ParentID].Add(number, model);
                model.TopNumber = topNumber;
            }

            return count;
        }

        /// <summary>
		/// 修改
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <param name="parentID">父id</param>
		/// <param name="fullName">栏目名称</param>
		/// <param name="type">栏目类型</param>
		/// <param name="rootPath">相对于根目录的URL目录</param>
		/// <param name="url">URL</param>
		/// <param name="wapUrl">WAPURL</param>
		/// <param name="summary">摘要</param>
		/// <param name="imageUrl">图片地址</param>
		/// <param name="tags">标签</param>
		/// <param name="seoTitle">SEO标题</param>
		/// <param name="seoKeywords">SEO关键词</param>
		/// <param name="seoDescription">SEO描述</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="isCheck">是否需审核</param>
		/// <param name="isShowComment">是否允许评论</param>
		public int Update(int siteID, int id, int parentID, string fullName, byte type, string rootPath, string url, string wapUrl, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, bool isOpened, bool isCheck, bool isShowComment)
		{
			// Rewrites the parent and descriptive fields. TopNumber and the template paths are
			// left unchanged, both in SQL and in the cache.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "ParentID", "FullName", "Type", "RootPath", "Url", "WapUrl", "Summary", "ImageUrl", "Tags", "SeoTitle", "SeoKeywords", "SeoDescription", "IsOpened", "IsCheck", "IsShowComment" };
			string[] values = new string[] { FieldValue.Int(conn.Type, parentID), FieldValue.String(conn.Type, fullName), FieldValue.Int(conn.Type, type), FieldValue.String(conn.Type, rootPath), FieldValue.String(conn.Type, url), FieldValue.String(conn.Type, wapUrl), FieldValue.String(conn.Type, summary), FieldValue.String(conn.Type, imageUrl), FieldValue.String(conn.Type, tags), FieldValue.String(conn.Type, seoTitle), FieldValue.String(conn.Type, seoKeywords), FieldValue.String(conn.Type, seoDescription), FieldValue.Bool(conn.Type, isOpened), FieldValue.Bool(conn.Type, isCheck), FieldValue.Bool(conn.Type, isShowComment) };
			string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Update(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				// The model changes lists only when the parent really changes. Its key stays the
				// same, because the key depends on TopNumber and ID only.
				if (model.ParentID != parentID)
				{
					decimal number = model.TopNumber + (decimal)model.ID / 10000000000M;
					// The entry is removed from the old parent before ParentID is reassigned, and
					// the new parent's list is created if it has none.
					_data[siteID][model.ParentID].Remove(number);
					if (!_data[siteID].ContainsKey(parentID))
					{
						_data[siteID].Add(parentID, new System.Collections.Generic.SortedList<decimal, Model.Channel>());
					}
					_data[siteID][parentID].Add(number, model);
					model.ParentID = parentID;
				}
				model.FullName = fullName;
				model.Type = type;
				model.RootPath = rootPath;
				model.Url = url;
				model.WapUrl = wapUrl;
				model.Summary = summary;
				model.ImageUrl = imageUrl;
				model.Tags = tags;
				model.SeoTitle = seoTitle;
				model.SeoKeywords = seoKeywords;
				model.SeoDescription = seoDescription;
				model.IsOpened = isOpened;
				model.IsCheck = isCheck;
				model.IsShowComment = isShowComment;
			}

			return count;
		}

		/// <summary>
		/// 修改模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <param name="indexTemplatePath">栏目页面模板</param>
		/// <param name="contentTemplatePath">内容页面模板</param>
		/// <param name="searchTemplatePath">搜索页面模板</param>
		/// <param name="searchQuoteTemplatePath">搜索引用内容页面模板</param>
		/// <param name="searchArticleTemplatePath">搜索文章内容页面模板</param>
		/// <param name="wapIndexTemplatePath">WAP栏目页面模板</param>
		/// <param name="wapContentTemplatePath">WAP内容页面模板</param>
		/// <param name="wapSearchTemplatePath">WAP搜索页面模板</param>
		/// <param name="wapSearchQuoteTemplatePath">WAP搜索引用内容页面模板</param>
		/// <param name="wapSearchArticleTemplatePath">WAP搜索文章内容页面模板</param>
		public int Update(int siteID, int id, string indexTemplatePath, string contentTemplatePath, string searchTemplatePath, string searchQuoteTemplatePath, string searchArticleTemplatePath, string wapIndexTemplatePath, string wapContentTemplatePath, string wapSearchTemplatePath, string wapSearchQuoteTemplatePath, string wapSearchArticleTemplatePath)
		{
			// Changes only the ten template paths, in the database and then in the cached model.
			// Sort keys and tree position are unaffected.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "IndexTemplatePath", "ContentTemplatePath", "SearchTemplatePath", "SearchQuoteTemplatePath", "SearchArticleTemplatePath", "WapIndexTemplatePath", "WapContentTemplatePath", "WapSearchTemplatePath", "WapSearchQuoteTemplatePath", "WapSearchArticleTemplatePath" };
			string[] values = new string[] { FieldValue.String(conn.Type, indexTemplatePath), FieldValue.String(conn.Type, contentTemplatePath), FieldValue.String(conn.Type, searchTemplatePath), FieldValue.String(conn.Type, searchQuoteTemplatePath), FieldValue.String(conn.Type, searchArticleTemplatePath), FieldValue.String(conn.Type, wapIndexTemplatePath), FieldValue.String(conn.Type, wapContentTemplatePath), FieldValue.String(conn.Type, wapSearchTemplatePath), FieldValue.String(conn.Type, wapSearchQuoteTemplatePath), FieldValue.String(conn.Type, wapSearchArticleTemplatePath) };
			string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Update(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				model.IndexTemplatePath = indexTemplatePath;
				model.ContentTemplatePath = contentTemplatePath;
				model.SearchTemplatePath = searchTemplatePath;
				model.SearchQuoteTemplatePath = searchQuoteTemplatePath;
				model.SearchArticleTemplatePath = searchArticleTemplatePath;
				model.WapIndexTemplatePath = wapIndexTemplatePath;
				model.WapContentTemplatePath = wapContentTemplatePath;
				model.WapSearchTemplatePath = wapSearchTemplatePath;
				model.WapSearchQuoteTemplatePath = wapSearchQuoteTemplatePath;
				model.WapSearchArticleTemplatePath = wapSearchArticleTemplatePath;
			}

			return count;
		}

		/// <summary>
		/// 修改父类
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <param name="parentID">父id</param>
		public int Update(int siteID, int id, int parentID)
		{
			// Performs the same parent move as the full Update, without touching any other field.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "ParentID" };
			string[] values = new string[] { FieldValue.Int(conn.Type, parentID) };
			string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Update(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				// Moving to the current parent is a no-op in the cache, though the SQL still runs
				// and reports its count.
				if (model.ParentID != parentID)
				{
					decimal number = model.TopNumber + (decimal)model.ID / 10000000000M;
					_data[siteID][model.ParentID].Remove(number);
					if (!_data[siteID].ContainsKey(parentID))
					{
						_data[siteID].Add(parentID, new System.Collections.Generic.SortedList<decimal, Model.Channel>());
					}
					_data[siteID][parentID].Add(number, model);
					model.ParentID = parentID;
				}
			}

			return count;
		}

		/// <summary>
		/// 修改栏目根目录
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <param name="rootPath">相对于根目录的URL目录</param>
		public int UpdateRootPath(int siteID, int id, string rootPath)
		{
			// Only RootPath changes. GetUrl builds URLs from the model on each call, so the next
			// resolved URL already uses the new path.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			ConnectionType connType = conn.Type;
			string table = "Channel" + siteID;
			string[] fields = new string[] { "RootPath" };
			string[] values = new string[] { FieldValue.String(conn.Type, rootPath) };
			string sql = SqlString.Update(connType, table, fields, values, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Update(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				_dataIndex[siteID][id].RootPath = rootPath;
			}

			return count;
		}

		/// <summary>
		/// (删)
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		public int Delete(int siteID, int id)
		{
			// Deletes one row in the database, then removes the model from its parent's list and
			// from _dataIndex. Returns the database count.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			string sql = SqlString.Delete(conn.Type, "Channel" + siteID, "ID=" + FieldValue.Int(conn.Type, id));
			int count = conn.Delete(sql);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				decimal number = model.TopNumber + (decimal)id / 10000000000M;
                // The parent's list is checked before use because a parent may have no entry in
                // _data.
                if (_data[siteID].ContainsKey(model.ParentID))
                {
                    _data[siteID][model.ParentID].Remove(number);
                }
				// Drops the bucket keyed by this id, which is the list of its children. The child
				// models themselves stay in _dataIndex, with ParentID still set to the deleted id.
				_data[siteID].Remove(id);
				_dataIndex[siteID].Remove(id);
			}

			return count;
		}

		/// <summary>
		/// (删)
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="ids">ids</param>
		public int Delete(int siteID, int[] ids)
		{
			// A single SQL statement removes every id through an IN list. The cache is then
			// cleared id by id, in the same steps as single Delete.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			string sql = SqlString.Delete(conn.Type, "Channel" + siteID, "ID in(" + FieldValue.Ints(conn.Type, ids) + ")");
			int count = conn.Delete(sql);

			int id = 0;
			Model.Channel model = null;
			decimal number = 0;
			for (int index = 0; index < ids.Length; index++)
			{
				id = ids[index];
				// Ids the cache does not know are skipped. The returned count comes from the
				// database alone.
				if (_dataIndex[siteID].ContainsKey(id))
				{
					model = _dataIndex[siteID][id];
					number = model.TopNumber + (decimal)id / 10000000000M;
					if (_data[siteID].ContainsKey(model.ParentID))
					{
						_data[siteID][model.ParentID].Remove(number);
					}
					_data[siteID].Remove(id);
					_dataIndex[siteID].Remove(id);
				}
			}

			return count;
		}

		/// <summary>
		/// 根据站点ID删数据
		/// </summary>
		/// <param name="siteID">站点id</param>
		public void DeleteBySiteID(int siteID)
		{
			// Drops the whole Channel{siteID} table and removes the site from both maps.
			Load(siteID);

			Connection conn = GetConnection(siteID);
			string sql = SqlString.DropTable(conn.Type, "Channel" + siteID);
			conn.DropTable(sql);
			// With the entries gone, the next call for this site runs Load from scratch.
			_dataIndex.Remove(siteID);
			_data.Remove(siteID);
		}

		/// <summary>
		/// 是否存在
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>是否存在</returns>
		public bool Exists(int siteID, int id)
		{
			Load(siteID);

			// Answers from the cache only, which matches the table as long as every write goes
			// through this class.
			return _dataIndex[siteID].ContainsKey(id);
		}

		/// <summary>
		/// 是否存在
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="fullName">栏目名称</param>
		/// <returns>是否存在</returns>
		public bool Exists(int siteID, int parentID, string fullName)
		{
			// Looks only at direct children of parentID; a parent without a list returns false.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID))
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				int count = list.Count;
				// An empty or null fullName changes the question to whether the parent has any
				// opened child. Otherwise the test is an exact, case-sensitive name match, opened
				// or not.
				if (string.IsNullOrEmpty(fullName))
				{
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].IsOpened)
						{
							return true;
						}
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].FullName == fullName)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 是否存在
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="type">栏目类型</param>
		/// <returns>是否存在</returns>
		public bool Exists(int siteID, int parentID, byte type)
		{
			// True when some direct child of parentID is both opened and of the given type. Closed
			// children never count.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID))
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					if (list.Values[index].IsOpened && list.Values[index].Type == type)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 是否存在相对于根目录的URL目录
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="rootPath">相对于根目录的URL目录</param>
		/// <returns>是否存在</returns>
		public bool ExistsRootPath(int siteID, string rootPath)
		{
			// Scans every channel of the site across all parent lists, comparing RootPath with ==,
			// which is ordinal and case-sensitive. Load turns a database null into an empty
			// string, so an empty rootPath also matches channels stored with null.
			Load(siteID);

			if (_data[siteID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = null;
				int allCount = _data[siteID].Count;
				int count = 0;
				for (int allIndex = 0; allIndex < allCount; allIndex++)
				{
					list = _data[siteID].Values[allIndex];
					count = list.Count;
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].RootPath == rootPath)
						{
							return true;
						}
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// 是否存在子类
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <returns>是否存在</returns>
		public bool ExistsChild(int siteID, int parentID)
		{
			// A parent whose list has been emptied by moves or deletes counts as having no
			// children, which is why Count is checked as well as the key.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 获取id
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="fullName">栏目名称</param>
		/// <returns>id</returns>
		public int GetIDByFullName(int siteID, int parentID, string fullName)
		{
			// Uses the same matching as Exists(siteID, parentID, fullName), but returns the first
			// match in sort order: lowest TopNumber, then lowest ID. It throws a plain Exception
			// instead of returning false.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID))
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				int count = list.Count;
				if (string.IsNullOrEmpty(fullName))
				{
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].IsOpened)
						{
							return list.Values[index].ID;
						}
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].FullName == fullName)
						{
							return list.Values[index].ID;
						}
					}
				}
			}

			throw new Exception("不存在 ParentID=" + parentID + ",频道名称为 " + fullName + " 的记录");
		}

		/// <summary>
		/// 获取id
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="type">栏目类型</param>
		/// <returns>id</returns>
		public int GetIDByType(int siteID, int parentID, byte type)
		{
			// Returns the first opened child of the given type in sort order, and throws when
			// there is none.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID))
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					if (list.Values[index].IsOpened && list.Values[index].Type == type)
					{
						return list.Values[index].ID;
					}
				}
			}

			throw new Exception("不存在 ParentID=" + parentID + ",频道类型为 " + type + " 的记录");
		}

		/// <summary>
		/// 获取id
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="topNumber">排列顺序</param>
		/// <returns>id</returns>
		public int GetIDByTopNumber(int siteID, int parentID, int topNumber)
		{
			// Looks for a key strictly between topNumber and topNumber + 1. Those keys belong
			// exactly to the channels whose TopNumber equals topNumber, because their ID fraction
			// is above 0 and below 1. For topNumber 4, key 4.0000000007 matches and 5.0000000001
			// does not. With several matches the lowest ID wins, because the list is sorted.
			Load(siteID);

			int endTopNumber = topNumber + 1;
			if (_data[siteID].ContainsKey(parentID))
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					if (list.Keys[index] > topNumber && list.Keys[index] < endTopNumber)
					{
						return list.Values[index].ID;
					}
				}
			}

			throw new Exception("不存在 SiteID=" + siteID + ",ParentID=" + parentID + ",TopNumber=" + topNumber + " 的记录");
		}

		/// <summary>
		/// 获取id
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <param name="depth">深度</param>
		/// <returns>id</returns>
		public int GetIDByDepth(int siteID, int id, int depth)
		{
			// Returns the ancestor of id at the given depth, counting the top-level ancestor as
			// depth 1. A depth of 0 or less returns 0 without loading the site.
			if (depth <= 0)
			{
				return 0;
			}

			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				System.Collections.Generic.List<int> path = new System.Collections.Generic.List<int>();
				Model.Channel model = _dataIndex[siteID][id];
				// Climbs from id through ParentID until it reaches a parent of 0, inserting at the
				// front so the path runs from the top down. For 15 under 8 under top-level 3 the
				// path is [3, 8, 15].
				while (model != null)
				{
					path.Insert(0, model.ID);
					if (model.ParentID > 0)
					{
						// Each parent must be cached; an unknown ParentID throws
						// KeyNotFoundException.
						model = _dataIndex[siteID][model.ParentID];
					}
					else
					{
						model = null;
					}
				}

				// Depth 2 in the example gives 8 and depth 3 gives 15. Depth 4 exceeds the path
				// length of 3 and gives 0, the same value an unknown id gets.
				if (path.Count >= depth)
				{
					return path[depth - 1];
				}
				else
				{
					return 0;
				}
			}

			return 0;
		}

		/// <summary>
		/// 获取父id
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>id</returns>
		public int GetParentID(int siteID, int id)
		{
			// This getter and the ones that follow index _dataIndex directly, so an unknown siteID
			// or id throws KeyNotFoundException instead of returning a default.
			Load(siteID);

			return _dataIndex[siteID][id].ParentID;
		}

		/// <summary>
		/// 获取栏目名称
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>栏目名称</returns>
		public string GetFullName(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].FullName;
		}

		/// <summary>
		/// 获取栏目类型
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>栏目类型</returns>
		public int GetType(int siteID, int id)
		{
			Load(siteID);

			// Type is stored as a byte and widened to int in the return value.
			return _dataIndex[siteID][id].Type;
		}

		/// <summary>
		/// 获取相对于根目录的URL目录
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>相对于根目录的URL目录</returns>
		public string GetRootPath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].RootPath;
		}

		/// <summary>
		/// 获取排列顺序
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>排列顺序</returns>
		public int GetTopNumber(int siteID, int id)
		{
			Load(siteID);

			// Returns the plain TopNumber, without the ID fraction used in the sort key.
			return _dataIndex[siteID][id].TopNumber;
		}

		/// <summary>
		/// 获取最大的排列顺序
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <returns>排列顺序</returns>
		public int GetMaxTopNumber(int siteID, int parentID)
		{
			// The last key of a sorted list belongs to the highest TopNumber, and among ties to
			// the highest ID.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				// The cast drops the ID fraction, so for a non-negative TopNumber the key
				// 9.0000000012 gives 9. A parent that is missing or empty throws instead of
				// returning a value.
				return (int)_data[siteID][parentID].Keys[_data[siteID][parentID].Count - 1];
			}

			throw new Exception("SiteID=" + siteID + " 不存在 ParentID=" + parentID + " 的记录");
		}

		/// <summary>
		/// 获取是否开启
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>是否开启</returns>
		public bool GetIsOpened(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].IsOpened;
		}

		/// <summary>
		/// 获取是否需审核
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>是否需审核</returns>
		public bool GetIsCheck(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].IsCheck;
		}

		/// <summary>
		/// 获取是否允许评论
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>是否允许评论</returns>
		public bool GetIsShowComment(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].IsShowComment;
		}

		/// <summary>
		/// 获取栏目页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>栏目页面模板</returns>
		public string GetIndexTemplatePath(int siteID, int id)
		{
			Load(siteID);

			// Template paths are returned as the model holds them. Load turns database nulls into
			// empty strings, while Add and the template Update store whatever string they were
			// given, including null.
			return _dataIndex[siteID][id].IndexTemplatePath;
		}

		/// <summary>
		/// 获取内容页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>内容页面模板</returns>
		public string GetContentTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].ContentTemplatePath;
		}

		/// <summary>
		/// 获取搜索页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>搜索页面模板</returns>
		public string GetSearchTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].SearchTemplatePath;
		}

		/// <summary>
		/// 获取搜索引用内容页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>搜索引用内容页面模板</returns>
		public string GetSearchQuoteTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].SearchQuoteTemplatePath;
		}

		/// <summary>
		/// 获取搜索文章内容页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>搜索文章内容页面模板</returns>
		public string GetSearchArticleTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].SearchArticleTemplatePath;
		}

		/// <summary>
		/// 获取WAP栏目页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>WAP栏目页面模板</returns>
		public string GetWapIndexTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].WapIndexTemplatePath;
		}

		/// <summary>
		/// 获取WAP内容页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>WAP内容页面模板</returns>
		public string GetWapContentTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].WapContentTemplatePath;
		}

		/// <summary>
		/// 获取WAP搜索页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>WAP搜索页面模板</returns>
		public string GetWapSearchTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].WapSearchTemplatePath;
		}

		/// <summary>
		/// 获取WAP搜索引用内容页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>WAP搜索引用内容页面模板</returns>
		public string GetWapSearchQuoteTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].WapSearchQuoteTemplatePath;
		}

		/// <summary>
		/// 获取WAP搜索文章内容页面模板
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>WAP搜索文章内容页面模板</returns>
		public string GetWapSearchArticleTemplatePath(int siteID, int id)
		{
			Load(siteID);

			return _dataIndex[siteID][id].WapSearchArticleTemplatePath;
		}

		/// <summary>
		/// 获取子类ID
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>id</returns>
		public int[] GetChildIDs(int siteID, int id)
		{
			// Lists id and all its descendants in pre-order: a parent before its children,
			// siblings in sort order. It uses neither recursion nor a stack. For id 1 with
			// children 2 and 3, where 2 has child 4, the result is [1, 2, 4, 3].
			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
				Model.Channel model = _dataIndex[siteID][id];
				// isReturnParent is set when the walk climbs back to a node it has already listed,
				// so that node is not added twice.
				bool isReturnParent = false;
				int nextIndex = 0;

				while (model != null)
				{
					if (!isReturnParent)
					{
						idList.Add(model.ID);
					}
					if (_data[siteID].ContainsKey(model.ID) && _data[siteID][model.ID].Count > 0)
					{
						// nextIndex is the position of the next child to visit. It is 0 when a
						// node is entered from above, and the returned-from child's position + 1
						// when the walk comes back up.
						if (_data[siteID][model.ID].Count > nextIndex)
						{
							isReturnParent = false;
							model = _data[siteID][model.ID].Values[nextIndex];
							nextIndex = 0;
						}
						else
						{
							// The walk stops when it would leave the starting node, so only id's
							// own subtree is listed, never its siblings.
							if (model.ID == id)
							{
								model = null;
							}
							else
							{
								isReturnParent = true;
								// IndexOfValue is a linear search through the parent's list and
								// finds the model by equality. This is how the walk resumes at the
								// next sibling.
								nextIndex = _data[siteID][model.ParentID].IndexOfValue(model) + 1;
								model = _dataIndex[siteID][model.ParentID];
							}
						}
					}
					else
					{
						if (model.ID == id)
						{
							model = null;
						}
						else
						{
							isReturnParent = true;
							nextIndex = _data[siteID][model.ParentID].IndexOfValue(model) + 1;
							model = _dataIndex[siteID][model.ParentID];
						}
					}
				}
				return idList.ToArray();
			}

			// An uncached id gives null rather than an empty array; callers that read Length on
			// the result then throw.
			return null;
		}

		/// <summary>
		/// 获取URL
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>URL</returns>
		public string[] GetUrls(int siteID, int id)
		{
			// Returns {web URL, WAP URL}. There is no Load here, so the site must already be
			// cached or the lookup throws KeyNotFoundException.
			Model.Channel model = (Model.Channel)_dataIndex[siteID][id];
			string[] urls = null;
			// When both fields hold the {$firstinfourl} placeholder, a single helper call supplies
			// both URLs, instead of the two calls GetUrl and GetWapUrl would make.
			if (model.Url == "{$firstinfourl}" && model.WapUrl == "{$firstinfourl}")
			{
				// Type 2 routes to the quote helper; every other Type uses the article helper.
				// GetUrl and GetWapUrl apply the same split.
				if (model.Type == 2)
				{
					urls = _quote.GetFirstUrls(siteID, model.ID);
				}
				else
				{
					urls = _article.GetFirstUrls(siteID, model.ID);
				}
				// A null answer from the helper becomes {"#", "#"}, so callers can index [0] and
				// [1] without a null check.
				if (urls == null)
				{
					urls = new string[] { "#", "#" };
				}
			}
			else
			{
				// Any other combination resolves the two URLs separately, each by its own field's
				// rules.
				urls = new string[] { this.GetUrl(siteID, id), this.GetWapUrl(siteID, id) };
			}
			return urls;
		}

		/// <summary>
		/// 获取URL
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>URL</returns>
		public string GetUrl(int siteID, int id)
		{
			// Resolves the Url field according to its form. Like GetUrls, it needs the site cached
			// already.
			Model.Channel model = (Model.Channel)_dataIndex[siteID][id];
			// An empty Url means the channel's own page: an opened channel gets the site URL +
			// RootPath + the file name _server.GetFileName(siteID, 1) returns, and a closed one
			// gets "#".
			if (string.IsNullOrEmpty(model.Url))
			{
				if (model.IsOpened)
				{
					return _site.GetUrl(siteID) + model.RootPath + _server.GetFileName(siteID, 1);
				}
				else
				{
					return "#";
				}
			}
			else if (model.Url == "{$firstchannelurl}")
			{
				// {$firstchannelurl} means the URL of the first opened child in sort order. If the
				// channel has no children, or none is opened, the result is "#".
				if (_data[siteID].ContainsKey(id) && _data[siteID][id].Count > 0)
				{
					System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][id];
					int count = list.Count;
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].IsOpened)
						{
							// The recursive call lets a child that also uses {$firstchannelurl}
							// pass the lookup further down, level by level.
							return GetUrl(siteID, list.Values[index].ID);
						}
					}
				}
				return "#";
			}
			else if (model.Url == "{$firstinfourl}")
			{
				// {$firstinfourl} takes element 0, the web URL, from the helper's first-item URLs,
				// and gives "#" when the helper returns null.
				if (model.Type == 2)
				{
					string[] urls = _quote.GetFirstUrls(siteID, model.ID);
					if (urls != null)
					{
						return urls[0];
					}
				}
				else
				{
					string[] urls = _article.GetFirstUrls(siteID, model.ID);
					if (urls != null)
					{
						return urls[0];
					}
				}
				return "#";
			}
			else
			{
				// Any other value is split on "{$site" and "}" with empty pieces dropped.
				// "{$site3}/news/" gives ["3", "/news/"], so the result is site 3's URL followed
				// by "/news/".
				string[] sites = model.Url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
				if (sites.Length == 2)
				{
					return _site.GetUrl(int.Parse(sites[0])) + sites[1];
				}
				// A value without those markers, such as "/about.html", stays a single piece and
				// is returned unchanged.
				return model.Url;
			}
		}

		/// <summary>
		/// 获取WAPURL
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>WAPURL</returns>
		public string GetWapUrl(int siteID, int id)
		{
			// Applies the same rules as GetUrl to the WapUrl field, using the site's WAP URL,
			// _server.GetFileName(siteID, 2), and element 1 of the helpers' first-item URLs.
			Model.Channel model = (Model.Channel)_dataIndex[siteID][id];
			if (string.IsNullOrEmpty(model.WapUrl))
			{
				if (model.IsOpened)
				{
					return _site.GetWapUrl(siteID) + model.RootPath + _server.GetFileName(siteID, 2);
				}
				else
				{
					return "#";
				}
			}
			else if (model.WapUrl == "{$firstchannelurl}")
			{
				if (_data[siteID].ContainsKey(id) && _data[siteID][id].Count > 0)
				{
					System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][id];
					int count = list.Count;
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].IsOpened)
						{
							return GetWapUrl(siteID, list.Values[index].ID);
						}
					}
				}
				return "#";
			}
			else if (model.WapUrl == "{$firstinfourl}")
			{
				if (model.Type == 2)
				{
					string[] urls = _quote.GetFirstUrls(siteID, model.ID);
					if (urls != null)
					{
						return urls[1];
					}
				}
				else
				{
					string[] urls = _article.GetFirstUrls(siteID, model.ID);
					if (urls != null)
					{
						return urls[1];
					}
				}
				return "#";
			}
			else
			{
				// "{$site3}/m/" gives ["3", "/m/"] and resolves to site 3's WAP URL followed by
				// "/m/"; a value without markers is returned unchanged.
				string[] sites = model.WapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
				if (sites.Length == 2)
				{
					return _site.GetWapUrl(int.Parse(sites[0])) + sites[1];
				}
				return model.WapUrl;
			}
		}

		/// <summary>
		/// 获取简易的行
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		public DataRow GetSimpleRow(int siteID, int id)
		{
			// Builds a detached row holding only ID, ParentID, FullName, Type, TopNumber, the
			// three flags and ChildCount. Every other column stays DBNull. An uncached id gives
			// null.
			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				DataRow row = _dataStruct.NewRow();
				row["ID"] = model.ID;
				row["ParentID"] = model.ParentID;
				row["FullName"] = model.FullName;
				row["Type"] = model.Type;
				row["TopNumber"] = model.TopNumber;
				row["IsOpened"] = model.IsOpened;
				row["IsCheck"] = model.IsCheck;
				row["IsShowComment"] = model.IsShowComment;
				// ChildCount counts every direct child, opened or not. A channel without a list in
				// _data gets 0.
				if (_data[siteID].ContainsKey(id))
				{
					row["ChildCount"] = _data[siteID][id].Count;
				}
				else
				{
					row["ChildCount"] = 0;
				}
				return row;
			}

			return null;
		}
		
		/// <summary>
		/// 获取编辑的行
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>行</returns>
		public DataRow GetEditRow(int siteID, int id)
		{
			// Copies every stored field as stored, placeholders included, so it suits an edit
			// form. The resolved image address goes into the extra RealImageUrl column, and
			// ImageUrl keeps its raw value.
			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				DataRow row = _dataStruct.NewRow();
				row["ID"] = model.ID;
				row["ParentID"] = model.ParentID;
				row["FullName"] = model.FullName;
				row["Type"] = model.Type;
				row["RootPath"] = model.RootPath;
				row["Url"] = model.Url;
				row["WapUrl"] = model.WapUrl;
				row["Summary"] = model.Summary;
				row["ImageUrl"] = model.ImageUrl;
				row["Tags"] = model.Tags;
				row["SeoTitle"] = model.SeoTitle;
				row["SeoKeywords"] = model.SeoKeywords;
				row["SeoDescription"] = model.SeoDescription;
				row["TopNumber"] = model.TopNumber;
				row["IsOpened"] = model.IsOpened;
				row["IsCheck"] = model.IsCheck;
				row["IsShowComment"] = model.IsShowComment;
				row["IndexTemplatePath"] = model.IndexTemplatePath;
				row["ContentTemplatePath"] = model.ContentTemplatePath;
				row["SearchTemplatePath"] = model.SearchTemplatePath;
				row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
				row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
				row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
				row["WapContentTemplatePath"] = model.WapContentTemplatePath;
				row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
				row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
				row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
				if (!string.IsNullOrEmpty(model.ImageUrl))
				{
					// An ImageUrl of the form "{$file1-2}/img/a.jpg" splits on "{$file" and "}"
					// into ["1-2", "/img/a.jpg"]. The "1-2" piece splits on '-' into 1 and 2,
					// which are passed to _server.GetUrl, and the path is appended. A non-empty
					// value must have this form, or the indexing or int.Parse throws.
					string[] fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					row["RealImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
				}
				if (_data[siteID].ContainsKey(id))
				{
					row["ChildCount"] = _data[siteID][id].Count;
				}
				else
				{
					row["ChildCount"] = 0;
				}
				return row;
			}

			return null;
		}

		/// <summary>
		/// 获取默认的行
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>行</returns>
		public DataRow GetRow(int siteID, int id)
		{
			// Builds a display row rather than an edit row: Url and WapUrl are resolved through
			// GetUrls, and ImageUrl is replaced by the resolved address. RootPath and the template
			// paths stay DBNull.
			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				Model.Channel model = _dataIndex[siteID][id];
				DataRow row = _dataStruct.NewRow();
				row["ID"] = model.ID;
				row["ParentID"] = model.ParentID;
				row["FullName"] = model.FullName;
				row["Type"] = model.Type;
				row["Summary"] = model.Summary;
				row["Tags"] = model.Tags;
				row["SeoTitle"] = model.SeoTitle;
				row["SeoKeywords"] = model.SeoKeywords;
				row["SeoDescription"] = model.SeoDescription;
				row["TopNumber"] = model.TopNumber;
				row["IsOpened"] = model.IsOpened;
				row["IsCheck"] = model.IsCheck;
				row["IsShowComment"] = model.IsShowComment;
				string[] urls = this.GetUrls(siteID, id);
				row["Url"] = urls[0];
				row["WapUrl"] = urls[1];
				if (!string.IsNullOrEmpty(model.ImageUrl))
				{
					string[] fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
				}
				if (_data[siteID].ContainsKey(id))
				{
					row["ChildCount"] = _data[siteID][id].Count;
				}
				else
				{
					row["ChildCount"] = 0;
				}
				return row;
			}

			return null;
		}

		/// <summary>
		/// 获取行
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="fullName">栏目名称</param>
		/// <returns>行</returns>
		public DataRow GetRow(int siteID, int parentID, string fullName)
		{
			// Picks a child of parentID the same way GetIDByFullName does: the first opened child
			// when fullName is empty, otherwise the first exact name match. It then builds the
			// same display row as GetRow(siteID, id).
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				int count = list.Count;
				Model.Channel model = null;
				if (string.IsNullOrEmpty(fullName))
				{
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].IsOpened)
						{
							model = list.Values[index];
							break;
						}
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						if (list.Values[index].FullName == fullName)
						{
							model = list.Values[index];
							break;
						}
					}
				}

				// When nothing matches, null is returned instead of an exception, unlike
				// GetIDByFullName.
				if (model != null)
				{
					DataRow row = _dataStruct.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Type"] = model.Type;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["SeoTitle"] = model.SeoTitle;
					row["SeoKeywords"] = model.SeoKeywords;
					row["SeoDescription"] = model.SeoDescription;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					row["IsCheck"] = model.IsCheck;
					row["IsShowComment"] = model.IsShowComment;
					string[] urls=this.GetUrls(siteID,model.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(model.ImageUrl))
					{
						string[] fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[siteID][model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					return row;
				}
			}

			return null;
		}

		/// <summary>
		/// 根据id获取所归路径
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>所归路径</returns>
		public DataTable GetPath(int siteID, int id)
		{
			// Returns the chain from the top-level ancestor down to id, as rows with only the ID
			// column set. For 15 under 8 under 3 the rows are 3, 8, 15.
			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				DataTable result = _dataStruct.Clone();
				Model.Channel model = _dataIndex[siteID][id];
				DataRow row=null;
				while (model != null)
				{
					row=result.NewRow();
					row["ID"] = model.ID;
					// InsertAt(0) during the upward climb is what puts the top-level ancestor
					// first.
					result.Rows.InsertAt(row, 0);
					if (model.ParentID > 0)
					{
						model = _dataIndex[siteID][model.ParentID];
					}
					else
					{
						model = null;
					}
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 根据id获取所归位置
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <returns>所归位置</returns>
		public DataTable GetLocation(int siteID, int id)
		{
			// Like GetPath, but with display columns. IsOpened and the SEO columns are not filled.
			Load(siteID);

			if (_dataIndex[siteID].ContainsKey(id))
			{
				DataTable result=_dataStruct.Clone();
				Model.Channel model = _dataIndex[siteID][id];
				DataRow row = null;
				string[] siteServers=null; 
				string[] files=null;
				string[] urls = null;

				while (model != null)
				{
					// Closed channels on the chain are left out, but the climb still passes
					// through them. With 8 closed, the chain 3, 8, 15 returns rows for 3 and 15.
					if (model.IsOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							siteServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = siteServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + siteServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[siteID][model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.InsertAt(row, 0);
					}
					if (model.ParentID > 0)
					{
						model = _dataIndex[siteID][model.ParentID];
					}
					else
					{
						model = null;
					}
				}
				// If every channel on the chain is closed, the method returns null rather than an
				// empty table.
				if (result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取树形表
		/// </summary>
		/// <param name="mode">1=显示所有树形结构, 2=显示顶层树形结构, 3=显示选中树形结构, 4=显示平级树形结构</param>
		/// <param name="siteID">站点id</param>
		/// <param name="rootID">根id</param>
		/// <param name="id">id</param>
		/// <returns>树形表</returns>
		public DataTable GetTree(int mode, int siteID, int rootID, int id)
		{
			// Builds a flat table of a channel tree for display, in pre-order, with Depth and
			// IsFolded set on each row. Mode 1 expands every branch. Mode 2 fully expands only the
			// depth-1 branch leading to id. Modes 3 and 4 open that branch one level, leaving its
			// other children folded and fully expanding the child on the path to id (mode 3) or to
			// id's parent (mode 4). Returns null when no row is produced.
			Load(siteID);

			DataTable result = _dataStruct.Clone();
			string[] urls = null;
			// A rootID above 0 adds that channel as the first row at depth 0, and the method
			// returns null if rootID is not cached. With rootID 0 the listing starts at the
			// top-level channels, with no root row.
			if (rootID > 0)
			{
				if (_dataIndex[siteID].ContainsKey(rootID))
				{
					Model.Channel rootModel = _dataIndex[siteID][rootID];
					DataRow row = result.NewRow();
					row["ID"] = rootModel.ID;
					row["ParentID"] = rootModel.ParentID;
					row["FullName"] = rootModel.FullName;
					row["Type"] = rootModel.Type;
					row["Summary"] = rootModel.Summary;
					row["Tags"] = rootModel.Tags;
					row["SeoTitle"] = rootModel.SeoTitle;
					row["SeoKeywords"] = rootModel.SeoKeywords;
					row["SeoDescription"] = rootModel.SeoDescription;
					row["TopNumber"] = rootModel.TopNumber;
					row["IsOpened"] = rootModel.IsOpened;
					row["IsCheck"] = rootModel.IsCheck;
					row["IsShowComment"] = rootModel.IsShowComment;
					urls = this.GetUrls(siteID, rootModel.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(rootModel.ImageUrl))
					{
						string[] fileServers = rootModel.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(id))
					{
						row["ChildCount"] = _data[siteID][id].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["IsFolded"] = false;
					row["Depth"] = 0;
					result.Rows.Add(row);
				}
				else
				{
					return null;
				}
			}
			// In mode 4 with rootID equal to id there is no parent path to show, so at most the
			// root row is returned.
			if (mode != 4 || rootID != id)
			{
				if (_data[siteID].ContainsKey(rootID) && _data[siteID][rootID].Count > 0)
				{
					System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][rootID];
					Model.Channel model = null;
					DataRow row = null;
					string[] fileServers = null;
					string[] files = null;
					System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
					// idList holds the path from just below rootID down to id, built by climbing
					// from id until the parent is rootID or 0. idList[0] is therefore the depth-1
					// channel leading to id. With rootID 0 and 15 under 8 under 3, idList is [3,
					// 8, 15]. In modes 2 to 4, id must be cached or the lookup throws.
					if (mode == 2 || mode == 3)
					{
						model = _dataIndex[siteID][id];
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					else if (mode == 4)
					{
						// Mode 4 starts the climb at id's parent, so id itself is not in the list.
						model = _dataIndex[siteID][id].ParentID > 0 ? _dataIndex[siteID][_dataIndex[siteID][id].ParentID] : null;
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					int count = list.Count;
					for (int index = 0; index < count; index++)
					{
						model = (Model.Channel)list.Values[index];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[siteID][model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						// Only the top branch on the selected path is unfolded. Mode 1 unfolds
						// every child; a top-level id leaves idList empty in mode 4, every child folded.
						row["IsFolded"] = (mode != 1 && (idList.Count == 0 || model.ID != idList[0]));
						// Children of the root start at depth 1, and each recursive level adds
						// one.
						row["Depth"] = 1;
						result.Rows.Add(row);
						if (mode == 1)
						{
							GetTree(result, siteID, model.ID, 2);
						}
						else if (mode == 2)
						{
							// Mode 2 uses the helper that ignores the path, so every descendant
							// under idList[0] appears unfolded.
							if (model.ID == idList[0])
							{
								GetTree(result, siteID, model.ID, 2);
							}
						}
						else if (mode == 3)
						{
							// model is a child of rootID here, so model.ParentID != id holds
							// whenever rootID differs from id. With rootID equal to id, nothing
							// below depth 1 is expanded in mode 3.
							if (model.ID == idList[0] && model.ParentID != id)
							{
								GetTree(result, siteID, model.ID, idList, 2);
							}
						}
						else if (mode == 4)
						{
							// Mode 4 needs a non-empty path, and the test on id keeps id's own
							// branch closed.
							if (idList.Count > 0 && model.ID == idList[0] && model.ID != id)
							{
								GetTree(result, siteID, model.ID, idList, 2);
							}
						}
					}
				}
			}
			// An empty table, for example with rootID 0 and a site without top-level channels,
			// becomes null.
			if (result.Rows.Count == 0)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Helper for full expansion. It appends each child of parentID in sort order, unfolded,
		/// and follows each one at once with its own subtree at depth + 1. This yields the
		/// pre-order that lets the flat table be read as a tree.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Type"] = model.Type;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					row["IsCheck"] = model.IsCheck;
					row["IsShowComment"] = model.IsShowComment;
					urls = this.GetUrls(siteID, model.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(model.ImageUrl))
					{
						fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[siteID][model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["IsFolded"] = false;
					row["Depth"] = depth;
					result.Rows.Add(row);

					GetTree(result, siteID, model.ID, depth + 1);
				}
			}
		}

		/// <summary>
		/// Helper that follows a path, used by modes 3 and 4. Every child of parentID is listed,
		/// but only children found in path are unfolded and descended into; the rest are added
		/// folded.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, System.Collections.Generic.List<int> path, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Type"] = model.Type;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					row["IsCheck"] = model.IsCheck;
					row["IsShowComment"] = model.IsShowComment;
					urls = this.GetUrls(siteID, model.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(model.ImageUrl))
					{
						fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[siteID][model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["Depth"] = depth;
					// A child on the path continues through the full-expansion helper, not this
					// one, so its whole subtree is listed unfolded.
					if (path.Contains(model.ID))
					{
						row["IsFolded"] = false;
						result.Rows.Add(row);

						GetTree(result, siteID, model.ID, depth + 1);
					}
					else
					{
						row["IsFolded"] = true;
						result.Rows.Add(row);
					}
				}
			}
		}

		/// <summary>
		/// 获取树形表
		/// </summary>
		/// <param name="mode">1=显示所有树形结构, 2=显示顶层树形结构, 3=显示选中树形结构, 4=显示平级树形结构</param>
		/// <param name="siteID">站点id</param>
		/// <param name="rootID">根id</param>
		/// <param name="id">id</param>
		/// <param name="type">栏目类型</param>
		/// <returns>树形表</returns>
		public DataTable GetTree(int mode, int siteID, int rootID, int id, int type)
		{
			// Has the same layout and modes as the unfiltered GetTree, but lists only channels
			// whose Type equals type. A channel of another type is skipped together with its whole
			// subtree, even if deeper channels match. The path in idList is still built from all
			// ancestors, whatever their type, and the root row is added without a type check.
			Load(siteID);

			DataTable result = _dataStruct.Clone();
			System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
			string[] urls = null;
			int childCount = 0;
			if (rootID > 0)
			{
				if (_dataIndex[siteID].ContainsKey(rootID))
				{
					Model.Channel rootModel = _dataIndex[siteID][rootID];
					DataRow row = result.NewRow();
					row["ID"] = rootModel.ID;
					row["ParentID"] = rootModel.ParentID;
					row["FullName"] = rootModel.FullName;
					row["Type"] = rootModel.Type;
					row["Summary"] = rootModel.Summary;
					row["Tags"] = rootModel.Tags;
					row["SeoTitle"] = rootModel.SeoTitle;
					row["SeoKeywords"] = rootModel.SeoKeywords;
					row["SeoDescription"] = rootModel.SeoDescription;
					row["TopNumber"] = rootModel.TopNumber;
					row["IsOpened"] = rootModel.IsOpened;
					row["IsCheck"] = rootModel.IsCheck;
					row["IsShowComment"] = rootModel.IsShowComment;
					urls = this.GetUrls(siteID, rootModel.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(rootModel.ImageUrl))
					{
						string[] fileServers = rootModel.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(id))
					{
						rootList = _data[siteID][rootModel.ID];
						childCount = 0;
						for (int index = 0; index < rootList.Count; index++)
						{
							if (rootList.Values[index].Type == type)
							{
								childCount++;
							}
						}
						row["ChildCount"] = childCount;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["IsFolded"] = false;
					row["Depth"] = 0;
					result.Rows.Add(row);
				}
				else
				{
					return null;
				}
			}
			if (mode != 4 || rootID != id)
			{
				if (_data[siteID].ContainsKey(rootID) && _data[siteID][rootID].Count > 0)
				{
					System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][rootID];
					Model.Channel model = null;
					DataRow row = null;
					string[] fileServers = null;
					string[] files = null;
					System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
					if (mode == 2 || mode == 3)
					{
						model = _dataIndex[siteID][id];
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					else if (mode == 4)
					{
						model = _dataIndex[siteID][id].ParentID > 0 ? _dataIndex[siteID][_dataIndex[siteID][id].ParentID] : null;
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					int count = list.Count;
					for (int index = 0; index < count; index++)
					{
						model = (Model.Channel)list.Values[index];
						// The filter is applied before a row is built, so skipped channels also
						// trigger no URL or image lookups.
						if (model.Type == type)
						{
							row = result.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							row["IsCheck"] = model.IsCheck;
							row["IsShowComment"] = model.IsShowComment;
							urls = this.GetUrls(siteID, model.ID);
							row["Url"] = urls[0];
							row["WapUrl"] = urls[1];
							if (!string.IsNullOrEmpty(model.ImageUrl))
							{
								fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
							}
							// ChildCount here counts only direct children of the requested type,
							// not all children.
							if (_data[siteID].ContainsKey(model.ID))
							{
								rootList = _data[siteID][model.ID];
								childCount = 0;
								for (int index2 = 0; index2 < rootList.Count; index2++)
								{
									if (rootList.Values[index2].Type == type)
									{
										childCount++;
									}
								}
								row["ChildCount"] = childCount;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							row["IsFolded"] = (mode != 1 && (idList.Count == 0 || model.ID != idList[0]));
							row["Depth"] = 1;
							result.Rows.Add(row);
							if (mode == 1)
							{
								GetTree(result, siteID, model.ID, type, 2);
							}
							else if (mode == 2)
							{
								if (model.ID == idList[0])
								{
									GetTree(result, siteID, model.ID, type, 2);
								}
							}
							else if (mode == 3)
							{
								if (model.ID == idList[0] && model.ParentID != id)
								{
									GetTree(result, siteID, model.ID, type, idList, 2);
								}
							}
							else if (mode == 4)
							{
								if (idList.Count > 0 && model.ID == idList[0] && model.ID != id)
								{
									GetTree(result, siteID, model.ID, type, idList, 2);
								}
							}
						}
					}
				}
			}
			if (result.Rows.Count == 0)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Type-filtered version of the full-expansion helper. A non-matching child is skipped
		/// along with everything below it.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, int type, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.Type == type)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].Type == type)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["IsFolded"] = false;
						row["Depth"] = depth;
						result.Rows.Add(row);

						GetTree(result, siteID, model.ID, type, depth + 1);
					}
				}
			}
		}

		/// <summary>
		/// Type-filtered version of the path-following helper. A path child that passes the filter
		/// continues through the type-filtered full expansion.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, int type, System.Collections.Generic.List<int> path, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.Type == type)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].Type == type)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["Depth"] = depth;
						if (path.Contains(model.ID))
						{
							row["IsFolded"] = false;
							result.Rows.Add(row);

							GetTree(result, siteID, model.ID, type, depth + 1);
						}
						else
						{
							row["IsFolded"] = true;
							result.Rows.Add(row);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// 获取树形表
		/// </summary>
		/// <param name="mode">1=显示所有树形结构, 2=显示顶层树形结构, 3=显示选中树形结构, 4=显示平级树形结构</param>
		/// <param name="siteID">站点id</param>
		/// <param name="rootID">根id</param>
		/// <param name="id">id</param>
		/// <param name="isOpened">是否开启</param>
		/// <returns>树形表</returns>
		public DataTable GetTree(int mode, int siteID, int rootID, int id, bool isOpened)
		{
			// Filters on IsOpened == isOpened instead of Type, and likewise skips a non-matching
			// channel together with its subtree. The ChildCount of depth-1 rows counts every
			// direct child, while rows added by the helpers count only children with the same
			// IsOpened value.
			Load(siteID);

			DataTable result = _dataStruct.Clone();
			string[] urls = null;
			if (rootID > 0)
			{
				if (_dataIndex[siteID].ContainsKey(rootID))
				{
					Model.Channel rootModel = _dataIndex[siteID][rootID];
					DataRow row = result.NewRow();
					row["ID"] = rootModel.ID;
					row["ParentID"] = rootModel.ParentID;
					row["FullName"] = rootModel.FullName;
					row["Type"] = rootModel.Type;
					row["Summary"] = rootModel.Summary;
					row["Tags"] = rootModel.Tags;
					row["SeoTitle"] = rootModel.SeoTitle;
					row["SeoKeywords"] = rootModel.SeoKeywords;
					row["SeoDescription"] = rootModel.SeoDescription;
					row["TopNumber"] = rootModel.TopNumber;
					row["IsOpened"] = rootModel.IsOpened;
					row["IsCheck"] = rootModel.IsCheck;
					row["IsShowComment"] = rootModel.IsShowComment;
					urls = this.GetUrls(siteID, rootModel.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(rootModel.ImageUrl))
					{
						string[] fileServers = rootModel.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(id))
					{
						row["ChildCount"] = _data[siteID][id].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["IsFolded"] = false;
					row["Depth"] = 0;
					result.Rows.Add(row);
				}
				else
				{
					return null;
				}
			}
			if (mode != 4 || rootID != id)
			{
				if (_data[siteID].ContainsKey(rootID) && _data[siteID][rootID].Count > 0)
				{
					System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][rootID];
					Model.Channel model = null;
					DataRow row = null;
					string[] fileServers = null;
					string[] files = null;
					System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
					if (mode == 2 || mode == 3)
					{
						model = _dataIndex[siteID][id];
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					else if (mode == 4)
					{
						model = _dataIndex[siteID][id].ParentID > 0 ? _dataIndex[siteID][_dataIndex[siteID][id].ParentID] : null;
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					int count = list.Count;
					for (int index = 0; index < count; index++)
					{
						model = (Model.Channel)list.Values[index];
						// Passing false lists only closed channels, not all channels. There is no
						// overload here that lists both states.
						if (model.IsOpened == isOpened)
						{
							row = result.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							row["IsCheck"] = model.IsCheck;
							row["IsShowComment"] = model.IsShowComment;
							urls = this.GetUrls(siteID, model.ID);
							row["Url"] = urls[0];
							row["WapUrl"] = urls[1];
							if (!string.IsNullOrEmpty(model.ImageUrl))
							{
								fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
							}
							if (_data[siteID].ContainsKey(model.ID))
							{
								row["ChildCount"] = _data[siteID][model.ID].Count;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							row["IsFolded"] = (mode != 1 && (idList.Count == 0 || model.ID != idList[0]));
							row["Depth"] = 1;
							result.Rows.Add(row);
							if (mode == 1)
							{
								GetTree(result, siteID, model.ID, isOpened, 2);
							}
							else if (mode == 2)
							{
								if (model.ID == idList[0])
								{
									GetTree(result, siteID, model.ID, isOpened, 2);
								}
							}
							else if (mode == 3)
							{
								if (model.ID == idList[0] && model.ParentID != id)
								{
									GetTree(result, siteID, model.ID, isOpened, idList, 2);
								}
							}
							else if (mode == 4)
							{
								if (idList.Count > 0 && model.ID == idList[0] && model.ID != id)
								{
									GetTree(result, siteID, model.ID, isOpened, idList, 2);
								}
							}
						}
					}
				}
			}
			if (result.Rows.Count == 0)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Full-expansion helper filtered on IsOpened. Its ChildCount counts only children with the
		/// same IsOpened value.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, bool isOpened, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["IsFolded"] = false;
						row["Depth"] = depth;
						result.Rows.Add(row);

						GetTree(result, siteID, model.ID, isOpened, depth + 1);
					}
				}
			}
		}

		/// <summary>
		/// Path-following helper filtered on IsOpened. A path child that passes the filter
		/// continues through the filtered full expansion.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, bool isOpened, System.Collections.Generic.List<int> path, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["Depth"] = depth;
						if (path.Contains(model.ID))
						{
							row["IsFolded"] = false;
							result.Rows.Add(row);

							GetTree(result, siteID, model.ID, isOpened, depth + 1);
						}
						else
						{
							row["IsFolded"] = true;
							result.Rows.Add(row);
						}
					}
				}
			}
		}

		/// <summary>
		/// 获取树形表
		/// </summary>
		/// <param name="mode">1=显示所有树形结构, 2=显示顶层树形结构, 3=显示选中树形结构, 4=显示平级树形结构</param>
		/// <param name="siteID">站点id</param>
		/// <param name="rootID">根id</param>
		/// <param name="id">id</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="type">栏目类型</param>
		/// <returns>树形表</returns>
		public DataTable GetTree(int mode, int siteID, int rootID, int id, bool isOpened, int type)
		{
			// Requires both IsOpened == isOpened and Type == type. As in the isOpened variant,
			// depth-1 rows count all direct children, while rows added by the helpers count only
			// children that pass both tests.
			Load(siteID);

			DataTable result = _dataStruct.Clone();
			string[] urls = null;
			if (rootID > 0)
			{
				if (_dataIndex[siteID].ContainsKey(rootID))
				{
					Model.Channel rootModel = _dataIndex[siteID][rootID];
					DataRow row = result.NewRow();
					row["ID"] = rootModel.ID;
					row["ParentID"] = rootModel.ParentID;
					row["FullName"] = rootModel.FullName;
					row["Type"] = rootModel.Type;
					row["Summary"] = rootModel.Summary;
					row["Tags"] = rootModel.Tags;
					row["SeoTitle"] = rootModel.SeoTitle;
					row["SeoKeywords"] = rootModel.SeoKeywords;
					row["SeoDescription"] = rootModel.SeoDescription;
					row["TopNumber"] = rootModel.TopNumber;
					row["IsOpened"] = rootModel.IsOpened;
					row["IsCheck"] = rootModel.IsCheck;
					row["IsShowComment"] = rootModel.IsShowComment;
					urls = this.GetUrls(siteID, rootModel.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(rootModel.ImageUrl))
					{
						string[] fileServers = rootModel.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(id))
					{
						row["ChildCount"] = _data[siteID][id].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["IsFolded"] = false;
					row["Depth"] = 0;
					result.Rows.Add(row);
				}
				else
				{
					return null;
				}
			}
			if (mode != 4 || rootID != id)
			{
				if (_data[siteID].ContainsKey(rootID) && _data[siteID][rootID].Count > 0)
				{
					System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][rootID];
					Model.Channel model = null;
					DataRow row = null;
					string[] fileServers = null;
					string[] files = null;
					System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
					if (mode == 2 || mode == 3)
					{
						model = _dataIndex[siteID][id];
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					else if (mode == 4)
					{
						model = _dataIndex[siteID][id].ParentID > 0 ? _dataIndex[siteID][_dataIndex[siteID][id].ParentID] : null;
						while (model != null)
						{
							idList.Insert(0, model.ID);
							if (model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[siteID][model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					int count = list.Count;
					for (int index = 0; index < count; index++)
					{
						model = (Model.Channel)list.Values[index];
						// Both conditions must hold, so a channel of the right type in the other
						// open state is skipped together with its subtree.
						if (model.IsOpened == isOpened && model.Type == type)
						{
							row = result.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							row["IsCheck"] = model.IsCheck;
							row["IsShowComment"] = model.IsShowComment;
							urls = this.GetUrls(siteID, model.ID);
							row["Url"] = urls[0];
							row["WapUrl"] = urls[1];
							if (!string.IsNullOrEmpty(model.ImageUrl))
							{
								fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
							}
							if (_data[siteID].ContainsKey(model.ID))
							{
								row["ChildCount"] = _data[siteID][model.ID].Count;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							row["IsFolded"] = (mode != 1 && (idList.Count == 0 || model.ID != idList[0]));
							row["Depth"] = 1;
							result.Rows.Add(row);
							if (mode == 1)
							{
								GetTree(result, siteID, model.ID, isOpened, type, 2);
							}
							else if (mode == 2)
							{
								if (model.ID == idList[0])
								{
									GetTree(result, siteID, model.ID, isOpened, type, 2);
								}
							}
							else if (mode == 3)
							{
								if (model.ID == idList[0] && model.ParentID != id)
								{
									GetTree(result, siteID, model.ID, isOpened, type, idList, 2);
								}
							}
							else if (mode == 4)
							{
								if (idList.Count > 0 && model.ID == idList[0] && model.ID != id)
								{
									GetTree(result, siteID, model.ID, isOpened, type, idList, 2);
								}
							}
						}
					}
				}
			}
			if (result.Rows.Count == 0)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Full-expansion helper filtered on both IsOpened and Type, with ChildCount computed under
		/// the same two tests.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, bool isOpened, int type, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened && model.Type == type)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].IsOpened == isOpened && rootList.Values[index2].Type == type)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["IsFolded"] = false;
						row["Depth"] = depth;
						result.Rows.Add(row);

						GetTree(result, siteID, model.ID, isOpened, type, depth + 1);
					}
				}
			}
		}

		/// <summary>
		/// Path-following helper filtered on both IsOpened and Type. A path child that passes
		/// continues through the doubly filtered full expansion.
		/// </summary>
		private void GetTree(DataTable result, int siteID, int parentID, bool isOpened, int type, System.Collections.Generic.List<int> path, int depth)
		{
			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened && model.Type == type)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].IsOpened == isOpened && rootList.Values[index2].Type == type)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["Depth"] = depth;
						if (path.Contains(model.ID))
						{
							row["IsFolded"] = false;
							result.Rows.Add(row);

							GetTree(result, siteID, model.ID, isOpened, type, depth + 1);
						}
						else
						{
							row["IsFolded"] = true;
							result.Rows.Add(row);
						}
					}
				}
			}
		}

		/// <summary>
		/// 获取顶级列表
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <returns>列表</returns>
		public DataTable GetTop(int siteID)
		{
			// Returns every channel of the site, not only top-level ones. The groups come in
			// ascending parentID order, and each group is in sort order.
			Load(siteID);

			// A site with parent lists that are all empty passes this check and yields an empty,
			// non-null table.
			if (_data[siteID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = null;
				Model.Channel model = null;
				DataRow row = null;
				int blockCount = _data[siteID].Count;
				int count = 0;
				for (int blockIndex = 0; blockIndex < blockCount; blockIndex++)
				{
					list = _data[siteID].Values[blockIndex];
					count = list.Count;
					for (int index = 0; index < count; index++)
					{
						model = list.Values[index];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["RootPath"] = model.RootPath;
						// Url and WapUrl are copied raw, placeholders included, and ImageUrl is
						// not filled at all.
						row["Url"] = model.Url;
						row["WapUrl"] = model.WapUrl;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["SeoTitle"] = model.SeoTitle;
						row["SeoKeywords"] = model.SeoKeywords;
						row["SeoDescription"] = model.SeoDescription;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						row["IndexTemplatePath"] = model.IndexTemplatePath;
						row["ContentTemplatePath"] = model.ContentTemplatePath;
						row["SearchTemplatePath"] = model.SearchTemplatePath;
						row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
						row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
						row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
						row["WapContentTemplatePath"] = model.WapContentTemplatePath;
						row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
						row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
						row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
						if (_data[siteID].ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[siteID][model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取顶级列表
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="id">id</param>
		/// <param name="isReadChildChannel">是否读取子栏目</param>
		/// <returns>列表</returns>
		public DataTable GetTop(int siteID, int id, bool isReadChildChannel)
		{
			// With isReadChildChannel, the method lists id and all its descendants in GetChildIDs
			// order, for example [1, 2, 4, 3]. Without it, only id is listed. Fields are raw, as
			// in GetTop(siteID). id must be cached: GetChildIDs returns null for an unknown id,
			// and the direct lookup throws.
			Load(siteID);

			if (_data[siteID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				Model.Channel model = null;
				DataRow row = null;
				if (isReadChildChannel)
				{
					// The order follows GetChildIDs, so every parent row comes before its
					// descendants.
					int[] idList = this.GetChildIDs(siteID, id);
					int count = idList.Length;
					for (int index = 0; index < count; index++)
					{
						model = (Model.Channel)_dataIndex[siteID][idList[index]];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["RootPath"] = model.RootPath;
						row["Url"] = model.Url;
						row["WapUrl"] = model.WapUrl;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["SeoTitle"] = model.SeoTitle;
						row["SeoKeywords"] = model.SeoKeywords;
						row["SeoDescription"] = model.SeoDescription;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						row["IndexTemplatePath"] = model.IndexTemplatePath;
						row["ContentTemplatePath"] = model.ContentTemplatePath;
						row["SearchTemplatePath"] = model.SearchTemplatePath;
						row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
						row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
						row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
						row["WapContentTemplatePath"] = model.WapContentTemplatePath;
						row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
						row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
						row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
						if (_data[siteID].ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[siteID][model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				else
				{
					model = (Model.Channel)_dataIndex[siteID][id];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Type"] = model.Type;
					row["RootPath"] = model.RootPath;
					row["Url"] = model.Url;
					row["WapUrl"] = model.WapUrl;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["SeoTitle"] = model.SeoTitle;
					row["SeoKeywords"] = model.SeoKeywords;
					row["SeoDescription"] = model.SeoDescription;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					row["IsCheck"] = model.IsCheck;
					row["IsShowComment"] = model.IsShowComment;
					row["IndexTemplatePath"] = model.IndexTemplatePath;
					row["ContentTemplatePath"] = model.ContentTemplatePath;
					row["SearchTemplatePath"] = model.SearchTemplatePath;
					row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
					row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
					row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
					row["WapContentTemplatePath"] = model.WapContentTemplatePath;
					row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
					row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
					row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
					if (_data[siteID].ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[siteID][model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					result.Rows.Add(row);
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取顶级列表
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="top">前几项</param>
		/// <returns>列表</returns>
		public DataTable GetTop(int siteID, int parentID, int top)
		{
			// Lists the direct children of parentID in sort order, with display columns, and stops
			// once top rows have been added. With five children and top 3, the first three are
			// returned.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Type"] = model.Type;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					row["IsCheck"] = model.IsCheck;
					row["IsShowComment"] = model.IsShowComment;
					urls = this.GetUrls(siteID, model.ID);
					row["Url"] = urls[0];
					row["WapUrl"] = urls[1];
					if (!string.IsNullOrEmpty(model.ImageUrl))
					{
						fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
					}
					if (_data[siteID].ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[siteID][model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					result.Rows.Add(row);
					// The check only fires on equality after an add, so top 0 or below never stops
					// the loop and every child is returned.
					if (result.Rows.Count == top)
					{
						return result;
					}
				}
				if (result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取顶级列表
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="type">栏目类型</param>
		/// <param name="top">前几项</param>
		/// <returns>列表</returns>
		public DataTable GetTop(int siteID, int parentID, int type, int top)
		{
			// Works like GetTop(siteID, parentID, top), but only children of the given type count
			// toward top and toward ChildCount. The result is null when no child matches.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.Type == type)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].Type == type)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
						// Only matching rows reach this check, so top limits the number of
						// matching channels, not the number of channels scanned.
						if (result.Rows.Count == top)
						{
							return result;
						}
					}
				}
				if (result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取顶级列表
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="top">前几项</param>
		/// <returns>列表</returns>
		public DataTable GetTop(int siteID, int parentID, bool isOpened, int top)
		{
			// Filters on IsOpened == isOpened. top and ChildCount both count only children in the
			// requested state.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
						if (result.Rows.Count == top)
						{
							return result;
						}
					}
				}
				if (result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取顶级列表
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="type">栏目类型</param>
		/// <param name="top">前几项</param>
		/// <returns>列表</returns>
		public DataTable GetTop(int siteID, int parentID, bool isOpened, int type, int top)
		{
			// Requires both the open state and the type. top, ChildCount and the null result all
			// follow the combined filter.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened && model.Type == type)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							rootList = _data[siteID][model.ID];
							childCount = 0;
							for (int index2 = 0; index2 < rootList.Count; index2++)
							{
								if (rootList.Values[index2].IsOpened == isOpened && rootList.Values[index2].Type == type)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
						if (result.Rows.Count == top)
						{
							return result;
						}
					}
				}
				if (result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取操作员的顶级列表
		/// </summary>
		/// <param name="accountID">账户id</param>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="operation">操作</param>
		/// <returns>列表</returns>
		public DataTable GetEditorTop(int accountID, int siteID, int parentID, byte operation)
		{
			// Lists parentID's children for an editor, filling only ID, FullName, Type and
			// ChildCount.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				Model.Channel model = null;
				DataRow row = null;
				int count = list.Count;
				// An accountID of 10001 skips the permission checks and sees every child.
				if (accountID == 10001)
				{
					for (int index = 0; index < count; index++)
					{
						model = list.Values[index];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						if (_data[siteID].ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[siteID][model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						model = list.Values[index];
						// Any other account sees a child if _manager reports it for the site, or
						// if _permissions grants the given operation on that channel. The manager
						// check does not depend on the child but is evaluated again for each one.
						if (_manager.Exists(siteID, accountID) || _permissions.Exists(siteID, model.ID, accountID, operation))
						{
							row = result.NewRow();
							row["ID"] = model.ID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							if (_data[siteID].ContainsKey(model.ID))
							{
								row["ChildCount"] = _data[siteID][model.ID].Count;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							result.Rows.Add(row);
						}
					}
				}
				// An account that may see none of the children gets null, the same as a parent
				// without children.
				if (result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 获取分页类
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="pageSize">每页显示数量</param>
		/// <param name="pageNo">当前页码</param>
		public DataPaging GetPaging(int siteID, int parentID, int pageSize, int pageNo)
		{
			// Pages through the direct children of parentID in sort order. RowsCount counts every
			// child, while rows are added only for positions after startRows, until the page holds
			// pageSize rows.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataPaging paging = new DataPaging();
				paging.Value = _dataStruct.Clone();
				paging.PageSize = pageSize;
				paging.PageNo = pageNo;
				// A PageNo below 1 becomes 1 and a PageSize below 1 becomes 10, and startRows is
				// computed from these adjusted values.
				if (paging.PageNo <= 0)
				{
					paging.PageNo = 1;
				}
				if (paging.PageSize <= 0)
				{
					paging.PageSize = 10;
				}
				// With pageSize 10 and pageNo 3, startRows is 20, so the 21st to 30th children
				// fill the page.
				int startRows = paging.PageSize * (paging.PageNo - 1);
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					paging.RowsCount++;
					if (paging.RowsCount > startRows && paging.Value.Rows.Count < pageSize)
					{
						row = paging.Value.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Type"] = model.Type;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						row["IsCheck"] = model.IsCheck;
						row["IsShowComment"] = model.IsShowComment;
						urls = this.GetUrls(siteID, model.ID);
						row["Url"] = urls[0];
						row["WapUrl"] = urls[1];
						if (!string.IsNullOrEmpty(model.ImageUrl))
						{
							fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
						}
						if (_data[siteID].ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[siteID][model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						paging.Value.Rows.Add(row);
					}
				}
				if (paging.RowsCount > 0)
				{
					// PageCount is the quotient rounded up: 25 rows at 10 per page give 2 with
					// remainder 5, so 3 pages.
					paging.PageCount = paging.RowsCount / paging.PageSize;
					if (paging.RowsCount % paging.PageSize > 0)
					{
						paging.PageCount++;
					}
					// The page number is clamped after the rows were chosen, so a request for page
					// 5 of 3 returns no rows, with PageNo set to 3.
					if (paging.PageNo > paging.PageCount)
					{
						paging.PageNo = paging.PageCount;
					}
					// A value of 0 marks that there is no previous or next page. A single page
					// gets 0 for both.
					if (paging.PageNo == 1)
					{
						paging.PrevPageNo = 0;
					}
					else
					{
						paging.PrevPageNo = paging.PageNo - 1;
					}
					if (paging.PageNo == paging.PageCount)
					{
						paging.NextPageNo = 0;
					}
					else
					{
						paging.NextPageNo = paging.PageNo + 1;
					}
				}
				else
				{
					// With no counted rows, the empty table is disposed and null is returned.
					paging.Value.Dispose();
					paging = null;
				}
				return paging;
			}

			return null;
		}

		/// <summary>
		/// 获取分页类
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="type">栏目类型</param>
		/// <param name="pageSize">每页显示数量</param>
		/// <param name="pageNo">当前页码</param>
		public DataPaging GetPaging(int siteID, int parentID, int type, int pageSize, int pageNo)
		{
			// Pages through only the children of the given type. RowsCount, the page window and
			// ChildCount all follow that filter, and the result is null when no child matches.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataPaging paging = new DataPaging();
				paging.Value = _dataStruct.Clone();
				paging.PageSize = pageSize;
				paging.PageNo = pageNo;
				if (paging.PageNo <= 0)
				{
					paging.PageNo = 1;
				}
				if (paging.PageSize <= 0)
				{
					paging.PageSize = 10;
				}
				int startRows = paging.PageSize * (paging.PageNo - 1);
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.Type == type)
					{
						// The counter increases only for matching children, so page positions
						// refer to the filtered list. The 21st matching child opens page 3 at size
						// 10.
						paging.RowsCount++;
						if (paging.RowsCount > startRows && paging.Value.Rows.Count < pageSize)
						{
							row = paging.Value.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							row["IsCheck"] = model.IsCheck;
							row["IsShowComment"] = model.IsShowComment;
							urls = this.GetUrls(siteID, model.ID);
							row["Url"] = urls[0];
							row["WapUrl"] = urls[1];
							if (!string.IsNullOrEmpty(model.ImageUrl))
							{
								fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
							}
							if (_data[siteID].ContainsKey(model.ID))
							{
								rootList = _data[siteID][model.ID];
								childCount = 0;
								for (int index2 = 0; index2 < rootList.Count; index2++)
								{
									if (rootList.Values[index2].Type == type)
									{
										childCount++;
									}
								}
								row["ChildCount"] = childCount;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							paging.Value.Rows.Add(row);
						}
					}
				}
				if (paging.RowsCount > 0)
				{
					paging.PageCount = paging.RowsCount / paging.PageSize;
					if (paging.RowsCount % paging.PageSize > 0)
					{
						paging.PageCount++;
					}
					if (paging.PageNo > paging.PageCount)
					{
						paging.PageNo = paging.PageCount;
					}
					if (paging.PageNo == 1)
					{
						paging.PrevPageNo = 0;
					}
					else
					{
						paging.PrevPageNo = paging.PageNo - 1;
					}
					if (paging.PageNo == paging.PageCount)
					{
						paging.NextPageNo = 0;
					}
					else
					{
						paging.NextPageNo = paging.PageNo + 1;
					}
				}
				else
				{
					paging.Value.Dispose();
					paging = null;
				}
				return paging;
			}

			return null;
		}

		/// <summary>
		/// 获取分页类
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="pageSize">每页显示数量</param>
		/// <param name="pageNo">当前页码</param>
		public DataPaging GetPaging(int siteID, int parentID, bool isOpened, int pageSize, int pageNo)
		{
			// Pages through only the children whose IsOpened equals isOpened. ChildCount counts
			// only grandchildren in the same state.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataPaging paging = new DataPaging();
				paging.Value = _dataStruct.Clone();
				paging.PageSize = pageSize;
				paging.PageNo = pageNo;
				if (paging.PageNo <= 0)
				{
					paging.PageNo = 1;
				}
				if (paging.PageSize <= 0)
				{
					paging.PageSize = 10;
				}
				int startRows = paging.PageSize * (paging.PageNo - 1);
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> childList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					if (model.IsOpened == isOpened)
					{
						// The page window is counted over children in the requested state only, so
						// closed children do not use up positions when isOpened is true.
						paging.RowsCount++;
						if (paging.RowsCount > startRows && paging.Value.Rows.Count < pageSize)
						{
							row = paging.Value.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							row["IsCheck"] = model.IsCheck;
							row["IsShowComment"] = model.IsShowComment;
							urls = this.GetUrls(siteID, model.ID);
							row["Url"] = urls[0];
							row["WapUrl"] = urls[1];
							if (!string.IsNullOrEmpty(model.ImageUrl))
							{
								fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
							}
							if (_data[siteID].ContainsKey(model.ID))
							{
								childList = _data[siteID][model.ID];
								childCount = 0;
								for (int index2 = 0; index2 < childList.Count; index2++)
								{
									if (childList.Values[index2].IsOpened == isOpened)
									{
										childCount++;
									}
								}
								row["ChildCount"] = childCount;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							paging.Value.Rows.Add(row);
						}
					}
				}
				if (paging.RowsCount > 0)
				{
					paging.PageCount = paging.RowsCount / paging.PageSize;
					if (paging.RowsCount % paging.PageSize > 0)
					{
						paging.PageCount++;
					}
					if (paging.PageNo > paging.PageCount)
					{
						paging.PageNo = paging.PageCount;
					}
					if (paging.PageNo == 1)
					{
						paging.PrevPageNo = 0;
					}
					else
					{
						paging.PrevPageNo = paging.PageNo - 1;
					}
					if (paging.PageNo == paging.PageCount)
					{
						paging.NextPageNo = 0;
					}
					else
					{
						paging.NextPageNo = paging.PageNo + 1;
					}
				}
				else
				{
					paging.Value.Dispose();
					paging = null;
				}
				return paging;
			}

			return null;
		}

		/// <summary>
		/// 获取分页类
		/// </summary>
		/// <param name="siteID">站点id</param>
		/// <param name="parentID">父id</param>
		/// <param name="isOpened">是否开启</param>
		/// <param name="type">栏目类型</param>
		/// <param name="pageSize">每页显示数量</param>
		/// <param name="pageNo">当前页码</param>
		public DataPaging GetPaging(int siteID, int parentID, bool isOpened, int type, int pageSize, int pageNo)
		{
			// Pages through children that pass both the open-state and the type test. The counts,
			// the window and the null result all follow the combined filter.
			Load(siteID);

			if (_data[siteID].ContainsKey(parentID) && _data[siteID][parentID].Count > 0)
			{
				DataPaging paging = new DataPaging();
				paging.Value = _dataStruct.Clone();
				paging.PageSize = pageSize;
				paging.PageNo = pageNo;
				if (paging.PageNo <= 0)
				{
					paging.PageNo = 1;
				}
				if (paging.PageSize <= 0)
				{
					paging.PageSize = 10;
				}
				int startRows = paging.PageSize * (paging.PageNo - 1);
				System.Collections.Generic.SortedList<decimal, Model.Channel> list = _data[siteID][parentID];
				System.Collections.Generic.SortedList<decimal, Model.Channel> rootList = null;
				Model.Channel model = null;
				DataRow row = null;
				string[] urls = null;
				string[] fileServers = null;
				string[] files = null;
				int childCount = 0;
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					model = list.Values[index];
					// Both tests decide whether a child counts toward RowsCount, and so toward
					// PageCount.
					if (model.IsOpened == isOpened && model.Type == type)
					{
						paging.RowsCount++;
						if (paging.RowsCount > startRows && paging.Value.Rows.Count < pageSize)
						{
							row = paging.Value.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Type"] = model.Type;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							row["IsCheck"] = model.IsCheck;
							row["IsShowComment"] = model.IsShowComment;
							urls = this.GetUrls(siteID, model.ID);
							row["Url"] = urls[0];
							row["WapUrl"] = urls[1];
							if (!string.IsNullOrEmpty(model.ImageUrl))
							{
								fileServers = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								files = fileServers[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								row["ImageUrl"] = _server.GetUrl(int.Parse(files[0]), int.Parse(files[1])) + fileServers[1];
							}
							if (_data[siteID].ContainsKey(model.ID))
							{
								rootList = _data[siteID][model.ID];
								childCount = 0;
								for (int index2 = 0; index2 < rootList.Count; index2++)
								{
									if (rootList.Values[index2].IsOpened == isOpened && rootList.Values[index2].Type == type)
									{
										childCount++;
									}
								}
								row["ChildCount"] = childCount;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							paging.Value.Rows.Add(row);
						}
					}
				}
				if (paging.RowsCount > 0)
				{
					paging.PageCount = paging.RowsCount / paging.PageSize;
					if (paging.RowsCount % paging.PageSize > 0)
					{
						paging.PageCount++;
					}
					if (paging.PageNo > paging.PageCount)
					{
						paging.PageNo = paging.PageCount;
					}
					if (paging.PageNo == 1)
					{
						paging.PrevPageNo = 0;
					}
					else
					{
						paging.PrevPageNo = paging.PageNo - 1;
					}
					if (paging.PageNo == paging.PageCount)
					{
						paging.NextPageNo = 0;
					}
					else
					{
						paging.NextPageNo = paging.PageNo + 1;
					}
				}
				else
				{
					paging.Value.Dispose();
					paging = null;
				}
				// The paging object carries the rows for one page plus the totals, which are
				// computed over all matching children, not just the rows returned.
				return paging;
			}

			return null;
		}
	}
}
