/*
 * Gates an admin page behind a login and an account check, then hands off to a page object built
 * from fixed relative paths. Load clears Result and runs Control1 and then Control2; that order
 * matters, because Control2 decrypts with a key and vector that Control1 puts in Application
 * state. Control1 fills Application state with server URLs, keys and vectors, read once from
 * application.config. Control2 restores the session account from a cookie through a relogin
 * request, or else redirects the top window to the login page and ends the response.
 */
namespace LordaTor.CMS.Web.admin.BSDevelop
{
	public class index
	{
		/// <summary>
		/// Appended to the request's folder URL to build the CMS URL and any server URL given as
		/// empty or relative.
		/// </summary>
		private string _applicationPath;
		/// <summary>
		/// application.config is appended to this with no separator added.
		/// </summary>
		private string _physicalApplicationPath;
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _Url;

		/// <summary>
		/// Shared by both Generate methods, and each Load empties it before use.
		/// </summary>
		public System.Text.StringBuilder Result = new System.Text.StringBuilder(453);
		public index(string applicationPath, string physicalApplicationPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
		}

		public System.Text.StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}

		/// <summary>
		/// The file name is the given base, or "index" when it is null, plus the extension: null
		/// with ".html" gives "index.html".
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
				_generateBaseFileName = "index";
			}
			Load();
			fileName = _generateBaseFileName + extension;
			return Result;
		}

		/// <summary>
		/// Load finishes by ending the response, whether or not the account check passes.
		/// </summary>
		private void Load()
		{
_Url = "index.ashx?";
var _result = Result;if(_result.Length > 0) _result.Remove(0, _result.Length);
Control1(_result);
_result.Append("\r\n");
Control2(_result);
_result.Append("\r\n");
// Control2 ends the response on each path that leaves the session id unset, so this cast only sees
// an id held in the session. Any id other than 10001 is refused.
if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001)
{
_result.Append("\r\n没有权限\r\n");
System.Web.HttpContext.Current.Response.End();
_result.Append("\r\n");
}
_result.Append("\r\n");
// The constructor gets the site root and a template folder, both relative to this page.
new LordaTor.BSDevelop.Web.Index("../../", "../../app_data/template/");
System.Web.HttpContext.Current.Response.End();
		}

		/// <summary>
		/// Runs the set-up only while "cmsadminurl" is missing. That key is written last, so a
		/// request that fails partway makes the next request try again.
		/// </summary>
		private void Control1(System.Text.StringBuilder result)
		{
//后台开始
if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
{
string appurl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
if(appurl.IndexOf('?') > -1) appurl = appurl.Substring(0, appurl.IndexOf('?'));
appurl = appurl.Substring(0, appurl.LastIndexOf('/') + 1);
// Read only on this first-time path. Later requests use the Application values.
var xmlDoc = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
	//后台开始
	if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
	{
		// Inner guard: if "adminserverurl" is already set, only nextclienturl is refreshed, and
		// the URL, key and vector stay as they are.
		if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
		{
		// Item(0) is null when the config has no adminserver element, and the attribute lookups
		// then throw.
		string url = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
			if(url == "")
			{
			// An empty serverurl means the server lives at the CMS root under this host.
			url = appurl + _applicationPath;
			}
			else if(url[0] == '/')
			{
			var hostPart = appurl.Substring(appurl.IndexOf("://") + 3);
			url = appurl.Substring(0, appurl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
			}
			else if(url.IndexOf(":") < 0)
			{
			// Text with no ':' is taken as relative to the CMS root. Anything else, such as a full
			// URL, is used unchanged.
			url = appurl + _applicationPath + url;
			}
		System.Web.HttpContext.Current.Application["adminserverurl"] = url;
		System.Web.HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
		System.Web.HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
		}
	System.Web.HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
	}
//后台结束
//用户开始
	if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
	{
		// Resolves the userserver element by the same three URL rules and writes the userserver
		// keys.
		if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
		{
		string url = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
			if(url == "")
			{
			url = appurl + _applicationPath;
			}
			else if(url[0] == '/')
			{
			var hostPart = appurl.Substring(appurl.IndexOf("://") + 3);
			url = appurl.Substring(0, appurl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
			}
			else if(url.IndexOf(":") < 0)
			{
			url = appurl + _applicationPath + url;
			}
		System.Web.HttpContext.Current.Application["userserverurl"] = url;
		System.Web.HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
		System.Web.HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
		}
	System.Web.HttpContext.Current.Application["userservernextclienturl"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
	}
//用户结束
	if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null)
	{
	System.Web.HttpContext.Current.Application["cmsurl"] = appurl + _applicationPath;
	}
// "../" points one folder above this page's folder.
System.Web.HttpContext.Current.Application["cmsadminurl"] = appurl + "../";
}
//后台结束
		}

		/// <summary>
		/// Acts only when the session lacks the account id. A present cookie leads to a relogin
		/// attempt; a missing cookie leads straight to the login redirect.
		/// </summary>
		private void Control2(System.Text.StringBuilder result)
		{
//权限开始
if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
{
	if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
	{
		try
		{
	// Key and vector come from the Application state that Control1 fills. Decrypting a bad cookie
	// throws, which lands in the catch.
	string accountData = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
	// The current time is appended to the decrypted data before it is encrypted again to form the
	// relogin request.
	string reloginData = LordaTor.Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
		//自动登录
		string reloginResult;
		reloginResult = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
			if(reloginResult != "")
			{
			// The reply must be at least "id,name" with an integer first field. Any other reply
			// throws and goes to the catch.
			System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[0]);
			System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[1];
			//cookie存了用户账号密码，所以能重新获取登录帐号的ID、FullName，将数据再存到session
			}
			else
			{
			// An empty reply replaces the cookie with a blank one of the same name, set on the
			// widest domain that the host allows.
			System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
			var host = System.Web.HttpContext.Current.Request.Url.Host;
			var cookie = new System.Web.HttpCookie("adminserveraccount");
			// For DNS hosts with two or more labels, the domain is the last two labels: "a.b.c"
			// gives ".b.c". IP hosts and single-label hosts get "".
			cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns
				&& host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length > 1
				? "." + host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries)[host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length-2] + "." + host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries)[host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length-1]
				: "";
			cookie.Path = "/";
			cookie.Expires = System.DateTime.Now.AddDays(1.0);
			cookie.HttpOnly = true;
			System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
	// Sends the top-level frame to login.ashx with backurl set to this admin's index.html,
	// URL-encoded, then stops the response.
	System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?" + "backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
	System.Web.HttpContext.Current.Response.End();
			}
		}
		catch
		{
		// Any failure in decrypting, the request or parsing clears the cookie and redirects the
		// same way.
		System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
		var host = System.Web.HttpContext.Current.Request.Url.Host;
		var cookie = new System.Web.HttpCookie("adminserveraccount");
		cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns
			&& host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length > 1
			? "." + host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries)[host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length-2] + "." + host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries)[host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length-1]
			: "";
		cookie.Path = "/";
		cookie.Expires = System.DateTime.Now.AddDays(1.0);
		cookie.HttpOnly = true;
		System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?" + "backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
System.Web.HttpContext.Current.Response.End();
		}
	}
	else
	{
	// With neither a session nor a cookie, only the redirect is sent, and no cookie is touched.
	System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?" + "backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
	System.Web.HttpContext.Current.Response.End();
	}
}
//权限结束
		}
	}
}
