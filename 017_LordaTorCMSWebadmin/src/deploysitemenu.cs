/*
 * Builds the admin page for the site-deployment tree, or the data that the tree asks for, and
 * returns it in the shared Result builder. The caller sets the public query-string fields and then
 * calls GenerateActivePage or GenerateStaticPage, which pick the URL mode and run Load. Load
 * clears Result and runs Control1 before Control2, because Control1 caches the admin-server
 * settings in application state that Control2 reads. Control2 makes sure a logged-in admin account
 * is in session. Load then checks the account. The "getchildren" and "getlocation" actions end the
 * response after DataTable1 or DataTable2 writes an array. Any other request gets the HTML page
 * that builds the dTree.
 */
namespace LordaTor.CMS.Web.admin
{
	using System;
	using System.Data;
	using System.Xml;
	using System.Text;
	using System.Globalization;
	using System.Collections.Generic;
	using System.IO;
	using System.Web;
	using System.Web.SessionState;
	using LordaTor.IOUtility;
	using DateTime = System.DateTime;
public class deploysitemenu: IDisposable
{
	/// <summary>
	/// Each query-string value is null when absent. Both channel fields are written into the same
	/// site cookie entry by Control1.
	/// </summary>
	public string QueryStringsiteid = null;
	public string QueryStringchannelid = null;
	public string QueryString_channelid = null;
	public string QueryString_action = null;
	public string QueryString_parentid = null;
	public string QueryString_id = null;
	public string QueryStringselectedid = null;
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
	/// <summary>
	/// Current row shared between the DataTable1 loop and the row writers, which read the row at
	/// this index instead of taking a parameter.
	/// </summary>
	private int _dataTable1Rows1RowIndex;

	private DataTable _dataTable2;
	private string _dataTable2Order;
	private int _dataTable2Rows1RowIndex;

	/// <summary>
	/// The same builder is returned by every Generate call and is emptied at the start of each
	/// Load.
	/// </summary>
	public StringBuilder Result = new StringBuilder(2477);
	public deploysitemenu(string applicationPath, string physicalApplicationPath, string directoryPath)
	{
		_applicationPath = applicationPath;
		_physicalApplicationPath = physicalApplicationPath;
		_directoryPath = directoryPath;
	}

	~deploysitemenu()
	{
		Dispose(false);
	}

	/// <summary>
	/// Both tables are disposed whatever isDisposing says. DataTable1 and DataTable2 already
	/// dispose and clear their table after use, so normally nothing is left here.
	/// </summary>
	protected virtual void Dispose(bool isDisposing)
	{
		if(_dataTable1 != null)
		{
			_dataTable1.Dispose();
			_dataTable1 = null;
		}
		if(_dataTable2 != null)
		{
			_dataTable2.Dispose();
			_dataTable2 = null;
		}
	}

	#region IDisposable Members
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion

	public StringBuilder GenerateActivePage()
	{
		_isStaticMode = false;
		Load();
		return Result;
	}

	/// <summary>
	/// With a null baseFileName the default name is used, and GetUrl then writes the query values
	/// straight into the file name.
	/// </summary>
	public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
	{
		_isStaticMode = true;
		if(baseFileName != null)
		{
			_hasBaseFileName = true;
			_generateBaseFileName = baseFileName;
		}
		else
		{
			_hasBaseFileName = false;
			_generateBaseFileName = "deploysitemenu";
		}
		_generateFileExtension = extension;
		Load();
		// For example, with no base name, siteid "3" and extension ".html", the file name comes
		// out as "deploysitemenusiteid3.html".
		fileName = GetUrl(null, null);
		return Result;
	}

