/*
 * Builds the HTML for a CMS admin dashboard page about one site: the recent articles and quotes
 * the current account handled, plus counts of published, pending and rejected items.
 * GenerateActivePage or GenerateStaticPage sets the mode and calls Load. Load clears the shared
 * Result builder, runs Control1 (caches server URLs in application state and syncs the "site"
 * cookie) and Control2 (restores the login session from an encrypted cookie or redirects to
 * login), checks site permission, then appends the page markup through DataRow1. DataRow1 picks
 * one of two layouts by account role. The DataTable methods fill the recent-item lists, keeping
 * the current table and row index in fields that the row and encode helpers read. The query string
 * fields must be set before generating, and the instance is disposable because it holds DataTables
 * between steps.
 */
namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// Each generate call reuses the same Result builder and per-table fields, so one instance
	/// produces one page at a time and values from an earlier call are overwritten.
	/// </summary>
	public class prompt :
	System.IDisposable
	{
		/// <summary>
		/// Site id from the query string. Every data call parses it with Int32.Parse, so it must be
		/// a decimal integer string by the time Load runs; a null value makes the parse throw.
		/// GetBaseUrl and the edit links append it without URL encoding.
		/// </summary>
		public string QueryStringsiteid;
		/// <summary>
		/// Channel id. It isn't used for data queries here; it is only carried, URL-encoded, into
		/// the generated URLs and stored in the "site" cookie under the site id subkey.
		/// </summary>
		public string QueryStringchannelid;
		/// <summary>
		/// A second channel id, read only by Control1. When set, it is written to the cookie after
		/// QueryStringchannelid and so overrides it.
		/// </summary>
		public string QueryString_channelid;
		
		/// <summary>
		/// Output buffer returned by both generate methods. Load empties it first, so a caller that
		/// keeps the returned reference sees it overwritten on the next call.
		/// </summary>
		public System.Text.StringBuilder Result = new System.Text.StringBuilder(16673);
		
		/// <summary>
		/// Paths given to the constructor. _applicationPath is appended to the page directory URL
		/// to form server URLs, _physicalApplicationPath locates application.config on disk, and
		/// _directoryPath prefixes the self link built by GetBaseUrl.
		/// </summary>
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Static-generation state set by GenerateStaticPage and read only by GetUrl.
		/// GenerateActivePage clears only _isStaticMode, leaving the other values from any earlier
		/// static call in place.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Self link of this page, computed once per Load by GetBaseUrl(null). Every edit link
		/// passes it, URL-encoded, as its backurl.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Site row fetched by DataRow1. HtmlEncode1 reads it, and DataRow1 disposes its table once
		/// the markup is built.
		/// </summary>
		private System.Data.DataRow _dataRow1;
		/// <summary>
		/// Marks that the first layout branch in DataRow1 has been taken, so the second one is
		/// skipped.
		/// </summary>
		private bool _choose1IsBreak;
		/// <summary>
		/// Each numbered table holds one recent-item list while it is rendered. Its row index field
		/// is the cursor that the row and encode helpers read. The Order strings are set to empty
		/// before each fetch.
		/// </summary>
		private System.Data.DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;
		private System.Data.DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;
		private System.Data.DataTable _dataTable3;
		private string _dataTable3Order;
		private int _dataTable3Rows1RowIndex;
		private System.Data.DataTable _dataTable4;
		private string _dataTable4Order;
		private int _dataTable4Rows1RowIndex;
		
		/// <summary>
		/// Stores the paths only; no request work happens until a generate method runs.
		/// </summary>
		public prompt(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			this._applicationPath = applicationPath;
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
		}
	/// <summary>
	/// The finalizer runs the same cleanup as Dispose in case the caller never disposes the
	/// instance.
	/// </summary>
	~prompt()
	{
		this.Dispose(false);
	}
	
	/// <summary>
	/// Disposes the site row's table and the four list tables if any are still held, for instance
	/// when rendering stopped early with an exception. The finalizer and Dispose() take the same
	/// path here because isDisposing is not checked. Each field is nulled, so repeated calls do
	/// nothing further.
	/// </summary>
	protected virtual void Dispose(bool isDisposing)
	{
		if (this._dataRow1 != null)
		{
			this._dataRow1.Table.Dispose();
			this._dataRow1 = null;
		}
		if (this._dataTable1 != null)
		{
			this._dataTable1.Dispose();
			this._dataTable1 = null;
		}
		if (this._dataTable2 != null)
		{
			this._dataTable2.Dispose();
			this._dataTable2 = null;
		}
		if (this._dataTable3 != null)
		{
			this._dataTable3.Dispose();
			this._dataTable3 = null;
		}
		if (this._dataTable4 != null)
		{
			this._dataTable4.Dispose();
			this._dataTable4 = null;
		}
	}
	
	/// <summary>
	/// Releases the tables and suppresses finalization, since the cleanup has already run.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	
	/// <summary>
	/// Renders for the live request; links built in this mode use the query-string form.
	/// </summary>
	public System.Text.StringBuilder GenerateActivePage()
	{
		_isStaticMode = false;
		
		this.Load();
		
		return this.Result;
	}
	
	/// <summary>
	/// Renders for writing to a file and returns the file name through fileName. A null
	/// baseFileName falls back to "prompt" with _hasBaseFileName false, which makes GetUrl build
	/// the name from the query values. For example, siteid "3", channelid "7" and extension ".html"
	/// give "promptsiteid3channelid7.html", while a given base such as "news/" gives
	/// "news/index.html".
	/// </summary>
	public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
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
			_generateBaseFileName = "prompt";
		}
		
		_generateFileExtension = extension;
		
		this.Load();
		
		// The name is computed after Load, from the same query fields that drove the render.
		fileName = GetUrl(null, null);
		
		return this.Result;
	}
	
	/// <summary>
	/// Call order matters here. Control1 must run before Control2, because Control2 reads the
	/// adminserver key, vector and URL that Control1 caches in application state. Both must run
	/// before the permission check, which unboxes the session account id that Control2 either sets
	/// or ends the response without.
	/// </summary>
	private void Load()
	{
		// _Url must be set before DataRow1 runs, since every edit link embeds it.
		_Url = GetBaseUrl(null);
		System.Text.StringBuilder result = this.Result;
		
		// The builder is cleared rather than replaced, so callers who already hold Result keep the
		// same instance.
		if (result.Length > 0)
		{
			result.Remove(0, result.Length);
		}
		
		Control1(result);
		result.Append("\r\n");
		Control2(result);
		result.Append("\r\n");
		// Permission gate. Account id 10001 passes outright; any other account passes if it is a
		// manager of the site or holds permission 1 on it. Otherwise a no-permission message is
		// appended and the response is ended, which stops the request before the page markup
		// below.
		if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), (byte)(1)))
		{
			result.Append("\r\n没有权限\r\n");
			System.Web.HttpContext.Current.Response.End();
			result.Append("\r\n");
		}
		// From here the page skeleton is written; DataRow1 fills the body between the body tags.
		result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n</head>\r\n<body>\r\n");
		this.DataRow1(result);
		result.Append("\r\n</body>\r\n</html>");
		
	}
	
	/// <summary>
	/// Builds this page's own link from the current query values, each followed by "&amp;" so more
	/// parameters can be appended; key names one parameter to leave out. For example,
	/// _directoryPath "/admin/", siteid "3", channelid "a b" and key null give
	/// "/admin/prompt.ashx?siteid=3&amp;channelid=a+b&amp;". With no values set, the result stays
	/// "/admin/prompt.ashx?". The siteid value is appended as is, while channelid is URL-encoded.
	/// </summary>
	private string GetBaseUrl(string key)
	{
		string result = _directoryPath + "prompt.ashx?";
		bool first = true;
		
		if (key != "siteid" && this.QueryStringsiteid != null)
		{
			first = false;
			result += "siteid=" + this.QueryStringsiteid;
		}
		
		if (key != "channelid" && this.QueryStringchannelid != null)
		{
			if (first)
			{
				first = false;
				result += "channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid);
			}
			else
			{
				result += "&channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid);
			}
		}
		
		// A single trailing "&" is added only when at least one parameter was written.
		if (!first)
		{
			result += "&";
		}
		return result;
	}
	
	/// <summary>
	/// Returns a link or file name for this page in which key's value is replaced by value (a null
	/// value drops it) and the other parameters keep their query values. In active mode the result
	/// is a query string such as "?siteid=3&amp;channelid=7"; in static mode it is a file name.
	/// </summary>
	private string GetUrl(string key, string value)
	{
		string result;
		
		// Static mode returns from inside this block, so the query-string code below runs only for
		// active pages.
		if (_isStaticMode)
		{
			result = _generateBaseFileName;
			
			// With an explicit base name, the query values are ignored; only the base, "index" and
			// the extension are combined.
			if (_hasBaseFileName)
			{
				if (key == null)
				{
					// A base that is empty or ends with "/" names a directory, so "index" is
					// appended. An empty base becomes "index" plus the extension, and "docs/"
					// becomes "docs/index" plus the extension.
					if (result == "" || result[result.Length - 1] == '/')
					{
						result += "index";
					}
					
					result += _generateFileExtension;
				}
				else
				{
					// With a key but no value, the result gets no extension, only the "index"
					// completion for directory bases.
					if (value == null)
					{
						if (result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
					}
					else
					{
						// With both a key and a value, an empty base becomes ".", a base ending in
						// "/" is returned unchanged, and only other bases get the extension.
						if (result == "")
						{
							result = ".";
						}
						else if (result[result.Length - 1] != '/')
						{
							result += _generateFileExtension;
						}
					}
				}
			}
			else
			{
				// Without a base name, parameters are joined as name followed by value with no
				// separators, siteid before channelid. For example, base "prompt", key "siteid",
				// value "5" and channelid "7" give "promptsiteid5channelid7".
				if (key == "siteid")
				{
					if (value != null)
					{
						result += "siteid" + value;
					}
				}
				else if (!System.String.IsNullOrEmpty(this.QueryStringsiteid))
				{
					result += "siteid" + this.QueryStringsiteid;
				}
				
				if (key == "channelid")
				{
					if (value != null)
					{
						result += "channelid" + System.Web.HttpUtility.UrlEncode(value);
					}
				}
				else if (!System.String.IsNullOrEmpty(this.QueryStringchannelid))
				{
					result += "channelid" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid);
				}
				
				// The extension is added unless a key was given with a null value.
				if (key == null || value != null)
				{
					result += _generateFileExtension;
				}
			}
			return result;
		}
		
		// Active mode: the same parameter rules produce "?siteid=...&channelid=...", with "&" only
		// between parameters. If nothing is set, the result is just "?".
		result = "?";
		
		bool first = true;
		
		// A matching key replaces the stored value, and a null value drops that parameter
		// entirely.
		if (key == "siteid")
		{
			if (value != null)
			{
				first = false;
				result += "siteid=" + value;
			}
		}
		else if (this.QueryStringsiteid != null)
		{
			first = false;
			result += "siteid=" + this.QueryStringsiteid;
		}
		
		if (key == "channelid")
		{
			if (value != null)
			{
				if (first)
				{
					first = false;
					result += "channelid=" + System.Web.HttpUtility.UrlEncode(value);
				}
				else
				{
					result += "&channelid=" + System.Web.HttpUtility.UrlEncode(value);
				}
			}
		}
		else if (this.QueryStringchannelid != null)
		{
			if (first)
			{
				first = false;
				result += "channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid);
			}
			else
			{
				result += "&channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Runs its setup block until "cmsadminurl" is cached in application state. That block derives
	/// the admin directory URL from the request, reads application.config, and stores server URLs,
	/// keys and vectors. On every call, the method then syncs the "site" cookie with the query's
	/// site and channel ids.
	/// </summary>
	private void Control1(System.Text.StringBuilder result)
	{
		{
			if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				
				if (url.IndexOf((char)('?')) > -1)
				{
					url = url.Substring(0, url.IndexOf((char)('?')));
				}
				
				url = url.Substring(0, url.LastIndexOf((char)('/')) + 1);
				// The config needs adminserver and userserver elements with serverurl, key, vector
				// and nextclienturl attributes; a missing element or attribute throws here.
				System.Xml.XmlDocument config = LordaTor.IOUtility.ConfigFile.Read(this._physicalApplicationPath + "application.config");
				
				// The nextclienturl check guards the whole block. Server settings are re-read only
				// when that entry is missing, and the URL, key and vector only when the server URL
				// is also missing.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						
						if (serverUrl == "")
						{
							serverUrl = url + _applicationPath;
						}
						else if (serverUrl[0] == '/')
						{
							// The host is everything after "://" up to the next "/". The directory
							// URL built above ends with "/", so a slash after the host is present.
							string host = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf((char)('/'))) + serverUrl;
						}
						else if (serverUrl.IndexOf(":") < 0)
						{
							serverUrl = url + _applicationPath + serverUrl;
						}
						
						System.Web.HttpContext.Current.Application[("adminserverurl")] = serverUrl;
						
						System.Web.HttpContext.Current.Application[("adminserverkey")] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						
						System.Web.HttpContext.Current.Application[("adminservervector")] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					
					System.Web.HttpContext.Current.Application[("adminservernextclienturl")] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				
				// The user server settings go through the same sequence and the same normalisation
				// rules.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						
						if (serverUrl == "")
						{
							serverUrl = url + _applicationPath;
						}
						else if (serverUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf((char)('/'))) + serverUrl;
						}
						else if (serverUrl.IndexOf(":") < 0)
						{
							serverUrl = url + _applicationPath + serverUrl;
						}
						
						System.Web.HttpContext.Current.Application[("userserverurl")] = serverUrl;
						
						System.Web.HttpContext.Current.Application[("userserverkey")] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						
						System.Web.HttpContext.Current.Application[("userservervector")] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					
					System.Web.HttpContext.Current.Application[("userservernextclienturl")] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				
				// cmsurl is set only if absent, while cmsadminurl is written last. That makes
				// cmsadminurl the value that stops this block from running again.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null)
				{
					System.Web.HttpContext.Current.Application[("cmsurl")] = url + _applicationPath;
				}
				System.Web.HttpContext.Current.Application[("cmsadminurl")] = url;
			}
			result.Append("\r\n");
			
			// The cookie is touched only when a site id is in the query.
			if (this.QueryStringsiteid != null)
			{
				// The cookie is rewritten only when something differs: the stored site id, or the
				// channel stored under this site's id compared with either channel id given.
				if (this.QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") || this.QueryStringchannelid != null && this.QueryStringchannelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid) || this.QueryString_channelid != null && this.QueryString_channelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid))
				{
					System.Web.HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
					
					if (cookie == null)
					{
						cookie = new System.Web.HttpCookie("site");
					}
					
					// The path is reset to the application path and the expiry pushed 100 days out
					// on every rewrite, including when an existing request cookie is reused.
					cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = System.DateTime.Now.AddDays(100);
					
					if (LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid)
					{
						cookie["id"] = this.QueryStringsiteid;
					}
					
					// The channel is stored under a subkey named after the site id, so each site
					// keeps its own last channel. When both channel fields are set, the later
					// write of QueryString_channelid wins.
					if (this.QueryStringchannelid != null)
					{
						cookie[this.QueryStringsiteid] = this.QueryStringchannelid;
					}
					
					if (this.QueryString_channelid != null)
					{
						cookie[this.QueryStringsiteid] = this.QueryString_channelid;
					}
					
					System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
	}
	
	/// <summary>
	/// Makes sure the session holds the admin account id. When it is absent, the method tries a
	/// silent re-login from the encrypted "adminserveraccount" cookie. On an empty reply or any
	/// exception, it replaces the cookie and redirects the top window to the admin login page; with
	/// no cookie at all, it redirects straight away. It relies on the adminserver entries cached by
	/// Control1.
	/// </summary>
	private void Control2(System.Text.StringBuilder result)
	{
		{
			if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie payload is decrypted, suffixed with "," and the current time,
						// then re-encrypted with the same key and vector before being sent, so
						// each relogin request carries a value that differs from the last.
						string data = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						string newData = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
					
						// The login server is called with a 10000 timeout argument and UTF-8
						// decoding. A non-empty reply is read as comma-separated fields, with the
						// account id first and the full name second.
						string reply = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + newData, 10000, System.Text.Encoding.UTF8);
						
						if (reply != "")
						{
							// The reply is split twice with empty entries removed. A reply with
							// fewer than two fields, or a non-numeric first field, throws; that
							// lands in the catch below and is handled like a failed login.
							System.Web.HttpContext.Current.Session[("adminserveraccountid")] = System.Int32.Parse(reply.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries)[0]);
							System.Web.HttpContext.Current.Session[("adminserveraccountfullname")] = reply.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// Remove only drops the cookie from this response's collection; the
							// replacement added below is what reaches the browser.
							System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							
							string[] host = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, System.StringSplitOptions.RemoveEmptyEntries);
							System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
							
							// The replacement cookie goes on the last two host labels, so "a.b.c"
							// gives ".b.c" and the cookie is shared across sibling subdomains. A
							// single-label host such as "localhost", or a host given as an
							// IP address, gets an empty domain instead.
							cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns && host.Length > 1) ? ("." + host[host.Length - 2] + "." + host[host.Length - 1]) : "";
							
							cookie.Path = "/";
							
							cookie.Expires = System.DateTime.Now.AddDays(1);
							
							cookie.HttpOnly = true;
							System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
							// The script sets top.location, so a page shown inside a frame sends
							// the whole window to login. backurl points at the admin index page so
							// login can return there.
							System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							// Ending the response stops the rest of the page, leaving the redirect
							// script as the page output.
							System.Web.HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Same cookie replacement and redirect as the empty-reply case, covering
						// any failure while decrypting, requesting or parsing the reply. The
						// domain rule matches the one described above.
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						
						string[] host = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, System.StringSplitOptions.RemoveEmptyEntries);
						System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
						
						cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns && host.Length > 1) ? ("." + host[host.Length - 2] + "." + host[host.Length - 1]) : "";
						
						cookie.Path = "/";
						
						cookie.Expires = System.DateTime.Now.AddDays(1);
						
						cookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
						System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						System.Web.HttpContext.Current.Response.End();
					}
				}
				else
				{
					// No session and no cookie: the user is sent straight to login.
					System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					System.Web.HttpContext.Current.Response.End();
				}
			}
		}
	}
	
	/// <summary>
	/// Renders the page body for the site named by QueryStringsiteid: a heading with the site's
	/// encoded full name, then one of two dashboard layouts. If GetSite returns null, nothing is
	/// written for the body.
	/// </summary>
	private void DataRow1(System.Text.StringBuilder result)
	{
		{
			this._dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(System.Int32.Parse(this.QueryStringsiteid));
			
			if (this._dataRow1 != null)
			{
				result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
				result.Append(this.HtmlEncode1());
				result.Append("</h2></td>\r\n<td align=\"right\"></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n");
				this._choose1IsBreak = false;
				result.Append("\r\n");
				
				// The two "if (!_choose1IsBreak)" blocks act as a choose: the first branch taken
				// sets the flag, so the later one is skipped. Since the flag was just reset, this
				// first test always passes.
				if (!this._choose1IsBreak)
				{
					// Account 10001 and site managers get the first layout: their recent lists,
					// plus per-item counts for themselves and for all staff.
					if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
					{
						this._choose1IsBreak = true;
						result.Append("\r\n\r\n<table>\r\n<tr>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"380\" cellspacing=\"0\">\r\n<thead><th>最近处理的文章</th></thead>\r\n<tbody>\r\n");
						this.DataTable1(result);
						result.Append("\r\n</tbody>\r\n</table>\r\n</div>\r\n</td>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"200\" cellspacing=\"0\">\r\n<thead><th colspan=\"2\">我的文章工作量</th></thead>\r\n<tr><td width=\"170\">今天发稿量:</td><td>");
						// Each count row pairs a start and end time. Today runs from the start of
						// today to 23:59:59. Yesterday ends one second before today starts. Week,
						// month and year end at 23:59:59 of their last day. The total, pending and
						// rejected rows pass null for both bounds. The three flags after the
						// account id differ only on the pending (false, false, false) and rejected
						// (false, true, false) rows.
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>昨日发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds((double) - 1)));
						result.Append("</td></tr>\r\n<tr><td>本周发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本月发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本年发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>总发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, null));
						result.Append("</td></tr>\r\n<tr><td>待审核文章:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, false, false, null, null));
						result.Append("</td></tr>\r\n<tr><td>被退稿文章:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, false, null, null));
						result.Append("</td></tr>\r\n</table>\r\n</div>\r\n</td>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"200\" cellspacing=\"0\">\r\n<thead><th colspan=\"2\">全体人员的文章工作量</th></thead>\r\n<tr><td width=\"170\">今天发稿量:</td><td>");
						// The all-staff column uses the GetCount overload without an account id,
						// with the same flags and time ranges as the personal column.
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>昨日发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds((double) - 1)));
						result.Append("</td></tr>\r\n<tr><td>本周发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本月发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本年发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>总发稿量:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, null, null));
						result.Append("</td></tr>\r\n<tr><td>待审核文章:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, false, false, null, null));
						result.Append("</td></tr>\r\n<tr><td>被退稿文章:</td><td>");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, false, null, null));
						result.Append("</td></tr>\r\n</table>\r\n</div>\r\n</td>\r\n</tr>\r\n</table>\r\n<br/>\r\n<table>\r\n<tr>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"380\" cellspacing=\"0\">\r\n<thead><th>最近处理的引用</th></thead>\r\n<tbody>\r\n");
						// Quotes repeat the article layout, using CMSQuote counts and updatequote
						// links.
						this.DataTable2(result);
						result.Append("\r\n</tbody>\r\n</table>\r\n</div>\r\n</td>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"200\" cellspacing=\"0\">\r\n<thead><th colspan=\"2\">我的引用工作量</th></thead>\r\n<tr><td width=\"170\">今天发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>昨日发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds((double) - 1)));
						result.Append("</td></tr>\r\n<tr><td>本周发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本月发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本年发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>总发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, null));
						result.Append("</td></tr>\r\n<tr><td>待审核引用:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, false, false, null, null));
						result.Append("</td></tr>\r\n<tr><td>被退稿引用:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, false, null, null));
						result.Append("</td></tr>\r\n</table>\r\n</div>\r\n</td>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"200\" cellspacing=\"0\">\r\n<thead><th colspan=\"2\">全体人员的引用工作量</th></thead>\r\n<tr><td width=\"170\">今天发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>昨日发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds((double) - 1)));
						result.Append("</td></tr>\r\n<tr><td>本周发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本月发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>本年发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
						result.Append("</td></tr>\r\n<tr><td>总发稿量:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, true, null, null));
						result.Append("</td></tr>\r\n<tr><td>待审核引用:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, false, false, null, null));
						result.Append("</td></tr>\r\n<tr><td>被退稿引用:</td><td>");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), false, true, false, null, null));
						result.Append("</td></tr>\r\n</table>\r\n</div>\r\n</td>\r\n</tr>\r\n</table>\r\n\r\n");
					}
				}
				result.Append("\r\n");
				
				// Everyone else gets the second layout: their own recent lists and counts only,
				// with no all-staff column.
				if (!this._choose1IsBreak)
				{
					result.Append("\r\n\r\n<table>\r\n<tr>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"380\" cellspacing=\"0\">\r\n<thead><th>最近处理的文章</th></thead>\r\n<tbody>\r\n");
					this.DataTable3(result);
					result.Append("\r\n</tbody>\r\n</table>\r\n</div>\r\n</td>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"200\" cellspacing=\"0\">\r\n<thead><th colspan=\"2\">我的文章工作量</th></thead>\r\n<tr><td width=\"170\">今天发稿量:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>昨日发稿量:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds((double) - 1)));
					result.Append("</td></tr>\r\n<tr><td>本周发稿量:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>本月发稿量:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>本年发稿量:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>总发稿量:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, null));
					result.Append("</td></tr>\r\n<tr><td>待审核文章:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, false, false, null, null));
					result.Append("</td></tr>\r\n<tr><td>被退稿文章:</td><td>");
					result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, false, null, null));
					result.Append("</td></tr>\r\n");
					
					// Accounts holding permission 3 on the site get an extra row counting pending
					// items in the channels where they hold that permission.
					if (LordaTor.CMS.BLL.Utility.ExistsPermissions(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), (byte)(3)))
					{
						result.Append("\r\n<tr>\r\n<td>需要我审核的:</td>\r\n<td>\r\n");
						result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), System.Int32.Parse(this.QueryStringsiteid), (byte)(3)), false, false, false, null, null));
						result.Append("\r\n</td>\r\n</tr>\r\n");
					}
					result.Append("\r\n</table>\r\n</div>\r\n</td>\r\n</tr>\r\n</table>\r\n<br/>\r\n<table>\r\n<tr>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"380\" cellspacing=\"0\">\r\n<thead><th>最近处理的引用</th></thead>\r\n<tbody>\r\n");
					this.DataTable4(result);
					result.Append("\r\n</tbody>\r\n</table>\r\n</div>\r\n</td>\r\n<td valign=\"top\">\r\n<div class=\"datagrid\">\r\n<table width=\"200\" cellspacing=\"0\">\r\n<thead><th colspan=\"2\">我的引用工作量</th></thead>\r\n<tr><td width=\"170\">今天发稿量:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>昨日发稿量:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds((double) - 1)));
					result.Append("</td></tr>\r\n<tr><td>本周发稿量:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>本月发稿量:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>本年发稿量:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
					result.Append("</td></tr>\r\n<tr><td>总发稿量:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, null));
					result.Append("</td></tr>\r\n<tr><td>待审核引用:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, false, false, null, null));
					result.Append("</td></tr>\r\n<tr><td>被退稿引用:</td><td>");
					result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, false, null, null));
					result.Append("</td></tr>\r\n");
					
					if (LordaTor.CMS.BLL.Utility.ExistsPermissions(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), (byte)(3)))
					{
						result.Append("\r\n<tr>\r\n<td>需要我审核的:</td>\r\n<td>\r\n");
						result.Append(LordaTor.CMSQuote.BLL.Utility.GetCount(System.Int32.Parse(this.QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), System.Int32.Parse(this.QueryStringsiteid), (byte)(3)), false, false, false, null, null));
						result.Append("\r\n</td>\r\n</tr>\r\n");
					}
					result.Append("\r\n</table>\r\n</div>\r\n</td>\r\n</tr>\r\n</table>\r\n");
				}
				result.Append("\r\n");
				result.Append("\r\n\r\n");
				// The site row's table is released as soon as the body is written, rather than
				// waiting for Dispose.
				this._dataRow1.Table.Dispose();
				this._dataRow1 = null;
			}
		}
	}
	
	/// <summary>
	/// Reads FullName from the current site row, so DataRow1 must have set _dataRow1 first. The
	/// value is HTML-encoded so any markup in the name is shown as text.
	/// </summary>
	private string HtmlEncode1()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataRow1["FullName"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Fetches recent articles for the current account (passing 8 as the count) and writes one
	/// table row per item, alternating plain and striped rows. Each loop pass writes a plain row,
	/// then a striped one if a row remains. For example, 3 rows give plain, striped, plain, and the
	/// loop ends with the index at 3. A null or empty table writes nothing.
	/// </summary>
	private void DataTable1(System.Text.StringBuilder result)
	{
		{
			this._dataTable1Order = "";
		this._dataTable1 = LordaTor.CMSArticle.BLL.Utility.GetArticleTop(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, (int)(8));
			
			if (this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n");
				this._dataTable1Rows1RowIndex = 0;
				
				while (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
				{
					result.Append("\r\n");
					this.DataTable1Rows1Row1(result);
					this._dataTable1Rows1RowIndex++;
					result.Append("\r\n");
					
					// Guards the second row of a pass, so an odd row count never reads past the
					// last row.
					if (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
					{
						this.DataTable1Rows1Row2(result);
						this._dataTable1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			
			// The table is disposed and cleared right after rendering, so the helpers below can
			// only run inside this method's loop.
			if (this._dataTable1 != null)
			{
				this._dataTable1.Dispose();
				this._dataTable1 = null;
			}
		}
	}
	
	/// <summary>
	/// Writes a plain row linking to the article editor, with the site id, the row's ID and this
	/// page's URL as backurl. It reads the row at _dataTable1Rows1RowIndex, so the caller must not
	/// advance the index before this returns.
	/// </summary>
	private void DataTable1Rows1Row1(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\">\r\n<a href=\"updatearticle.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode1());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode2());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Encodes the whole self link as one query value. For example,
	/// "/admin/prompt.ashx?siteid=3&amp;" becomes "%2fadmin%2fprompt.ashx%3fsiteid%3d3%26", so its
	/// own "?" and "&amp;" don't split the edit link's query.
	/// </summary>
	private string UrlEncode1()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// HTML-encodes the current row's Title so markup in a title appears as text in the link.
	/// </summary>
	private string HtmlEncode2()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Same as DataTable1Rows1Row1 but with the "stripe" class, used for every second row.
	/// </summary>
	private void DataTable1Rows1Row2(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr class=\"stripe\">\r\n<td class=\"title\">\r\n<a href=\"updatearticle.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode2());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode3());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Encodes _Url for the backurl parameter in the same way as UrlEncode1.
	/// </summary>
	private string UrlEncode2()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Title of the current row, HTML-encoded as in HtmlEncode2.
	/// </summary>
	private string HtmlEncode3()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Quote counterpart of DataTable1: GetQuoteTop with count 8, rows linking to the quote editor,
	/// and the same alternating loop and disposal.
	/// </summary>
	private void DataTable2(System.Text.StringBuilder result)
	{
		{
			this._dataTable2Order = "";
		this._dataTable2 = LordaTor.CMSQuote.BLL.Utility.GetQuoteTop(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, (int)(8));
			
			if (this._dataTable2 != null && this._dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n");
				this._dataTable2Rows1RowIndex = 0;
				
				while (this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
				{
					result.Append("\r\n");
					this.DataTable2Rows1Row1(result);
					this._dataTable2Rows1RowIndex++;
					result.Append("\r\n");
					
					if (this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
					{
						this.DataTable2Rows1Row2(result);
						this._dataTable2Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			
			if (this._dataTable2 != null)
			{
				this._dataTable2.Dispose();
				this._dataTable2 = null;
			}
		}
	}
	
	/// <summary>
	/// Plain quote row: reads _dataTable2 at the current index, with ID in the link and Title as
	/// the text.
	/// </summary>
	private void DataTable2Rows1Row1(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\">\r\n<a href=\"updatequote.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode3());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode4());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Encodes _Url for the backurl parameter, as the other UrlEncode helpers do.
	/// </summary>
	private string UrlEncode3()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Current quote title, HTML-encoded.
	/// </summary>
	private string HtmlEncode4()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Striped quote row, used for every second item.
	/// </summary>
	private void DataTable2Rows1Row2(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr class=\"stripe\">\r\n<td class=\"title\">\r\n<a href=\"updatequote.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode4());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode5());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Same encoding of _Url as the other UrlEncode helpers.
	/// </summary>
	private string UrlEncode4()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Current quote title, HTML-encoded.
	/// </summary>
	private string HtmlEncode5()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Article list for the second layout. It runs the same query and rendering as DataTable1 but
	/// keeps its own fields.
	/// </summary>
	private void DataTable3(System.Text.StringBuilder result)
	{
		{
			this._dataTable3Order = "";
		this._dataTable3 = LordaTor.CMSArticle.BLL.Utility.GetArticleTop(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, (int)(8));
			
			if (this._dataTable3 != null && this._dataTable3.Rows.Count > 0)
			{
				result.Append("\r\n");
				this._dataTable3Rows1RowIndex = 0;
				
				while (this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
				{
					result.Append("\r\n");
					this.DataTable3Rows1Row1(result);
					this._dataTable3Rows1RowIndex++;
					result.Append("\r\n");
					
					if (this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
					{
						this.DataTable3Rows1Row2(result);
						this._dataTable3Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			
			if (this._dataTable3 != null)
			{
				this._dataTable3.Dispose();
				this._dataTable3 = null;
			}
		}
	}
	
	/// <summary>
	/// Plain article row of the second layout, reading _dataTable3 at the current index.
	/// </summary>
	private void DataTable3Rows1Row1(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\">\r\n<a href=\"updatearticle.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode5());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode6());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Encodes _Url as the backurl value for second-layout article rows.
	/// </summary>
	private string UrlEncode5()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Current article title from _dataTable3, HTML-encoded.
	/// </summary>
	private string HtmlEncode6()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Striped article row of the second layout, used for every second item.
	/// </summary>
	private void DataTable3Rows1Row2(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr class=\"stripe\">\r\n<td class=\"title\">\r\n<a href=\"updatearticle.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode6());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode7());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Same encoding of _Url as UrlEncode5.
	/// </summary>
	private string UrlEncode6()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Current article title from _dataTable3, HTML-encoded.
	/// </summary>
	private string HtmlEncode7()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Quote list for the second layout, mirroring DataTable2 with its own fields.
	/// </summary>
	private void DataTable4(System.Text.StringBuilder result)
	{
		{
			this._dataTable4Order = "";
		this._dataTable4 = LordaTor.CMSQuote.BLL.Utility.GetQuoteTop(System.Int32.Parse(this.QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), false, true, true, null, (int)(8));
			
			if (this._dataTable4 != null && this._dataTable4.Rows.Count > 0)
			{
				result.Append("\r\n");
				this._dataTable4Rows1RowIndex = 0;
				
				while (this._dataTable4.Rows.Count > this._dataTable4Rows1RowIndex)
				{
					result.Append("\r\n");
					this.DataTable4Rows1Row1(result);
					this._dataTable4Rows1RowIndex++;
					result.Append("\r\n");
					
					if (this._dataTable4.Rows.Count > this._dataTable4Rows1RowIndex)
					{
						this.DataTable4Rows1Row2(result);
						this._dataTable4Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			
			if (this._dataTable4 != null)
			{
				this._dataTable4.Dispose();
				this._dataTable4 = null;
			}
		}
	}
	
	/// <summary>
	/// Plain quote row of the second layout, reading _dataTable4 at the current index.
	/// </summary>
	private void DataTable4Rows1Row1(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\">\r\n<a href=\"updatequote.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable4.Rows[this._dataTable4Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode7());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode8());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Encodes _Url as the backurl value for second-layout quote rows.
	/// </summary>
	private string UrlEncode7()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Current quote title from _dataTable4, HTML-encoded.
	/// </summary>
	private string HtmlEncode8()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable4.Rows[this._dataTable4Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	/// <summary>
	/// Striped quote row of the second layout, used for every second item.
	/// </summary>
	private void DataTable4Rows1Row2(System.Text.StringBuilder result)
	{
		{
			result.Append("\r\n<tr class=\"stripe\">\r\n<td class=\"title\">\r\n<a href=\"updatequote.ashx?siteid=");
			result.Append(this.QueryStringsiteid);
			result.Append("&id=");
			result.Append(this._dataTable4.Rows[this._dataTable4Rows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(this.UrlEncode8());
			result.Append("\" target=\"_self\">");
			result.Append(this.HtmlEncode9());
			result.Append("</a>\r\n</td>\r\n</tr>\r\n");
		}
	}
	
	/// <summary>
	/// Same encoding of _Url as UrlEncode7.
	/// </summary>
	private string UrlEncode8()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._Url);
		
		return System.Web.HttpUtility.UrlEncode(result.ToString());
	}
	
	/// <summary>
	/// Current quote title from _dataTable4, HTML-encoded.
	/// </summary>
	private string HtmlEncode9()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		result.Append(this._dataTable4.Rows[this._dataTable4Rows1RowIndex]["Title"].ToString());
		
		return System.Web.HttpUtility.HtmlEncode(result.ToString());
	}
	
	}
	
}
