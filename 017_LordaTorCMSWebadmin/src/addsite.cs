/*
 * Builds the admin page for creating a child site: it resolves and caches service URLs, restores
 * the admin login, checks permission, runs any posted site action, then renders a prefilled HTML
 * form. The caller fills the public QueryString and Form fields, then calls GenerateActivePage or
 * GenerateStaticPage, which both go through Load. Load calls the steps in a fixed order. Control1
 * caches URLs and keys in application state, and Control2 reads those keys to restore the session
 * account. Control3 sets _actionResult and _message, and the page tail later reads them to show a
 * result or an error dialog.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using LordaTor;
using LordaTor.CMS.BLL;
using Action = LordaTor.CMS.BLL.Action;

namespace LordaTor.CMS.Web.admin
{	
	using DateTime = System.DateTime;
	/// <summary>
	/// Builds one page per call into the reused Result buffer, and holds a site DataRow between
	/// rendering steps; Dispose releases that row's table if rendering stopped before DataRow1
	/// released it.
	/// </summary>
	public class addsite:IDisposable
	{
		/// <summary>
		/// The application's virtual path, used when resolving relative server URLs in Control1.
		/// </summary>
		private string _applicationPath;
		/// <summary>
		/// The disk root where application.config is read and which is handed to the update and
		/// delete actions.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix for the self-links built by GetBaseUrl.
		/// </summary>
		private string _directoryPath;
		
		/// <summary>
		/// Query-string values; this class reads them but never assigns them, so the caller must
		/// set them before a Generate method runs, and null means the parameter is absent.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// Also written into the site cookie in Control1, after channelid, so it takes precedence
		/// when both are given.
		/// </summary>
		public string QueryString_channelid;
		/// <summary>
		/// Picks the action Control3 runs; Load also checks it for "addsite" to reload the menu
		/// frame.
		/// </summary>
		public string QueryString_action;
		
		public string QueryStringid;
		public string QueryStringparentid;
		
		/// <summary>
		/// Posted form values, one array entry per value sent under that name; text fields are
		/// joined with commas, numeric fields use only the first entry.
		/// </summary>
		public string[] Formparentid;
		public string[] Formfullname;
		public string[] Formmode;
		public string[] Formnaturallanguage;
		public string[] Formcopyright;
		public string[] Formicp;
		public string[] Formsummary;
		public string[] Formimageurl;
		public string[] Formtags;
		public string[] Formseotitle;
		public string[] Formseokeywords;
		public string[] Formseodescription;
		public string[] Formtrackingcodes;
		public string[] Formconnectionname;
		public string[] Formhtmlserverid;
		public string[] Formwaphtmlserverid;
		public string[] Formimageserverid;
		public string[] Formmediaserverid;
		public string[] Formotherserverid;
		public string[] Formisopened;
		public string[] Formindextemplatepath;
		public string[] Formsearchtemplatepath;
		public string[] Formsearchquotetemplatepath;
		public string[] Formsearcharticletemplatepath;
		public string[] Formwapindextemplatepath;
		public string[] Formwapsearchtemplatepath;
		public string[] Formwapsearchquotetemplatepath;
		public string[] Formwapsearcharticletemplatepath;
		/// <summary>
		/// Set by the Generate method in use and read by GetUrl to choose between file-name links
		/// and query-string links.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Self-link ending in a dangling "&amp;" that the form action appends "_action=addsite"
		/// to.
		/// </summary>
		private string __actionUrl;
		
		private string _Url;
		/// <summary>
		/// Reused across calls and cleared at the start of each Load.
		/// </summary>
		public StringBuilder Result = new StringBuilder(9715);
		
		/// <summary>
		/// Holds the parent site row only while DataRow1 renders the form; HtmlEncode1 reads it in
		/// the meantime.
		/// </summary>
		private DataRow _dataRow1;
		
		/// <summary>
		/// Site ID left out of the parent drop-down together with its subtree; 0 leaves every site
		/// in.
		/// </summary>
		private int _control4SiteID;
		
		/// <summary>
		/// Site ID marked selected in the parent drop-down.
		/// </summary>
		private int _control4ParentSiteID;
		
		/// <summary>
		/// Connection name Control5 marks selected, compared against lower-cased names.
		/// </summary>
		private string _control5ConnectionName;
		
		/// <summary>
		/// Filled by the action in Control3; success shows the message inline, and failure shows it
		/// in a dialog script.
		/// </summary>
		private bool _actionResult;
		private string _message;
		
		public addsite(string applicationPath,string physicalApplicationPath,string directoryPath)
		{
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// Finalizer path: passes false and still releases the cached row's table if one remains.
		/// </summary>
		~addsite()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the table behind _dataRow1 and clears the field, so calling it more than once
		/// does nothing further.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1!=null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Renders for direct serving, so the links GetUrl builds are query strings.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		
		/// <summary>
		/// A null baseFileName makes GetUrl build a name from "addsite" plus the query values, for
		/// example "addsitesiteid5.html" with siteid 5 and extension ".html". A given base is used
		/// as a path instead.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension)
		{
			_isStaticMode=true;
			if(baseFileName!=null)
			{
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			else
			{
				_hasBaseFileName=false;
				_generateBaseFileName="addsite";
			}
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		
		/// <summary>
		/// Order matters: Control1 must run before Control2 because Control2 reads the key, vector
		/// and URLs that Control1 caches, and both must run before the account check below reads
		/// the session.
		/// </summary>
		private void Load()
		{
			// With siteid=5 and id=7, _Url is "<dir>addsite.ashx?siteid=5&id=7&", and __actionUrl
			// is the same string followed by "_action".
			_Url=GetBaseUrl(null);
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder result=Result;
			// Clears output from an earlier call on this instance.
			if(result.Length>0)
			{
				result.Remove(0,result.Length);
			}
			
			Control1(result);
			result.Append("\r\n");
			
			Control2(result);
			result.Append("\r\n");
		
			
			// The session value is unboxed straight to int, so it must already be set, which
			// Control2 ensures or ends the response. Only account 10001 gets past this check.
			if((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))!=10001)
			{
				result.Append("\r\n没有权限\r\n");
				// Ending the response here stops the request before any action runs or the form is
				// rendered.
				HttpContext.Current.Response.End();
				result.Append("\r\n");
			}
			result.Append("\r\n");
			
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/deploy.js\"></script>\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>新建站点</h2></td>\r\n<td align=\"right\"></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"site\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
			result.Append(__actionUrl);
			result.Append("=addsite\" onsubmit=\"return CheckSite();\" style=\"float:left\">\r\n");
			
			// Renders the form body, and prefills it from the parent site when parentid is given.
			DataRow1(result);
			result.Append("\r\n</form>\r\n<div id=\"message\">\r\n");
			// A successful action with a message shows that message in the div, with each CRLF
			// turned into <br/>.
			if(_actionResult && !String.IsNullOrEmpty(_message))
			{
				result.Append("\r\n");
				// After a site is added, points the menu frame at the chosen parent IDs so the
				// tree shows the new site.
				if(QueryString_action=="addsite")
				{
					result.Append("<script>window.parent.frames[\"menu\"].location=\"deploysitemenu.ashx?selectedid=");
					result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formparentid,",")));
					result.Append("\";</script>");
				}
				result.Append("\r\n提示:");
				result.Append(_message.Replace("\r\n","<br/>"));
				result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			// A failed action's message is emitted as a dialog script after the closing html tag
			// rather than inline.
			if(!_actionResult && !String.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append(_message.Replace("\r\n","<br/>"));
				result.Append("\");</script>\r\n");
			}
		}
		
		/// <summary>
		/// Rebuilds this page's URL from the current query values except the one named by key. It
		/// joins the parts with "&amp;" and ends with "&amp;" if any were added, so the caller can
		/// append "name=value". With no values it ends in "?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"addsite.ashx?";
			bool isQueryUrl=true;
			
			// Each parameter is skipped when it is the excluded key or is null; isQueryUrl tracks
			// whether a separator is needed before the next one.
			if(key!="siteid")
			{
				if(QueryStringsiteid!=null)
				{
					isQueryUrl=false;
					url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
				}
			}
			
			if(key!="channelid")
			{
				if(QueryStringchannelid!=null)
				{
					if(isQueryUrl)
					{
						isQueryUrl=false;
						url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else
					{
						url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
			}
			
			if(key!="id")
			{
				if(QueryStringid!=null)
				{
					if(isQueryUrl)
					{
						isQueryUrl=false;
						url+="id="+HttpUtility.UrlEncode(QueryStringid);
					}
					else
					{
						url+="&id="+HttpUtility.UrlEncode(QueryStringid);
					}
				}
			}
			
			if(key!="parentid")
			{
				if(QueryStringparentid!=null)
				{
					if(isQueryUrl)
					{
						isQueryUrl=false;
						url+="parentid="+HttpUtility.UrlEncode(QueryStringparentid);
					}
					else
					{
						url+="&parentid="+HttpUtility.UrlEncode(QueryStringparentid);
					}
				}
			}
			
			// A trailing "&" is added only after at least one parameter; otherwise the URL already
			// ends in "?".
			if(!isQueryUrl)
			{
				url+="&";
			}
			return url;
		}
		
		/// <summary>
		/// Returns a link to this page with key set to value, or with key removed when value is
		/// null. The other current query values are kept. key null means the page itself. Static
		/// mode yields a file name, and active mode yields a query string starting with "?".
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			// Static mode with an explicit base uses the base as a path and ignores the query
			// values.
			if(_isStaticMode)
			{
				url=_generateBaseFileName;
				// With base "docs/" and key null the result is "docs/index" plus the extension,
				// and a base without a trailing slash just gets the extension appended.
				if(_hasBaseFileName)
				{
					if(key==null)
					{
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
						url+=_generateFileExtension;
					}
					else if(value==null)
					{
						// A key with a null value keeps the base, or "index" for a directory base,
						// and adds no extension.
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
						
					}
					else
					{
						// An empty base becomes "." so the link points to the current directory.
						if(url=="")
						{
							url=".";
						}
						else if(url[url.Length-1] != '/')
						{
							url+=_generateFileExtension;
						}
					}
				}
				else
				{
					// Without a base, each parameter is appended as name immediately followed by
					// value, with no separators. For example "addsite" with siteid 5 and id 7
					// becomes "addsitesiteid5id7", and the extension follows.
					if(key=="siteid")
					{
						if(value!=null)
						{
							url+="siteid"+HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(!String.IsNullOrEmpty(QueryStringsiteid))
						{
							url+="siteid"+HttpUtility.UrlEncode(QueryStringsiteid);
						}
					}
					if(key=="channelid")
					{
						if(value!=null)
						{
							url+="channelid"+HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(!String.IsNullOrEmpty(QueryStringchannelid))
						{
							url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}
					if(key=="id")
					{
						if(value!=null)
						{
							url+="id"+value;
						}
					}
					else
					{
						if(!String.IsNullOrEmpty(QueryStringid))
						{
							url+="id"+QueryStringid;
						}
					}
					if(key=="parentid")
					{
						if(value!=null)
						{
							url+="parentid"+value;
						}
					}
					else
					{
						if(!String.IsNullOrEmpty(QueryStringparentid))
						{
							url+="parentid"+QueryStringparentid;
						}
					}
					// The extension is added unless a key was given with a null value.
					if(key==null||value!=null)
					{
						url+=_generateFileExtension;
					}
				}
				return url;
			}
			else
			{
				// Active mode: with siteid 5, GetUrl("id","9") gives "?siteid=5&id=9", and
				// GetUrl("siteid",null) with no other values gives just "?".
				url="?";
				bool isQueryUrl=true;
				if(key=="siteid")
				{
					if(value!=null)
					{
						isQueryUrl=false;
						url+="siteid="+HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if(QueryStringsiteid!=null)
					{
						isQueryUrl=false;
						url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
					}
				}
				if(key=="channelid")
				{
					if(value!=null)
					{
						if(isQueryUrl)
						{
							isQueryUrl=false;
							url+="channelid="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&channelid="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringchannelid!=null)
				{
					if(isQueryUrl)
					{
						isQueryUrl=false;
						url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else
					{
						url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
				if(key=="id")
				{
					if(value!=null)
					{
						if(isQueryUrl)
						{
							isQueryUrl=false;
							url+="id="+value;
						}
						else
						{
							url+="&id="+value;
						}
					}
				}
				else if(QueryStringid!=null)
				{
					if(isQueryUrl)
					{
						isQueryUrl=false;
						url+="id="+QueryStringid;
					}
					else
					{
						url+="&id="+QueryStringid;
					}
				}
				if(key=="parentid")
				{
					if(value!=null)
					{
						if(isQueryUrl)
						{
							isQueryUrl=false;
							url+="parentid="+value;
						}
						else
						{
							url+="&parentid="+value;
						}
					}
				}
				else if(QueryStringparentid!=null)
				{
					if(isQueryUrl)
					{
						isQueryUrl=false;
						url+="parentid="+QueryStringparentid;
					}
					else
					{
						url+="&parentid="+QueryStringparentid;
					}
				}
			}
			return url;
		}
		
		
		/// <summary>
		/// Caches the admin, user and CMS URLs plus the admin and user key and vector in
		/// application state, once per application. It then keeps the "site" cookie in line with
		/// the selected site and channel.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			// cmsadminurl is set last, so its presence marks the whole cache as filled and the
			// config file is not read again.
			if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl")==null)
			{
				string currentURI=HttpContext.Current.Request.Url.AbsoluteUri;
				if(currentURI.IndexOf('?')>  -1)
				{
					currentURI=currentURI.Substring(0,currentURI.IndexOf('?'));
				}
				currentURI=currentURI.Substring(0,currentURI.LastIndexOf('/')+1);
				XmlDocument doc=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
					{
						string url;
						// Resolves the configured server URL. Empty means the application root. A
						// leading "/" is joined to the current scheme and host. Anything without
						// ":" is taken as relative to the application root, and anything else is
						// used as is.
						url=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(url=="")
						{
							url=currentURI+_applicationPath;
						}
						else if(url[0] == '/')
						{
							string hostPart=currentURI.Substring(currentURI.IndexOf("://")+3);
							url=currentURI.Substring(0,currentURI.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+url;
						}
						else if(url.IndexOf(":")<0)
						{
							url=currentURI+_applicationPath+url;
						}
						// The URL, key and vector are written only when the URL is not yet cached,
						// while nextclienturl is written whenever it is missing.
						HttpContext.Current.Application["adminserverurl"]=url;
						HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Same resolution as for the admin server, applied to the userserver element.
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
					{
						string url;
						url=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(url=="")
						{
							url=currentURI+_applicationPath;
						}
						else if(url[0] == '/')
						{
							string hostPart=currentURI.Substring(currentURI.IndexOf("://")+3);
							url=currentURI.Substring(0,currentURI.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+url;
						}
						else if(url.IndexOf(":")<0)
						{
							url=currentURI+_applicationPath+url;
						}
						HttpContext.Current.Application["userserverurl"]=url;
						HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl")==null)
				{
					// The CMS root is the admin directory plus the application path.
					HttpContext.Current.Application["cmsurl"]=currentURI+_applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"]=currentURI;
			}
			
			result.Append("\r\n");
			// The cookie is rewritten only when the site ID or the stored channel for that site
			// differs from the request.
			if(QueryStringsiteid!=null)
			{
				if(QueryStringsiteid!=LordaTor.WebUtility.CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))
				{
					HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
					if(cookie==null)
					{
						cookie=new HttpCookie("site");
					}
					// Scoped to the application path and kept for 100 days; the existing cookie is
					// reused so entries for other sites survive.
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=DateTime.Now.AddDays(100);
					if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
					{
						cookie["id"]=QueryStringsiteid;
					}
					if(QueryStringchannelid!=null)
					{
						cookie[QueryStringsiteid]=QueryStringchannelid.ToString();
					}
					// Runs after channelid, so _channelid wins when both are present.
					if(QueryString_channelid!=null)
					{
						cookie[QueryStringsiteid]=QueryString_channelid.ToString();
					}
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		
			
		}
		
		/// <summary>
		/// Restores the admin login for a new session from the "adminserveraccount" cookie by
		/// asking the admin server to log in again. Any failure clears the cookie and sends the top
		/// window to the login page, then ends the response.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==null)
			{
				// With no cookie there is nothing to restore, so the browser goes straight to
				// login.
				if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						// The key and vector come from application state that Control1 fills, so
						// Control1 must run first.
						string data=LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted data is sent back with the current time appended and
						// encrypted again.
						string reloginData=LordaTor.Security.AESEncrypt(data+","+DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
						string reloginResult;
						// Calls the admin server's login.ashx with action relogin and a timeout
						// argument of 10000.
						reloginResult=LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx"+"?_action=relogin&data="+reloginData,10000,System.Text.Encoding.UTF8);
						// An empty reply means the relogin was refused.
						if(reloginResult!="")
						{
							// The reply is "id,fullname". A non-numeric ID or a missing second
							// field throws and falls into the catch, which sends the user to
							// login.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new Char []{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new Char []{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// Replaces the account cookie with an empty one on the same domain and
							// path so the browser drops the stored login data.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostarray=HttpContext.Current.Request.Url.Host.Split(new Char []{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							// For a DNS host the domain is its last two labels, so
							// "admin.example.com" gives ".example.com". An IP address or a
							// single-label host gets an empty domain.
							cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostarray.Length>1)?("."+hostarray[hostarray.Length-2]+"."+hostarray[hostarray.Length-1]):"";
							cookie.Path="/";
							cookie.Expires=DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// After login the user returns to index.html under the cached admin
							// URL.
							HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx"+"?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// A decrypt, network or parse failure is handled the same way as a refused
						// relogin.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostarray=HttpContext.Current.Request.Url.Host.Split(new Char []{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostarray.Length>1)?("."+hostarray[hostarray.Length-2]+"."+hostarray[hostarray.Length-1]):"";
						cookie.Path="/";
						cookie.Expires=DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx"+"?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx"+"?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
			}
			
		}
		
		/// <summary>
		/// Runs the action named by _action against the business layer, which reports success and
		/// fills _message through ref. An unknown or absent action leaves both unchanged.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action!=null)
			{
				switch(QueryString_action)
				{
				case "addsite":
					string strSiteUrl=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
					strSiteUrl=strSiteUrl.Substring(0,strSiteUrl.LastIndexOf("/")+1);
					
					// Numeric fields take the first posted value and throw when missing or not
					// numbers. The mode must also fit in a byte. The flag passed for isopened is
					// whether the joined value is null, and the trailing empty strings fill the
					// template-path parameters.
					_actionResult=LordaTor.CMS.BLL.Action.AddSite(ref _message,strSiteUrl,int.Parse(Formparentid[0]),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),LordaTor.Text.Join(Formnaturallanguage,","),LordaTor.Text.Join(Formcopyright,","),LordaTor.Text.Join(Formicp,","),LordaTor.Text.Join(Formsummary,","),LordaTor.Text.Join(Formimageurl,","),LordaTor.Text.Join(Formtags,","),LordaTor.Text.Join(Formseotitle,","),LordaTor.Text.Join(Formseokeywords,","),LordaTor.Text.Join(Formseodescription,","),LordaTor.Text.Join(Formtrackingcodes,","),LordaTor.Text.Join(Formconnectionname,","),int.Parse(Formhtmlserverid[0]),int.Parse(Formwaphtmlserverid[0]),int.Parse(Formimageserverid[0]),int.Parse(Formmediaserverid[0]),int.Parse(Formotherserverid[0]),LordaTor.Text.Join(Formisopened,",")==null,"","","","","","","","");
					break;
				case "updatesite":
					// Same field handling as addsite, but it targets the site in the id query
					// value and passes no connection name.
					_actionResult=LordaTor.CMS.BLL.Action.UpdateSite(ref _message,_physicalApplicationPath,int.Parse(QueryStringid),int.Parse(Formparentid[0]),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),LordaTor.Text.Join(Formnaturallanguage,","),LordaTor.Text.Join(Formcopyright,","),LordaTor.Text.Join(Formicp,","),LordaTor.Text.Join(Formsummary,","),LordaTor.Text.Join(Formimageurl,","),LordaTor.Text.Join(Formtags,","),LordaTor.Text.Join(Formseotitle,","),LordaTor.Text.Join(Formseokeywords,","),LordaTor.Text.Join(Formseodescription,","),LordaTor.Text.Join(Formtrackingcodes,","),int.Parse(Formhtmlserverid[0]),int.Parse(Formwaphtmlserverid[0]),int.Parse(Formimageserverid[0]),int.Parse(Formmediaserverid[0]),int.Parse(Formotherserverid[0]),LordaTor.Text.Join(Formisopened,",")==null);
					break;
				case "updatesitetemplate":
					// Updates only the eight template paths of the site in the id query value.
					_actionResult=LordaTor.CMS.BLL.Action.UpdateSite(ref _message,int.Parse(QueryStringid),LordaTor.Text.Join(Formindextemplatepath,","),LordaTor.Text.Join(Formsearchtemplatepath,","),LordaTor.Text.Join(Formsearchquotetemplatepath,","),LordaTor.Text.Join(Formsearcharticletemplatepath,","),LordaTor.Text.Join(Formwapindextemplatepath,","),LordaTor.Text.Join(Formwapsearchtemplatepath,","),LordaTor.Text.Join(Formwapsearchquotetemplatepath,","),LordaTor.Text.Join(Formwapsearcharticletemplatepath,","));
					break;
				case "incsitetopnumber":
					// The increment, decrement and delete actions all take the site from the id
					// query value, which must parse as an int.
					_actionResult=LordaTor.CMS.BLL.Action.IncSiteTopNumber(ref _message,int.Parse(QueryStringid));
					break;
				case "decsitetopnumber":
					_actionResult=LordaTor.CMS.BLL.Action.DecSiteTopNumber(ref _message,int.Parse(QueryStringid));
					break;
				case "deletesite":
					_actionResult=LordaTor.CMS.BLL.Action.DeleteSite(ref _message,_physicalApplicationPath,int.Parse(QueryStringid));
					break;
				}
			}
			
		}
		
		private void DataRow1(StringBuilder result)
		{
			
			// int.Parse throws on a non-numeric parentid; an unknown ID is handled as a null row,
			// which gives the default form.
			_dataRow1=QueryStringparentid!=null?LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringparentid)):null;
			if(_dataRow1!=null)
			{
				result.Append("\r\n<table>\r\n<tr><td>站点名称:</td><td><input name=\"fullname\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>站点模式:</td>\r\n<td>\r\n<select name=\"mode\">\r\n<option value=\"1\"");
				// Marks the option that matches the parent's Mode column, which holds 1, 2 or 3.
				if(System.Convert.ToInt32(_dataRow1["Mode"])==1)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">传统站点+WAP站点</option>\r\n<option value=\"2\"");
				if(System.Convert.ToInt32(_dataRow1["Mode"])==2)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">传统站点</option>\r\n<option value=\"3\"");
				if(System.Convert.ToInt32(_dataRow1["Mode"])==3)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">WAP站点</option>\r\n</select>\r\n<select name=\"naturallanguage\">\r\n<option value=\"simplifiedchinese\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="simplifiedchinese")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">简体中文</option>\r\n<option value=\"traditionalchinese\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="traditionalchinese")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">繁体中文</option>\r\n<option value=\"english\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="english")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">英语</option>\r\n<option value=\"arabic\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="arabic")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">阿拉伯语</option>\r\n<option value=\"russian\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="russian")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">俄语</option>\r\n<option value=\"german\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="german")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">德语</option>\r\n<option value=\"french\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="french")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">法语</option>\r\n<option value=\"italian\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="italian")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">意大利语</option>\r\n<option value=\"spanish\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="spanish")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">西班牙语</option>\r\n<option value=\"portuguese\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="portuguese")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">葡萄牙语</option>\r\n<option value=\"japanese\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="japanese")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">日语</option>\r\n<option value=\"korean\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="korean")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">韩语</option>\r\n<option value=\"thai\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="thai")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">泰语</option>\r\n<option value=\"vietnamese\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="vietnamese")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">越南语</option>\r\n<option value=\"other\"");
				if(_dataRow1["NaturalLanguage"].ToString()=="other")
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">其它</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>上一级站点:</td>\r\n<td>\r\n<select name=\"parentid\">\r\n");
				
				// Preselects the parent site and excludes nothing, because 0 is the exclusion
				// value.
				_control4ParentSiteID=System.Convert.ToInt32(_dataRow1["ID"]);
				_control4SiteID=0;
				Control4(result);
				result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr><td>版权信息代码:</td><td><input name=\"copyright\" maxlength=\"255\" value=\"");
				result.Append(HtmlEncode1());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>备案信息:</td><td><input name=\"icp\" maxlength=\"20\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">简介:</td><td><textarea name=\"summary\" class=\"summary\"></textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"\" disabled=\"disabled\" class=\"textbox\"/><button type=\"button\" disabled=\"disabled\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\"></textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\"></textarea></td></tr>\r\n<tr><td valign=\"top\">统计代码:</td><td><textarea name=\"trackingcodes\"></textarea></td></tr>\r\n<tr>\r\n<td>数据库连接名称:</td>\r\n<td>\r\n<select name=\"connectionname\">\r\n");
				Control5(result);
				result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>网页服务器:</td>\r\n<td>\r\n<select name=\"htmlserverid\">\r\n<option value=\"1\">默认网页服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>WAP网页服务器:</td>\r\n<td>\r\n<select name=\"waphtmlserverid\">\r\n<option value=\"2\">默认WAP网页服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>图片服务器:</td>\r\n<td>\r\n<select name=\"imageserverid\">\r\n<option value=\"3\">默认图片服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>音视频服务器:</td>\r\n<td>\r\n<select name=\"mediaserverid\">\r\n<option value=\"4\">默认音视频服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>其它文件服务器:</td>\r\n<td>\r\n<select name=\"otherserverid\">\r\n<option value=\"5\">默认其它文件服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>其它属性:</td>\r\n<td>\r\n");
				// The checkbox is checked when the parent's IsOpened is false, so a new child
				// starts with the same setting.
				if(LordaTor.Convert.ToBool(_dataRow1["IsOpened"]))
				{
					result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\"/>");
				}
				if(!LordaTor.Convert.ToBool(_dataRow1["IsOpened"]))
				{
					result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\" checked=\"checked\"/>");
				}
				result.Append("<label for=\"isopened\">隐藏站点首页</label>\r\n</td>\r\n</tr>\r\n<tr><td></td><td><button type=\"submit\">创建</button>&nbsp;</td></tr>\r\n</table>\r\n\r\n");
				result.Append("\r\n");
				
				// Released as soon as rendering is done, so Dispose has nothing left to free.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			else
			{
				result.Append("\r\n<table>\r\n<tr><td>站点名称:</td><td><input name=\"fullname\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>站点模式:</td>\r\n<td>\r\n<select name=\"mode\">\r\n<option value=\"1\" selected=\"selected\">传统站点+WAP站点</option>\r\n<option value=\"2\">传统站点</option>\r\n<option value=\"3\">WAP站点</option>\r\n</select>\r\n<select name=\"naturallanguage\">\r\n<option value=\"simplifiedchinese\" selected=\"selected\">简体中文</option>\r\n<option value=\"traditionalchinese\">繁体中文</option>\r\n<option value=\"english\">英语</option>\r\n<option value=\"arabic\">阿拉伯语</option>\r\n<option value=\"russian\">俄语</option>\r\n<option value=\"german\">德语</option>\r\n<option value=\"french\">法语</option>\r\n<option value=\"italian\">意大利语</option>\r\n<option value=\"spanish\">西班牙语</option>\r\n<option value=\"portuguese\">葡萄牙语</option>\r\n<option value=\"japanese\">日语</option>\r\n<option value=\"korean\">韩语</option>\r\n<option value=\"thai\">泰语</option>\r\n<option value=\"vietnamese\">越南语</option>\r\n<option value=\"other\">其它</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>上一级站点:</td>\r\n<td>\r\n<select name=\"parentid\">\r\n");
				
				// Without a parent the root option, value 0, is the one left unselected and no
				// site is excluded.
				_control4ParentSiteID=0;
				_control4SiteID=0;
				Control4(result);
				result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr><td>版权代码:</td><td><input name=\"copyright\" maxlength=\"255\" value=\"");
				result.Append(HtmlEncode2());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>备案信息:</td><td><input name=\"icp\" maxlength=\"20\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">简介:</td><td><textarea name=\"summary\" class=\"summary\"></textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"\" disabled=\"disabled\" class=\"textbox\"/><button type=\"button\" disabled=\"disabled\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\"></textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\"></textarea></td></tr>\r\n<tr><td valign=\"top\">统计代码:</td><td><textarea name=\"trackingcodes\"></textarea></td></tr>\r\n<tr>\r\n<td>数据库连接名称:</td>\r\n<td>\r\n<select name=\"connectionname\">\r\n");
				Control5(result);
				result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>网页服务器:</td>\r\n<td>\r\n<select name=\"htmlserverid\">\r\n<option value=\"1\">默认网页服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>WAP网页服务器:</td>\r\n<td>\r\n<select name=\"waphtmlserverid\">\r\n<option value=\"2\">默认WAP网页服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>图片服务器:</td>\r\n<td>\r\n<select name=\"imageserverid\">\r\n<option value=\"3\">默认图片服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>音视频服务器:</td>\r\n<td>\r\n<select name=\"mediaserverid\">\r\n<option value=\"4\">默认音视频服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>其它文件服务器:</td>\r\n<td>\r\n<select name=\"otherserverid\">\r\n<option value=\"5\">默认其它文件服务器</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>其它属性:</td>\r\n<td>\r\n<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\"/><label for=\"isopened\">隐藏站点首页</label>\r\n</td>\r\n</tr>\r\n<tr><td></td><td><button type=\"submit\">创建</button>&nbsp;</td></tr>\r\n</table>\r\n");
			}
			
		}
		
		/// <summary>
		/// Fills the parent drop-down with a root entry of value 0, then the site tree indented by
		/// depth.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			result.Append("\r\n<option value=\"0\">----------------------------根&nbsp;&nbsp;&nbsp;</option>\r\n");
			
			result.Append(GetSiteTree(new StringBuilder(),0,"&nbsp;"));
			result.Append("\r\n");
		}
		
		/// <summary>
		/// Walks the sites level by level, starting from the rows returned for the session account
		/// and parent siteID. It appends one option per site and then recurses into its children.
		/// The padding grows by two spaces per level, so top-level sites get one and their children
		/// get three.
		/// </summary>
		private StringBuilder GetSiteTree(StringBuilder result,int siteID,string leftPadding)
		{
			// Reads the session account ID, which Control2 has ensured is set before rendering
			// reaches here.
			DataTable table=LordaTor.CMS.BLL.Utility.GetManagerSiteTop((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),siteID);
			if(table!=null)
			{
				for(int i=0;i<table.Rows.Count;i++)
				{
					// The recursion sits inside this check, so skipping the excluded site also
					// skips its whole subtree.
					if(System.Convert.ToInt32(table.Rows[i]["ID"])!=_control4SiteID)
					{
						if(System.Convert.ToInt32(table.Rows[i]["ID"])==_control4ParentSiteID)
						{
							result.Append("<option value=\""+table.Rows[i]["ID"].ToString()+"\" selected=\"selected\">"+leftPadding+HttpUtility.HtmlEncode(table.Rows[i]["FullName"].ToString())+"</option>");
						}
						else
						{
							result.Append("<option value=\""+table.Rows[i]["ID"].ToString()+"\">"+leftPadding+HttpUtility.HtmlEncode(table.Rows[i]["FullName"].ToString())+"</option>");
						}
						
						// Each child level issues its own query, so the cost grows with the number
						// of sites shown.
						GetSiteTree(result,System.Convert.ToInt32(table.Rows[i]["ID"]),leftPadding+"&nbsp;&nbsp;");
					}
				}
			}
			
			return result;
		}
		
		private string HtmlEncode1()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_dataRow1["CopyRight"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Lists every connection element in application.config as an option, re-reading the file
		/// on each call.
		/// </summary>
		private void Control5(StringBuilder result)
		{
			XmlDocument doc=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
			int count=doc.GetElementsByTagName("connection").Count;
			string name=null;
			for(int i=0;i<count;i++)
			{
				// Names are lower-cased for both the comparison and the output, so
				// _control5ConnectionName has to be lower-case to match.
				name=doc.GetElementsByTagName("connection").Item(i).Attributes["name"].Value.ToLower();
				if(name==_control5ConnectionName)
				{
					result.Append("<option value=\""+name+"\" selected=\"selected\">"+name+"</option>");
				}
				else
				{
					result.Append("<option value=\""+name+"\">"+name+"</option>");
				}
			}
		}
		
		
		private string HtmlEncode2()
		{
			StringBuilder result=new StringBuilder();
			result.Append("<font size=\"2\"><b>&copy; 2010-2012</b>&nbsp;<a href=\"http://www.sample-studio.example/\" target=\"_blank\">示例工作室版权所有</a></font>");
			return HttpUtility.HtmlEncode(result.ToString());
		}
	}
}
