/*
 * Builds the admin preview response for a site index, channel or article. A caller fills the
 * public QueryString fields and then calls GenerateActivePage or GenerateStaticPage. Both run
 * Load, which empties the shared Result buffer and runs Control1, which caches server addresses
 * from application.config and syncs the site cookie. Load then runs Control2, which restores the
 * admin login from a cookie or sends the browser to the login page, and finally, for type 1, 2 or
 * 3, asks Action to build the preview and redirects to it. GetBaseUrl and GetUrl rebuild query
 * strings or static file names from the same fields.
 */
namespace LordaTor.CMS.Web.admin {
    using DateTime = System.DateTime;
    #region using

    using System;
    using System.Web;
    using System.Web.Security;
    using System.Text;

	using LordaTor.CMS;
	using LordaTor.CMS.BLL;
	using Action = LordaTor.CMS.BLL.Action;

    #endregion

    public class preview {
		#region 初始化一些变量
		/// <summary>
		/// Raw query values set by the caller, with null meaning absent. Load always parses type as
		/// an int, the preview branches parse siteid, and types 2 and 3 also parse channelid or id.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// A second channel value, which Control1 writes to the site cookie after channelid, so it
		/// wins when both are set.
		/// </summary>
		public string QueryString_channelid;
		public string QueryStringtype;
		public string QueryStringiswap;
		public string QueryStringid;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Chooses between static file-name output and query-string output in GetUrl; each Generate
		/// method sets it before Load runs.
		/// </summary>
		private bool _isStaticMode;
		/// <summary>
		/// False when GenerateStaticPage received a null base name, which makes GetUrl build the
		/// name from "preview" plus the query values.
		/// </summary>
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		private string _Url;
		/// <summary>
		/// Reused across calls: Load empties it first, so the returned reference only ever holds
		/// the latest page.
		/// </summary>
		public StringBuilder Result = new StringBuilder(4075);
		#endregion

		#region public preview(string applicationPath, string physicalApplicationPath, string directoryPath)
		/// <summary>
		/// _applicationPath is appended to the handler folder URL in Control1,
		/// _physicalApplicationPath locates application.config and is passed to Action, and
		/// _directoryPath prefixes preview.ashx in GetBaseUrl.
		/// </summary>
		public preview(string applicationPath, string physicalApplicationPath, string directoryPath) {
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}
		#endregion

		#region public StringBuilder GenerateActivePage() // 返回 Result
		/// <summary>
		/// 编译动态页并返回到 Result。
		/// </summary>
		public StringBuilder GenerateActivePage() {
			_isStaticMode = false;
			Load();
			return Result;
		}
		#endregion

		#region public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension) // 返回 Result
		/// <summary>
		/// 编译静态页并返回到 Result。
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension) {
			_isStaticMode = true;
			// A null base name falls back to "preview", so with siteid 3, type 1 and ".html" the
			// resulting name is previewsiteid3type1.html.
			if(baseFileName != null) {
				_hasBaseFileName = true;
				_generateBaseFileName = baseFileName;
			}
			else {
				_hasBaseFileName = false;
				_generateBaseFileName = "preview";
			}
			_generateFileExtension = extension;
			Load();
			// Calling with no key to override appends the extension on both the named and unnamed
			// paths.
			fileName = GetUrl(null, null);
			return Result;
		}
		#endregion

