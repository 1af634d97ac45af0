/*
 * Builds, in one StringBuilder, the HTML page that lists one user account's replies page by page,
 * either for a live userreply.ashx response or as a static file named by GetUrl. The caller sets
 * QueryStringid and optionally QueryStringpageno, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load. Load clears Result, then runs the site-open check, the
 * application URL setup and the cookie auto-login, and then writes the account header,
 * board-manager roles, paged reply list and footer. Each lookup keeps its row or table in a field
 * so nested helpers can read it, and shared row-index fields tie each reply to its topic, board
 * and reply-count lookups. Missing, unapproved or closed accounts end in a redirect to tip.ashx,
 * and Dispose releases any tables the fields still hold.
 */
namespace LordaTor.TieBa.Web
{
	using System;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using LordaTor;
	using LordaTor.DBUtility;
	using LordaTor.WebUtility;
	using LordaTor.NetUtility;
	using DateTime = LordaTor.DateTime;
	using Convert = LordaTor.Convert;
	
	
	public class userreply : IDisposable
	{
		/// <summary>
		/// Output buffer returned by both Generate methods. Load empties it first, so generating
		/// again on the same instance replaces the earlier page instead of appending to it.
		/// </summary>
		public StringBuilder Result = new StringBuilder(8188);
		
		/// <summary>
		/// Account ID from the query string. Control1 redirects when it is null or blank, and
		/// BeginSelectRow1 and Control5 read it with int.Parse, so a non-numeric value throws
		/// FormatException.
		/// </summary>
		public string QueryStringid;
		
		/// <summary>
		/// Optional page number. When null, DataPaging1 asks for page 1, and when set it is carried
		/// into every URL that GetBaseUrl and GetUrl build unless they are told to replace it.
		/// </summary>
		public string QueryStringpageno;
		
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Set by whichever Generate method runs. True makes GetUrl build static file names, and
		/// false makes it build userreply.ashx query URLs.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Address of the current page from GetBaseUrl, always ending in '?' or '&amp;'. Control5
		/// trims it to form the back URL.
		/// </summary>
		private string _Url;
		
		/// <summary>
		/// Pooled connection used by BeginSelectRow2 to read a topic's reply count.
		/// </summary>
		private Connection _connectionhailitieba;
		
		/// <summary>
		/// Pooled connection used by BeginSelectRow1 to read the Account row.
		/// </summary>
		private Connection _connectionhailiuserserver;
		
		private DataRow _dataRow1;
		
		private DataRow _selectRow1;
		
		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// Position in _dataTable1, shared with DataRow2, which reads the row at this index instead
		/// of taking a parameter.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		
		private DataRow _dataRow2;
		
		private DataPaging _dataPaging1;
		private string _dataPaging1Order;
		/// <summary>
		/// Position in the current page of _dataPaging1, read by DataPaging1Rows1Row1 and every
		/// per-reply lookup it calls.
		/// </summary>
		private int _dataPaging1Rows1RowIndex;
		
		private DateTime _dateFormat1;
		
		private DateTime _dateFormat2;
		
		private DataRow _dataRow3;
		
		private DataRow _dataRow4;
		
		private DataRow _dataRow5;
		
		private DataRow _selectRow2;
		
		private DataRow _dataRow6;
		
		/// <summary>
		/// URL-encoded absolute address of this page, used as the backurl for user-server links. It
		/// is built on the first Control5 call and reused by later calls on the same instance.
		/// </summary>
		private string _backUrl;
		
		/// <summary>
		/// The physical path locates application.config in Control2, and directoryPath is the
		/// prefix GetBaseUrl puts before userreply.ashx. Both connections are fetched from the pool
		/// by name here.
		/// </summary>
		public userreply(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
			_connectionhailitieba = ConnectionPool.GetConnection("hailitieba");
		}
		
		/// <summary>
		/// Runs the same clean-up as Dispose, because Dispose(bool) does not look at its flag.
		/// </summary>
		~userreply()
		{
			Dispose(false);
		}
		
