/*
 * Builds the text of an admin site-tree menu page in Result. Each load caches the admin, user and
 * CMS base URLs from application.config in application state, stores the chosen site and channel
 * in the "site" cookie, and makes sure the session holds an admin account id, logging in again
 * from the "adminserveraccount" cookie or redirecting to the login page. With action "getchildren"
 * it writes the child sites of parentid as a bracketed list of node arrays, and with "getlocation"
 * it writes the comma-separated IDs that GetSitePath returns for id; otherwise it writes the HTML
 * page that draws the tree with dTree. Callers set the public QueryString fields and then call
 * GenerateActivePage or GenerateStaticPage, and both of these run Load. Control1 must run before
 * Control2, because the second login uses the server URL, key and vector that Control1 stores.
 */
using System;
using System.Web;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    using Convert = System.Convert;
/// <summary>
/// One instance serves one generation. The row helpers read the current table and row index from
/// fields instead of taking parameters, so the table loops and their helpers must not run on two
/// threads at once.
/// </summary>
public class checkcentermenu : IDisposable
{
	/// <summary>
	/// The page text builder. Load clears it before each build, so the returned reference always
	/// holds only the latest page.
	/// </summary>
	public StringBuilder Result = new StringBuilder(2184);
	/// <summary>
	/// Request values set by the caller before generating. Null means the parameter was absent, and
	/// GetUrl and the cookie logic treat null differently from an empty string.
	/// </summary>
	public string QueryStringsiteid;
	public string QueryStringchannelid;
	public string QueryString_channelid;
	public string QueryString_action;
	public string QueryString_parentid;
	public string QueryString_id;
	private string _applicationPath;
	private string _physicalApplicationPath;
	private string _directoryPath;
	/// <summary>
	/// Static-mode settings. They are read only by GetUrl and are set only by GenerateStaticPage.
	/// </summary>
	private bool _isStaticMode;
	private bool _hasBaseFileName;
	private string _generateBaseFileName;
	private string _generateFileExtension;
	private string _Url;
	private DataTable _dataTable1;
	private string _dataTable1Order;
	/// <summary>
	/// Shared cursor between DataTable1 and its row and encode helpers, which all index _dataTable1
	/// by it.
	/// </summary>
	private int _dataTable1Rows1RowIndex;
	private DataTable _dataTable2;
	private string _dataTable2Order;
	private int _dataTable2Rows1RowIndex;
	public checkcentermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
	{
		_applicationPath = applicationPath;
		_physicalApplicationPath = physicalApplicationPath;
		_directoryPath = directoryPath;
	}
	/// <summary>
	/// The finalizer and Dispose take the same path. The tables are normally disposed and nulled
	/// right after use, so this only matters if a table loop threw and left a table set.
	/// </summary>
	~checkcentermenu()
	{
		Dispose(false);
	}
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
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Active mode makes GetUrl produce query-string links such as "?siteid=5&amp;channelid=7".
	/// </summary>
	public StringBuilder GenerateActivePage()
	{
		_isStaticMode = false;
		Load();
		return Result;
	}
	/// <summary>
	/// Static mode. A null baseFileName falls back to "checkcentermenu" and switches GetUrl to its
	/// naming scheme for pages without a base name, where parameter names and values are appended
	/// to the file name.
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
			_generateBaseFileName = "checkcentermenu";
		}
		_generateFileExtension = extension;
		Load();
		// Computed after Load so that GetUrl sees the same query fields. With base name "out/" and
		// extension ".html" this gives "out/index.html".
		fileName = GetUrl(null, null);
		return Result;
	}
	private void Load()
	{
		_Url = GetBaseUrl(null);
		StringBuilder result = Result;
		// Clearing keeps a second Generate call on the same instance from adding to the previous
		// page.
		if(result.Length > 0)
		{
			result.Remove(0, result.Length);
		}
		// Runs before any output branch, so the URL cache, the cookie and the account check apply
		// to the data requests as well as to the page.
		Control1(result);
		result.Append("\r\n");
		Control2(result);
		result.Append("\r\n");
		//type:function	name:getchildren
		if(QueryString_action == "getchildren")
		{
			result.Append("\r\n[\r\n");
			DataTable1(result);
			result.Append("\r\n]\r\n");
			// HttpResponse.End ends the request by raising ThreadAbortException, so the page
			// markup below is built only when the action is neither "getchildren" nor
			// "getlocation".
			HttpContext.Current.Response.End();
			result.Append("\r\n");
		}
		//type:function	name:getlocation
		result.Append("\r\n");
		if(QueryString_action == "getlocation")
		{
			result.Append("\r\n[\r\n");
			DataTable2(result);
			result.Append("\r\n]\r\n");
			HttpContext.Current.Response.End();
			result.Append("\r\n");
		}
		//type:response	name:SimplePart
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
menu = new dTree(""menu"",""dtree"",""goods"");
menu.config.target=""main"";
");
		//type:choose	name:openedID
		int openedID;
		// If the "site" cookie holds a numeric id, the tree script is given it as openedID. A
		// missing or non-numeric id leaves the setting out.
		if(CurrentContext.GetCookie("site", "id") != null && Int32.TryParse(CurrentContext.GetCookie("site", "id"), out openedID))
		{
			result.Append(@"
menu.config.openedID=");
			result.Append(openedID);
			result.Append(@";
");
		}
		// Adds the root node 0 and asks the script to load its children, which come from the
		// "getchildren" branch above.
		result.Append(@"
menu.add(0,-1,""审核站"",false);
menu.show();
menu.getChildren(0);
</script>
</div>
</body>
</html>");
	}
	/// <summary>
	/// Builds the handler URL with the current siteid and channelid, leaving out the parameter
	/// named by key, and ends with "&amp;" when any parameter was added so a caller can append one
	/// more. For example, siteid 5 and channelid 7 give
	/// "dir/checkcentermenu.ashx?siteid=5&amp;channelid=7&amp;", and neither gives
	/// "dir/checkcentermenu.ashx?".
	/// </summary>
	private string GetBaseUrl(string key)
	{
		string result = _directoryPath + "checkcentermenu.ashx?";
		bool isFirst = true;
		if(key != "siteid" && QueryStringsiteid != null)
		{
			isFirst = false;
			result += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
		}
		if(key != "channelid" && QueryStringchannelid != null)
		{
			if(isFirst)
			{
				isFirst = false;
				result += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
			else
			{
				result += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
		}
		if(!isFirst)
		{
			result += "&";
		}
		return result;
	}
	/// <summary>
	/// Returns a link to this page in which the parameter named by key takes value instead of its
	/// current value, and a null value removes it. Active mode builds a query string, and static
	/// mode builds a file name.
	/// </summary>
	private string GetUrl(string key, string value)
	{
		if(_isStaticMode)
		{
			string result = _generateBaseFileName;
			if(_hasBaseFileName)
			{
				// With a base name, the query values are not used at all. A trailing '/' or an
				// empty base becomes "index", and the extension is added except when a key is
				// given with a null value.
				if(key == null)
				{
					if(result == "" || result[result.Length - 1] == '/')
					{
						result += "index";
					}
					result += _generateFileExtension;
				}
				else
				{
					if(value == null)
					{
						if(result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
					}
					else
					{
						if(result == "")
						{
							result = ".";
						}
						else
						{
							if(result[result.Length - 1] != '/')
							{
								result += _generateFileExtension;
							}
						}
					}
				}
			}
			else
			{
				// Without a base name, the parameter names and encoded values are appended
				// directly. For example, siteid 5 and channelid 7 give
				// "checkcentermenusiteid5channelid7" plus the extension.
				if(key == "siteid")
				{
					if(value != null)
					{
						result += "siteid" + HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if(!String.IsNullOrEmpty(QueryStringsiteid))
					{
						result += "siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
					}
				}
				if(key == "channelid")
				{
					if(value != null)
					{
						result += "channelid" + HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if(!String.IsNullOrEmpty(QueryStringchannelid))
					{
						result += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
				// The extension is left off only when a key is given with a null value.
				if(key == null || value != null)
				{
					result += _generateFileExtension;
				}
			}
			return result;
		}
		else
		{
			// Active mode always starts with "?". If neither parameter is present, the result is
			// just "?".
			string result = "?";
			bool isFirst = true;
			if(key == "siteid")
			{
				if(value != null)
				{
					isFirst = false;
					result += "siteid=" + HttpUtility.UrlEncode(value);
				}
			}
			else
			{
				if(QueryStringsiteid != null)
				{
					isFirst = false;
					result += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
				}
			}
			if(key == "channelid")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						result += "channelid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						result += "&channelid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(QueryStringchannelid != null)
				{
					if(isFirst)
					{
						isFirst = false;
						result += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else
					{
						result += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Runs its cache step only while "cmsadminurl" is missing from application state, so
	/// application.config is read at most until every value is set.
	/// </summary>
	private void Control1(StringBuilder result)
	{
		if(CurrentContext.GetApplication("cmsadminurl") == null)
		{
			string clientUrl = HttpContext.Current.Request.Url.AbsoluteUri;
			if(clientUrl.IndexOf('?') > -1)
			{
				clientUrl = clientUrl.Substring(0, clientUrl.IndexOf('?'));
			}
			clientUrl = clientUrl.Substring(0, clientUrl.LastIndexOf('/') + 1);
			System.Xml.XmlDocument xml = IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
			if(CurrentContext.GetApplication("adminservernextclienturl") == null)
			{
				if(CurrentContext.GetApplication("adminserverurl") == null)
				{
					string serverUrl = xml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
					if(serverUrl == "")
					{
						serverUrl = clientUrl + _applicationPath;
					}
					else
					{
						if(serverUrl[0] == '/')
						{
							string hostPart = clientUrl.Substring(clientUrl.IndexOf("://") + 3);
							serverUrl = clientUrl.Substring(0, clientUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else
						{
							if(serverUrl.IndexOf(":") < 0)
							{
								serverUrl = clientUrl + _applicationPath + serverUrl;
							}
						}
					}
					// The key and vector are stored with the URL and are only set when the URL was
					// missing. Control2 later reads them to decrypt the account cookie.
					HttpContext.Current.Application["adminserverurl"] = serverUrl;
					HttpContext.Current.Application["adminserverkey"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["adminservervector"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
				}
				// The next-client URL is refreshed whenever it is missing, even if the server URL
				// was already cached.
				HttpContext.Current.Application["adminservernextclienturl"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
			}
			if(CurrentContext.GetApplication("userservernextclienturl") == null)
			{
				if(CurrentContext.GetApplication("userserverurl") == null)
				{
					string serverUrl = xml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
					if(serverUrl == "")
					{
						serverUrl = clientUrl + _applicationPath;
					}
					else
					{
						if(serverUrl[0] == '/')
						{
							string hostPart = clientUrl.Substring(clientUrl.IndexOf("://") + 3);
							serverUrl = clientUrl.Substring(0, clientUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else
						{
							if(serverUrl.IndexOf(":") < 0)
							{
								serverUrl = clientUrl + _applicationPath + serverUrl;
							}
						}
					}
					HttpContext.Current.Application["userserverurl"] = serverUrl;
					HttpContext.Current.Application["userserverkey"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["userservervector"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
				}
				HttpContext.Current.Application["userservernextclienturl"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
			}
			// The CMS URL is set only once, and the admin URL is set last, so it also marks the
			// cache as filled.
			if(CurrentContext.GetApplication("cmsurl") == null)
			{
				HttpContext.Current.Application["cmsurl"] = clientUrl + _applicationPath;
			}
			HttpContext.Current.Application["cmsadminurl"] = clientUrl;
		}
		result.Append("\r\n");
		if(QueryStringsiteid != null)
		{
			// The cookie is rewritten only when the site id, or the channel stored for that site,
			// differs from the request.
			if((QueryStringsiteid != CurrentContext.GetCookie("site", "id")) || (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) || (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
			{
				HttpCookie site = HttpContext.Current.Request.Cookies["site"];
				if(site == null)
				{
					site = new HttpCookie("site");
				}
				site.Path = HttpContext.Current.Request.ApplicationPath;
				// The cookie lives for 100 days and is scoped to the application path, so it holds
				// the last site, plus one channel per site id key.
				site.Expires = DateTime.Now.AddDays(100);
				if(CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
				{
					site["id"] = QueryStringsiteid;
				}
				if(QueryStringchannelid != null)
				{
					site["" + QueryStringsiteid] = QueryStringchannelid;
				}
				// Applied after channelid, so when both are given, _channelid is the one stored.
				if(QueryString_channelid != null)
				{
					site["" + QueryStringsiteid] = QueryString_channelid;
				}
				HttpContext.Current.Response.Cookies.Add(site);
			}
		}
	}
	/// <summary>
	/// Makes sure the session holds an admin account id. Every path that cannot set one ends the
	/// response with a script that sends the top window to the admin login page, with cmsadminurl
	/// plus "index.html" as the return URL.
	/// </summary>
	private void Control2(StringBuilder result)
	{
		if(CurrentContext.GetSession("adminserveraccountid") == null)
		{
			if(CurrentContext.GetCookie("adminserveraccount", "data") != null)
			{
				try
				{
					// The cookie data is decrypted with the cached admin key and vector, and the
					// current time is appended before re-encrypting it for the relogin request.
					string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
					string reloginData = Security.AESEncrypt(accountData + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
					string reloginResult;
					reloginResult = NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
					if(reloginResult != "")
					{
						// The reply is read as comma-separated fields, with empty entries dropped:
						// the first is parsed as the account id and the second is the full name. A
						// reply that fails to parse throws and falls into the catch below.
						HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[]{Convert.ToChar(",")},StringSplitOptions.RemoveEmptyEntries)[0]);
						HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[]{Convert.ToChar(",")},StringSplitOptions.RemoveEmptyEntries)[1];
					}
					else
					{
						// An empty reply means the relogin was refused. The account cookie is
						// replaced with an empty, HttpOnly cookie before the redirect.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] domainArray = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
						// When the host is a name rather than an IP address and has at least
						// two labels, the cookie is scoped to the last two labels. For example,
						// "cms.example.org" gives ".example.org", so it replaces a cookie shared
						// across subdomains.
						HttpContext.Current.Response.Cookies.Add(new HttpCookie("adminserveraccount") { Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && domainArray.Length > 1 ? "." + domainArray[domainArray.Length - 2] + "." + domainArray[domainArray.Length - 1] : "", Path = "/", Expires = DateTime.Now.AddDays(1), HttpOnly = true });
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				catch
				{
					// Any failure while decrypting, requesting or parsing is handled like a
					// refused relogin.
					HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
					string[] domainArray = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
					HttpContext.Current.Response.Cookies.Add(new HttpCookie("adminserveraccount") { Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && domainArray.Length > 1 ? "." + domainArray[domainArray.Length - 2] + "." + domainArray[domainArray.Length - 1] : "", Path = "/", Expires = DateTime.Now.AddDays(1), HttpOnly = true });
					HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					HttpContext.Current.Response.End();
				}
			}
			else
			{
				// There is no session id and no account cookie, so the page goes straight to the
				// login page.
				HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
				HttpContext.Current.Response.End();
			}
		}
	}
	/// <summary>
	/// Writes the child sites of parentid for the current account. Int32.Parse throws if parentid
	/// is missing or not numeric, and the cast needs the session id that Control2 set.
	/// </summary>
	private void DataTable1(StringBuilder result)
	{
		_dataTable1Order = "";
		_dataTable1 = Utility.GetEditorSiteTop((Int32)CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryString_parentid), 3);
		if(_dataTable1 != null && _dataTable1.Rows.Count > 0)
		{
			result.Append("\r\n");
			_dataTable1Rows1RowIndex = 0;
			// The first row is written with "[" and the remaining rows with ",[", so three rows
			// give "[a],[b],[c]" and one row gives "[a]". After the inner loop the index equals
			// Rows.Count, so the outer loop makes a single pass.
			while(_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
			{
				result.Append("\r\n");
				DataTable1Rows1Row1(result);
				_dataTable1Rows1RowIndex++;
				result.Append("\r\n");
				int endIndex = _dataTable1Rows1RowIndex + _dataTable1.Rows.Count - 1;
				if(endIndex > _dataTable1.Rows.Count)
				{
					endIndex = _dataTable1.Rows.Count;
				}
				while(_dataTable1Rows1RowIndex < endIndex)
				{
					DataTable1Rows1Row2(result);
					_dataTable1Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
		}
		// The table is released right after writing, so the field is null again between requests.
		if(_dataTable1 != null)
		{
			_dataTable1.Dispose();
			_dataTable1 = null;
		}
	}
	private void DataTable1Rows1Row1(StringBuilder result)
	{
		// Each node is emitted as
		// [ID,'FullName',ChildCount,'checkarticle.ashx?siteid=ID','site.gif','site.gif'], with
		// FullName HTML-encoded and script-escaped inside the single quotes.
		result.Append("[");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
		result.Append(",'");
		result.Append(HtmlEncode1());
		result.Append("',");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"]);
		result.Append(",'checkarticle.ashx?siteid=");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
		result.Append("','site.gif','site.gif']");
	}
	/// <summary>
	/// HTML-encodes the current row's FullName and then applies JavaScript string encoding, so the
	/// name can sit inside the single-quoted literal of the node array.
	/// </summary>
	private string HtmlEncode1()
	{
		StringBuilder buffer = new StringBuilder();
		buffer.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"]);
		return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(buffer.ToString()));
	}
	/// <summary>
	/// Same node format as DataTable1Rows1Row1, with a leading comma for rows after the first.
	/// </summary>
	private void DataTable1Rows1Row2(StringBuilder result)
	{
		result.Append(",[");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
		result.Append(",'");
		result.Append(HtmlEncode2());
		result.Append("',");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"]);
		result.Append(",'checkarticle.ashx?siteid=");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
		result.Append("','site.gif','site.gif']");
	}
	private string HtmlEncode2()
	{
		StringBuilder buffer = new StringBuilder();
		buffer.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"]);
		return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(buffer.ToString()));
	}
	/// <summary>
	/// Writes the IDs from GetSitePath for id, separated by commas. For example, rows 1, 4 and 9
	/// give "1,4,9". Int32.Parse throws if id is missing or not numeric.
	/// </summary>
	private void DataTable2(StringBuilder result)
	{
		_dataTable2Order = "";
		_dataTable2 = Utility.GetSitePath(Int32.Parse(QueryString_id));
		if(_dataTable2 != null && _dataTable2.Rows.Count > 0)
		{
			result.Append("\r\n");
			_dataTable2Rows1RowIndex = 0;
			while(_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
			{
				result.Append("\r\n");
				DataTable2Rows1Row1(result);
				_dataTable2Rows1RowIndex++;
				result.Append("\r\n");
				int endIndex = _dataTable2Rows1RowIndex + _dataTable2.Rows.Count - 1;
				if(endIndex > _dataTable2.Rows.Count)
				{
					endIndex = _dataTable2.Rows.Count;
				}
				while(_dataTable2Rows1RowIndex < endIndex)
				{
					DataTable2Rows1Row2(result);
					_dataTable2Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
		}
		if(_dataTable2 != null)
		{
			_dataTable2.Dispose();
			_dataTable2 = null;
		}
	}
	/// <summary>
	/// Writes the first ID without a separator, and DataTable2Rows1Row2 below writes each later ID
	/// with a leading comma.
	/// </summary>
	private void DataTable2Rows1Row1(StringBuilder result)
	{
		result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]);
	}
	private void DataTable2Rows1Row2(StringBuilder result)
	{
		result.Append(",");
		result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]);
	}
}
}
