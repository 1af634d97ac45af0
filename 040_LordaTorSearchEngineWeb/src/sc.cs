/*
 * Builds the HTML page for one city: either a browse listing or a keyword search inside that city.
 * The HTML is built in Result, which the caller takes from GenerateActivePage or
 * GenerateStaticPage. The caller first sets the QueryString and Form fields. Load then settles the
 * keyword and clears Result. Control1 checks that the site is open, loads the server addresses
 * once per application, restores a login from a cookie and trims the keyword. DataRow2 then writes
 * the page: head, user bar, search form, breadcrumb, paged results with ads, pager, hot keywords
 * and footer. Steps pass data through private fields, so the call order matters.
 */
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.SearchEngine.BLL;
using LordaTor.SearchEngineRobot.BLL;
using System;
using System.Data;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
namespace LordaTor.SearchEngine.Web
{
	/// <summary>
	/// Holds the per-render state in fields. It is IDisposable only so it can release _dataPaging1
	/// if a render stopped while that object was still held.
	/// </summary>
	public class sc : IDisposable
	{
		/// <summary>
		/// Reused across renders: Load empties it, and both Generate methods return this same
		/// instance. Text from an earlier call is overwritten by the next render on the same
		/// object.
		/// </summary>
		public StringBuilder Result = new StringBuilder(9945);
		
		/// <summary>
		/// Must hold a number: DataRow2 runs int.Parse on it, which throws on null or non-numeric
		/// text. It is also copied unencoded into the form action and the hot-keyword links.
		/// </summary>
		public string QueryStringcid;
		/// <summary>
		/// Optional. When present it must be numeric, because DataPaging1 parses it with int.Parse.
		/// When null, page 1 is used.
		/// </summary>
		public string QueryStringpageno;
		/// <summary>
		/// Takes precedence over Formkeyword when both are set (see Load).
		/// </summary>
		public string QueryStringkeyword;
		/// <summary>
		/// Used only when QueryStringkeyword is null. Its values are joined with commas, so
		/// {"a","b"} becomes the keyword "a,b".
		/// </summary>
		public string[] Formkeyword;
		/// <summary>
		/// The keyword as requested, before trimming. It is used in URLs and in the search-mode
		/// title and meta text. The trimmed copy is _keyword.
		/// </summary>
		private string _requestkeyword;
		/// <summary>
		/// "application.config" is appended to this value directly, so it needs a trailing
		/// directory separator.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix for the sc.ashx, s.ashx and sp.ashx links built by GetBaseUrl, DataRow2 and
		/// DataRow11. An empty value gives relative links.
		/// </summary>
		private string _directoryPath;
		/// <summary>
		/// Set by the two Generate methods before Load runs. It switches GetUrl between file names
		/// and sc.ashx query strings.
		/// </summary>
		private bool _isStaticMode;
		/// <summary>
		/// Appended to every name GetUrl builds in static mode, for example ".html".
		/// </summary>
		private string _generateFileExtension;
		
		/// <summary>
		/// Only stores the two paths. No request, config or database access happens until a
		/// Generate method is called.
		/// </summary>
		public sc(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}
		
		/// <summary>
		/// Runs only if Dispose was never called. It releases the paging object the same way
		/// Dispose does.
		/// </summary>
		~sc()
		{
			this.Dispose(false);
		}
		
		/// <summary>
		/// isDisposing is not consulted, so both paths do the same thing. _dataPaging1 is normally
		/// already null here, because DataPaging1 disposes it at its end.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			// Once the paging object is released there is nothing left for the finalizer to do.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Active mode: pager links come out as relative "sc.ashx?..." query strings.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			this.Load();
			return Result;
		}
		