		/// <summary>
		/// Disposes the table behind each row field, and the table and paging objects, that are
		/// still set, then clears each field, so a second call finds nothing more to do. The render
		/// methods already clear these fields after use, so this only catches leftovers from a
		/// render stopped part way, such as by a redirect or an exception.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_selectRow1 != null) {
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
			if (_dataTable1 != null) {
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
			if (_dataRow2 != null) {
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
			if (_dataPaging1 != null) {
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
			if (_dataRow3 != null) {
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
			if (_dataRow4 != null) {
				_dataRow4.Table.Dispose();
				_dataRow4 = null;
			}
			if (_dataRow5 != null) {
				_dataRow5.Table.Dispose();
				_dataRow5 = null;
			}
			if (_selectRow2 != null) {
				_selectRow2.Table.Dispose();
				_selectRow2 = null;
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Renders for a live request, so the pager links take the form
		/// userreply.ashx?id=...&amp;pageno=....
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		
		/// <summary>
		/// Renders with static pager links, then names the output from the current query values.
		/// For example, id "5", no page number and extension ".htm" give "userreplyid5.htm".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}
		
		private void Load()
		{
			//加载url
			_Url = GetBaseUrl(null);
			
			//布局
			StringBuilder result = Result;
			// Result is kept between calls, so earlier output is removed before anything is
			// written.
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// The order matters: _Url must be set before Control5 reads it, and Control1 stores
			// the application URLs and session values that SelectRow1 and Control5 then read.
			Control1(result);
			result.Append("\r\n");
			Control4(result);
			result.Append("\r\n");
			SelectRow1(result);
		}
		
		/// <summary>
		/// Builds this page's address with every current query value except the one named by key,
		/// ready for one more parameter. For example, with a directory "d/", id "5" and pageno "2",
		/// null gives "d/userreply.ashx?id=5&amp;pageno=2&amp;", "pageno" gives
		/// "d/userreply.ashx?id=5&amp;", and no values give "d/userreply.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl = _directoryPath + "userreply.ashx?";
			bool isFirst = true;
			if (key != "id" && !string.IsNullOrEmpty(QueryStringid))
			{
				isFirst = false;
				baseUrl += "id=" + QueryStringid;
			}
			if (key != "pageno" && !string.IsNullOrEmpty(QueryStringpageno))
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "pageno=" + QueryStringpageno;
				}
				else
				{
					baseUrl += "&pageno=" + QueryStringpageno;
				}
			}
			// The trailing '&' is added only after a parameter, so an empty query stays as
			// "...ashx?".
			if (!isFirst)
			{
				baseUrl += "&";
			}
			return baseUrl;
		}
		
		/// <summary>
		/// Returns a link to this page with key set to value and the other query value kept from
		/// the current request. The form of the link depends on _isStaticMode.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if (_isStaticMode)
			{
				// A static name joins each name and value without separators. For example, id "5",
				// key "pageno" and value "3", with the extension ".html", give
				// "userreplyid5pageno3.html".
				string url = "userreply";
				if (key == "id")
				{
					url += "id" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringid))
				{
					url += "id" + QueryStringid;
				}
				if (key == "pageno")
				{
					url += "pageno" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringpageno))
				{
					url += "pageno" + QueryStringpageno;
				}
				url += _generateFileExtension;
				return url;
			}
			else
			{
				// The live form uses a relative link. For example, id "5", key "pageno" and value
				// "3" give "userreply.ashx?id=5&pageno=3", and '&' appears only when id came
				// first.
				string url = "userreply.ashx?";
				bool isFirst = true;
				if (key == "id")
				{
					isFirst = false;
					url += "id=" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringid))
				{
					isFirst = false;
					url += "id=" + QueryStringid;
				}
				if (key == "pageno")
				{
					if (isFirst)
					{
						isFirst = false;
						url += "pageno=" + value;
					}
					else
					{
						url += "&pageno=" + value;
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringpageno))
				{
					if (isFirst)
					{
						isFirst = false;
						url += "pageno=" + QueryStringpageno;
					}
					else
					{
						url += "&pageno=" + QueryStringpageno;
					}
				}
				return url;
			}
		}
		
		
		/// <summary>
		/// Runs the site-open check and application setup (Control2) and the login (Control3)
		/// before validating the id.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n");
			// The id check comes after Control2 and Control3, so the application URLs and session
			// values are already stored for a request that is then redirected.
			// Response.Redirect(string) ends the response, so nothing after it runs.
			if (QueryStringid == null)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			else
			{
				if (QueryStringid.Trim() == "")
				{
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
				}
			}
		}
		
		/// <summary>
		/// Checks that the site is open, then fills the application-wide server URLs and keys from
		/// application.config the first time they are missing.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			result.Append("\r\n");
			DataRow1(result);
			result.Append("\r\n");
			// htiebaurl is stored last, so this block runs again on each request until every group
			// is in place, while the inner checks skip groups already stored.
			if (CurrentContext.GetApplication("htiebaurl") == null)
			{
				//加载url类应用程序变量
				
				//应用程序根目录
				string applicationRootPath = HttpContext.Current.Request.Url.AbsoluteUri;
				if (applicationRootPath.IndexOf('?') > -1)
				{
					applicationRootPath = applicationRootPath.Substring(0, applicationRootPath.IndexOf('?'));
				}
				applicationRootPath = applicationRootPath.Substring(0, applicationRootPath.LastIndexOf('/') + 1);
				
				//整网配置文件
				XmlDocument configDocument = IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
				
				
				// nextclienturl is loaded whenever it is missing, but serverurl, key and vector
				// only when adminserverurl is also missing.
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						//管理服务器根目录url
						string adminServerRootUrl = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (adminServerRootUrl == "")
						{
							adminServerRootUrl = applicationRootPath;
						}
						else
						{
							if (adminServerRootUrl[0] == '/')
							{
								string hostPath = applicationRootPath.Substring(applicationRootPath.IndexOf("://") + 3);
								adminServerRootUrl = applicationRootPath.Substring(0, applicationRootPath.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + adminServerRootUrl;
							}
							else if (adminServerRootUrl.IndexOf("://") < 0)
							{
								adminServerRootUrl = applicationRootPath + adminServerRootUrl;
							}
						}
						HttpContext.Current.Application["adminserverurl"] = adminServerRootUrl;
						// The key and vector are kept in application state for later encryption
						// calls with this server, as Control3 does for the user server.
						HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					
					//管理服务器客户端根目录url
					HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						//用户服务器根目录url
						string userServerRootUrl = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						// The user server URL is resolved by the same rules as the admin server
						// URL.
						if (userServerRootUrl == "")
						{
							userServerRootUrl = applicationRootPath;
						}
						else
						{
							if (userServerRootUrl[0] == '/')
							{
								string hostPath = applicationRootPath.Substring(applicationRootPath.IndexOf("://") + 3);
								userServerRootUrl = applicationRootPath.Substring(0, applicationRootPath.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + userServerRootUrl;
							}
							else if (userServerRootUrl.IndexOf("://") < 0)
							{
								userServerRootUrl = applicationRootPath + userServerRootUrl;
							}
						}
						HttpContext.Current.Application["userserverurl"] = userServerRootUrl;
						// Control3 uses userserverkey and userservervector to decrypt the login
						// cookie and to encrypt the relogin request.
						HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					
					//用户服务器客户端根目录url
					HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				
				if (CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					//广告服务器根目录url
					string advertisementServerRootUrl = configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					// The advertisement server URL is resolved by the same rules, but it has no
					// key, vector or client URL.
					if (advertisementServerRootUrl == "")
					{
						advertisementServerRootUrl = applicationRootPath;
					}
					else
					{
						if (advertisementServerRootUrl[0] == '/')
						{
							string hostPath = applicationRootPath.Substring(applicationRootPath.IndexOf("://") + 3);
							advertisementServerRootUrl = applicationRootPath.Substring(0, applicationRootPath.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + advertisementServerRootUrl;
						}
						else if (advertisementServerRootUrl.IndexOf("://") < 0)
						{
							advertisementServerRootUrl = applicationRootPath + advertisementServerRootUrl;
						}
					}
					HttpContext.Current.Application["advertisementserverurl"] = advertisementServerRootUrl;
				}
				
				HttpContext.Current.Application["htiebaurl"] = applicationRootPath;
			}
		}
		
		/// <summary>
		/// Reads the site settings. When IsOpened is false, it writes the close reason HTML-encoded
		/// with line breaks turned into &lt;br/&gt;, then calls Response.End, which stops the
		/// request before the rest of the page is built.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = TieBa.BLL.Utility.GetSetting();
			if (_dataRow1 != null)
			{
				result.Append("\r\n");
				if (!Convert.ToBool(_dataRow1["IsOpened"])) {
					result.Append("\r\n<p>\r\n");
					result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
					HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				_dataRow1 = null;
			}
		}
		
		/// <summary>
		/// When the session has no account but the login cookie has data, tries to log in again
		/// through the user server, then records which boards the account may manage.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			//实现自动登录
			if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
			{
				try
				{
					// The cookie data is decrypted, then re-encrypted with the current time
					// appended after a comma, and both steps use the user server's key and vector.
					string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
					string data = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
				
					string relogin = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
					// An empty reply means relogin was refused. A non-empty reply must be an
					// integer account ID, otherwise int.Parse throws and the catch clears the
					// cookie.
					if (relogin != "")
					{
						HttpContext.Current.Session["userserveraccountid"] = int.Parse(relogin);
						// The account name is the first comma-separated field of the decrypted
						// cookie data.
						HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else
					{
						// Adding an empty cookie with the same name and path replaces the stored
						// login data.
						HttpCookie myCookie = new HttpCookie("userserveraccount");
						myCookie.Path = HttpContext.Current.Request.ApplicationPath;
						myCookie.Expires = System.DateTime.Now.AddDays(1d);
						myCookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(myCookie);
					}
				}
				catch
				{
					// Any failure in decrypting, the request or parsing is handled the same way as
					// a refused relogin.
					HttpCookie myCookie = new HttpCookie("userserveraccount");
					myCookie.Path = HttpContext.Current.Request.ApplicationPath;
					myCookie.Expires = System.DateTime.Now.AddDays(1d);
					myCookie.HttpOnly=true;
					HttpContext.Current.Response.Cookies.Add(myCookie);
				}
			}
			
			result.Append("\r\n");
			// enablemanageboardids is set again on every render, and Control5 shows the manage
			// link whenever it is not null.
			if (CurrentContext.GetSession("userserveraccountid") != null)
			{
				int[] enableManageBoardIDs = TieBa.BLL.Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
				HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
			}
			else
			{
				HttpContext.Current.Session["enablemanageboardids"] = null;
			}
		}
		
		private void Control4(StringBuilder result)
		{
			
		}
		
		/// <summary>
		/// Gives the number of 30-row pages needed for rowsCount rows, rounding up. For example, 60
		/// gives 2, 61 gives 3, and 0 gives 0.
		/// </summary>
		private int GetPageNo(int rowsCount)
		{
			if (rowsCount % 30 == 0)
			{
				return rowsCount/30;
			}
			else
			{
				return rowsCount/30 + 1;
			}
		}
		
		/// <summary>
		/// Renders the whole HTML document for the account, or redirects when the account is
		/// missing, unapproved or closed.
		/// </summary>
		private void SelectRow1(StringBuilder result)
		{
			if (BeginSelectRow1())
			{
				result.Append("\r\n");
				result.Append("\r\n");
				// Redirect ends the response, so the Append after it does not run. Approval is
				// checked before the open state, so an account that is both unapproved and closed
				// gets the review message.
				if (!Convert.ToBool(_selectRow1["IsPassed"]))
				{
					result.Append("\r\n");
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧正在审核中"));
					result.Append("\r\n");
				}
				result.Append("\r\n");
				if (!Convert.ToBool(_selectRow1["IsOpened"]))
				{
					result.Append("\r\n");
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧已关闭"));
					result.Append("\r\n");
				}
				result.Append("\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">\r\n<html><head>\r\n<title>");
				// AccountName is HTML-encoded everywhere it is written, including inside
				// attributes.
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("的回复_i贴吧</title>\r\n<meta name=\"keywords\" content=\"");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("的回复_i贴吧\"/>\r\n<meta name=\"description\" content=\"");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("的回复_i贴吧\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/user.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
				Control5(result);
				result.Append("\r\n<div id=\"main_wrapper\">\r\n<div id=\"main_back_img\">\r\n<div id=\"main_back_bottom\">\r\n<div class=\"logo\">\r\n</div>\r\n\r\n<div id=\"containerborder\">\r\n<div class=\"top_t\"><b></b><i></i></div>\r\n\r\n<div class=\"container clearfix\">\t\t\t\r\n<div class=\"content\">\r\n\r\n<div id=\"newTopPanel\"> \r\n<div id=\"toppanel\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td style=\"vertical-align: top;\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td>\r\n<p class=\"photo\"><a href=\"user.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("\"><img src=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("getaccountphoto.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("\" alt=\"");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("的回复_i贴吧\"/></a></p>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td id=\"userTopInfo\"></td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</td>\r\n<td id=\"toppanelTd\"> \r\n<div class=\"headItiebaIntroPanel\">\r\n<div id=\"iNameIntro\">\r\n<div id=\"iIntroText\">\r\n<a href=\"user.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("\">");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("的i贴吧</a>\r\n</div>\r\n<div style=\"clear: both;\"></div>\r\n</div>\r\n<div id=\"iIntro\">\r\n贴吧身份:");
				DataTable1(result);
				result.Append("\r\n</div>\r\n<a href=\"http://wpa.qq.com/msgrd?V=1&Uin=");
				// The QQ number and the host are URL-encoded for the query string, then
				// HTML-encoded for the href attribute.
				result.Append(HttpUtility.HtmlEncode(HttpUtility.UrlEncode(_selectRow1["QQ"].ToString())));
				result.Append("&Site=");
				result.Append(HttpUtility.HtmlEncode(HttpUtility.UrlEncode(HttpContext.Current.Request.Url.Host)));
				result.Append("&Menu=yes\" target=\"blank\"><img border=\"0\" src=\"http://wpa.qq.com/pa?p=1:");
				result.Append(HttpUtility.HtmlEncode(HttpUtility.UrlEncode(_selectRow1["QQ"].ToString())));
				result.Append(":7\" alt=\"点击这里给我发消息\"/></a>\r\n</div>\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</div>\r\n</div>\r\n\r\n\t    \t\r\n<div id=\"nav_wrapper\">\r\n<ul id=\"nav\">\r\n<li class=\"first\"></li>\r\n<li><a href=\"user.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("\">");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("的全部动态</a></li>\r\n<li class=\"divide\">|</li>\t\t\r\n<li><a href=\"usertopic.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("\">主题</a></li>\r\n<li class=\"divide\">|</li>\t\t\r\n<li class=\"focus\"><a href=\"userreply.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("\">回复</a></li>\r\n</ul>\r\n</div>\r\n \t \r\n\t \r\n");
				DataPaging1(result);
				result.Append("\r\n</div>\r\n\r\n<div id=\"rightpart\">\r\n<div class=\"mod iintro\">\r\n<div class=\"rc_top\"><b></b><i></i></div>\r\n<div class=\"rc_content\">\r\n<div class=\"title\"><h2>关于");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("</h2></div>\r\n<div class=\"cnt\">\r\n<div class=\"idetailinfo\">\r\n<div>\r\n<span>姓别:</span>");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["Sex"].ToString()));
				result.Append("<br/>\r\n<span>QQ:</span>");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["QQ"].ToString()));
				result.Append("<br/>\r\n<span>简介:</span>");
				// The introduction is shown only once its update has passed review, and otherwise
				// the label stays empty.
				if (Convert.ToBool(_selectRow1["IsUpdatePassed"])) {
					result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
				}
				result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n</div>\r\n<div class=\"rc_bottom\"><b></b><i></i></div>\r\n</div>\r\n\r\n<div class=\"mod\">\r\n<div class=\"rc_top\"><b></b><i></i></div>\r\n<div class=\"rc_content\">\r\n<div class=\"cnt\">\r\n<div class=\"searchform\">\r\n");
				Control6(result);
				result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n<div class=\"rc_bottom\"><b></b><i></i></div>\r\n</div>\r\n\t\r\n</div>\r\n</div>\r\n\r\n");
				Control7(result);
				result.Append("\t\t\r\n\r\n</div>\r\n</div>\r\n</div>\r\n\r\n</body>\r\n</html>\r\n");
				// The account table is released here, so Dispose has nothing left to do for it.
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
			else
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧不存在"));
				result.Append("\r\n");
			}
		}
		
		/// <summary>
		/// Reads the account columns for the parsed ID through the user-server connection, and
		/// returns false when no row exists.
		/// </summary>
		private bool BeginSelectRow1()
		{
			_selectRow1 = _connectionhailiuserserver.SelectRow(SqlString.SelectRow(_connectionhailiuserserver.Type, "Account", "accountname,id,qq,sex,ispassed,isopened,isupdatepassed,introduction", "ID=" + FieldValue.Int(_connectionhailiuserserver.Type, int.Parse(QueryStringid)), "", "ID"));
			return _selectRow1 != null;
		}
		
		/// <summary>
		/// Writes the top user bar, with register and login links for guests, or the account name,
		/// home, My i-tieba, manage, change-password and logout links for a logged-in session.
		/// </summary>
		private void Control5(StringBuilder result)
		{
			if (_backUrl == null)
			{
				// Trailing '?' is trimmed before '&', so "d/userreply.ashx?id=5&" gives
				// "d/userreply.ashx?id=5", and "d/userreply.ashx?" gives "d/userreply.ashx".
				_backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			}
			result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
			if (CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("\r\n<li><a href=\"index.ashx\" target=\"_self\">首页</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("registeraccount.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			
			result.Append("\r\n");
			if (CurrentContext.GetSession("userserveraccountid") != null)
			{
				result.Append("\r\n<li class=\"username\"><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccount.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\"><strong>");
				result.Append(HttpUtility.HtmlEncode(CurrentContext.GetSessionString("userserveraccountname")));
				result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"index.ashx\" target=\"_self\">首页</a></li>");
				// The My i-tieba link appears only when the logged-in account is viewing someone
				// else's page.
				if (int.Parse(QueryStringid) != (int)CurrentContext.GetSession("userserveraccountid")) {
					result.Append("<li class=\"split\">|</li><li><a href=\"user.ashx?id=");
					result.Append(CurrentContext.GetSessionString("userserveraccountid"));
					result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				}
				if (CurrentContext.GetSession("enablemanageboardids") != null) {
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccountpassword.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?_action=exit&backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			
			result.Append("\r\n</ul>\r\n</div>");
		}
		
		/// <summary>
		/// Lists the boards this account manages, one DataRow2 call per row, stepping the shared
		/// index from 0 to the row count. The table is disposed whether or not it had rows.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			_dataTable1 = TieBa.BLL.Utility.GetBoardManagerTop(System.Convert.ToInt32(_selectRow1["ID"]), true);
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable1Rows1RowIndex = 0;
				while(_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
				{
					DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
		}
		
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			DataRow2(result);
		}
		
		/// <summary>
		/// Fetches the board for the current manager row and writes its encoded name as a link,
		/// skipping rows whose board is not found.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["BoardID"]));
			if (_dataRow2 != null)
			{
				result.Append("<a href=\"listtopic.ashx?boardid=");
				result.Append(_dataRow2["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HtmlEncode1());
				result.Append("吧</a>&nbsp;吧主&nbsp;&nbsp;");
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
		}
		
		/// <summary>
		/// Returns the current board's name HTML-encoded.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder temp = new StringBuilder();
			temp.Append(_dataRow2["BoardName"].ToString());
			return HttpUtility.HtmlEncode(temp.ToString());
		}
		
		/// <summary>
		/// Asks for the account's replies with 30 as the page size and the query's page number,
		/// which defaults to 1. It then writes one list item per row and a pager.
		/// </summary>
		private void DataPaging1(StringBuilder result)
		{
			_dataPaging1 = TieBa.BLL.Utility.GetReplyPaging(System.Convert.ToInt32(_selectRow1["ID"]), 30, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
			_dataPaging1Order = "ID desc";
			// RowsCount decides whether the list is written at all, while the loop runs over
			// Value.Rows, the rows of the current page.
			if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
			{
				result.Append("\r\n<div class=\"ilist\">\r\n<ul>\r\n");
				_dataPaging1Rows1RowIndex = 0;
				while(_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
				{
					DataPaging1Rows1Row1(result);
					_dataPaging1Rows1RowIndex++;
				}
				result.Append("\r\n</ul>\r\n<div class=\"pager\">\r\n");
				// Page links appear only when there is more than one page. First and previous are
				// left out on page 1, next and last on the final page.
				if (_dataPaging1.PageCount > 1)
				{
					result.Append("\r\n");
					if (_dataPaging1.PageNo != 1)
					{
						result.Append("\r\n<a href=\"");
						result.Append(GetUrl("pageno", "1"));
						result.Append("\">首页</a>\r\n<a href=\"");
						// PrevPageNo, NextPageNo and PageCount come from the paging object, and
						// GetUrl keeps the id and replaces only pageno.
						result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
						result.Append("\">上一页</a>\r\n");
					}
					result.Append("\r\n");
					if (_dataPaging1.PageCount != _dataPaging1.PageNo)
					{
						result.Append("\r\n<a href=\"");
						result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
						result.Append("\">下一页</a>\r\n<a href=\"");
						result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
						result.Append("\">尾页</a>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n</div>\r\n</div>\r\n");
			}
			if (_dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}
		
		/// <summary>
		/// Writes one reply item from the row at _dataPaging1Rows1RowIndex: its date, a link to the
		/// reply inside its topic, the board link, and the topic's reply count.
		/// </summary>
		private void DataPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<li>\r\n<cite>\r\n");
			// The two date checks are exact opposites against the start of today, so exactly one
			// is written: hour:minute for today's replies, or month-day for earlier ones.
			if (Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
			{
				_dateFormat1 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat1 != null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]) < DateTime.GetToday())
			{
				_dateFormat2 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat2 != null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n</cite>\t\r\n<div class=\"wrap_container\">\r\n<table>\r\n<tbody>\r\n<tr>\r\n<td class=\"nowrap\">回复</td>\r\n<td class=\"wrap\">   \r\n");
			// Replies on floors 2 to 30 link to the topic's first page with the reply ID as the
			// anchor. A floor of 1 or less gets neither link, so no title is shown.
			if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) > 1 && System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) <= 30)
			{
				result.Append("\r\n<a href=\"listreply.ashx?topicid=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
				result.Append("#");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append("\" class=\"title\" target=\"_blank\">\r\n");
				DataRow3(result);
				result.Append("\r\n</a>\r\n");
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) > 30)
			{
				result.Append("\r\n<a href=\"listreply.ashx?topicid=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
				result.Append("&pageno=");
				// The page number is GetPageNo applied to the count that GetReplyCount returns for
				// this topic and reply. For example, a count of 45 gives page 2.
				result.Append(GetPageNo(TieBa.BLL.Utility.GetReplyCount(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]), System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]), true)));
				result.Append("#");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append("\" class=\"title\" target=\"_blank\">\r\n");
				DataRow4(result);
				result.Append("\r\n</a>\r\n");
			}
			result.Append("\r\n");
			// The board link is written for every reply whatever its floor.
			DataRow5(result);
			result.Append("\r\n<span class=\"b_reply_txt\">\r\n<nobr>\r\n");
			SelectRow2(result);
			result.Append("\r\n</nobr>\t\r\n</span>\t\t\t\t\t\t\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</div>\r\n<div class=\"clear\"></div>\r\n</li>\r\n");
		}
		
		/// <summary>
		/// Writes the HTML-encoded title of the current reply's topic, which is used for floors 2
		/// to 30.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			_dataRow3 = TieBa.BLL.Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
			if (_dataRow3 != null)
			{
				result.Append(HtmlEncode2());
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
		}
		
		/// <summary>
		/// Returns the topic title from _dataRow3, HTML-encoded.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder temp = new StringBuilder();
			temp.Append(_dataRow3["Title"].ToString());
			return HttpUtility.HtmlEncode(temp.ToString());
		}
		
		/// <summary>
		/// Writes the same topic title as DataRow3 for replies above floor 30, through its own
		/// field.
		/// </summary>
		private void DataRow4(StringBuilder result)
		{
			_dataRow4 = TieBa.BLL.Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
			if (_dataRow4 != null)
			{
				result.Append(HtmlEncode3());
				_dataRow4.Table.Dispose();
				_dataRow4 = null;
			}
		}
		
		/// <summary>
		/// Returns the topic title from _dataRow4, HTML-encoded.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder temp = new StringBuilder();
			temp.Append(_dataRow4["Title"].ToString());
			return HttpUtility.HtmlEncode(temp.ToString());
		}
		
		/// <summary>
		/// Writes a "- board" link for the current reply's BoardID when that board exists.
		/// </summary>
		private void DataRow5(StringBuilder result)
		{
			_dataRow5 = TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardID"]));
			if (_dataRow5 != null)
			{
				result.Append("- <a href=\"listtopic.ashx?boardid=");
				result.Append(_dataRow5["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HtmlEncode4());
				result.Append("吧</a>");
				_dataRow5.Table.Dispose();
				_dataRow5 = null;
			}
		}
		
		/// <summary>
		/// Returns the board name from _dataRow5, HTML-encoded.
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder temp = new StringBuilder();
			temp.Append(_dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(temp.ToString());
		}
		
		/// <summary>
		/// Writes a link to the reply's topic, followed by its reply count in brackets only when
		/// the count is above zero, so for example 0 shows no brackets and 4 shows "(4)".
		/// </summary>
		private void SelectRow2(StringBuilder result)
		{
			if (BeginSelectRow2())
			{
				result.Append("\r\n<a href=\"listreply.ashx?topicid=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
				result.Append("\" target=\"_blank\" class=\"b_reply\">回复</a>");
				if (System.Convert.ToInt32(_selectRow2["ReplyCount"]) > 0)
				{
					result.Append("(");
					result.Append(_selectRow2["ReplyCount"].ToString());
					result.Append(")");
				}
				_selectRow2.Table.Dispose();
				_selectRow2 = null;
			}
		}
		
		/// <summary>
		/// Reads only the replycount column of the Topic row through the tieba connection, and
		/// returns false when the topic is gone.
		/// </summary>
		private bool BeginSelectRow2()
		{
			_selectRow2 = _connectionhailitieba.SelectRow(SqlString.SelectRow(_connectionhailitieba.Type, "Topic", "replycount", "ID=" + FieldValue.Int(_connectionhailitieba.Type, System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"])), "", "ID"));
			return _selectRow2 != null;
		}
		
		/// <summary>
		/// Writes a fixed search form whose radio buttons switch the form action between the board,
		/// i-tieba and post search pages.
		/// </summary>
		private void Control6(StringBuilder result)
		{
			result.Append("<form name=\"search\" method=\"post\" action=\"searchboard.ashx\">\r\n<input name=\"keyword\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<div>\r\n<input type=\"radio\" name=\"t\" id=\"t1\" onclick=\"document.search.action='searchboard.ashx';\" checked/><label for=\"t1\">贴吧</label>\r\n<input type=\"radio\" name=\"t\" id=\"t2\" onclick=\"document.search.action='searchi.ashx';\"/><label for=\"t2\">i贴吧</label>\r\n<input type=\"radio\" name=\"t\" id=\"t3\" onclick=\"document.search.action='searchallreply.ashx';\"/><label for=\"t3\">贴子</label>\r\n</div>\r\n</form>");
		}
		
		private void Control7(StringBuilder result)
		{
			DataRow6(result);
		}
		
		private void DataRow6(StringBuilder result)
		{
			_dataRow6 = TieBa.BLL.Utility.GetSetting();
			if (_dataRow6 != null)
			{
				result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
				result.Append(_dataRow6["Copyright"].ToString());
				result.Append("&nbsp;\r\n");
				if (_dataRow6["ICP"].ToString() != "")
				{
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
					result.Append(HtmlEncode5());
					result.Append("</a>&nbsp;");
				}
				result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
				result.Append(_dataRow6["TrackingCodes"].ToString());
				result.Append("</p>\r\n</div>\r\n");
				_dataRow6 = null;
			}
		}
		
		/// <summary>
		/// Returns the ICP text from _dataRow6, HTML-encoded.
		/// </summary>
		private string HtmlEncode5()
		{
			StringBuilder temp = new StringBuilder();
			temp.Append(_dataRow6["ICP"].ToString());
			return HttpUtility.HtmlEncode(temp.ToString());
		}
		
	}
}
