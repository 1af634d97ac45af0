/*
 * Builds one HTML page of forum search results for a keyword, appending everything into the shared
 * Result builder. Load is the only path through the class and runs the steps in a fixed order.
 * First it caches server addresses from application.config into application state, then restores a
 * login from a cookie into session state. After that it writes the header, the search form, a page
 * of matching replies with a pager, and the footer. For each result row, DataRow8 through
 * DataRow11 set permission fields that DataPaging1Rows1Row1 reads afterwards to decide whether the
 * reply text is shown. GenerateActivePage and GenerateStaticPage differ only in how GetUrl formats
 * the pager links.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.IO;
using System.Xml;

using LordaTor;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
	/// <summary>
	/// Holds the paging result and the topic and board tables it fetches while rendering, so it
	/// implements the dispose pattern to release whichever of them are still held.
	/// </summary>
	public class searchallreply : IDisposable
	{
		/// <summary>
		/// Load empties this builder before rendering, so each call to GenerateActivePage or
		/// GenerateStaticPage returns the same instance holding only the newest page.
		/// </summary>
		public StringBuilder Result = new StringBuilder(10564);
		/// <summary>
		/// Raw page-number text. DataPaging1 parses it with int.Parse and uses page 1 when it is
		/// null; GetBaseUrl and GetUrl copy it into links unchanged.
		/// </summary>
		public string QueryStringpageno;
		/// <summary>
		/// Takes precedence over Formkeyword when both are set.
		/// </summary>
		public string QueryStringkeyword;
		/// <summary>
		/// Form values are joined with commas, so {"a", "b"} becomes the keyword "a,b".
		/// </summary>
		public string[] Formkeyword;
		/// <summary>
		/// Untrimmed keyword. It is used in URLs, the title and meta tags, the advertisement query
		/// and the no-result message, while _keyword holds the trimmed form used for searching and
		/// highlighting.
		/// </summary>
		private string _requestkeyword;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Chosen by the Generate method that was called; GetUrl uses it to pick between file-name
		/// links and query-string links.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Base URL with the current parameters, ending in '?' or '&amp;'. Control4 turns it into
		/// the back URL.
		/// </summary>
		private string _Url;
		private DataRow _dataRow1;
		private DataRow _dataRow2;
		/// <summary>
		/// Control5 renders three radio buttons in mode 1 and a fourth, board-scoped one in mode 2.
		/// _control5Type picks the form action and which radio button is checked.
		/// </summary>
		private int _control5Mode;
		private int _control5Type;
		private string _control5Keyword;
		private int _control5BoardID;
		private DataRow _dataRow3;
		private DataPaging _dataPaging1;
		private string _dataPaging1Order;
		private DataRow _dataRow4;
		private int _control6Count;
		private string _control6Keyword;
		/// <summary>
		/// Index of the row being rendered in _dataPaging1.Value. DataRow5, DataRow6, DataRow7 and
		/// DataRow12 all read the current row through it.
		/// </summary>
		private int _dataPaging1Rows1RowIndex;
		private DataRow _dataRow5;
		private DataRow _dataRow6;
		private DataRow _dataRow7;
		/// <summary>
		/// Topic ID that DataPaging1Rows1Row1 hands to Control7 and DataRow8.
		/// </summary>
		private int _control7TopicID;
		private DataRow _dataRow8;
		private DataRow _dataRow9;
		private DataRow _dataRow10;
		private DataRow _dataRow11;
		/// <summary>
		/// Each of these flags mimics a choose block. The first branch whose condition holds sets
		/// it, so later branches in the same block are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private bool _choose2IsBreak;
		private DataRow _dataRow12;
		/// <summary>
		/// Nullable because LordaTor.Convert.ToDateTime can yield null. The date text is written
		/// only when a value is present.
		/// </summary>
		private DateTime? _dateFormat1;
		/// <summary>
		/// Lower and upper page numbers of the pager window, computed in DataPaging1PagingNo1.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		private int _dataPaging1PagingNo1EndNo;
		/// <summary>
		/// Loop cursors for the page links left and right of the current page.
		/// </summary>
		private int _dataPaging1PagingNo1PL1No;
		private int _dataPaging1PagingNo1PR1No;
		private DataRow _dataRow13;
		private DataRow _dataRow14;
		private string _backUrl;
		private string _keyword;
		/// <summary>
		/// Tick counts taken around the search query. Their difference is shown in seconds.
		/// </summary>
		private long _beginTicks;
		private long _endTicks;
		/// <summary>
		/// Per-row visibility flags. They are reset at the start of each row, set by DataRow9,
		/// DataRow10 and DataRow11, and read when the row content is chosen.
		/// </summary>
		private bool _isReplyOpened;
		private bool _isBoardMember;
		private bool _isBoardManager;
		private bool _isDisplayReply;

		public searchallreply(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		/// <summary>
		/// Calls the same cleanup as Dispose, because isDisposing is not consulted there.
		/// </summary>
		~searchallreply()
		{
			Dispose(false);
		}

		/// <summary>
		/// Normal rendering already disposes these objects and sets the fields to null as it goes,
		/// so after a complete Load this finds nothing. It does work only when rendering stopped
		/// partway, for example when an exception or Response.End left a row's table or the paging
		/// result still assigned.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
			if (_dataRow5 != null)
			{
				_dataRow5.Table.Dispose();
				_dataRow5 = null;
			}
			if (_dataRow6 != null)
			{
				_dataRow6.Table.Dispose();
				_dataRow6 = null;
			}
			if (_dataRow7 != null)
			{
				_dataRow7.Table.Dispose();
				_dataRow7 = null;
			}
			if (_dataRow8 != null)
			{
				_dataRow8.Table.Dispose();
				_dataRow8 = null;
			}
			if (_dataRow9 != null)
			{
				_dataRow9.Table.Dispose();
				_dataRow9 = null;
			}
			if (_dataRow12 != null)
			{
				_dataRow12.Table.Dispose();
				_dataRow12 = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}

		/// <summary>
		/// fileName is computed after Load because GetUrl reads _requestkeyword, which Load sets.
		/// For example, page "2", keyword "abc" and extension ".html" give
		/// "searchallreplypageno2keywordabc.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}

		/// <summary>
		/// The order of steps matters. The keyword is resolved first because GetBaseUrl and later
		/// sections read _requestkeyword. Control1 runs before Control2 because Control2 reads the
		/// user-server key, vector and URL that Control1 caches. Control2 runs before Control4
		/// because Control4 reads the session values that Control2 fills.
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
			_Url = GetBaseUrl(null);
			StringBuilder result = Result;
			// Clears any earlier output, so reusing the object does not append a second page.
			if (result .Length > 0)
			{
				result.Remove(0, result.Length);
			}
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n");
			result.Append("\r\n");
			// A missing keyword, or one that trims to nothing, redirects to index.ashx.
			// Response.Redirect(string) ends the response, so nothing after this is sent.
			if (_requestkeyword == null)
			{
				HttpContext.Current.Response.Redirect("index.ashx");
			}
			else
			{
				// For example, "  foo " is searched and highlighted as "foo", while links and the
				// title keep the spaces.
				_keyword = _requestkeyword.Trim();
				if (_keyword == "")
				{
					HttpContext.Current.Response.Redirect("index.ashx");
				}
			}
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n");
DataRow2(result);
result.Append("\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/search.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
Control4(result);
result.Append("\r\n");
_control5Keyword = _keyword;
// Mode 1 with type 3 shows three search choices, checks the reply-search choice, and posts the
// form to searchallreply.ashx.
_control5Mode = 1;
_control5Type = 3;
Control5(result);
result.Append("\r\n<div class=\"datalist\">\r\n");
// Start time is taken just before DataPaging1, so the reported time covers the query and the
// rendering of the result header.
_beginTicks = System.DateTime.Now.Ticks;
result.Append("\r\n");
DataPaging1(result);
result.Append("\r\n</div>\r\n");
Control8(result);
result.Append("\r\n</body>\r\n</html>");
		}

		/// <summary>
		/// Rebuilds the current URL under _directoryPath, leaving out the parameter named by key.
		/// It always ends in '?' or '&amp;' so a caller can append a parameter. For example,
		/// directory "/t/", page "3" and keyword "a b" give
		/// "/t/searchallreply.ashx?pageno=3&amp;keyword=a+b&amp;"; with no parameters the result is
		/// "/t/searchallreply.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string Url = _directoryPath + "searchallreply.ashx?";
			bool isFirst = true;
			if (key != "pageno" && !String.IsNullOrEmpty(QueryStringpageno))
			{
				isFirst = false;
				Url += "pageno=" + QueryStringpageno;
			}
			if (key != "keyword" && !String.IsNullOrEmpty(_requestkeyword))
			{
				if (isFirst)
				{
					isFirst = false;
					Url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					Url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			if (!isFirst)
			{
				Url += "&";
			}
			return Url;
		}

		/// <summary>
		/// Returns a link in which the parameter named by key takes the given value and the other
		/// current parameters keep theirs. In static mode the names and values are concatenated
		/// into a file name with no separators. Otherwise a relative query string is built:
		/// GetUrl("pageno", "4") with keyword "x" gives
		/// "searchallreply.ashx?pageno=4&amp;keyword=x". With no parameters the result is
		/// "searchallreply.ashx?".
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if (_isStaticMode)
			{
				string Url = "searchallreply";
				if (key == "pageno")
				{
					Url += "pageno" + value;
				}
				else if (!String.IsNullOrEmpty(QueryStringpageno))
				{
					Url += "pageno" + QueryStringpageno;
				}
				if (key == "keyword")
				{
					Url += "keyword" + HttpUtility.UrlEncode(value);
				}
				else if (!String.IsNullOrEmpty(_requestkeyword))
				{
					Url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
				}
				Url += _generateFileExtension;
				return Url;
			}
			else
			{
				string Url = "searchallreply.ashx?";
				bool isFirst = true;
				if (key == "pageno")
				{
					isFirst = false;
					Url += "pageno=" + value;
				}
				else if (!String.IsNullOrEmpty(QueryStringpageno))
				{
					isFirst = false;
					Url += "pageno=" + QueryStringpageno;
				}
				if (key == "keyword")
				{
					if (isFirst)
					{
						isFirst = false;
						Url += "keyword=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						Url += "&keyword=" + HttpUtility.UrlEncode(value);
					}
				}
				else if (!String.IsNullOrEmpty(_requestkeyword))
				{
					if (isFirst)
					{
						isFirst = false;
						Url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
					}
					else
					{
						Url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
					}
				}
				return Url;
			}
		}

		/// <summary>
		/// Runs its body only while "htiebaurl" is missing from application state. That key is set
		/// last, so every server entry is resolved on the same pass before later requests skip this
		/// block.
		/// </summary>
		private void Control1(StringBuilder result)
		{
result.Append("\r\n");
DataRow1(result);
result.Append("\r\n");
if (CurrentContext.GetApplication("htiebaurl") == null)
{
string url = HttpContext.Current.Request.Url.AbsoluteUri;
if (url.IndexOf('?') > -1)
{
url = url.Substring(0, url.IndexOf('?'));
}
url = url.Substring(0, url.LastIndexOf('/') + 1);
XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
// The client-URL key is checked apart from the server URL, so an already cached server URL, key
// and vector are kept while only the missing client URL is filled in.
if (CurrentContext.GetApplication("adminservernextclienturl") == null)
{
if (CurrentContext.GetApplication("adminserverurl") == null)
{
string serverURL = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if (serverURL == "")
{
serverURL = url;
}
else if (serverURL[0] == '/')
{
// host is the text after "://"; its part before the first '/' is the host name.
string host = url.Substring(url.IndexOf("://") + 3);
serverURL = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverURL;
}
else if (serverURL.IndexOf("://") < 0)
{
serverURL = url + serverURL;
}
HttpContext.Current.Application["adminserverurl"] = serverURL;
HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
if (CurrentContext.GetApplication("userservernextclienturl") == null)
{
if (CurrentContext.GetApplication("userserverurl") == null)
{
string serverURL = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if (serverURL == "")
{
serverURL = url;
}
else if (serverURL[0] == '/')
{
string host = url.Substring(url.IndexOf("://") + 3);
serverURL = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverURL;
}
else if (serverURL.IndexOf("://") < 0)
{
serverURL = url + serverURL;
}
HttpContext.Current.Application["userserverurl"] = serverURL;
HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
if (CurrentContext.GetApplication("advertisementserverurl") == null)
{
string serverURL = configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
if (serverURL == "")
{
serverURL = url;
}
else if (serverURL[0] == '/')
{
string host = url.Substring(url.IndexOf("://") + 3);
serverURL = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverURL;
}
else if (serverURL.IndexOf("://") < 0)
{
serverURL = url + serverURL;
}
HttpContext.Current.Application["advertisementserverurl"] = serverURL;
}
HttpContext.Current.Application["htiebaurl"] = url;
}
		}

		/// <summary>
		/// When the site setting IsOpened is false, the close reason is HTML-encoded with CRLF
		/// turned into &lt;br/&gt;, appended, and the response is ended, so no search output
		/// follows.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = BLL.Utility.GetSetting();
			if (_dataRow1 != null)
			{
result.Append("\r\n");
if (!LordaTor.Convert.ToBool(_dataRow1["IsOpened"]))
{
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
		/// When the session has no account ID but the account cookie exists, the cookie is
		/// decrypted with the user-server key and vector, the current time is appended, and the
		/// result is re-encrypted and sent to the user server's relogin action. A non-empty reply
		/// is parsed as the account ID. The account name is the first comma-separated field of the
		/// decrypted data.
		/// </summary>
		private void Control2(StringBuilder result)
		{
if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
{
try
{
string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
string reloginResult = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
if (reloginResult != "")
{
HttpContext.Current.Session["userserveraccountid"] = Int32.Parse(reloginResult);
HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0];
}
else
{
HttpCookie cookie = new HttpCookie("userserveraccount");
cookie.Path = HttpContext.Current.Request.ApplicationPath;
cookie.Expires = System.DateTime.Now.AddDays(1);
cookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
catch
{
HttpCookie cookie = new HttpCookie("userserveraccount");
cookie.Path = HttpContext.Current.Request.ApplicationPath;
cookie.Expires = System.DateTime.Now.AddDays(1);
cookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
result.Append("\r\n");
// Refreshed on every request, so Control4 can test this session value to decide whether to show
// the board-management link.
if (CurrentContext.GetSession("userserveraccountid") != null)
{
int[] boardids = BLL.Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
HttpContext.Current.Session["enablemanageboardids"] = boardids;
}
else
{
HttpContext.Current.Session["enablemanageboardids"] = null;
}
		}

		private void Control3(StringBuilder result)
		{
		}

		/// <summary>
		/// Ceiling division by 30. For example, 61 gives 3, 60 gives 2, and 0 gives 0. It is used
		/// to find which 30-per-page page of a topic holds a given reply.
		/// </summary>
		private int GetPageNo(int rowsCount)
		{
			return (rowsCount % 30 == 0 ? rowsCount / 30 : rowsCount / 30 + 1);
		}

		/// <summary>
		/// Title, keywords and description each read "site name_keyword", with both parts
		/// HTML-encoded by the paired HtmlEncode helpers.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = BLL.Utility.GetSetting();
			if (_dataRow2 != null)
			{
result.Append("<title>");
result.Append(HtmlEncode1());
result.Append("_");
result.Append(HtmlEncode2());
result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
result.Append(HtmlEncode3());
result.Append("_");
result.Append(HtmlEncode4());
result.Append("\"/>\r\n<meta name=\"description\" content=\"");
result.Append(HtmlEncode5());
result.Append("_");
result.Append(HtmlEncode6());
result.Append("\"/>");
				_dataRow2 = null;
			}
		}

		private string HtmlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow2["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode3()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow2["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode4()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode5()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow2["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode6()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		/// <summary>
		/// The back URL is computed once and cached. '?' is trimmed before '&amp;', so "x.ashx?"
		/// and "x.ashx?keyword=y&amp;" both lose their trailing separator. The whole value is
		/// URL-encoded so it fits inside a backurl query value.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			if (_backUrl == null)
			{
_backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
			}
result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
// Guests get register and login links. Logged-in users get links to account settings, their own
// page, password change and logout, plus the management link when manageable board IDs are in
// session.
if (CurrentContext.GetSession("userserveraccountid") == null)
{
result.Append("\r\n<li><a href=\"");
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
result.Append(_backUrl);
result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
result.Append(CurrentContext.GetApplicationString("userserverurl"));
result.Append("login.ashx?_action=exit&backurl=");
result.Append(_backUrl);
result.Append("\" target=\"_self\">退出</a></li>\r\n");
}
result.Append("\r\n</ul>\r\n</div>");
		}

		private void Control5(StringBuilder result)
		{
result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
DataRow3(result);
// The form action is built from fragments for each type, with CRLFs between them, so only the
// fragment matching _control5Type carries a path.
result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"\r\n");
if (_control5Type == 1)
{
result.Append("searchboard.ashx");
}
result.Append("\r\n");
if (_control5Type == 2)
{
result.Append("searchi.ashx");
}
result.Append("\r\n");
if (_control5Type == 3)
{
result.Append("searchallreply.ashx");
}
result.Append("\r\n");
if (_control5Type == 4)
{
result.Append("searchreply.ashx?boardid=");
result.Append(_control5BoardID.ToString());
}
result.Append("\r\n\">\r\n<input name=\"keyword\" value=\"");
result.Append(HtmlEncode8());
result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n");
if (_control5Mode == 1)
{
result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
if (_control5Type == 1)
{
result.Append("checked");
}
result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
if (_control5Type == 2)
{
result.Append("checked");
}
result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
if (_control5Type == 3)
{
result.Append("checked");
}
result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
}
result.Append("\r\n");
if (_control5Mode == 2)
{
result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
if (_control5Type == 1)
{
result.Append("checked");
}
result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
if (_control5Type == 2)
{
result.Append("checked");
}
result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
if (_control5Type == 3)
{
result.Append("checked");
}
result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=");
result.Append(_control5BoardID.ToString());
result.Append("';\" ");
if (_control5Type == 4)
{
result.Append("checked");
}
result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
}
result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
		}

		private void DataRow3(StringBuilder result)
		{
			_dataRow3 = BLL.Utility.GetSetting();
			if (_dataRow3 != null)
			{
				result.Append(HtmlEncode7());
				_dataRow3 = null;
			}
		}

		private string HtmlEncode7()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow3["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode8()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_control5Keyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		/// <summary>
		/// Requests a page of 10 matching replies. Guests are passed user ID 0; logged-in users
		/// pass their session account ID.
		/// </summary>
		private void DataPaging1(StringBuilder result)
		{
_dataPaging1 = BLL.Utility.GetReplyPaging(true, _keyword, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno), CurrentContext.GetSession("userserveraccountid") == null ? 0 : (int)CurrentContext.GetSession("userserveraccountid"));
_dataPaging1Order = "ID asc";
			if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
			{
result.Append("\r\n");
_endTicks = System.DateTime.Now.Ticks;
result.Append("\r\n<table class=\"header\" width=\"100%\" align=\"center\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td nowrap=\"nowrap\">");
DataRow4(result);
result.Append("</td>\r\n<td align=\"right\" nowrap=\"nowrap\">搜索一下,找到相关帖子");
result.Append(_dataPaging1.RowsCount.ToString());
result.Append("篇,用时");
// Ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds. For example, 1,234,567
// ticks shows as 0.123.
result.Append(Math.Round((double)(_endTicks - _beginTicks) / 10000000.0, 3));
result.Append("秒</td>\r\n</tr>\r\n</table>\r\n");
_control6Count = 5;
_control6Keyword = _requestkeyword;
Control6(result);
result.Append("\r\n");
_dataPaging1Rows1RowIndex = 0;
// Renders each row of the current page; the row helpers read the row through
// _dataPaging1Rows1RowIndex.
while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
{
DataPaging1Rows1Row1(result);
_dataPaging1Rows1RowIndex++;
}
result.Append("\r\n");
DataPaging1PagingNo1(result);
result.Append("\r\n");
result.Append("\r\n");
			}
			else
			{
result.Append("\r\n<table class=\"header\" width=\"100%\" align=\"center\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td nowrap=\"nowrap\">\r\n");
DataRow13(result);
result.Append("\r\n</td>\r\n<td align=\"right\" nowrap=\"nowrap\">&nbsp;</td>\r\n</tr>\r\n</table>\r\n<div style=\"margin: 0pt 0pt 0pt 15px; font-size: 14px; line-height: 20px;\">\r\n抱歉,没有找到与“<font color=\"#c60a00\">");
result.Append(HtmlEncode12());
result.Append("</font>”相关的结果<br/>\r\n</div>\r\n");
			}
			// Released here so the finalizer and Dispose find nothing left from a complete render.
			if (_dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}

		private void DataRow4(StringBuilder result)
		{
			_dataRow4 = BLL.Utility.GetSetting();
			if (_dataRow4 != null)
			{
result.Append("<a onclick=\"AddFavorite('");
result.Append(_dataRow4["SiteName"].ToString());
result.Append("','");
// The directory URL sits inside a JavaScript string inside an HTML attribute, so it is
// JavaScript-encoded first and attribute-encoded second.
result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf('/') + 1))));
result.Append("');return false;\" href=\"#\" style=\"color:rgb(0,0,0);\">加入收藏</a>");
				_dataRow4 = null;
			}
		}

		/// <summary>
		/// Fetches advertisement HTML from the advertisement server for the keyword. Replies of 30
		/// characters or fewer add no block. Any exception is swallowed, so an advertisement
		/// failure leaves the rest of the page intact.
		/// </summary>
		private void Control6(StringBuilder result)
		{
			try
			{
result.Append("\r\n");
string advertisement = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?count=" + _control6Count + "&keyword=" + HttpUtility.UrlEncode(_control6Keyword), 1000, Encoding.UTF8);
if (advertisement.Length > 30)
{
result.Append("<div id=\"advertisementlist\">");
result.Append("<span style=\"line-height:24px;margin:0px 0px 4px;\"><a href=\"about.ashx\" target=\"_blank\"><font color=\"#666666\">推广链接</font></a></span>");
result.Append(advertisement);
result.Append("</div>");
}
result.Append("\r\n");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The title link depends on the reply's Floor. Floor 1 links to the topic with the keyword
		/// highlighted in the title. Floors 2 to 30 link to the topic with the reply ID as an
		/// anchor. Above 30 the link also carries the page computed from GetReplyCount with
		/// GetPageNo; for example, a count of 75 gives page 3. A Floor below 1 gets no link.
		/// </summary>
		private void DataPaging1Rows1Row1(StringBuilder result)
		{
result.Append("\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td>\r\n<span class=\"title\">\r\n");
if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) == 1)
{
result.Append("\r\n<a href=\"listreply.ashx?topicid=");
result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
result.Append("\" class=\"bluelink\" target=\"_blank\">\r\n");
DataRow5(result);
result.Append("\r\n</a>\r\n");
}
result.Append("\r\n");
if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) > 1 && System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) <= 30)
{
result.Append("\r\n<a href=\"listreply.ashx?topicid=");
result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
result.Append("#");
result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
result.Append("\" class=\"bluelink\" target=\"_blank\">\r\n回复:");
DataRow6(result);
result.Append("\r\n</a>\r\n");
}
result.Append("\r\n");
if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) > 30)
{
result.Append("\r\n<a href=\"listreply.ashx?topicid=");
result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
result.Append("&pageno=");
result.Append(GetPageNo(BLL.Utility.GetReplyCount(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]), System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]), true)));
result.Append("#");
result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
result.Append("\" class=\"bluelink\" target=\"_blank\">\r\n回复:");
DataRow7(result);
result.Append("\r\n</a>\r\n");
}
result.Append("\r\n</span><br/>\r\n");
// Reset for every row, so one reply's permissions never carry into the next.
_isReplyOpened = false;
_isBoardMember = false;
_isBoardManager = false;
_isDisplayReply = false;
result.Append("\r\n");
// Permission checks run only for a reply that is passed and opened. Otherwise every flag stays
// false and the blocked-content message is shown.
if (LordaTor.Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsPassed"]) && LordaTor.Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
{
result.Append("\r\n");
_control7TopicID = System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]);
Control7(result);
result.Append("\r\n");
}
result.Append("\r\n");
// The content branch is chosen in this order. Viewing allowed shows the highlighted content. A
// reply on an open board without viewing rights shows the no-permission message. Anything else
// shows the blocked message.
_choose2IsBreak = false;
result.Append("\r\n");
if (!_choose2IsBreak && _isDisplayReply)
{
_choose2IsBreak = true;
result.Append("\r\n");
result.Append(Text.HighlightSubstring(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Content"].ToString(), _keyword, 250, "..."));
result.Append("\r\n");
if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Content"].ToString() != "")
{
result.Append("<br/>");
}
result.Append("\r\n");
}
result.Append("\r\n");
if (!_choose2IsBreak && _isReplyOpened)
{
_choose2IsBreak = true;
result.Append("****************无权查看内容****************<br/>");
}
result.Append("\r\n");
if (!_choose2IsBreak)
{
result.Append("****************内容已被管理员屏蔽****************<br/>");
}
result.Append("\r\n");
result.Append("\r\n");
DataRow12(result);
result.Append("\r\n");
// A positive UserID gets an author link to the user page, and 0 gets plain text. A negative value
// writes no author at all.
if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) > 0)
{
result.Append("作者: <a href=\"user.ashx?id=");
result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
result.Append("\" target=\"_blank\"><font class=\"violet\">");
result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
result.Append("</font></a>");
}
if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) == 0)
{
result.Append("作者: <font class=\"violet\">");
result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
result.Append("</font>");
}
result.Append("\r\n\u3000\u3000<font class=\"green\">");
// Month and day are written without zero padding, while hour and minute are requested with two
// digits.
_dateFormat1 = LordaTor.Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
if (_dateFormat1 != null)
{
result.Append(_dateFormat1.Value.Year.ToString());
result.Append("-");
result.Append(_dateFormat1.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat1.Value.Day.ToString());
result.Append(" ");
result.Append(_dateFormat1.GetHour(2));
result.Append(":");
result.Append(_dateFormat1.GetMinute(2));
}
result.Append("</font> \r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n<br/>\r\n");
		}

		/// <summary>
		/// Only the first-floor title is highlighted; DataRow6 and DataRow7 HTML-encode the title
		/// instead. Each topic table is disposed as soon as its title is written.
		/// </summary>
		private void DataRow5(StringBuilder result)
		{
			_dataRow5 = BLL.Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
			if (_dataRow5 != null)
			{
				result.Append(Text.HighlightSubstring(_dataRow5["Title"].ToString(), _keyword, 0, ""));
				_dataRow5.Table.Dispose();
				_dataRow5 = null;
			}
		}

		private void DataRow6(StringBuilder result)
		{
			_dataRow6 = BLL.Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
			if (_dataRow6 != null)
			{
				result.Append(HtmlEncode9());
				_dataRow6.Table.Dispose();
				_dataRow6 = null;
			}
		}

		private string HtmlEncode9()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow6["Title"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private void DataRow7(StringBuilder result)
		{
			_dataRow7 = BLL.Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
			if (_dataRow7 != null)
			{
				result.Append(HtmlEncode10());
				_dataRow7.Table.Dispose();
				_dataRow7 = null;
			}
		}

		private string HtmlEncode10()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow7["Title"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private void Control7(StringBuilder result)
		{
			result.Append("\r\n");
			DataRow8(result);
		}

		/// <summary>
		/// The topic must itself be passed and opened before its board is checked.
		/// </summary>
		private void DataRow8(StringBuilder result)
		{
			_dataRow8 = BLL.Utility.GetTopic(_control7TopicID);
			if (_dataRow8 != null)
			{
result.Append("\r\n");
if (LordaTor.Convert.ToBool(_dataRow8["IsPassed"]) && LordaTor.Convert.ToBool(_dataRow8["IsOpened"]))
{
result.Append("\r\n");
DataRow9(result);
result.Append("\r\n");
}
result.Append("\r\n");
				_dataRow8.Table.Dispose();
				_dataRow8 = null;
			}
		}

		/// <summary>
		/// On a passed and opened board, the reply counts as opened. Viewing is then decided in
		/// this order: a board manager always sees the reply; a member follows
		/// EnableMemberViewReply; any other logged-in user follows EnableUserViewReply; a guest
		/// follows EnableGuestViewReply.
		/// </summary>
		private void DataRow9(StringBuilder result)
		{
			_dataRow9 = BLL.Utility.GetBoard(System.Convert.ToInt32(_dataRow8["BoardID"]));
			if (_dataRow9 != null)
			{
result.Append("\r\n");
if (LordaTor.Convert.ToBool(_dataRow9["IsPassed"]) && LordaTor.Convert.ToBool(_dataRow9["IsOpened"]))
{
result.Append("\r\n");
_isReplyOpened = true;
result.Append("\r\n");
// Member and manager lookups run only for logged-in users, so for guests both flags stay false.
if (CurrentContext.GetSession("userserveraccountid") != null)
{
result.Append("\r\n");
DataRow10(result);
result.Append("\r\n");
DataRow11(result);
result.Append("\r\n");
}
result.Append("\r\n");
_choose1IsBreak = false;
result.Append("\r\n");
if (!_choose1IsBreak && _isBoardManager)
{
_choose1IsBreak = true;
_isDisplayReply = true;
}
result.Append("\r\n");
if (!_choose1IsBreak && _isBoardMember)
{
_choose1IsBreak = true;
_isDisplayReply = LordaTor.Convert.ToBool(_dataRow9["EnableMemberViewReply"]);
}
result.Append("\r\n");
if (!_choose1IsBreak && CurrentContext.GetSession("userserveraccountid") != null)
{
_choose1IsBreak = true;
_isDisplayReply = LordaTor.Convert.ToBool(_dataRow9["EnableUserViewReply"]);
}
result.Append("\r\n");
if (!_choose1IsBreak)
{
_isDisplayReply = LordaTor.Convert.ToBool(_dataRow9["EnableGuestViewReply"]);
}
result.Append("\r\n");
result.Append("\r\n");
}
result.Append("\r\n");
				_dataRow9.Table.Dispose();
				_dataRow9 = null;
			}
		}

		/// <summary>
		/// A membership row sets the member flag only when it is itself passed.
		/// </summary>
		private void DataRow10(StringBuilder result)
		{
			_dataRow10 = BLL.Utility.GetBoardMember(System.Convert.ToInt32(_dataRow9["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
			if (_dataRow10 != null)
			{
result.Append("\r\n");
if (LordaTor.Convert.ToBool(_dataRow10["IsPassed"]))
{
_isBoardMember = true;
}
result.Append("\r\n");
				_dataRow10 = null;
			}
		}

		/// <summary>
		/// A manager row sets the manager flag only when it is itself passed.
		/// </summary>
		private void DataRow11(StringBuilder result)
		{
			_dataRow11 = BLL.Utility.GetBoardManager(System.Convert.ToInt32(_dataRow9["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
			if (_dataRow11 != null)
			{
result.Append("\r\n");
if (LordaTor.Convert.ToBool(_dataRow11["IsPassed"]))
{
_isBoardManager = true;
}
result.Append("\r\n");
				_dataRow11 = null;
			}
		}

		/// <summary>
		/// Writes the board link for the current row; the board table is disposed right after.
		/// </summary>
		private void DataRow12(StringBuilder result)
		{
			_dataRow12 = BLL.Utility.GetBoard(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardID"]));
			if (_dataRow12 != null)
			{
result.Append("贴吧: <a href=\"listtopic.ashx?boardid=");
result.Append(_dataRow12["ID"].ToString());
result.Append("\" target=\"_blank\"><font class=\"violet\">");
result.Append(HtmlEncode11());
result.Append("</font></a>");
				_dataRow12.Table.Dispose();
				_dataRow12 = null;
			}
		}

		private string HtmlEncode11()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow12["BoardName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		/// <summary>
		/// Picks a window of at most 10 page numbers. With 20 pages: page 8 gives 4 to 13; page 17
		/// gives 11 to 20 because 17 + 5 is not below 20; page 3 gives 1 to 10. With 6 pages the
		/// window is 1 to 6.
		/// </summary>
		private void DataPaging1PagingNo1(StringBuilder result)
		{
			if (_dataPaging1.PageCount > 10)
			{
				if (_dataPaging1.PageNo > 5)
				{
					if (_dataPaging1.PageNo + 5 < _dataPaging1.PageCount)
					{
_dataPaging1PagingNo1BeginNo = _dataPaging1.PageNo - 4;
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
			// The pager is omitted for a single page. First/previous and next/last links appear
			// only when there are more than 10 pages. The current page is plain text between the
			// linked numbers.
			if (_dataPaging1.PageCount > 1)
			{
result.Append("\r\n<div class=\"pager\">\r\n");
if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", "1"));
result.Append("\"><font>首页</font></a>&nbsp;<a href=\"");
result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
result.Append("\"><font>上一页</font></a>&nbsp;");
}
result.Append("\r\n");
_dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
while (_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _dataPaging1PagingNo1PL1No.ToString()));
result.Append("\">[");
result.Append(_dataPaging1PagingNo1PL1No.ToString());
result.Append("]</a>&nbsp;");
_dataPaging1PagingNo1PL1No++;
}
result.Append(_dataPaging1.PageNo.ToString());
result.Append(" ");
_dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
while (_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _dataPaging1PagingNo1PR1No.ToString()));
result.Append("\">[");
result.Append(_dataPaging1PagingNo1PR1No.ToString());
result.Append("]</a>&nbsp;");
_dataPaging1PagingNo1PR1No++;
}
result.Append("\r\n");
if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
{
result.Append("&nbsp;<a href=\"");
result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
result.Append("\"><font>下一页</font></a>&nbsp;<a href=\"");
result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
result.Append("\"><font>尾页</font></a>");
}
result.Append("\r\n</div>\r\n");
			}
		}

		/// <summary>
		/// Does the same as DataRow4 but is used in the no-result branch and builds the directory
		/// from Url.ToString().
		/// </summary>
		private void DataRow13(StringBuilder result)
		{
			_dataRow13 = BLL.Utility.GetSetting();
			if (_dataRow13 != null)
			{
result.Append("&nbsp;&nbsp;<a onclick=\"AddFavorite('");
result.Append(_dataRow13["SiteName"].ToString());
result.Append("','");
result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.Url.ToString().Substring(0, HttpContext.Current.Request.Url.ToString().LastIndexOf('/') + 1))));
result.Append("');return false;\" href=\"#\" style=\"color: rgb(0, 0, 0);\">收藏本站</a>");
				_dataRow13 = null;
			}
		}

		private string HtmlEncode12()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private void Control8(StringBuilder result)
		{
			DataRow14(result);
		}

		private void DataRow14(StringBuilder result)
		{
			_dataRow14 = BLL.Utility.GetSetting();
			if (_dataRow14 != null)
			{
result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
result.Append(_dataRow14["Copyright"].ToString());
result.Append("&nbsp;\r\n");
if (_dataRow14["ICP"].ToString() != "")
{
result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
result.Append(HtmlEncode13());
result.Append("</a>&nbsp;");
}
result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
result.Append(_dataRow14["TrackingCodes"].ToString());
result.Append("</p>\r\n</div>\r\n");
				_dataRow14 = null;
			}
		}

		private string HtmlEncode13()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow14["ICP"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
	}
}
