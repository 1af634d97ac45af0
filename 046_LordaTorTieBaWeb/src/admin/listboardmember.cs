/*
 * Renders an admin HTML page that lists the approved members of one board, with keyword search,
 * sortable columns, paging and a per-row remove action. The caller fills the public request
 * fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load, which clears Result
 * and caches server URLs in Application state (Control1), then makes sure an admin session exists
 * (Control2). It redirects when boardid is missing, runs any requested action (Control3), and
 * writes the markup and the paged grid (SelectPaging1). GetWhere and BeginSelectPaging1 load one
 * page into _selectPaging1, which the row renderers read through a shared row index. GetBaseUrl
 * and GetUrl rebuild links that keep the current parameters.
 */
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;

namespace LordaTor.TieBa.Web.admin
{
	/// <summary>
	/// All rendering state lives in instance fields, which are filled from the public request
	/// fields and then read by the private methods during one Load. The HTML builds up in the
	/// public Result buffer, which is the value both generate methods return.
	/// </summary>
	public class listboardmember : IDisposable
	{
		// 构造函数
		public listboardmember(string physicalApplicationPath, string directoryPath)
		{
			// 设置参数
			_physicalApplicationPath = physicalApplicationPath;
			// _directoryPath is prefixed to the URLs GetBaseUrl builds, and
			// _physicalApplicationPath locates the application.config that Control1 reads; the
			// named connection opened below is the one BeginSelectPaging1 queries.
			_directoryPath = directoryPath;

			// 建立连接
			_connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
		}

		// 释构函数
		~listboardmember()
		{
			// 必须为false
			Dispose(false);
		}