		#region private void Load()
		private void Load() {
			// The base link keeps every present parameter because no key is excluded.
			_Url = GetBaseUrl(null);
			StringBuilder result = Result;
			if(result.Length > 0) {
				result.Remove(0, result.Length);
			}
			// Control1 must come first because Control2 reads the adminserver url, key and vector
			// that Control1 stores in application state.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			// int.Parse throws when type is null or not numeric; any value other than 1, 2 or 3
			// leaves Result holding only line breaks.
			if(int.Parse(QueryStringtype) == 1) {
result.Append("\r\n");
 string url=null;
string baseUrl=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));baseUrl=baseUrl.Substring(0,baseUrl.LastIndexOf("/")+1);
 if(LordaTor.Convert.ToBool(QueryStringiswap))
 {
 // url comes back either as the preview target on success or as a message on failure; Redirect
 // ends the response, so nothing after it runs.
 if(Action.PreviewWapIndex(ref url,_physicalApplicationPath,baseUrl,int.Parse(QueryStringsiteid)))
 {
 HttpContext.Current.Response.Redirect(url);
 }
 else
 {
  // The failure text is shown in a hint div and the response is ended, so the returned Result is
  // never sent.
  HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:"+url+"</div>");
  HttpContext.Current.Response.End();
 }
 }
else
 {
 if(Action.PreviewIndex(ref url,_physicalApplicationPath,baseUrl,int.Parse(QueryStringsiteid)))
 {
 HttpContext.Current.Response.Redirect(url);
 }
 else
 {
  HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:"+url+"</div>");
  HttpContext.Current.Response.End();
 }
 }result.Append("\r\n");
            }
result.Append("\r\n\r\n");
			// Channel previews also parse channelid, which must therefore be a number when type is
			// 2.
			if(int.Parse(QueryStringtype) == 2) {
result.Append("\r\n");
 string url=null;
string baseUrl=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));baseUrl=baseUrl.Substring(0,baseUrl.LastIndexOf("/")+1);
 if(LordaTor.Convert.ToBool(QueryStringiswap))
 {
 if(Action.PreviewWapChannel(ref url,_physicalApplicationPath,baseUrl,int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid)))
 {
 HttpContext.Current.Response.Redirect(url);
 }
 else
 {
  HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:"+url+"</div>");
  HttpContext.Current.Response.End();
 }
 }
else
 {
 if(Action.PreviewChannel(ref url,_physicalApplicationPath,baseUrl,int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid)))
 {
 HttpContext.Current.Response.Redirect(url);
 }
 else
 {
  HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:"+url+"</div>");
  HttpContext.Current.Response.End();
 }
 }result.Append("\r\n");
            }
result.Append("\r\n\r\n");
			// Article previews parse id as the article number, in addition to siteid.
			if(int.Parse(QueryStringtype) == 3) {
result.Append("\r\n");
 string url=null;
string baseUrl=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));baseUrl=baseUrl.Substring(0,baseUrl.LastIndexOf("/")+1);
 if(LordaTor.Convert.ToBool(QueryStringiswap))
 {
 if(Action.PreviewWapArticle(ref url,_physicalApplicationPath,baseUrl,int.Parse(QueryStringsiteid),int.Parse(QueryStringid)))
 {
 HttpContext.Current.Response.Redirect(url);
 }
 else
 {
  HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:"+url+"</div>");
  HttpContext.Current.Response.End();
 }
 }
