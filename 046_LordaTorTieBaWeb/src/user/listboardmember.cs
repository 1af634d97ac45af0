/*
 * Renders one HTML page that lists the members of a single board for a signed-in board manager,
 * and applies member actions requested through the query string or the posted form. The caller
 * fills the public query-string and form fields, then calls GenerateActivePage or
 * GenerateStaticPage. Both run Load, which resets Result and then runs, in order: application URL
 * setup and login (Control2, Control3), the board and manager checks (DataRow1, DataRow2), the
 * requested action (Control4), and the paged, sortable member table (SelectPaging1). A failed
 * check ends the request through Response.Redirect instead of finishing the page. Every link in
 * the page is rebuilt by GetBaseUrl or GetUrl from the current board, order, page number and
 * keyword.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.Web.user
{
	/// <summary>
	/// Instances keep all per-request state in fields, so one object serves one render; the Dispose
	/// pair releases database results that are still held when rendering stopped before their
	/// normal release points.
	/// </summary>
	public class listboardmember : IDisposable
	{
		/// <summary>
		/// Releases _dataRow1's table and the paging result only if they are still set. DataRow1
		/// and SelectPaging1 clear both after normal use, so this only does work when a redirect or
		/// an exception cut rendering short. The same work runs from Dispose and from the
		/// finalizer.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			if (_selectPaging1 != null)
			{
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
		}
		
		/// <summary>
		/// Suppresses finalization after cleanup so Dispose(false) does not run again later.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Board id from the query string. It is required: Control1 redirects when it is null or
		/// blank, and later steps parse it with Int32.Parse, so a non-numeric value throws.
		/// </summary>
		public string QueryStringboardid;
		
		/// <summary>
		/// Selects the operation Control4 runs; a null value means no action.
		/// </summary>
		public string QueryString_action;
		
		/// <summary>
		/// Member id removed by the deleteboardmember action.
		/// </summary>
		public string QueryString_userid;
		
		/// <summary>
		/// Single member record for pass/unpass; when null, those actions fall back to the posted
		/// Formid values.
		/// </summary>
		public string QueryString_id;
		
		/// <summary>
		/// Sort spec in the form "Column [asc|desc]"; BeginSelectPaging1 parses it and the URL
		/// builders copy it into every link.
		/// </summary>
		public string QueryStringselectpaging1order;
		
		/// <summary>
		/// Requested page number; a negative value makes BeginSelectPaging1 pick a random page.
		/// </summary>
		public string QueryStringselectpaging1pageno;
		
		/// <summary>
		/// Search keyword from the query string; Load prefers it over Formkeyword.
		/// </summary>
		public string QueryStringkeyword;
		
		/// <summary>
		/// Posted id values used for bulk pass/unpass when no single id is given.
		/// </summary>
		public string[] Formid;
		
		/// <summary>
		/// Posted keyword values; when there are several, Load joins them with commas.
		/// </summary>
		public string[] Formkeyword;
		
		/// <summary>
		/// Effective search keyword chosen by Load. It stays null when neither source is present,
		/// and it feeds the search box, the where clause and every generated link.
		/// </summary>
		private string _requestkeyword;
		
		private string _physicalApplicationPath;
		
		private string _directoryPath;
		
		/// <summary>
		/// Set by the Generate method that was called; switches GetUrl between file names and
		/// handler query strings.
		/// </summary>
		private bool _isStaticMode;
		
		private string _generateFileExtension;
		
		/// <summary>
		/// Output buffer reused across calls; Load empties it before each render.
		/// </summary>
		public StringBuilder Result = new StringBuilder(11585);
		
		/// <summary>
		/// URL holding every current query value and ending in "_action", so row links only append
		/// "=deleteboardmember&amp;_userid=…".
		/// </summary>
		private string __actionUrl;
		
		/// <summary>
		/// Current page URL with all query values and a trailing "&amp;" or "?"; Control3 trims it
		/// and uses it as the login back-link.
		/// </summary>
		private string _Url;
		
		/// <summary>
		/// Pooled connection to "hailiuserserver", used for both the member count and the paged
		/// member query.
		/// </summary>
		private Connection _connectionhailiuserserver;
		
		private DataRow _dataRow1;
		
		private DataRow _dataRow2;
		
		/// <summary>
		/// Current page of Account rows; set by BeginSelectPaging1 and disposed at the end of
		/// SelectPaging1.
		/// </summary>
		private DataPaging _selectPaging1;
		
		/// <summary>
		/// Normalized order clause; the parsed column (lower case) and direction below decide which
		/// header arrows and links SelectPaging1 emits.
		/// </summary>
		private string _selectPaging1Order;
		
		private string _selectPaging1OrderColumnName;
		
		private bool _selectPaging1OrderIsAsc;
		
		/// <summary>
		/// Index of the row being rendered, shared with DataRow3 and DataRow4, which read the row
		/// at this index.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		
		/// <summary>
		/// Each _chooseNIsBreak flag makes its group of ifs act as first match wins; the
		/// _dateFormatN fields hold the converted date for each branch.
		/// </summary>
		private bool _choose1IsBreak;
		
		private DateTime _dateFormat1;
		
		private DateTime _dateFormat2;
		
		private DateTime _dateFormat3;
		
		private bool _choose2IsBreak;
		
		private DateTime _dateFormat4;
		
		private DateTime _dateFormat5;
		
		private DateTime _dateFormat6;
		
		private DataRow _dataRow3;
		
		private bool _choose3IsBreak;
		
		private DateTime _dateFormat7;
		
		private DateTime _dateFormat8;
		
		private DateTime _dateFormat9;
		
		private bool _choose4IsBreak;
		
		private DateTime _dateFormat10;
		
		private DateTime _dateFormat11;
		
		private DateTime _dateFormat12;
		
		private DataRow _dataRow4;
		
		/// <summary>
		/// Bounds of the page-number window and the loop counters SelectPaging1PagingNo1 uses to
		/// emit it.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		
		private int _selectPaging1PagingNo1EndNo;
		
		private int _selectPaging1PagingNo1PL1No;
		
		private int _selectPaging1PagingNo1PR1No;
		
		/// <summary>
		/// True only when Control4 ran an action that succeeded. Together with _message it decides
		/// whether the message appears inline or in a script dialog.
		/// </summary>
		private bool _actionResult;
		
		private string _message;
		
		/// <summary>
		/// Takes the application's physical root, used to locate application.config, and the prefix
		/// that GetBaseUrl puts in front of the handler name. The user-server connection is taken
		/// from the pool here and kept for the object's lifetime.
		/// </summary>
		public listboardmember(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
		}
		
		~listboardmember()
		{
			Dispose(false);
		}
		
		/// <summary>
		/// Renders for a live request; links point back at the handler with query strings.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		
		/// <summary>
		/// Renders with file-name style links. fileName is built after Load because GetUrl reads
		/// _requestkeyword, which Load sets; e.g. boardid 5 with extension ".htm" and no other
		/// values gives "listboardmemberboardid5.htm".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null,null);
			return Result;
		}
		
		private void Load()
		{
			// The query-string keyword wins; posted values are used only when it is absent, e.g.
			// posted "a" and "b" become "a,b".
			if (QueryStringkeyword != null)
			{
				_requestkeyword = QueryStringkeyword;
			}
			else if (Formkeyword != null)
			{
				_requestkeyword = string.Join(",",Formkeyword);
			}
			// Both URLs must exist before Control1 runs, because Control3 builds the login
			// back-link from _Url. Passing "_action" as the excluded key matches no parameter, so
			// every current value is kept.
			_Url = GetBaseUrl(null);
			__actionUrl = GetBaseUrl("_action") + "_action";
			StringBuilder result = Result;
			// The buffer is reused, so any earlier render is removed first.
			if (result.Length > 0)
			{
				result.Remove(0,result.Length);
			}
			// The checks run before any action so Control4 can rely on the session's manageable
			// board ids. The action runs before the query so the list already shows its effect.
			Control1(result);
			result.Append("\r\n");
			Control4(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n<table id=\"header\">\r\n<tr><td><form name=\"searchboardmember\" method=\"post\" action=\"?boardid=");
			result.Append(QueryStringboardid);
			result.Append("\"><input type=\"text\" name=\"keyword\" value=\"");
			// The keyword is HTML-encoded because it sits inside the value attribute.
			result.Append(HtmlEncode1());
			result.Append("\" maxlength=\"10\"/><input type=\"submit\" value=\"搜索会员\"/></form></td></tr>\r\n");
			// The breadcrumb back to the full list appears only while searching.
			if (!String.IsNullOrEmpty(_requestkeyword))
			{
				result.Append("<tr><td><a href=\"?boardid=");
				result.Append(QueryStringboardid);
				result.Append("\" target=\"_self\">会员列表</a>>>搜索结果</td></tr>");
			}
			result.Append("\r\n</table>\r\n\r\n");
			SelectPaging1(result);
			result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A successful action's message is shown inline; a failed one is shown below through
			// ShowMessageDialog. With no message, neither appears.
			if (_actionResult && !String.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message);
				result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			if (!_actionResult && !String.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append(_message);
				result.Append("\");</script>\r\n");
			}
			result.Append("\r\n");
		}
		
		/// <summary>
		/// Builds the handler URL with every current value except the one named by key. The result
		/// ends with "&amp;" when any value was added, so the caller can append "name=value"
		/// directly.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl;
			baseUrl = _directoryPath + "listboardmember.ashx?";
			bool isFirst = true;
			// A parameter is skipped when it is the excluded key or empty; the first one added
			// starts without "&". Only the order and the keyword are URL-encoded.
			if (key != "boardid" && QueryStringboardid != null && QueryStringboardid.Length > 0)
			{
				isFirst = false;
				baseUrl += "boardid=" + QueryStringboardid;
			}
			if (key != "selectpaging1order" && QueryStringselectpaging1order != null && QueryStringselectpaging1order.Length > 0)
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					baseUrl += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if (key != "selectpaging1pageno" && QueryStringselectpaging1pageno != null && QueryStringselectpaging1pageno.Length > 0)
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else
				{
					baseUrl += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}
			if (key != "keyword" && _requestkeyword != null && _requestkeyword.Length > 0)
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					baseUrl += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			// With no parameters the result ends in "?", e.g. "listboardmember.ashx?" when the
			// directory prefix is empty.
			if (isFirst == false)
			{
				baseUrl += "&";
			}
			return baseUrl;
		}
		
		/// <summary>
		/// Builds a link in which key's value replaces the current one; a null key keeps every
		/// current value.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			// Static mode joins name and value with no separators and adds the extension; e.g.
			// boardid 5, key "selectpaging1pageno" with value "3", and extension ".htm" give
			// "listboardmemberboardid5selectpaging1pageno3.htm".
			if (_isStaticMode)
			{
				url = "listboardmember";
				if (key == "boardid")
				{
					url += "boardid" + value;
				}
				else if (QueryStringboardid != null && QueryStringboardid.Length > 0)
				{
					url += "boardid" + QueryStringboardid;
				}
				if (key == "selectpaging1order")
				{
					url += "selectpaging1order" + HttpUtility.UrlEncode(value);
				}
				else if (QueryStringselectpaging1order != null && QueryStringselectpaging1order.Length > 0)
				{
					url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if (key == "selectpaging1pageno")
				{
					url += "selectpaging1pageno" + value;
				}
				else if (QueryStringselectpaging1pageno != null && QueryStringselectpaging1pageno.Length > 0)
				{
					url += "selectpaging1pageno" + QueryStringselectpaging1pageno;
				}
				if (key == "keyword")
				{
					url += "keyword" + HttpUtility.UrlEncode(value);
				}
				else if (_requestkeyword != null && _requestkeyword.Length > 0)
				{
					url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
				}
				url += _generateFileExtension;
				return url;
			}
			// Dynamic mode gives a relative handler URL with no directory prefix and no trailing
			// "&"; e.g. boardid 5, keyword "x" and key "selectpaging1order" with value "ID desc"
			// give "listboardmember.ashx?boardid=5&selectpaging1order=ID+desc&keyword=x".
			url = "listboardmember.ashx?";
			bool isFirst = true;
			if (key == "boardid")
			{
				isFirst = false;
				url += "boardid=" + value;
			}
			else if (QueryStringboardid != null && QueryStringboardid.Length > 0)
			{
				isFirst = false;
				url += "boardid=" + QueryStringboardid;
			}
			if (key == "selectpaging1order")
			{
				if (isFirst)
				{
					isFirst = false;
					url += "selectpaging1order=" + HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&selectpaging1order=" + HttpUtility.UrlEncode(value);
				}
			}
			else if (QueryStringselectpaging1order != null && QueryStringselectpaging1order.Length > 0)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if (key == "selectpaging1pageno")
			{
				if (isFirst)
				{
					isFirst = false;
					url += "selectpaging1pageno=" + value;
				}
				else
				{
					url += "&selectpaging1pageno=" + value;
				}
			}
			else if (QueryStringselectpaging1pageno != null && QueryStringselectpaging1pageno.Length > 0)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else
				{
					url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}
			if (key == "keyword")
			{
				if (isFirst)
				{
					isFirst = false;
					url += "keyword=" + HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&keyword=" + HttpUtility.UrlEncode(value);
				}
			}
			else if (_requestkeyword != null && _requestkeyword.Length > 0)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			return url;
		}
		
		/// <summary>
		/// Runs the application setup and login first, then requires a board id, then checks the
		/// board and the caller's manager status.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n");
			// The one-argument Redirect ends the response, so the blank check below is never
			// reached with a null id.
			if (QueryStringboardid == null)
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("../closedialog.ashx");
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if (QueryStringboardid.Trim() == "")
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("../closedialog.ashx");
				result.Append("\r\n");
			}
			result.Append("\r\n\r\n");
			DataRow1(result);
		}
		
		/// <summary>
		/// Caches the resolved server URLs and keys in application state for every later request.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			// htiebaurl is stored last, so an exception part-way through leaves it unset and the
			// next request repeats the whole setup.
			if (CurrentContext.GetApplication("htiebaurl") == null)
			{
				string webUrlPath = HttpContext.Current.Request.Url.AbsoluteUri;
				if (webUrlPath.IndexOf('?') > -1)
				{
					webUrlPath = webUrlPath.Substring(0,webUrlPath.IndexOf('?'));
				}
				webUrlPath = webUrlPath.Substring(0,webUrlPath.LastIndexOf('/') + 1);
				XmlDocument configFile = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// A server block is read only when its nextclienturl entry is missing, and its
				// url/key/vector trio only when its url entry is missing as well.
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string url = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (url == "")
						{
							url = webUrlPath + "../";
						}
						else if (url[0] == '/')
						{
							string hostPart = webUrlPath.Substring(webUrlPath.IndexOf("://") + 3);
							url = webUrlPath.Substring(0,webUrlPath.IndexOf("://") + 3) + hostPart.Substring(0,hostPart.IndexOf('/')) + url;
						}
						else if (url.IndexOf("://") < 0)
						{
							url = webUrlPath + "../" + url;
						}
						HttpContext.Current.Application["adminserverurl"] = url;
						HttpContext.Current.Application["adminserverkey"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string url = configFile.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (url == "")
						{
							url = webUrlPath + "../";
						}
						else if (url[0] == '/')
						{
							string hostPart = webUrlPath.Substring(webUrlPath.IndexOf("://") + 3);
							url = webUrlPath.Substring(0,webUrlPath.IndexOf("://") + 3) + hostPart.Substring(0,hostPart.IndexOf('/')) + url;
						}
						else if (url.IndexOf("://") < 0)
						{
							url = webUrlPath + "../" + url;
						}
						HttpContext.Current.Application["userserverurl"] = url;
						HttpContext.Current.Application["userserverkey"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string url = configFile.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (url == "")
					{
						url = webUrlPath + "../";
					}
					else if (url[0] == '/')
					{
						string hostPart = webUrlPath.Substring(webUrlPath.IndexOf("://") + 3);
						url = webUrlPath.Substring(0,webUrlPath.IndexOf("://") + 3) + hostPart.Substring(0,hostPart.IndexOf('/')) + url;
					}
					else if (url.IndexOf("://") < 0)
					{
						url = webUrlPath + "../" + url;
					}
					HttpContext.Current.Application["advertisementserverurl"] = url;
				}
				// The parent of the current directory becomes the site root used for login
				// back-links.
				HttpContext.Current.Application["htiebaurl"] = webUrlPath + "../";
			}
		}
		
		/// <summary>
		/// Ensures the session has a user-server account id, re-logging in from the cookie when
		/// possible, then loads the boards this account may manage.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			if (CurrentContext.GetSession("userserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("userserveraccount","data") != null)
				{
					XmlDocument configFile = ConfigFile.Read(_physicalApplicationPath + "application.config");
					string key = configFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					string vector = configFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					try
					{
						// The decrypted cookie data is re-encrypted with the current time appended
						// and sent to the user server's relogin action.
						string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"),key,vector);
						string requestString = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(),key,vector,true);
						string response = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + requestString,10000,System.Text.Encoding.UTF8);
						// A non-empty reply is parsed as the account id; if the parse fails,
						// control moves to the catch below. The session name is taken from the
						// first comma field of the cookie data.
						if (response != "")
						{
							HttpContext.Current.Session["userserveraccountid"] = Int32.Parse(response);
							HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// An empty reply counts as a failed login: a new valueless cookie with
							// the same name, path and HttpOnly flag is added to replace the stored
							// one, and the user is sent to the login page.
							HttpCookie cookie = new HttpCookie("userserveraccount");
							cookie.Path = HttpContext.Current.Request.ApplicationPath;
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// Trailing "?" and then "&" are trimmed, e.g.
							// "listboardmember.ashx?boardid=5&" becomes
							// "listboardmember.ashx?boardid=5".
							string noUserLoginUrl = _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + noUserLoginUrl));
						}
					}
					catch
					{
						HttpCookie cookie = new HttpCookie("userserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string noUserLoginUrl = _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + noUserLoginUrl));
					}
				}
				else
				{
					string noUserLoginUrl = _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + noUserLoginUrl));
				}
			}
			result.Append("\r\n");
			// Reached only with a session account id, since every branch above that lacks one
			// redirects. A null list sends the user to the index; otherwise Control4 reads the
			// list from the session.
			int[] enableManageBoardIDs = TieBa.BLL.Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
			if (enableManageBoardIDs != null)
			{
				HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
			}
			else
			{
				HttpContext.Current.Response.Redirect("../index.ashx");
			}
		}
		
		/// <summary>
		/// Loads the board and closes the dialog unless it exists and is both passed and opened.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			// Int32.Parse throws on a non-numeric board id.
			_dataRow1 = TieBa.BLL.Utility.GetBoard(Int32.Parse(QueryStringboardid));
			if (_dataRow1 != null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow1["IsPassed"]) == false || Convert.ToBool(_dataRow1["IsOpened"]) == false)
				{
					result.Append("\r\n");
					HttpContext.Current.Response.Redirect("../closedialog.ashx");
					result.Append("\r\n");
				}
				result.Append("\r\n");
				// The manager check needs this board's ID, so it runs before the row's table is
				// released.
				DataRow2(result);
				result.Append("\r\n");
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			else
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("../closedialog.ashx");
				result.Append("\r\n");
			}
		}
		
		/// <summary>
		/// The current account must hold an approved manager record for this board; no record or a
		/// pending one closes the dialog.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = TieBa.BLL.Utility.GetBoardManager(System.Convert.ToInt32(_dataRow1["ID"]),(int)CurrentContext.GetSession("userserveraccountid"));
			if (_dataRow2 != null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow2["IsPassed"]) == false)
				{
					HttpContext.Current.Response.Redirect("../closedialog.ashx");
				}
				result.Append("\r\n");
				_dataRow2 = null;
			}
			else
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("../closedialog.ashx");
				result.Append("\r\n");
			}
		}
		
		/// <summary>
		/// Runs at most one member action, chosen by _action; unknown values do nothing.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			result.Append("\r\n");
			if (QueryString_action != null)
			{
				switch (QueryString_action)
				{
					case "deleteboardmember":
						// Delete takes the board from the query string and the member from
						// _userid, both parsed with Int32.Parse.
						_actionResult = TieBa.BLL.Action.DeleteBoardMember(ref _message,Int32.Parse(QueryStringboardid),Int32.Parse(QueryString_userid));
						break;
					case "passboardmember":
						// A single id is acted on only if ExistEnableManageMemberID accepts it
						// against the session's board list; otherwise nothing runs, _actionResult
						// stays false and no message is shown.
						if (QueryString_id != null)
						{
							if (TieBa.BLL.Utility.ExistEnableManageMemberID(Int32.Parse(QueryString_id),(int[])CurrentContext.GetSession("enablemanageboardids")))
							{
								_actionResult = TieBa.BLL.Action.PassBoardMember(ref _message,Int32.Parse(QueryString_id));
							}
						}
						else
						{
							// Without an id, the posted values are converted to integers and
							// narrowed to those this account may manage before the bulk call.
							_actionResult = TieBa.BLL.Action.PassBoardMember(ref _message,TieBa.BLL.Utility.GetEnableManageMemberIDs(Convert.ToInt(Formid),(int[])CurrentContext.GetSession("enablemanageboardids")));
						}
						break;
					case "unpassboardmember":
						if (QueryString_id != null)
						{
							if (TieBa.BLL.Utility.ExistEnableManageMemberID(Int32.Parse(QueryString_id),(int[])CurrentContext.GetSession("enablemanageboardids")))
							{
								_actionResult = TieBa.BLL.Action.UnPassBoardMember(ref _message,Int32.Parse(QueryString_id));
							}
						}
						else
						{
							_actionResult = TieBa.BLL.Action.UnPassBoardMember(ref _message,TieBa.BLL.Utility.GetEnableManageMemberIDs(Convert.ToInt(Formid),(int[])CurrentContext.GetSession("enablemanageboardids")));
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// A null keyword appends nothing, so the search box shows empty text.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder htmlEncode = new StringBuilder();
			htmlEncode.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(htmlEncode.ToString());
		}
		
		/// <summary>
		/// Writes the member table and pager when the query returns a page result, or a tip
		/// paragraph otherwise.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if (BeginSelectPaging1())
			{
				result.Append("\r\n<div class=\"datagrid\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th>");
				// Each header link flips the order. Ascending on this column links to "desc";
				// descending links to the bare column name, which BeginSelectPaging1 reads as
				// ascending; any other column links to "asc".
				if (_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc == true)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","AccountName desc"));
					result.Append("\">本吧会员▲</a>");
				}
				if (_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc == false)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","AccountName"));
					result.Append("\">本吧会员▼</a>");
				}
				if (_selectPaging1OrderColumnName != "accountname")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","AccountName asc"));
					result.Append("\">本吧会员</a>");
				}
				result.Append("</th>\r\n<th width=\"40\">");
				if (_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc == true)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","Sex desc"));
					result.Append("\">性别▲</a>");
				}
				if (_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc == false)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","Sex"));
					result.Append("\">性别▼</a>");
				}
				if (_selectPaging1OrderColumnName != "sex")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","Sex asc"));
					result.Append("\">性别</a>");
				}
				result.Append("</th>\r\n<th width=\"70\">");
				if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc == true)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","ID desc"));
					result.Append("\">注册时间▲</a>");
				}
				if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc == false)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","ID"));
					result.Append("\">注册时间▼</a>");
				}
				if (_selectPaging1OrderColumnName != "id")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","ID asc"));
					result.Append("\">注册时间</a>");
				}
				result.Append("</th>\r\n<th width=\"70\">");
				if (_selectPaging1OrderColumnName == "lastlogindate" && _selectPaging1OrderIsAsc == true)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","LastLoginDate desc"));
					result.Append("\">最后登录▲</a>");
				}
				if (_selectPaging1OrderColumnName == "lastlogindate" && _selectPaging1OrderIsAsc == false)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","LastLoginDate"));
					result.Append("\">最后登录▼</a>");
				}
				if (_selectPaging1OrderColumnName != "lastlogindate")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","LastLoginDate asc"));
					result.Append("\">最后登录</a>");
				}
				result.Append("</th>\r\n<th width=\"60\">");
				if (_selectPaging1OrderColumnName == "logincount" && _selectPaging1OrderIsAsc == true)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","LoginCount desc"));
					result.Append("\">登录次数▲</a>");
				}
				if (_selectPaging1OrderColumnName == "logincount" && _selectPaging1OrderIsAsc == false)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","LoginCount"));
					result.Append("\">登录次数▼</a>");
				}
				if (_selectPaging1OrderColumnName != "logincount")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","LoginCount asc"));
					result.Append("\">登录次数</a>");
				}
				result.Append("</th>\r\n<th>取消会员</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_selectPaging1Rows1RowIndex = 0;
				// Rows are written in pairs so the second of each pair gets the thread_alt style;
				// with 3 rows the loop runs twice, first rows 0 and 1, then row 2 alone.
				while (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
				{
					result.Append("\r\n");
					SelectPaging1Rows1Row1(result);
					_selectPaging1Rows1RowIndex++;
					result.Append("\r\n");
					if (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
					{
						SelectPaging1Rows1Row2(result);
						_selectPaging1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n</tbody>\r\n</table>\r\n");
				SelectPaging1PagingNo1(result);
				result.Append("\r\n</div>\r\n");
				result.Append("\r\n");
				// Released here so Dispose has nothing left to free after a normal render.
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
			else
			{
				// Reached when the paging result is null; the text differs for a plain list and a
				// search.
				result.Append("\r\n<p class=\"tip\">\r\n");
				if (String.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("\r\n本吧暂时还没有会员\r\n");
				}
				result.Append("\r\n");
				if (!String.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("\r\n没有找到“");
					result.Append(HtmlEncode2());
					result.Append("”相关的会员\r\n");
				}
				result.Append("\r\n</p>\r\n");
			}
		}
		
		/// <summary>
		/// Counts the board's matching accounts and loads one page of 10, storing the result in
		/// _selectPaging1; returns whether a result came back.
		/// </summary>
		private bool BeginSelectPaging1()
		{
			Connection connection = _connectionhailiuserserver;
			string table = "Account";
			string fields = "AccountName,Sex,ID,LastLoginDate,LoginCount,createdate";
			string where = GetWhere();
			// Default order, kept when no sort spec is given.
			_selectPaging1Order = "ID asc";
			if (QueryStringselectpaging1order != null)
			{
				_selectPaging1Order = QueryStringselectpaging1order.ToString();
				_selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
			}
			if (!String.IsNullOrEmpty(_selectPaging1Order))
			{
				// Only the first comma-separated term is used, split on spaces; e.g.
				// "LastLoginDate desc,ID" gives column "lastlogindate", descending. Any direction
				// word other than exactly "asc" counts as descending.
				string[] orders = _selectPaging1Order.Split(new char[]{','},StringSplitOptions.None)[0].Split(new char[]{' '},StringSplitOptions.None);
				_selectPaging1OrderColumnName = orders[0].ToLower();
				_selectPaging1OrderIsAsc = orders.Length == 1 || orders[1] == "asc";
				// Columns outside this list fall back to "ID asc", so only these names reach the
				// order clause; orders[0] keeps the caller's casing.
				if (Array.IndexOf(new string[]{"accountname","sex","id","lastlogindate","logincount"},_selectPaging1OrderColumnName) < 0)
				{
					orders = new string[]{"ID"};
					_selectPaging1OrderColumnName = "id";
					_selectPaging1OrderIsAsc = true;
				}
				_selectPaging1Order = orders[0] + (_selectPaging1OrderIsAsc ? " asc" : " desc");
			}
			_selectPaging1Order = SqlString.FormatOrder(connection.Type,_selectPaging1Order);
			bool distinct = false;
			int pageSize = 10;
			int pageNo = 1;
			if (QueryStringselectpaging1pageno != null)
			{
				// Int32.Parse throws on a non-numeric page number.
				pageNo = Int32.Parse(QueryStringselectpaging1pageno.ToString());
			}
			// The total is counted first because both the random-page choice and the paging query
			// need it.
			string sql = SqlString.SelectValue(connection.Type,table,"count(ID)",where,"","");
			int recordCount = connection.SelectInt(sql);
			// A negative page number picks a random page. The page count is rounded up: 23 records
			// at 10 per page give 2 full pages plus 1, so 3.
			if (pageNo < 0)
			{
				int pageCount = recordCount / pageSize;
				if (recordCount % pageSize > 0)
				{
					pageCount++;
				}
				if (pageCount > 1)
				{
					pageNo = Random.Next(1,pageCount + 1);
				}
				else
				{
					pageNo = 1;
				}
			}
			string keyColumnName = "ID";
			// ID is passed as the key column for building the paging SQL.
			sql = SqlString.SelectPaging(connection.Type,table,fields,where,_selectPaging1Order,distinct,pageSize,pageNo,recordCount,keyColumnName);
			_selectPaging1 = connection.SelectPaging(sql,recordCount,pageNo,pageSize);
			return _selectPaging1 != null;
		}
		
		/// <summary>
		/// Writes one plain-styled row: linked name, sex, registration date, last login, login
		/// count and the cancel cell.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\"><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
			result.Append("</a></td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString());
			result.Append("</td>\r\n<td>\r\n");
			_choose1IsBreak = false;
			result.Append("\r\n");
			// A CreateDate from today shows hour:minute, one from earlier this year shows
			// month-day, and any other shows year-month-day.
			if (_choose1IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
			{
				_choose1IsBreak = true;
				_dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat1 != null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
			{
				_choose1IsBreak = true;
				_dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat2 != null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false)
			{
				_dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat3 != null)
				{
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>\r\n");
			_choose2IsBreak = false;
			result.Append("\r\n");
			// An empty LastLoginDate leaves the cell blank, and setting the flag here keeps the
			// date conversions below from running on it.
			if (_choose2IsBreak == false && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"].ToString() == "")
			{
				_choose2IsBreak = true;
			}
			result.Append("\r\n");
			if (_choose2IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetToday())
			{
				_choose2IsBreak = true;
				_dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if (_dateFormat4 != null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (_choose2IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetYearStartDate())
			{
				_choose2IsBreak = true;
				_dateFormat5 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if (_dateFormat5 != null)
				{
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (_choose2IsBreak == false)
			{
				_dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if (_dateFormat6 != null)
				{
					result.Append(_dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LoginCount"].ToString());
			result.Append("</td>\r\n<td>\r\n");
			// The last cell depends on whether this member is a board manager.
			DataRow3(result);
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Board managers, approved or pending, get a status label instead of a cancel link. With
		/// an empty directory prefix and boardid 5, member 42 gets
		/// "listboardmember.ashx?boardid=5&amp;_action=deleteboardmember&amp;_userid=42", run after
		/// UrlActionConfirm.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			_dataRow3 = TieBa.BLL.Utility.GetBoardManager(Int32.Parse(QueryStringboardid),System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]));
			if (_dataRow3 != null)
			{
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow3["IsPassed"]))
				{
					result.Append("吧主身份");
				}
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow3["IsPassed"]) == false)
				{
					result.Append("已申请吧主,待审核");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				_dataRow3 = null;
			}
			else
			{
				result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('取消','");
				result.Append(__actionUrl);
				result.Append("=deleteboardmember&_userid=");
				result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
				result.Append("')\">取消</a>");
			}
		}
		
		/// <summary>
		/// Same output as SelectPaging1Rows1Row1 but with the thread_alt row class and its own flag
		/// and date fields.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n<tr class=\"thread_alt\">\r\n<td class=\"title\"><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
			result.Append("</a></td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString());
			result.Append("</td>\r\n<td>\r\n");
			_choose3IsBreak = false;
			result.Append("\r\n");
			if (_choose3IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
			{
				_choose3IsBreak = true;
				_dateFormat7 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat7 != null)
				{
					result.Append(_dateFormat7.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat7.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (_choose3IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
			{
				_choose3IsBreak = true;
				_dateFormat8 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat8 != null)
				{
					result.Append(_dateFormat8.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat8.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (_choose3IsBreak == false)
			{
				_dateFormat9 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat9 != null)
				{
					result.Append(_dateFormat9.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat9.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat9.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>\r\n");
			_choose4IsBreak = false;
			result.Append("\r\n");
			if (_choose4IsBreak == false && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"].ToString() == "")
			{
				_choose4IsBreak = true;
			}
			result.Append("\r\n");
			if (_choose4IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetToday())
			{
				_choose4IsBreak = true;
				_dateFormat10 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if (_dateFormat10 != null)
				{
					result.Append(_dateFormat10.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat10.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (_choose4IsBreak == false && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetYearStartDate())
			{
				_choose4IsBreak = true;
				_dateFormat11 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if (_dateFormat11 != null)
				{
					result.Append(_dateFormat11.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat11.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (_choose4IsBreak == false)
			{
				_dateFormat12 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if (_dateFormat12 != null)
				{
					result.Append(_dateFormat12.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat12.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat12.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LoginCount"].ToString());
			result.Append("</td>\r\n<td>\r\n");
			DataRow4(result);
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Same as DataRow3, for rows written by SelectPaging1Rows1Row2.
		/// </summary>
		private void DataRow4(StringBuilder result)
		{
			_dataRow4 = TieBa.BLL.Utility.GetBoardManager(Int32.Parse(QueryStringboardid),System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]));
			if (_dataRow4 != null)
			{
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow4["IsPassed"]))
				{
					result.Append("吧主身份");
				}
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow4["IsPassed"]) == false)
				{
					result.Append("已申请吧主,待审核");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				_dataRow4 = null;
			}
			else
			{
				result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('取消','");
				result.Append(__actionUrl);
				result.Append("=deleteboardmember&_userid=");
				result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
				result.Append("')\">取消</a>");
			}
		}
		
		/// <summary>
		/// Shows a window of at most 10 page numbers around the current page.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{
			// E.g. 30 pages: page 12 shows 8–17; page 27 shows 21–30, since 27+5 is not below 30;
			// page 3 shows 1–10. With 10 pages or fewer, all are shown.
			if (_selectPaging1.PageCount > 10)
			{
				if (_selectPaging1.PageNo > 5)
				{
					if (_selectPaging1.PageNo + 5 < _selectPaging1.PageCount)
					{
						_selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 4;
						_selectPaging1PagingNo1EndNo = _selectPaging1PagingNo1BeginNo + 9;
					}
					else
					{
						_selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
						_selectPaging1PagingNo1BeginNo = _selectPaging1PagingNo1EndNo - 9;
					}
				}
				else
				{
					_selectPaging1PagingNo1BeginNo = 1;
					_selectPaging1PagingNo1EndNo = 10;
				}
			}
			else
			{
				_selectPaging1PagingNo1BeginNo = 1;
				_selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
			}
			// With one page or none, no pager is written.
			if (_selectPaging1.PageCount > 1)
			{
				result.Append("\r\n<div class=\"pager\">\r\n");
				// First and previous links appear only when there are more than 10 pages and this
				// is not page 1.
				if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno","1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				_selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
				// Numbers before the current page are links, the current page is plain text, and
				// the numbers after it run up to the window end.
				while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
					result.Append("\">");
					result.Append(_selectPaging1PagingNo1PL1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">");
				result.Append(_selectPaging1.PageNo.ToString());
				result.Append("</span>");
				_selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1;
				while (_selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_selectPaging1PagingNo1PR1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");
				// Next and last links appear only when there are more than 10 pages and this is
				// not the last page.
				if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</div>\r\n");
			}
		}
		
		/// <summary>
		/// Encodes the keyword for the "not found" tip; a null keyword gives empty text.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder htmlEncode = new StringBuilder();
			htmlEncode.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(htmlEncode.ToString());
		}
		
		/// <summary>
		/// Builds the Account filter: members of this board whose IsPassed is true, plus a name
		/// match when a keyword is given.
		/// </summary>
		private string GetWhere()
		{
			ConnectionType connectionType = ConnectionPool.GetConnectionType("hailiuserserver");
			string where = null;
			// The member id list and the boolean are written in the format of the pooled
			// connection's type.
			int[] memberUserIDs = TieBa.BLL.Utility.GetMemberUserIDs(Int32.Parse(QueryStringboardid),true);
			where = "ID in(" + FieldValue.Ints(connectionType,memberUserIDs) + ")";
			where += " and IsPassed=" + FieldValue.Bool(connectionType,true);
			// A keyword made only of whitespace adds no filter here, yet Load still treats it as a
			// search for the breadcrumb and the empty-result text.
			if (!String.IsNullOrEmpty(_requestkeyword))
			{
				// The trimmed keyword goes through FieldValue.Format and is wrapped in "%"
				// wildcards, so it matches anywhere in AccountName.
				string keyword = _requestkeyword.Trim();
				if (keyword != "")
				{
					where += " and AccountName like " + FieldValue.String(connectionType,"%" + FieldValue.Format(connectionType,keyword) + "%");
				}
			}
			return where;
		}
	}
}
