/*
 * Renders the admin page for editing one channel of a site, and runs channel actions (add, update,
 * template binding, reorder, delete) posted back to that page. The caller fills the public
 * QueryString* and Form* fields, then calls GenerateActivePage or GenerateStaticPage. Both run
 * Load, which clears Result, syncs the "site" cookie, sets up shared Application settings and the
 * admin session (Control1, Control2), and performs the requested action (Control3). It then writes
 * script globals for the head (Control4 with DataRow1, DataRow2 and DataTable1) and the edit form
 * (DataRow3 with Control5 and the HtmlEncode helpers). Steps pass data through private fields, so
 * their order in Load matters, and Dispose frees any data table still held when rendering stops
 * early.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor.IOUtility;


namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Each call to a Generate method overwrites the private fields, so results from an earlier
	/// call are not kept.
	/// </summary>
	public class updatechannel:IDisposable
	{
		#region Web Form 设计器生成的代码
	/// <summary>
	/// Reused output buffer: Load empties it before writing, and both Generate methods return this
	/// same instance. The capacity is only an initial size hint.
	/// </summary>
	public System.Text.StringBuilder Result=new System.Text.StringBuilder(9286);
	/// <summary>
	/// Site id from the query string. Load, DataRow3 and Control3 pass it to int.Parse, so a
	/// missing or non-numeric value throws once rendering reaches those calls.
	/// </summary>
	public string QueryStringsiteid;
	/// <summary>
	/// Id of the channel being edited. It is also stored in the "site" cookie under the site id,
	/// and it is the id the update, reorder and delete actions work on.
	/// </summary>
	public string QueryStringid;
	public string QueryString_tab;
	public string QueryStringchannelid;
	/// <summary>
	/// Read only by Control1. When present, its value overrides channelid as the per-site channel
	/// stored in the cookie.
	/// </summary>
	public string QueryString_channelid;
	/// <summary>
	/// Names the operation Control3 runs. Load also checks it to decide which menu-refresh script
	/// to emit.
	/// </summary>
	public string QueryString_action;
	/// <summary>
	/// Parent of a deleted channel. After deletechannel it becomes the selected channel in the
	/// cookie and the menu frame.
	/// </summary>
	public string QueryString_parentid;
	/// <summary>
	/// Posted form values, one array per field name. Control3 uses only the first entry of parentid
	/// and type and joins the others with commas.
	/// </summary>
	public string[] Formparentid;
	public string[] Formfullname;
	public string[] Formtype;
	public string[] Formrootpath;
	public string[] Formurl;
	public string[] Formwapurl;
	public string[] Formsummary;
	public string[] Formimageurl;
	public string[] Formtags;
	public string[] Formseotitle;
	public string[] Formseokeywords;
	public string[] Formseodescription;
	public string[] Formisopened;
	public string[] Formischeck;
	public string[] Formisshowcomment;
	public string[] Formindextemplatepath;
	public string[] Formcontenttemplatepath;
	public string[] Formsearchtemplatepath;
	public string[] Formsearchquotetemplatepath;
	public string[] Formsearcharticletemplatepath;
	public string[] Formwapindextemplatepath;
	public string[] Formwapcontenttemplatepath;
	public string[] Formwapsearchtemplatepath;
	public string[] Formwapsearchquotetemplatepath;
	public string[] Formwapsearcharticletemplatepath;

	/// <summary>
	/// Joined with the admin URL to form default server and CMS URLs in Control1.
	/// </summary>
	private string _applicationPath;
	/// <summary>
	/// Folder holding application.config. The file name is appended with no separator, so this path
	/// must end with one.
	/// </summary>
	private string _physicalApplicationPath;
	/// <summary>
	/// Prefix put before "updatechannel.ashx?" in GetBaseUrl.
	/// </summary>
	private string _directoryPath;
	/// <summary>
	/// Set by the Generate methods. True makes GetUrl build file names; false makes it build query
	/// strings.
	/// </summary>
	private bool _isStaticMode;
	private bool _hasBaseFileName;
	private string _generateBaseFileName;
	private string _generateFileExtension;
	/// <summary>
	/// Handler URL ending in "_action", so appending "=name" yields the action query parameter used
	/// in the form and the links.
	/// </summary>
	private string __actionUrl;
	private string _Url;
	/// <summary>
	/// Set in Load just before Control4, and read by DataRow1, DataRow2 and DataTable1.
	/// </summary>
	private int _control4SiteID;
	private DataRow _dataRow1;
	private DataRow _dataRow2;
	private DataTable _dataTable1;
	private string _dataTable1Order;
	/// <summary>
	/// Loop position shared between DataTable1 and DataTable1Rows1Row1, which reads the current row
	/// through it.
	/// </summary>
	private int _dataTable1Rows1RowIndex;
	private DataRow _dataRow3;
	/// <summary>
	/// The three Control5 fields are set by DataRow3 before it calls Control5. GetChannelTree reads
	/// them to skip the edited channel and preselect its parent.
	/// </summary>
	private int _control5SiteID;
	private int _control5ChannelID;
	private int _control5ParentChannelID;
	/// <summary>
	/// Outcome of the Control3 action. It stays false when no action ran. Together with _message it
	/// picks between the inline notice and the dialog script.
	/// </summary>
	private bool _actionResult;
	private string _message;
	/// <summary>
	/// Upload defaults read from application.config by Control4 and written out as script variables
	/// by DataRow1.
	/// </summary>
	private int _defaultMaxImageWidth;
	private int _defaultMaxImageHeight;
	private int _defaultWatermarkMode;
	/// <summary>
	/// Stores the three paths. No request data is read until a Generate method runs.
	/// </summary>
	public updatechannel(string applicationPath,string physicalApplicationPath,string directoryPath){_applicationPath=applicationPath;_physicalApplicationPath=physicalApplicationPath;_directoryPath=directoryPath;}
	/// <summary>
	/// The finalizer goes through the same cleanup as Dispose.
	/// </summary>
	~updatechannel(){Dispose(false);}
	/// <summary>
	/// Frees the table behind each row or table field that is still set. Normal rendering already
	/// frees these and sets the fields to null, so this matters when an exception or Response.End
	/// interrupts rendering. The isDisposing flag is not checked.
	/// </summary>
	protected virtual void Dispose(bool isDisposing)
	{
		// Rows come from tables returned by the data layer, so the owning table is what gets
		// disposed.
		if(_dataRow1!=null){_dataRow1.Table.Dispose();_dataRow1=null;}
		if(_dataRow2!=null){_dataRow2.Table.Dispose();_dataRow2=null;}
		if(_dataTable1!=null){_dataTable1.Dispose();_dataTable1=null;}
		if(_dataRow3!=null){_dataRow3.Table.Dispose();_dataRow3=null;}
	}
	/// <summary>
	/// Runs the cleanup, then stops the finalizer from running it again.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
	#region 工具
	/// <summary>
	/// Dynamic mode: GetUrl builds query strings rather than file names.
	/// </summary>
	public StringBuilder GenerateActivePage()
	{
		_isStaticMode=false;
		Load();
		return Result;
	}
	/// <summary>
	/// Static mode. With no base name, the file name is made from "updatechannel" plus the query
	/// values. For example, siteid "3", id "7" and extension ".html" give
	/// "updatechannelsiteid3id7.html". A base name of "news/" gives "news/index.html".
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
			_generateBaseFileName="updatechannel";
		}
		_generateFileExtension=extension;
		Load();
		// The name is computed after Load from the same query fields Load used.
		fileName=GetUrl(null,null);
		return Result;
	}
	/// <summary>
	/// The order of steps is required. Control2 must put the account id in the session before the
	/// cast below. Control3 must run before DataRow3 so the form shows the saved values.
	/// _control4SiteID must be set before Control4.
	/// </summary>
	private void Load()
	{
		_Url=GetBaseUrl(null);
		// Example: directory "/admin/", siteid "3", id "7" give
		// "/admin/updatechannel.ashx?siteid=3&id=7&_action". The form and links then append
		// "=updatechannel" and similar.
		__actionUrl=GetBaseUrl("_action")+"_action";
		StringBuilder result=Result;
		// Result may still hold output from an earlier call on this instance.
		if(result.Length>0){result.Remove(0,result.Length);}
		#region 重置页面cookie
		// Remembers the chosen channel per site: the cookie key is the site id and the value is
		// the channel id.
		if(this.QueryStringsiteid!=null&&this.QueryStringid!=null)
		{
			HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
			if(cookie==null){cookie=new System.Web.HttpCookie("site");}
			cookie.Path=HttpContext.Current.Request.ApplicationPath;
			cookie.Expires=DateTime.Now.AddDays(100);
			cookie[this.QueryStringsiteid]=this.QueryStringid;
			HttpContext.Current.Response.Cookies.Add(cookie);
		}
		result.Append("\r\n");
		// With no explicit tab, a tab remembered in the cookie sends the browser elsewhere: "2" to
		// the template binding page, "3" to the permissions page. Any other value stays on this
		// page. Response.Redirect ends the response.
		if(this.QueryString_tab==null)
		{
			if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatechanneltab")=="2")
			{
				HttpContext.Current.Response.Redirect("updatechanneltemplate.ashx?siteid="+this.QueryStringsiteid+"&id="+this.QueryStringid);
			}
			else if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatechanneltab")=="3")
			{
				HttpContext.Current.Response.Redirect("listpermissions.ashx?siteid="+this.QueryStringsiteid+"&channelid="+this.QueryStringid);
			}
		}
		else
		{
			// An explicit tab is remembered for the next visit that arrives without one.
			HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
			if(cookie==null){cookie=new System.Web.HttpCookie("site");}
			cookie.Path=HttpContext.Current.Request.ApplicationPath;
			cookie.Expires=DateTime.Now.AddDays(100);
			cookie["updatechanneltab"]=this.QueryString_tab;
			HttpContext.Current.Response.Cookies.Add(cookie);
		}
		result.Append("\r\n");
		#endregion
		Control1(result);
		result.Append("\r\n");
		Control2(result);
		result.Append("\r\n");
		// The session value is cast to int, which relies on Control2 having set it or ended the
		// response. Only the account id 10001 continues; any other gets the denial text and the
		// response is ended.
		if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")!=10001)
		{
		result.Append("\r\n没有权限\r\n");
		HttpContext.Current.Response.End();
		result.Append("\r\n");
		}
		result.Append("\r\n");
		// The action runs before any HTML is emitted, so its message and result are known when the
		// body is built.
		Control3(result);
		result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/deploy.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n");
		// A non-numeric siteid throws FormatException here.
		this._control4SiteID=int.Parse(this.QueryStringsiteid);
		Control4(result);
		result.Append("\r\n</head>\r\n<body>\r\n");
		// If the channel row is not found, no form is rendered and the body holds only the message
		// area.
		DataRow3(result);
		result.Append("\r\n<div id=\"message\">\r\n");
		if(_actionResult&&!string.IsNullOrEmpty(_message))
		{
			result.Append("\r\n");
			// These actions change the channel's name or position, so the menu frame is reloaded
			// with this channel selected.
			if(this.QueryString_action=="updatechannel"||this.QueryString_action=="setchanneltopnumber"||this.QueryString_action=="cancelchanneltopnumber"||this.QueryString_action=="incchanneltopnumber"||this.QueryString_action=="decchanneltopnumber")
			{
				result.Append("<script>window.parent.frames[\"menu2\"].location=\"deploychannelmenu2.ashx?siteid=");
				result.Append(this.QueryStringsiteid);
				result.Append("&selectedid=");
				result.Append(this.QueryStringid);
				result.Append("\";</script>");
			}
			result.Append("\r\n");
			// After deletion the channel no longer exists, so both the cookie and the menu select
			// the parent id taken from _parentid.
			if(this.QueryString_action=="deletechannel")
			{
				result.Append("\r\n");
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
				if(cookie==null){cookie=new System.Web.HttpCookie("site");}cookie.Path=HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=DateTime.Now.AddDays(100);
				cookie[this.QueryStringsiteid]=this.QueryString_parentid;
				HttpContext.Current.Response.Cookies.Add(cookie);
				result.Append("\r\n<script>window.parent.frames[\"menu2\"].location=\"deploychannelmenu2.ashx?siteid=");
				result.Append(this.QueryStringsiteid);
				result.Append("&selectedid=");
				result.Append(HttpUtility.UrlEncode(this.QueryString_parentid));
				result.Append("\";</script>\r\n");
			}
			result.Append("\r\n提示:");
			// Line breaks in the message become HTML breaks. The text is not otherwise encoded.
			result.Append(_message.Replace("\r\n","<br/>"));
			result.Append("\r\n");
		}
		result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
		// A failed action with a message is shown through the ShowMessageDialog script, emitted
		// after the closing html tag.
		if(!_actionResult&&!string.IsNullOrEmpty(_message))
		{
			result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
			result.Append(_message.Replace("\r\n","<br/>"));
			result.Append("\");</script>\r\n");
		}
	}
	#region URL方法
	/// <summary>
	/// Rebuilds this handler's URL from the current siteid, id and channelid, leaving out the one
	/// named by key. A trailing "&amp;" is added when any value was written, so callers can append
	/// "name=value". Example: only id "7" set gives "…updatechannel.ashx?id=7&amp;". With none set,
	/// it ends in "?".
	/// </summary>
	private string GetBaseUrl(string key)
	{
		string url=_directoryPath+"updatechannel.ashx?";
		bool first=true;
		if(key!="siteid"&&this.QueryStringsiteid!=null){first=false;url=url+"siteid="+this.QueryStringsiteid;}
		if(key!="id"&&this.QueryStringid!=null){if(first){first=false;url=url+"id="+this.QueryStringid;}else{url=url+"&id="+this.QueryStringid;}}
		if(key!="channelid"&&this.QueryStringchannelid!=null){if(first){first=false;url=url+"channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);}else{url=url+"&channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);}}
		if(!first)url+="&";
		return url;
	}
	/// <summary>
	/// Builds a link to this page with key set to value; a null value drops that key and all other
	/// current values are kept. Dynamic example: siteid "3", id "7", GetUrl("id","9") gives
	/// "?siteid=3&amp;id=9". In static mode without a base name, the values are glued into the file
	/// name instead.
	/// </summary>
	private string GetUrl(string key,string value)
	{
		string result;
		if(_isStaticMode)
		{
			result=_generateBaseFileName;
			// With an explicit base name, query values are never added, and key and value only
			// decide the suffix.
			if(_hasBaseFileName)
			{
				if(key==null)
				{
					// key null: an empty name or one ending in "/" becomes "index", then the
					// extension is added, for example "news/" gives "news/index.html".
					if(result==""||result[result.Length-1]=='/'){result+="index";}
					result+=_generateFileExtension;
				}
				else if(value==null)
				{
					// value null: the same "index" rule applies, but no extension is added.
					if(result==""||result[result.Length-1]=='/'){result+="index";}
				}
				else if(result=="")
				{
					// An empty base name with a value becomes ".", meaning the current folder.
					result=".";
				}
				else if(result[result.Length-1]!='/')
				{
					// A base name not ending in "/" gets the extension; one ending in "/" is left
					// as is.
					result+=_generateFileExtension;
				}
			}
			else
			{
				// Without a base name, each value is glued on as name plus value with no
				// separator. The key's own value replaces the current one, and a null value leaves
				// it out.
				if(key=="siteid")
				{if(value!=null){result=result+"siteid"+value;}}
				else if(!string.IsNullOrEmpty(this.QueryStringsiteid))
				{result=result+"siteid"+this.QueryStringsiteid;}
				if(key=="id")
				{if(value!=null){result=result+"id"+value;}}
				else if(!string.IsNullOrEmpty(this.QueryStringid))
				{result=result+"id"+this.QueryStringid;}
				if(key=="channelid")
				{if(value!=null){result=result+"channelid"+HttpUtility.UrlEncode(value);}}
				else if(!string.IsNullOrEmpty(this.QueryStringchannelid))
				{result=result+"channelid"+HttpUtility.UrlEncode(this.QueryStringchannelid);}
				// The extension is left off only when a key is given with a null value.
				if(key==null||value!=null){result+=_generateFileExtension;}
			}
		}
		else
		{
			// Dynamic mode: a relative query string starting with "?", with values joined by "&".
			result="?";
			bool first=true;
			if(key=="siteid")
			{
				if(value!=null){first=false;result=result+"siteid="+value;}
			}
			else if(this.QueryStringsiteid!=null)
			{first=false;result=result+"siteid="+this.QueryStringsiteid;}
			if(key=="id")
			{
				if(value!=null)
				{
					if(first){first=false;result=result+"id="+value;}
					else{result=result+"&id="+value;}
				}
			}
			else if(this.QueryStringid!=null)
			{
				if(first){first=false;result=result+"id="+this.QueryStringid;}
				else{result=result+"&id="+this.QueryStringid;}
			}
			if(key=="channelid")
			{
				if(value!=null)
				{
					if(first){first=false;result=result+"channelid="+HttpUtility.UrlEncode(value);}
					else{result=result+"&channelid="+HttpUtility.UrlEncode(value);}
				}
			}
			else if(this.QueryStringchannelid!=null)
			{
				if(first){first=false;result=result+"channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);}
				else{result=result+"&channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);}
			}
		}
		return result;
	}
	#endregion
	#endregion
	#region 控件
	/// <summary>
	/// Fills application-wide settings once. The block runs while "cmsadminurl" is unset, and that
	/// key is written last. Afterwards it brings the "site" cookie in line with the requested site
	/// and channel.
	/// </summary>
	private void Control1(StringBuilder result)
	{
		#region 申明全局变量
		if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl")==null)
		{
			#region cmsadminurl
			// The admin URL is the request URL with its query removed, cut after the last "/", so
			// it names the folder that holds this page.
			string administratorUrl=HttpContext.Current.Request.Url.AbsoluteUri;
			if(administratorUrl.IndexOf('?')>-1)administratorUrl=administratorUrl.Substring(0,administratorUrl.IndexOf('?'));
			administratorUrl=administratorUrl.Substring(0,administratorUrl.LastIndexOf('/')+1);
			#endregion
			#region 读取应用程序配置文件
			XmlDocument config=ConfigFile.Read(_physicalApplicationPath+"application.config");
			#endregion
			#region adminserverurl, adminserverkey, adminservervector
			if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
			{
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
				{
					// Server URL rules: empty means admin URL plus application path; a leading "/"
					// keeps only the scheme and host of the admin URL and appends the path; no ":"
					// makes it relative to admin URL plus application path; anything else is used
					// as given.
					string serverUrl=config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
					if(serverUrl=="")
					{
						serverUrl=administratorUrl+_applicationPath;
					}
					else if(serverUrl[0]=='/')
					{
						// The text after "://" starts with the host. The first "/" after it ends
						// the host, and the admin URL always has one because it ends with "/".
						string hostAndPath=administratorUrl.Substring(administratorUrl.IndexOf("://")+3);
						serverUrl=administratorUrl.Substring(0,administratorUrl.IndexOf("://")+3)+hostAndPath.Substring(0,hostAndPath.IndexOf('/'))+serverUrl;
					}
					else if(serverUrl.IndexOf(":")<0)serverUrl=administratorUrl+_applicationPath+serverUrl;
					HttpContext.Current.Application["adminserverurl"]=serverUrl;
					// Key and vector are later used by Control2 to decrypt and re-encrypt the
					// login cookie.
					HttpContext.Current.Application["adminserverkey"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["adminservervector"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
				}
				// Written on every pass through this block, even when the server URL was already
				// stored.
				HttpContext.Current.Application["adminservernextclienturl"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
			}
			#endregion
			#region userserverurl, userserverkey, userservervector
			// Same rules as the admin server, applied to the "userserver" element.
			if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
			{
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
				{
					string serverUrl=config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
					if(serverUrl=="")
					{
						serverUrl=administratorUrl+_applicationPath;
					}
					else if(serverUrl[0]=='/')
					{
						string hostAndPath=administratorUrl.Substring(administratorUrl.IndexOf("://")+3);
						serverUrl=administratorUrl.Substring(0,administratorUrl.IndexOf("://")+3)+hostAndPath.Substring(0,hostAndPath.IndexOf('/'))+serverUrl;
					}
					else if(serverUrl.IndexOf(":")<0)serverUrl=administratorUrl+_applicationPath+serverUrl;
					HttpContext.Current.Application["userserverurl"]=serverUrl;
					HttpContext.Current.Application["userserverkey"]=config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["userservervector"]=config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
				}
				HttpContext.Current.Application["userservernextclienturl"]=config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
			}
			#endregion
			#region cmsurl
			if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl")==null)
			{
				HttpContext.Current.Application["cmsurl"]=administratorUrl+_applicationPath;
			}
			#endregion
			// Written last, so if an earlier step throws, the whole block runs again on the next
			// request.
			HttpContext.Current.Application["cmsadminurl"]=administratorUrl;
		}
		#endregion
		result.Append("\r\n");
		// The cookie is rewritten only when the site id differs from the stored "id", or a given
		// channel id differs from the value stored under that site.
		if(this.QueryStringsiteid!=null)
		{
			if(this.QueryStringsiteid!=LordaTor.WebUtility.CurrentContext.GetCookie("site","id") || (this.QueryStringchannelid!=null && this.QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",this.QueryStringsiteid)) || (this.QueryString_channelid!=null && this.QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",this.QueryStringsiteid)))
			{
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
				if(cookie==null){cookie=new System.Web.HttpCookie("site");}
				cookie.Path=HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=DateTime.Now.AddDays(100);
				if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=this.QueryStringsiteid){cookie["id"]=this.QueryStringsiteid;}
				if(this.QueryStringchannelid!=null){cookie[this.QueryStringsiteid]=this.QueryStringchannelid;}
				// Assigned after channelid, so _channelid wins when both are given.
				if(this.QueryString_channelid!=null){cookie[this.QueryStringsiteid]=this.QueryString_channelid;}
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
		}
	}
	/// <summary>
	/// Restores the admin account when the session lacks one. It decrypts the "adminserveraccount"
	/// cookie, appends "," and the current time, re-encrypts it and sends it to the admin server's
	/// relogin action. Any failure clears the cookie and sends the top frame to the login page.
	/// </summary>
	private void Control2(StringBuilder result)
	{
		#region 管理帐户
		if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==null)
		{
			if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null)
			{
				try
				{
				string decryptedStringData=LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
				// DateTime.Now.ToString() uses the current culture's format.
				string encryptedStringData=LordaTor.Security.AESEncrypt(decryptedStringData+","+DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
				// 10000 is passed as the request timeout argument. The reply is expected as
				// "id,fullname".
				string httpContent=LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+encryptedStringData,10000,System.Text.Encoding.UTF8);
				if(httpContent!="")
				{
					// Empty parts are removed before indexing. A reply with fewer than two parts,
					// or a non-numeric id, throws and falls into the catch below.
					HttpContext.Current.Session["adminserveraccountid"]=int.Parse(httpContent.Split(new char[1]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
					HttpContext.Current.Session["adminserveraccountfullname"]=httpContent.Split(new char[1]{','},StringSplitOptions.RemoveEmptyEntries)[1];
				}
				else
				{
					HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
					string[] host=HttpContext.Current.Request.Url.Host.Split(new char[1]{'.'},StringSplitOptions.RemoveEmptyEntries);
					HttpCookie cookie=new HttpCookie("adminserveraccount");
					// For a DNS host name with two or more labels, the domain is "." plus the last
					// two labels, so "a.b.c" becomes ".b.c". IP hosts and single-label hosts get
					// an empty domain.
					cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&host.Length>1?"."+host[host.Length-2]+"."+host[host.Length-1]:"";
					cookie.Path="/";
					// The replacement cookie has no value, so it overwrites the stored login data.
					cookie.Expires=DateTime.Now.AddDays(1);
					cookie.HttpOnly=true;
					HttpContext.Current.Response.Cookies.Add(cookie);
					// top.location moves the whole frameset to the login page, with the CMS admin
					// index as the return address.
					HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
				}
				catch
				{
					HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
					string[] host=HttpContext.Current.Request.Url.Host.Split(new char[1]{'.'},StringSplitOptions.RemoveEmptyEntries);
					HttpCookie cookie=new HttpCookie("adminserveraccount");
					cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&host.Length>1?"."+host[host.Length-2]+"."+host[host.Length-1]:"";
					cookie.Path="/";
					cookie.Expires=DateTime.Now.AddDays(1);
					cookie.HttpOnly=true;
					HttpContext.Current.Response.Cookies.Add(cookie);
					HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
			}
			else
			{
				// No login cookie at all: the browser goes straight to the login page.
				HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
				HttpContext.Current.Response.End();
			}
		}
		#endregion
	}
	/// <summary>
	/// Runs the action named by _action through the business layer, which fills _message by
	/// reference. An unknown or missing action leaves _actionResult false and _message unchanged.
	/// </summary>
	private void Control3(StringBuilder result)
	{
		result.Append("\r\n");
		if(this.QueryString_action!=null)
		{
			switch(this.QueryString_action)
			{
				case "addchannel":
		{
			// Adding a channel passes ten empty strings in the template-path positions. The
			// isopened flag is tested with "== null" while ischeck and isshowcomment use "!=
			// null". This pairs with the form's isopened checkbox, whose label says it hides the
			// channel home page.
			_actionResult=LordaTor.CMS.BLL.Action.AddChannel(ref _message,int.Parse(this.QueryStringsiteid),int.Parse(this.Formparentid[0]),LordaTor.Text.Join(this.Formfullname,","),(byte)int.Parse(this.Formtype[0]),LordaTor.Text.Join(this.Formrootpath,","),LordaTor.Text.Join(this.Formurl,","),LordaTor.Text.Join(this.Formwapurl,","),LordaTor.Text.Join(this.Formsummary,","),LordaTor.Text.Join(this.Formimageurl,","),LordaTor.Text.Join(this.Formtags,","),LordaTor.Text.Join(this.Formseotitle,","),LordaTor.Text.Join(this.Formseokeywords,","),LordaTor.Text.Join(this.Formseodescription,","),LordaTor.Text.Join(this.Formisopened,",")==null,LordaTor.Text.Join(this.Formischeck,",")!=null,LordaTor.Text.Join(this.Formisshowcomment,",")!=null,"","","","","","","","","","");
			return;
		}
				case "updatechannel":
		{
			// This overload also receives the physical path and the edited channel id.
			_actionResult=LordaTor.CMS.BLL.Action.UpdateChannel(ref _message,_physicalApplicationPath,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid),int.Parse(this.Formparentid[0]),LordaTor.Text.Join(this.Formfullname,","),(byte)int.Parse(this.Formtype[0]),LordaTor.Text.Join(this.Formrootpath,","),LordaTor.Text.Join(this.Formurl,","),LordaTor.Text.Join(this.Formwapurl,","),LordaTor.Text.Join(this.Formsummary,","),LordaTor.Text.Join(this.Formimageurl,","),LordaTor.Text.Join(this.Formtags,","),LordaTor.Text.Join(this.Formseotitle,","),LordaTor.Text.Join(this.Formseokeywords,","),LordaTor.Text.Join(this.Formseodescription,","),LordaTor.Text.Join(this.Formisopened,",")==null,LordaTor.Text.Join(this.Formischeck,",")!=null,LordaTor.Text.Join(this.Formisshowcomment,",")!=null);
			return;
		}
				case "updatechanneltemplate":
		{
			// Template binding uses a separate UpdateChannel overload that takes only the ten
			// template paths.
			_actionResult=LordaTor.CMS.BLL.Action.UpdateChannel(ref _message,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid),LordaTor.Text.Join(this.Formindextemplatepath,","),LordaTor.Text.Join(this.Formcontenttemplatepath,","),LordaTor.Text.Join(this.Formsearchtemplatepath,","),LordaTor.Text.Join(this.Formsearchquotetemplatepath,","),LordaTor.Text.Join(this.Formsearcharticletemplatepath,","),LordaTor.Text.Join(this.Formwapindextemplatepath,","),LordaTor.Text.Join(this.Formwapcontenttemplatepath,","),LordaTor.Text.Join(this.Formwapsearchtemplatepath,","),LordaTor.Text.Join(this.Formwapsearchquotetemplatepath,","),LordaTor.Text.Join(this.Formwapsearcharticletemplatepath,","));
			return;
		}
				case "incchanneltopnumber":
		{
			// The form's "move up" link sends decchanneltopnumber, and "move down" sends
			// incchanneltopnumber.
			_actionResult=LordaTor.CMS.BLL.Action.IncChannelTopNumber(ref _message,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
			return;
		}
				case "decchanneltopnumber":
		{
			_actionResult=LordaTor.CMS.BLL.Action.DecChannelTopNumber(ref _message,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
			return;
		}
				case "deletechannel":
		{
			// Receives the physical path as well as the site and channel ids.
			_actionResult=LordaTor.CMS.BLL.Action.DeleteChannel(ref _message,_physicalApplicationPath,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
			return;
		}
			}
		}
	}
	/// <summary>
	/// Reads the upload defaults from application.config on every call. A missing "upload" element
	/// or a non-numeric attribute throws. Then the site script block is written.
	/// </summary>
	private void Control4(StringBuilder result)
	{
		result.Append("\r\n");
		XmlDocument config=ConfigFile.Read(_physicalApplicationPath+"application.config");
		_defaultMaxImageWidth=int.Parse(config.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
		_defaultMaxImageHeight=int.Parse(config.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
		_defaultWatermarkMode=int.Parse(config.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
		result.Append("\r\n");
		DataRow1(result);
		result.Append("\r\n");
	}
	/// <summary>
	/// If the site row is missing, no script block is written, and SiteID and the other globals
	/// stay undefined in the page.
	/// </summary>
	private void DataRow1(StringBuilder result)
	{
		_dataRow1=LordaTor.CMS.BLL.Utility.GetSimpleSite(_control4SiteID);
		if(_dataRow1!=null)
		{
		result.Append("\r\n<script>\r\nvar SiteID=");
		result.Append(_dataRow1["ID"].ToString());
		result.Append(";\r\nvar ImageServerID=");
		result.Append(_dataRow1["ImageServerID"].ToString());
		result.Append(";\r\nvar MediaServerID=");
		result.Append(_dataRow1["MediaServerID"].ToString());
		result.Append(";\r\nvar OtherServerID=");
		result.Append(_dataRow1["OtherServerID"].ToString());
		result.Append(";\r\nvar DefaultMaxImageWidth=");
		result.Append(_defaultMaxImageWidth);
		result.Append(";\r\nvar DefaultMaxImageHeight=");
		result.Append(_defaultMaxImageHeight);
		result.Append(";\r\nvar DefaultWatermarkMode=");
		result.Append(_defaultWatermarkMode);
		result.Append(";\r\n");
		// DataRow2 reads HtmlServerID from _dataRow1, so the row is released only after the nested
		// calls.
		DataRow2(result);
		result.Append("\r\nvar ServerIDs=[\r\n");
		DataTable1(result);
		result.Append("\r\n]\r\n</script>\r\n");
		_dataRow1.Table.Dispose();
		_dataRow1=null;
		}
	}
	/// <summary>
	/// Looks up the site's HTML server. SiteUrl is declared only when that row is found.
	/// </summary>
	private void DataRow2(StringBuilder result)
	{
		_dataRow2=LordaTor.FileServer.BLL.Utility.GetServer(_control4SiteID,System.Convert.ToInt32(_dataRow1["HtmlServerID"]));
		if(_dataRow2!=null)
		{
		result.Append("\r\nvar SiteUrl=\"");
		result.Append(_dataRow2["Url"].ToString());
		result.Append("\";\r\n");
		_dataRow2.Table.Dispose();
		_dataRow2=null;
		}
	}
	/// <summary>
	/// Writes one "[id,url]," entry per listed server. The last entry keeps its trailing comma
	/// before the closing "]".
	/// </summary>
	private void DataTable1(StringBuilder result)
	{
		_dataTable1Order="";
		_dataTable1=LordaTor.FileServer.BLL.Utility.GetServerTop(_control4SiteID,0);
		if(_dataTable1!=null&&_dataTable1.Rows.Count>0)
		{
		result.Append("\r\n");
		_dataTable1Rows1RowIndex=0;
		// The index field is advanced here and read inside DataTable1Rows1Row1.
		while(_dataTable1.Rows.Count>_dataTable1Rows1RowIndex)
		{
			DataTable1Rows1Row1(result);
			_dataTable1Rows1RowIndex++;
		}
		result.Append("\r\n");
		}
		if(_dataTable1!=null){_dataTable1.Dispose();_dataTable1=null;}
	}
	/// <summary>
	/// Rows of Type 1 or 2 write nothing. For the rest, Mode 2 builds the address in the browser
	/// from SiteUrl, while other modes write Url plus RootPath. Example: ID 5, Mode 2, RootPath
	/// "img/" gives "[5,SiteUrl+'img/'],".
	/// </summary>
	private void DataTable1Rows1Row1(StringBuilder result)
	{
		result.Append("\r\n");
		if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=1&&System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=2)
		{
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])==2)
			{
				result.Append("[");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append(",SiteUrl+'");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
				result.Append("'],");
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])!=2)
			{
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
	/// Loads the edited channel and renders the tab header, then the edit form. The form posts to
	/// the action URL with updatechannel and is checked by CheckChannel before sending. Field
	/// values come through the HtmlEncode helpers.
	/// </summary>
	private void DataRow3(StringBuilder result)
	{
		_dataRow3=LordaTor.CMS.BLL.Utility.GetEditChannel(int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
		if(_dataRow3!=null)
		{
		result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>编辑频道</h2></td>\r\n<td align=\"right\"><label>显示:</label><b>基本信息</b>/<a href=\"updatechanneltemplate.ashx?_tab=2&siteid=");
		result.Append(this.QueryStringsiteid);
		result.Append("&id=");
		result.Append(_dataRow3["ID"].ToString());
		result.Append("\" target=\"_self\">模板绑定</a>/<a href=\"listpermissions.ashx?_tab=3&siteid=");
		result.Append(this.QueryStringsiteid);
		result.Append("&channelid=");
		result.Append(_dataRow3["ID"].ToString());
		result.Append("\" target=\"_self\">权限设置</a></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"channel\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
		result.Append(__actionUrl);
		result.Append("=updatechannel\" onsubmit=\"return CheckChannel();\" style=\"float:left\">\r\n<table>\r\n<tr><td>频道名称:</td><td colspan=\"2\"><input name=\"fullname\" maxlength=\"30\" value=\"");
		result.Append(HtmlEncode1());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>频道类型:</td>\r\n<td colspan=\"2\">\r\n<select name=\"type\" onchange=\"ChangeChannelType(this);\">\r\n<option value=\"1\"");
		// Preselects the option that matches the stored Type. Other values leave none selected.
		if(System.Convert.ToInt32(_dataRow3["Type"])==1){result.Append(" selected=\"selected\"");}
		result.Append(">空</option>\r\n<option value=\"2\"");
		if(System.Convert.ToInt32(_dataRow3["Type"])==2){result.Append(" selected=\"selected\"");}
		result.Append(">引用</option>\r\n<option value=\"3\"");
		if(System.Convert.ToInt32(_dataRow3["Type"])==3){result.Append(" selected=\"selected\"");}
		result.Append(">文章</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>上一级频道:</td>\r\n<td colspan=\"2\">\r\n<select name=\"parentid\">\r\n");
		// These fields must be set before Control5, because GetChannelTree reads them.
		this._control5ChannelID=System.Convert.ToInt32(_dataRow3["ID"]);
		this._control5ParentChannelID=System.Convert.ToInt32(_dataRow3["ParentID"]);
		this._control5SiteID=int.Parse(this.QueryStringsiteid);
		Control5(result);
		result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr><td>根路径:</td><td colspan=\"2\"><input name=\"rootpath\" maxlength=\"50\" value=\"");
		result.Append(HtmlEncode2());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>跳转网址:</td><td colspan=\"2\"><input id=\"url\" name=\"url\" maxlength=\"100\" value=\"");
		result.Append(HtmlEncode3());
		result.Append("\" class=\"textbox\"/><button type=\"button\" id=\"firstchannelurl\" onclick=\"$('url').value='");
		// The buttons put the literal placeholder text into the URL box, not a resolved address.
		result.Append("{$firstchannelurl}");
		result.Append("';\">第一个子频道</button><button type=\"button\" id=\"firstinfourl\" onclick=\"$('url').value='");
		result.Append("{$firstinfourl}");
		result.Append("';\">第一篇内容</button></td></tr>\r\n<tr><td>WAP跳转网址:</td><td colspan=\"2\"><input id=\"wapurl\" name=\"wapurl\" maxlength=\"100\" value=\"");
		result.Append(HtmlEncode4());
		result.Append("\" class=\"textbox\"/><button type=\"button\" id=\"wapfirstchannelurl\" onclick=\"$('wapurl').value='");
		result.Append("{$firstchannelurl}");
		result.Append("';\">第一个子频道</button><button type=\"button\" id=\"wapfirstinfourl\" onclick=\"$('wapurl').value='");
		result.Append("{$firstinfourl}");
		result.Append("';\">第一篇内容</button></td></tr>\r\n<tr><td valign=\"top\">简介:</td><td colspan=\"2\"><textarea name=\"summary\" class=\"summary\">");
		result.Append(HtmlEncode5());
		result.Append("</textarea></td></tr>\r\n<tr><td>封面图片:</td><td colspan=\"2\"><input id=\"imageurl\" name=\"imageurl\" maxlength=\"100\" value=\"");
		result.Append(HtmlEncode6());
		result.Append("\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr>\r\n<td>标签:</td>\r\n<td><input name=\"tags\" maxlength=\"100\" value=\"");
		result.Append(HtmlEncode7());
		result.Append("\" class=\"textbox\"/></td>\r\n<td rowspan=\"5\" valign=\"top\">\r\n<div id=\"imageurlcontainer\">\r\n");
		// The preview appears only when ImageUrl is set. It shows RealImageUrl with the current
		// time appended, so each render requests a fresh copy.
		if(_dataRow3["ImageUrl"].ToString()!="")
		{
		result.Append("<a href=\"");
		result.Append(_dataRow3["RealImageUrl"].ToString());
		result.Append("?");
		result.Append(DateTime.Now);
		result.Append("\" target=\"_blank\"><img src=\"");
		result.Append(_dataRow3["RealImageUrl"].ToString());
		result.Append("?");
		result.Append(DateTime.Now);
		result.Append("\" class=\"smallimage\"/></a><br/><a href=\"#\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1,true);return false;\">定位到图片</a>/<a href=\"#\" onclick=\"ClearImagePath($('imageurl'));return false;\">清空图片</a>");
		}
		result.Append("\r\n</div>\r\n</td>\r\n</tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"100\" value=\"");
		result.Append(HtmlEncode8());
		result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\">");
		result.Append(HtmlEncode9());
		result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\">");
		result.Append(HtmlEncode10());
		result.Append("</textarea></td></tr>\r\n<tr>\r\n<td>其它属性:</td>\r\n<td>\r\n");
		// The isopened box is ticked when IsOpened is false, and it posts "false" when ticked.
		if(LordaTor.Convert.ToBool(_dataRow3["IsOpened"])){result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\"/>");}
		if(!LordaTor.Convert.ToBool(_dataRow3["IsOpened"])){result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\" checked=\"checked\"/>");}
		result.Append("<label for=\"isopened\">隐藏频道首页</label>\r\n");
		if(LordaTor.Convert.ToBool(_dataRow3["IsCheck"])){result.Append("<input type=\"checkbox\" id=\"ischeck\" name=\"ischeck\" value=\"true\" checked=\"checked\"/>");}
		if(!LordaTor.Convert.ToBool(_dataRow3["IsCheck"])){result.Append("<input type=\"checkbox\" id=\"ischeck\" name=\"ischeck\" value=\"true\"/>");}
		result.Append("<label for=\"ischeck\">需要审核</label>\r\n");
		if(LordaTor.Convert.ToBool(_dataRow3["IsShowComment"])){result.Append("<input type=\"checkbox\" id=\"isshowcomment\" name=\"isshowcomment\" value=\"true\" checked=\"checked\"/>");}
		if(!LordaTor.Convert.ToBool(_dataRow3["IsShowComment"])){result.Append("<input type=\"checkbox\" id=\"isshowcomment\" name=\"isshowcomment\" value=\"true\"/>");}
		// New-channel links use parent 0 for a top-level channel, the current ParentID for a
		// sibling, and the current ID for a child.
		result.Append("<label for=\"isshowcomment\">显示评论</label>\r\n</td>\r\n</tr>\r\n<tr><td></td><td colspan=\"2\"><button type=\"submit\">保存修改</button>&nbsp;&nbsp;<a href=\"addchannel.ashx?siteid=");
		result.Append(this.QueryStringsiteid);
		result.Append("&parentid=0\" target=\"_self\">新建一级频道</a>/<a href=\"addchannel.ashx?siteid=");
		result.Append(this.QueryStringsiteid);
		result.Append("&parentid=");
		result.Append(_dataRow3["ParentID"].ToString());
		result.Append("\" target=\"_self\">新建同级频道</a>/<a href=\"addchannel.ashx?siteid=");
		result.Append(this.QueryStringsiteid);
		result.Append("&parentid=");
		result.Append(_dataRow3["ID"].ToString());
		result.Append("\" target=\"_self\">新建子频道</a>&nbsp;&nbsp;<a href=\"");
		result.Append(__actionUrl);
		result.Append("=decchanneltopnumber\">上移</a>/<a href=\"");
		result.Append(__actionUrl);
		result.Append("=incchanneltopnumber\">下移</a>&nbsp;&nbsp;<a href=\"#\" onclick=\"UrlActionConfirm('删除','");
		result.Append(__actionUrl);
		// The parent id is carried along so that, after deletion, Load can select the parent.
		result.Append("=deletechannel&_parentid=");
		result.Append(_dataRow3["ParentID"].ToString());
		result.Append("')\">删除</a></td></tr>\r\n</table>\r\n</form>\r\n");
		_dataRow3.Table.Dispose();
		_dataRow3=null;
		}
	}
	/// <summary>
	/// Returns FullName HTML-encoded for use inside the attribute. HtmlEncode2 to HtmlEncode10
	/// apply the same steps to other columns.
	/// </summary>
	private string HtmlEncode1()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["FullName"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	/// <summary>
	/// Option 0 stands for the root. The tree below starts from channel 0 with one non-breaking
	/// space of indent.
	/// </summary>
	private void Control5(StringBuilder result)
	{
		result.Append("\r\n<option value=\"0\">----------------------------根&nbsp;&nbsp;&nbsp;</option>\r\n");
		result.Append(GetChannelTree(new StringBuilder(),this._control5SiteID,0,"&nbsp;"));
		result.Append("\r\n");
	}
	/// <summary>
	/// Walks the channel tree depth-first, one query per level, listing children of channelID that
	/// the session's account can edit. The edited channel is skipped with its whole subtree, so it
	/// cannot be chosen as its own parent or placed under a descendant. Each level adds two
	/// non-breaking spaces, giving one for top level and three for the next.
	/// </summary>
	private StringBuilder GetChannelTree(StringBuilder result,int siteID,int channelID,string leftPadding)
	{
		// Casts the session account id that Control2 guarantees before Load reaches this point.
		DataTable dt=LordaTor.CMS.BLL.Utility.GetEditorChannelTop((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),siteID,channelID,1);
		if(dt!=null)
		{
		for(int i=0;i<dt.Rows.Count;i++)
		{
			if(System.Convert.ToInt32(dt.Rows[i]["ID"])!=this._control5ChannelID)
			{
			if(System.Convert.ToInt32(dt.Rows[i]["ID"])==this._control5ParentChannelID)
			{
				result.Append("<option value=\""+dt.Rows[i]["ID"]+"\" selected=\"selected\">"+leftPadding+HttpUtility.HtmlEncode(dt.Rows[i]["FullName"]+"")+"</option>");
			}
			else
			{
				result.Append("<option value=\""+dt.Rows[i]["ID"]+"\">"+leftPadding+HttpUtility.HtmlEncode(dt.Rows[i]["FullName"]+"")+"</option>");
			}
				GetChannelTree(result,siteID,System.Convert.ToInt32(dt.Rows[i]["ID"]),leftPadding+"&nbsp;&nbsp;");
			}
		}
		}
		return result;
	}
	private string HtmlEncode2()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["RootPath"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode3()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["Url"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode4()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["WapUrl"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode5()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["Summary"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	/// <summary>
	/// Returns the stored ImageUrl for the read-only box, while the preview uses RealImageUrl.
	/// </summary>
	private string HtmlEncode6()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["ImageUrl"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode7()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["Tags"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode8()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["SeoTitle"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode9()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["SeoKeywords"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	private string HtmlEncode10()
	{
		StringBuilder result=new StringBuilder();
		result.Append(_dataRow3["SeoDescription"].ToString());
		return HttpUtility.HtmlEncode(result.ToString());
	}
	#endregion
}
}