	void Load()
	{
		_Url = GetBaseUrl(null);
		StringBuilder result = Result;
		if (result.Length > 0) 
		{ 
			result.Remove(0, result.Length); 
		} 
		// Control1 must run first, because Control2 reads adminserverkey, adminservervector and
		// adminserverurl from application state that Control1 fills from application.config.
		Control1(result);
		result.Append("\r\n");
		Control2(result);
		result.Append("\r\n");
		// Any session account id other than 10001 gets a short notice and the response is ended.
		if ((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001)
		{
			result.Append("\r\n没有权限\r\n");
			HttpContext.Current.Response.End();
			result.Append("\r\n");
		}
		result.Append("\r\n");
		// QueryString_parentid must parse as an int, since DataTable1 uses int.Parse on it. The
		// builder already holds the Control1 and Control2 output before the brackets.
		if (QueryString_action == "getchildren")
		{
			result.Append("\r\n[\r\n");
			DataTable1(result);
			result.Append("\r\n]\r\n");
			HttpContext.Current.Response.End();
			result.Append("\r\n");
		}
		result.Append("\r\n");
		// QueryString_id must parse as an int for DataTable2. The output is a bracketed list of
		// IDs.
		if (QueryString_action == "getlocation")
		{
			result.Append("\r\n[\r\n");
			DataTable2(result);
			result.Append("\r\n]\r\n");
			HttpContext.Current.Response.End();
			result.Append("\r\n");
		}
		result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<link rel=""stylesheet"" href=""css/tree.css""/>
<script src=""js/utility.js""></script>
<script src=""js/tree.js""></script>
</head>
<body>
<div id=""dtree"" class=""dtree"">
<script type=""text/javascript"">
menu=new dTree(""menu"",""dtree"",""goods"");
menu.config.target=""main"";
");
		// The remembered site from the cookie opens a tree node only when no explicit selectedid
		// was passed.
		if (QueryStringselectedid == null && WebUtility.CurrentContext.GetCookie("site", "id") != null)
		{
			result.Append(@"
menu.config.openedID=");
			result.Append(ScriptId(WebUtility.CurrentContext.GetCookie("site", "id")));
			result.Append(@";
");
		}
		result.Append(@"
");
		if (QueryStringselectedid != null)
		{
			result.Append(@"
menu.config.selectedID=");
			result.Append(ScriptId(QueryStringselectedid));
			result.Append(@";
");
		}
		result.Append(@"
menu.add(0,-1,""站点部署"",false,""addsite.ashx?parentid=0"");
menu.show();
menu.getChildren(0);
</script>
</div>
</body>
</html>");
	}

	/// <summary>
	/// Integer text is written as a bare script number, e.g. " 7" gives 7. Anything else becomes a
	/// quoted, escaped script string, e.g. a'b gives "a\'b".
	/// </summary>
	private static string ScriptId(string value)
	{
		int id;
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
		return "\"" + HttpUtility.JavaScriptStringEncode(value) + "\"";
	}

	/// <summary>
	/// Here hasParam is true while no parameter has been added yet. The key parameter is left out.
	/// With siteid 3 and selectedid 5 and a null key, the result is the directory plus
	/// "deploysitemenu.ashx?siteid=3&amp;selectedid=5&amp;", which leaves a trailing "&amp;" ready
	/// for one more pair. With no values it ends in "?".
	/// </summary>
	string GetBaseUrl(string key)
	{
		string baseUrl = _directoryPath + "deploysitemenu.ashx?";
		bool hasParam = true;
		if (key != "siteid" && QueryStringsiteid != null)
		{
			hasParam = false;
			baseUrl += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
		}
		if (key != "channelid" && QueryStringchannelid != null)
		{
			if( hasParam)
			{
				hasParam = false;
				baseUrl += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
			else
			{
				baseUrl += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
		}
		if (key != "selectedid" && QueryStringselectedid != null)
		{
			if( hasParam)
			{
				hasParam = false;
				baseUrl += "selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
			}
			else
			{
				baseUrl += "&selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
			}
		}
		if (!hasParam)
		{
			baseUrl += "&";
		}
		return baseUrl;
	}

	/// <summary>
	/// Static mode returns a file name and active mode returns a query string. In both, the key's
	/// own value replaces the stored query value of that name.
	/// </summary>
	string GetUrl(string key, string value)
	{
		if (_isStaticMode)
		{
			string url = _generateBaseFileName;
			if (_hasBaseFileName)
			{
				if (key == null)
				{
					// With no key, a name that is empty or ends in "/" gets "index" first, e.g.
					// "sites/" and ".html" give "sites/index.html".
					if (url == "" || url[url.Length-1] == '/')
					{url  += "index";}url += _generateFileExtension;
				}
				else
				{	if (value == null)
					{
						if (url == "" || url[url.Length-1] == '/')
						{url += "index";}
					}
					else
					{
						// This branch never adds the key or value to the name. With a value, an
						// empty name becomes "." and a name without a trailing "/" gets the
						// extension.
						if (url == "")
						{url = ".";}
						else if (url[url.Length-1] != '/')
						{url += _generateFileExtension;}
					}
				}
			} 
			else
			{
				// Pairs are concatenated as name then encoded value with no separators, e.g. base
				// "deploysitemenu" with siteid 3 and channelid 8 gives
				// "deploysitemenusiteid3channelid8".
				if (key == "siteid" && value != null)
				{
					url += "siteid" + HttpUtility.UrlEncode(value);
				}
				if (key != "siteid" && !string.IsNullOrEmpty(QueryStringsiteid))
				{
					url += "siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
				}
				if (key == "channelid" && value != null)
				{
					url += "channelid" + HttpUtility.UrlEncode(value);
				}
				if (key != "channelid" && !string.IsNullOrEmpty(QueryStringchannelid))
				{
					url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				if (key == "selectedid" && value != null)
				{
					url += "selectedid" + HttpUtility.UrlEncode(value);
				}
				if (key != "selectedid" && !string.IsNullOrEmpty(QueryStringselectedid))
				{
					url += "selectedid" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
				// The extension is left off only when a key is given with a null value.
				if (key == null || value != null)
				{
					url += _generateFileExtension;
				}
			}
			return url;
		}
		else
		{
			// For example, with siteid 3 and channelid 8 stored, GetUrl("channelid","9") gives
			// "?siteid=3&channelid=9", and GetUrl("siteid",null) drops siteid and gives
			// "?channelid=8". With nothing stored the result is "?".
			string url = "?";
			bool hasParam = true;
			if (key == "siteid")
			{
				if (value != null)
				{
					hasParam = false;
					url += "siteid=" + HttpUtility.UrlEncode(value);
				}
			}
			else if(QueryStringsiteid != null)
			{
				hasParam = false;
				url += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
			}
			if (key == "channelid")
			{
				if (value != null)
				{
					if (hasParam)
					{
						hasParam = false;
						url += "channelid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url +=  "&channelid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if(QueryStringchannelid != null)
			{
				if (hasParam)
				{
					hasParam = false;
					url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url +=  "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if (key == "selectedid")
			{
				if (value != null)
				{
					if (hasParam)
					{
						hasParam = false;
						url += "selectedid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url +=  "&selectedid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if(QueryStringselectedid != null)
			{
				if (hasParam)
				{
					hasParam = false;
					url += "selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
				else
				{
					url +=  "&selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
			}
			return url;
		}
	}

void Control1(StringBuilder result)
{
// The whole setup block runs only while cmsadminurl is missing from application state. It is set
// last, so it acts as the guard.
if (WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
{string url = HttpContext.Current.Request.Url.AbsoluteUri;
if (url.IndexOf('?') > -1)
{
	url = url.Substring(0, url.IndexOf('?'));
}
url = url.Substring(0, url.LastIndexOf('/') + 1);
XmlDocument configFile = ConfigFile.Read(_physicalApplicationPath + "application.config");
if (WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
{
	if (WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
	{
		string serverUrl = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
		if(  serverUrl == "")
		{
			serverUrl = url + _applicationPath;
		}
		else if(serverUrl[0] == '/')
		{
			string host = url.Substring(url.IndexOf("://") + 3);
			serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
		}
		else if(serverUrl.IndexOf(":") < 0)
		{
			serverUrl = url + _applicationPath + serverUrl;
		}
		HttpContext.Current.Application["adminserverurl"] = serverUrl;
		HttpContext.Current.Application["adminserverkey"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
		HttpContext.Current.Application["adminservervector"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
	}
	// nextclienturl is stored even when the server URL, key and vector were already cached.
	HttpContext.Current.Application["adminservernextclienturl"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
if (WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
{
	// The user-server entries are resolved with the same rules as the admin-server entries above.
	if (WebUtility.CurrentContext.GetApplication("userserverurl") == null)
	{
		string serverUrl = configFile.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
		if(  serverUrl == "")
		{
			serverUrl = url + _applicationPath;
		}
		else if(serverUrl[0] == '/')
		{
			string host = url.Substring(url.IndexOf("://") + 3);
			serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
		}
		else if(serverUrl.IndexOf(":") < 0)
		{
			serverUrl = url + _applicationPath + serverUrl;
		}
		HttpContext.Current.Application["userserverurl"] = serverUrl;
		HttpContext.Current.Application["userserverkey"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
		HttpContext.Current.Application["userservervector"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
	}
	HttpContext.Current.Application["userservernextclienturl"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
if (WebUtility.CurrentContext.GetApplication("cmsurl") == null)
{
	HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
}
	HttpContext.Current.Application["cmsadminurl"] = url;
}
result.Append(@"
");
if (QueryStringsiteid != null)
{
	// The cookie is rewritten only when the site id differs from the cookie, or when either
	// channel id differs from the value the cookie holds for that site.
	if ((QueryStringsiteid != WebUtility.CurrentContext.GetCookie("site", "id")) ||
	(QueryStringchannelid != null && QueryStringchannelid != WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)) ||
	(QueryString_channelid != null && QueryString_channelid != WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)))
	{
	HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
	if (cookie == null)
	{
		cookie = new HttpCookie("site");
	}
	// The cookie is scoped to the application path and lasts 100 days.
	cookie.Path = HttpContext.Current.Request.ApplicationPath;
	cookie.Expires = DateTime.Now.AddDays(100);
	if (WebUtility.CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
	{
		cookie["id"] = QueryStringsiteid;
	}
	if (QueryStringchannelid != null)
	{
		// The channel is stored under a key equal to the site id. QueryString_channelid is written
		// second, so it wins when both are set.
		cookie[QueryStringsiteid] = QueryStringchannelid;
	}
	if (QueryString_channelid != null)
	{
		cookie[QueryStringsiteid] = QueryString_channelid;
	}
	HttpContext.Current.Response.Cookies.Add(cookie);
	}
}
}

void Control2(StringBuilder result)
{
// Relogin is tried only when the session has no account id. The stored cookie is decrypted,
// re-encrypted with the current time appended and sent to the admin server's relogin handler with
// a 10000 ms timeout.
if (WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
{
if (WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
{
	try
	{
	string cookieData = Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"));
	string data = Security.AESEncrypt(cookieData + "," + DateTime.Now.ToString(),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
	string reloginResult = NetUtility.Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
	if (reloginResult != "")
	{
		// A non-empty reply is split on commas: the first field must be an integer account id and
		// the second is the full name.
		HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)[0]);
		HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)[1];
	}
	else
	{
		// An empty reply replaces the account cookie with an empty one and sends the top window to
		// the admin login page, with the admin index page as backurl.
		HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
		string[] hosts = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
		HttpCookie cookie = new HttpCookie("adminserveraccount");
		// A host name with at least two labels that is not an IP address gets a domain
		// cookie on its last two labels, e.g. "admin.example.com" gives ".example.com"; otherwise
		// the cookie is host-only.
		cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
		cookie.Path = "/";
		cookie.Expires = DateTime.Now.AddDays(1);
		cookie.HttpOnly = true;
		HttpContext.Current.Response.Cookies.Add(cookie);
		HttpContext.Current.Response.Write("<script>top.location='" + WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
		HttpContext.Current.Response.End();
	}
	}
	catch
	{
		// Any exception in decryption, the request or parsing the reply takes the same path: clear
		// the cookie, then redirect to login.
		HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
		string[] hosts = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
		HttpCookie cookie = new HttpCookie("adminserveraccount");
		cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
		cookie.Path = "/";
		cookie.Expires = DateTime.Now.AddDays(1);
		cookie.HttpOnly = true;
		HttpContext.Current.Response.Cookies.Add(cookie);
		HttpContext.Current.Response.Write("<script>top.location='" + WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
		HttpContext.Current.Response.End();
	}
}
else
{
	// Without an account cookie there is nothing to relogin with, so the top window goes straight
	// to login.
	HttpContext.Current.Response.Write("<script>top.location='" + WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
	HttpContext.Current.Response.End();
}
}
}
/// <summary>
/// Child sites come from the session account id and the parent id, and are written as
/// comma-separated array literals.
/// </summary>
private void DataTable1(StringBuilder result)
{
	_dataTable1Order = "";
	_dataTable1 = CMS.BLL.Utility.GetManagerSiteTop((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryString_parentid));

if(_dataTable1 != null && _dataTable1.Rows.Count > 0)
{
	result.Append(@"
");
	_dataTable1Rows1RowIndex = 0;
	while(_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
	{
		result.Append(@"
");
		DataTable1Rows1Row1(result);
		_dataTable1Rows1RowIndex++;
		result.Append(@"
");
		// The inner loop writes every remaining row with a leading comma. With 3 rows, after the
		// first row the index is 1 and endRowIndex is 1 + 2 = 3, so rows 1 and 2 follow, giving
		// [a],[b],[c], and the outer loop then stops.
		int endRowIndex = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1);
		if (endRowIndex > _dataTable1.Rows.Count)
		{
			endRowIndex = _dataTable1.Rows.Count;
		}
		while(_dataTable1Rows1RowIndex < endRowIndex)
		{
			DataTable1Rows1Row2(result);
			_dataTable1Rows1RowIndex++;
		}
		result.Append(@"
");
	}
	result.Append(@"
");
}
	// The table is released here, so Dispose later finds nothing left to free.
	if(_dataTable1 != null)
	{
	 _dataTable1.Dispose();
		_dataTable1 = null;
	}
}
/// <summary>
/// Each row becomes [ID,'name',ChildCount,'updatesite.ashx?id=ID','site.gif','site.gif']. For
/// example, ID 12, FullName "A&amp;B" and ChildCount 2 give
/// [12,'A&amp;amp;B',2,'updatesite.ashx?id=12','site.gif','site.gif'].
/// </summary>
private void DataTable1Rows1Row1(StringBuilder result)
{
	result.Append("[");
	result.Append( _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append(",'");
	result.Append(HtmlEncode1());
	result.Append("',");
	result.Append( _dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
	result.Append(",'updatesite.ashx?id=");
	result.Append( _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append("','site.gif','site.gif']");
}
private string HtmlEncode1()
{
	StringBuilder sb = new StringBuilder();
	// FullName is HTML-encoded and script-escaped before it goes inside the single-quoted script string.
	sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
	return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(sb.ToString()));
}
/// <summary>
/// This is the same row format with a leading comma, used for every row after the first.
/// </summary>
private void DataTable1Rows1Row2(StringBuilder result)
{
	result.Append(",[");
	result.Append( _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append(",'");
	result.Append(HtmlEncode2());
	result.Append("',");
	result.Append( _dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
	result.Append(",'updatesite.ashx?id=");
	result.Append( _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append("','site.gif','site.gif']");
}
private string HtmlEncode2()
{
	StringBuilder sb = new StringBuilder();
	sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
	return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(sb.ToString()));
}
/// <summary>
/// The site path for QueryString_id is written as its IDs joined by commas, using the same loop
/// shape as DataTable1. For example, rows with IDs 1, 4 and 9 give 1,4,9, which Load wraps as
/// [1,4,9].
/// </summary>
private void DataTable2(StringBuilder result)
{
	_dataTable2Order = "";
	_dataTable2 = CMS.BLL.Utility.GetSitePath(int.Parse(QueryString_id));
if(_dataTable2 != null && _dataTable2.Rows.Count > 0)
{
	result.Append(@"
");
	_dataTable2Rows1RowIndex = 0;
	while(_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
	{
		result.Append(@"
");
		DataTable2Rows1Row1(result);
		_dataTable2Rows1RowIndex++;
		result.Append(@"
");
		int endRowIndex = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);
		if (endRowIndex > _dataTable2.Rows.Count)
		{
			endRowIndex = _dataTable2.Rows.Count;
		}
		while(_dataTable2Rows1RowIndex < endRowIndex)
		{
			DataTable2Rows1Row2(result);
			_dataTable2Rows1RowIndex++;
		}
		result.Append(@"
");
	}
	result.Append(@"
");
}
	if(_dataTable2 != null)
	{
	 _dataTable2.Dispose();
		_dataTable2 = null;
	}
}
/// <summary>
/// The first ID is written without a separator. DataTable2Rows1Row2 adds the comma before each
/// later ID.
/// </summary>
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
