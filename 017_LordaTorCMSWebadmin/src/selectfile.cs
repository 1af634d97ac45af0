/*
 * Renders an admin HTML page that lists the files and subfolders of one folder so a parent window
 * can pick a file, either as a live response or as a static file. The caller sets the public
 * QueryString fields, then calls GenerateActivePage or GenerateStaticPage. Both set the mode and
 * run Load, which clears Result and then calls Control1, Control2, the account check and ReadTop1
 * in that order. Control1 caches server URLs and keys in Application state that Control2 reads to
 * restore a login from a cookie. BeginReadTop1 turns the rootpath, path, extension and
 * readtop1order values into folder paths and a sort, and GetUrl and GetBaseUrl rebuild links from
 * the same fields.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.IO;
using System.Xml;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;
using LordaTor.CMSArticle.BLL;
using LordaTor.AdminServer.BLL;
using LordaTor.FileServer.BLL;
using LordaTor.BSDevelop.BLL;
using LordaTor.CMSQuote.BLL;

namespace LordaTor.CMS.Web.admin {
	/// <summary>
	/// Holds the request values, the eight site, virtual directory, application and current
	/// directory paths (each in URL and physical form) and the state of one listing render; every
	/// render writes into the single Result builder.
	/// </summary>
	public class selectfile: IDisposable {
		/// <summary>
		/// Each QueryString field is set by the caller before rendering. Null means the parameter
		/// is absent and is left out of links; an empty string is still written by GetBaseUrl and
		/// dynamic GetUrl but skipped by static GetUrl.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// Read only by Control1, as a second source for the channel remembered for the site; it is
		/// never copied into links.
		/// </summary>
		public string QueryString_channelid;
		public string QueryStringrootpath;
		public string QueryStringpath;
		public string QueryStringextension;
		/// <summary>
		/// Raw sort text such as "name desc"; BeginReadTop1 URL-decodes and parses it.
		/// </summary>
		public string QueryStringreadtop1order;
		/// <summary>
		/// Reused across calls: Load empties it first, so a builder returned by an earlier Generate
		/// call is overwritten by the next one.
		/// </summary>
		public StringBuilder Result = new StringBuilder (9079);
		
		private string _sitePath;
		private string _physicalSitePath;
		private string _virtualDirectoryPath;
		private string _physicalVirtualDirectoryPath;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private string _physicalDirectoryPath;
		
		/// <summary>
		/// 生成静态页模式。为真时表示生成静态页面。为假时表示生成动态页面。
		/// </summary>
		private bool _isStaticMode;
		
		/// <summary>
		/// 是否指定了生成文件用的基本文件名。
		/// </summary>
		private bool _hasBaseFileName;
		/// <summary>
		/// 生成的文件名。
		/// </summary>
		private string _generateBaseFileName;
		/// <summary>
		/// 生成的文件名后缀。
		/// </summary>
		private string _generateFileExtension;
		
		/// <summary>
		/// Link prefix ending in "path", set by Load and completed by ReadTop1 with "=" and an
		/// encoded relative path.
		/// </summary>
		private string _pathUrl;
		private string _Url;
		
		/// <summary>
		/// Listing loaded by BeginReadTop1; null when the requested folder falls outside the root.
		/// ReadTop1 disposes and clears it once the rows are written.
		/// </summary>
		private System.Data.DataTable _readTop1;
		/// <summary>
		/// URL of the listing root, ending in '/'; each row's path value is appended to it to form
		/// file links.
		/// </summary>
		private string _readTop1RootPath;
		private string _readTop1PhysicalRootPath;
		private string _readTop1Path;
		private string _readTop1PhysicalPath;
		/// <summary>
		/// Parent of the current path, relative to the root, ending in '/' or empty; it is only
		/// assigned when a path was given.
		/// </summary>
		private string _readTop1ParentPath;
		private string _readTop1PhysicalParentPath;
		private string _readTop1Order;
		/// <summary>
		/// First word of the first sort term, lower-cased; it stays null when no order was given,
		/// so every sort link renders in its unmarked ascending form.
		/// </summary>
		private string _readTop1OrderColumnName;
		private bool _readTop1OrderIsAsc;
		
		/// <summary>
		/// Row cursor shared by the ReadTop1 loop, ReadTop1Rows1Row1 and UrlEncode2, which all read
		/// the current row through it.
		/// </summary>
		private int _readTop1Rows1RowIndex;
		
		/// <summary>
		/// Stores the eight paths unchanged; they are later joined by plain concatenation, e.g.
		/// _directoryPath + "selectfile.ashx?", so each is used with whatever trailing separator it
		/// carries.
		/// </summary>
		public  selectfile (	string sitePath, 
											string physicalSitePath,
											string virtualDirectoryPath, 
											string physicalVirtualDirectoryPath,
											string applicationPath, 
											string physicalApplicationPath,
											string directoryPath,
											string physicalDirectoryPath){
			_sitePath=sitePath;
			_physicalSitePath=physicalSitePath;
			_virtualDirectoryPath=virtualDirectoryPath;
			_physicalVirtualDirectoryPath=physicalVirtualDirectoryPath;
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
			_physicalDirectoryPath=physicalDirectoryPath;
		}
		~selectfile(){
			Dispose(false);
		}
		/// <summary>
		/// Frees the listing table if rendering stopped before ReadTop1 released it; isDisposing is
		/// not consulted.
		/// </summary>
		protected virtual void Dispose(bool isDisposing){
			if(_readTop1!=null){_readTop1.Dispose();_readTop1=null;}
		}
		public void Dispose(){
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Renders with query-string links such as "?siteid=3", for serving the page directly.
		/// </summary>
		public System.Text.StringBuilder GenerateActivePage(){
			_isStaticMode=false;
			Load();
			return Result;
		}
		
		/// <summary>
		/// Renders with file names instead of query strings and returns through fileName the name
		/// this page itself should be saved under; a null baseFileName makes GetUrl build names
		/// from "selectfile" plus the query values.
		/// </summary>
		public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension){
			_isStaticMode=true;
			if(baseFileName==null){
				_hasBaseFileName=false;
				_generateBaseFileName="selectfile";
			}else{
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			_generateFileExtension=extension;
			Load();
			
			// Traced: baseFileName "list/" and extension ".html" give "list/index.html"; a null
			// baseFileName with siteid "3" gives "selectfilesiteid3.html".
			fileName=GetUrl(null,null);
			
			return Result;
		}

		private void Load (){
			// _Url keeps every current parameter. _pathUrl keeps all but path, e.g.
			// "admin/selectfile.ashx?siteid=3&path", so appending "=img%2f" lists the folder img.
			_Url=GetBaseUrl(null);
			_pathUrl=GetBaseUrl("path") + "path";
			// Emptied so a second render on the same instance does not append to the first.
			StringBuilder result=Result;if (result.Length>0)result.Remove(0,result.Length);
		 // Control1 must run before Control2, because Control2 reads adminserverurl,
		 // adminserverkey, adminservervector and cmsadminurl from Application state, which
		 // Control1 fills on first use.
		 Control1 ( result ); result.Append ( "\r\n" );  Control2 ( result ); result.Append ( "\r\n" ); 
 // A null session value converts to 0, so it also fails the test; any account id other than this
 // one gets the refusal text and the request ends.
 if(System.Convert.ToInt32(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))!=10001) { 
 // Response.End stops the request here, so the append after it and the page below are not
 // produced.
 result.Append ( "\r\n没有权限\r\n" ); System.Web.HttpContext.Current.Response.End();  result.Append ( "\r\n" ); 
 } 
 // Page shell; ReadTop1 writes the listing inside the dataview div of the multipart form.
 result.Append ( "\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n<form name=\"list\" method=\"post\" enctype=\"multipart/form-data\">\r\n<div class=\"dataview\">\r\n" ); ReadTop1 ( result ); result.Append ( "\r\n</div>\r\n</form>\r\n<div id=\"message\">\r\n</div>\r\n</body>\r\n</html>\r\n" ); 
		}

		/// <summary>
		/// Builds "&lt;directory&gt;selectfile.ashx?" plus every non-null parameter except key,
		/// each URL-encoded and joined by '&amp;'. For example, siteid "3", path "a/" and key
		/// "path" give "...selectfile.ashx?siteid=3&amp;". With no parameters, the result ends in
		/// '?'.
		/// </summary>
		private string GetBaseUrl(string key) {
			string result = _directoryPath + "selectfile.ashx?";
			// Records whether a pair was already written, which chooses between "name=" and
			// "&name=".
			bool empty = true;
			if (key != "siteid" && QueryStringsiteid != null) {
				empty = false;
				result = result + "siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
			}
			if (key != "channelid" && QueryStringchannelid != null) {
				if (empty) {
					empty = false;
					result = result + "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}else {
					result = result + "&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if (key != "rootpath" && QueryStringrootpath != null) {
				if (empty) {
					empty = false;
					result = result + "rootpath=" + System.Web.HttpUtility.UrlEncode(QueryStringrootpath);
				}else {
					result = result + "&rootpath=" + System.Web.HttpUtility.UrlEncode(QueryStringrootpath);
				}
			}
			if (key != "path" && QueryStringpath != null) {
				if (empty) {
					empty = false;
					result = result + "path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath);
				}else {
					result = result + "&path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath);
				}
			}
			if (key != "extension" && QueryStringextension != null) {
				if (empty) {
					empty = false;
					result = result + "extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension);
				}else {
					result = result + "&extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension);
				}
			}
			if (key != "readtop1order" && QueryStringreadtop1order != null) {
				if (empty) {
					empty = false;
					result = result + "readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order);
				}else {
					result = result + "&readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
			}
			// The trailing '&' lets Load append "path" without checking for a separator.
			if (!empty)result = result + "&";
			return result;
		}

		/// <summary>
		/// Returns a link to this page with key replaced by value. A null value drops key, and a
		/// null key keeps every parameter. Static mode returns a file name and dynamic mode returns
		/// a query string starting with '?'.
		/// </summary>
		private string GetUrl(string key, string value) {
			if (_isStaticMode) {
				string result=_generateBaseFileName;
				// With an explicit base file name, every parameter is ignored. A null key gives
				// the page's own name, e.g. "list/" becomes "list/index.html". A null value gives
				// the name without extension. Otherwise "" becomes "." and a name not ending in
				// '/' gets the extension.
				if (_hasBaseFileName) {
					if (key == null) {
						if (result == "" || result[result.Length - 1] == '/')result = result + "index";
						result = result + _generateFileExtension;
					}else if (value == null) {
						if (result == "" || result[result.Length - 1] == '/')result = result + "index";
					}else {
						if (result == "") result=".";
						else if (result[result.Length - 1]!='/')result = result + _generateFileExtension;
					}
				}else {
					// Without a base file name, each parameter is glued on as key plus encoded
					// value, with no separators, in fixed order. For example, siteid "3", key
					// "readtop1order" and value "name desc" give
					// "selectfilesiteid3readtop1ordername+desc".
					if (key == "siteid") {
						if (value != null) {
							result = result + "siteid" + System.Web.HttpUtility.UrlEncode(value);
						}
					}else if (!System.String.IsNullOrEmpty(QueryStringsiteid)) {
						result = result + "siteid" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
					}
					if (key == "channelid") {
						if (value != null) {
							result = result + "channelid" + System.Web.HttpUtility.UrlEncode(value);
						}
					}else if (!System.String.IsNullOrEmpty(QueryStringchannelid)) {
						result = result + "channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
					if (key == "rootpath") {
						if (value != null) {
							result = result + "rootpath" + System.Web.HttpUtility.UrlEncode(value);
						}
					}else if (!System.String.IsNullOrEmpty(QueryStringrootpath)) {
						result = result + "rootpath" + System.Web.HttpUtility.UrlEncode(QueryStringrootpath);
					}
					if (key == "path") {
						if (value != null) {
							result = result + "path" + System.Web.HttpUtility.UrlEncode(value);
						}
					}else if (!System.String.IsNullOrEmpty(QueryStringpath)) {
						result = result + "path" + System.Web.HttpUtility.UrlEncode(QueryStringpath);
					}
					if (key == "extension") {
						if (value != null) {
							result = result + "extension" + System.Web.HttpUtility.UrlEncode(value);
						}
					}else if (!System.String.IsNullOrEmpty(QueryStringextension)) {
						result = result + "extension" + System.Web.HttpUtility.UrlEncode(QueryStringextension);
					}
					if (key == "readtop1order") {
						if (value != null) {
							result = result + "readtop1order" + System.Web.HttpUtility.UrlEncode(value);
						}
					}else if (!System.String.IsNullOrEmpty(QueryStringreadtop1order)) {
						result = result + "readtop1order" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order);
					}
					// As in the explicit-base branch, a dropped key (value null) yields a name
					// without the extension.
					if (key == null || value != null) result = result + _generateFileExtension;
				}
				return result;
			}else {
				// Writes siteid, channelid, rootpath, path, extension and readtop1order in that
				// order. The replaced key takes value; the others take their current value when
				// non-null. For example, siteid "3" with key readtop1order and value "length asc"
				// gives "?siteid=3&readtop1order=length+asc". With nothing set, the result is "?".
				string result="?";
				bool empty=true;
				if (key == "siteid") {
					if (value != null) {
						empty = false;
						result = result + "siteid=" + System.Web.HttpUtility.UrlEncode(value);
					}
				}else if (QueryStringsiteid != null) {
					empty = false;
					result = result + "siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
				}
				if (key == "channelid") {
					if (value != null) {
						if (empty) {
							empty = false;
							result = result + "channelid=" + System.Web.HttpUtility.UrlEncode(value);
						}else {
							result = result + "&channelid=" + System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}else if (QueryStringchannelid != null) {
					if (empty) {
						empty = false;
						result = result + "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}else {
						result = result + "&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
				if (key == "rootpath") {
					if (value != null) {
						if (empty) {
							empty = false;
							result = result + "rootpath=" + System.Web.HttpUtility.UrlEncode(value);
						}else {
							result = result + "&rootpath=" + System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}else if (QueryStringrootpath != null) {
					if (empty) {
						empty = false;
						result = result + "rootpath=" + System.Web.HttpUtility.UrlEncode(QueryStringrootpath);
					}else {
						result = result + "&rootpath=" + System.Web.HttpUtility.UrlEncode(QueryStringrootpath);
					}
				}
				if (key == "path") {
					if (value != null) {
						if (empty) {
							empty = false;
							result = result + "path=" + System.Web.HttpUtility.UrlEncode(value);
						}else {
							result = result + "&path=" + System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}else if (QueryStringpath != null) {
					if (empty) {
						empty = false;
						result = result + "path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath);
					}else {
						result = result + "&path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath);
					}
				}
				if (key == "extension") {
					if (value != null) {
						if (empty) {
							empty = false;
							result = result + "extension=" + System.Web.HttpUtility.UrlEncode(value);
						}else {
							result = result + "&extension=" + System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}else if (QueryStringextension != null) {
					if (empty) {
						empty = false;
						result = result + "extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension);
					}else {
						result = result + "&extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension);
					}
				}
				if (key == "readtop1order") {
					if (value != null) {
						if (empty) {
							empty = false;
							result = result + "readtop1order=" + System.Web.HttpUtility.UrlEncode(value);
						}else {
							result = result + "&readtop1order=" + System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}else if (QueryStringreadtop1order != null) {
					if (empty) {
						empty = false;
						result = result + "readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order);
					}else {
						result = result + "&readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order);
					}
				}
				return result;
			}
		}
		
	/// <summary>
	/// Fills Application-wide settings on the first request after startup or after the entries are
	/// cleared, then remembers the chosen site and channel in a cookie.
	/// </summary>
	private void Control1 (StringBuilder result) { 

// 设置系统参数
if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl")==null){
	///<summary>当前管理路径</summary>
	string pAdmin=System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
	// Drops the query and keeps everything up to the last '/'. A request for
	// /cms/admin/selectfile.ashx?x=1 yields the absolute URL ending in /cms/admin/.
	if(pAdmin.IndexOf('?')>-1)pAdmin=pAdmin.Substring(0,pAdmin.IndexOf('?'));
	pAdmin=pAdmin.Substring(0,pAdmin.LastIndexOf('/')+1);
	// 读取配置
	///<summary>配置信息</summary>
	System.Xml.XmlDocument config=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
	

	// 设置管理服务应用程序参数
	if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null){
		// adminserverurl配置为空字符串时将自动获取当前服务器的网站，配置变更后需清除缓存
		if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null){
			// An empty serverurl means the admin folder plus _applicationPath. A leading '/' means
			// the admin URL's scheme and host plus the value, e.g. "/auth/" on host h:8080 gives
			// "...://h:8080/auth/". No ':' means a path relative to admin folder plus
			// _applicationPath. Anything with ':' is used as given.
			string pAdminUrl=config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
			if(pAdminUrl==""){
				pAdminUrl=pAdmin+_applicationPath;
			}else if(pAdminUrl[0]=='/'){
				// Everything after "://"; it is cut at its first '/' to keep only host and port.
				string pAdminHost=pAdmin.Substring(pAdmin.IndexOf("://")+3);
				pAdminUrl=pAdmin.Substring(0,pAdmin.IndexOf("://")+3) + pAdminHost.Substring(0,pAdminHost.IndexOf('/')) + pAdminUrl;
			}else if(pAdminUrl.IndexOf(":")<0){
				pAdminUrl=pAdmin + _applicationPath + pAdminUrl;
			}
			// Key and vector are stored with the URL so that Control2 can decrypt and re-encrypt
			// the account cookie.
			HttpContext.Current.Application["adminserverurl"]=pAdminUrl;
			HttpContext.Current.Application["adminserverkey"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
			HttpContext.Current.Application["adminservervector"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
		}	
		// Set whenever nextclienturl is missing, even when the serverurl, key and vector entries
		// were already present.
		HttpContext.Current.Application["adminservernextclienturl"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
	}

	// 设置用户服务应用程序参数
	if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null){
		// userserverurl配置为空字符串时将自动获取当前服务器的网站，配置变更后需清除缓存
		if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null){
			// Same resolution rules as the admin server entry above.
			string pUserUrl=config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
			if(pUserUrl==""){
				pUserUrl=pAdmin+_applicationPath;
			}else if(pUserUrl[0]=='/'){
				string pUserHost=pAdmin.Substring(pAdmin.IndexOf("://")+3);
				pUserUrl=pAdmin.Substring(0,pAdmin.IndexOf("://")+3) + pUserHost.Substring(0,pUserHost.IndexOf('/')) + pUserUrl;
			}else if(pUserUrl.IndexOf(":")<0){
				pUserUrl=pAdmin + _applicationPath + pUserUrl;
			}
			HttpContext.Current.Application["userserverurl"]=pUserUrl;
			HttpContext.Current.Application["userserverkey"]=config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
			HttpContext.Current.Application["userservervector"]=config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
		}
		HttpContext.Current.Application["userservernextclienturl"]=config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
	}
	
	// 设置CMS生成程序参数
	if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl")==null){
		HttpContext.Current.Application["cmsurl"]=pAdmin+_applicationPath;
	}

	// Written last, so if reading the config or any lookup above throws, the whole block runs
	// again on the next request.
	HttpContext.Current.Application["cmsadminurl"]=pAdmin;
}
 result.Append ( "\r\n" ); 
 
//-------------------------------- 
// 设置记忆站点 
//-------------------------------- 
// 第一次打开站点后自动记住站点变量 
if(QueryStringsiteid!=null){

	// Cookie "site" holds "id" for the last site plus one subkey per site id naming that site's
	// channel; it is rewritten only when a given value differs from the stored one.
	if( QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site","id") ||
			QueryStringchannelid!=null && QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid) ||
			QueryString_channelid!=null && QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)){
		// Starts from the request's cookie, so subkeys for other sites survive when it is sent
		// back.
		HttpCookie siteCookie=HttpContext.Current.Request.Cookies["site"];
		if(siteCookie==null)siteCookie=new HttpCookie("site");
		// Scoped to the application path and kept for 100 days from now.
		siteCookie.Path=HttpContext.Current.Request.ApplicationPath;
		siteCookie.Expires=System.DateTime.Now.AddDays(100);
		if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid){
			siteCookie["id"]=QueryStringsiteid;
		}
		if(QueryStringchannelid!=null)siteCookie[QueryStringsiteid]=QueryStringchannelid;
		// If both channel parameters are given, QueryString_channelid wins because it is written
		// last.
		if(QueryString_channelid!=null)siteCookie[QueryStringsiteid]=QueryString_channelid;
		HttpContext.Current.Response.Cookies.Add(siteCookie);
	}
}
 
} 
	/// <summary>
	/// When the session has no account id, tries to restore it from the adminserveraccount cookie
	/// through the admin server's relogin call. With no cookie, a failed call or an empty answer,
	/// the top window is sent to the login page and the request ends.
	/// </summary>
	private void Control2 (StringBuilder result) { 

//-------------------------------- 
// 管理员已登陆验证 
//-------------------------------- 
if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==null){
	// 采用从Cookie获取信息帐户登录
	if( LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null ){

		// The decrypted cookie text gets "," and the current time appended and is re-encrypted
		// with the same Application key and vector before being sent to relogin.
		string adminserveraccountstring=LordaTor.Security.AESDecrypt( LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector") );
		string data=LordaTor.Security.AESEncrypt( adminserveraccountstring + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true );
		string reloginResult;
		string[] domain;
		try{
			// Any exception from this call or from parsing its reply, such as a reply without two
			// comma-separated parts or a non-numeric id, falls into the catch block below.
			reloginResult=LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, System.Text.Encoding.UTF8);
			
			// 帐户资质正确，已经登录
			if(reloginResult!=""){
				// The reply is read as "id,fullname": "12,name" stores id 12 and full name "name".
				// Empty entries are removed, so ",12,,name" parses the same way.
				HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
				HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
			// 帐户资质不正确，帐户未登录
			}else{
				// Removing from Response only drops an outgoing cookie; the browser copy is
				// replaced by the empty adminserveraccount cookie added below.
				HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
				domain=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
				HttpCookie adminserveraccountCookie=new HttpCookie("adminserveraccount");
				// Uses the last two host labels with a leading dot, e.g. host "admin.x.y" gives
				// ".x.y", so sibling subdomains share it. For IP hosts or one-label hosts such as
				// "localhost", it stays empty and the cookie is host-only.
				adminserveraccountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType!=UriHostNameType.Dns || domain.Length<=1?"":"." + domain[domain.Length-2] + "." + domain[domain.Length-1]);
				adminserveraccountCookie.Path="/";
				adminserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
				adminserveraccountCookie.HttpOnly=true;
				HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
				// Redirects the top frame rather than this frame, with backurl pointing at the
				// admin index page.
				HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
				HttpContext.Current.Response.End();
			}
		}catch{
			// Same cookie reset and redirect as the empty-reply branch.
			HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
			domain=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
			HttpCookie adminserveraccountCookie=new HttpCookie("adminserveraccount");
			adminserveraccountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType!=UriHostNameType.Dns || domain.Length<=1?"":"." + domain[domain.Length-2] + "." + domain[domain.Length-1]);
			adminserveraccountCookie.Path="/";
			adminserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
			adminserveraccountCookie.HttpOnly=true;
			HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
			HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
			HttpContext.Current.Response.End();
		}
	// 采用JS窗口提示用户登录
	}else{
		// No account cookie at all: go straight to the login page.
		HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "\';</script>");
		HttpContext.Current.Response.End();
	}
}
} 
	/// <summary>
	/// Writes the folder title, a parent link when below the root, four sort links and, if the
	/// listing loaded, one entry per row. When BeginReadTop1 returns false, the same header is
	/// written with an empty main area.
	/// </summary>
	private void ReadTop1 (StringBuilder result) { 
 if(BeginReadTop1()) { 
 // F handles clicks on file links. If the parent window defines FileSelected, F hands over the
 // path and returns false to cancel navigation; otherwise returning true lets the link open the
 // file.
 result.Append ( "\r\n<script>\r\nfunction F(path){\r\nif(parent.FileSelected){\r\nparent.FileSelected(path);\r\nreturn false;\r\n}\r\nreturn true;\r\n}\r\n</script>\r\n<h2 id=\"title\">/" ); result.Append ( HttpUtility.HtmlEncode(_readTop1Path) ); result.Append ( "</h2><hr/>\r\n" );  if(!string.IsNullOrEmpty(_readTop1Path)) { 
 // The parent link reuses _pathUrl: path "img/2020/" links to path=img%2f, and an empty parent
 // links back to the root.
 result.Append ( "\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"" ); result.Append ( _pathUrl ); result.Append ( "=" ); result.Append ( UrlEncode1() ); result.Append ( "\">[上一级]</A></div>\r\n" );  } 
 // Each column shows one of three links. The active ascending column links to "name desc" with ▲.
 // The active descending column links to the bare "name", which BeginReadTop1 reads as ascending,
 // with ▼. Other columns link to "... asc".
 result.Append ( "\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n" );  if(_readTop1OrderColumnName=="name" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","name desc") ); result.Append ( "\">名称▲</a>" ); 
 }  if(_readTop1OrderColumnName=="name" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","name") ); result.Append ( "\">名称▼</a>" ); 
 }  if(_readTop1OrderColumnName!="name") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","name asc") ); result.Append ( "\">名称</a>" ); 
 } 
 result.Append ( "\r\n&nbsp;" );  if(_readTop1OrderColumnName=="extension" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","extension desc") ); result.Append ( "\">类型▲</a>" ); 
 }  if(_readTop1OrderColumnName=="extension" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","extension") ); result.Append ( "\">类型▼</a>" ); 
 }  if(_readTop1OrderColumnName!="extension") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","extension asc") ); result.Append ( "\">类型</a>" ); 
 } 
 result.Append ( "\r\n&nbsp;" );  if(_readTop1OrderColumnName=="lastwritetime" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","lastwritetime desc") ); result.Append ( "\">修改时间▲</a>" ); 
 }  if(_readTop1OrderColumnName=="lastwritetime" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","lastwritetime") ); result.Append ( "\">修改时间▼</a>" ); 
 }  if(_readTop1OrderColumnName!="lastwritetime") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","lastwritetime asc") ); result.Append ( "\">修改时间</a>" ); 
 } 
 result.Append ( "\r\n&nbsp;" );  if(_readTop1OrderColumnName=="length" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","length desc") ); result.Append ( "\">大小▲</a>" ); 
 }  if(_readTop1OrderColumnName=="length" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","length") ); result.Append ( "\">大小▼</a>" ); 
 }  if(_readTop1OrderColumnName!="length") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","length asc") ); result.Append ( "\">大小</a>" ); 
 } 
 // Rows are written in table order, which comes from ReadTop using _readTop1Order.
 result.Append ( "\r\n</div>\r\n<div class=\"main\" style=\"padding-left:47px;width:637px;height:300px;\">\r\n" );  _readTop1Rows1RowIndex=0; 
while(_readTop1.Rows.Count>_readTop1Rows1RowIndex) { 
 ReadTop1Rows1Row1(result); 
 _readTop1Rows1RowIndex++; 
} 
 result.Append ( "\r\n</div>\r\n<div class=\"toolbar\"></div>\r\n" ); 
 // Freed here and set to null so that Dispose does not free it again.
 result.Append ( "\r\n" );  _readTop1.Dispose(); _readTop1=null; return; 
 } 
 // Fallback when BeginReadTop1 returned false: no F script and no rows.
 result.Append ( "\r\n<h2 id=\"title\">/" ); result.Append ( HttpUtility.HtmlEncode(_readTop1Path) ); result.Append ( "</h2><hr/>\r\n" );  if(!string.IsNullOrEmpty(_readTop1Path)) { 
 // UrlEncode3 yields the same value as UrlEncode1, so this parent link matches the one above.
 result.Append ( "\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"" ); result.Append ( _pathUrl ); result.Append ( "=" ); result.Append ( UrlEncode3() ); result.Append ( "\">[上一级]</A></div>\r\n" );  } 
 result.Append ( "\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n" );  if(_readTop1OrderColumnName=="name" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","name desc") ); result.Append ( "\">名称▲</a>" ); 
 }  if(_readTop1OrderColumnName=="name" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","name") ); result.Append ( "\">名称▼</a>" ); 
 }  if(_readTop1OrderColumnName!="name") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","name asc") ); result.Append ( "\">名称</a>" ); 
 } 
 result.Append ( "\r\n&nbsp;" );  if(_readTop1OrderColumnName=="extension" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","extension desc") ); result.Append ( "\">类型▲</a>" ); 
 }  if(_readTop1OrderColumnName=="extension" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","extension") ); result.Append ( "\">类型▼</a>" ); 
 }  if(_readTop1OrderColumnName!="extension") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","extension asc") ); result.Append ( "\">类型</a>" ); 
 } 
 result.Append ( "\r\n&nbsp;" );  if(_readTop1OrderColumnName=="lastwritetime" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","lastwritetime desc") ); result.Append ( "\">修改时间▲</a>" ); 
 }  if(_readTop1OrderColumnName=="lastwritetime" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","lastwritetime") ); result.Append ( "\">修改时间▼</a>" ); 
 }  if(_readTop1OrderColumnName!="lastwritetime") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","lastwritetime asc") ); result.Append ( "\">修改时间</a>" ); 
 } 
 result.Append ( "\r\n&nbsp;" );  if(_readTop1OrderColumnName=="length" && _readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","length desc") ); result.Append ( "\">大小▲</a>" ); 
 }  if(_readTop1OrderColumnName=="length" && !_readTop1OrderIsAsc) { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","length") ); result.Append ( "\">大小▼</a>" ); 
 }  if(_readTop1OrderColumnName!="length") { 
 result.Append ( "<a href=\"" ); result.Append ( GetUrl("readtop1order","length asc") ); result.Append ( "\">大小</a>" ); 
 } 
 result.Append ( "\r\n</div>\r\n<div class=\"main\"></div>\r\n<div class=\"toolbar\">\r\n</div>\r\n" ); 
			
		}
		/// <summary>
		/// Resolves rootpath and path into URL and physical forms, parses the sort, and loads the
		/// listing only when the physical folder stays under the root; it returns whether a table
		/// was loaded.
		/// </summary>
		private bool BeginReadTop1() {
			_readTop1RootPath=QueryStringrootpath;
_readTop1RootPath=(_readTop1RootPath??"").Trim();
if(_readTop1RootPath=="") {
	// 空即代表网站目录
	_readTop1RootPath=_directoryPath;
	_readTop1PhysicalRootPath=_physicalDirectoryPath;
} else {
	// 以反斜杠结束的依然保留反斜杠，并且不作操作符，在物理路径里也作路径用途
	if(_readTop1RootPath[_readTop1RootPath.Length-1]!='/' && _readTop1RootPath!="|" && _readTop1RootPath!=":")_readTop1RootPath=_readTop1RootPath + '/';
	// The prefix selects the base: '/' the site, '|' the virtual directory, ':' the application,
	// anything else the current directory. For example, "/upload" gives physical _physicalSitePath
	// + "upload\" and URL _sitePath + "upload/".
	if(_readTop1RootPath[0]=='/') {
		// 以反斜杠开始的是网站根目录
		_readTop1RootPath=_readTop1RootPath.TrimStart(new char[]{'/'});
		_readTop1PhysicalRootPath=_physicalSitePath + (_readTop1RootPath).Replace("/","\\");
		_readTop1RootPath=_sitePath + _readTop1RootPath;
	} else if(_readTop1RootPath[0]=='|') {
		// 以|开始的是虚拟目录
		_readTop1RootPath=_readTop1RootPath.TrimStart(new char[]{'|'});
		_readTop1PhysicalRootPath=_physicalVirtualDirectoryPath + (_readTop1RootPath).Replace("/","\\");
		_readTop1RootPath=_virtualDirectoryPath + _readTop1RootPath;
	} else if(_readTop1RootPath[0]==':') {
		// 以冒号开始的是应用程序所在的目录
		_readTop1RootPath=_readTop1RootPath.TrimStart(new char[]{':'});
		_readTop1PhysicalRootPath=_physicalApplicationPath + (_readTop1RootPath).Replace("/","\\");
		_readTop1RootPath=_applicationPath + _readTop1RootPath;
	} else {
		// 以下是当前目录的子目录
		_readTop1PhysicalRootPath=_physicalDirectoryPath + _readTop1RootPath.Replace("/","\\");
		_readTop1RootPath=_directoryPath + _readTop1RootPath;
	}
}
_readTop1Path=QueryStringpath;
if(!System.String.IsNullOrEmpty(_readTop1Path)) {
	_readTop1Path=_readTop1Path.Trim();
	// "/" means the root itself.
	if(_readTop1Path=="/") {
		_readTop1Path="";
	}
}
if(string.IsNullOrEmpty(_readTop1Path)) {
	_readTop1PhysicalPath=_readTop1PhysicalRootPath;
} else {
	// Makes the path end in '/' and drops its last segment for the parent: "img/2020" gives path
	// "img/2020/" and parent "img/"; "img" gives parent "".
	if(_readTop1Path[_readTop1Path.Length-1]=='/') {
		_readTop1ParentPath=_readTop1Path.TrimEnd(new char[]{'/'});
	} else {
		_readTop1ParentPath=_readTop1Path;
		_readTop1Path=_readTop1Path + '/';
	}
	if(_readTop1ParentPath.Contains("/")) {
		_readTop1ParentPath=_readTop1ParentPath.Substring(0, _readTop1ParentPath.LastIndexOf('/')+1);
	} else {
		_readTop1ParentPath="";
	}
	// Joined without normalizing; a path with ".." is resolved later by IsInsideFolder.
	_readTop1PhysicalPath=_readTop1PhysicalRootPath + _readTop1Path.Replace("/","\\");
	_readTop1PhysicalParentPath=_readTop1PhysicalRootPath + _readTop1ParentPath.Replace("/","\\");
}

//#Region "配置"
bool Directory=false;
bool File=true;
bool HasParent=true;
string Name="";
string NameLike="";
string Extension=QueryStringextension;
LordaTor.DateTime CreationTimeStart=null;
LordaTor.DateTime CreationTimeEnd=null;
LordaTor.DateTime LastWriteTimeStart=null;
LordaTor.DateTime LastWriteTimeEnd=null;
LordaTor.DateTime LastAccessTimeStart=null;
LordaTor.DateTime LastAccessTimeEnd=null;
int LengthStart=0;
int LengthEnd=0;
_readTop1Order="";
if(QueryStringreadtop1order!=null) {
	_readTop1Order=QueryStringreadtop1order.ToString();
	// Decoded once more here before it is parsed.
	_readTop1Order=System.Web.HttpUtility.UrlDecode(_readTop1Order);
}
if(!String.IsNullOrEmpty(_readTop1Order)) {
	// Only the first comma-separated term decides the marked column; e.g. "Length desc,name" marks
	// "length" as descending, while the full string still goes to ReadTop.
	string[] SpecialOrderSplitSemicolon=_readTop1Order.Split(new char[]{','});
	string[] SpecialOrderSplitBlank=SpecialOrderSplitSemicolon[0].Split(new char[]{' '});
	_readTop1OrderColumnName=SpecialOrderSplitBlank[0].ToLower();
	_readTop1OrderIsAsc=(SpecialOrderSplitBlank.Length==1 || SpecialOrderSplitBlank[1]=="asc");
}
//#end Region
int selectmode=0;
// Loads only when the physical path resolves to the root or a folder under it; otherwise _readTop1
// stays null and ReadTop1 shows the empty view.
if(IsInsideFolder(_readTop1PhysicalRootPath,_readTop1PhysicalPath)) {
	_readTop1=LordaTor.IOUtility.Directory.ReadTop(_readTop1PhysicalRootPath,_readTop1Path,Directory,File,HasParent,Name,NameLike,Extension,CreationTimeStart,CreationTimeEnd,LastWriteTimeStart,LastWriteTimeEnd,LastAccessTimeStart,LastAccessTimeEnd,LengthStart,LengthEnd,_readTop1Order,selectmode);
} else {
	_readTop1=null;
}

			return !(_readTop1==null);
		}
		/// <summary>
		/// Encodes the parent path for the query string; '/' becomes %2f.
		/// </summary>
		private string UrlEncode1() {
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_readTop1ParentPath);
			return HttpUtility.UrlEncode(result.ToString());
		}
		/// <summary>
		/// Folder rows link back to this page with path set to the row path. File rows link to the
		/// root URL plus the row path in a new tab, with F as the click handler. isfile must hold a
		/// boxed bool and length a boxed long, or the casts throw.
		/// </summary>
		private void ReadTop1Rows1Row1 (StringBuilder result) {  result.Append ( "\r\n" ); 
 // &#13; inside the title attribute is a carriage return, which puts each detail on its own
 // tooltip line.
 if(!(bool)(_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"])) { 
 result.Append ( "\r\n<label><a href=\"" ); result.Append ( _pathUrl ); result.Append ( "=" ); result.Append ( UrlEncode2() ); result.Append ( "\" target=\"_self\" title=\"" ); result.Append ( HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()) ); result.Append ( "&#13;创建时间:" ); result.Append ( _readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString() ); result.Append ( "&#13;\">" ); result.Append ( HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()) ); result.Append ( "</a></label>\r\n" ); 
 }  result.Append ( "\r\n" ); 
 if((bool)(_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"])) { 
 // The path given to F is JavaScript-encoded first and then attribute-encoded, because the browser
 // decodes the attribute before running the script.
 result.Append ( "\r\n<label><a href=\"" ); result.Append ( HttpUtility.HtmlAttributeEncode(_readTop1RootPath) ); result.Append ( HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()) ); result.Append ( "\" target=\"_blank\" title=\"" ); result.Append ( HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()) ); result.Append ( "&#13;修改时间:" ); result.Append ( _readTop1.Rows[_readTop1Rows1RowIndex]["lastwritetime"].ToString() ); result.Append ( "&#13;大小:" ); result.Append ( GetLength((long)(_readTop1.Rows[_readTop1Rows1RowIndex]["length"])) ); result.Append ( "\" onclick=\"return F('" ); result.Append ( HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString())) ); result.Append ( "');\">" ); result.Append ( HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()) ); result.Append ( "</a></label>\r\n" ); 
 }  result.Append ( "\r\n" ); 
		}
		/// <summary>
		/// Reads the current row through _readTop1Rows1RowIndex.
		/// </summary>
		private string UrlEncode2() {
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}
		private string UrlEncode3() {
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_readTop1ParentPath);
			return HttpUtility.UrlEncode(result.ToString());
		}
		private static bool IsInsideFolder(string basePath, string path) {
			string baseFull=System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath)?".":basePath);
			string full=System.IO.Path.GetFullPath(string.IsNullOrEmpty(path)?baseFull:path);
			string separator=System.IO.Path.DirectorySeparatorChar.ToString();
			if(!baseFull.EndsWith(separator))baseFull=baseFull + separator;
			if(!full.EndsWith(separator))full=full + separator;
			return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Above 1024 bytes the size is shown in kilobytes rounded to three decimals, e.g. 1536
		/// gives "1.5KB"; 1024 or less stays in bytes as "1024字节".
		/// </summary>
		private string GetLength(long length) {
			if(length>1024)return Math.Round(length / 1024d,3) + "KB";
			return length + "字节";
		}
	}
}