else
 {
 if(Action.PreviewArticle(ref url,_physicalApplicationPath,baseUrl,int.Parse(QueryStringsiteid),int.Parse(QueryStringid)))
 {
 HttpContext.Current.Response.Redirect(url);
 }
 else
 {
  HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:"+url+"</div>");
  HttpContext.Current.Response.End();
 }
 }result.Append("\r\n");
            }
		}
		#endregion
		#region private string GetBaseUrl(string key)
		/// <summary>
		/// Builds the handler link with every present value except key, for example siteid 3 and
		/// type 1 give _directoryPath + "preview.ashx?siteid=3&amp;type=1&amp;".
		/// </summary>
		private string GetBaseUrl(string key) {
			string url = _directoryPath + "preview.ashx?";
			bool firstParam = true;
			if(key != "siteid" && QueryStringsiteid != null){
				firstParam = false;
				url += "siteid=" + QueryStringsiteid;
			}
			if(key != "channelid" && QueryStringchannelid != null){
				if(firstParam) {
					firstParam = false;
					url += "channelid=" + QueryStringchannelid;
				}
				else {
					url += "&channelid=" + QueryStringchannelid;
				}
			}
			if(key != "type" && QueryStringtype != null){
				if(firstParam) {
					firstParam = false;
					url += "type=" + QueryStringtype;
				}
				else {
					url += "&type=" + QueryStringtype;
				}
			}
			if(key != "iswap" && QueryStringiswap != null){
				if(firstParam) {
					firstParam = false;
					url += "iswap=" + QueryStringiswap;
				}
				else {
					url += "&iswap=" + QueryStringiswap;
				}
			}
			if(key != "id" && QueryStringid != null){
				if(firstParam) {
					firstParam = false;
					url += "id=" + QueryStringid;
				}
				else {
					url += "&id=" + QueryStringid;
				}
			}
			// The trailing & is added only when some pair was written, so a following "name=value"
			// can be appended directly in both cases.
			if(!firstParam) {
				url += "&";
			}
			return url;
		}
		#endregion
		#region private string GetUrl(string key, string value)
		/// <summary>
		/// key names the parameter to override with value, and a null value drops it; a null key
		/// keeps every current value.
		/// </summary>
		private string GetUrl(string key, string value) {
			string url;
			if(_isStaticMode) {
				url = _generateBaseFileName;
				if(_hasBaseFileName) {
					if(key == null) {
						// An empty base or one ending in a slash is treated as a folder, so
						// "news/" with ".html" becomes "news/index.html".
						if(url == "" || url[url.Length - 1] == '/') {
							url += "index";
						}
						url += _generateFileExtension;
					}
					else {
						// With an override on a named base, a null value only adds "index" for
						// folders. A non-null value turns an empty base into "." and adds the
						// extension unless the base ends with a slash.
						if(value == null) {
							if(url == "" || url[url.Length - 1] == '/') {
								url += "index";
							}
						}
						else {
							if(url == "") {
								url = ".";
							}
							else {
								if(url[url.Length - 1] != '/') {
									url += _generateFileExtension;
								}
							}
						}
					}
				}
				else {
					// Without a base name, each present value is glued on without separators in
					// fixed order: siteid, channelid, type, iswap, id.
					if(key == "siteid") {
						if(value != null) {
							url += "siteid" + value;
						}
					}
					else if( !String.IsNullOrEmpty(QueryStringsiteid) ) {
						url += "siteid" + QueryStringsiteid;
					}
					if(key == "channelid") {
						if(value != null) {
							url += "channelid" + value;
						}
					}
					else if( !String.IsNullOrEmpty(QueryStringchannelid) ) {
						url += "channelid" + QueryStringchannelid;
					}
					if(key == "type") {
						if(value != null) {
							url += "type" + value;
						}
					}
					else if( !String.IsNullOrEmpty(QueryStringtype) ) {
						url += "type" + QueryStringtype;
					}
					if(key == "iswap") {
						if(value != null) {
							url += "iswap" + value;
						}
					}
					else if( !String.IsNullOrEmpty(QueryStringiswap) ) {
						url += "iswap" + QueryStringiswap;
					}
					if(key == "id") {
						if(value != null) {
							url += "id" + value;
						}
					}
					else if( !String.IsNullOrEmpty(QueryStringid) ) {
						url += "id" + QueryStringid;
					}
					// The extension is skipped only when a key is given with a null value.
					if(key == null || value != null) {
						url += _generateFileExtension;
					}
				}
			}
			else {
				// Query mode always starts with "?". For example, key "type" with value "2",
				// siteid 3 and id 5 gives "?siteid=3&type=2&id=5", and with nothing set it stays
				// "?".
				url = "?";
				bool firstParam = true;
				if(key == "siteid") {
					if(value != null){
						firstParam = false;
						url += "siteid=" + value;
					}
				}
				else if(QueryStringsiteid != null) {
					firstParam = false;
					url += "siteid=" + QueryStringsiteid;
				}
				if(key == "channelid") {
					if(value != null){
						if(firstParam) {
							firstParam = false;
							url += "channelid=" + value;
						}
						else {
							url += "&channelid=" + value;
						}
					}
				}
				else if(QueryStringchannelid != null) {
					if(firstParam) {
						firstParam = false;
						url += "channelid=" + QueryStringchannelid;
					}
					else {
						url += "&channelid=" + QueryStringchannelid;
					}
				}
				if(key == "type") {
					if(value != null){
						if(firstParam) {
							firstParam = false;
							url += "type=" + value;
						}
						else {
							url += "&type=" + value;
						}
					}
				}
				else if(QueryStringtype != null) {
					if(firstParam) {
						firstParam = false;
						url += "type=" + QueryStringtype;
					}
					else {
						url += "&type=" + QueryStringtype;
					}
				}
				if(key == "iswap") {
					if(value != null){
						if(firstParam) {
							firstParam = false;
							url += "iswap=" + value;
						}
						else {
							url += "&iswap=" + value;
						}
					}
				}
				else if(QueryStringiswap != null) {
					if(firstParam) {
						firstParam = false;
						url += "iswap=" + QueryStringiswap;
					}
					else {
						url += "&iswap=" + QueryStringiswap;
					}
				}
				if(key == "id") {
					if(value != null){
						if(firstParam) {
							firstParam = false;
							url += "id=" + value;
						}
						else {
							url += "&id=" + value;
						}
					}
				}
				else if(QueryStringid != null) {
					if(firstParam) {
						firstParam = false;
						url += "id=" + QueryStringid;
					}
					else {
						url += "&id=" + QueryStringid;
					}
				}
			}
			return url;
		}
		#endregion

		#region private void Control1(StringBuilder result)
		/// <summary>
		/// Runs the application-wide setup only while cmsadminurl is unset, then updates the site
		/// cookie on every call.
		/// </summary>
		private void Control1(StringBuilder result) {
			if(WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
			{
			string url = HttpContext.Current.Request.Url.AbsoluteUri;
			if(url.IndexOf('?') > -1)
			{
			url=url.Substring(0, url.IndexOf('?'));
			}url = url.Substring(0, url.LastIndexOf('/')+1);
			System.Xml.XmlDocument doc = IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
			if(WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
			{
			// url, key and vector are stored only when adminserverurl is unset, while
			// nextclienturl is stored whenever the outer check passes.
			if(WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
			{
			// An absolute serverurl containing ":" is kept unchanged; an empty one becomes the
			// application root URL.
			string serverUrl=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
			if(serverUrl == "") {
			serverUrl = url + _applicationPath;
			}
			else if(serverUrl[0] == '/') {
			string host = url.Substring(url.IndexOf("://") + 3);
			serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;	// 将 /test/ 相对域名转换成绝对域名。
			}
			else if(serverUrl.IndexOf(":") < 0) {
			serverUrl = url + _applicationPath + serverUrl;	// 将不带域名的相对应用程序的路径转换成绝对路径。
			}
			HttpContext.Current.Application["adminserverurl"]=serverUrl;
			HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
			HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
			}HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
			}
			// The user server block follows the same resolution rules as the admin server block,
			// using the userserver element.
			if(WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
			{
			if(WebUtility.CurrentContext.GetApplication("userserverurl") == null)
			{
			string serverUrl=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
			if(serverUrl == "") {
			serverUrl = url + _applicationPath;
			}
			else if(serverUrl[0] == '/') {
			string host = url.Substring(url.IndexOf("://") + 3);
			serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;	// 将 /test/ 相对域名转换成绝对域名。
			}
			else if(serverUrl.IndexOf(":") < 0) {
			serverUrl = url + _applicationPath + serverUrl;	// 将不带域名的相对应用程序的路径转换成绝对路径。
			}
			HttpContext.Current.Application["userserverurl"]=serverUrl;
			HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
			HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
			}HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
			}
			if(WebUtility.CurrentContext.GetApplication("cmsurl") == null)
			{
            HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
			}
            // cmsadminurl is written last, after all the other application values, and it is the
            // key tested when this method is entered.
            HttpContext.Current.Application["cmsadminurl"] = url;
            }
            result.Append("\r\n");
			// The cookie is rewritten only when the site id differs, or when a given channel
			// differs from the one stored under that site id.
			if(QueryStringsiteid != null) {
				if(QueryStringsiteid != WebUtility.CurrentContext.GetCookie("site", "id")
				|| QueryStringchannelid != null && QueryStringchannelid != WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)
				|| QueryString_channelid != null && QueryString_channelid != WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)) {
					// The request's cookie is reused so that channel values stored for other sites
					// are carried into the reissued cookie.
					HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
					if (cookie == null) {
						cookie=new HttpCookie("site");
					}
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=DateTime.Now.AddDays(100);
					if(WebUtility.CurrentContext.GetCookie("site", "id") != QueryStringsiteid) {
						cookie["id"] = QueryStringsiteid;
					}
					if(QueryStringchannelid != null) {
						cookie[QueryStringsiteid] = QueryStringchannelid;
					}
					if(QueryString_channelid != null) {
						cookie[QueryStringsiteid] = QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(cookie);

				}
			}

		}
		#endregion
		#region private void Control2(StringBuilder result)
		/// <summary>
		/// Acts only when the session has no account id. With a saved account cookie it tries a
		/// relogin, and without one it sends the top window to the login page.
		/// </summary>
		private void Control2(StringBuilder result) {
			if(WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
			{
			if(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
			{
			try {
			// The cookie data is decrypted with the adminserver key and vector, then re-encrypted
			// with the current local time appended for the relogin call.
			string adminserveraccountdata=Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"));
			string reloginData=Security.AESEncrypt(adminserveraccountdata+","+DateTime.Now,WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
			string response;
			// A non-empty reply means success; an empty reply or any exception inside this try
			// leads to clearing the cookie and redirecting.
			response=LordaTor.NetUtility.Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData, 10 * 1000, Encoding.UTF8);
			if(response!="")
			{
			// The reply is split on commas with empty parts dropped, so "12,Name" stores 12 as the
			// account id and "Name" as the full name.
			HttpContext.Current.Session["adminserveraccountid"]=int.Parse(response.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
			HttpContext.Current.Session["adminserveraccountfullname"]=response.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
			}
			else
			{
			// The outgoing cookie is replaced by an empty one with the same name. Its domain is
			// the last two host labels, so "cms.site.org" gives ".site.org". The domain is left
			// empty when the host is an IP address or has a single label.
			HttpContext.Current.Response.Cookies.Remove("adminserveraccount");string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
            HttpCookie cookie = new HttpCookie("adminserveraccount");
			cookie.Domain = HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddDays(1d);
            cookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Add(cookie);
			// The backurl points at the admin index page and is URL-encoded so it survives as a
			// single query value.
			HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");//未登录或本地时间与管理中心不一致，请登录。
			HttpContext.Current.Response.End();
			}
			} catch {
			// Failed decryption, request or reply parsing all land here and get the same cookie
			// clearing and login redirect as an empty reply.
			HttpContext.Current.Response.Cookies.Remove("adminserveraccount");string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
            HttpCookie cookie = new HttpCookie("adminserveraccount");
			cookie.Domain = HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddDays(1d);
            cookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Add(cookie);
			HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");//未登录或本地时间与管理中心不一致，请登录。
			HttpContext.Current.Response.End();
			}
			}
			else
			{
			// Without a saved account cookie there is nothing to clear, so only the login redirect
			// is written before ending.
			HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");//未登录，请登录。
			HttpContext.Current.Response.End();
			}
			}

		}
		#endregion
	}
}
