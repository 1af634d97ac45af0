/*
 * Holds the site cache and its loading, shared by every Site instance through static fields. Load
 * reads the whole Site table once, under a lock, into _dataIndex and _data. The write methods keep
 * both collections in step, and ReLoad empties them so that the next Load reads the table again.
 * If the first read fails and no Site table is found, the table is created for the connection's
 * dialect and the cache starts empty. Each instance owns one connection, opened on first use and
 * tied to a transaction when one was given.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using LordaTor.DBUtility;
using LordaTor.FileServer.DAL;
namespace LordaTor.CMS.DAL
{
	public partial class Site
	{
		/// <summary>
		/// Per-thread context keyed by managed thread ID: the current site, its home path, and
		/// whether a WAP page is being served. GetUrl and GetWapUrl return the stored home path
		/// when asked for that current site.
		/// </summary>
		public static Dictionary<int, int> CurrentSiteID;
		public static Dictionary<int, string> CurrentHomePath;
		public static Dictionary<int, bool> CurrentIsWapPage;
		/// <summary>
		/// Set once a load attempt finishes. Load's first check reads it without the lock.
		/// </summary>
		private static bool _isDataLoaded;
		/// <summary>
		/// Makes the load body and ReLoad run one at a time.
		/// </summary>
		private static object _dataLock;
		/// <summary>
		/// Schema template. Tables are cloned from it, and single rows come from its NewRow.
		/// </summary>
		private static DataTable _dataStruct;
		/// <summary>
		/// Children by parent ID. Outer keys sort parents ascending. Inner keys are TopNumber plus
		/// ID/10000000000, so siblings order by TopNumber and then by ID.
		/// </summary>
		private static SortedList<int, SortedList<decimal, Model.Site>> _data;
		/// <summary>
		/// Every cached site by ID, holding the same model objects as _data.
		/// </summary>
		private static Dictionary<int, Model.Site> _dataIndex;
		private static Server _server;
		private static Manager _manager;
		private static Permissions _permissions;
		/// <summary>
		/// 0 means no transaction.
		/// </summary>
		private int _transactionID;
		/// <summary>
		/// Opened on first use by GetConnection and reused for the life of the instance.
		/// </summary>
		private Connection _connection;
		static Site()
		{
			CurrentSiteID = new Dictionary<int, int>();
			CurrentHomePath = new Dictionary<int, string>();
			CurrentIsWapPage = new Dictionary<int, bool>();
			_isDataLoaded = false;
			_dataLock = new object();
			_dataStruct = new DataTable("datatable");
			_data = new SortedList<int, SortedList<decimal, Model.Site>>();
			_dataIndex = new Dictionary<int, Model.Site>();
			_server = new Server();
			_manager = new Manager();
			_permissions = new Permissions();
			#region **特殊结构
			_dataStruct = new DataTable("datatable");
			_dataStruct.Columns.Add("ID");
			_dataStruct.Columns.Add("ParentID");
			_dataStruct.Columns.Add("FullName");
			_dataStruct.Columns.Add("Mode");
			_dataStruct.Columns.Add("NaturalLanguage");
			_dataStruct.Columns.Add("CopyRight");
			_dataStruct.Columns.Add("ICP");
			_dataStruct.Columns.Add("Summary");
			_dataStruct.Columns.Add("ImageUrl");
			_dataStruct.Columns.Add("RealImageUrl");
			_dataStruct.Columns.Add("Tags");
			_dataStruct.Columns.Add("SeoTitle");
			_dataStruct.Columns.Add("SeoKeywords");
			_dataStruct.Columns.Add("SeoDescription");
			_dataStruct.Columns.Add("TrackingCodes");
			_dataStruct.Columns.Add("TopNumber");
			_dataStruct.Columns.Add("IsOpened");
			_dataStruct.Columns.Add("ConnectionName");
			_dataStruct.Columns.Add("WapHtmlServerID");
			_dataStruct.Columns.Add("HtmlServerID");
			_dataStruct.Columns.Add("ImageServerID");
			_dataStruct.Columns.Add("MediaServerID");
			_dataStruct.Columns.Add("OtherServerID");
			_dataStruct.Columns.Add("IndexTemplatePath");
			_dataStruct.Columns.Add("SearchTemplatePath");
			_dataStruct.Columns.Add("SearchQuoteTemplatePath");
			_dataStruct.Columns.Add("SearchArticleTemplatePath");
			_dataStruct.Columns.Add("WapIndexTemplatePath");
			_dataStruct.Columns.Add("WapSearchTemplatePath");
			_dataStruct.Columns.Add("WapSearchQuoteTemplatePath");
			_dataStruct.Columns.Add("WapSearchArticleTemplatePath");
			_dataStruct.Columns.Add("Url");
			_dataStruct.Columns.Add("WapUrl");
			_dataStruct.Columns.Add("ChildCount");
			_dataStruct.Columns.Add("IsFolded");
			_dataStruct.Columns.Add("Depth");
			// Columns added without a type hold strings. These lines retype the numeric and
			// boolean columns, which is possible because the table has no rows yet.
			_dataStruct.Columns["ID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["ParentID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["Mode"].DataType = Type.GetType("System.Byte");
			_dataStruct.Columns["TopNumber"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["IsOpened"].DataType = Type.GetType("System.Boolean");
			_dataStruct.Columns["HtmlServerID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["WapHtmlServerID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["ImageServerID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["MediaServerID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["OtherServerID"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["ChildCount"].DataType = Type.GetType("System.Int32");
			_dataStruct.Columns["IsFolded"].DataType = Type.GetType("System.Boolean");
			_dataStruct.Columns["Depth"].DataType = Type.GetType("System.Int32");
			#endregion
		}
		/// <summary>
		/// Uses the default pooled connection for every statement.
		/// </summary>
		public Site()
		{
		}
		/// <summary>
		/// Ties every statement from this instance to the given transaction.
		/// </summary>
		public Site(int transactionID)
		{
			_transactionID = transactionID;
		}
		/// <summary>
        /// 创建或获取数据库连接
        /// </summary>
        private Connection GetConnection()
        {
            // Created at most once per instance. Later calls return the same object.
            if (_connection == null)
            {
                if (_transactionID == 0)
                {
                    _connection = ConnectionPool.GetConnection("hailicms");
                }
                else
                {
                    _connection = ConnectionPool.GetConnection("hailicms", _transactionID);
                }
            }
			return _connection;
        }
		/// <summary>
		/// 读取数据
		/// </summary>
		private void Load()
		{
			// Double-checked locking: the flag is tested again inside the lock, so threads that
			// waited on the lock do not load a second time.
			if(!_isDataLoaded)
			{
				lock(_dataLock)
				{
					if(!_isDataLoaded)
					{
						#region **数据结构
						// Uses this instance's connection, so a first Load made inside a
						// transaction reads through that transaction.
						Connection connection = GetConnection();
						Model.Site model = null;
						decimal tempID = 0;
						// Reads every listed column of every row, ordered by ID ascending.
						string sql = SqlString.SelectTop(
							connection.Type,
							"Site",
							"ID,ParentID,FullName,Mode,NaturalLanguage,CopyRight,ICP,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TrackingCodes,TopNumber,IsOpened,ConnectionName,HtmlServerID,WapHtmlServerID,ImageServerID,MediaServerID,OtherServerID,IndexTemplatePath,SearchTemplatePath,SearchQuoteTemplatePath,SearchArticleTemplatePath,WapIndexTemplatePath,WapSearchTemplatePath,WapSearchQuoteTemplatePath,WapSearchArticleTemplatePath",
							null,
							"ID asc",
							false,
							0,
							"ID"
						);
						#endregion
						// Any failure during the read or the row mapping lands in the catch block
						// below.
						try
						{
							DataTable result = connection.SelectTop(sql);
							if(result != null)
							{
								for(int i = 0; i < result.Rows.Count; i++)
								{
									model = new Model.Site();
									// Numeric and byte columns go through System.Convert, which
									// throws on a database null and so reaches the catch block.
									// Text columns use ToString, which turns a database null into
									// an empty string.
									model.ID = System.Convert.ToInt32(result.Rows[i]["ID"]);
									model.ParentID = System.Convert.ToInt32(result.Rows[i]["ParentID"]);
									model.FullName = result.Rows[i]["FullName"].ToString();
									model.Mode = System.Convert.ToByte(result.Rows[i]["Mode"]);
									model.NaturalLanguage = result.Rows[i]["NaturalLanguage"].ToString();
									model.CopyRight = result.Rows[i]["CopyRight"].ToString();
									model.ICP = result.Rows[i]["ICP"].ToString();
									model.Summary = result.Rows[i]["Summary"].ToString();
									model.ImageUrl = result.Rows[i]["ImageUrl"].ToString();
									model.Tags = result.Rows[i]["Tags"].ToString();
									model.SeoTitle = result.Rows[i]["SeoTitle"].ToString();
									model.SeoKeywords = result.Rows[i]["SeoKeywords"].ToString();
									model.SeoDescription = result.Rows[i]["SeoDescription"].ToString();
									model.TrackingCodes = result.Rows[i]["TrackingCodes"].ToString();
									model.TopNumber = System.Convert.ToInt32(result.Rows[i]["TopNumber"]);
									model.ConnectionName = result.Rows[i]["ConnectionName"].ToString();
									model.WapHtmlServerID = System.Convert.ToInt32(result.Rows[i]["WapHtmlServerID"]);
									model.HtmlServerID = System.Convert.ToInt32(result.Rows[i]["HtmlServerID"]);
									model.ImageServerID = System.Convert.ToInt32(result.Rows[i]["ImageServerID"]);
									model.MediaServerID = System.Convert.ToInt32(result.Rows[i]["MediaServerID"]);
									model.OtherServerID = System.Convert.ToInt32(result.Rows[i]["OtherServerID"]);
									model.IsOpened = Convert.ToBool(result.Rows[i]["IsOpened"]);
									model.IndexTemplatePath = result.Rows[i]["IndexTemplatePath"].ToString();
									model.SearchTemplatePath = result.Rows[i]["SearchTemplatePath"].ToString();
									model.SearchQuoteTemplatePath = result.Rows[i]["SearchQuoteTemplatePath"].ToString();
									model.SearchArticleTemplatePath = result.Rows[i]["SearchArticleTemplatePath"].ToString();
									model.WapIndexTemplatePath = result.Rows[i]["WapIndexTemplatePath"].ToString();
									model.WapSearchTemplatePath = result.Rows[i]["WapSearchTemplatePath"].ToString();
									model.WapSearchQuoteTemplatePath = result.Rows[i]["WapSearchQuoteTemplatePath"].ToString();
									model.WapSearchArticleTemplatePath = result.Rows[i]["WapSearchArticleTemplatePath"].ToString();
									// Add throws on a repeated ID, which also sends control to the
									// catch block.
									_dataIndex.Add(model.ID, model);
									if(!_data.ContainsKey(model.ParentID))
									{
										_data.Add(model.ParentID, new SortedList<decimal, Model.Site>());
									}
									// Same key formula as the write methods. They must agree, or
									// their Remove calls would miss entries.
									tempID = model.TopNumber + (decimal)model.ID / 10000000000;
									_data[model.ParentID].Add(tempID, model);
								}
								result.Dispose();
							}
						}
						catch(Exception exceptionInfo)
						{
							#region **检查数据表是否存在
							// Decides whether the failure came from a missing Site table.
							bool isNotExistsTable = false;
							string[] tableNames = connection.ShowTablesAndViews();
							if(tableNames == null || tableNames.Length == 0)
							{
								isNotExistsTable = true;
							}
							else
							{
								// The flag is set only when the last name is reached without a
								// match. An empty array is treated above as a missing table.
								for(int i = 0; i < tableNames.Length; i++)
								{
									// The name comparison ignores letter case.
									if(tableNames[i].ToLower() == "site")
									{
										break;
									}
									else if(i == tableNames.Length - 1)
									{
										isNotExistsTable = true;
									}
								}
							}
							#endregion
							#region **尝试创建数据表
							// When the table is missing, it is created with a statement for the
							// connection's dialect and the cache stays empty. A dialect other than
							// the four below creates nothing. Any other failure is rethrown.
							if(isNotExistsTable)
							{
								if(connection.Type == ConnectionType.SqlServer)
								{
									#region ** create table of sql
									StringBuilder createTableSQL = new StringBuilder();
									createTableSQL.Append("CREATE TABLE Site(");
									createTableSQL.Append("ID integer not null,");
									createTableSQL.Append("ParentID integer not null,");
									createTableSQL.Append("FullName nvarchar(50) not null,");
									createTableSQL.Append("Mode tinyint not null,");
									createTableSQL.Append("NaturalLanguage varchar(30) not null,");
									createTableSQL.Append("CopyRight nvarchar(255) null,");
									createTableSQL.Append("ICP varchar(20) not null,");
									createTableSQL.Append("Summary nvarchar(255) null,");
									createTableSQL.Append("ImageUrl varchar(150) null,");
									createTableSQL.Append("Tags nvarchar(100) null,");
									createTableSQL.Append("SeoTitle nvarchar(50) null,");
									createTableSQL.Append("SeoKeywords nvarchar(255) null,");
									createTableSQL.Append("SeoDescription nvarchar(255) null,");
									createTableSQL.Append("TrackingCodes ntext null,");
									createTableSQL.Append("TopNumber integer not null,");
									createTableSQL.Append("ConnectionName varchar(30) not null,");
									createTableSQL.Append("HtmlServerID integer not null,");
									createTableSQL.Append("WapHtmlServerID integer not null,");
									createTableSQL.Append("ImageServerID integer not null,");
									createTableSQL.Append("MediaServerID integer not null,");
									createTableSQL.Append("OtherServerID integer not null,");
									createTableSQL.Append("IsOpened bit not null,");
									createTableSQL.Append("IndexTemplatePath nvarchar(50) null,");
									createTableSQL.Append("SearchTemplatePath nvarchar(50) null,");
									createTableSQL.Append("SearchQuoteTemplatePath nvarchar(50) null,");
									createTableSQL.Append("SearchArticleTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapIndexTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapSearchTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapSearchQuoteTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapSearchArticleTemplatePath nvarchar(50) null,");
									createTableSQL.Append("PRIMARY KEY(ID)");
									createTableSQL.Append(")");
									connection.CreateTable(createTableSQL.ToString());
									#endregion
								}
								else if(connection.Type == ConnectionType.Access)
								{
									#region ** create table of access
									// The Access form declares the key inline and has no separate
									// PRIMARY KEY clause.
									StringBuilder createTableSQL = new StringBuilder();
									createTableSQL.Append("CREATE TABLE Site(");
									createTableSQL.Append("ID int primary key,");
									createTableSQL.Append("ParentID int not null,");
									createTableSQL.Append("FullName nvarchar(50) not null,");
									createTableSQL.Append("Mode tinyint not null,");
									createTableSQL.Append("NaturalLanguage varchar(30) not null,");
									createTableSQL.Append("CopyRight nvarchar(255) null,");
									createTableSQL.Append("ICP varchar(20) not null,");
									createTableSQL.Append("Summary nvarchar(255) null,");
									createTableSQL.Append("ImageUrl varchar(150) null,");
									createTableSQL.Append("Tags nvarchar(100) null,");
									createTableSQL.Append("SeoTitle nvarchar(50) null,");
									createTableSQL.Append("SeoKeywords nvarchar(255) null,");
									createTableSQL.Append("SeoDescription nvarchar(255) null,");
									createTableSQL.Append("TrackingCodes ntext null,");
									createTableSQL.Append("TopNumber int not null,");
									createTableSQL.Append("ConnectionName varchar(30) not null,");
									createTableSQL.Append("HtmlServerID int not null,");
									createTableSQL.Append("WapHtmlServerID int not null,");
									createTableSQL.Append("ImageServerID int not null,");
									createTableSQL.Append("MediaServerID int not null,");
									createTableSQL.Append("OtherServerID int not null,");
									createTableSQL.Append("IsOpened bit not null,");
									createTableSQL.Append("IndexTemplatePath nvarchar(50) null,");
									createTableSQL.Append("SearchTemplatePath nvarchar(50) null,");
									createTableSQL.Append("SearchQuoteTemplatePath nvarchar(50) null,");
									createTableSQL.Append("SearchArticleTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapIndexTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapSearchTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapSearchQuoteTemplatePath nvarchar(50) null,");
									createTableSQL.Append("WapSearchArticleTemplatePath nvarchar(50) null");
									createTableSQL.Append(")");
									connection.CreateTable(createTableSQL.ToString());
									#endregion
								}
								else if(connection.Type == ConnectionType.MySql)
								{
									#region ** create table of mysql
									StringBuilder createTableSQL = new StringBuilder();
									createTableSQL.Append("CREATE TABLE Site(");
									createTableSQL.Append("ID int(11) not null,");
									createTableSQL.Append("ParentID int(11) not null,");
									createTableSQL.Append("FullName varchar(50) not null,");
									createTableSQL.Append("Mode tinyint(11) not null,");
									createTableSQL.Append("NaturalLanguage varchar(30) not null,");
									createTableSQL.Append("CopyRight nvarchar(255) null,");
									createTableSQL.Append("ICP varchar(20) not null,");
									createTableSQL.Append("Summary varchar(255) default null,");
									createTableSQL.Append("ImageUrl varchar(150) default null,");
									createTableSQL.Append("Tags varchar(100) default null,");
									createTableSQL.Append("SeoTitle varchar(50) default null,");
									createTableSQL.Append("SeoKeywords varchar(255) default null,");
									createTableSQL.Append("SeoDescription varchar(255) default null,");
									createTableSQL.Append("TrackingCodes longtext default null,");
									createTableSQL.Append("TopNumber int(11) not null,");
									createTableSQL.Append("ConnectionName varchar(30) not null,");
									createTableSQL.Append("HtmlServerID int(11) not null,");
									createTableSQL.Append("WapHtmlServerID int(11) not null,");
									createTableSQL.Append("ImageServerID int(11) not null,");
									createTableSQL.Append("MediaServerID int(11) not null,");
									createTableSQL.Append("OtherServerID int(11) not null,");
									createTableSQL.Append("IsOpened bit not null,");
									createTableSQL.Append("IndexTemplatePath varchar(50) default null,");
									createTableSQL.Append("SearchTemplatePath varchar(50) default null,");
									createTableSQL.Append("SearchQuoteTemplatePath varchar(50) default null,");
									createTableSQL.Append("SearchArticleTemplatePath varchar(50) default null,");
									createTableSQL.Append("WapIndexTemplatePath varchar(50) default null,");
									createTableSQL.Append("WapSearchTemplatePath varchar(50) default null,");
									createTableSQL.Append("WapSearchQuoteTemplatePath varchar(50) default null,");
									createTableSQL.Append("WapSearchArticleTemplatePath varchar(50) default null,");
									createTableSQL.Append("PRIMARY KEY(ID)");
									createTableSQL.Append(")");
									connection.CreateTable(createTableSQL.ToString());
									#endregion
								}
								else if(connection.Type == ConnectionType.Oracle)
								{
									#region ** create table of oracle
									// The Oracle form stores Mode and IsOpened as number(1,0) and
									// TrackingCodes as clob.
									StringBuilder createTableSQL = new StringBuilder();
									createTableSQL.Append("CREATE TABLE Site(");
									createTableSQL.Append("ID number(10,0) primary key,");
									createTableSQL.Append("ParentID number(10,0) not null,");
									createTableSQL.Append("FullName nvarchar2(50) not null,");
									createTableSQL.Append("Mode number(1,0) not null,");
									createTableSQL.Append("NaturalLanguage varchar2(30) not null,");
									createTableSQL.Append("CopyRight nvarchar2(255) null,");
									createTableSQL.Append("ICP varchar2(20) not null,");
									createTableSQL.Append("Summary nvarchar2(255) default null,");
									createTableSQL.Append("ImageUrl varchar2(150) default null,");
									createTableSQL.Append("Tags nvarchar2(100) default null,");
									createTableSQL.Append("SeoTitle nvarchar2(50) default null,");
									createTableSQL.Append("SeoKeywords nvarchar2(255) default null,");
									createTableSQL.Append("SeoDescription nvarchar2(255) default null,");
									createTableSQL.Append("TrackingCodes clob default null,");
									createTableSQL.Append("TopNumber number(10,0) not null,");
									createTableSQL.Append("ConnectionName varchar2(30) not null,");
									createTableSQL.Append("HtmlServerID number(10,0) not null,");
									createTableSQL.Append("WapHtmlServerID number(10,0) not null,");
									createTableSQL.Append("ImageServerID number(10,0) not null,");
									createTableSQL.Append("MediaServerID number(10,0) not null,");
									createTableSQL.Append("OtherServerID number(10,0) not null,");
									createTableSQL.Append("IsOpened number(1,0) not null,");
									createTableSQL.Append("IndexTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("SearchTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("SearchQuoteTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("SearchArticleTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("WapIndexTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("WapSearchTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("WapSearchQuoteTemplatePath nvarchar2(50) default null,");
									createTableSQL.Append("WapSearchArticleTemplatePath nvarchar2(50) default null");
									createTableSQL.Append(")");
									connection.CreateTable(createTableSQL.ToString());
									#endregion
								}
							}
							else
							{
								// Rethrowing skips the flag below, so _isDataLoaded stays false
								// and the next Load call tries again.
								throw exceptionInfo;
							}
							#endregion
						}
						// Reached after a successful read, or after the missing-table branch.
						_isDataLoaded = true;
					}
				}
			}
		}
		/// <summary>
		/// 重新加载数据
		/// </summary>
		internal static void ReLoad()
		{
			// Clears both collections and the flag under the same lock as Load, so the next call
			// to any public method reads the table again.
			lock(_dataLock)
			{
				_dataIndex.Clear();
				_data.Clear();
				_isDataLoaded = false;
			}
		}
	}
}
