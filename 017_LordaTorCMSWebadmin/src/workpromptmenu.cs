/*
 * Renders the admin "work prompt" site tree, either as a live page or as a static file. The caller
 * sets the public query-string fields and then calls GenerateActivePage or GenerateStaticPage;
 * both run Load, which rebuilds the shared Result buffer. Load first caches server URLs from
 * application.config in application state and stores the chosen site and channel in a "site"
 * cookie. It then makes sure an admin account id is in session, either by re-logging in from a
 * cookie or by redirecting to the login page. For the "getchildren" or "getlocation" actions it
 * writes a bracketed list and ends the response; otherwise it emits an HTML page that builds a
 * dTree menu.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.CMS.BLL;
using LordaTor.BSDevelop.Web;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
public class workpromptmenu : IDisposable
{
	/// <summary>
	/// The public QueryString fields hold raw request values that the caller sets before
	/// generating; null means the parameter was absent, and most checks below depend on that.
	/// </summary>
	public string QueryStringsiteid;
	public string QueryStringchannelid;
	public string QueryString_channelid;
	public string QueryString_action;
	public string QueryString_parentid;
	public string QueryString_id;

	/// <summary>
	/// Output buffer reused across calls: Load empties it before writing, so text from an earlier
	/// call never leaks into the next one.
	/// </summary>
	public StringBuilder Result = new StringBuilder(2167);

	private string _applicationPath;
	private string _physicalApplicationPath;
	private string _directoryPath;
	private bool _isStaticMode;
	private bool _hasBaseFileName;
	private string _generateBaseFileName;
	private string _generateFileExtension;
	private string _Url;
	private DataTable _dataTable1;
	private string _dataTable1Order;
	private int _dataTable1Rows1RowIndex;
	private DataTable _dataTable2;
	private string _dataTable2Order;
	private int _dataTable2Rows1RowIndex;

	public workpromptmenu(string applicationPath, string physicalApplicationPath, string directoryPath)
	{
		_applicationPath = applicationPath;
		_physicalApplicationPath = physicalApplicationPath;
		_directoryPath = directoryPath;
	}

	~workpromptmenu()
	{
		Dispose(false);
	}

	/// <summary>
	/// The DataTable methods already dispose their tables once rendering is done, so this only
	/// releases a table still held when rendering stopped early.
	/// </summary>
	protected virtual void Dispose(bool isDisposing)
	{
		if (_dataTable1 != null)
		{
			_dataTable1.Dispose();
			_dataTable1 = null;
		}
		if (_dataTable2 != null)
		{
			_dataTable2.Dispose();
			_dataTable2 = null;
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
	/// A null baseFileName selects the generated name "workpromptmenu" plus the siteid/channelid
	/// suffixes from GetUrl; after Load, the file name is built with a null key, which means
	/// "current parameters, with extension".
	/// </summary>
	public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
	{
		_isStaticMode = true;
		if (baseFileName != null)
		{
			_hasBaseFileName = true;
			_generateBaseFileName = baseFileName;
		}
		else
		{
			_hasBaseFileName = false;
			_generateBaseFileName = "workpromptmenu";
		}
		_generateFileExtension = extension;
		Load();
		fileName = GetUrl(null, null);
		return Result;
	}

	private void Load()
	{
		// _Url is assigned here but not read anywhere else in this class.
		_Url = GetBaseUrl(null);
		StringBuilder Result = this.Result;
		if (Result.Length > 0)
		{
			Result.Remove(0, Result.Length);
		}
		Control1(Result);
		Result.Append("\r\n");
		Control2(Result);
		Result.Append("\r\n");
// Child-site request: the bracketed rows from DataTable1 form the reply, and Response.End stops
// the request, so the lines after it and the HTML page below are never reached.
if (QueryString_action == "getchildren"){
		Result.Append("\r\n[\r\n");
		DataTable1(Result);
		Result.Append("\r\n]\r\n");
HttpContext.Current.Response.End();
		Result.Append("\r\n");
}
		Result.Append("\r\n");
// Location request: writes the ids on a site's path, e.g. "[1,4,9]", then ends the response in the
// same way.
if (QueryString_action == "getlocation"){
		Result.Append("\r\n[\r\n");
		DataTable2(Result);
		Result.Append("\r\n]\r\n");
HttpContext.Current.Response.End();
		Result.Append("\r\n");
}
		Result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\n");
// The last opened site comes from the cookie written by Control1; a value that is not an integer
// is skipped, so the menu then opens with no preset node.
if (LordaTor.WebUtility.CurrentContext.GetCookie("site","id") != null){
		int openedID;
		if (Int32.TryParse(LordaTor.WebUtility.CurrentContext.GetCookie("site","id"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out openedID))
		{
			Result.Append("\r\nmenu.config.openedID=");
			Result.Append(openedID.ToString(System.Globalization.CultureInfo.InvariantCulture));
			Result.Append(";\r\n");
		}
}
		// Node 0, with parent -1, is the tree root, and getChildren(0) makes the page request its
		// first level of sites.
		Result.Append("\r\nmenu.add(0,-1,\"工作提示\");\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>");
	}

	/// <summary>
	/// Builds the handler URL carrying the current site and channel, leaving out the given key, and
	/// always ends with "?" or "&amp;" so a caller can append more. Example: directory "admin/",
	/// siteid "5", no channel gives "admin/workpromptmenu.ashx?siteid=5&amp;".
	/// </summary>
	private string GetBaseUrl(string key)
	{
		String url = _directoryPath + "workpromptmenu.ashx?";
		bool isFirst = true;
		if ((key != "siteid") && (QueryStringsiteid != null))
		{
			isFirst = false;
			url += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
		}
		if ((key != "channelid") && (QueryStringchannelid != null))
		{
			if (isFirst)
			{
				isFirst = false;
				url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
			else
			{
				url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
		}
		if (!isFirst)
		{
			url += "&";
		}
		return url;
	}

	/// <summary>
	/// Returns a link that keeps the current parameters but replaces key with value, where a null
	/// value drops that key. In active mode it is a query string such as
	/// "?siteid=5&amp;channelid=7". In static mode without a base name the parameters are joined
	/// into the file name, e.g. "workpromptmenusiteid5.html" for siteid 5 and extension ".html".
	/// </summary>
	private string GetUrl(string key, string value)
	{
		String url;
		if (_isStaticMode)
		{
			url = _generateBaseFileName;
			if (_hasBaseFileName)
			{
				// With a base name, a name that is empty or ends in '/' becomes a directory index,
				// and the extension is added only for a null key, or for a non-null value on a
				// name that does not end in '/'.
				if (key == null)
				{
					if ((url == "") || (url[url.Length - 1] == '/'))
					{
						url += "index";
					}
					url += _generateFileExtension;
				}
				else if (value == null)
				{
					if ((url == "") || (url[url.Length - 1] == '/'))
					{
						url += "index";
					}
				}
				else if (url == "")
				{
					url = ".";
				}
				else if (url[url.Length - 1] != '/')
				{
					url += _generateFileExtension;
				}
			}
			else
			{
				if (key == "siteid")
				{
					if (value != null)
					{
						url += "siteid" + HttpUtility.UrlEncode(value);
					}
				}
				else if (!String.IsNullOrEmpty(QueryStringsiteid))
				{
					url += "siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
				}
				if (key == "channelid")
				{
					if (value != null)
					{
						url += "channelid" + HttpUtility.UrlEncode(value);
					}
				}
				else if (!String.IsNullOrEmpty(QueryStringchannelid))
				{
					url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				// The extension is left off only when a key is being removed, so the result stays
				// a prefix.
				if ((key == null) || (value != null))
				{
					url += _generateFileExtension;
				}
			}
		}
		else
		{
			url = "?";
			bool isFirst = true;
			if (key == "siteid")
			{
				if (value != null)
				{
					isFirst = false;
					url += "siteid=" + HttpUtility.UrlEncode(value);
				}
			}
			else if (QueryStringsiteid != null)
			{
				isFirst = false;
				url += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
			}
			if (key == "channelid")
			{
				if (value != null)
				{
					if (isFirst)
					{
						isFirst = false;
						url += "channelid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url += "&channelid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
		}
		return url;
	}

	private void Control1(StringBuilder result)
	{
// The whole block runs only while "cmsadminurl" is not yet in application state, and it sets that
// key last, so the configuration is read once per application.
if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null){
		String host = HttpContext.Current.Request.Url.AbsoluteUri;
		if (host.IndexOf('?') > -1)
		{
			host = host.Substring(0, host.IndexOf('?'));
		}
		host = host.Substring(0, host.LastIndexOf('/') + 1);
		XmlDocument applicationConfigXmlDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null){
if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null){
		String adminServerUrl = applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
		// How serverurl is resolved: an empty value means the application root under host; a
		// leading '/' means host-relative, so it keeps only the scheme and host name; a value with
		// no ':' is taken relative to the application; anything else is used as given.
		if (adminServerUrl == "")
		{
			adminServerUrl = host + _applicationPath;
		}
		else if (adminServerUrl[0] == '/')
		{
			String hostName = host.Substring(host.IndexOf("://") + 3);
			adminServerUrl = host.Substring(0, host.IndexOf("://") + 3) + hostName.Substring(0, hostName.IndexOf('/')) + adminServerUrl;
		}
		else if (adminServerUrl.IndexOf(":") < 0)
		{
			adminServerUrl = host + _applicationPath + adminServerUrl;
		}
		HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
		HttpContext.Current.Application["adminserverkey"] = applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
		HttpContext.Current.Application["adminservervector"] = applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
		// nextclienturl is stored even when serverurl was already cached, because each key is
		// checked separately.
		HttpContext.Current.Application["adminservernextclienturl"] = applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null){
if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null){
		String userServerUrl = applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
		if (userServerUrl == "")
		{
			userServerUrl = host + _applicationPath;
		}
		else if (userServerUrl[0] == '/')
		{
			String hostName = host.Substring(host.IndexOf("://") + 3);
			userServerUrl = host.Substring(0, host.IndexOf("://") + 3) + hostName.Substring(0, hostName.IndexOf('/')) + userServerUrl;
		}
		else if (userServerUrl.IndexOf(":") < 0)
		{
			userServerUrl = host + _applicationPath + userServerUrl;
		}
		HttpContext.Current.Application["userserverurl"] = userServerUrl;
		HttpContext.Current.Application["userserverkey"] = applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
		HttpContext.Current.Application["userservervector"] = applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
		HttpContext.Current.Application["userservernextclienturl"] = applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null){
		HttpContext.Current.Application["cmsurl"] = host + _applicationPath;
}
		HttpContext.Current.Application["cmsadminurl"] = host;
}
		result.Append("\r\n");
if (QueryStringsiteid != null){
// The cookie is written only when the site id or the channel for that site differs from what the
// cookie already holds, which avoids a Set-Cookie on every request.
if ((QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site","id")) || ((QueryStringchannelid != null) && (QueryStringchannelid != LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))) || ((QueryString_channelid != null) && (QueryString_channelid != LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))){
		HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
		if (cookie == null)
		{
			cookie = new HttpCookie("site");
		}
		// The cookie is scoped to this application and lasts 100 days; it keeps "id" as the
		// current site and one entry per site id that holds that site's last channel.
		cookie.Path = HttpContext.Current.Request.ApplicationPath;
		cookie.Expires = DateTime.Now.AddDays(100d);
		if (LordaTor.WebUtility.CurrentContext.GetCookie("site","id") != QueryStringsiteid)
		{
			cookie["id"] = QueryStringsiteid;
		}
		if (QueryStringchannelid != null)
		{
			cookie[QueryStringsiteid] = QueryStringchannelid;
		}
		// This is written after channelid, so when both channelid and _channelid are given,
		// _channelid wins.
		if (QueryString_channelid != null)
		{
			cookie[QueryStringsiteid] = QueryString_channelid;
		}
		HttpContext.Current.Response.Cookies.Add(cookie);
}
}
	}

	private void Control2(StringBuilder result)
	{
// Runs only when the session has no account id, for example after the session expired.
if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null){
if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data") != null){
		try
		{
			// The cookie holds AES-encrypted account data. It is decrypted and then re-encrypted
			// together with the current time, so the admin server can sign the user in again
			// through the relogin action.
			String accountData = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
			String loginData = LordaTor.Security.AESEncrypt(accountData + ',' + DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
			String response;
			response = Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + loginData, 10000, System.Text.Encoding.UTF8);
			// A non-empty reply is read as "id,fullname"; a missing field or a non-numeric id
			// throws, and the catch below handles it like a failed login.
			if (response != "")
			{
				HttpContext.Current.Session["adminserveraccountid"] = Int32.Parse(response.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
				HttpContext.Current.Session["adminserveraccountfullname"] = response.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
			}
			else
			{
				HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
				String[] cookieDomainItems = HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
				HttpCookie cookie = new HttpCookie("adminserveraccount");
				// The domain is the last two host labels, e.g. "admin.example.org" gives
				// ".example.org". It is empty when the host has one label or is an
				// IP address.
				cookie.Domain = ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (cookieDomainItems.Length > 1) ? "." + cookieDomainItems[cookieDomainItems.Length - 2] + "." + cookieDomainItems[cookieDomainItems.Length - 1] : "");
				cookie.Path = "/";
				cookie.Expires = DateTime.Now.AddDays(1d);
				cookie.HttpOnly = true;
				HttpContext.Current.Response.Cookies.Add(cookie);
				HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
				HttpContext.Current.Response.End();
			}
		}
		catch
		{
			// Any failure, whether in decryption, the request or parsing the reply, replaces the
			// account cookie with an empty one on the shared domain and sends the top frame to the
			// login page, with a back link to the admin index.
			HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
			String[] cookieDomainItems = HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
			HttpCookie cookie = new HttpCookie("adminserveraccount");
			cookie.Domain = ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (cookieDomainItems.Length > 1) ? "." + cookieDomainItems[cookieDomainItems.Length - 2] + "." + cookieDomainItems[cookieDomainItems.Length - 1] : "");
			cookie.Path = "/";
			cookie.Expires = DateTime.Now.AddDays(1d);
			cookie.HttpOnly = true;
			HttpContext.Current.Response.Cookies.Add(cookie);
			HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
			HttpContext.Current.Response.End();
		}
}
else
{
		// No session and no account cookie: go straight to the login page.
		HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
		HttpContext.Current.Response.End();
}
}
	}

	private void DataTable1(StringBuilder result)
	{
		_dataTable1Order = "";
		// Int32.Parse throws when parentid is missing or not a number, and the cast fails when the
		// session holds no account id. Control2 fills that id first or ends the response.
		_dataTable1 = Utility.GetEditorSiteTop((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),Int32.Parse(QueryString_parentid),1); if ((_dataTable1 != null) && (_dataTable1.Rows.Count > 0))
		{
			result.Append("\r\n");
			_dataTable1Rows1RowIndex = 0;
			while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
			{
				result.Append("\r\n");
				DataTable1Rows1Row1(result);
				_dataTable1Rows1RowIndex++;
				result.Append("\r\n");
				// Prints every remaining row with a leading comma. Example with 3 rows: row 0 is
				// printed as "[...]", the index becomes 1, i = 1 + 2 = 3, which is not more than
				// 3, so the loop runs while the index is below 3, printing rows 1 and 2; the while
				// loop then ends.
				for (int i = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1), dataTable1RowCount = _dataTable1.Rows.Count;(i <= dataTable1RowCount) ? (_dataTable1Rows1RowIndex < i) : (_dataTable1Rows1RowIndex < dataTable1RowCount);_dataTable1Rows1RowIndex++)
				{
					DataTable1Rows1Row2(result);
				}
				result.Append("\r\n");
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
		// Emits one node as a JavaScript array:
		// [id,'name',childCount,'prompt.ashx?siteid=id','site.gif','site.gif'].
		result.Append("[");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
		result.Append(",'");
		// HtmlEncode also turns ' into &#39;, so a name cannot end the single-quoted literal.
		result.Append(HtmlEncode1());
		result.Append("',");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
		result.Append(",'prompt.ashx?siteid=");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
		result.Append("','site.gif','site.gif']");
	}

	private string HtmlEncode1()
	{
		StringBuilder stringBuilder1 = new StringBuilder();
		stringBuilder1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
		return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(stringBuilder1.ToString()));
	}

	/// <summary>
	/// Same as DataTable1Rows1Row2's first-row counterpart, but with a leading comma so it can
	/// follow the earlier nodes in the list.
	/// </summary>
	private void DataTable1Rows1Row2(StringBuilder result)
	{
		result.Append(",[");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
		result.Append(",'");
		result.Append(HtmlEncode2());
		result.Append("',");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
		result.Append(",'prompt.ashx?siteid=");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
		result.Append("','site.gif','site.gif']");
	}

	private string HtmlEncode2()
	{
		StringBuilder stringBuilder1 = new StringBuilder();
		stringBuilder1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
		return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(stringBuilder1.ToString()));
	}

	private void DataTable2(StringBuilder result)
	{
		_dataTable2Order = "";
		// Int32.Parse throws when id is missing or not a number. The rows are read in the order
		// Utility.GetSitePath returns them.
		_dataTable2 = Utility.GetSitePath(Int32.Parse(QueryString_id)); if ((_dataTable2 != null) && (_dataTable2.Rows.Count > 0))
		{
			result.Append("\r\n");
			_dataTable2Rows1RowIndex = 0;
			while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
			{
				result.Append("\r\n");
				DataTable2Rows1Row1(result);
				_dataTable2Rows1RowIndex++;
				result.Append("\r\n");
				// The same comma-joining loop as in DataTable1, so the rows come out as "a,b,c"
				// with no trailing comma.
				for (int i = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1), dataTable2RowCount = _dataTable2.Rows.Count;(i <= dataTable2RowCount) ? (_dataTable2Rows1RowIndex < i) : (_dataTable2Rows1RowIndex < dataTable2RowCount);_dataTable2Rows1RowIndex++)
				{
					DataTable2Rows1Row2(result);
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
		}
		if (_dataTable2 != null)
		{
			_dataTable2.Dispose();
			_dataTable2 = null;
		}
	}

	private void DataTable2Rows1Row1(StringBuilder result)
	{
		result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
	}

	private void DataTable2Rows1Row2(StringBuilder result)
	{
		result.Append(",");
		result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
	}
}
}
