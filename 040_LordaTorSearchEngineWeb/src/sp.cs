/*
 * Renders one complete XHTML search page into the shared Result builder, either for serving
 * straight away (GenerateActivePage) or as a static file whose name comes from GetUrl
 * (GenerateStaticPage). The caller fills the public query and form fields first; Load then settles
 * the keyword, empties Result, runs Control1 for setup, and runs DataRow2 to write the document.
 * Setup checks the site-open setting, caches server URLs from application.config in application
 * state once, tries a cookie re-login, and trims the keyword to decide search mode. DataRow2 then
 * writes the sections in page order: head metadata, user bar, search form, city grid, paged
 * results with advertisements and pager, hot keywords and footer. The many underscore fields are
 * scratch state, each written just before the helper that reads it, so the call order inside
 * DataRow2 matters and one instance can render only one page at a time.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.SearchEngine.BLL;

namespace LordaTor.SearchEngine.Web
{
	/// <summary>
	/// Implements IDisposable so that a DataPaging still held in _dataPaging1 is released if
	/// rendering stops before DataPaging1 disposes it itself.
	/// </summary>
	public class sp : IDisposable
	{
		/// <summary>
		/// Raw query values set by the caller. QueryStringpid must parse as an integer because
		/// DataRow2 passes it through int.Parse. QueryStringpageno, when not null, must also parse,
		/// because DataPaging1 does the same.
		/// </summary>
		public string QueryStringpid;
		public string QueryStringpageno;
		public string QueryStringkeyword;
		/// <summary>
		/// Posted keyword values. They are used only when QueryStringkeyword is null, and are
		/// joined with commas, so {"a","b"} becomes "a,b".
		/// </summary>
		public string[] Formkeyword;
		
		/// <summary>
		/// The keyword exactly as received, untrimmed. URLs, titles and meta tags use it, while the
		/// search itself and the form use the trimmed copy in _keyword.
		/// </summary>
		private string _requestkeyword;
		
		/// <summary>
		/// Reused on every render: Load empties it first, so a builder returned earlier is
		/// overwritten by the next Generate call on this instance.
		/// </summary>
		public StringBuilder Result = new StringBuilder(12107);
		
		private string _physicalApplicationPath;
		
		private string _directoryPath;
		
		/// <summary>
		/// Selects which URL shape GetUrl produces: a flat file name when true, an sp.ashx query
		/// string when false.
		/// </summary>
		private bool _isStaticMode;
		
		private string _generateFileExtension;
		
		/// <summary>
		/// Set by Load from GetBaseUrl(null), so it carries every current parameter plus a trailing
		/// '&amp;'. Control4 trims that tail when it builds the back URL.
		/// </summary>
		private string _Url;
		
		/// <summary>
		/// _dataRow1 to _dataRow12 each hold a settings, province or city row only while their own
		/// helper runs. Each helper sets its row back to null before returning.
		/// </summary>
		private DataRow _dataRow1;
		
		private DataRow _dataRow2;
		
		private DataRow _dataRow3;
		
		private DataRow _dataRow4;
		
		private DataRow _dataRow5;
		
		private DataRow _dataRow6;
		
		private DataRow _dataRow7;
		
		private DataRow _dataRow8;
		
		private DataRow _dataRow9;
		
		private DataRow _dataRow10;
		
		private DataTable _dataTable1;
		
		private string _dataTable1Order;
		
		private string _pageUrl1;
		
		/// <summary>
		/// Row cursor shared by the DataTable1 loop and DataTable1Rows1Row1. The row writer reads
		/// the row at this index rather than taking a parameter.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		
		private string _pageUrl2;
		
		/// <summary>
		/// The current results page. DataPaging1 disposes it and sets it to null at the end, and
		/// Dispose covers the case where that point is never reached.
		/// </summary>
		private DataPaging _dataPaging1;
		
		private string _dataPaging1Order;
		
		/// <summary>
		/// Arguments for Control5, passed through fields: an advertisement count and the keyword to
		/// match.
		/// </summary>
		private int _control5Count;
		
		private string _control5Keyword;
		
		private int _dataPaging1Rows1RowIndex;
		
		private DataRow _dataRow11;
		
		private string _pageUrl3;
		
		private DateTime? _dateFormat1;
		
		/// <summary>
		/// The inclusive window of page numbers that DataPaging1PagingNo1 links to, together with
		/// the two loop cursors used on each side of the current page.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		
		private int _dataPaging1PagingNo1EndNo;
		
		private int _dataPaging1PagingNo1PL1No;
		
		private int _dataPaging1PagingNo1PR1No;
		
		/// <summary>
		/// First-match flag for the no-results message, so that at most one of the two texts is
		/// written.
		/// </summary>
		private bool _choose1IsBreak;
		
		private DataTable _dataTable2;
		
		private string _dataTable2Order;
		
		private int _dataTable2Rows1RowIndex;
		
		private DataRow _dataRow12;
		
		/// <summary>
		/// Computed on first use in Control4 and then kept, so every user-bar link on this instance
		/// shares the same encoded back URL.
		/// </summary>
		private string _backUrl;
		
		private string _keyword;
		
		/// <summary>
		/// Starts true. Control1 clears it when the keyword is missing or blank, and the page then
		/// shows browse-mode titles and messages.
		/// </summary>
		private bool _isSearch = true;
		
		/// <summary>
		/// directoryPath is put in front of generated links, so it should end with '/'; for example
		/// "/app/" gives "/app/sp.ashx?". physicalApplicationPath is put in front of
		/// "application.config" in the same way.
		/// </summary>
		public sp(string physicalApplicationPath, string directoryPath)
		{
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
		}
		
		/// <summary>
		/// Both the finalizer and Dispose() run the same cleanup, because Dispose(bool) does not
		/// look at its flag.
		/// </summary>
		~sp()
		{
			this.Dispose(false);
		}
		
		protected virtual void Dispose(bool isDisposing)
		{
			if (this._dataPaging1 != null)
			{
				this._dataPaging1.Dispose();
				this._dataPaging1 = null;
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Active mode: pager links take the relative form "sp.ashx?name=value&amp;...".
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			this._isStaticMode = false;
			this.Load();
			return Result;
		}
		
		/// <summary>
		/// fileName is computed after Load, so it reflects _requestkeyword. For example, pid 3,
		/// pageno 2, keyword "ab" and extension ".html" give "sppid3pageno2keywordab.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string @extension)
		{
			this._isStaticMode = true;
			this._generateFileExtension = @extension;
			this.Load();
			fileName = this.GetUrl(null, null);
			return Result;
		}
		
		/// <summary>
		/// The query-string keyword wins over the posted one. If both are null, _requestkeyword
		/// keeps its previous value, which is null on a new instance.
		/// </summary>
		private void Load()
		{
			if (this.QueryStringkeyword != null)
			{
				this._requestkeyword = this.QueryStringkeyword;
			}
			else if (this.Formkeyword != null)
			{
				this._requestkeyword = string.Join(",", this.Formkeyword);
			}
			// Must be computed before rendering, because Control4 reads _Url to build the login
			// and logout back URL.
			this._Url = this.GetBaseUrl(null);
			StringBuilder result = Result;
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// Control1 must run before DataRow2, since it sets _keyword and _isSearch, which
			// almost every later section reads.
			this.Control1(result);
			result.Append("\r\n");
			this.DataRow2(result);
		}
		
		/// <summary>
		/// Builds an sp.ashx URL under directoryPath from the current parameters, leaving out the
		/// one named by key, and always ends with '&amp;' when anything was added, so a caller can
		/// append "name=value". For example, directoryPath "/", pid "3" and keyword "a b" give
		/// "/sp.ashx?pid=3&amp;keyword=a+b&amp;"; with no parameters the result is "/sp.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl = this._directoryPath + "sp.ashx?";
			bool isFirst = true;
			if (key != "pid" && !string.IsNullOrEmpty(this.QueryStringpid))
			{
				isFirst = false;
				baseUrl += "pid=" + this.QueryStringpid;
			}
			if (key != "pageno" && !string.IsNullOrEmpty(this.QueryStringpageno))
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "pageno=" + this.QueryStringpageno;
				}
				else
				{
					baseUrl += "&pageno=" + this.QueryStringpageno;
				}
			}
			if (key != "keyword" && !string.IsNullOrEmpty(this._requestkeyword))
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "keyword=" + System.Web.HttpUtility.UrlEncode(this._requestkeyword);
				}
				else
				{
					baseUrl += "&keyword=" + System.Web.HttpUtility.UrlEncode(this._requestkeyword);
				}
			}
			if (!isFirst)
			{
				baseUrl += "&";
			}
			return baseUrl;
		}
		
		/// <summary>
		/// Builds a link to this page with one parameter replaced: key names it and value supplies
		/// its new value, and the other parameters come from the current request. A replacement is
		/// applied even when the current value is empty. Only keyword values are URL-encoded; pid
		/// and pageno values go in as given.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string url;
			if (this._isStaticMode)
			{
				url = "sp";
				if (key == "pid")
				{
					url += "pid" + value;
				}
				else if (!string.IsNullOrEmpty(this.QueryStringpid))
				{
					url += "pid" + this.QueryStringpid;
				}
				if (key == "pageno")
				{
					url += "pageno" + value;
				}
				else if (!string.IsNullOrEmpty(this.QueryStringpageno))
				{
					url += "pageno" + this.QueryStringpageno;
				}
				if (key == "keyword")
				{
					url += "keyword" + System.Web.HttpUtility.UrlEncode(value);
				}
				else if (!string.IsNullOrEmpty(this._requestkeyword))
				{
					url += "keyword" + System.Web.HttpUtility.UrlEncode(this._requestkeyword);
				}
				url += this._generateFileExtension;
				return url;
			}
			// The active form is relative ("sp.ashx?" without directoryPath) and has no trailing
			// '&'. For example, GetUrl("pageno","4") with pid 3 and keyword "x" gives
			// "sp.ashx?pid=3&pageno=4&keyword=x".
			url = "sp.ashx?";
			bool isFirst = true;
			if (key == "pid")
			{
				isFirst = false;
				url += "pid=" + value;
			}
			else if (!string.IsNullOrEmpty(this.QueryStringpid))
			{
				isFirst = false;
				url += "pid=" + this.QueryStringpid;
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
			else if (!string.IsNullOrEmpty(this.QueryStringpageno))
			{
				if (isFirst)
				{
					isFirst = false;
					url += "pageno=" + this.QueryStringpageno;
				}
				else
				{
					url += "&pageno=" + this.QueryStringpageno;
				}
			}
			if (key == "keyword")
			{
				if (isFirst)
				{
					isFirst = false;
					url += "keyword=" + System.Web.HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&keyword=" + System.Web.HttpUtility.UrlEncode(value);
				}
			}
			else if (!string.IsNullOrEmpty(this._requestkeyword))
			{
				if (isFirst)
				{
					isFirst = false;
					url += "keyword=" + System.Web.HttpUtility.UrlEncode(this._requestkeyword);
				}
				else
				{
					url += "&keyword=" + System.Web.HttpUtility.UrlEncode(this._requestkeyword);
				}
			}
			return url;
		}
		/// <summary>
		/// Control2 runs first because it caches the user-server URL, key and vector in application
		/// state, and Control3 reads them to re-login from a cookie.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			this.Control2(result);
			result.Append("\r\n");
			this.Control3(result);
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("\r\n");
			// A null keyword, or one that trims to "", turns off search mode. A null keyword stays
			// null in _keyword, and later encoders then see null rather than "".
			this._keyword = this._requestkeyword;
			if (this._keyword != null)
			{
				this._keyword = this._keyword.Trim();
				if (this._keyword == "")
				{
					this._isSearch = false;
					return;
				}
			}
			else
			{
				this._isSearch = false;
			}
		}
		/// <summary>
		/// Runs the site-open check, then a one-time setup guarded by the "htiebaurl" application
		/// entry. That entry is written last, so if reading the config throws, the next request
		/// repeats the whole setup.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			result.Append("\r\n");
			this.DataRow1(result);
			result.Append("\r\n");
			if (CurrentContext.GetApplication("htiebaurl") == null)
			{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if (url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				System.Xml.XmlDocument applicationConfigDocument = ConfigFile.Read(this._physicalApplicationPath + "application.config");
				// serverurl, key and vector are stored only while serverurl is absent, and
				// nextclienturl has its own guard, so either part can be filled in on a later
				// request.
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string adminserverurl = applicationConfigDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (adminserverurl == "")
						{
							adminserverurl = url;
						}
						else if (adminserverurl[0] == '/')
						{
							string adminHost = url.Substring(url.IndexOf("://") + 3);
							adminserverurl = url.Substring(0, url.IndexOf("://") + 3) + adminHost.Substring(0, adminHost.IndexOf('/')) + adminserverurl;
						}
						else if (adminserverurl.IndexOf("://") < 0)
						{
							adminserverurl = url + adminserverurl;
						}
						HttpContext.Current.Application["adminserverurl"] = adminserverurl;
						// The key and vector strings are kept as configured. For the user server,
						// Control3 passes them to Security.AESDecrypt and AESEncrypt.
						HttpContext.Current.Application["adminserverkey"] = applicationConfigDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = applicationConfigDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = applicationConfigDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						// The same resolution rules as the admin server: empty, host-rooted,
						// directory-relative or absolute.
						string userserverurl = applicationConfigDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (userserverurl == "")
						{
							userserverurl = url;
						}
						else if (userserverurl[0] == '/')
						{
							string userHost = url.Substring(url.IndexOf("://") + 3);
							userserverurl = url.Substring(0, url.IndexOf("://") + 3) + userHost.Substring(0, userHost.IndexOf('/')) + userserverurl;
						}
						else if (userserverurl.IndexOf("://") < 0)
						{
							userserverurl = url + userserverurl;
						}
						HttpContext.Current.Application["userserverurl"] = userserverurl;
						HttpContext.Current.Application["userserverkey"] = applicationConfigDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = applicationConfigDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = applicationConfigDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Only the server URL is cached for the advertisement server. Control5 builds its
				// request from it.
				if (CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string advertisementserverurl = applicationConfigDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (advertisementserverurl == "")
					{
						advertisementserverurl = url;
					}
					else if (advertisementserverurl[0] == '/')
					{
						string advertisementHost = url.Substring(url.IndexOf("://") + 3);
						advertisementserverurl = url.Substring(0, url.IndexOf("://") + 3) + advertisementHost.Substring(0, advertisementHost.IndexOf('/')) + advertisementserverurl;
					}
					else if (advertisementserverurl.IndexOf("://") < 0)
					{
						advertisementserverurl = url + advertisementserverurl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = advertisementserverurl;
				}
				HttpContext.Current.Application["htiebaurl"] = url;
			}
		}
		/// <summary>
		/// Loads the settings row; when its IsOpened flag is false, writes the HTML-encoded
		/// CloseReason with line breaks turned into &lt;br/&gt; and calls
		/// HttpContext.Current.Response.End().
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			this._dataRow1 = Utility.GetSetting();
			if (this._dataRow1 != null)
			{
				result.Append("\r\n");
				if (!Convert.ToBool(this._dataRow1["IsOpened"]))
				{
					result.Append("\r\n<p>\r\n");
					result.Append(HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
					HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				this._dataRow1 = null;
			}
		}
		/// <summary>
		/// Runs only when the session has no account id but the "userserveraccount" cookie has a
		/// "data" value. The cookie data is decrypted, ",&lt;current time&gt;" is appended, and the
		/// result is encrypted again before it is sent in a relogin request to the user server.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
			{
				// Decryption and re-encryption sit outside the try, so only the request and the
				// parsing of its reply fall back to resetting the cookie.
				string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
				string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
				string reply;
				HttpCookie accountCookie;
				try
				{
					reply = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
					// A non-empty reply must be an integer account id; if int.Parse fails, the
					// catch below resets the cookie. The account name stored in the session is the
					// first non-empty comma-separated field of the decrypted data.
					if (reply != "")
					{
						HttpContext.Current.Session["userserveraccountid"] = int.Parse(reply);
						HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else
					{
						// On an empty reply, the cookie is replaced with an empty HttpOnly cookie
						// of the same name under the application path, expiring in one day. This
						// drops the stored data value.
						accountCookie = new HttpCookie("userserveraccount");
						accountCookie.Path = HttpContext.Current.Request.ApplicationPath;
						accountCookie.Expires = System.DateTime.Now.AddDays(1.0);
						accountCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(accountCookie);
					}
				}
				catch
				{
					accountCookie = new HttpCookie("userserveraccount");
					accountCookie.Path = HttpContext.Current.Request.ApplicationPath;
					accountCookie.Expires = System.DateTime.Now.AddDays(1.0);
					accountCookie.HttpOnly = true;
					HttpContext.Current.Response.Cookies.Add(accountCookie);
				}
			}
		}
		private string GetShortUrl(string url)
		{
			if (url == "")
			{
				return url;
			}
			url = url.ToLower();
			url = url.Replace("http://", "");
			if (url.Contains("/"))
			{
				url = url.Substring(0, url.IndexOf('/'));
			}
			return url;
		}
		/// <summary>
		/// Fetches the row for pid, and when none is found redirects to s.ashx instead of writing a
		/// page. Otherwise it writes the document; exactly one of the two head blocks is written,
		/// chosen by _isSearch.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			this._dataRow2 = Utility.GetProvince((byte)int.Parse(this.QueryStringpid));
			if (this._dataRow2 != null)
			{
				result.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
				result.Append("\r\n<html>\r\n<head>\r\n");
				if (!this._isSearch)
				{
					result.Append("\r\n<title>");
					result.Append(this._dataRow2["Name"].ToString());
					result.Append(" - ");
					this.DataRow3(result);
					result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
					result.Append(this._dataRow2["Name"].ToString());
					result.Append(",");
					this.DataRow4(result);
					result.Append("\"/>\r\n<meta name=\"description\" content=\"");
					result.Append(this._dataRow2["Name"].ToString());
					result.Append(" - ");
					this.DataRow5(result);
					result.Append("\"/>\r\n");
				}
				result.Append("\r\n");
				if (this._isSearch)
				{
					// In search mode the title becomes Name followed by the HTML-encoded raw
					// keyword, then " - " and the site name. The keywords meta puts the keyword
					// between Name and the configured keywords.
					result.Append("\r\n<title>");
					result.Append(this._dataRow2["Name"].ToString());
					result.Append(this.HtmlEncode4());
					result.Append(" - ");
					this.DataRow6(result);
					result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
					result.Append(this._dataRow2["Name"].ToString());
					result.Append(",");
					result.Append(this.HtmlEncode6());
					result.Append(",");
					this.DataRow7(result);
					result.Append("\"/>\r\n<meta name=\"description\" content=\"");
					result.Append(this._dataRow2["Name"].ToString());
					result.Append(this.HtmlEncode8());
					result.Append(" - ");
					this.DataRow8(result);
					result.Append("\"/>\r\n");
				}
				result.Append("\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<meta http-equiv=\"pragma\" content=\"no-cache\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/search.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n");
				this.Control4(result);
				result.Append("\r\n<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"s.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
				this.DataRow9(result);
				result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n");
				this.DataRow10(result);
				// The form posts its keyword field back to sp.ashx under the same pid, so a new
				// search starts without a pageno.
				result.Append("\r\n<form name=\"search\" method=\"post\" action=\"sp.ashx?pid=");
				result.Append(this._dataRow2["ID"].ToString());
				result.Append("\">\r\n<input name=\"keyword\" value=\"");
				result.Append(System.Web.HttpUtility.HtmlEncode(this._keyword));
				result.Append("\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"><button type=\"submit\">搜索");
				result.Append(this._dataRow2["Name"].ToString());
				result.Append("</button>");
				// In search mode an extra link goes to sp.ashx with only the pid, which brings
				// back browse mode.
				if (this._isSearch)
				{
					result.Append("&nbsp;<a href=\"sp.ashx?pid=");
					result.Append(this.QueryStringpid);
					result.Append("\" target=\"_self\">浏览所有</a>");
				}
				result.Append("\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n");
				// These sections read _dataRow2, so they must run before it is cleared below.
				this.DataTable1(result);
				result.Append("\r\n\r\n");
				this.DataPaging1(result);
				result.Append("\r\n\r\n");
				this.DataTable2(result);
				result.Append("\r\n\r\n");
				this.Control6(result);
				result.Append("\r\n</body>\r\n</html>");
				this._dataRow2 = null;
			}
			else
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("s.ashx");
				result.Append("\r\n");
			}
		}
		/// <summary>
		/// DataRow3 to DataRow8 each fetch the settings row into their own field and append one
		/// encoded column through a matching HtmlEncodeN. The encoder reads that field, so it can
		/// only be called while the field is set.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			this._dataRow3 = Utility.GetSetting();
			if (this._dataRow3 != null)
			{
				result.Append(this.HtmlEncode1());
				this._dataRow3 = null;
			}
		}
		private string HtmlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow3["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private void DataRow4(StringBuilder result)
		{
			this._dataRow4 = Utility.GetSetting();
			if (this._dataRow4 != null)
			{
				result.Append(this.HtmlEncode2());
				this._dataRow4 = null;
			}
		}
		private string HtmlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow4["Keywords"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private void DataRow5(StringBuilder result)
		{
			this._dataRow5 = Utility.GetSetting();
			if (this._dataRow5 != null)
			{
				result.Append(this.HtmlEncode3());
				this._dataRow5 = null;
			}
		}
		private string HtmlEncode3()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow5["Description"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		/// <summary>
		/// HtmlEncode4, HtmlEncode6 and HtmlEncode8 all encode the untrimmed _requestkeyword. A
		/// null keyword goes through StringBuilder.Append as nothing, so they return "".
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private void DataRow6(StringBuilder result)
		{
			this._dataRow6 = Utility.GetSetting();
			if (this._dataRow6 != null)
			{
				result.Append(this.HtmlEncode5());
				this._dataRow6 = null;
			}
		}
		private string HtmlEncode5()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow6["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private string HtmlEncode6()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private void DataRow7(StringBuilder result)
		{
			this._dataRow7 = Utility.GetSetting();
			if (this._dataRow7 != null)
			{
				result.Append(this.HtmlEncode7());
				this._dataRow7 = null;
			}
		}
		private string HtmlEncode7()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow7["Keywords"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private string HtmlEncode8()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private void DataRow8(StringBuilder result)
		{
			this._dataRow8 = Utility.GetSetting();
			if (this._dataRow8 != null)
			{
				result.Append(this.HtmlEncode9());
				this._dataRow8 = null;
			}
		}
		private string HtmlEncode9()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow8["Description"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		/// <summary>
		/// The back URL is the cached "htiebaurl" directory joined to _Url, trimmed of a trailing
		/// '?' and then a trailing '&amp;', and URL-encoded. For example, with an empty
		/// directoryPath, "sp.ashx?pid=3&amp;" becomes "sp.ashx?pid=3", and "sp.ashx?" becomes
		/// "sp.ashx".
		/// </summary>
		private void Control4(StringBuilder result)
		{
			if (this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
			}
			result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
			// Whether the session holds "userserveraccountid" decides which links appear: register
			// and login links on the user server, or the account, own-page, password and logout
			// links. The board-management link appears only when "enablemanageboardids" is also in
			// the session.
			if (CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("\r\n<li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("registeraccount.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			result.Append("\r\n");
			if (CurrentContext.GetSession("userserveraccountid") != null)
			{
				result.Append("\r\n<li class=\"username\"><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccount.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\"><strong>");
				result.Append(CurrentContext.GetSessionString("userserveraccountname"));
				result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
				result.Append(CurrentContext.GetSessionString("userserveraccountid"));
				result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				if (CurrentContext.GetSession("enablemanageboardids") != null)
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccountpassword.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?_action=exit&backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>");
		}
		/// <summary>
		/// Supplies the HTML-encoded site name as the logo's alt text.
		/// </summary>
		private void DataRow9(StringBuilder result)
		{
			this._dataRow9 = Utility.GetSetting();
			if (this._dataRow9 != null)
			{
				result.Append(this.HtmlEncode10());
				this._dataRow9 = null;
			}
		}
		private string HtmlEncode10()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow9["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		/// <summary>
		/// Writes the configured Menu markup as stored, with two placeholders filled from the
		/// trimmed keyword: {$keyword} HTML-encoded and {$urlencodekeyword} URL-encoded. An empty
		/// Menu writes nothing.
		/// </summary>
		private void DataRow10(StringBuilder result)
		{
			this._dataRow10 = Utility.GetSetting();
			if (this._dataRow10 != null)
			{
				result.Append("\r\n");
				if (this._dataRow10["Menu"].ToString() != "")
				{
					result.Append("\r\n<div>\r\n");
					result.Append(this._dataRow10["Menu"].ToString().Replace("{$keyword}", System.Web.HttpUtility.HtmlEncode(this._keyword)).Replace("{$urlencodekeyword}", System.Web.HttpUtility.UrlEncode(this._keyword)));
					result.Append("\r\n</div>\r\n");
				}
				result.Append("\r\n");
				this._dataRow10 = null;
			}
		}
		/// <summary>
		/// Lists the cities returned for this pid, seven per table row. Each city writes a header
		/// cell and an empty cell, which is why the heading spans 14 columns. For example, 16
		/// cities give rows of 7, 7 and 2.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			this._dataTable1Order = "";
			this._dataTable1 = Utility.GetCityTop((byte)System.Convert.ToInt32(this._dataRow2["ID"]));
			if (this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n<div class=\"region\">\r\n<table cellpadding=\"0\">\r\n<tr><th colspan=\"14\">");
				bool isFirst = true;
				this._pageUrl1 = this._directoryPath;
				this._pageUrl1 += "s.ashx";
				// UrlEncode of a null or empty keyword returns null or "", so the keyword
				// parameter is left out, and pageno=1 then opens the query string.
				if (!string.IsNullOrEmpty(System.Web.HttpUtility.UrlEncode(this._keyword)))
				{
					isFirst = false;
					this._pageUrl1 += "?keyword=" + System.Web.HttpUtility.UrlEncode(this._keyword);
				}
				if (isFirst)
				{
					isFirst = false;
					this._pageUrl1 += "?pageno=1";
				}
				else
				{
					this._pageUrl1 += "&pageno=1";
				}
				result.Append("<a href=\"");
				result.Append(this._pageUrl1);
				result.Append("\">全部地区</a>");
				result.Append(" &gt; ");
				result.Append(this._dataRow2["Name"].ToString());
				result.Append("</th></tr>\r\n");
				this._dataTable1Rows1RowIndex = 0;
				while (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
				{
					result.Append("\r\n<tr>\r\n");
					int endIndex = this._dataTable1Rows1RowIndex + 7;
					if (endIndex > this._dataTable1.Rows.Count)
					{
						endIndex = this._dataTable1.Rows.Count;
					}
					for (; this._dataTable1Rows1RowIndex < endIndex; this._dataTable1Rows1RowIndex++)
					{
						this.DataTable1Rows1Row1(result);
					}
					result.Append("\r\n</tr>\r\n");
				}
				result.Append("\r\n</table>\r\n</div>\r\n");
			}
			this._dataTable1 = null;
		}
		/// <summary>
		/// Writes the city at the shared index _dataTable1Rows1RowIndex as a link to sc.ashx with
		/// its cid, the keyword and pageno=1. The '?' and '&amp;' are chosen by which parameters
		/// are present.
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<th>");
			bool isFirst = true;
			this._pageUrl2 = this._directoryPath;
			this._pageUrl2 += "sc.ashx";
			if (!string.IsNullOrEmpty(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString()))
			{
				isFirst = false;
				this._pageUrl2 += "?cid=" + this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString();
			}
			if (!string.IsNullOrEmpty(System.Web.HttpUtility.UrlEncode(this._keyword)))
			{
				if (isFirst)
				{
					isFirst = false;
					this._pageUrl2 += "?keyword=" + System.Web.HttpUtility.UrlEncode(this._keyword);
				}
				else
				{
					this._pageUrl2 += "&keyword=" + System.Web.HttpUtility.UrlEncode(this._keyword);
				}
			}
			if (isFirst)
			{
				isFirst = false;
				this._pageUrl2 += "?pageno=1";
			}
			else
			{
				this._pageUrl2 += "&pageno=1";
			}
			result.Append("<a href=\"");
			result.Append(this._pageUrl2);
			result.Append("\">");
			result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Name"].ToString());
			result.Append("</a>");
			result.Append("</th>\r\n<td></td>\r\n");
		}
		/// <summary>
		/// Requests the page of results for this pid and trimmed keyword, passing 10 and the
		/// requested page number, which defaults to 1 when pageno is absent. It writes either the
		/// results with advertisements and a pager, or a no-results message.
		/// </summary>
		private void DataPaging1(StringBuilder result)
		{
			this._dataPaging1 = Utility.GetInfoPaging((byte)System.Convert.ToInt32(this._dataRow2["ID"]), this._keyword, 10, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
			this._dataPaging1Order = "TopNumber asc,CreateDate desc,ID desc";
			if (this._dataPaging1 != null && this._dataPaging1.RowsCount > 0)
			{
				result.Append("\r\n");
				this._control5Count = 5;
				this._control5Keyword = this._keyword;
				this.Control5(result);
				result.Append("\r\n<div class=\"datalist\">\r\n");
				this._dataPaging1Rows1RowIndex = 0;
				while (this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
				{
					this.DataPaging1Rows1Row1(result);
					this._dataPaging1Rows1RowIndex++;
				}
				result.Append("\r\n");
				// A page with fewer than 10 rows gets an extra <br/> before the pager.
				if (this._dataPaging1.Value.Rows.Count < 10)
				{
					result.Append("<br/>");
				}
				result.Append("\r\n<div class=\"pager\">\r\n");
				this.DataPaging1PagingNo1(result);
				result.Append("\r\n");
				// The two count spans differ only in the left margin, which is added when pager
				// links are shown (PageCount > 1).
				if (this._dataPaging1.PageCount > 1)
				{
					result.Append("<span class=\"nums\" style=\"margin-left: 120px;\">找到相关结果约");
					result.Append(this._dataPaging1.RowsCount.ToString());
					result.Append("个</span>");
				}
				result.Append("\r\n");
				if (this._dataPaging1.PageCount <= 1)
				{
					result.Append("<span class=\"nums\">找到相关结果约");
					result.Append(this._dataPaging1.RowsCount.ToString());
					result.Append("个</span>");
				}
				result.Append("\r\n</div>\r\n</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("\r\n<div class=\"tip\">\r\n");
				this._choose1IsBreak = false;
				result.Append("\r\n");
				// With no results, browse mode gets the generic message. Search mode falls through
				// to the message that quotes the HTML-encoded keyword.
				if (this._choose1IsBreak == false && !this._isSearch)
				{
					this._choose1IsBreak = true;
					result.Append("抱歉，没有找到相关的网页。");
				}
				result.Append("\r\n");
				if (this._choose1IsBreak == false)
				{
					result.Append("抱歉，没有找到与<span style=\"font-family: 宋体;\">“</span><em>");
					result.Append(System.Web.HttpUtility.HtmlEncode(this._keyword));
					result.Append("</em><span style=\"font-family: 宋体;\">”</span>相关的网页。");
				}
				result.Append("\r\n");
				result.Append("\r\n</div>\r\n");
			}
			// Disposed here on both branches, so Dispose() later finds it null.
			if (this._dataPaging1 != null)
			{
				this._dataPaging1.Dispose();
				this._dataPaging1 = null;
			}
		}
		/// <summary>
		/// Requests _control5Count advertisements for _control5Keyword from the cached
		/// advertisement server, passing a timeout of 1000. A reply is inserted as raw markup only
		/// when it is longer than 30 characters, and any exception is swallowed so the results
		/// still render.
		/// </summary>
		private void Control5(StringBuilder result)
		{
			try
			{
				result.Append("\r\n");
				string advertisementList = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?count=" + this._control5Count + "&keyword=" + System.Web.HttpUtility.UrlEncode(this._control5Keyword), 1000, Encoding.UTF8);
				if (advertisementList.Length > 30)
				{
					result.Append("<div id=\"advertisementlist\">");
					result.Append("<span style=\"line-height:24px;margin:0px 0px 4px;\"><a href=\"#about\" target=\"_self\"><font color=\"#666666\">推广链接</font></a></span>");
					result.Append(advertisementList);
					result.Append("</div>");
				}
				result.Append("\r\n");
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Writes the result row at _dataPaging1Rows1RowIndex. The link is attribute-encoded, and
		/// the title and content go through Text.HighlightSubstring with the trimmed keyword (64
		/// with no suffix, 254 with "..."). ImageUrl, Additional and Author are appended as stored.
		/// </summary>
		private void DataPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td>\r\n<span class=\"title\"><a href=\"");
			result.Append(HttpUtility.HtmlAttributeEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LinkUrl"].ToString()));
			result.Append("\" class=\"bluelink\" target=\"_blank\">");
			result.Append(Text.HighlightSubstring(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString(), this._keyword, 64, ""));
			result.Append("</a></span><br/>\r\n");
			if (this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
			{
				result.Append("<img src=\"");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ImageUrl"].ToString());
				result.Append("\" class=\"icon\"/><br/>");
			}
			result.Append("\r\n");
			if (this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Content"].ToString() != "")
			{
				result.Append("<div class=\"content\">");
				result.Append(Text.HighlightSubstring(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Content"].ToString(), this._keyword, 254, "..."));
				result.Append("</div>");
			}
			result.Append("\r\n");
			if (this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Additional"].ToString() != "")
			{
				result.Append("<div class=\"additional\">");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Additional"].ToString());
				result.Append("</div>");
			}
			result.Append("\r\n");
			// The city and source line, with its trailing <br/>, appears only when the row has a
			// positive CityID or a non-empty Author.
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CityID"]) > 0 || this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString() != "")
			{
				if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CityID"]) > 0)
				{
					result.Append("城市：");
					this.DataRow11(result);
					result.Append("&nbsp;&nbsp;");
				}
				if (this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString() != "")
				{
					result.Append("来源：");
					result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString());
				}
				result.Append("<br/>");
			}
			result.Append("\r\n<font class=\"green\">");
			result.Append(HttpUtility.HtmlEncode(this.GetShortUrl(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LinkUrl"].ToString())));
			result.Append(" ");
			// The green footer line shows the short host, then the date as year-month-day, with
			// month and day written without leading zeros.
			this._dateFormat1 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
			if (this._dateFormat1 != null)
			{
				result.Append(this._dateFormat1.GetYear(4));
				result.Append("-");
				result.Append(this._dateFormat1.Value.Month.ToString());
				result.Append("-");
				result.Append(this._dateFormat1.Value.Day.ToString());
			}
			result.Append("</font>\r\n</td>\r\n</tr>\r\n</table><br/>\r\n");
		}
		/// <summary>
		/// Looks up the city by the current row's CityID (cast to short) and links it to sc.ashx
		/// the same way as the city grid, using the cid, keyword and pageno=1.
		/// </summary>
		private void DataRow11(StringBuilder result)
		{
			this._dataRow11 = Utility.GetCity((short)System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CityID"]));
			if (this._dataRow11 != null)
			{
				bool isFirst = true;
				this._pageUrl3 = this._directoryPath;
				this._pageUrl3 += "sc.ashx";
				if (!string.IsNullOrEmpty(this._dataRow11["ID"].ToString()))
				{
					isFirst = false;
					this._pageUrl3 += "?cid=" + this._dataRow11["ID"].ToString();
				}
				if (!string.IsNullOrEmpty(System.Web.HttpUtility.UrlEncode(this._keyword)))
				{
					if (isFirst)
					{
						isFirst = false;
						this._pageUrl3 += "?keyword=" + System.Web.HttpUtility.UrlEncode(this._keyword);
					}
					else
					{
						this._pageUrl3 += "&keyword=" + System.Web.HttpUtility.UrlEncode(this._keyword);
					}
				}
				if (isFirst)
				{
					isFirst = false;
					this._pageUrl3 += "?pageno=1";
				}
				else
				{
					this._pageUrl3 += "&pageno=1";
				}
				result.Append("<a href=\"");
				result.Append(this._pageUrl3);
				result.Append("\"><font class=\"city\">");
				result.Append(this._dataRow11["Name"].ToString());
				result.Append("</font></a>");
				this._dataRow11 = null;
			}
		}
		/// <summary>
		/// Picks a window of at most ten page numbers. Up to 10 pages shows all of them. With more
		/// than 10 pages and PageNo ≤ 6 it shows 1..10. Otherwise it centres on the current page
		/// when four pages remain after it (PageNo 8 of 20 shows 3..12), or shows the last ten
		/// (PageNo 17 of 20 shows 11..20).
		/// </summary>
		private void DataPaging1PagingNo1(StringBuilder result)
		{
			if (this._dataPaging1.PageCount > 10)
			{
				if (this._dataPaging1.PageNo > 6)
				{
					if (this._dataPaging1.PageNo + 4 < this._dataPaging1.PageCount)
					{
						this._dataPaging1PagingNo1BeginNo = this._dataPaging1.PageNo - 5;
						this._dataPaging1PagingNo1EndNo = this._dataPaging1PagingNo1BeginNo + 9;
					}
					else
					{
						this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
						this._dataPaging1PagingNo1BeginNo = this._dataPaging1PagingNo1EndNo - 9;
					}
				}
				else
				{
					this._dataPaging1PagingNo1BeginNo = 1;
					this._dataPaging1PagingNo1EndNo = 10;
				}
			}
			else
			{
				this._dataPaging1PagingNo1BeginNo = 1;
				this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
			}
			if (this._dataPaging1.PageCount > 1)
			{
				result.Append("\r\n");
				// First and previous links, like next and last below, appear only with more than
				// 10 pages and when the current page is not already at that end.
				if (this._dataPaging1.PageNo != 1 && this._dataPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(this.GetUrl("pageno", "1"));
					result.Append("\"><font>首页</font></a> <a href=\"");
					result.Append(this.GetUrl("pageno", this._dataPaging1.PrevPageNo.ToString()));
					result.Append("\"><font>上一页</font></a> ");
				}
				result.Append("\r\n");
				this._dataPaging1PagingNo1PL1No = this._dataPaging1PagingNo1BeginNo;
				for (; this._dataPaging1PagingNo1PL1No < this._dataPaging1.PageNo; this._dataPaging1PagingNo1PL1No++)
				{
					result.Append("<a href=\"");
					result.Append(this.GetUrl("pageno", this._dataPaging1PagingNo1PL1No.ToString()));
					result.Append("\">[");
					result.Append(this._dataPaging1PagingNo1PL1No.ToString());
					result.Append("]</a> ");
				}
				// The current page number is written as plain text, and the pages on either side
				// of it are linked through GetUrl, so static mode links to generated file names.
				result.Append(this._dataPaging1.PageNo.ToString());
				result.Append(" ");
				this._dataPaging1PagingNo1PR1No = this._dataPaging1.PageNo + 1;
				for (; this._dataPaging1PagingNo1PR1No <= this._dataPaging1PagingNo1EndNo; this._dataPaging1PagingNo1PR1No++)
				{
					result.Append("<a href=\"");
					result.Append(this.GetUrl("pageno", this._dataPaging1PagingNo1PR1No.ToString()));
					result.Append("\">[");
					result.Append(this._dataPaging1PagingNo1PR1No.ToString());
					result.Append("]</a> ");
				}
				result.Append("\r\n");
				if (this._dataPaging1.PageCount != this._dataPaging1.PageNo && this._dataPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(this.GetUrl("pageno", this._dataPaging1.NextPageNo.ToString()));
					result.Append("\"><font>下一页</font></a> <a href=\"");
					result.Append(this.GetUrl("pageno", this._dataPaging1.PageCount.ToString()));
					result.Append("\"><font>尾页</font></a>");
				}
				result.Append("\r\n");
			}
		}
		/// <summary>
		/// Lists the hot keywords for the trimmed keyword, five per table row. The first cell of
		/// all adds a heading with rowspan 20 that sits beside the rows below it.
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			this._dataTable2Order = "";
			this._dataTable2 = Utility.GetHotKeywordTop(this._keyword);
			if (this._dataTable2 != null && this._dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n<div class=\"keywords\">\r\n<table cellpadding=\"0\">\r\n");
				this._dataTable2Rows1RowIndex = 0;
				while (this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
				{
					result.Append("\r\n<tr>");
					int endIndex = this._dataTable2Rows1RowIndex + 5;
					if (endIndex > this._dataTable2.Rows.Count)
					{
						endIndex = this._dataTable2.Rows.Count;
					}
					for (; this._dataTable2Rows1RowIndex < endIndex; this._dataTable2Rows1RowIndex++)
					{
						this.DataTable2Rows1Row1(result);
					}
					result.Append("</tr>\r\n");
				}
				result.Append("\r\n</table>\r\n</div>\r\n");
			}
			this._dataTable2 = null;
		}
		private void DataTable2Rows1Row1(StringBuilder result)
		{
			if (this._dataTable2Rows1RowIndex + 1 == 1)
			{
				result.Append("<th class=\"tt\" rowspan=\"20\">热门搜索</th>");
			}
			// Each keyword links to the relative sp.ashx with the raw pid and the URL-encoded
			// title, so the link always opens the default first page and ignores static mode.
			result.Append("<th><a href=\"sp.ashx?pid=");
			result.Append(this.QueryStringpid);
			result.Append("&keyword=");
			result.Append(this.UrlEncode1());
			result.Append("\">");
			result.Append(this.HtmlEncode11());
			result.Append("</a></th><td></td>");
		}
		/// <summary>
		/// UrlEncode1 and HtmlEncode11 read the keyword row at the shared _dataTable2Rows1RowIndex,
		/// so they are valid only inside the DataTable2 loop.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.UrlEncode(sb.ToString());
		}
		private string HtmlEncode11()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private void Control6(StringBuilder result)
		{
			this.DataRow12(result);
		}
		private void DataRow12(StringBuilder result)
		{
			this._dataRow12 = Utility.GetSetting();
			if (this._dataRow12 != null)
			{
				result.Append("\r\n<div id=\"footer\">\r\n<a name=\"about\"></a>\r\n<p>");
				result.Append(this._dataRow12["Copyright"].ToString());
				result.Append("&nbsp;");
				if (this._dataRow12["ICP"].ToString() != "")
				{
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
					result.Append(this.HtmlEncode12());
					result.Append("</a>&nbsp;");
				}
				result.Append(this._dataRow12["About"].ToString());
				result.Append("</p>\r\n<p>");
				result.Append(this._dataRow12["TrackingCodes"].ToString());
				result.Append("</p>\r\n</div>\r\n");
				this._dataRow12 = null;
			}
		}
		private string HtmlEncode12()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(this._dataRow12["ICP"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
	}
}
