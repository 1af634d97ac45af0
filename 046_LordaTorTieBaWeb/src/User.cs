/*
 * Renders the HTML activity page for one account: profile header, the boards the account manages,
 * a paged list of the days on which it posted replies or topics, a search box and the site footer.
 * GenerateActivePage or GenerateStaticPage calls Load, which runs Control1 (site-closed check,
 * one-time setup of application URLs, session relogin, id check) and then SelectRow1, which builds
 * the page by calling nested renderers. Each renderer runs its own query and appends markup to the
 * shared Result builder. Nested renderers read the current row through fields and row-index fields
 * instead of parameters, so the order of calls matters. Each renderer releases its data when it
 * finishes, and Dispose releases whatever is left.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
	/// <summary>
	/// 页面 user.ashx:命名空间 user 已用于控制面板页面,所以类名为 User(页面工厂按类名不区分大小写查找)
	/// </summary>
	public class User : IDisposable
	{
		/// <summary>
		/// Page parameters, set by the caller before either Generate method runs. QueryStringid
		/// must be an integer account ID: Control1 redirects when it is null or blank, and every
		/// query builder passes it to int.Parse. QueryStringselectpaging1pageno is optional and
		/// gives page 1 when null.
		/// </summary>
		public string QueryStringid;
		public string QueryStringselectpaging1pageno;
		/// <summary>
		/// _physicalApplicationPath is the folder where Control2 looks for application.config.
		/// _directoryPath is put in front of the address that GetBaseUrl builds.
		/// </summary>
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// _isStaticMode selects which link form GetUrl builds. _generateFileExtension is appended
		/// to file names only in static mode.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Base address of the current page. Load sets it first, and Control5 later turns it into
		/// the backurl value.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Both pooled connections are taken in the constructor. Account data comes from
		/// hailiuserserver (BeginSelectRow1). Every reply and topic query uses hailitieba.
		/// </summary>
		private LordaTor.DBUtility.Connection _connectionhailitieba;
		private LordaTor.DBUtility.Connection _connectionhailiuserserver;
		/// <summary>
		/// Each row or table field holds one renderer's data only while that renderer appends its
		/// markup. The renderer then disposes the table (settings rows are only cleared) and sets
		/// the field to null.
		/// </summary>
		private DataRow _dataRow1;
		private DataRow _selectRow1;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// Loop counters for DataTable1, SelectPaging1, SelectTop1 and SelectTop2. The nested query
		/// and render methods find the current row through them, so a counter must not change while
		/// a nested call for its row is running.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		private DataRow _dataRow2;
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		private int _selectPaging1Rows1RowIndex;
		private DataTable _selectTop1;
		private string _selectTop1Order;
		private DataRow _selectRow2;
		/// <summary>
		/// Hold the date being formatted: 1 and 3 hold the time of the latest reply or topic for
		/// today's entry, and 2 and 4 hold the day of an earlier entry.
		/// </summary>
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DataRow _selectRow3;
		private int _selectTop1Rows1RowIndex;
		private DataRow _selectRow4;
		private DataRow _selectRow5;
		private DataRow _dataRow3;
		private DataTable _selectTop2;
		private string _selectTop2Order;
		private DataRow _selectRow6;
		private DateTime _dateFormat3;
		private DateTime _dateFormat4;
		private int _selectTop2Rows1RowIndex;
		private DataRow _dataRow4;
		private DataRow _dataRow5;
		/// <summary>
		/// Computed once by Control5 and then reused for every user-bar link that needs a return
		/// address.
		/// </summary>
		private string _backUrl;
		/// <summary>
		/// Collects the whole page. Load empties it at the start, and both Generate methods return
		/// this same instance.
		/// </summary>
		public StringBuilder Result = new StringBuilder(19819);
		//+++++
		public User(string physicalApplicationPath, string directoryPath)
		{
			// Both connections are fetched by name here, so they are held for the life of the
			// object whichever page is later generated.
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
			this._connectionhailiuserserver = LordaTor.DBUtility.ConnectionPool.GetConnection("hailiuserserver");
			this._connectionhailitieba = LordaTor.DBUtility.ConnectionPool.GetConnection("hailitieba");
		}
		//+++++
		~User()
		{
			// The finalizer passes false. Dispose(bool) does the same work for either value.
			this.Dispose(false);
		}
		//+++++
		protected virtual void Dispose(bool isDisposing)
		{
			// Anything still held here means rendering stopped early, for example through a
			// redirect or an exception, because each renderer releases its own data when it
			// completes. For single rows, the row's owning Table is disposed.
			if(this._selectRow1 != null)
			{
				this._selectRow1.Table.Dispose();
				this._selectRow1 = null;
			}
			if(this._dataTable1 != null)
			{
				this._dataTable1.Dispose();
				this._dataTable1 = null;
			}
			if(this._dataRow2 != null)
			{
				this._dataRow2.Table.Dispose();
				this._dataRow2 = null;
			}
			if(this._selectPaging1 != null)
			{
				this._selectPaging1.Dispose();
				this._selectPaging1 = null;
			}
			if(this._selectTop1 != null)
			{
				this._selectTop1.Dispose();
				this._selectTop1 = null;
			}
			if(this._selectRow2 != null)
			{
				this._selectRow2.Table.Dispose();
				this._selectRow2 = null;
			}
			if(this._selectRow3 != null)
			{
				this._selectRow3.Table.Dispose();
				this._selectRow3 = null;
			}
			if(this._selectRow4 != null)
			{
				this._selectRow4.Table.Dispose();
				this._selectRow4 = null;
			}
			if(this._selectRow5 != null)
			{
				this._selectRow5.Table.Dispose();
				this._selectRow5 = null;
			}
			if(this._dataRow3 != null)
			{
				this._dataRow3.Table.Dispose();
				this._dataRow3 = null;
			}
			if(this._selectTop2 != null)
			{
				this._selectTop2.Dispose();
				this._selectTop2 = null;
			}
			if(this._selectRow6 != null)
			{
				this._selectRow6.Table.Dispose();
				this._selectRow6 = null;
			}
			if(this._dataRow4 != null)
			{
				this._dataRow4.Table.Dispose();
				this._dataRow4 = null;
			}
		}
		//+++++
		public void Dispose()
		{
			// SuppressFinalize after explicit disposal keeps the finalizer from repeating the
			// work.
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		//+++++
		public StringBuilder GenerateActivePage()
		{
			// Dynamic mode: pager links become user.ashx query strings.
			this._isStaticMode = false;
			this.Load();
			return this.Result;
		}
		//+++++
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			// Static mode: links become file names. The returned fileName is this page's own name
			// from GetUrl(null,null), for example "userid5selectpaging1pageno2" followed by the
			// extension.
			this._isStaticMode = true;
			this._generateFileExtension = extension;
			this.Load();
			fileName = this.GetUrl(null,null);
			return this.Result;
		}
		//+++++
		private void Load()
		{
			// GetBaseUrl(null) keeps every parameter that is present. It runs before any rendering
			// because Control5 reads _Url.
			this._Url = this.GetBaseUrl(null);
			StringBuilder result = this.Result;
			// Clearing Result lets one instance render again without leftover output from an
			// earlier call.
			if(result.Length > 0)
			{
				result.Remove(0,result.Length);
			}
			// Control1 must come first. It prepares the application URLs and session values that
			// Control5 and the links read, and it redirects away before SelectRow1 parses a
			// missing id.
			this.Control1(result);
			result.Append("\r\n");
			this.Control4(result);
			result.Append("\r\n");
			this.SelectRow1(result);
		}
		//+++++
		private string GetBaseUrl(string key)
		{
			// Builds this page's address with the current parameters except the one named by key.
			// The result always ends in "?" or "&" so a caller can append another pair. Example:
			// dir "/t/", id "5", page "2", key null gives
			// "/t/user.ashx?id=5&selectpaging1pageno=2&"; with key "id" it gives
			// "/t/user.ashx?selectpaging1pageno=2&". Null or empty values are skipped.
			string baseUrl = _directoryPath + "user.ashx?";
			bool hasNoQueryString = true;
			if(key != "id" && !string.IsNullOrEmpty(QueryStringid))
			{
				hasNoQueryString = false;
				baseUrl = baseUrl + "id=" + QueryStringid;
			}
			if(key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if(hasNoQueryString)
				{
					hasNoQueryString = false;
					baseUrl = baseUrl + "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else
				{
					baseUrl = baseUrl + "&" + "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}
			// A trailing "&" is added only after at least one pair; otherwise the address ends in
			// "?".
			if(!hasNoQueryString)
			{
				baseUrl += "&";
			}
			return baseUrl;
		}
		//+++++
		private string GetUrl(string key,string value)
		{
			// Builds a link to this page in which key takes the given value and the other
			// parameter keeps its current one. Unlike GetBaseUrl, it adds no directory prefix and
			// no trailing separator.
			string url;
			if(_isStaticMode)
			{
				// Static names join the names and values with no separators. Example: id "5", key
				// "selectpaging1pageno" with value "3", extension ".htm" gives
				// "userid5selectpaging1pageno3.htm".
				url = "user";
				if(key == "id")
				{
					url = url + "id" + value;
				}
				else if(!string.IsNullOrEmpty(QueryStringid))
				{
					url = url + "id" + QueryStringid;
				}
				if(key == "selectpaging1pageno")
				{
					url = url + "selectpaging1pageno" + value;
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					url = url + "selectpaging1pageno" + QueryStringselectpaging1pageno;
				}
				url += _generateFileExtension;
			}
			else
			{
				// Dynamic example: id "5", key "selectpaging1pageno" with value "3" gives
				// "user.ashx?id=5&selectpaging1pageno=3". With no parameters at all the result is
				// "user.ashx?".
				url = "user.ashx?";
				bool hasNoQueryString = true;
				if(key == "id")
				{
					hasNoQueryString = false;
					url = url + "id=" + value;
				}
				else if(!string.IsNullOrEmpty(QueryStringid))
				{
					hasNoQueryString = false;
					url = url + "id=" + QueryStringid;
				}
				if(key == "selectpaging1pageno")
				{
					// hasNoQueryString decides whether "&" must come before the page pair, which
					// depends on whether an id pair was written.
					if(hasNoQueryString)
					{
						hasNoQueryString = false;
						url = url + "selectpaging1pageno=" + value;
					}
					else
					{
						url = url + "&" + "selectpaging1pageno=" + value;
					}
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					if(hasNoQueryString)
					{
						hasNoQueryString = false;
						url = url + "selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
					else
					{
						url = url + "&" + "selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
				}
			}
			return url;
		}
		//+++++
		private void Control1(StringBuilder result)
		{
			// Control2 (site settings, application URLs) and Control3 (session) run before the id
			// check, so they also run for a request that is then redirected.
			this.Control2(result);
			result.Append("\r\n");
			this.Control3(result);
			result.Append("\r\n");
			// A null id and an id that is blank after trimming both lead to the same tip page.
			// Response.Redirect with one argument ends the response, so the rest of Load does not
			// run for these requests.
			if(QueryStringid == null)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			else if(QueryStringid.Trim() == "")
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
		}
		//+++++
		private void Control2(StringBuilder result)
		{
			// DataRow1 runs first. When the site is closed, it writes the reason and ends the
			// response.
			result.Append("\r\n");
			this.DataRow1(result);
			result.Append("\r\n");
			// The application value "htiebaurl" marks that setup is done. It is written last, so
			// if setup throws partway, the next request repeats it. Each server block also has its
			// own guard, so values already present are not overwritten.
			if(CurrentContext.GetApplication("htiebaurl") == null)
			{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if(url.IndexOf('?') > -1)
				{
					url = url.Substring(0,url.IndexOf('?'));
				}
				url = url.Substring(0,url.LastIndexOf('/') + 1);
				// application.config is read only when setup is needed. Each block takes the first
				// element with its tag name and reads that element's attributes.
				XmlDocument applicationXmlDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						string adminserverurl = applicationXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminserverurl == "")
						{
							adminserverurl = url;
						}
						else
						{
							if(adminserverurl[0] == '/')
							{
								// host is everything after "://". Cutting it at the first '/'
								// leaves the host name together with any port.
								string host = url.Substring(url.IndexOf("://") + 3);
								adminserverurl = url.Substring(0,url.IndexOf("://") + 3) + host.Substring(0,host.IndexOf('/')) + adminserverurl;
							}
							else if(adminserverurl.IndexOf("://") < 0)
							{
								adminserverurl = url + adminserverurl;
							}
						}
						// URL, key and vector are stored together, only when the URL key is absent
						// from application state.
						HttpContext.Current.Application["adminserverurl"] = adminserverurl;
						HttpContext.Current.Application["adminserverkey"] = applicationXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = applicationXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl has its own guard, so it is filled even when the server URL
					// was already stored.
					HttpContext.Current.Application["adminservernextclienturl"] = applicationXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("userserverurl") == null)
					{
						// Same resolution rules as above. This URL is the base for the login,
						// register, account and photo links and for the relogin request in
						// Control3.
						string userserverurl = applicationXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userserverurl == "")
						{
							userserverurl = url;
						}
						else
						{
							if(userserverurl[0] == '/')
							{
								string host = url.Substring(url.IndexOf("://") + 3);
								userserverurl = url.Substring(0,url.IndexOf("://") + 3) + host.Substring(0,host.IndexOf('/')) + userserverurl;
							}
							else if(userserverurl.IndexOf("://") < 0)
							{
								userserverurl = url + userserverurl;
							}
						}
						HttpContext.Current.Application["userserverurl"] = userserverurl;
						// Control3 reads this key and vector to decrypt the account cookie and to
						// encrypt the relogin data.
						HttpContext.Current.Application["userserverkey"] = applicationXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = applicationXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = applicationXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					// The advertisement server only gets a URL, resolved by the same rules.
					string advertisementserverurl = applicationXmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(advertisementserverurl == "")
					{
						advertisementserverurl = url;
					}
					else
					{
						if(advertisementserverurl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							advertisementserverurl = url.Substring(0,url.IndexOf("://") + 3) + host.Substring(0,host.IndexOf('/')) + advertisementserverurl;
						}
						else if(advertisementserverurl.IndexOf("://") < 0)
						{
							advertisementserverurl = url + advertisementserverurl;
						}
					}
					HttpContext.Current.Application["advertisementserverurl"] = advertisementserverurl;
				}
				HttpContext.Current.Application["htiebaurl"] = url;
			}
		}
		//+++++
		private void DataRow1(StringBuilder result)
		{
			// Utility.GetSetting may return null. In that case nothing is rendered and the page
			// carries on.
			this._dataRow1 = Utility.GetSetting();
			if(_dataRow1 != null)
			{
				result.Append("\r\n");
				// When the site is marked closed, CloseReason is HTML-encoded with its line breaks
				// turned into <br/>, and Response.End then ends the request.
				if(Convert.ToBool(_dataRow1["IsOpened"]) == false)
				{
					result.Append("\r\n<p>\r\n");
					result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
					HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				// The settings row is cleared once it has been checked and is not kept for later
				// use.
				_dataRow1 = null;
			}
		}
		//+++++
		private void Control3(StringBuilder result)
		{
//重新获取User帐户的i贴吧管理有效BoardIDs
if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
	{
	    // Relogin runs only when the session has no account id but the "userserveraccount" cookie
	    // has a "data" value. The data is decrypted with the userserver key and vector,
	    // re-encrypted with the current time appended after a comma, and sent to the user server's
	    // login.ashx relogin action. A non-empty reply is taken as the account id.
	    try
	        {
            string data = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
            string encryptData = Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"),true);
            string reloginResult = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + encryptData,10000,Encoding.UTF8);
            if (reloginResult != "")
                {
                // The reply body is parsed as the account id. The name is the first
                // comma-separated field of the decrypted data, so "name,rest" gives "name".
                HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                HttpContext.Current.Session["userserveraccountname"] = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                }
		    else
		        {
                // On an empty reply, the cookie is replaced by one with the same name and no
                // values, scoped to the application path, HttpOnly and expiring in one day, so the
                // stored data is overwritten.
                HttpCookie cookie = new HttpCookie("userserveraccount");
                cookie.Path = HttpContext.Current.Request.ApplicationPath;
                cookie.Expires = System.DateTime.Now.AddDays(1);
                cookie.HttpOnly = true;
                HttpContext.Current.Response.Cookies.Add(cookie);                
                }
            }
        catch
            {
            // Any exception in decryption, the request or parsing is handled the same way as an
            // empty reply, so a bad cookie does not stop the page.
            HttpCookie cookie = new HttpCookie("userserveraccount");
            cookie.Path = HttpContext.Current.Request.ApplicationPath;
            cookie.Expires = System.DateTime.Now.AddDays(1);
            cookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Add(cookie);            
            }
	}

result.Append("\r\n");
// The list of manageable boards is recomputed on every request from the session account. It is set
// to null for anonymous visitors, and Control5 shows the manage link only when it is not null.
if (CurrentContext.GetSession("userserveraccountid") != null)
	{
	int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
	HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
	}
	else
	{
	    HttpContext.Current.Session["enablemanageboardids"] = null;
    }
		}
		//+++++
		private void Control4(StringBuilder result)
		{
		}
		//+++++
		private int GetPageNo(int rowsCount)
		{
			// Uses 30 items per page, rounded up. Examples: 30 gives 1, 31 gives 2, 61 gives 3,
			// and 0 gives 0.
			if(rowsCount % 30 == 0)
			{
				return rowsCount / 30;
			}
			return rowsCount / 30 + 1;
		}
		//+++++
		private void SelectRow1(StringBuilder result)
		{
			// BeginSelectRow1 loads the account. When no row comes back, the else branch redirects
			// with a "does not exist" message.
			if(this.BeginSelectRow1())
			{
				result.Append("\r\n");
				result.Append("\r\n");
				// An account that is not approved (IsPassed) or is closed (IsOpened) is sent to
				// the tip page. Since the redirect ends the response, no page markup is produced
				// for it.
				if(Convert.ToBool(_selectRow1["IsPassed"]) == false)
				{
					result.Append("\r\n");
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧正在审核中"));
					result.Append("\r\n");
				}
				result.Append("\r\n");
				if(Convert.ToBool(_selectRow1["IsOpened"]) == false)
				{
					result.Append("\r\n");
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧已关闭"));
					result.Append("\r\n");
				}
				result.Append("\r\n");
				// The account name is HTML-encoded in the title, keywords and description.
				result.Append("" + "\r\n" + "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">" + "\r\n" + "<html><head>" + "\r\n" + "<title>");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "的动态_i贴吧</title>" + "\r\n" + "<meta name=\"keywords\" content=\"");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "" + "的动态_i贴吧" + "\"/>" + "\r\n" + "<meta name=\"description\" content=\"");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "" + "的动态_i贴吧" + "\"/>" + "\r\n" + "<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>" + "\r\n" + "<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>" + "\r\n" + "<link rel=\"stylesheet\" href=\"css/utility.css\"/>" + "\r\n" + "<link rel=\"stylesheet\" href=\"css/user.css\"/>" + "\r\n" + "<script type=\"text/javascript\" src=\"js/utility.js\"></script>" + "\r\n" + "<script type=\"text/javascript\" src=\"js/main.js\"></script>" + "\r\n" + "</head>" + "\r\n" + "<body>" + "\r\n"
				);
				// The user bar comes right after <body>. It needs _Url from Load and the session
				// values from Control3.
				this.Control5(result);
				result.Append("" + "\r\n" + "<div id=\"main_wrapper\">" + "\r\n" + "<div id=\"main_back_img\">" + "\r\n" + "<div id=\"main_back_bottom\">" + "\r\n" + "<div class=\"logo\"></div>" + "\r\n" + "" + "\r\n" + "<div id=\"containerborder\">" + "\r\n" + "<div class=\"top_t\"><b></b><i></i></div>\r\n" + "" + "\r\n" + "<div class=\"container clearfix\">\t\r\n" + "<div class=\"content\">" + "\r\n" + "\t" + "\r\n" + "<div id=\"newTopPanel\"> " + "\r\n" + "<div id=\"toppanel\">" + "\r\n" + "<table cellpadding=\"0\" cellspacing=\"0\">" + "\r\n" + "<tbody>" + "\r\n" + "<tr>" + "\r\n" + "<td style=\"vertical-align: top;\">" + "\r\n" + "<table cellpadding=\"0\" cellspacing=\"0\">" + "\r\n" + "<tbody>" + "\r\n" + "<tr>" + "\r\n" + "<td>" + "\r\n" + "<p class=\"photo\"><a href=\"user.ashx?id=");
				// The numeric ID is written into links as stored, while the account name is
				// HTML-encoded everywhere it appears.
				result.Append(_selectRow1["ID"].ToString());
				result.Append("" + "\"><img src=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "");
				result.Append("getaccountphoto.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("" + "\" alt=\"");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "" + "的动态_i贴吧" + "\"/></a></p>" + "\r\n" + "</td>" + "\r\n" + "</tr>" + "\r\n" + "<tr>" + "\r\n" + "<td id=\"userTopInfo\"></td>" + "\r\n" + "</tr>" + "\r\n" + "</tbody>" + "\r\n" + "</table>" + "\r\n" + "</td>" + "\r\n" + "<td id=\"toppanelTd\"> " + "\r\n" + "<div class=\"headItiebaIntroPanel\">" + "\r\n" + "<div id=\"iNameIntro\">" + "\r\n" + "<div id=\"iIntroText\">" + "\r\n" + "<a href=\"user.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("" + "\">");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "" + "的i贴吧" + "</a>" + "\r\n" + "</div>" + "\r\n" + "<div style=\"clear: both;\"></div>" + "\r\n" + "</div>" + "\r\n" + "<div id=\"iIntro\">" + "\r\n" + "贴吧身份:");
				// DataTable1 fills the identity line with the boards this account manages.
				this.DataTable1(result);
				result.Append("" + "\r\n" + "</div>" + "\r\n" + "<a href=\"http://wpa.qq.com/msgrd?V=1&Uin=");
				// The QQ value is URL-encoded into both query strings. Site is the host of the
				// current request.
				result.Append(HttpUtility.UrlEncode(_selectRow1["QQ"].ToString()));
				result.Append("" + "" + "&Site=");
				result.Append(HttpContext.Current.Request.Url.Host);
				result.Append("" + "&Menu=yes\" target=\"blank\"><img border=\"0\" src=\"http://wpa.qq.com/pa?p=1:");
				result.Append(HttpUtility.UrlEncode(_selectRow1["QQ"].ToString()));
				result.Append("" + ":7\" alt=\"点击这里给我发消息\"/></a>" + "\r\n" + "</div>" + "\r\n" + "</td>" + "\r\n" + "</tr>" + "\r\n" + "</tbody>" + "\r\n" + "</table>" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "" + "\r\n" + "<div id=\"nav_wrapper\">" + "\r\n" + "<ul id=\"nav\">" + "\r\n" + "<li class=\"first\"></li>" + "\r\n" + "<li class=\"focus\"><a href=\"user.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("" + "\">");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "的全部动态</a></li>" + "\r\n" + "<li class=\"divide\">|</li>\t\t" + "\r\n" + "<li><a href=\"usertopic.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("" + "\">主题</a></li>" + "\r\n" + "<li class=\"divide\">|</li>\t\t" + "\r\n" + "<li><a href=\"userreply.ashx?id=");
				result.Append(_selectRow1["ID"].ToString());
				result.Append("" + "\">回复</a></li>" + "\r\n" + "</ul>" + "\r\n" + "</div>" + "\r\n" + "\t " + "\r\n"
				);
				// SelectPaging1 renders the activity list. SelectTop1 and SelectTop2 read
				// AccountName from _selectRow1, so the row must still be held at this point.
				this.SelectPaging1(result);
				result.Append("" + "\r\n" + "" + "\r\n" + "</div>" + "\r\n" + "" + "\r\n" + "<div id=\"rightpart\">" + "\r\n" + "<div class=\"mod iintro\">" + "\r\n" + "<div class=\"rc_top\"><b></b><i></i></div>" + "\r\n" + "<div class=\"rc_content\">" + "\r\n" + "<div class=\"title\"><h2>关于");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "</h2></div>" + "\r\n" + "<div class=\"cnt\">" + "\r\n" + "<div class=\"idetailinfo\">" + "\r\n" + "<div>" + "\r\n" + "<span>姓别:</span>");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["Sex"].ToString()));
				result.Append("" + "<br/>" + "\r\n" + "<span>QQ:</span>");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["QQ"].ToString()));
				result.Append("" + "<br/>" + "\r\n" + "<span>简介:</span>");
				// The introduction is shown only when IsUpdatePassed is true. Otherwise the label
				// appears with no text after it.
				if(Convert.ToBool(_selectRow1["IsUpdatePassed"]))
				{
				result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
				}
				result.Append("" + "" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "<div class=\"rc_bottom\"><b></b><i></i></div>" + "\r\n" + "</div>" + "\r\n" + "" + "\r\n" + "<div class=\"mod\">" + "\r\n" + "<div class=\"rc_top\"><b></b><i></i></div>" + "\r\n" + "<div class=\"rc_content\">" + "\r\n" + "<div class=\"cnt\">" + "\r\n" + "<div class=\"searchform\">" + "\r\n"
				);
				// Control6 adds the search form to the right column, and Control7 adds the footer
				// below.
				this.Control6(result);
				result.Append("" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "<div class=\"rc_bottom\"><b></b><i></i></div>" + "\r\n" + "</div>" + "\r\n" + "\t" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "" + "\r\n"
				);
				this.Control7(result);
				result.Append("" + "\t\t" + "\r\n" + "" + "" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n" + "</div>");
				result.Append("" + "" + "\r\n" + "" + "\r\n" + "</body>" + "\r\n" + "</html>" + "\r\n" + "");
				// The account table is released only here, after every nested renderer that reads
				// _selectRow1 has finished.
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
		//+++++
		private bool BeginSelectRow1()
		{
			// Reads one Account row by ID over the user-server connection. A non-numeric id makes
			// int.Parse throw a FormatException.
			LordaTor.DBUtility.Connection connection = this._connectionhailiuserserver;
string table = "Account";
string columns = "accountname,id,qq,sex,ispassed,isopened,isupdatepassed,introduction";
string whereClause = "ID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid));
string orderByClause = "";
string keyColumn = "ID";
string getRowSql = SqlString.SelectRow(connection.Type,table,columns,whereClause,orderByClause,keyColumn);
			this._selectRow1 = connection.SelectRow(getRowSql);
			return (this._selectRow1 != null);
		}
		//+++++
		private void Control5(StringBuilder result)
		{
			if(this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] {'?'}).TrimEnd(new char[] {'&'}));
			}
			result.Append("" + "\r\n" + "<div id=\"userbar\">" + "\r\n" + "<ul class=\"userbar_nav\">" + "\r\n"
			);
			// Anonymous visitors get home, register and login links. The register and login links
			// point to the user server and carry backurl.
			if(CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("" + "\r\n" + "<li><a href=\"index.ashx\" target=\"_self\">首页</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "registeraccount.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("" + "" + "\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "" + "login.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("" + "" + "\" target=\"_self\">登录</a></li>" + "\r\n"
				);
			}
			result.Append("" + "\r\n"
			);
			// Logged-in visitors see their session name, HTML-encoded, linked to the account
			// update page.
			if(CurrentContext.GetSession("userserveraccountid") != null)
			{
				result.Append("" + "\r\n" + "<li class=\"username\"><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "" + "updateaccount.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("" + "" + "\" target=\"_self\"><strong>");
				result.Append(HttpUtility.HtmlEncode(CurrentContext.GetSessionString("userserveraccountname")));
				result.Append("" + "" + "</strong></a></li><li class=\"split\">|</li><li><a href=\"index.ashx\" target=\"_self\">首页</a></li>");
				// The "my i-tieba" link appears only when the visitor is viewing someone else's
				// page. This compares the parsed id with the session id cast to int.
				if(int.Parse(QueryStringid) != (int)CurrentContext.GetSession("userserveraccountid"))
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user.ashx?id=");
					result.Append(CurrentContext.GetSessionString("userserveraccountid"));
					result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				}
				// Depends on the value Control3 stored earlier in the same request.
				if(CurrentContext.GetSession("enablemanageboardids") != null)
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "" + "updateaccountpassword.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("" + "" + "\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				// Logout reuses login.ashx with _action=exit and the same backurl.
				result.Append("" + "" + "login.ashx?_action=exit&backurl=");
				result.Append(this._backUrl);
				result.Append("" + "" + "\" target=\"_self\">退出</a></li>" + "\r\n"
				);
			}
			result.Append("" + "\r\n" + "</ul>" + "\r\n" + "</div>");
		}
		//+++++
		private void DataTable1(StringBuilder result)
		{
			// Gets the board-manager rows for this account and renders one board link per row. The
			// table is disposed whether or not it had rows.
			this._dataTable1Order = "";
			this._dataTable1 = Utility.GetBoardManagerTop(System.Convert.ToInt32(_selectRow1["ID"]),true);
			if(_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{
				result.Append("" + "\r\n" + "");
				this._dataTable1Rows1RowIndex = 0;
				// DataRow2 reads the current row through this index, called via
				// DataTable1Rows1Row1.
				while(this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
				{
					this.DataTable1Rows1Row1(result);
					this._dataTable1Rows1RowIndex++;
				}
				result.Append("" + "" + "\r\n");
			}
			if(this._dataTable1 != null)
			{
				this._dataTable1.Dispose();
				this._dataTable1 = null;
			}
		}
		//+++++
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			this.DataRow2(result);
		}
		//+++++
		private void DataRow2(StringBuilder result)
		{
			// Looks up the board by the BoardID of the current manager row. If the board is
			// missing, nothing is appended for that row.
			this._dataRow2 = Utility.GetBoard(System.Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["BoardID"]));
			if(this._dataRow2 != null)
			{
				result.Append("<a href=\"listtopic.ashx?boardid=");
				result.Append(_dataRow2["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(this.HtmlEncode1());
				result.Append("吧</a>&nbsp;吧主&nbsp;&nbsp;");
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
		}
		//+++++
		private string HtmlEncode1()
		{
			// Copies the board name of _dataRow2 into a string and HTML-encodes it.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow2["BoardName"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		//+++++
		private void SelectPaging1(StringBuilder result)
		{
			// Each row of the paging result is one day. For each day, SelectPaging1Rows1Row1
			// renders that day's reply and topic blocks.
			if(this.BeginSelectPaging1())
			{
				result.Append("\r\n" + "<div class=\"ilist\">" + "\r\n" + "<ul>" + "\r\n" + "");
				this._selectPaging1Rows1RowIndex = 0;
				while(this._selectPaging1.Value.Rows.Count > this._selectPaging1Rows1RowIndex)
				{
					this.SelectPaging1Rows1Row1(result);
					this._selectPaging1Rows1RowIndex++;
				}
				result.Append("" + "" + "\r\n" + "</ul>" + "\r\n" + "<div class=\"pager\">" + "\r\n" + "");
				// The pager appears only when there is more than one page. First and previous
				// links are left out on page 1, and next and last links on the last page. Example:
				// page 2 of 4 shows all four links, pointing to 1, PrevPageNo, NextPageNo and 4.
				// GetUrl keeps the id in each link.
				if(_selectPaging1.PageCount > 1)
				{
					result.Append("" + "\r\n");
					if(_selectPaging1.PageNo != 1)
					{
						result.Append("" + "\r\n" + "<a href=\"");
						result.Append(GetUrl("selectpaging1pageno","1"));
						result.Append("" + "\">首页</a>" + "\r\n" + "<a href=\"");
						result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
						result.Append("" + "\">上一页</a>" + "\r\n"
						);
					}
					result.Append("" + "\r\n");
					if(_selectPaging1.PageCount != _selectPaging1.PageNo)
					{
						result.Append("" + "\r\n" + "<a href=\"");
						result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
						result.Append("" + "\">下一页</a>" + "\r\n" + "<a href=\"");
						result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
						result.Append("" + "\">尾页</a>" + "\r\n"
						);
					}
					result.Append("" + "\r\n");
				}
				result.Append("" + "" + "\r\n" + "</div>" + "\r\n" + "</div>" + "\r\n");
				// The page table is released after its loop, so nested renderers can read it by
				// index while the loop runs.
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
		}
		//+++++
		private bool BeginSelectPaging1()
		{
			// Rows are the distinct ShortCreateDate values of the user's approved and open
			// replies, newest first, 10 per page. A page therefore covers ten active days.
			// totalRows counts those distinct days by wrapping the SelectTop query in count(*).
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Reply";
			string columns = "shortcreatedate";
			string whereClause = "UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid)) + " and IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true);
			this._selectPaging1Order = "ShortCreateDate desc";
			bool distinct = true;
			int pageSize = 10;
			int pageNo = 1;
			// A page number given in the query string is parsed with int.Parse and throws on
			// non-numeric text.
			if(QueryStringselectpaging1pageno != null)
			{
				pageNo = int.Parse(QueryStringselectpaging1pageno);
			}
			string countSql = "select count(*) from ("+SqlString.SelectTop(connection.Type,table,columns,whereClause,"",distinct,0,"")+") temp";
			int totalRows = connection.SelectInt(countSql);
			// A negative page number asks for a random page. pagesCount is totalRows/10 rounded
			// up, so 25 days give 3 pages and Random.Next(1, 4). With one page or none, page 1 is
			// used. Zero and positive values pass through unchanged.
			if(pageNo < 0)
			{
				int pagesCount = totalRows / pageSize;
				if(totalRows % pageSize > 0)
				{
					pagesCount++;
				}
				if(pagesCount > 1)
				{
					pageNo = Random.Next(1,pagesCount + 1);
				}
				else
				{
					pageNo = 1;
				}
			}
string keyColumn = "ID";
// The total already counted is passed to both SelectPaging calls so they can size the page without
// counting again.
string getValueSql = SqlString.SelectPaging(connection.Type,table,columns,whereClause,this._selectPaging1Order,distinct,pageSize,pageNo,totalRows,keyColumn);
			this._selectPaging1 = connection.SelectPaging(getValueSql,totalRows,pageNo,pageSize);
			return (_selectPaging1 != null);
		}
		//+++++
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
				// Each day renders two blocks in order: the replies of that day (SelectTop1), then
				// the topics created that day (SelectTop2).
				result.Append("" + "\r\n");
				this.SelectTop1(result);
				result.Append("" + "" + "\r\n" + "" + "\r\n");
				this.SelectTop2(result);
				result.Append("" + "" + "\r\n");
		}
		//+++++
		private void SelectTop1(StringBuilder result)
		{
			if(this.BeginSelectTop1())
			{
				// Reply block for the current day. The avatar and the links use QueryStringid
				// rather than the ID from the account row.
				result.Append("" + "\r\n" + "<div class=\"block t_forward\">" + "\r\n" + "<div class=\"b_left\">" + "\r\n" + "<a href=\"user.ashx?id=");
				result.Append(QueryStringid);
				result.Append("" + "\"><img src=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "" + "getaccountphoto.ashx?id=");
				result.Append(QueryStringid);
				result.Append("" + "\" class=\"portr\"/></a>" + "\r\n" + "</div>" + "\r\n" + "<div class=\"b_right\">\t\t" + "\r\n" + "<h4>\r\n" + "<cite>\r\n" + "");
				// For today's date, SelectRow2 writes the time of the latest reply. For an earlier
				// day, month and day are written unpadded, for example "3-7".
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]) == DateTime.GetToday())
				{
					this.SelectRow2(result);
				}
				result.Append("" + "\r\n" + "");
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]) < DateTime.GetToday())
				{
				this._dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]);
				if(this._dateFormat2 != null)
				{
				result.Append(this._dateFormat2.Value.Month.ToString());
				result.Append("" + "-");
				result.Append(this._dateFormat2.Value.Day.ToString());
				}
				}
				result.Append("" + "" + "\r\n" + "</cite>" + "\r\n" + "<a href=\"user.ashx?id=");
				result.Append(QueryStringid);
				result.Append("" + "\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "</a> " + "\r\n" + "");
				// SelectRow3 appends the number of replies on that day.
				this.SelectRow3(result);
				result.Append("" + "\r\n" + "</h4>" + "\r\n" + "<ul>" + "\r\n" + "");
				// One entry per distinct topic replied to that day, each rendered by SelectRow4.
				this._selectTop1Rows1RowIndex = 0;
				while(this._selectTop1.Rows.Count > this._selectTop1Rows1RowIndex)
				{
					this.SelectTop1Rows1Row1(result);
					this._selectTop1Rows1RowIndex++;
				}
				result.Append("" + "" + "\r\n" + "</ul>" + "\r\n" + "</div>" + "\r\n" + "<div class=\"clear\"></div>" + "\r\n" + "</div>" + "\r\n");
				_selectTop1.Dispose();
				_selectTop1 = null;
			}
		}
		//+++++
		private bool BeginSelectTop1()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Reply";
			string columns = "topicid,shortcreatedate";
			// Distinct TopicID and ShortCreateDate pairs of the user's approved, open replies on
			// the current paging day, leaving out floor 1.
			string whereClause = "UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid)) + " and ShortCreateDate="+FieldValue.DateTime(connection.Type,Convert.ToDateTime(this._selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"])) + " and Floor>1" + " and IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true);
			this._selectTop1Order = "";
			bool distinct = true;
			int selectTopNum = 0;
			string keyColumn = "ID";
			string getValueSql = SqlString.SelectTop(connection.Type,table,columns,whereClause,this._selectTop1Order,distinct,selectTopNum,keyColumn);
			this._selectTop1 = connection.SelectTop(getValueSql);
			return (_selectTop1 != null);
		}
		//+++++
		private void SelectRow2(StringBuilder result)
		{
			if(this.BeginSelectRow2())
			{
				// Reads the max____CreateDate alias set in BeginSelectRow2 and writes GetHour(2)
				// and GetMinute(2) joined by ':'.
				this._dateFormat1 = Convert.ToDateTime(this._selectRow2["max____CreateDate"]);
				if(this._dateFormat1 != null)
				{
				result.Append(this._dateFormat1.GetHour(2));
				result.Append("" + ":");
				result.Append(this._dateFormat1.GetMinute(2));
				}
				_selectRow2.Table.Dispose();
				_selectRow2 = null;
			}
		}
		//+++++
		private bool BeginSelectRow2()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Reply";
			// The latest reply time across all of the user's approved, open replies with Floor>1,
			// not limited to the day. It is shown only on today's entry.
			string columns = "max(createdate) as max____createdate";
			string whereClause = "IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true) + " and UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid)) + " and Floor>1";
			string orderByClause = "";
			string keyColumn = "ID";
			string getRowSql = SqlString.SelectRow(connection.Type,table,columns,whereClause,orderByClause,keyColumn);
			this._selectRow2 = connection.SelectRow(getRowSql);
			return (this._selectRow2 != null);
		}
		//+++++
		private void SelectRow3(StringBuilder result)
		{
			if(this.BeginSelectRow3())
			{
				result.Append("" + "\r\n" + "新回复");
				// cou____ID is the count alias from BeginSelectRow3.
				result.Append(_selectRow3["cou____ID"].ToString());
				result.Append("" + "次" + "\r\n"
				);
				_selectRow3.Table.Dispose();
				_selectRow3 = null;
			}
		}
		//+++++
		private bool BeginSelectRow3()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Reply";
			string columns = "count(id) as cou____id";
			// Same filters as BeginSelectTop1, but counts every matching reply rather than
			// distinct topics.
			string whereClause = "IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true) + " and UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid)) + " and ShortCreateDate="+FieldValue.DateTime(connection.Type,Convert.ToDateTime(this._selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"])) + " and Floor>1";
			string orderByClause = "";
			string keyColumn = "ID";
			string getRowSql = SqlString.SelectRow(connection.Type,table,columns,whereClause,orderByClause,keyColumn);
			this._selectRow3 = connection.SelectRow(getRowSql);
			return (this._selectRow3 != null);
		}
		//+++++
		private void SelectTop1Rows1Row1(StringBuilder result)
				{
				result.Append("" + "\r\n");
				this.SelectRow4(result);
				result.Append("" + "\r\n");
				}
		//+++++
		private void SelectRow4(StringBuilder result)
		{
			// The topic row must load first, because SelectRow5, DataRow3, HtmlEncode2 and
			// HtmlEncode3 all read _selectRow4.
			if(this.BeginSelectRow4())
			{
				result.Append("" + "\r\n" + "<li>" + "\r\n"
				);
				this.SelectRow5(result);
				result.Append("" + "\r\n"
				);
				this.DataRow3(result);
				result.Append("" + "\r\n" + "<span class=\"b_reply_txt\">\t\t\t\t\t" + "\r\n" + "<nobr>" + "\r\n" + "<a class=\"b_reply\" href=\"listreply.ashx?topicid=");
				result.Append(_selectRow4["ID"].ToString());
				result.Append("" + "\" target=\"_blank\">回复</a>");
				// The reply count is shown in parentheses only when it is above zero.
				if(System.Convert.ToInt32(_selectRow4["ReplyCount"]) > 0)
				{
					result.Append("(");
					result.Append(_selectRow4["ReplyCount"].ToString());
					result.Append(")");
				}
				result.Append("" + "\r\n" + "</nobr>" + "\r\n" + "</span>\t\t  " + "\r\n" + "<div class=\"nullline\"></div>" + "\r\n" + "</li>" + "\r\n");
				_selectRow4.Table.Dispose();
				_selectRow4 = null;
			}
		}
		//+++++
		private bool BeginSelectRow4()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Topic";
			string columns = "id,title,boardid,replycount";
			// Loads the topic named by the TopicID of the current _selectTop1 row.
			string whereClause = "ID="+FieldValue.Int(connection.Type,System.Convert.ToInt32(this._selectTop1.Rows[this._selectTop1Rows1RowIndex]["TopicID"]));
			string orderByClause = "";
			string keyColumn = "ID";
			string getRowSql = SqlString.SelectRow(connection.Type,table,columns,whereClause,orderByClause,keyColumn);
			this._selectRow4 = connection.SelectRow(getRowSql);
			return (this._selectRow4 != null);
		}
		//+++++
		private void SelectRow5(StringBuilder result)
		{
			if(this.BeginSelectRow5())
			{
				result.Append("" + "\r\n" + "");
				// The link form depends on the floor of the user's latest reply. Floors 2 to 30
				// link to the topic with a "#replyID" anchor and no page number. Floors above 30
				// add "&pageno=" from GetPageNo(Utility.GetReplyCount(...)), so a count of 45
				// gives page 2. Floor 1 or lower gets no link.
				if(System.Convert.ToInt32(_selectRow5["Floor"]) > 1 && System.Convert.ToInt32(_selectRow5["Floor"]) <= 30)
				{
					result.Append("" + "\r\n" + "<a href=\"listreply.ashx?topicid=");
					result.Append(_selectRow5["TopicID"].ToString());
					result.Append("" + "");
					result.Append("#");
					result.Append(_selectRow5["ID"].ToString());
					result.Append("" + "\" class=\"title\" target=\"_blank\">" + "\r\n"
					);
					result.Append(this.HtmlEncode2());
					result.Append("" + "\r\n" + "</a>" + "\r\n");
				}
				result.Append("" + "" + "\r\n");
				if(System.Convert.ToInt32(_selectRow5["Floor"]) > 30)
				{
					result.Append("" + "\r\n" + "<a href=\"listreply.ashx?topicid=");
					result.Append(_selectRow5["TopicID"].ToString());
					result.Append("" + "");
					result.Append("&pageno=");
					result.Append(this.GetPageNo(Utility.GetReplyCount(System.Convert.ToInt32(_selectRow5["TopicID"]),System.Convert.ToInt32(_selectRow5["ID"]),true)));
					result.Append("" + "#");
					result.Append(_selectRow5["ID"].ToString());
					result.Append("" + "\" class=\"title\" target=\"_blank\">" + "\r\n"
					);
					result.Append(this.HtmlEncode3());
					result.Append("" + "\r\n" + "</a>" + "\r\n");
				}
				result.Append("" + "" + "\r\n");
				_selectRow5.Table.Dispose();
				_selectRow5 = null;
			}
		}
		//+++++
		private bool BeginSelectRow5()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Reply";
			string columns = "floor,topicid,id";
			// Finds the user's newest reply (ID desc) in this topic on this day, leaving out floor
			// 1.
			string whereClause = "UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid)) + " and ShortCreateDate="+FieldValue.DateTime(connection.Type,Convert.ToDateTime(this._selectTop1.Rows[this._selectTop1Rows1RowIndex]["ShortCreateDate"])) + " and Floor>1 and TopicID="+FieldValue.Int(connection.Type,System.Convert.ToInt32(this._selectRow4["ID"])) + " and IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true);
			string orderByClause = "ID desc";
			string keyColumn = "ID";
			string getRowSql = SqlString.SelectRow(connection.Type,table,columns,whereClause,orderByClause,keyColumn);
			this._selectRow5 = connection.SelectRow(getRowSql);
			return (this._selectRow5 != null);
		}
		//+++++
		private string HtmlEncode2()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// HtmlEncode2 and HtmlEncode3 both HTML-encode the title of _selectRow4.
			stringBuilder.Append(_selectRow4["Title"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		//+++++
		private string HtmlEncode3()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_selectRow4["Title"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		//+++++
		private void DataRow3(StringBuilder result)
		{
			// Board of the current topic, written after "- ". If the board is missing, nothing is
			// written.
			this._dataRow3 = Utility.GetBoard(System.Convert.ToInt32(this._selectRow4["BoardID"]));
			if(this._dataRow3 != null)
			{
				result.Append("- <a href=\"listtopic.ashx?boardid=");
				result.Append(_dataRow3["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(this.HtmlEncode4());
				result.Append("吧</a>");
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
		}
		//+++++
		private string HtmlEncode4()
		{
			// HTML-encodes the board name of _dataRow3.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow3["BoardName"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		//+++++
		private void SelectTop2(StringBuilder result)
		{
			// Topic block for the current day. The "new topics" figure in the header is the number
			// of rows returned.
			if(this.BeginSelectTop2())
			{
				result.Append("" + "\r\n" + "<div class=\"block t_forward\">" + "\r\n" + "<div class=\"b_left\">" + "\r\n" + "<a href=\"user.ashx?id=");
				result.Append(QueryStringid);
				result.Append("" + "\"><img src=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("" + "" + "getaccountphoto.ashx?id=");
				result.Append(QueryStringid);
				result.Append("" + "\" class=\"portr\"/></a>" + "\r\n" + "</div>" + "\r\n" + "<div class=\"b_right\">\t\t" + "\r\n" + "<h4>\r\n" + "<cite>\r\n" + "");
				// Uses >= today where SelectTop1 uses ==. SelectRow6 writes the time of the latest
				// topic.
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]) >= DateTime.GetToday())
				{
					this.SelectRow6(result);
				}
				result.Append("" + "\r\n" + "");
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]) < DateTime.GetToday())
				{
				this._dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]);
				if(this._dateFormat4 != null)
				{
				result.Append(this._dateFormat4.Value.Month.ToString());
				result.Append("" + "-");
				result.Append(this._dateFormat4.Value.Day.ToString());
				}
				}
				result.Append("" + "" + "\r\n" + "</cite>" + "\r\n" + "<a href=\"user.ashx?id=");
				result.Append(QueryStringid);
				result.Append("" + "\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
				result.Append("" + "</a> 新发表主题");
				// The count is written here, before the loop below renders one list item per
				// topic.
				result.Append(this._selectTop2.Rows.Count.ToString());
				result.Append("" + "篇" + "\r\n" + "</h4>" + "\r\n" + "<ul>" + "\r\n" + "");
				this._selectTop2Rows1RowIndex = 0;
				while(this._selectTop2.Rows.Count > this._selectTop2Rows1RowIndex)
				{
					this.SelectTop2Rows1Row1(result);
					this._selectTop2Rows1RowIndex++;
				}
				result.Append("" + "" + "\r\n" + "</ul>" + "\r\n" + "</div>" + "\r\n" + "<div class=\"clear\"></div>" + "\r\n" + "</div>" + "\r\n");
				_selectTop2.Dispose();
				_selectTop2 = null;
			}
		}
		//+++++
		private bool BeginSelectTop2()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Topic";
			string columns = "id,boardid,title,replycount";
			// Topics the user created with CreateDate at or after the day value and before the day
			// value plus 1, where + is the DateTime type's own operator. Not distinct.
			string whereClause = "UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid)) + " and CreateDate>="+FieldValue.DateTime(connection.Type,Convert.ToDateTime(this._selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"])) + " and CreateDate<"+FieldValue.DateTime(connection.Type,Convert.ToDateTime(this._selectPaging1.Value.Rows[this._selectPaging1Rows1RowIndex]["ShortCreateDate"]) + 1) + " and IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true);
			this._selectTop2Order = "";
			bool distinct = false;
			int selectTopNum = 0;
			string keyColumn = "ID";
			string getValueSql = SqlString.SelectTop(connection.Type,table,columns,whereClause,this._selectTop2Order,distinct,selectTopNum,keyColumn);
			this._selectTop2 = connection.SelectTop(getValueSql);
			return (_selectTop2 != null);
		}
		//+++++
		private void SelectRow6(StringBuilder result)
		{
			if(this.BeginSelectRow6())
			{
				// Reads the max____CreateDate alias from BeginSelectRow6 and formats it the same
				// way SelectRow2 does.
				this._dateFormat3 = Convert.ToDateTime(this._selectRow6["max____CreateDate"]);
				if(this._dateFormat3 != null)
				{
				result.Append(this._dateFormat3.GetHour(2));
				result.Append("" + ":");
				result.Append(this._dateFormat3.GetMinute(2));
				}
				_selectRow6.Table.Dispose();
				_selectRow6 = null;
			}
		}
		//+++++
		private bool BeginSelectRow6()
		{
			LordaTor.DBUtility.Connection connection = this._connectionhailitieba;
			string table = "Topic";
			string columns = "max(createdate) as max____createdate";
			// The latest CreateDate across all of the user's approved, open topics, not limited to
			// the day.
			string whereClause = "IsPassed="+FieldValue.Bool(connection.Type,true) + " and IsOpened="+FieldValue.Bool(connection.Type,true) + " and UserID="+FieldValue.Int(connection.Type,int.Parse(QueryStringid));
			string orderByClause = "";
			string keyColumn = "ID";
			string getRowSql = SqlString.SelectRow(connection.Type,table,columns,whereClause,orderByClause,keyColumn);
			this._selectRow6 = connection.SelectRow(getRowSql);
			return (this._selectRow6 != null);
		}
		//+++++
		private void SelectTop2Rows1Row1(StringBuilder result)
		{
			// Each topic item is a table row: the board cell from DataRow4, the title link, then a
			// reply link with the count when above zero.
			result.Append("" + "\r\n" + "<li>" + "\r\n" + "<table>" + "\r\n" + "<tbody>" + "\r\n" + "<tr>" + "\r\n" + "<td class=\"nowrap\">" + "\r\n"
			);
			this.DataRow4(result);
			result.Append("" + "\r\n" + "</td>" + "\r\n" + "<td class=\"wrap\">" + "\r\n" + "<a href=\"listreply.ashx?topicid=");
			result.Append(_selectTop2.Rows[this._selectTop2Rows1RowIndex]["ID"].ToString());
			result.Append("" + "\" class=\"title\" target=\"_blank\">");
			result.Append(this.HtmlEncode6());
			result.Append("" + "</a>" + "\r\n" + "<nobr>" + "\r\n" + "<span class=\"b_reply_txt\"><a class=\"b_reply\" href=\"listreply.ashx?topicid=");
			result.Append(_selectTop2.Rows[this._selectTop2Rows1RowIndex]["ID"].ToString());
			result.Append("" + "\" target=\"_blank\">回复</a>");
			if(System.Convert.ToInt32(_selectTop2.Rows[this._selectTop2Rows1RowIndex]["ReplyCount"]) > 0)
			{
				result.Append("(");
				result.Append(_selectTop2.Rows[this._selectTop2Rows1RowIndex]["ReplyCount"].ToString());
				result.Append(")");
			}
			result.Append("</span>" + "\r\n" + "</nobr>\t\t\t\t\t\t" + "\r\n" + "</td>" + "\r\n" + "</tr>" + "\r\n" + "</tbody>" + "\r\n" + "</table>" + "\r\n" + "" + "\r\n" + "</li>" + "\r\n"
			);
		}
		//+++++
		private void DataRow4(StringBuilder result)
		{
			// Board by the BoardID of the current topic row. If the board is missing, the cell
			// stays empty.
			this._dataRow4 = Utility.GetBoard(System.Convert.ToInt32(this._selectTop2.Rows[this._selectTop2Rows1RowIndex]["BoardID"]));
			if(this._dataRow4 != null)
			{
				result.Append("在 <a href=\"listtopic.ashx?boardid=");
				result.Append(_dataRow4["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(this.HtmlEncode5());
				result.Append("吧</a> 发贴 ");
				_dataRow4.Table.Dispose();
				_dataRow4 = null;
			}
		}
		//+++++
		private string HtmlEncode5()
		{
			// HTML-encodes the board name of _dataRow4.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow4["BoardName"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		//+++++
		private string HtmlEncode6()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// HTML-encodes the title of the current _selectTop2 row.
			stringBuilder.Append(_selectTop2.Rows[this._selectTop2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		//+++++
		private void Control6(StringBuilder result)
		{
// Fixed search form. Inline onclick handlers switch the form action between board search, i-tieba
// search and post search, with board search checked first.
result.Append("" + "" + "<form name=\"search\" method=\"post\" action=\"searchboard.ashx\">" + "\r\n" + "<input name=\"keyword\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" class=\"keyword\"/>" + "<button type=\"submit\">搜索一下</button>" + "\r\n" + "<div>" + "\r\n" + "<input type=\"radio\" name=\"t\" id=\"t1\" onclick=\"document.search.action='searchboard.ashx';\" checked/>" + "<label for=\"t1\">贴吧</label>" + "\r\n" + "<input type=\"radio\" name=\"t\" id=\"t2\" onclick=\"document.search.action='searchi.ashx';\"/>" + "<label for=\"t2\">i贴吧</label>" + "\r\n" + "<input type=\"radio\" name=\"t\" id=\"t3\" onclick=\"document.search.action='searchallreply.ashx';\"/>" + "<label for=\"t3\">贴子</label>" + "\r\n" + "</div>" + "\r\n" + "</form>");
		}
		//+++++
		private void Control7(StringBuilder result)
		{
			// Renders only the footer, from the settings row.
			this.DataRow5(result);
		}
		//+++++
		private void DataRow5(StringBuilder result)
		{
			this._dataRow5 = Utility.GetSetting();
			if(_dataRow5 != null)
			{
				result.Append("" + "\r\n" + "<div id=\"footer\">" + "\r\n" + "<p>" + "\r\n");
				result.Append(_dataRow5["Copyright"].ToString());
				result.Append("" + "&nbsp;" + "\r\n"
				);
				if(_dataRow5["ICP"].ToString() != "")
				{
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
					result.Append(this.HtmlEncode7());
					result.Append("</a>&nbsp;");
				}
				result.Append("" + "\r\n" + "<a href=\"about.ashx\" target=\"_self\">关于我们</a>" + "\r\n" + "</p>" + "\r\n" + "<p>");
				result.Append(_dataRow5["TrackingCodes"].ToString());
				result.Append("" + "</p>" + "\r\n" + "</div>" + "\r\n" + "");
				// The settings row is cleared after the footer is written.
				_dataRow5 = null;
			}
		}
		//+++++
		private string HtmlEncode7()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// HTML-encodes the ICP text of _dataRow5.
			stringBuilder.Append(_dataRow5["ICP"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
	}
}