		// 释放
		protected virtual void Dispose(bool isDisposing)
		{
			// Only the paging object is released, and only while it is still held; SelectPaging1
			// normally releases it itself, so this matters when rendering stops part way.
			// isDisposing is not consulted, so the finalizer and an explicit Dispose do the same
			// work.
			if (_selectPaging1 != null)
			{
				// 释放SelectPaging
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
		}
		public void Dispose()
		{
			// 必须为true
			Dispose(true);
			// Suppressing finalization after the release keeps the finalizer from calling
			// Dispose(false) again on an object already cleaned up.
			System.GC.SuppressFinalize(this);
		}

		// 生成活动页
		public StringBuilder GenerateActivePage()
		{
			// 设置参数
			_isStaticMode = false;

			// 加载
			Load();

			// 返回
			return Result;
		}

		// 生成静态页
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			// 设置参数
			_isStaticMode = true;
			// With static mode on, GetUrl emits file names made of parameter names, values and
			// this extension instead of query strings, so the page's sort and pager links point at
			// other generated files.
			_generateFileExtension = extension;

			// 加载
			Load();

			// 返回
			fileName = GetUrl(null, null);
			// GetUrl with no key concatenates every current parameter; for example, boardid 5,
			// page 2 and extension ".htm" give "listboardmemberboardid5selectpaging1pageno2.htm".
			return Result;
		}
		/// <summary>
		/// The steps must run in this order. The keyword is resolved first so every URL carries it,
		/// Control1 fills the Application values Control2 needs, and Control3 runs the action
		/// before the grid query so a removal is already reflected in the list.
		/// </summary>
		private void Load()
		{
			// 获得参数
			if (QueryStringkeyword != null)
			{
				// The query-string keyword wins over the posted one; several posted keyword values
				// are joined with commas into one search string.
				_requestkeyword = QueryStringkeyword;
			}
			else if (Formkeyword != null)
			{
				_requestkeyword = string.Join(",", Formkeyword);
			}

			// Url
			_Url = GetBaseUrl(null);
			// GetBaseUrl always ends in "?" or "&", so appending "_action" leaves a parameter name
			// waiting for its value; DataRow1 adds "=deleteboardmember&_userid=N". With boardid 5
			// this becomes
			// "...listboardmember.ashx?boardid=5&_action=deleteboardmember&_userid=7".
			__actionUrl = GetBaseUrl("_action") + "_action";

			// Result
			StringBuilder result = Result;
			if (result.Length > 0)
			{
				// Result is reused between calls on the same instance, so it is emptied first to
				// keep a second generation from appending to the first.
				result.Remove(0, result.Length);
			}
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			if (QueryStringboardid == null)
			{
				result.Append("\r\n");
				// Response.Redirect with only a URL ends the current response, so a request
				// without boardid goes to the dialog-closing handler and the rest of the page is
				// not produced.
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				result.Append("\r\n");
			}
			result.Append("\r\n");
			// A boardid made only of spaces is also sent away; later code passes boardid to
			// int.Parse, which throws on text that is not a number.
			if (QueryStringboardid.Trim() == "")
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				result.Append("\r\n");
			}
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n<table id=\"header\">\r\n<tr><td><form name=\"searchboardmember\" method=\"post\" action=\"?boardid=");
			// The search form posts back to the same board, so the keyword arrives as a form field
			// while boardid stays in the query string.
			result.Append(QueryStringboardid);
			result.Append("\"><input type=\"text\" name=\"keyword\" value=\"");
			// The keyword is shown back in the input HTML-encoded, because it comes straight from
			// the request.
			result.Append(HtmlEncode1());
			result.Append("\" maxlength=\"10\"/><button type=\"submit\">搜索会员</button></form></td></tr>\r\n");
			// The breadcrumb back to the full list is shown only while a keyword is active.
			if (!string.IsNullOrEmpty(_requestkeyword))
			{
				result.Append("<tr><td><a href=\"?boardid=");
				result.Append(QueryStringboardid);
				result.Append("\" target=\"_self\">会员列表</a>>>搜索结果</td></tr>");
			}
			result.Append("\r\n</table>\r\n\r\n");
			// Writes either the grid with its pager or, when no page could be loaded, a tip
			// paragraph.
			SelectPaging1(result);
			result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A successful action with a message shows that message inline in the message div; a
			// failed one shows it through a dialog script placed after the closing html tag. When
			// no action ran, _actionResult is false and _message is null, so neither branch writes
			// anything.
			if (_actionResult && !string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message);
				result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			if (!_actionResult && !string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<script>ShowMessageDialog(\"\u63d0\u793a\",\"");
				result.Append(_message);
				result.Append("\");</script>\r\n");
			}
			result.Append("\r\n");
		}
		/// <summary>
		/// Builds the dynamic query string for this page without the named key, in the fixed order
		/// boardid, order, page number, keyword. The result always ends in "?" when nothing was
		/// added, or in "&amp;" otherwise, so callers can append another name directly. For
		/// example, boardid 5 and keyword "ab" with a null key give directoryPath +
		/// "listboardmember.ashx?boardid=5&amp;keyword=ab&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			// 变量
			string url = _directoryPath + "listboardmember.ashx?";
			bool urlIsBegin = true;
            
			// boardid and the page number are appended as received; only the order text and the
			// keyword go through UrlEncode.
			if (key != "boardid" && !string.IsNullOrEmpty(QueryStringboardid))
			{
				urlIsBegin = false;
				url += "boardid" + "=" + QueryStringboardid;
			}
			if (key != "selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "selectpaging1order" + "=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					url += "&" + "selectpaging1order" + "=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "selectpaging1pageno" + "=" + QueryStringselectpaging1pageno;
				}
				else
				{
					url += "&" + "selectpaging1pageno" + "=" + QueryStringselectpaging1pageno;
				}
			}
			if (key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url += "&" + "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			// The trailing "&" lets a caller append another parameter name without checking
			// whether one is already present.
			if (!urlIsBegin)
			{
				url += "&";
			}
			return url;
		}
		/// <summary>
		/// Builds a link that keeps every current parameter but swaps in the given value for the
		/// named key, which is how the sort and pager links change one setting and keep the rest.
		/// Unlike GetBaseUrl, it adds no directory prefix and leaves no trailing separator.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			// 变量
			string url;
            // In static mode, names and values are glued together without "=" or "&" and the
            // extension is appended, producing a file name rather than a query string.
            if (_isStaticMode)
            {
				url = "listboardmember";
				if (key == "boardid")
				{
					url += "boardid" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringboardid))
				{
					url += "boardid" + QueryStringboardid;
				}
				if (key == "selectpaging1order")
				{
					url += "selectpaging1order" + HttpUtility.UrlEncode(value);
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if (key == "selectpaging1pageno")
				{
					url += "selectpaging1pageno" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					url += "selectpaging1pageno" + QueryStringselectpaging1pageno;
				}
				if (key == "keyword")
				{
					url += "keyword" + HttpUtility.UrlEncode(value);
				}
				else if (!string.IsNullOrEmpty(_requestkeyword))
				{
					url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
				}
				url += _generateFileExtension;
				return url;
			}
			// In dynamic mode, GetUrl("selectpaging1pageno","3") with boardid 5 and keyword "ab"
			// gives "listboardmember.ashx?boardid=5&selectpaging1pageno=3&keyword=ab". A sort link
			// built the same way keeps the current page number.
			url = "listboardmember.ashx?";
			bool urlIsBegin = true;
            
			if (key == "boardid")
			{
				urlIsBegin = false;
				url += "boardid" + "=" + value;
			}
			else if (!string.IsNullOrEmpty(QueryStringboardid))
			{
				urlIsBegin = false;
				url += "boardid" + "=" + QueryStringboardid;
			}
			if (key == "selectpaging1order")
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "selectpaging1order" + "=" + HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&" + "selectpaging1order" + "=" + HttpUtility.UrlEncode(value);
				}
			}
			else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "selectpaging1order" + "=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					url += "&" + "selectpaging1order" + "=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if (key == "selectpaging1pageno")
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "selectpaging1pageno" + "=" + value;
				}
				else
				{
					url += "&" + "selectpaging1pageno" + "=" + value;
				}
			}
			else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "selectpaging1pageno" + "=" + QueryStringselectpaging1pageno;
				}
				else
				{
					url += "&" + "selectpaging1pageno" + "=" + QueryStringselectpaging1pageno;
				}
			}
			if (key == "keyword")
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "keyword" + "=" + HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&" + "keyword" + "=" + HttpUtility.UrlEncode(value);
				}
			}
			else if (!string.IsNullOrEmpty(_requestkeyword))
			{
				if (urlIsBegin)
				{
					urlIsBegin = false;
					url += "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url += "&" + "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			return url;
		}
		/// <summary>
		/// Caches the server URLs in Application state when "htiebaadminurl" is null. That key is
		/// written last, so the whole block runs again on later requests until one pass finishes.
		/// The result buffer is not written to.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaadminurl") == null)
			{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
                
				if (url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				// The config file is read only on this initialisation path and not on every
				// request.
				XmlDocument document = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// Each server's URL, key and vector are cached together. The separate
				// nextclienturl entry gates the group, so a cached serverurl is not recomputed
				// when only nextclienturl is missing.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						string adminServerUrl = document.GetElementsByTagName("adminserver").Item(0).Attributes[ "serverurl" ].Value;
						if (adminServerUrl == "")
						{
							adminServerUrl = url + "../";
						}
						else if (adminServerUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							// The directory URL always ends in "/", so the slash after the host is
							// always found and the host part can be cut out.
							adminServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + adminServerUrl;
						}
						else if (adminServerUrl.IndexOf("://") < 0)
						{
							adminServerUrl = url + "../" + adminServerUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
						// The key and vector are stored for Control2, which uses them to
						// AES-decrypt and re-encrypt the account cookie.
						HttpContext.Current.Application["adminserverkey"] = document.GetElementsByTagName("adminserver").Item(0).Attributes[ "key" ].Value;
						HttpContext.Current.Application["adminservervector"] = document.GetElementsByTagName("adminserver").Item(0).Attributes[ "vector" ].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = document.GetElementsByTagName("adminserver").Item(0).Attributes[ "nextclienturl" ].Value;
				}
				// The user server follows the same resolution rules and caching order as the admin
				// server above.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
					{
						string userServerUrl = document.GetElementsByTagName("userserver").Item(0).Attributes[ "serverurl" ].Value;
						if (userServerUrl == "")
						{
							userServerUrl = url + "../";
						}
						else if (userServerUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							userServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + userServerUrl;
						}
						else if (userServerUrl.IndexOf("://") < 0)
						{
							userServerUrl = url + "../" + userServerUrl;
						}
						HttpContext.Current.Application["userserverurl"] = userServerUrl;
						HttpContext.Current.Application["userserverkey"] = document.GetElementsByTagName("userserver").Item(0).Attributes[ "key" ].Value;
						HttpContext.Current.Application["userservervector"] = document.GetElementsByTagName("userserver").Item(0).Attributes[ "vector" ].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = document.GetElementsByTagName("userserver").Item(0).Attributes[ "nextclienturl" ].Value;
				}
				// The advertisement server caches only its resolved URL, with no key, vector or
				// next-client entry.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string advertisementServerUrl = document.GetElementsByTagName("advertisementserver").Item(0).Attributes[ "serverurl" ].Value;
					if (advertisementServerUrl == "")
					{
						advertisementServerUrl = url + "../";
					}
					else if (advertisementServerUrl[0] == '/')
					{
						string host = url.Substring(url.IndexOf("://") + 3);
						advertisementServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + advertisementServerUrl;
					}
					else if (advertisementServerUrl.IndexOf("://") < 0)
					{
						advertisementServerUrl = url + "../" + advertisementServerUrl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = advertisementServerUrl;
				}
				if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
				{
					// The board site's root defaults to the parent of the admin directory and is
					// kept if already set.
					HttpContext.Current.Application["htiebaurl"] = url + "../";
				}
				// Set last, because its presence is what skips this whole block on later requests.
				HttpContext.Current.Application["htiebaadminurl"] = url;
			}
		}
		/// <summary>
		/// Ensures the session carries an admin account id. With a stored cookie, it decrypts the
		/// data, re-encrypts it with the current time added, and asks the admin server's relogin
		/// endpoint to confirm it. A non-empty reply fills the session, while an empty reply or any
		/// exception clears the cookie and redirects to login; with no cookie it redirects at once.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
			{
				// 获得本地cookie
				if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string adminServerAccountData = Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						// The current time is appended before re-encrypting, so each relogin
						// request sends different data even for the same cookie.
						string adminServerAccountDataEn = Security.AESEncrypt(adminServerAccountData + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
						// The admin server call waits at most 10000 milliseconds and decodes the
						// reply as UTF-8.
						string str = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin" + "&data=" + adminServerAccountDataEn, 10000, Encoding.UTF8);
						if (str != "")
						{
							// The id is the first comma-separated field of the reply, so "12,..."
							// gives 12. The name is the first non-empty field of the decrypted
							// cookie data.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(str.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"] = adminServerAccountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[ 0 ];
						}
						else
						{
							// A new cookie with the same name and path but no value replaces the
							// stored one, so the same cookie data is not presented again on the
							// next request.
							HttpCookie accountCookie = new HttpCookie("adminserveraccount");
							accountCookie.Path = HttpContext.Current.Request.ApplicationPath;
							accountCookie.Expires = System.DateTime.Now.AddDays(1);
							accountCookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(accountCookie);
							// The return target is _Url with a trailing "?" and then "&" trimmed,
							// so "...ashx?boardid=5&" becomes "...ashx?boardid=5". It is prefixed
							// with the admin base URL and URL-encoded as the backurl value.
							string backUrl1 = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
							HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl") + backUrl1));
						}
					}
					catch
					{
						HttpCookie accountCookie = new HttpCookie("adminserveraccount");
						accountCookie.Path = HttpContext.Current.Request.ApplicationPath;
						accountCookie.Expires = System.DateTime.Now.AddDays(1);
						accountCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(accountCookie);
						string backUrl1 = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
						HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl") + backUrl1));
					}
				}
				else
				{
					string backUrl1 = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl") + backUrl1));
				}
			}
		}
		/// <summary>
		/// Runs at most one action named by _action and keeps the BLL's success flag and its ref
		/// message for Load's message area; an unknown action name is ignored. int.Parse on boardid
		/// or _userid throws when they are missing or not numeric.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if (QueryString_action != null)
			{
				switch (QueryString_action)
				{
					case "deleteboardmember":
						_actionResult = LordaTor.TieBa.BLL.Action.DeleteBoardMember(ref _message, int.Parse(QueryStringboardid), int.Parse(QueryString_userid));
						break;
					case "passboardmember":
						// Pass and unpass take the id from the query string when present,
						// otherwise from the posted id values.
						if (QueryString_id != null)
						{
							_actionResult = LordaTor.TieBa.BLL.Action.PassBoardMember(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = LordaTor.TieBa.BLL.Action.PassBoardMember(ref _message, Convert.ToInt(Formid));
						}
						break;
					case "unpassboardmember":
						if (QueryString_id != null)
						{
							_actionResult = LordaTor.TieBa.BLL.Action.UnPassBoardMember(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = LordaTor.TieBa.BLL.Action.UnPassBoardMember(ref _message, Convert.ToInt(Formid));
						}
						break;
				}
			}
		}
		
		// 本地方法
		private string HtmlEncode1()
		{
			// StringBuilder.Append with a null string appends nothing, so a missing keyword
			// encodes to an empty value.
			StringBuilder sb = new StringBuilder();
			sb.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		/// <summary>
		/// When a page loads, it writes the header with sort links, the rows two at a time, and the
		/// pager, then releases the paging object. Otherwise it writes a tip: one text when there
		/// is no keyword, and another quoting the encoded keyword.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if(BeginSelectPaging1())
			{
				result.Append("\r\n<div class=\"datagrid\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th>");
				// Each header has three exclusive cases. When the column is sorted ascending, it
				// links to descending. When sorted descending, it links to the bare column name,
				// which BeginSelectPaging1 reads as ascending. When it is not the sort column, it
				// links to ascending.
				if (_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "AccountName desc"));
					result.Append("\">\u672c\u5427\u4f1a\u5458\u25b2</a>");
				}
				if (_selectPaging1OrderColumnName == "accountname" && !_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "AccountName"));
					result.Append("\">\u672c\u5427\u4f1a\u5458\u25bc</a>");
				}
				if (_selectPaging1OrderColumnName != "accountname")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "AccountName asc"));
					result.Append("\">\u672c\u5427\u4f1a\u5458</a>");
				}
				result.Append("</th>\r\n<th width=\"40\">");
				if (_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "Sex desc"));
					result.Append("\">\u6027\u522b\u25b2</a>");
				}
				if (_selectPaging1OrderColumnName == "sex" && !_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "Sex"));
					result.Append("\">\u6027\u522b\u25bc</a>");
				}
				if (_selectPaging1OrderColumnName != "sex")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "Sex asc"));
					result.Append("\">\u6027\u522b</a>");
				}
				result.Append("</th>\r\n<th width=\"70\">");
				if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "ID desc"));
					result.Append("\">\u6ce8\u518c\u65f6\u95f4\u25b2</a>");
				}
				if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "ID"));
					result.Append("\">\u6ce8\u518c\u65f6\u95f4\u25bc</a>");
				}
				if (_selectPaging1OrderColumnName != "id")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "ID asc"));
					result.Append("\">\u6ce8\u518c\u65f6\u95f4</a>");
				}
				result.Append("</th>\r\n<th width=\"70\">");
				if (_selectPaging1OrderColumnName == "lastlogindate" && _selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "LastLoginDate desc"));
					result.Append("\">\u6700\u540e\u767b\u5f55\u25b2</a>");
				}
				if (_selectPaging1OrderColumnName == "lastlogindate" && !_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "LastLoginDate"));
					result.Append("\">\u6700\u540e\u767b\u5f55\u25bc</a>");
				}
				if (_selectPaging1OrderColumnName != "lastlogindate")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "LastLoginDate asc"));
					result.Append("\">\u6700\u540e\u767b\u5f55</a>");
				}
				result.Append("</th>\r\n<th width=\"60\">");
				if (_selectPaging1OrderColumnName == "logincount" && _selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "LoginCount desc"));
					result.Append("\">\u767b\u5f55\u6b21\u6570\u25b2</a>");
				}
				if (_selectPaging1OrderColumnName == "logincount" && !_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "LoginCount"));
					result.Append("\">\u767b\u5f55\u6b21\u6570\u25bc</a>");
				}
				if (_selectPaging1OrderColumnName != "logincount")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "LoginCount asc"));
					result.Append("\">\u767b\u5f55\u6b21\u6570</a>");
				}
				result.Append("</th>\r\n<th>取消会员</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				// The shared index is what the row renderers read. Each pass writes a plain row
				// and then, only if rows remain, a "thread_alt" row, so three rows render as
				// plain, alternate, plain.
				_selectPaging1Rows1RowIndex = 0;
				while(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
				{
					result.Append("\r\n");	
					SelectPaging1Rows1Row1(result);
					_selectPaging1Rows1RowIndex++;
					result.Append("\r\n");
					if(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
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
				
				// 释放SelectPaging
				_selectPaging1.Dispose();
				_selectPaging1 = null;
				return;
			}
			result.Append("\r\n<p class=\"tip\">\r\n");
			// The two tip branches test the same condition the opposite way, so exactly one
			// message is written.
			if (string.IsNullOrEmpty(_requestkeyword))
			{
				result.Append("\r\n\u672c\u5427\u6682\u65f6\u8fd8\u6ca1\u6709\u4f1a\u5458\r\n");
			}
			result.Append("\r\n");
			if (!string.IsNullOrEmpty(_requestkeyword))
			{
				result.Append("\r\n\u6ca1\u6709\u627e\u5230\u201c");
				result.Append(HtmlEncode2());
				result.Append("\u201d\u76f8\u5173\u7684\u4f1a\u5458\r\n");
			}
			result.Append("\r\n</p>\r\n");
		}
		// SelectPaging加载方法
		private bool BeginSelectPaging1()
		{
			// 定义变量
			Connection connection = _connectionhailiuserserver;
			// Counts the matching Account rows and settles the page number, then asks the
			// connection for one page of 10. It returns false when the connection returns no
			// paging object, which SelectPaging1 treats as nothing to show.
			string from = "Account";
			string select = "AccountName,Sex,ID,LastLoginDate,LoginCount,createdate";
			string where = GetWhere();
			// The requested order is URL-decoded and checked against the selected columns; text
			// that fails the check falls back to "ID asc". An empty order text is kept as is and
			// leaves the header sort fields unset.
			_selectPaging1Order = @"ID asc";
			if (QueryStringselectpaging1order != null)
            {
                _selectPaging1Order = QueryStringselectpaging1order.ToString();
				_selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
				if (!string.IsNullOrEmpty(_selectPaging1Order) && !IsSelectPaging1Order(_selectPaging1Order, select))
				{
					_selectPaging1Order = @"ID asc";
				}
            }
			string[] selectPaging1OrderSplit;
			if (!string.IsNullOrEmpty(_selectPaging1Order))
			{
				// Only the first clause drives the header marks. "Sex desc,ID" gives column "sex",
				// descending, and a single word counts as ascending; only the exact lowercase
				// "asc" counts as ascending, and any other second word marks it descending.
				selectPaging1OrderSplit = _selectPaging1Order.Split(new char[] { ',' })[ 0 ].Split(new char[] { ' ' });
				_selectPaging1OrderColumnName = selectPaging1OrderSplit[ 0 ].ToLower();
				_selectPaging1OrderIsAsc = selectPaging1OrderSplit.Length == 1 || selectPaging1OrderSplit[ 1 ] == "asc";
			}
			_selectPaging1Order = SqlString.FormatOrder(connection.Type, _selectPaging1Order);
			bool selectPaging1IsDistinct = false;
			int selectPaging1PageSize = 10;
			int selectPaging1PageNo = 1;
			if (QueryStringselectpaging1pageno != null)
			{
				// int.Parse throws on a page number that is not an integer.
				selectPaging1PageNo = int.Parse(QueryStringselectpaging1pageno.ToString());
			}
			string sql = SqlString.SelectValue(connection.Type, from, "count(ID)", where, "","");
			int recordCount = connection.SelectInt(sql);
			// A negative page number asks for a random page. The page count rounds up, so 23
			// records give 2 full pages plus 1; Random.Next then gets bounds 1 and 4. With one
			// page or none, page 1 is used.
			if (selectPaging1PageNo<0)
			{
				int selectPaging1PageCount1 = recordCount / selectPaging1PageSize;
				if (recordCount % selectPaging1PageSize > 0)
				{
					selectPaging1PageCount1++;
				}
				if(selectPaging1PageCount1>1)
				{
					selectPaging1PageNo = Random.Next(1,selectPaging1PageCount1+1);
				}
				else
				{
					selectPaging1PageNo = 1;
				}
			}
			string primaryKey = "ID";
			// The page query gets the total count and the primary key ID along with the order and
			// size, and the same count is passed on to the paging object.
			sql = SqlString.SelectPaging(connection.Type, from, select, where, _selectPaging1Order, selectPaging1IsDistinct, selectPaging1PageSize, selectPaging1PageNo, recordCount, primaryKey);
			_selectPaging1 = connection.SelectPaging(sql, recordCount, selectPaging1PageNo, selectPaging1PageSize);

			// 返回
			return _selectPaging1 != null;
		}
		/// <summary>
		/// Accepts an order only when every comma clause is a selected column, compared
		/// case-insensitively, followed by nothing or by asc or desc. "Sex desc,ID" passes; "Sex
		/// desc x" or an unselected column fails. A clause is split on single spaces, so two spaces
		/// between words produce three parts and fail.
		/// </summary>
		private static bool IsSelectPaging1Order(string order, string select)
		{
			string[] columns = select.ToLower().Split(new char[] { ',' });
			foreach (string item in order.Split(new char[] { ',' }))
			{
				string[] parts = item.Trim().Split(new char[] { ' ' });
				if (parts.Length > 2 || Array.IndexOf(columns, parts[ 0 ].ToLower()) < 0)
				{
					return false;
				}
				if (parts.Length == 2 && parts[ 1 ].ToLower() != "asc" && parts[ 1 ].ToLower() != "desc")
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Writes one member row: a profile link by ID, the name, sex, creation time, last login,
		/// login count, and the action cell from DataRow1.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\"><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "ID" ].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "AccountName" ].ToString());
			result.Append("</a></td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "Sex" ].ToString());
			result.Append("</td>\r\n<td>\r\n");			
			// The flag makes the date formats exclusive, with the first match winning. Today shows
			// hour and minute, this year shows month-day, and anything older shows year-month-day,
			// without zero padding. "CreateDate" is looked up case-insensitively in the DataTable,
			// which finds the selected "createdate" column.
			_choose1IsBreak = false;
			result.Append("\r\n");
			if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]) >= DateTime.GetToday())
			{
				_choose1IsBreak = true;
				_dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]);
				if (_dateFormat1 != null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]) >= DateTime.GetYearStartDate())
			{
				_choose1IsBreak = true;
				_dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]);
				if (_dateFormat2 != null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				_dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]);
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
			// An empty last-login value, such as a database null turned to text, ends the choice
			// early, so the cell stays blank and no date conversion is attempted.
			if (!_choose2IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ].ToString() == "")
			{
				_choose2IsBreak = true;
			}
			result.Append("\r\n");
			if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]) >= DateTime.GetToday())
			{
				_choose2IsBreak = true;
				_dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]);
				if (_dateFormat4 != null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]) >= DateTime.GetYearStartDate())
			{
				_choose2IsBreak = true;
				_dateFormat5 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]);
				if (_dateFormat5 != null)
				{
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				_dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]);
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
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LoginCount" ].ToString());
			result.Append("</td>\r\n<td>\r\n");			
			// The last cell shows manager status or a remove link, depending on DataRow1.
			DataRow1(result);
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		private void DataRow1(StringBuilder result)
		{
			// Looks up the row's user as a manager of this board. Managers get a status text
			// chosen by IsPassed instead of a remove link, so a manager cannot be removed from
			// this list.
			_dataRow1 = Utility.GetBoardManager(int.Parse(QueryStringboardid), System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]));
		    if (_dataRow1!=null)
			{				
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow1[ "IsPassed" ]))
				{
					result.Append("\u5427\u4e3b\u8eab\u4efd");
				}
				result.Append("\r\n");
				if (!Convert.ToBool(_dataRow1[ "IsPassed" ]))
				{
					result.Append("\u5df2\u7533\u8bf7\u5427\u4e3b,\u5f85\u5ba1\u6838");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				_dataRow1 = null;
				return;
			}
			// Non-managers get a link whose UrlActionConfirm call receives __actionUrl completed
			// with the action name and this row's user id.
			result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('\u53d6\u6d88','");   
			result.Append(__actionUrl);
			result.Append("=deleteboardmember&_userid=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "ID" ].ToString());
			result.Append("')\">\u53d6\u6d88</a>");
		}
		/// <summary>
		/// Writes the same cells as SelectPaging1Rows1Row1 with the "thread_alt" row class, using
		/// its own flags and date fields.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n<tr class=\"thread_alt\">\r\n<td class=\"title\"><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "ID" ].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "AccountName" ].ToString());
			result.Append("</a></td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "Sex" ].ToString());
			result.Append("</td>\r\n<td>\r\n");			
			_choose3IsBreak = false;
			result.Append("\r\n");
			if (!_choose3IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]) >= DateTime.GetToday())
			{
				_choose3IsBreak = true;
				_dateFormat7 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]);
				if (_dateFormat7 != null)
				{
					result.Append(_dateFormat7.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat7.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (!_choose3IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]) >= DateTime.GetYearStartDate())
			{
				_choose3IsBreak = true;
				_dateFormat8 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]);
				if (_dateFormat8 != null)
				{
					result.Append(_dateFormat8.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat8.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				_dateFormat9 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "CreateDate" ]);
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
			if (!_choose4IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ].ToString() == "")
			{
				_choose4IsBreak = true;
			}
			result.Append("\r\n");
			if (!_choose4IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]) >= DateTime.GetToday())
			{
				_choose4IsBreak = true;
				_dateFormat10 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]);
				if (_dateFormat10 != null)
				{
					result.Append(_dateFormat10.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat10.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (!_choose4IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]) >= DateTime.GetYearStartDate())
			{
				_choose4IsBreak = true;
				_dateFormat11 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]);
				if (_dateFormat11 != null)
				{
					result.Append(_dateFormat11.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat11.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				_dateFormat12 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LastLoginDate" ]);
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
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "LoginCount" ].ToString());
			result.Append("</td>\r\n<td>\r\n");			
			DataRow2(result);
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		private void DataRow2(StringBuilder result)
		{
			// Does the same lookup and output as DataRow1 for the alternate rows, using _dataRow2.
			_dataRow2 = Utility.GetBoardManager(int.Parse(QueryStringboardid), System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]));
		    if (_dataRow2!=null)
			{				
				result.Append("\r\n");
				if (Convert.ToBool(_dataRow2[ "IsPassed" ]))
				{
					result.Append("\u5427\u4e3b\u8eab\u4efd");
				}
				result.Append("\r\n");
				if (!Convert.ToBool(_dataRow2[ "IsPassed" ]))
				{
					result.Append("\u5df2\u7533\u8bf7\u5427\u4e3b,\u5f85\u5ba1\u6838");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				_dataRow2 = null;
				return;
			}
			result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('\u53d6\u6d88','");   
			result.Append(__actionUrl);
			result.Append("=deleteboardmember&_userid=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex][ "ID" ].ToString());
			result.Append("')\">\u53d6\u6d88</a>");
		}
		/// <summary>
		/// Shows at most ten page numbers. Up to 10 pages shows all of them, and a page of 5 or
		/// less starts at 1. Otherwise the window is page-4 to page+5, unless that would reach the
		/// end, in which case it is the last ten. With 30 pages, page 12 gives 8 to 17 and page 25
		/// gives 21 to 30.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{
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
			// The pager appears only with more than one page. First/previous and next/last links
			// appear only with more than 10 pages and when not already on that end, and the
			// current page is a span rather than a link.
			if (_selectPaging1.PageCount > 1)
			{
				result.Append("\r\n<div class=\"pager\">\r\n");
				if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno", "1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				_selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
				while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PL1No.ToString()));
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
					result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_selectPaging1PagingNo1PR1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");
				if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno", _selectPaging1.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</div>\r\n");
			}
		}
		
		// 本地方法
		private string HtmlEncode2()
		{
			// Encodes the keyword for the no-results tip the same way HtmlEncode1 does for the
			// search box.
			StringBuilder sb = new StringBuilder();
			sb.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		private string GetWhere()
		{
			// Limits the list to the board's member ids from GetMemberUserIDs with IsPassed true,
			// and adds an AccountName LIKE filter on the trimmed keyword. A keyword made only of
			// spaces adds no filter, yet it still shows the breadcrumb and the keyword tip,
			// because those check only for null or empty.
			ConnectionType dbType = ConnectionPool.GetConnectionType("hailiuserserver");
			string sql = null;
			int[] userIDs = Utility.GetMemberUserIDs(int.Parse(QueryStringboardid),true);
			sql = "ID in(" + FieldValue.Ints(dbType, userIDs) + ")";
			sql += " and IsPassed=" + FieldValue.Bool(dbType, true);
			if (!string.IsNullOrEmpty(_requestkeyword))
			{
				string keyword = _requestkeyword.Trim();
				if (keyword != "")
				{
					// The keyword is passed through FieldValue.Format before being wrapped in "%"
					// and quoted by FieldValue.String for the connection's type.
					sql += " and AccountName like " + FieldValue.String(dbType, "%" + FieldValue.Format(dbType, keyword) + "%");
				}
			}
			return sql;
		}
		
		// 字段
		public string QueryStringboardid;
		/// <summary>
		/// The action name picks the branch in Control3. _userid feeds the remove action, and _id
		/// feeds pass and unpass, with the posted id values as the fallback.
		/// </summary>
		public string QueryString_action;
		public string QueryString_userid;
		public string QueryString_id;
		/// <summary>
		/// Order and page number feed BeginSelectPaging1 and are carried into every URL GetBaseUrl
		/// and GetUrl build.
		/// </summary>
		public string QueryStringselectpaging1order;
		public string QueryStringselectpaging1pageno;
		public string QueryStringkeyword;
		/// <summary>
		/// Posted fields arrive as arrays because one name can carry several values.
		/// </summary>
		public string[] Formid;
		public string[] Formkeyword;
		/// <summary>
		/// The effective keyword, from the query string first, then from the joined form values,
		/// and null when neither is given.
		/// </summary>
		private string _requestkeyword;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode = false;
		private string _generateFileExtension;
		/// <summary>
		/// Ends in "_action" and waits for "=name" to be appended by the row renderers.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// The current page URL with a trailing separator, used by Control2 as the login return
		/// target.
		/// </summary>
		private string _Url;
		private Connection _connectionhailiuserserver; // db
		/// <summary>
		/// Held from BeginSelectPaging1 until SelectPaging1 or Dispose releases it.
		/// </summary>
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		/// <summary>
		/// Lowercased name of the first order clause's column, compared with the header names.
		/// </summary>
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// Index of the row being rendered, advanced by the loop in SelectPaging1 and read by every
		/// row method.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		/// <summary>
		/// True once a date branch has been chosen for the current cell, so the later branches are
		/// skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		private DataRow _dataRow1;
		private bool _choose3IsBreak;
		private DateTime _dateFormat7;
		private DateTime _dateFormat8;
		private DateTime _dateFormat9;
		private bool _choose4IsBreak;
		private DateTime _dateFormat10;
		private DateTime _dateFormat11;
		private DateTime _dateFormat12;
		private DataRow _dataRow2;
		/// <summary>
		/// Window bounds and loop counters for the numbered page links.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		/// <summary>
		/// Filled by Control3 from the BLL call; they decide whether and where Load shows the
		/// message.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// The builder is created once with a preset capacity and grows as needed. The same
		/// instance is returned to callers and cleared on the next generation.
		/// </summary>
		public StringBuilder Result = new StringBuilder(11931);
	}
}