		/// <summary>
		/// Load runs before GetUrl(null, null) so that _requestkeyword is set when the file name is
		/// built. For example, cid "12", pageno "3", no keyword and extension ".html" give
		/// "sccid12pageno3.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			this.Load();
			fileName = GetUrl(null, null);
			return Result;
		}
		
		/// <summary>
		/// If neither keyword source is set, _requestkeyword keeps any value left by an earlier
		/// render on this instance, because the field is never cleared.
		/// </summary>
		private void Load()
		{
			if (QueryStringkeyword != null)
			{
				_requestkeyword = QueryStringkeyword;
			}
			else if (Formkeyword != null)
			{
				_requestkeyword = string.Join(",", Formkeyword);
			}
			// _Url must be ready before Control1 and DataRow2, because Control4 builds the login
			// back-link from it. A null key means no parameter is left out.
			_Url = GetBaseUrl(null);
			StringBuilder result = this.Result;
			// Clears the output of an earlier render on this instance.
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// Control1 has to run before DataRow2: it sets _keyword and _isSearch, and it fills
			// the application-level server addresses that the page links use.
			this.Control1(result);
			result.Append("\r\n");
			this.DataRow2(result);
		}
		
		/// <summary>
		/// Builds "&lt;dir&gt;sc.ashx?" followed by each non-empty parameter except the one named
		/// by key. It ends with '&amp;' when anything was added, so a caller can append one more
		/// parameter. Example: cid "5", pageno "2", keyword "x y", key null gives
		/// "&lt;dir&gt;sc.ashx?cid=5&amp;pageno=2&amp;keyword=x+y&amp;". With nothing set it gives
		/// "&lt;dir&gt;sc.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl = _directoryPath + "sc.ashx?";
			// isFirst stays true until a parameter is written. It decides whether the next
			// parameter needs a leading '&'.
			bool isFirst = true;
			if (key != "cid" && !string.IsNullOrEmpty(QueryStringcid))
			{
				isFirst = false;
				baseUrl += "cid=" + QueryStringcid;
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
			// Only the keyword is URL-encoded. cid and pageno are inserted exactly as received.
			if (key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
			{
				
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					baseUrl += "&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			// The trailing '&' is added only after at least one parameter, so an empty query stays
			// "sc.ashx?".
			if (!isFirst)
			{
				baseUrl += "&";
			}
			return baseUrl;
		}
		
		/// <summary>
		/// Builds a link to this page with value substituted for the parameter named key. The other
		/// parameters are carried over from the current request. In static mode the parts are
		/// joined without separators and the extension is added. Otherwise it gives a relative
		/// "sc.ashx?" query with no trailing '&amp;'. Example with cid "5" and keyword "abc":
		/// GetUrl("pageno","4") gives "sc.ashx?cid=5&amp;pageno=4&amp;keyword=abc", or
		/// "sccid5pageno4keywordabc" plus the extension in static mode.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string url;
			// The static branch returns early, so the query-string code below runs only in active
			// mode.
			if (_isStaticMode)
			{
				url = "sc";
				if (key == "cid")
				{
					url += "cid" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringcid))
				{
					url += "cid" + QueryStringcid;
				}
				if (key == "pageno")
				{
					url += "pageno" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringpageno))
				{
					url += "pageno" + QueryStringpageno;
				}
				if (key == "keyword")
				{
					url += "keyword" + System.Web.HttpUtility.UrlEncode(value);
				}
				else if (!string.IsNullOrEmpty(_requestkeyword))
				{
					url += "keyword" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
				url += _generateFileExtension;
				return url;
			}
			// Unlike GetBaseUrl, this has no _directoryPath prefix, so pager links resolve against
			// the current page's directory.
			url = "sc.ashx?";
			bool isFirst = true;
			if (key == "cid")
			{
				isFirst = false;
				url += "cid=" + value;
			}
			else if (!string.IsNullOrEmpty(QueryStringcid))
			{
				isFirst = false;
				url += "cid=" + QueryStringcid;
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
			else if (!string.IsNullOrEmpty(_requestkeyword))
			{
				if (isFirst)
				{
					isFirst = false;
					url += "keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url += "&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			return url;
		}
		
		/// <summary>
		/// Runs the site-open check and application setup (Control2), then cookie relogin
		/// (Control3), then normalizes the keyword. _isSearch is cleared when the keyword is null
		/// or only whitespace. Otherwise it keeps its current value, which is true on a fresh
		/// instance.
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
			// _keyword is the trimmed copy. Search results, highlighting, the form value and the
			// menu use it, while titles and meta tags use the untrimmed _requestkeyword.
			_keyword = _requestkeyword;
			if (_keyword != null)
			{
				_keyword = _keyword.Trim();
				if (_keyword == "")
				{
					_isSearch = false;
					return;
				}
			}
			else
			{
				_isSearch = false;
			}
		}
		
		/// <summary>
		/// The block after DataRow1 runs only while the application value "htiebaurl" is missing.
		/// That value is written last, so it marks the setup as done. If anything throws first, the
		/// setup is attempted again on the next request.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			result.Append("\r\n");
			this.DataRow1(result);
			result.Append("\r\n");
			if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
			{
				string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				if (url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				// The config must contain adminserver, userserver and advertisementserver elements
				// with the attributes read below. GetElementsByTagName(...)[0] gives null
				// otherwise, and reading its Attributes then throws.
				XmlDocument xmlDocument = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
				// The server URL, key and vector are loaded together, guarded by the "serverurl"
				// entry. nextclienturl has its own guard, so each value is written at most once
				// until the application restarts.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = url;
						}
						else if (serverUrl[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://") + 3);
							// A leading '/' means a server-relative path: the scheme and host of
							// this page come before it.
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
						{
							serverUrl = url + serverUrl;
						}
						System.Web.HttpContext.Current.Application["adminserverurl"] = serverUrl;
						System.Web.HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
				}
				// These user-server values are needed later: Control3 uses the URL, key and vector
				// for relogin, and Control4 builds the account links from the URL.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = url;
						}
						else if (serverUrl[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
						{
							serverUrl = url + serverUrl;
						}
						System.Web.HttpContext.Current.Application["userserverurl"] = serverUrl;
						System.Web.HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["nextclienturl"].Value;
				}
				// Only the address is stored for the advertisement server. Control5 appends
				// "listadvertisement.ashx" to it.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string serverUrl = xmlDocument.GetElementsByTagName("advertisementserver")[0].Attributes["serverurl"].Value;
					if (serverUrl == "")
					{
						serverUrl = url;
					}
					else if (serverUrl[0] == '/')
					{
						string hostPart = url.Substring(url.IndexOf("://") + 3);
						serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
					}
					else if (serverUrl.IndexOf("://") < 0)
					{
						serverUrl = url + serverUrl;
					}
					System.Web.HttpContext.Current.Application["advertisementserverurl"] = serverUrl;
				}
				// Written last so that the whole setup counts as done only after every server
				// address has been stored.
				System.Web.HttpContext.Current.Application["htiebaurl"] = url;
			}
		}
		
		/// <summary>
		/// Loads the site settings. When IsOpened is false, it writes the close reason and calls
		/// Response.End, which in ASP.NET aborts the request, so the rest of the page is not
		/// rendered. _dataRow1 is released afterwards.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow1 != null)
			{
				result.Append("\r\n");
				if (!Convert.ToBool(_dataRow1["IsOpened"]))
				{
					result.Append("\r\n<p>\r\n");
					result.Append(System.Web.HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
					System.Web.HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				_dataRow1 = null;
			}
		}
		
		/// <summary>
		/// Restores a login when the session has no account id but the "userserveraccount" cookie
		/// has "data". It runs after Control2 because it needs the user-server key, vector and URL
		/// from application state.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null && LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data") != null)
			{
				try
				{
					// The cookie data is decrypted, the current time is appended after a comma,
					// and the result is encrypted again. It is sent to the user server's relogin
					// action with a 10000 ms timeout.
					string accountData = Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"));
					string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"), true);
					string reply = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
					// A non-empty reply must be an integer account id, because int.Parse throws
					// otherwise and the catch then clears the cookie. The account name is the
					// first comma-separated field of the decrypted data.
					if (reply != "")
					{
						System.Web.HttpContext.Current.Session["userserveraccountid"] = int.Parse(reply);
						System.Web.HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[]
						{
							','
						}, StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else
					{
						// Sends an empty cookie with the same name and the application path,
						// replacing the stored data. This happens when the server rejects the
						// relogin.
						HttpCookie httpCookie = new HttpCookie("userserveraccount");
						httpCookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
						httpCookie.Expires = System.DateTime.Now.AddDays(1.0);
						httpCookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(httpCookie);
					}
				}
				catch
				{
					// Any failure, whether in decryption, the HTTP call or parsing the reply,
					// resets the cookie the same way.
					HttpCookie httpCookie = new HttpCookie("userserveraccount");
					httpCookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
					httpCookie.Expires = System.DateTime.Now.AddDays(1.0);
					httpCookie.HttpOnly = true;
					System.Web.HttpContext.Current.Response.Cookies.Add(httpCookie);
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
		/// Writes the whole document for the city chosen by QueryStringcid. When GetCity returns
		/// null, it redirects to s.ashx instead. Response.Redirect(url) ends the response, so
		/// nothing more is rendered.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = LordaTor.SearchEngine.BLL.Utility.GetCity((short)int.Parse(QueryStringcid));
			if (_dataRow2 != null)
			{
				result.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
				result.Append("\r\n<html>\r\n<head>\r\n");
				// Exactly one of the two head blocks runs. Browse mode writes the city name with
				// the site name, keywords and description. Search mode also puts the HTML-encoded
				// requested keyword into the title, keywords and description.
				if (!_isSearch)
				{
					result.Append("\r\n<title>");
					result.Append(_dataRow2["Name"].ToString());
					result.Append(" - ");
					this.DataRow3(result);
					result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
					result.Append(_dataRow2["Name"].ToString());
					result.Append(",");
					this.DataRow4(result);
					result.Append("\"/>\r\n<meta name=\"description\" content=\"");
					result.Append(_dataRow2["Name"].ToString());
					result.Append(" - ");
					this.DataRow5(result);
					result.Append("\"/>\r\n");
				}
				result.Append("\r\n");
				if (_isSearch)
				{
					result.Append("\r\n<title>");
					result.Append(_dataRow2["Name"].ToString());
					result.Append(this.HtmlEncode4());
					result.Append(" - ");
					this.DataRow6(result);
					result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
					result.Append(_dataRow2["Name"].ToString());
					result.Append(",");
					result.Append(this.HtmlEncode6());
					result.Append(",");
					this.DataRow7(result);
					result.Append("\"/>\r\n<meta name=\"description\" content=\"");
					result.Append(_dataRow2["Name"].ToString());
					result.Append(this.HtmlEncode8());
					result.Append(" - ");
					this.DataRow8(result);
					result.Append("\"/>\r\n");
				}
				// DataRow2 writes the rest of the head and opens the body, then Control4 adds the
				// user bar first.
				result.Append("\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<meta http-equiv=\"pragma\" content=\"no-cache\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/search.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n");
				this.Control4(result);
				result.Append("\r\n<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"s.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
				this.DataRow9(result);
				result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n");
				this.DataRow10(result);
				// The form posts back to this page with only cid in its URL. The typed keyword
				// therefore arrives through Formkeyword, and paging restarts without pageno.
				result.Append("\r\n<form name=\"search\" method=\"post\" action=\"sc.ashx?cid=");
				result.Append(QueryStringcid);
				result.Append("\">\r\n<input name=\"keyword\" value=\"");
				// _keyword is null when nothing was requested. HtmlEncode then returns null and
				// the value attribute stays empty.
				result.Append(System.Web.HttpUtility.HtmlEncode(_keyword));
				result.Append("\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"><button type=\"submit\">搜索");
				result.Append(_dataRow2["Name"].ToString());
				result.Append("</button>");
				// Search mode adds a link to the same city without the keyword, which goes back to
				// browse mode.
				if (_isSearch)
				{
					result.Append("&nbsp;<a href=\"sc.ashx?cid=");
					result.Append(QueryStringcid);
					result.Append("\" target=\"_self\">浏览所有</a>");
				}
				result.Append("\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n<div class=\"region\">\r\n<table cellpadding=\"0\">\r\n<tr><th>");
				// Breadcrumb root link. With keyword "a b" it is
				// "<dir>s.ashx?keyword=a+b&pageno=1", and without a keyword it is
				// "<dir>s.ashx?pageno=1". UrlEncode(null) returns null, so IsNullOrEmpty skips the
				// keyword.
				bool isFirst = true;
				_pageUrl1 = _directoryPath;
				_pageUrl1 += "s.ashx";
				if (!string.IsNullOrEmpty(System.Web.HttpUtility.UrlEncode(_keyword)))
				{
					isFirst = false;
					_pageUrl1 += "?keyword=" + System.Web.HttpUtility.UrlEncode(_keyword);
				}
				if (isFirst)
				{
					isFirst = false;
					_pageUrl1 += "?pageno=1";
				}
				else
				{
					_pageUrl1 += "&pageno=1";
				}
				result.Append("<a href=\"");
				result.Append(_pageUrl1);
				result.Append("\">全部地区</a>");
				result.Append(" &gt; ");
				this.DataRow11(result);
				result.Append(" &gt; ");
				result.Append(_dataRow2["Name"].ToString());
				result.Append("</th></tr>\r\n</table>\r\n</div>\r\n\r\n");
				// The order is results (with ads and pager), then hot keywords, then footer.
				// DataPaging1 reads _dataRow2["ID"], so _dataRow2 must still be set here.
				this.DataPaging1(result);
				result.Append("\r\n\r\n");
				this.DataTable1(result);
				result.Append("\r\n\r\n");
				this.Control6(result);
				result.Append("\r\n</body>\r\n</html>");
				_dataRow2 = null;
				return;
			}
			result.Append("\r\n");
			System.Web.HttpContext.Current.Response.Redirect("s.ashx");
			result.Append("\r\n");
		}
		
		/// <summary>
		/// DataRow3 through DataRow8 each load the settings again and append one HTML-encoded
		/// column. They release their row once it is read. A null settings result adds nothing.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			_dataRow3 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow3 != null)
			{
				result.Append(this.HtmlEncode1());
				_dataRow3 = null;
			}
		}
		
		private string HtmlEncode1()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow3["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private void DataRow4(StringBuilder result)
		{
			_dataRow4 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow4 != null)
			{
				result.Append(this.HtmlEncode2());
				_dataRow4 = null;
			}
		}
		
		private string HtmlEncode2()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow4["Keywords"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private void DataRow5(StringBuilder result)
		{
			_dataRow5 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow5 != null)
			{
				result.Append(this.HtmlEncode3());
				_dataRow5 = null;
			}
		}
		
		private string HtmlEncode3()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow5["Description"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		/// <summary>
		/// HtmlEncode4, HtmlEncode6 and HtmlEncode8 all encode the untrimmed _requestkeyword and
		/// give the same string. StringBuilder.Append(null) adds nothing, so a null keyword gives
		/// "".
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private void DataRow6(StringBuilder result)
		{
			_dataRow6 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow6 != null)
			{
				result.Append(this.HtmlEncode5());
				_dataRow6 = null;
			}
		}
		
		private string HtmlEncode5()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow6["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private string HtmlEncode6()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private void DataRow7(StringBuilder result)
		{
			_dataRow7 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow7 != null)
			{
				result.Append(this.HtmlEncode7());
				_dataRow7 = null;
			}
		}
		
		private string HtmlEncode7()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow7["Keywords"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private string HtmlEncode8()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private void DataRow8(StringBuilder result)
		{
			_dataRow8 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow8 != null)
			{
				result.Append(this.HtmlEncode9());
				_dataRow8 = null;
			}
		}
		
		private string HtmlEncode9()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow8["Description"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		/// <summary>
		/// Writes the user bar. Anonymous users get register and login links. Logged-in users get
		/// their name, the user page, management (when "enablemanageboardids" is in session),
		/// change password and exit. Every user-server link carries backurl so the server can
		/// return to this page.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			if (_backUrl == null)
			{
				_backUrl = System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[]
				{
					'?'
				}).TrimEnd(new char[]
				{
					'&'
				}));
			}
			result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
			// The two checks are separate, so relogin in Control3 during this same render already
			// decides which set of links appears.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("\r\n<li><a href=\"");
				result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
				result.Append("registeraccount.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			result.Append("\r\n");
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
			{
				result.Append("\r\n<li class=\"username\"><a href=\"");
				result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccount.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\"><strong>");
				result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname"));
				result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
				result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountid"));
				result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				if (LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids") != null)
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\"");
				result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccountpassword.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?_action=exit&backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>");
		}
		
		/// <summary>
		/// Supplies the logo's alt text: the HTML-encoded SiteName setting.
		/// </summary>
		private void DataRow9(StringBuilder result)
		{
			_dataRow9 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow9 != null)
			{
				result.Append(this.HtmlEncode10());
				_dataRow9 = null;
			}
		}
		
		private string HtmlEncode10()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow9["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		/// <summary>
		/// Writes the Menu setting, with "{$keyword}" replaced by the HTML-encoded trimmed keyword
		/// and "{$urlencodekeyword}" by its URL-encoded form. For "a&amp;b" these are "a&amp;amp;b"
		/// and "a%26b". An empty Menu writes only line breaks.
		/// </summary>
		private void DataRow10(StringBuilder result)
		{
			_dataRow10 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow10 != null)
			{
				result.Append("\r\n");
				if (_dataRow10["Menu"].ToString() != "")
				{
					result.Append("\r\n<div>\r\n");
					result.Append(_dataRow10["Menu"].ToString().Replace("{$keyword}", System.Web.HttpUtility.HtmlEncode(_keyword)).Replace("{$urlencodekeyword}", System.Web.HttpUtility.UrlEncode(_keyword)));
					result.Append("\r\n</div>\r\n");
				}
				result.Append("\r\n");
				_dataRow10 = null;
			}
		}
		
		/// <summary>
		/// Province link for the breadcrumb, looked up through the city's ProvinceID. It gives
		/// "&lt;dir&gt;sp.ashx?pid=&lt;ID&gt;", then "&amp;keyword=..." when there is a keyword,
		/// then pageno=1. With ID 3 and no keyword, that is
		/// "&lt;dir&gt;sp.ashx?pid=3&amp;pageno=1".
		/// </summary>
		private void DataRow11(StringBuilder result)
		{
			_dataRow11 = LordaTor.SearchEngine.BLL.Utility.GetProvince((byte)System.Convert.ToInt32(_dataRow2["ProvinceID"]));
			if (_dataRow11 != null)
			{
				bool isFirst = true;
				_pageUrl2 = _directoryPath;
				_pageUrl2 += "sp.ashx";
				if (!string.IsNullOrEmpty(_dataRow11["ID"].ToString()))
				{
					isFirst = false;
					_pageUrl2 += "?pid=" + _dataRow11["ID"].ToString();
				}
				if (!string.IsNullOrEmpty(System.Web.HttpUtility.UrlEncode(_keyword)))
				{
					if (isFirst)
					{
						isFirst = false;
						_pageUrl2 += "?keyword=" + System.Web.HttpUtility.UrlEncode(_keyword);
					}
					else
					{
						_pageUrl2 += "&keyword=" + System.Web.HttpUtility.UrlEncode(_keyword);
					}
				}
				if (isFirst)
				{
					isFirst = false;
					_pageUrl2 += "?pageno=1";
				}
				else
				{
					_pageUrl2 += "&pageno=1";
				}
				result.Append("<a href=\"");
				result.Append(_pageUrl2);
				result.Append("\">");
				result.Append(_dataRow11["Name"].ToString());
				result.Append("</a>");
				_dataRow11 = null;
			}
		}
		
		/// <summary>
		/// Fetches one page of results for this city and the trimmed keyword, 10 rows per page, on
		/// the requested page (default 1). Ads and the pager appear only when RowsCount is above
		/// zero. Otherwise a "not found" tip is written.
		/// </summary>
		private void DataPaging1(StringBuilder result)
		{
			_dataPaging1 = LordaTor.SearchEngine.BLL.Utility.GetInfoPaging((short)System.Convert.ToInt32(_dataRow2["ID"]), _keyword, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
			_dataPaging1Order = "TopNumber asc,CreateDate desc,ID desc";
			if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
			{
				result.Append("\r\n");
				// Up to 5 ads are requested, using the same trimmed keyword as the search.
				_control5Count = 5;
				_control5Keyword = _keyword;
				this.Control5(result);
				result.Append("\r\n<div class=\"datalist\">\r\n");
				_dataPaging1Rows1RowIndex = 0;
				// Each row of the current page is rendered by DataPaging1Rows1Row1, which reads
				// the row at _dataPaging1Rows1RowIndex.
				while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
				{
					this.DataPaging1Rows1Row1(result);
					_dataPaging1Rows1RowIndex++;
				}
				result.Append("\r\n");
				// A page with fewer than 10 rows gets an extra line break before the pager.
				if (_dataPaging1.Value.Rows.Count < 10)
				{
					result.Append("<br/>");
				}
				result.Append("\r\n<div class=\"pager\">\r\n");
				this.DataPaging1PagingNo1(result);
				result.Append("\r\n");
				// The two result-count spans are mutually exclusive. The offset variant is used
				// only when page links sit beside it.
				if (_dataPaging1.PageCount > 1)
				{
					result.Append("<span class=\"nums\" style=\"margin-left: 120px;\">找到相关结果约");
					result.Append(_dataPaging1.RowsCount.ToString());
					result.Append("个</span>");
				}
				result.Append("\r\n");
				if (_dataPaging1.PageCount <= 1)
				{
					result.Append("<span class=\"nums\">找到相关结果约");
					result.Append(_dataPaging1.RowsCount.ToString());
					result.Append("个</span>");
				}
				result.Append("\r\n</div>\r\n</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				// _choose1IsBreak makes these two blocks act as one choice where the first match
				// wins. Browse mode gets the generic message, and search mode gets the message
				// that quotes the HTML-encoded keyword.
				result.Append("\r\n<div class=\"tip\">\r\n");
				_choose1IsBreak = false;
				result.Append("\r\n");
				if (!_choose1IsBreak && !_isSearch)
				{
					_choose1IsBreak = true;
					result.Append("抱歉，没有找到相关的网页。");
				}
				result.Append("\r\n");
				if (!_choose1IsBreak)
				{
					result.Append("抱歉，没有找到与<span style=\"font-family: 宋体;\">“</span><em>");
					result.Append(System.Web.HttpUtility.HtmlEncode(_keyword));
					result.Append("</em><span style=\"font-family: 宋体;\">”</span>相关的网页。");
				}
				result.Append("\r\n");
				result.Append("\r\n</div>\r\n");
			}
			// Disposed and nulled here so Dispose later finds nothing left to release.
			if (_dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}
		
		/// <summary>
		/// Requests the ad markup with a 1000 ms timeout and inserts it unchanged. A reply of 30
		/// characters or fewer counts as no ads. Any exception is swallowed, so a failing ad server
		/// only leaves line breaks in the page.
		/// </summary>
		private void Control5(StringBuilder result)
		{
			try
			{
				result.Append("\r\n");
				string advertisementList = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?count=" + _control5Count + "&keyword=" + System.Web.HttpUtility.UrlEncode(_control5Keyword), 1000, System.Text.Encoding.UTF8);
				if (advertisementList.Length > 30)
				{
					result.Append("<div id=\"advertisementlist\">");
					result.Append("<span style=\"line-height:24px;margin:0px 0px 4px;\"><a href=\"#about\" target=\"_self\"><font color=\"#666666\">推广链接</font></a></span>");
					result.Append(advertisementList);
					result.Append("</div>");
				}
				result.Append("\r\n");
			}
			catch (System.Exception)
			{
			}
		}
		
		/// <summary>
		/// Writes one result block. The title and content go through Text.HighlightSubstring with
		/// the trimmed keyword. Additional and Author are HTML-encoded. Links pass through
		/// GetLinkUrl and HtmlAttributeEncode. The green line shows the host from GetShortUrl and
		/// the creation date.
		/// </summary>
		private void DataPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td>\r\n<span class=\"title\"><a href=\"");
			result.Append(System.Web.HttpUtility.HtmlAttributeEncode(this.GetLinkUrl(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LinkUrl"].ToString())));
			result.Append("\" class=\"bluelink\" target=\"_blank\">");
			result.Append(Text.HighlightSubstring(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString(), _keyword, 64, ""));
			result.Append("</a></span><br/>\r\n");
			if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
			{
				result.Append("<img src=\"");
				result.Append(System.Web.HttpUtility.HtmlAttributeEncode(this.GetLinkUrl(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString())));
				result.Append("\" class=\"icon\"/><br/>");
			}
			result.Append("\r\n");
			if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Content"].ToString() != "")
			{
				result.Append("<div class=\"content\">");
				result.Append(Text.HighlightSubstring(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Content"].ToString(), _keyword, 254, "..."));
				result.Append("</div>");
			}
			result.Append("\r\n");
			if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Additional"].ToString() != "")
			{
				result.Append("<div class=\"additional\">");
				result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Additional"].ToString()));
				result.Append("</div>");
			}
			result.Append("\r\n");
			if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString() != "")
			{
				result.Append("来源：");
				result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("<br/>");
			}
			result.Append("\r\n<font class=\"green\">");
			result.Append(System.Web.HttpUtility.HtmlEncode(this.GetShortUrl(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LinkUrl"].ToString())));
			result.Append(" ");
			// The date prints as year-month-day, with month and day written without leading zeros.
			_dateFormat1 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
			if (_dateFormat1 != null)
			{
				result.Append(_dateFormat1.GetYear(4));
				result.Append("-");
				result.Append(_dateFormat1.Value.Month.ToString());
				result.Append("-");
				result.Append(_dateFormat1.Value.Day.ToString());
			}
			result.Append("</font>\r\n</td>\r\n</tr>\r\n</table><br/>\r\n");
		}
		
		/// <summary>
		/// A string that parses as an absolute URI with a scheme other than http or https becomes
		/// "", so "javascript:x" gives "". Relative or unparsable strings come back unchanged. The
		/// untrimmed input is returned, not the trimmed copy.
		/// </summary>
		private string GetLinkUrl(string url)
		{
			Uri uri;
			if (Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
			{
				return "";
			}
			return url;
		}
		
		/// <summary>
		/// Picks a window of at most 10 page numbers. With PageCount 30: page 3 gives 1–10, page 12
		/// gives 7–16 (since 12+4 &lt; 30), and page 28 gives 21–30. With 10 pages or fewer, all
		/// pages are listed. Links come from GetUrl, so they are files in static mode.
		/// </summary>
		private void DataPaging1PagingNo1(StringBuilder result)
		{
			if (_dataPaging1.PageCount > 10)
			{
				if (_dataPaging1.PageNo > 6)
				{
					if (_dataPaging1.PageNo + 4 < _dataPaging1.PageCount)
					{
						_dataPaging1PagingNo1BeginNo = _dataPaging1.PageNo - 5;
						_dataPaging1PagingNo1EndNo = _dataPaging1PagingNo1BeginNo + 9;
					}
					else
					{
						_dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
						_dataPaging1PagingNo1BeginNo = _dataPaging1PagingNo1EndNo - 9;
					}
				}
				else
				{
					_dataPaging1PagingNo1BeginNo = 1;
					_dataPaging1PagingNo1EndNo = 10;
				}
			}
			else
			{
				_dataPaging1PagingNo1BeginNo = 1;
				_dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
			}
			if (_dataPaging1.PageCount > 1)
			{
				result.Append("\r\n");
				// The first/previous and next/last links appear only when there are more than 10
				// pages. They are also hidden on the first and last page respectively.
				if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", "1"));
					result.Append("\"><font>首页</font></a> <a href=\"");
					result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
					result.Append("\"><font>上一页</font></a> ");
				}
				result.Append("\r\n");
				_dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
				while (_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPaging1PagingNo1PL1No.ToString()));
					result.Append("\">[");
					result.Append(_dataPaging1PagingNo1PL1No.ToString());
					result.Append("]</a> ");
					_dataPaging1PagingNo1PL1No++;
				}
				// The current page number is written as plain text. The loops before and after
				// link the other numbers in the window.
				result.Append(_dataPaging1.PageNo.ToString());
				result.Append(" ");
				_dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
				while (_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPaging1PagingNo1PR1No.ToString()));
					result.Append("\">[");
					result.Append(_dataPaging1PagingNo1PR1No.ToString());
					result.Append("]</a> ");
					_dataPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");
				if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
					result.Append("\"><font>下一页</font></a> <a href=\"");
					result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
					result.Append("\"><font>尾页</font></a>");
				}
				result.Append("\r\n");
			}
		}
		
		/// <summary>
		/// Lists hot keywords related to the trimmed keyword, five cells per table row. _dataTable1
		/// is released afterwards.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			_dataTable1 = LordaTor.SearchEngine.BLL.Utility.GetHotKeywordTop(_keyword);
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n<div class=\"keywords\">\r\n<table cellpadding=\"0\">\r\n");
				_dataTable1Rows1RowIndex = 0;
				while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
				{
					result.Append("\r\n<tr>");
					// The inner loop stops at the end of the table, so 12 keywords give rows of 5,
					// 5 and 2.
					int endIndex = _dataTable1Rows1RowIndex + 5;
					if (endIndex > _dataTable1.Rows.Count)
					{
						endIndex = _dataTable1.Rows.Count;
					}
					while (_dataTable1Rows1RowIndex < endIndex)
					{
						this.DataTable1Rows1Row1(result);
						_dataTable1Rows1RowIndex++;
					}
					result.Append("</tr>\r\n");
				}
				result.Append("\r\n</table>\r\n</div>\r\n");
			}
			_dataTable1 = null;
		}
		
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			// The "hot searches" header cell is written only before the first keyword and spans
			// the following rows.
			if (_dataTable1Rows1RowIndex + 1 == 1)
			{
				result.Append("<th class=\"tt\" rowspan=\"20\">热门搜索</th>");
			}
			// Each keyword links to this city with that keyword, dropping pageno. The Title is
			// URL-encoded for the link and HTML-encoded for the text.
			result.Append("<th><a href=\"sc.ashx?cid=");
			result.Append(QueryStringcid);
			result.Append("&keyword=");
			result.Append(this.UrlEncode1());
			result.Append("\">");
			result.Append(this.HtmlEncode11());
			result.Append("</a></th><td></td>");
		}
		
		private string UrlEncode1()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.UrlEncode(stringBuilder.ToString());
		}
		
		private string HtmlEncode11()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		private void Control6(StringBuilder result)
		{
			this.DataRow12(result);
		}
		
		private void DataRow12(StringBuilder result)
		{
			_dataRow12 = LordaTor.SearchEngine.BLL.Utility.GetSetting();
			if (_dataRow12 != null)
			{
				result.Append("\r\n<div id=\"footer\">\r\n<a name=\"about\"></a>\r\n<p>");
				result.Append(_dataRow12["Copyright"].ToString());
				result.Append("&nbsp;");
				if (_dataRow12["ICP"].ToString() != "")
				{
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
					result.Append(this.HtmlEncode12());
					result.Append("</a>&nbsp;");
				}
				result.Append(_dataRow12["About"].ToString());
				result.Append("</p>\r\n<p>");
				result.Append(_dataRow12["TrackingCodes"].ToString());
				result.Append("</p>\r\n</div>\r\n");
				_dataRow12 = null;
			}
		}
		
		private string HtmlEncode12()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(_dataRow12["ICP"].ToString());
			return System.Web.HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		
		/// <summary>
		/// Starts true. Control1 clears it when there is no usable keyword, and nothing in this
		/// class sets it back.
		/// </summary>
		private bool _isSearch = true;
		/// <summary>
		/// Search URL without a directory prefix, set in Load. It is read only when Control4 builds
		/// _backUrl.
		/// </summary>
		private string _Url;
		/// <summary>
		/// _dataRow1 through _dataRow12 each hold a row only inside the method that loads it. Each
		/// is set back to null after use.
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
		private string _pageUrl1;
		private DataRow _dataRow11;
		private string _pageUrl2;
		/// <summary>
		/// Not null only while DataPaging1 runs. Dispose releases it if a render stopped partway.
		/// </summary>
		private DataPaging _dataPaging1;
		private string _dataPaging1Order;
		private int _control5Count;
		private string _control5Keyword;
		private int _dataPaging1Rows1RowIndex;
		/// <summary>
		/// Nullable because Convert.ToDateTime's result is checked for null before the date is
		/// written.
		/// </summary>
		private DateTime? _dateFormat1;
		/// <summary>
		/// Bounds of the page-number window computed in DataPaging1PagingNo1. PL1No and PR1No are
		/// the counters for the links before and after the current page.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		private int _dataPaging1PagingNo1EndNo;
		private int _dataPaging1PagingNo1PL1No;
		private int _dataPaging1PagingNo1PR1No;
		private bool _choose1IsBreak;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;
		private DataRow _dataRow12;
		/// <summary>
		/// Computed once per instance by Control4, so later renders on the same object reuse the
		/// first value.
		/// </summary>
		private string _backUrl;
		/// <summary>
		/// The trimmed keyword set by Control1. It is null when nothing was requested.
		/// </summary>
		private string _keyword;
	}
}
