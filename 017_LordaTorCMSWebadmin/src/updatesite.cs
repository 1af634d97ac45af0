/*
 * Renders the admin page for editing one CMS site, and first runs any site action that the query
 * string asks for. Load does the work in a fixed order. It syncs the "site" cookie and may
 * redirect to a remembered tab, then caches server URLs in application state (Control1) and
 * restores the login session (Control2). Next it checks the account, runs the requested action
 * (Control3), and builds the edit form from the site's row (DataRow1), ending with the action's
 * message. The form helpers pass values to each other through private fields that are set just
 * before each call, and they release their DataTables as they finish. The page can be produced as
 * a live response or as static HTML with a generated file name.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using LordaTor.WebUtility;
using System.Xml;
using System.Collections.Generic;
using LordaTor;

namespace LordaTor.CMS.Web.admin {
    using DateTime = System.DateTime;
/// <summary>
/// Renders the page as one string. The public query-string and form fields must be set before
/// GenerateActivePage or GenerateStaticPage is called, because Load and the action handlers read
/// them directly.
/// </summary>
public class updatesite:IDisposable {
	/// <summary>
	/// Holds the whole page and is returned by both Generate methods. Load clears it first, so one
	/// instance can render more than once.
	/// </summary>
	public StringBuilder Result=new StringBuilder(11404);
	/// <summary>
	/// Carries the raw query-string values; null means the parameter was absent. Values beginning
	/// with an underscore (_tab, _action, _parentid, _channelid) steer behaviour and are not copied
	/// into the URLs that GetBaseUrl and GetUrl build.
	/// </summary>
	public string QueryStringid;
	public string QueryString_tab;
	public string QueryStringsiteid;
	public string QueryStringchannelid;
	public string QueryString_channelid;
	public string QueryString_action;
	public string QueryString_parentid;
	/// <summary>
	/// Holds the posted form values, one array element per value posted under that name. Control3
	/// joins text fields with commas and parses only element 0 of the numeric fields.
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
	#region private field
	private string _applicationPath;
	private string _physicalApplicationPath;
	private string _directoryPath;
	private bool _isStaticMode;
	private bool _hasBaseFileName;
	private string _generateBaseFileName;
	private string _generateFileExtension;
	private string __actionUrl;
	private string _Url;
	/// <summary>
	/// Each of these holds the current row or table of the helper that filled it. The helper
	/// disposes it and sets the field back to null when it is done.
	/// </summary>
	private DataRow _dataRow1;
	/// <summary>
	/// Inputs for Control4/DataRow2/DataRow3/DataTable1: the id of the site being edited.
	/// </summary>
	private int _control4SiteID;
	private DataRow _dataRow2;
	private DataRow _dataRow3;
	private DataTable _dataTable1;
	private string _dataTable1Order;
	private int _dataTable1Rows1RowIndex;
	/// <summary>
	/// Inputs for Control5 and GetSiteTree: the edited site, which is hidden from the parent list,
	/// and its current parent, which is preselected.
	/// </summary>
	private int _control5SiteID;
	private int _control5ParentSiteID;
	private string _control6ConnectionName;
	/// <summary>
	/// Inputs for Control7. DataRow1 sets all three again before each of the five file-server
	/// selects.
	/// </summary>
	private int _control7SiteID;
	private int _control7Type;
	private int _control7FileServerID;
	private DataTable _dataTable2;
	private string _dataTable2Order;
	private int _dataTable2Rows1RowIndex;
	/// <summary>
	/// Set by Control3 from the action's return value; together with _message it decides whether
	/// the message goes in the #message div (success) or a dialog script (failure).
	/// </summary>
	private bool _actionResult;
	private string _message;
	/// <summary>
	/// Upload defaults read from application.config in Control4 and written into the page's script
	/// block.
	/// </summary>
	private int _defaultMaxImageWidth;
	private int _defaultMaxImageHeight;
	private int _defaultWatermarkMode;
	#endregion
	/// <summary>
	/// Stores the paths only; no request data is read until a Generate method runs.
	/// </summary>
	public updatesite(string applicationPath,string physicalApplicationPath,string directoryPath) {
		_applicationPath=applicationPath;
		_physicalApplicationPath=physicalApplicationPath;
		_directoryPath=directoryPath;
		
	}
	/// <summary>
	/// The finalizer runs the same cleanup as Dispose.
	/// </summary>
	~updatesite() {
	    Dispose(false);
	}
	/// <summary>
	/// Disposes whatever rows and tables are still held. On a normal render the helpers have
	/// already set these fields to null, so this only has work to do when rendering stopped partway
	/// through. isDisposing does not change what is done.
	/// </summary>
	protected virtual void Dispose(bool isDisposing) {
	    if(_dataRow1!=null) {
		_dataRow1.Table.Dispose();
		_dataRow1=null;
	    }
	    if(_dataRow2!=null) {
		_dataRow2.Table.Dispose();
		_dataRow2=null;
	    }
	    if(_dataRow3!=null) {
		_dataRow3.Table.Dispose();
		_dataRow3=null;
	    }
	    if(_dataTable1!=null) {
		_dataTable1.Dispose();
		_dataTable1=null;
	    }
	    if(_dataTable2!=null) {
		_dataTable2.Dispose();
		_dataTable2=null;
	    }
	}
	/// <summary>
	/// Disposes the held data and suppresses finalization, so the cleanup is not run a second time
	/// by the finalizer.
	/// </summary>
	public void Dispose() {
	    Dispose(true);
	    GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Renders for a live request; GetUrl then produces query strings rather than file names.
	/// </summary>
	public StringBuilder GenerateActivePage() {
		_isStaticMode=false;
		Load();
		return Result;
	}
	/// <summary>
	/// Renders in static mode and returns the file name that GetUrl builds when no key is
	/// overridden. With baseFileName null the name is "updatesite" followed by the current ids,
	/// e.g. id "5" and extension ".html" give "updatesiteid5.html".
	/// </summary>
	public StringBuilder GenerateStaticPage(out string fileName,String baseFileName,String extension) {
		_isStaticMode=true;
		// _hasBaseFileName picks which naming branch GetUrl follows.
		if(baseFileName!=null) { _hasBaseFileName=true; _generateBaseFileName=baseFileName; } else { _hasBaseFileName=false; _generateBaseFileName="updatesite";  }
		_generateFileExtension=extension;
		Load();
		fileName=GetUrl(null,null);
		return Result;
	}
	/// <summary>
	/// Assembles the page in order. The session must be restored (Control2) before the account
	/// check, and the action (Control3) must run before DataRow1 so that the form shows the data as
	/// it is after the change.
	/// </summary>
	private void Load() {
		// _Url is this page's address with every current parameter kept.
		_Url=GetBaseUrl(null);
		// __actionUrl ends in "_action", so callers append "=name". For example, id 5 gives
		// "updatesite.ashx?id=5&_action" and then "...&_action=deletesite".
		__actionUrl=GetBaseUrl("_action")+"_action";
		StringBuilder result=Result;
		// Clears output from any earlier render on this instance.
		if(result.Length>0) result.Remove(0,result.Length);
		// Remembers the selected site in the "site" cookie for 100 days, and writes it only when
		// the id differs from the cookie's current value.
		if(QueryStringid!=null&&WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringid) { HttpCookie cookie=HttpContext.Current.Request.Cookies["site"]; if(cookie==null) cookie=new HttpCookie("site"); cookie.Path=HttpContext.Current.Request.ApplicationPath; cookie.Expires=DateTime.Now.AddDays(100); cookie["id"]=QueryStringid; HttpContext.Current.Response.Cookies.Add(cookie); }
		result.Append("\r\n");
		// With no _tab in the query, the tab saved in the cookie ("2", "3" or "4") redirects to
		// the matching page for this site, and Response.Redirect ends the request. Any other
		// value, or none, stays on this basic-info page. When _tab is given, it is saved as the
		// new remembered tab.
		if(QueryString_tab==null) { if(WebUtility.CurrentContext.GetCookie("site","updatesitetab")=="2") { HttpContext.Current.Response.Redirect("updatesitetemplate.ashx?id="+HttpUtility.UrlEncode(QueryStringid)); } else if(WebUtility.CurrentContext.GetCookie("site","updatesitetab")=="3") { HttpContext.Current.Response.Redirect("listmanager.ashx?siteid="+HttpUtility.UrlEncode(QueryStringid)); } else if(WebUtility.CurrentContext.GetCookie("site","updatesitetab")=="4") { HttpContext.Current.Response.Redirect("listeditor.ashx?siteid="+HttpUtility.UrlEncode(QueryStringid)); } } else { HttpCookie cookie=HttpContext.Current.Request.Cookies["site"]; if(cookie==null) cookie=new HttpCookie("site"); cookie.Path=HttpContext.Current.Request.ApplicationPath; cookie.Expires=DateTime.Now.AddDays(100); cookie["updatesitetab"]=QueryString_tab; HttpContext.Current.Response.Cookies.Add(cookie); }
		result.Append("\r\n");
		// Control1 runs first, because Control2 reads the admin server URL, key and vector from
		// the application state that Control1 fills.
		Control1(result);
		result.Append("\r\n");
		// Control2 either fills the session account id or writes a login redirect and ends the
		// response. The cast on the next check relies on it.
		Control2(result);
		result.Append("\r\n");
		// Only session account id 10001 gets past this point. Any other id gets the no-permission
		// text and the response ends.
		if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid")!=10001) {
		result.Append("\r\n没有权限");
		result.Append("\r\n");
		HttpContext.Current.Response.End();
		result.Append("\r\n");
		}
		result.Append("\r\n");
		// Runs the requested action, if any, before the site row is read for display.
		Control3(result);
		result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n<script src=\"js/deploy.js\"></script>\r\n</head>\r\n<body>\r\n");
		// Builds the edit form. If the site id has no row, only the empty HTML shell and the
		// message are output.
		DataRow1(result);
		result.Append("\r\n\r\n<div id=\"message\">\r\n");
		// A successful action with a message refreshes the menu frame in the parent window and
		// shows the message as an inline "提示" notice.
		if(_actionResult&&!string.IsNullOrEmpty(_message)) {
		result.Append("\r\n");
		// These actions can change the site's name or order, so the menu is reloaded with this
		// site selected.
		if(QueryString_action=="updatesite"||QueryString_action=="setsitetopnumber"||QueryString_action=="cancelsitetopnumber"||QueryString_action=="incsitetopnumber"||QueryString_action=="decsitetopnumber") {
		result.Append("<script>window.parent.frames[\"menu\"].location=\"deploysitemenu.ashx?selectedid=");
		result.Append(HttpUtility.UrlEncode(QueryStringid));
		result.Append("\";</script>");
		}
		result.Append("\r\n");
		// After a delete, the remembered site id becomes the parent from _parentid, and the menu
		// selects that parent.
		if(QueryString_action=="deletesite") {
		result.Append("\r\n");
		HttpCookie cookie=HttpContext.Current.Request.Cookies["site"]; if(cookie==null) cookie=new HttpCookie("site"); cookie.Path=HttpContext.Current.Request.ApplicationPath; cookie.Expires=DateTime.Now.AddDays(100); cookie["id"]=QueryString_parentid; HttpContext.Current.Response.Cookies.Add(cookie);
		result.Append("\r\n<script>window.parent.frames[\"menu\"].location=\"deploysitemenu.ashx?selectedid=");
		result.Append(HttpUtility.UrlEncode(QueryString_parentid));
		result.Append("\";</script>");
		result.Append("\r\n");
		}
		result.Append("\r\n提示:");
		// Message line breaks become <br/> so a multi-line message keeps its lines in HTML.
		result.Append(_message.Replace("\r\n","<br/>"));
		result.Append("\r\n");
		}
		result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
		// A failed action with a message is reported by a ShowMessageDialog script written after
		// the closing html tag.
		if(!_actionResult&&!string.IsNullOrEmpty(_message)) {
		result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
		result.Append(_message.Replace("\r\n","<br/>"));
		result.Append("\");</script>\r\n");
		}
	}
	/// <summary>
	/// Builds "&lt;directory&gt;updatesite.ashx?" followed by the id, siteid and channelid values
	/// that are present, leaving out the one named by key. A "&amp;" is added only when at least
	/// one pair was written. For example, siteid 2 alone gives "updatesite.ashx?siteid=2&amp;", and
	/// no parameters give "updatesite.ashx?".
	/// </summary>
	private string GetBaseUrl(string key) {
		string result=_directoryPath+"updatesite.ashx?";
		bool first=true;
		// id comes first, so it never needs a leading "&"; the later parameters check first to
		// decide on the separator.
		if(key!="id"&&QueryStringid!=null) { first=false; result=result+"id="+HttpUtility.UrlEncode(QueryStringid); }
		if(key!="siteid"&&QueryStringsiteid!=null) { if(first) { first=false; result=result+"siteid="+HttpUtility.UrlEncode(QueryStringsiteid); } else result=result+"&siteid="+HttpUtility.UrlEncode(QueryStringsiteid); }
		if(key!="channelid"&&QueryStringchannelid!=null) { if(first) { first=false; result=result+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid); } else result=result+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid); }
		// The trailing "&" lets callers append another name directly.
		if(!first) result+="&";
		return result;
	}
	/// <summary>
	/// Builds a link to this page where key's value is replaced by value; key null keeps every
	/// current value. In live mode it returns a query string such as "?id=5&amp;siteid=2". In
	/// static mode it returns a file name instead.
	/// </summary>
	private string GetUrl(string key,string value) {
		string result;
		// Static mode with an explicit base name ignores the ids. A base name that is empty or
		// ends in "/" becomes ".../index", and the extension is added when key is null. For
		// example, "pages/" and ".html" give "pages/index.html".
		if(_isStaticMode) {
			result=_generateBaseFileName;
			if(_hasBaseFileName) {
				if( key==null) {
					if(result==""||result[result.Length-1]=='/') result+="index";
					result+=_generateFileExtension;
				} else if(value==null) {
					// With a key but no value, only the index completion is applied and the
					// extension is left off. With a value, an empty base becomes "." and a name
					// not ending in "/" gets the extension.
					if(result==""||result[result.Length-1]=='/') result+="index";
				} else if(result=="") { result="."; } else if(result[result.Length-1]!='/') result+=_generateFileExtension;
			} else {
				// Without an explicit base name, the ids are glued onto the name with no
				// separators, e.g. "updatesite" + "id5" + "siteid2".
				if(key=="id") { if(value!=null) result+="id"+value; } else if(!string.IsNullOrEmpty(QueryStringid)) result+="id"+HttpUtility.UrlEncode(QueryStringid);
				if(key=="siteid") { if(value!=null) result+="siteid"+HttpUtility.UrlEncode(value); } else if(!string.IsNullOrEmpty(QueryStringsiteid)) result+="siteid"+HttpUtility.UrlEncode(QueryStringsiteid);
				if(key=="channelid") { if(value!=null) result+="channelid"+HttpUtility.UrlEncode(value); } else if(!string.IsNullOrEmpty(QueryStringchannelid)) result+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
				// The extension is left off only when a key is given with a null value.
				if(key==null||value!=null) result+=_generateFileExtension;
			}
			return result;
		} else {
			// Live mode: the same parameter order as GetBaseUrl, but here the overridden key takes
			// the value given, and a null value drops that parameter.
			result="?"; bool first=true;
			if(key=="id") { if(value!=null) { first=false; result=result+"id="+value; } } else if(QueryStringid!=null) { first=false; result=result+"id="+HttpUtility.UrlEncode(QueryStringid); }
			if(key=="siteid") { if(value!=null) { if(first) { first=false; result=result+"siteid="+HttpUtility.UrlEncode(value); } else result=result+"&siteid="+HttpUtility.UrlEncode(value); } } else if(QueryStringsiteid!=null) { if(first) { first=false; result=result+"siteid="+HttpUtility.UrlEncode(QueryStringsiteid); } else result=result+"&siteid="+HttpUtility.UrlEncode(QueryStringsiteid); }
			if(key=="channelid") { if(value!=null) { if(first) { first=false; result=result+"channelid="+HttpUtility.UrlEncode(value); } else result=result+"&channelid="+HttpUtility.UrlEncode(value); } } else if(QueryStringchannelid!=null) { if(first) { first=false; result=result+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid); } else result=result+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid); }
			return result;
		}
	}
	/// <summary>
	/// Fills application state the first time any request finds "cmsadminurl" missing, and keeps
	/// the "site" cookie in line with siteid and channelid.
	/// </summary>
	private void Control1(StringBuilder result) {
		// "cmsadminurl" is written last, so the whole block runs again on any later request where
		// that key is still missing.
		if(WebUtility.CurrentContext.GetApplication("cmsadminurl")==null) {
			string adminPath=HttpContext.Current.Request.Url.AbsoluteUri; if(adminPath.IndexOf('?')>-1) { adminPath=adminPath.Substring(0,adminPath.IndexOf('?')); }; adminPath=adminPath.Substring(0,adminPath.LastIndexOf('/')+1);
			XmlDocument xd=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
			if(WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null) {
				// The URL, key and vector are read only when the URL is not cached yet.
				// nextclienturl is refreshed whenever its own key is missing.
				if(WebUtility.CurrentContext.GetApplication("adminserverurl")==null) {
					string adminServerUrl=xd.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
					// An empty serverurl resolves to adminPath plus the application path. A value
					// starting with "/" is joined to the scheme and host. A value with no ":" is
					// taken as relative to adminPath plus the application path. Any other value is
					// used unchanged.
					if(adminServerUrl=="") {
						adminServerUrl=adminPath+_applicationPath;
					} else if(adminServerUrl[0]=='/') {
						string hostPath=adminPath.Substring(adminPath.IndexOf("://")+3); adminServerUrl=adminPath.Substring(0,adminPath.IndexOf("://")+3)+hostPath.Substring(0,hostPath.IndexOf('/'))+adminServerUrl;
					} else if(adminServerUrl.IndexOf(":")<0) {
						// No colon means no scheme, so the value is treated as a relative path.
						adminServerUrl=adminPath+_applicationPath+adminServerUrl;
					}
					HttpContext.Current.Application["adminserverurl"]=adminServerUrl;
					HttpContext.Current.Application["adminserverkey"]=xd.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["adminservervector"]=xd.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
				}
				HttpContext.Current.Application["adminservernextclienturl"]=xd.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
			}
			// The user server settings are resolved the same way from the "userserver" element.
			if(WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null) {
				if(WebUtility.CurrentContext.GetApplication("userserverurl")==null) {
					string userServerUrl=xd.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
					if(userServerUrl=="") {
						userServerUrl=adminPath+_applicationPath;
					} else if(userServerUrl[0]=='/') {
						string hostPath=adminPath.Substring(adminPath.IndexOf("://")+3); userServerUrl=adminPath.Substring(0,adminPath.IndexOf("://")+3)+hostPath.Substring(0,hostPath.IndexOf('/'))+userServerUrl;
					} else if(userServerUrl.IndexOf(":")<0) {
						userServerUrl=adminPath+_applicationPath+userServerUrl;
					}
					HttpContext.Current.Application["userserverurl"]=userServerUrl;
					HttpContext.Current.Application["userserverkey"]=xd.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["userservervector"]=xd.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
				}
				HttpContext.Current.Application["userservernextclienturl"]=xd.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
			}
			// cmsurl is set only if it is missing, to adminPath plus the application path.
			if(WebUtility.CurrentContext.GetApplication("cmsurl")==null) {
				HttpContext.Current.Application["cmsurl"]=adminPath+_applicationPath;
			}
			HttpContext.Current.Application["cmsadminurl"]=adminPath;
		}
		result.Append("\r\n");
		// The cookie is rewritten only when siteid differs from the remembered id, or when a given
		// channelid or _channelid differs from the channel stored under that site's key.
		if(QueryStringsiteid!=null) {
			if(QueryStringsiteid!=WebUtility.CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))) {
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"]; if(cookie==null) cookie=new HttpCookie("site"); cookie.Path=HttpContext.Current.Request.ApplicationPath; cookie.Expires=DateTime.Now.AddDays(100);
				// Each site keeps its own channel entry inside the "site" cookie, keyed by the
				// site id.
				if(WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid) { cookie["id"]=QueryStringsiteid; }
				// When both are given, _channelid is written after channelid and so takes
				// precedence.
				if(QueryStringchannelid!=null) { cookie[QueryStringsiteid]=QueryStringchannelid; }
				if(QueryString_channelid!=null) { cookie[QueryStringsiteid]=QueryString_channelid; }
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
		}
	}
	/// <summary>
	/// Restores the login session from the "adminserveraccount" cookie when the session has no
	/// account id. Without that cookie, it writes a script that sends the top window to the admin
	/// server's login page, with this admin's index.html as backurl, and ends the response.
	/// </summary>
	private void Control2(StringBuilder result) {
		if(WebUtility.CurrentContext.GetSession("adminserveraccountid")==null) { if(WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null) {
		// The cookie data is decrypted with the application-level key and vector that Control1
		// cached.
		string adminServerAccountData=LordaTor.Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"));
		// The account data plus the current time is encrypted again and sent to the admin server's
		// relogin action.
		string data=LordaTor.Security.AESEncrypt(adminServerAccountData+","+DateTime.Now,WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
		// The reply decides the session: a parsed reply fills the account id and full name in the
		// session.
		try { string reloginResult=LordaTor.NetUtility.Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+data,10000,System.Text.Encoding.UTF8);
		// A non-empty reply must be "accountid,fullname". A non-numeric id or a single field
		// throws inside the try, so it is treated like a failed relogin and logs the user out. An
		// empty reply or any error replaces the cookie with an empty one scoped to the last two
		// host labels, e.g. "admin.example.com" gives ".example.com". The domain is left empty
		// when the host is an IP address or has only one label.
		if(reloginResult!="") { HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]); HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1]; } else { HttpContext.Current.Response.Cookies.Remove("adminserveraccount"); string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries); HttpCookie cookie=new HttpCookie("adminserveraccount"); cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:""; cookie.Path="/"; cookie.Expires=DateTime.Now.AddDays(1); cookie.HttpOnly=true; HttpContext.Current.Response.Cookies.Add(cookie);
		// After clearing the cookie, the top window, not just this frame, is sent to the login
		// page.
		HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
		HttpContext.Current.Response.End();
 }
		} catch { HttpContext.Current.Response.Cookies.Remove("adminserveraccount"); string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries); HttpCookie cookie=new HttpCookie("adminserveraccount"); cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:""; cookie.Path="/"; cookie.Expires=DateTime.Now.AddDays(1); cookie.HttpOnly=true; HttpContext.Current.Response.Cookies.Add(cookie);
		HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
		HttpContext.Current.Response.End();
 }
 } else { HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
		// Without an account cookie there is nothing to relogin with, so the user goes straight to
		// the login page.
		HttpContext.Current.Response.End();
}
		}
	}
	/// <summary>
	/// Runs the action named by _action; unknown names and a missing _action do nothing, so
	/// _actionResult stays false.
	/// </summary>
	private void Control3(StringBuilder result) {
		result.Append("\r\n");
		if(QueryString_action!=null) {
			switch(QueryString_action) {
			  case "addsite":
				string adminNextClientPath=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/")); adminNextClientPath=adminNextClientPath.Substring(0,adminNextClientPath.LastIndexOf("/")+1);
			  // Numeric fields use the first posted value, and text fields join all posted values
			  // with commas. The isopened argument is the result of comparing the joined isopened
			  // values with null. The trailing empty strings fill the template-path parameters.
			  _actionResult=LordaTor.CMS.BLL.Action.AddSite(ref _message,adminNextClientPath,int.Parse(Formparentid[0]),Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),Text.Join(Formnaturallanguage,","),Text.Join(Formcopyright,","),Text.Join(Formicp,","),Text.Join(Formsummary,","),Text.Join(Formimageurl,","),Text.Join(Formtags,","),Text.Join(Formseotitle,","),Text.Join(Formseokeywords,","),Text.Join(Formseodescription,","),Text.Join(Formtrackingcodes,","),Text.Join(Formconnectionname,","),int.Parse(Formhtmlserverid[0]),int.Parse(Formwaphtmlserverid[0]),int.Parse(Formimageserverid[0]),int.Parse(Formmediaserverid[0]),int.Parse(Formotherserverid[0]),Text.Join(Formisopened,",")==null,"","","","","","","","");
				break;
		  case "updatesite":
			  // Updates the site named by the id query value with the posted basic fields. The
			  // connection name is not passed, which matches the disabled select on the form.
			  _actionResult=LordaTor.CMS.BLL.Action.UpdateSite(ref _message,_physicalApplicationPath,int.Parse(QueryStringid),int.Parse(Formparentid[0]),Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),Text.Join(Formnaturallanguage,","),Text.Join(Formcopyright,","),Text.Join(Formicp,","),Text.Join(Formsummary,","),Text.Join(Formimageurl,","),Text.Join(Formtags,","),Text.Join(Formseotitle,","),Text.Join(Formseokeywords,","),Text.Join(Formseodescription,","),Text.Join(Formtrackingcodes,","),int.Parse(Formhtmlserverid[0]),int.Parse(Formwaphtmlserverid[0]),int.Parse(Formimageserverid[0]),int.Parse(Formmediaserverid[0]),int.Parse(Formotherserverid[0]),Text.Join(Formisopened,",")==null);
			  break;
		  case "updatesitetemplate":
			  // This UpdateSite overload takes the eight template paths, for desktop and WAP.
			  _actionResult=LordaTor.CMS.BLL.Action.UpdateSite(ref _message,int.Parse(QueryStringid),Text.Join(Formindextemplatepath,","),Text.Join(Formsearchtemplatepath,","),Text.Join(Formsearchquotetemplatepath,","),Text.Join(Formsearcharticletemplatepath,","),Text.Join(Formwapindextemplatepath,","),Text.Join(Formwapsearchtemplatepath,","),Text.Join(Formwapsearchquotetemplatepath,","),Text.Join(Formwapsearcharticletemplatepath,","));
			  break;
		  case "incsitetopnumber":
			  _actionResult=LordaTor.CMS.BLL.Action.IncSiteTopNumber(ref _message,int.Parse(QueryStringid));
			  break;
		  case "decsitetopnumber":
			  _actionResult=LordaTor.CMS.BLL.Action.DecSiteTopNumber(ref _message,int.Parse(QueryStringid));
			  break;
		  case "deletesite":
			  // Deletion is given the physical application path as well as the id.
			  _actionResult=LordaTor.CMS.BLL.Action.DeleteSite(ref _message,_physicalApplicationPath,int.Parse(QueryStringid));
			  break;
			}
		}
	}
	/// <summary>
	/// Loads the site named by the id query value and writes its edit form, with tab links, fields,
	/// server selects and action links. The row is disposed at the end.
	/// </summary>
	private void DataRow1(StringBuilder result) {
		_dataRow1=LordaTor.CMS.BLL.Utility.GetEditSite(int.Parse(QueryStringid));
		if(_dataRow1!=null) {
		result.Append("\r\n");
		// Control4 and the helpers below it read the site id from this field.
		_control4SiteID=int.Parse(QueryStringid);
		Control4(result);
		result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>编辑站点</h2></td>\r\n<td align=\"right\"><label>显示:</label><b>基本信息</b>/<a href=\"updatesitetemplate.ashx?_tab=2&id=");
		result.Append(_dataRow1["ID"].ToString());
		result.Append("\" target=\"_self\">模板绑定</a>/<a href=\"listmanager.ashx?_tab=3&siteid=");
		result.Append(_dataRow1["ID"].ToString());
		result.Append("\" target=\"_self\">管理员设置</a>/<a href=\"listeditor.ashx?_tab=4&siteid=");
		result.Append(_dataRow1["ID"].ToString());
		result.Append("\" target=\"_self\">编辑人员设置</a></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"site\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
		result.Append(__actionUrl);
		result.Append("=updatesite\" onsubmit=\"return CheckSite();\" style=\"float:left\">\r\n<table>\r\n<tr>\r\n<td>站点名称:</td>\r\n<td><input name=\"fullname\" maxlength=\"50\" value=\"");
		result.Append(HtmlEncode1());
		result.Append("\" class=\"textbox\"/></td>\r\n<td rowspan=\"18\" valign=\"top\">\r\n<div id=\"imageurlcontainer\">\r\n");
		// The thumbnail is shown only when ImageUrl is set. RealImageUrl is the address actually
		// shown, and the current time is added as a query so the browser does not show a cached
		// copy.
		if(_dataRow1["ImageUrl"].ToString()!="") {
		result.Append("<a href=\"");
		result.Append(_dataRow1["RealImageUrl"].ToString());
		result.Append("?");
		result.Append(DateTime.Now.ToString());
		result.Append("\" target=\"_blank\"><img src=\"");
		result.Append(_dataRow1["RealImageUrl"].ToString());
		result.Append("?");
		result.Append(DateTime.Now.ToString());
		result.Append("\" class=\"smallimage\"/></a><br/><a href=\"#\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1,true);return false;\">定位到图片</a>/<a href=\"#\" onclick=\"ClearImagePath($('imageurl'));return false;\">清空图片</a>");
		}
		result.Append("\r\n</div>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>站点模式:</td>\r\n<td>\r\n<select name=\"mode\">\r\n<option value=\"1\"");
		// Each option is marked selected by comparing the stored Mode or NaturalLanguage with that
		// option's value. A value that matches none leaves the browser's default choice.
		if(System.Convert.ToInt32(_dataRow1["Mode"])==1) {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">传统站点+WAP站点</option>\r\n<option value=\"2\"");
		if(System.Convert.ToInt32(_dataRow1["Mode"])==2) {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">传统站点</option>\r\n<option value=\"3\"");
		if(System.Convert.ToInt32(_dataRow1["Mode"])==3) {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">WAP站点</option>\r\n</select>\r\n<select name=\"naturallanguage\">\r\n<option value=\"simplifiedchinese\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="simplifiedchinese") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">简体中文</option>\r\n<option value=\"traditionalchinese\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="traditionalchinese") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">繁体中文</option>\r\n<option value=\"english\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="english") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">英语</option>\r\n<option value=\"arabic\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="arabic") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">阿拉伯语</option>\r\n<option value=\"russian\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="russian") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">俄语</option>\r\n<option value=\"german\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="german") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">德语</option>\r\n<option value=\"french\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="french") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">法语</option>\r\n<option value=\"italian\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="italian") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">意大利语</option>\r\n<option value=\"spanish\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="spanish") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">西班牙语</option>\r\n<option value=\"portuguese\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="portuguese") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">葡萄牙语</option>\r\n<option value=\"japanese\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="japanese") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">日语</option>\r\n<option value=\"korean\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="korean") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">韩语</option>\r\n<option value=\"thai\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="thai") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">泰语</option>\r\n<option value=\"vietnamese\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="vietnamese") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">越南语</option>\r\n<option value=\"other\"");
		if(_dataRow1["NaturalLanguage"].ToString()=="other") {
		result.Append(" selected=\"selected\"");
		}
		result.Append(">其它</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>上一级站点:</td>\r\n<td>\r\n<select name=\"parentid\">\r\n");
		// Control5 reads these two fields, so they must be set before it runs.
		_control5ParentSiteID=System.Convert.ToInt32(_dataRow1["ParentID"]);
		_control5SiteID=System.Convert.ToInt32(_dataRow1["ID"]);
		Control5(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr><td>版权信息代码:</td><td><input name=\"copyright\" maxlength=\"255\" value=\"");
		result.Append(HtmlEncode2());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>备案信息:</td><td><input name=\"icp\" maxlength=\"20\" value=\"");
		result.Append(HtmlEncode3());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">简介:</td><td><textarea name=\"summary\" class=\"summary\">");
		result.Append(HtmlEncode4());
		result.Append("</textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"");
		result.Append(HtmlEncode5());
		result.Append("\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"DefaultPath='';SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"");
		result.Append(HtmlEncode6());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"50\" value=\"");
		result.Append(HtmlEncode7());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\">");
		result.Append(HtmlEncode8());
		result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\">");
		result.Append(HtmlEncode9());
		result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">统计代码:</td><td><textarea name=\"trackingcodes\">");
		result.Append(HtmlEncode10());
		result.Append("</textarea></td></tr>\r\n<tr>\r\n<td>数据库连接名称:</td>\r\n<td>\r\n<select name=\"connectionname\" disabled=\"disabled\">\r\n");
		// Control6 compares this value with each lowercased configured name.
		_control6ConnectionName=_dataRow1["connectionname"].ToString();
		Control6(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>网页服务器:</td>\r\n<td>\r\n<select name=\"htmlserverid\">\r\n");
		// The five server selects share Control7. Before each one, the current server id, the site
		// and a type from 1 to 5 are set.
		_control7FileServerID=System.Convert.ToInt32(_dataRow1["htmlserverid"]);
		_control7SiteID=System.Convert.ToInt32(_dataRow1["ID"]);
		_control7Type=1;
		Control7(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>WAP网页服务器:</td>\r\n<td>\r\n<select name=\"waphtmlserverid\">\r\n");
		_control7FileServerID=System.Convert.ToInt32(_dataRow1["waphtmlserverid"]);
		_control7SiteID=System.Convert.ToInt32(_dataRow1["ID"]);
		_control7Type=2;
		Control7(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>图片服务器:</td>\r\n<td>\r\n<select name=\"imageserverid\">\r\n");
		_control7FileServerID=System.Convert.ToInt32(_dataRow1["imageserverid"]);
		_control7SiteID=System.Convert.ToInt32(_dataRow1["ID"]);
		_control7Type=3;
		Control7(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>音视频服务器:</td>\r\n<td>\r\n<select name=\"mediaserverid\">\r\n");
		_control7FileServerID=System.Convert.ToInt32(_dataRow1["mediaserverid"]);
		_control7SiteID=System.Convert.ToInt32(_dataRow1["ID"]);
		_control7Type=4;
		Control7(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>其它文件服务器:</td>\r\n<td>\r\n<select name=\"otherserverid\">\r\n");
		_control7FileServerID=System.Convert.ToInt32(_dataRow1["otherserverid"]);
		_control7SiteID=System.Convert.ToInt32(_dataRow1["ID"]);
		_control7Type=5;
		Control7(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>其它属性:</td>\r\n<td>\r\n");
		// The checkbox means "hide home page", so it is checked when IsOpened is false. Exactly
		// one of the two lines applies.
		if (LordaTor.Convert.ToBool(_dataRow1["IsOpened"])) { result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\"/>"); }
		if(!LordaTor.Convert.ToBool(_dataRow1["IsOpened"])) { result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\" checked=\"checked\"/>"); }
		result.Append("<label for=\"isopened\">隐藏站点首页</label>\r\n</td>\r\n</tr>\r\n<tr><td></td><td colspan=\"2\"><button type=\"submit\">保存修改</button>&nbsp;&nbsp;<a href=\"addsite.ashx?parentid=0\" target=\"_self\">新建一级站点</a>/<a href=\"addsite.ashx?parentid=");
		result.Append(_dataRow1["ParentID"].ToString());
		result.Append("\" target=\"_self\">新建同级站点</a>/<a href=\"addsite.ashx?parentid=");
		result.Append(_dataRow1["ID"].ToString());
		// Move up and move down go to the dec and inc actions on the current URL.
		result.Append("\" target=\"_self\">新建子站点</a>&nbsp;&nbsp;<a href=\"");
		result.Append(__actionUrl);
		result.Append("=decsitetopnumber\">上移</a>/<a href=\"");
		result.Append(__actionUrl);
		result.Append("=incsitetopnumber\">下移</a>&nbsp;&nbsp;<a href=\"#\" onclick=\"UrlActionConfirm('删除','");
		result.Append(__actionUrl);
		// Delete passes the parent id as _parentid, so Load can select the parent in the cookie
		// and menu after the delete.
		result.Append("=deletesite&_parentid=");
		result.Append(_dataRow1["ParentID"].ToString());
		result.Append("')\">删除</a></td></tr>\r\n</table>\r\n</form>\r\n");
		// The row is released here, so Dispose has nothing left to do after a full render.
		_dataRow1.Table.Dispose(); _dataRow1=null;
		}
	}
	/// <summary>
	/// Reads the upload defaults from application.config, then writes the script block with the
	/// site and server variables.
	/// </summary>
	private void Control4(StringBuilder result) {
		result.Append("\r\n");
		XmlDocument xd=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
		// These attributes must exist and be integers, or the parse throws before any script is
		// written.
		_defaultMaxImageWidth=int.Parse(xd.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
		_defaultMaxImageHeight=int.Parse(xd.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
		_defaultWatermarkMode=int.Parse(xd.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
		result.Append("\r\n");
		DataRow2(result);
		result.Append("\r\n");
	}
	/// <summary>
	/// Writes the global JavaScript variables used by the image and path pickers, then SiteUrl and
	/// the ServerIDs array.
	/// </summary>
	private void DataRow2(StringBuilder result) {
		_dataRow2=LordaTor.CMS.BLL.Utility.GetSimpleSite(_control4SiteID);
		if(_dataRow2!=null) {
		result.Append("\r\n<script>\r\nvar SiteID=");
		result.Append(_dataRow2["ID"].ToString());
		result.Append(";\r\nvar ImageServerID=");
		result.Append(_dataRow2["ImageServerID"].ToString());
		result.Append(";\r\nvar MediaServerID=");
		result.Append(_dataRow2["MediaServerID"].ToString());
		result.Append(";\r\nvar OtherServerID=");
		result.Append(_dataRow2["OtherServerID"].ToString());
		result.Append(";\r\nvar DefaultMaxImageWidth=");
		result.Append(_defaultMaxImageWidth);
		result.Append(";\r\nvar DefaultMaxImageHeight=");
		result.Append(_defaultMaxImageHeight);
		result.Append(";\r\nvar DefaultWatermarkMode=");
		result.Append(_defaultWatermarkMode);
		result.Append(";");
		result.Append("\r\n");
		// SiteUrl must be declared before ServerIDs, because mode-2 entries refer to it in their
		// expressions.
		DataRow3(result);
		result.Append("\r\nvar ServerIDs=[\r\n");
		DataTable1(result);
		result.Append("\r\n]\r\n</script>\r\n");
		_dataRow2.Table.Dispose(); _dataRow2=null;
		}
	}
	/// <summary>
	/// Looks up the site's HTML server and writes its Url as SiteUrl. If there is no server row,
	/// SiteUrl is not declared at all.
	/// </summary>
	private void DataRow3(StringBuilder result) {
		_dataRow3=LordaTor.FileServer.BLL.Utility.GetServer(_control4SiteID,System.Convert.ToInt32(_dataRow2["HtmlServerID"]));
		if(_dataRow3!=null) {
		result.Append("\r\nvar SiteUrl=\"");
		result.Append(_dataRow3["Url"].ToString());
		result.Append("\";\r\n");
		_dataRow3.Table.Dispose(); _dataRow3=null;
		}
	}
	/// <summary>
	/// Writes one ServerIDs entry per suitable file server of the site. Every entry ends in a
	/// comma.
	/// </summary>
	private void DataTable1(StringBuilder result) {
		_dataTable1Order="";
		_dataTable1=LordaTor.FileServer.BLL.Utility.GetServerTop(_control4SiteID,0);
		if(_dataTable1!=null&&_dataTable1.Rows.Count>0) {
		result.Append("\r\n");
		_dataTable1Rows1RowIndex=0;
		// The row index is kept in a field so that DataTable1Rows1Row1 can read the current row.
		while(_dataTable1.Rows.Count>_dataTable1Rows1RowIndex) {
		DataTable1Rows1Row1(result);
		_dataTable1Rows1RowIndex++;
		}
		result.Append("\r\n");
		}
		if(_dataTable1!=null) { _dataTable1.Dispose(); _dataTable1=null; }
	}
	/// <summary>
	/// Types 1 and 2 get no entry in ServerIDs. For the others, mode 2 builds the address from
	/// SiteUrl in the browser, and other modes use the stored Url plus RootPath. For example, ID 7,
	/// mode 2 and RootPath "img/" give [7,SiteUrl+'img/'],.
	/// </summary>
	private void DataTable1Rows1Row1(StringBuilder result) {
		result.Append("\r\n");
		if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=1&&System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=2) {
		result.Append("\r\n");
		if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])==2) {
		result.Append("[");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
		result.Append(",SiteUrl+'");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
		result.Append("'],");
		}
		result.Append("\r\n");
		if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])!=2) {
		result.Append("[");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
		result.Append(",'");
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
		result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
		result.Append("'],");
		}
		result.Append("\r\n");
		}
		result.Append("\r\n");
	}
	/// <summary>
	/// Returns the site's FullName encoded for safe use in an HTML attribute value.
	/// </summary>
	private string HtmlEncode1() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["FullName"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	/// <summary>
	/// Fills the parent-site select: a root option with value 0, then the sites this account may
	/// manage.
	/// </summary>
	private void Control5(StringBuilder result) {
		result.Append("\r\n<option value=\"0\">----------------------------根&nbsp;&nbsp;&nbsp;</option>\r\n");
		result.Append(GetSiteTree(new StringBuilder(),0,"&nbsp;"));
		result.Append("\r\n");
	}
	/// <summary>
	/// Walks the site tree depth-first from siteID and adds one option per site, with two more
	/// &amp;nbsp; of indent at each level. For example, the top level has one, its children three
	/// and grandchildren five.
	/// </summary>
	private StringBuilder GetSiteTree(StringBuilder result,int siteID,string leftPadding) {
		// Child sites are fetched per node for the session's account, so deep trees cost one query
		// per visited site.
		System.Data.DataTable dataTable=LordaTor.CMS.BLL.Utility.GetManagerSiteTop((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"),siteID);
		if(dataTable!=null) {
			for(int i=0;i<dataTable.Rows.Count;i++) {
				// Skipping the edited site also skips its whole subtree, because the recursion
				// below is never reached for it. This keeps the site from being offered as its own
				// parent or below itself.
				if(System.Convert.ToInt32(dataTable.Rows[i]["ID"])!=_control5SiteID) {
					// The current parent is preselected; if it is not in the list, the root option
					// stays first.
					if(System.Convert.ToInt32(dataTable.Rows[i]["ID"])==_control5ParentSiteID) {
						result.Append("<option value=\""+dataTable.Rows[i]["ID"].ToString()+"\" selected=\"selected\">"+leftPadding+HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString())+"</option>");
					} else {
						result.Append("<option value=\""+dataTable.Rows[i]["ID"].ToString()+"\">"+leftPadding+HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString())+"</option>");
					}
					GetSiteTree(result,System.Convert.ToInt32(dataTable.Rows[i]["ID"]),leftPadding+"&nbsp;&nbsp;");
				}
			}
		}
		return result;
	}
	private string HtmlEncode2() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["CopyRight"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode3() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["ICP"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode4() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["Summary"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode5() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["ImageUrl"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode6() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["Tags"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode7() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["SeoTitle"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode8() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["SeoKeywords"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode9() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["SeoDescription"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode10() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataRow1["TrackingCodes"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	/// <summary>
	/// Lists every configured connection name in lower case. The stored name is compared as it
	/// stands, so only a lowercase match is marked selected.
	/// </summary>
	private void Control6(StringBuilder result) {
		XmlDocument xd=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
		int count=xd.GetElementsByTagName("connection").Count;
		string name=null;
			for(int i=0;i<count;i++) {
				name=xd.GetElementsByTagName("connection").Item(i).Attributes["name"].Value.ToLower();
				if (name==_control6ConnectionName) {
					result.Append("<option value=\""+name+"\" selected=\"selected\">"+name+"</option>");
				} else {
					result.Append("<option value=\""+name+"\">"+name+"</option>");
				}
			}
	}
	/// <summary>
	/// Writes the options for one file-server select, based on the three _control7 fields set by
	/// the caller.
	/// </summary>
	private void Control7(StringBuilder result) {
		DataTable2(result);
	}
	/// <summary>
	/// Loads the site's file servers of _control7Type, writes one option for each, and disposes the
	/// table.
	/// </summary>
	private void DataTable2(StringBuilder result) {
		_dataTable2Order="";
		_dataTable2=LordaTor.FileServer.BLL.Utility.GetServerTop(_control7SiteID,_control7Type,0);
		if(_dataTable2!=null&&_dataTable2.Rows.Count>0) {
		result.Append("\r\n");
		_dataTable2Rows1RowIndex=0;
		while(_dataTable2.Rows.Count>_dataTable2Rows1RowIndex) {
		DataTable2Rows1Row1(result);
		_dataTable2Rows1RowIndex++;
		}
		result.Append("\r\n");
		}
		if(_dataTable2!=null) { _dataTable2.Dispose(); _dataTable2=null; }
	}
	/// <summary>
	/// Exactly one of the two option forms is written for each row, marked selected when the ID
	/// matches the server stored for the site.
	/// </summary>
	private void DataTable2Rows1Row1(StringBuilder result) {
		result.Append("\r\n");
		if(System.Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"])==_control7FileServerID) {
		result.Append("<option value=\"");
		result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		result.Append("\" selected=\"selected\">");
		result.Append(HtmlEncode11());
		result.Append("</option>");
		}
		result.Append("\r\n");
		if(System.Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"])!=_control7FileServerID) {
		result.Append("<option value=\"");
		result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		result.Append("\">");
		result.Append(HtmlEncode12());
		result.Append("</option>");
		}
		result.Append("\r\n");
	}
	/// <summary>
	/// HtmlEncode11 and HtmlEncode12 both encode the current row's FullName for the option text.
	/// </summary>
	private string HtmlEncode11() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["FullName"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
	private string HtmlEncode12() {
		StringBuilder temp=new StringBuilder();
		temp.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["FullName"].ToString());
		return HttpUtility.HtmlEncode(temp.ToString());
	}
}
}
