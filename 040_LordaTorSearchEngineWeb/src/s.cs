/*
 * Builds one complete HTML search-results page into a StringBuilder. The page is either live, with
 * links to s.ashx query strings, or static, with a generated file name. The caller sets
 * QueryStringpageno and either QueryStringkeyword or Formkeyword, then calls GenerateActivePage or
 * GenerateStaticPage. Load then resolves the keyword, caches service URLs from application.config
 * in application state on first use, and restores a login from an encrypted cookie. It then
 * appends the head, user bar, search form, region links, paged results with advertisements, hot
 * keywords and footer, in that fixed order. Each section stores its fetched data in instance
 * fields that its helper methods read, and clears those fields when it is done.
 */
using System;
using System.Web;
using System.Xml;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Data;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.SearchEngine.BLL;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;

namespace LordaTor.SearchEngine.Web
{

/// <summary>
/// Per-render state shared between the section writers lives in the fields below. The helper
/// methods take no arguments and read the current row through index fields, so a helper must only
/// run while its owning section has set those fields.
/// </summary>
public class s : IDisposable
{

/// <summary>
/// Load empties this builder before writing, so a second Generate call returns the same object
/// holding only the newest page.
/// </summary>
public StringBuilder Result = new StringBuilder(10413);
/// <summary>
/// Raw page number from the request. DataPaging1 passes it to int.Parse, so it must be numeric or
/// null. GetUrl and GetBaseUrl copy it into links unchanged.
/// </summary>
public string QueryStringpageno;
/// <summary>
/// If set, this takes precedence over Formkeyword.
/// </summary>
public string QueryStringkeyword;
/// <summary>
/// Multiple posted values are joined with commas into one keyword string.
/// </summary>
public string[] Formkeyword;

/// <summary>
/// The untrimmed keyword. It is used in URLs and in the search-page head, while _keyword holds the
/// trimmed copy used for searching and display.
/// </summary>
private string _requestkeyword;
private string _physicalApplicationPath;
private string _directoryPath;
private bool _isStaticMode;
private string _generateFileExtension;
/// <summary>
/// Starts as true. Control1 clears it when the keyword is null or blank. It chooses the head
/// variant, the "browse all" link and the no-results message.
/// </summary>
private bool _isSearch = true;
/// <summary>
/// Current request URL from GetBaseUrl. It ends in '?' or '&amp;' and is later trimmed into the
/// back URL.
/// </summary>
private string _Url;
private DataRow _dataRow1;
private DataRow _dataRow2;
private DataRow _dataRow3;
private DataRow _dataRow4;
private DataRow _dataRow5;
private DataTable _dataTable1;
private string _dataTable1Order;
private int _dataTable1Rows1RowIndex;
private string _pageUrl1;
private DataPaging _dataPaging1;
private string _dataPaging1Order;
private int _control5Count;
private string _control5Keyword;
private int _dataPaging1Rows1RowIndex;
private DataRow _dataRow6;
private string _pageUrl2;
private DateTime? _dateFormat1;
private int _dataPaging1PagingNo1BeginNo;
private int _dataPaging1PagingNo1EndNo;
private int _dataPaging1PagingNo1PL1No;
private int _dataPaging1PagingNo1PR1No;
/// <summary>
/// Marks that one branch of the no-results message has already been written, so later branches are
/// skipped.
/// </summary>
private bool _choose1IsBreak;
private DataTable _dataTable2;
private string _dataTable2Order;
private int _dataTable2Rows1RowIndex;
private DataRow _dataRow7;
/// <summary>
/// Built once per instance by Control4 and reused for every user-server link.
/// </summary>
private string _backUrl;
private string _keyword;

/// <summary>
/// directoryPath is prefixed to most generated links. physicalApplicationPath locates
/// application.config.
/// </summary>
public s(string physicalApplicationPath, string directoryPath)
{
	_physicalApplicationPath = physicalApplicationPath;
	_directoryPath = directoryPath;
}

~s()
{
	Dispose(false);
}

/// <summary>
/// Releases the paging object if it is still held. DataPaging1 normally disposes it and sets it to
/// null itself.
/// </summary>
protected virtual void Dispose(bool isDisposing)
{
	if (_dataPaging1 != null)
	{
		_dataPaging1.Dispose();
		_dataPaging1 = null;
	}
}

///<summary>
///Dispose
///</summary>
public void Dispose()
{
	Dispose(true);
	GC.SuppressFinalize(this);
}

/// <summary>
/// Live mode makes GetUrl produce s.ashx query-string links.
/// </summary>
public StringBuilder GenerateActivePage()
{
	_isStaticMode = false;
	Load();
	return Result;
}

/// <summary>
/// fileName is computed after Load because _requestkeyword is only set there. For example, page
/// "2", keyword "abc" and extension ".html" give "spageno2keywordabc.html".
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
/// Control1 must run first. It fills application settings used by Control3 and Control4, and it
/// sets _keyword and _isSearch, which every later section depends on.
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
	// Passing null excludes no parameter. For example, pageno "3" and keyword "a b" give
	// directoryPath + "s.ashx?pageno=3&keyword=a+b&".
	_Url = GetBaseUrl(null);
	StringBuilder result = Result;
	if (result.Length > 0)
	{
		result.Remove(0, result.Length);
	}
	Control1(result);
	result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n");
	// A browse page gets the site's own title, keywords and description. A search page gets
	// keyword-prefixed versions from DataRow3.
	if (!(_isSearch))
	{
		result.Append("\r\n");
		DataRow2(result);
		result.Append("\r\n");
	}
	result.Append("\r\n");
	if (_isSearch)
	{
		result.Append("\r\n");
		DataRow3(result);
		result.Append("\r\n");
	}
	result.Append("\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<meta http-equiv=\"pragma\" content=\"no-cache\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/search.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n");
	Control4(result);
	result.Append("\r\n<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"s.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
	DataRow4(result);
	result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n");
	DataRow5(result);
	result.Append("\r\n<form name=\"search\" method=\"post\" action=\"s.ashx\">\r\n<input name=\"keyword\" value=\"");
	// Shows the trimmed keyword back in the input, HTML-encoded so it cannot break out of the
	// attribute.
	result.Append(HttpUtility.HtmlEncode(_keyword));
	result.Append("\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"><button type=\"submit\">搜索一下</button>");
	if (_isSearch)
	{
		result.Append("&nbsp;<a href=\"s.ashx\" target=\"_self\">浏览所有</a>");
	}
	result.Append("\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n\r\n");
	DataTable1(result);
	result.Append("\r\n\r\n");
	DataPaging1(result);
	result.Append("\r\n\r\n");
	DataTable2(result);
	result.Append("\r\n\r\n");
	Control6(result);
	result.Append("\r\n</body>\r\n</html>");
}

/// <summary>
/// key names one parameter to leave out, so the caller can append its own value. The result always
/// ends in '?' or '&amp;', ready for "name=value". For example, GetBaseUrl("pageno") with keyword
/// "x" gives directoryPath + "s.ashx?keyword=x&amp;".
/// </summary>
private string GetBaseUrl(string key)
{
	string baseUrl = _directoryPath + "s.ashx?";
	bool isFirst = true;
	if (key != "pageno" && !string.IsNullOrEmpty(QueryStringpageno))
	{
		isFirst = false;
		baseUrl += "pageno=" + QueryStringpageno;
	}
	if (key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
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
	if (!(isFirst))
	{
		baseUrl += "&";
	}
	return baseUrl;
}

/// <summary>
/// key and value replace the current value of that parameter, and the other parameter is kept. Live
/// example: GetUrl("pageno","4") with keyword "x" gives "s.ashx?pageno=4&amp;keyword=x", with no
/// directory prefix. Static mode concatenates names and values without separators, giving
/// "spageno4keywordx" plus the extension.
/// </summary>
private string GetUrl(string key, string value)
{
	if (_isStaticMode)
	{
		string staticUrl = "s";
		if (key == "pageno")
		{
			staticUrl += "pageno" + value;
		}
		else if (!string.IsNullOrEmpty(QueryStringpageno))
		{
			staticUrl += "pageno" + QueryStringpageno;
		}
		if (key == "keyword")
		{
			staticUrl += "keyword" + HttpUtility.UrlEncode(value);
		}
		else if (!string.IsNullOrEmpty(_requestkeyword))
		{
			staticUrl += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
		}
		// The extension always comes last, after any page number and keyword parts.
		staticUrl += _generateFileExtension;
		return staticUrl;
	}
	string url = "s.ashx?";
	bool isFirst = true;
	if (key == "pageno")
	{
		isFirst = false;
		url += "pageno=" + value;
	}
	else if (!string.IsNullOrEmpty(QueryStringpageno))
	{
		isFirst = false;
		url += "pageno=" + QueryStringpageno;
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
	else if (!string.IsNullOrEmpty(_requestkeyword))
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
/// Runs the site-open check and one-time setup, then the cookie login, and finally decides between
/// search and browse mode.
/// </summary>
private void Control1(StringBuilder result)
{
	Control2(result);
	result.Append("\r\n");
	Control3(result);
	result.Append("\r\n");
	result.Append("\r\n");
	result.Append("\r\n");
	result.Append("\r\n");
	result.Append("\r\n");
	// A keyword that is only whitespace trims to "" and is treated the same as no keyword, so the
	// page renders in browse mode.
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
		return;
	}
}

/// <summary>
/// Runs its body only until "htiebaurl" is set, and that key is written last. Each service's
/// settings are therefore loaded once per application. A failure part-way means the next request
/// retries the keys that are still missing.
/// </summary>
private void Control2(StringBuilder result)
{
	result.Append("\r\n");
	DataRow1(result);
	result.Append("\r\n");
	if (CurrentContext.GetApplication("htiebaurl") == null)
	{
		// Removes any query string, then cuts after the last '/', leaving the directory URL of the
		// current request. That URL is stored as "htiebaurl" and used to resolve relative server
		// URLs.
		string url = HttpContext.Current.Request.Url.AbsoluteUri;
		if (url.IndexOf('?') > -1)
		{
			url = url.Substring(0, url.IndexOf('?'));
		}
		url = url.Substring(0, url.LastIndexOf('/') + 1);
		XmlDocument xmldoc = ConfigFile.Read(_physicalApplicationPath + "application.config");
		// The server URL, key and vector are read only when adminserverurl is absent.
		// nextclienturl is written whenever its own key is absent.
		if (CurrentContext.GetApplication("adminservernextclienturl") == null)
		{
			if (CurrentContext.GetApplication("adminserverurl") == null)
			{
				// An empty serverurl means the request directory. A leading '/' means the
				// request's scheme and host plus that path. A value without "://" is taken
				// relative to the request directory. Anything else is used as given.
				string serviceUrl = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
				if (serviceUrl == "")
				{
					serviceUrl = url;
				}
				else if (serviceUrl[0] == '/')
				{
					string hostPart = url.Substring(url.IndexOf("://") + 3);
					serviceUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serviceUrl;
				}
				else if (serviceUrl.IndexOf("://") < 0)
				{
					serviceUrl = url + serviceUrl;
				}
				HttpContext.Current.Application["adminserverurl"] = serviceUrl;
				HttpContext.Current.Application["adminserverkey"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
				HttpContext.Current.Application["adminservervector"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
			}
			HttpContext.Current.Application["adminservernextclienturl"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
		}
		// Same resolution and caching as the admin server block, stored under the user-server keys
		// that Control3 and Control4 read.
		if (CurrentContext.GetApplication("userservernextclienturl") == null)
		{
			if (CurrentContext.GetApplication("userserverurl") == null)
			{
				string serviceUrl = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
				if (serviceUrl == "")
				{
					serviceUrl = url;
				}
				else if (serviceUrl[0] == '/')
				{
					string hostPart = url.Substring(url.IndexOf("://") + 3);
					serviceUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serviceUrl;
				}
				else if (serviceUrl.IndexOf("://") < 0)
				{
					serviceUrl = url + serviceUrl;
				}
				HttpContext.Current.Application["userserverurl"] = serviceUrl;
				HttpContext.Current.Application["userserverkey"] = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
				HttpContext.Current.Application["userservervector"] = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
			}
			HttpContext.Current.Application["userservernextclienturl"] = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
		}
		// The advertisement server needs only a URL; Control5 reads it.
		if (CurrentContext.GetApplication("advertisementserverurl") == null)
		{
			string serviceUrl = xmldoc.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
			if (serviceUrl == "")
			{
				serviceUrl = url;
			}
			else if (serviceUrl[0] == '/')
			{
				string hostPart = url.Substring(url.IndexOf("://") + 3);
				serviceUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serviceUrl;
			}
			else if (serviceUrl.IndexOf("://") < 0)
			{
				serviceUrl = url + serviceUrl;
			}
			HttpContext.Current.Application["advertisementserverurl"] = serviceUrl;
		}
		HttpContext.Current.Application["htiebaurl"] = url;
	}
}

/// <summary>
/// When the setting IsOpened is false, Response.End stops the request, so none of the rest of the
/// page is built.
/// </summary>
private void DataRow1(StringBuilder result)
{
	_dataRow1 = Utility.GetSetting();
	if (_dataRow1 != null)
	{
		result.Append("\r\n");
		if (!Convert.ToBool(_dataRow1["IsOpened"]))
		{
			result.Append("\r\n<p>\r\n");
			result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
			HttpContext.Current.Response.End();
			result.Append("\r\n</p>\r\n");
		}
		result.Append("\r\n");
	}
	_dataRow1 = null;
}

/// <summary>
/// Runs only when the session has no account id but the userserveraccount cookie carries data. The
/// cookie data is decrypted with the user-server key and vector. It is re-encrypted with the
/// current time appended and sent to the user server's relogin action with a 10-second timeout. A
/// non-empty reply is parsed as the account id, and the account name is the first comma-separated
/// field of the decrypted data.
/// </summary>
private void Control3(StringBuilder result)
{
	if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
	{
		string data = CurrentContext.GetCookie("userserveraccount", "data");
		try
		{
			data = Security.AESDecrypt(data, CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
			string reloginData = Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
			string reply;
			reply = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
			if (reply != "")
			{
				HttpContext.Current.Session["userserveraccountid"] = int.Parse(reply);
				HttpContext.Current.Session["userserveraccountname"] = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
			}
			else
			{
				// An empty reply replaces the client's cookie with one of the same name that
				// carries no data. The next request then skips the relogin.
				HttpCookie cookie = new HttpCookie("userserveraccount");
				cookie.Path = HttpContext.Current.Request.ApplicationPath;
				cookie.Expires = System.DateTime.Now.AddDays(1);
				cookie.HttpOnly = true;
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
		}
		catch
		{
			// Any failure here also clears the cookie: decryption, the HTTP call or int.Parse of
			// the reply.
			HttpCookie cookie = new HttpCookie("userserveraccount");
			cookie.Path = HttpContext.Current.Request.ApplicationPath;
			cookie.Expires = System.DateTime.Now.AddDays(1);
			cookie.HttpOnly = true;
			HttpContext.Current.Response.Cookies.Add(cookie);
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
/// HtmlEncode1 to HtmlEncode3 read _dataRow2, so they are only valid between the assignment and the
/// reset below.
/// </summary>
private void DataRow2(StringBuilder result)
{
	_dataRow2 = Utility.GetSetting();
	if (_dataRow2 != null)
	{
		result.Append("\r\n<title>");
		result.Append(HtmlEncode1());
		result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
		result.Append(HtmlEncode2());
		result.Append("\"/>\r\n<meta name=\"description\" content=\"");
		result.Append(HtmlEncode3());
		result.Append("\"/>\r\n");
	}
	_dataRow2 = null;
}

private string HtmlEncode1()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow2["Title"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode2()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow2["Keywords"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode3()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow2["Description"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

/// <summary>
/// Produces the title "keyword - SiteName", the meta keywords "Keywords,keyword" and the
/// description "keyword - Description". All of these use the untrimmed _requestkeyword.
/// </summary>
private void DataRow3(StringBuilder result)
{
	_dataRow3 = Utility.GetSetting();
	if (_dataRow3 != null)
	{
		result.Append("\r\n<title>");
		result.Append(HtmlEncode4());
		result.Append(" - ");
		result.Append(HtmlEncode5());
		result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
		result.Append(HtmlEncode6());
		result.Append(",");
		result.Append(HtmlEncode7());
		result.Append("\"/>\r\n<meta name=\"description\" content=\"");
		result.Append(HtmlEncode8());
		result.Append(" - ");
		result.Append(HtmlEncode9());
		result.Append("\"/>\r\n");
	}
	_dataRow3 = null;
}

private string HtmlEncode4()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_requestkeyword);
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode5()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow3["SiteName"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode6()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow3["Keywords"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode7()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_requestkeyword);
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode8()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_requestkeyword);
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private string HtmlEncode9()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow3["Description"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

/// <summary>
/// The back URL is "htiebaurl" plus _Url with a trailing '?' and then '&amp;' removed, URL-encoded.
/// For example, "s.ashx?keyword=a&amp;" becomes "s.ashx?keyword=a". The user-server pages receive
/// it so they can return here.
/// </summary>
private void Control4(StringBuilder result)
{
	if (_backUrl == null)
	{
		this._backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd('?').TrimEnd('&'));
	}
	result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
	// Visitors who are not logged in get register and login links. Logged-in users get account,
	// personal page, password and exit links instead.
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
		result.Append(CurrentContext.GetSessionString("userserveraccountname"));
		result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
		result.Append(CurrentContext.GetSessionString("userserveraccountid"));
		result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
		// The manage link appears only when the session holds "enablemanageboardids".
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

/// <summary>
/// The site name becomes the logo image's alt text and is HTML-encoded by HtmlEncode10.
/// </summary>
private void DataRow4(StringBuilder result)
{
	_dataRow4 = Utility.GetSetting();
	if (_dataRow4 != null)
	{
		result.Append(HtmlEncode10());
	}
	_dataRow4 = null;
}

private string HtmlEncode10()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow4["SiteName"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

/// <summary>
/// The Menu setting is inserted as raw HTML. Its placeholder {$keyword} is replaced with the
/// HTML-encoded keyword and {$urlencodekeyword} with the URL-encoded keyword.
/// </summary>
private void DataRow5(StringBuilder result)
{
	_dataRow5 = Utility.GetSetting();
	if (_dataRow5 != null)
	{
		result.Append("\r\n");
		if (_dataRow5["Menu"].ToString() != "")
		{
			result.Append("\r\n<div>\r\n");
			result.Append(_dataRow5["Menu"].ToString().Replace("{$keyword}", HttpUtility.HtmlEncode(_keyword)).Replace("{$urlencodekeyword}", HttpUtility.UrlEncode(_keyword)));
			result.Append("\r\n</div>\r\n");
		}
		result.Append("\r\n");
	}
	_dataRow5 = null;
}

/// <summary>
/// Lays out the region links ten per table row. For example, 23 regions give rows of 10, 10 and 3.
/// The inner loop advances the shared index field that DataTable1Rows1Row1 reads.
/// </summary>
private void DataTable1(StringBuilder result)
{
	_dataTable1Order = "";
	_dataTable1 = Utility.GetProvinceTop();
	if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
	{
		result.Append("\r\n<div class=\"region\">\r\n<table cellpadding=\"0\">\r\n");
		_dataTable1Rows1RowIndex = 0;
		while (_dataTable1Rows1RowIndex < _dataTable1.Rows.Count)
		{
			result.Append("\r\n<tr>\r\n");
			var endIndex = Math.Min(_dataTable1Rows1RowIndex + 10, _dataTable1.Rows.Count);
			for (; _dataTable1Rows1RowIndex < endIndex; _dataTable1Rows1RowIndex++)
			{
				DataTable1Rows1Row1(result);
			}
			result.Append("\r\n</tr>\r\n");
		}
		result.Append("\r\n</table>\r\n</div>\r\n");
	}
	_dataTable1 = null;
}

/// <summary>
/// A static link has the form directoryPath + "store/p{ID}/sppid{ID}keyword{kw}pageno1.html". A
/// live link has the form directoryPath + "sp.ashx?pid={ID}&amp;keyword={kw}&amp;pageno=1". The
/// keyword part is added only when its URL-encoded form is non-empty, so a null or empty keyword is
/// left out.
/// </summary>
private void DataTable1Rows1Row1(StringBuilder result)
{
	result.Append("\r\n<th>");
	if (_isStaticMode)
	{
		_pageUrl1 = _directoryPath;
		_pageUrl1 += "store/p" + _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString() + "/";
		_pageUrl1 += "sp";
		if (!string.IsNullOrEmpty(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString()))
		{
			_pageUrl1 += "pid" + _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString();
		}
		if (!string.IsNullOrEmpty(HttpUtility.UrlEncode(_keyword)))
		{
			_pageUrl1 += "keyword" + HttpUtility.UrlEncode(_keyword);
		}
		_pageUrl1 += "pageno1.html";
	}
	else
	{
		bool isFirst = true;
		_pageUrl1 = _directoryPath;
		_pageUrl1 += "sp.ashx";
		if (!string.IsNullOrEmpty(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString()))
		{
			isFirst = false;
			_pageUrl1 += "?pid=" + _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString();
		}
		if (!string.IsNullOrEmpty(HttpUtility.UrlEncode(_keyword)))
		{
			if (isFirst)
			{
				isFirst = false;
				_pageUrl1 += "?keyword=" + HttpUtility.UrlEncode(_keyword);
			}
			else
			{
				_pageUrl1 += "&keyword=" + HttpUtility.UrlEncode(_keyword);
			}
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
	}
	result.Append("<a href=\"");
	result.Append(_pageUrl1);
	result.Append("\">");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Name"].ToString());
	result.Append("</a>");
	result.Append("</th>\r\n<td></td>\r\n");
}

/// <summary>
/// Requests 10 results per page for the trimmed keyword. The page number comes from the query
/// string and defaults to 1. RowsCount is the total number of matches, and Value holds only the
/// current page's rows.
/// </summary>
private void DataPaging1(StringBuilder result)
{
	_dataPaging1 = Utility.GetInfoPaging(_keyword, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
	_dataPaging1Order = "TopNumber asc,CreateDate desc,ID desc";
	if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
	{
		result.Append("\r\n");
		_control5Count = 5;
		_control5Keyword = _keyword;
		Control5(result);
		result.Append("\r\n<div class=\"datalist\">\r\n");
		for (_dataPaging1Rows1RowIndex = 0; _dataPaging1Rows1RowIndex < _dataPaging1.Value.Rows.Count; _dataPaging1Rows1RowIndex++)
		{
			DataPaging1Rows1Row1(result);
		}
		result.Append("\r\n");
		// A short page, with fewer than 10 rows, gets an extra line break before the pager.
		if (_dataPaging1.Value.Rows.Count < 10)
		{
			result.Append("<br/>");
		}
		result.Append("\r\n<div class=\"pager\">\r\n");
		DataPaging1PagingNo1(result);
		result.Append("\r\n");
		// Both branches print the same result count. Only the styling differs, depending on
		// whether a pager with page numbers is shown.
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
		// With no matches, browse mode shows a generic message. Search mode shows the message
		// containing the HTML-encoded keyword.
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
			result.Append(HttpUtility.HtmlEncode(_keyword));
			result.Append("</em><span style=\"font-family: 宋体;\">”</span>相关的网页。");
		}
		result.Append("\r\n");
		result.Append("\r\n</div>\r\n");
	}
	// Disposed and set to null here, so the class-level Dispose has nothing left to release after
	// a completed render.
	if (_dataPaging1 != null)
	{
		_dataPaging1.Dispose();
		_dataPaging1 = null;
	}
}

/// <summary>
/// Asks the advertisement server for _control5Count ads for the keyword, with a 1-second timeout.
/// Replies of 30 characters or fewer are not shown. Any exception is swallowed, so a failing ad
/// server never stops the page.
/// </summary>
private void Control5(StringBuilder result)
{
	try
	{
		result.Append("\r\n");
		string advertisementList = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?count=" + _control5Count + "&keyword=" + HttpUtility.UrlEncode(_control5Keyword), 1000, Encoding.UTF8);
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
/// Writes one result. The link and image use attribute encoding. The title and content are passed
/// through Text.HighlightSubstring with limits 64 and 254. The city and source line appears when
/// either value is present. A green footer line shows the short host and the creation date.
/// </summary>
private void DataPaging1Rows1Row1(StringBuilder result)
{
	result.Append("\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td>\r\n<span class=\"title\"><a href=\"");
	result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LinkUrl"].ToString()));
	result.Append("\" class=\"bluelink\" target=\"_blank\">");
	result.Append(Text.HighlightSubstring(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString(), _keyword, 64, ""));
	result.Append("</a></span><br/>\r\n");
	if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
	{
		result.Append("<img src=\"");
		result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString()));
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
		result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Additional"].ToString());
		result.Append("</div>");
	}
	result.Append("\r\n");
	if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CityID"]) > 0 || _dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString() != "")
	{
		if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CityID"]) > 0)
		{
			result.Append("城市：");
			DataRow6(result);
			result.Append("&nbsp;&nbsp;");
		}
		if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString() != "")
		{
			result.Append("来源：");
			result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
		}
		result.Append("<br/>");
	}
	result.Append("\r\n<font class=\"green\">");
	result.Append(HttpUtility.HtmlEncode(GetShortUrl(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LinkUrl"].ToString())));
	result.Append(" ");
	// The date is printed as year-month-day without zero padding, so month 3 and day 5 give
	// "-3-5". A null date prints nothing.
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
/// Links the result's city to directoryPath + "sc.ashx?cid={ID}&amp;keyword={kw}&amp;pageno=1",
/// always in live form. The CityID is narrowed to short for the lookup.
/// </summary>
private void DataRow6(StringBuilder result)
{
	_dataRow6 = Utility.GetCity((short)System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CityID"]));
	if (_dataRow6 != null)
	{
		bool isFirst = true;
		_pageUrl2 = _directoryPath;
		_pageUrl2 += "sc.ashx";
		if (!string.IsNullOrEmpty(_dataRow6["ID"].ToString()))
		{
			isFirst = false;
			_pageUrl2 += "?cid=" + _dataRow6["ID"].ToString();
		}
		if (!string.IsNullOrEmpty(HttpUtility.UrlEncode(_keyword)))
		{
			if (isFirst)
			{
				isFirst = false;
				_pageUrl2 += "?keyword=" + HttpUtility.UrlEncode(_keyword);
			}
			else
			{
				_pageUrl2 += "&keyword=" + HttpUtility.UrlEncode(_keyword);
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
		result.Append("\"><font class=\"city\">");
		result.Append(_dataRow6["Name"].ToString());
		result.Append("</font></a>");
	}
	_dataRow6 = null;
}

/// <summary>
/// Chooses a window of at most 10 page numbers. With 30 pages and page 12, 12+4 &lt; 30 gives pages
/// 7 to 16. With page 28, 28+4 ≥ 30 gives pages 21 to 30. Page 6 or lower gives 1 to 10. Ten or
/// fewer pages show every page.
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
	// With only one page, no page numbers are printed.
	if (_dataPaging1.PageCount > 1)
	{
		result.Append("\r\n");
		// The first and previous links appear only for more than 10 pages and when the current
		// page is not the first.
		if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
		{
			result.Append("<a href=\"");
			result.Append(GetUrl("pageno", "1"));
			result.Append("\"><font>首页</font></a> <a href=\"");
			result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
			result.Append("\"><font>上一页</font></a> ");
		}
		result.Append("\r\n");
		for (_dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo; _dataPaging1PagingNo1PL1No < _dataPaging1.PageNo; _dataPaging1PagingNo1PL1No++)
		{
			result.Append("<a href=\"");
			result.Append(GetUrl("pageno", _dataPaging1PagingNo1PL1No.ToString()));
			result.Append("\">[");
			result.Append(_dataPaging1PagingNo1PL1No.ToString());
			result.Append("]</a> ");
		}
		// The current page is written as plain text between the linked pages before and after it.
		result.Append(_dataPaging1.PageNo.ToString());
		result.Append(" ");
		for (_dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1; _dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo; _dataPaging1PagingNo1PR1No++)
		{
			result.Append("<a href=\"");
			result.Append(GetUrl("pageno", _dataPaging1PagingNo1PR1No.ToString()));
			result.Append("\">[");
			result.Append(_dataPaging1PagingNo1PR1No.ToString());
			result.Append("]</a> ");
		}
		result.Append("\r\n");
		// The next and last links appear only for more than 10 pages and when the current page is
		// not the last.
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
/// Hot keywords related to the trimmed keyword are laid out five per table row.
/// </summary>
private void DataTable2(StringBuilder result)
{
	_dataTable2Order = "";
	_dataTable2 = Utility.GetHotKeywordTop(_keyword);
	if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
	{
		result.Append("\r\n<div class=\"keywords\">\r\n<table cellpadding=\"0\">\r\n");
		_dataTable2Rows1RowIndex = 0;
		while (_dataTable2Rows1RowIndex < _dataTable2.Rows.Count)
		{
			result.Append("\r\n<tr>");
			var endIndex = Math.Min(_dataTable2Rows1RowIndex + 5, _dataTable2.Rows.Count);
			for (; _dataTable2Rows1RowIndex < endIndex; _dataTable2Rows1RowIndex++)
			{
				DataTable2Rows1Row1(result);
			}
			result.Append("</tr>\r\n");
		}
		result.Append("\r\n</table>\r\n</div>\r\n");
	}
	_dataTable2 = null;
}

private void DataTable2Rows1Row1(StringBuilder result)
{
	// Only the very first cell writes the heading cell, which spans 20 rows beside the keyword
	// rows.
	if ((_dataTable2Rows1RowIndex + 1) == 1)
	{
		result.Append("<th class=\"tt\" rowspan=\"20\">热门搜索</th>");
	}
	// Hot keyword links are relative live links without the directory prefix. The title is
	// URL-encoded in the href and HTML-encoded in the text.
	result.Append("<th><a href=\"s.ashx?keyword=");
	result.Append(UrlEncode1());
	result.Append("\">");
	result.Append(HtmlEncode11());
	result.Append("</a></th><td></td>");
}

private string UrlEncode1()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
	return HttpUtility.UrlEncode(tempsb.ToString());
}

private string HtmlEncode11()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

private void Control6(StringBuilder result)
{
	DataRow7(result);
}

private void DataRow7(StringBuilder result)
{
	_dataRow7 = Utility.GetSetting();
	if (_dataRow7 != null)
	{
		result.Append("\r\n<div id=\"footer\">\r\n<a name=\"about\"></a>\r\n<p>");
		result.Append(_dataRow7["Copyright"].ToString());
		result.Append("&nbsp;");
		if (_dataRow7["ICP"].ToString() != "")
		{
			result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
			result.Append(HtmlEncode12());
			result.Append("</a>&nbsp;");
		}
		result.Append(_dataRow7["About"].ToString());
		result.Append("</p>\r\n<p>");
		result.Append(_dataRow7["TrackingCodes"].ToString());
		result.Append("</p>\r\n</div>\r\n");
	}
	_dataRow7 = null;
}

private string HtmlEncode12()
{
	StringBuilder tempsb = new StringBuilder();
	tempsb.Append(_dataRow7["ICP"].ToString());
	return HttpUtility.HtmlEncode(tempsb.ToString());
}

}
}
