/*
 * Renders the HTML page of a board's file browser, where a user can move through the board's
 * upload folders, sort them, pick a file for the parent window and upload new files. A caller sets
 * the public query-string and form fields, then calls GenerateActivePage or GenerateStaticPage,
 * and both run Load. Load runs three stages in a fixed order: access checks (site open, login
 * refresh, board and role rules), the upload action, and page rendering. The stages pass results
 * through instance fields: the upload permission, the upload outcome and message, the board row,
 * and the directory listing with its paths and sort state.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using Microsoft.Win32;
namespace LordaTor.TieBa.Web
{
	/// <summary>
	/// Builds one page per instance and keeps per-request state in fields, so an instance serves a
	/// single request; Dispose releases the DataTables still held when rendering stopped early.
	/// </summary>
	public class listboardfile:System.IDisposable
	{
		private string _sitePath;
		private string _physicalSitePath;
		private string _virtualDirectoryPath;
		private string _physicalVirtualDirectoryPath;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private string _physicalDirectoryPath;
		/// <summary>
		/// Raw board id from the query string; the checks in Control1 stop the request when it is
		/// blank, and later steps pass it to int.Parse.
		/// </summary>
		public string QueryStringboardid;
		/// <summary>
		/// Folder path relative to the board's upload root; an empty value or "/" means the root
		/// itself.
		/// </summary>
		public string QueryStringpath;
		public string QueryString_action;
		/// <summary>
		/// Extension filter from the query string; it is passed to the directory listing and also
		/// picks which extensions the upload input's client-side check accepts.
		/// </summary>
		public string QueryStringextensions;
		/// <summary>
		/// Sort spec such as "name desc"; only the first comma-separated item is read.
		/// </summary>
		public string QueryStringreadtop1order;
		/// <summary>
		/// Posted values of the "keep original name" checkbox, used both by the upload call and to
		/// redraw the checkbox in its posted state.
		/// </summary>
		public string[] Formoriginalname;
		/// <summary>
		/// Chooses between query-string links (active page) and flat file names ending in
		/// _generateFileExtension (static page) in GetUrl.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Handler URL with every current query value except _action, ending just after the
		/// "_action" key so the form script can add "=uploadboardfile".
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Same as __actionUrl but built for the path key; folder and parent links add "=" and the
		/// encoded path.
		/// </summary>
		private string _pathUrl;
		private DataRow _dataRow1;
		private DataRow _dataRow2;
		private DataRow _dataRow3;
		private DataRow _dataRow4;
		private DataRow _dataRow5;
		/// <summary>
		/// Each _chooseNIsBreak flag makes a run of ifs act like a switch: the first branch that
		/// matches sets it and the later branches are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DataRow _dataRow6;
		/// <summary>
		/// Board creation date; its year, month and day form the board's upload root path.
		/// </summary>
		private DateTime? _dateFormat1;
		private DataTable _readTop1;
		/// <summary>
		/// Browser-facing root URL of the board's upload folder; its physical twin is
		/// _readTop1PhysicalRootPath.
		/// </summary>
		private string _readTop1RootPath;
		private string _readTop1PhysicalRootPath;
		private string _readTop1Path;
		private string _readTop1PhysicalPath;
		/// <summary>
		/// Parent of the current folder, relative to the root, with a trailing slash or empty when
		/// the parent is the root itself.
		/// </summary>
		private string _readTop1ParentPath;
		private string _readTop1PhysicalParentPath;
		private string _readTop1Order;
		/// <summary>
		/// Lower-cased column from the sort spec; the sort links compare it with name, extension,
		/// creationtime and length.
		/// </summary>
		private string _readTop1OrderColumnName;
		private bool _readTop1OrderIsAsc;
		private DataRow _dataRow7;
		/// <summary>
		/// Row cursor shared with ReadTop1Rows1Row1 and UrlEncode2/3, which read the row at this
		/// index instead of taking it as a parameter.
		/// </summary>
		private int _readTop1Rows1RowIndex;
		private bool _choose2IsBreak;
		private bool _choose3IsBreak;
		private DataRow _dataRow8;
		private bool _choose4IsBreak;
		private string _backUrl;
		/// <summary>
		/// Set only by DataRow4 and DataRow5, and only for approved records; the role choice in
		/// DataRow3 reads them.
		/// </summary>
		private bool _isBoardMember;
		private bool _isBoardManager;
		/// <summary>
		/// Outcome of the upload in Control4; DataRow6 shows _message inline on success and in a
		/// dialog script on failure.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// Page buffer handed back to the caller; Load empties it first, so a second Generate call
		/// on the same instance does not repeat earlier output.
		/// </summary>
		public StringBuilder Result=new StringBuilder(14416);
		/// <summary>
		/// Starts true, so a board manager keeps upload rights; the member, user and guest branches
		/// of DataRow3 overwrite it from the board row.
		/// </summary>
		private bool _enableUploadFile=true;
		public listboardfile(string sitePath,string physicalSitePath,string virtualDirectoryPath,string physicalVirtualDirectoryPath,string applicationPath,string physicalApplicationPath,string directoryPath,string physicalDirectoryPath)
		{
			_sitePath=sitePath;
			_physicalSitePath=physicalSitePath;
			_virtualDirectoryPath=virtualDirectoryPath;
			_physicalVirtualDirectoryPath=physicalVirtualDirectoryPath;
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
			_physicalDirectoryPath=physicalDirectoryPath;
		}
		/// <summary>
		/// The finalizer passes false, but Dispose(bool) releases the same tables either way.
		/// </summary>
		~listboardfile()
		{
			Dispose(false);
		}
		protected virtual void Dispose(bool isDisposing)
		{
			// The render methods set these fields to null once they finish, so only tables left
			// over from an interrupted run are disposed here.
			if(_dataRow3!=null)
			{
				_dataRow3.Table.Dispose();
				_dataRow3=null;
			}
			if(_dataRow6!=null)
			{
				_dataRow6.Table.Dispose();
				_dataRow6=null;
			}
			if(_readTop1!=null)
			{
				_readTop1.Dispose();
				_readTop1=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// Besides the page, returns through fileName the flat name that GetUrl(null,null) builds
		/// from the current query values plus the given extension.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		private void Load()
		{
			// The link bases depend only on the query fields, so they are built once, before any
			// stage renders links.
			_pathUrl=GetBaseUrl("path")+"path";
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder result=Result;
			// Clears output left from an earlier call on this instance.
			if(result.Length>0)
				result.Remove(0,result.Length);
			// Control1 must run first: it can stop the request, and DataRow3 sets
			// _enableUploadFile, which Control4 needs. Control4 runs before DataRow6 so the upload
			// result is ready when the page is written.
			Control1(result);
result.Append("\r\n");
			Control4(result);
result.Append("\r\n");
			DataRow6(result);
result.Append("\r\n");
		}
		/// <summary>
		/// Builds "&lt;directory&gt;listboardfile.ashx?" followed by every non-empty query value
		/// except the one named by key, joined with "&amp;"; a trailing "&amp;" is added only when
		/// something was appended. Example: boardid=5, path "a/b", key "path" gives
		/// "...listboardfile.ashx?boardid=5&amp;", and Load then adds "path". The boardid value is
		/// the only one not URL-encoded.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"listboardfile.ashx?";
			// isappend stays true until the first pair is written, which decides between "name="
			// and "&name=".
			bool isappend=true;
			if(key!="boardid"&&!string.IsNullOrEmpty(QueryStringboardid))
			{
				isappend=false;
				url=url+"boardid="+QueryStringboardid;
			}
			if(key!="path"&&!string.IsNullOrEmpty(QueryStringpath))
			{
				if(isappend)
				{
					isappend=false;
					url=url+"path="+HttpUtility.UrlEncode(QueryStringpath);
				}
				else
				{
					url=url+"&path="+HttpUtility.UrlEncode(QueryStringpath);
				}
			}
			if(key!="extensions"&&!string.IsNullOrEmpty(QueryStringextensions))
			{
				if(isappend)
				{
					isappend=false;
					url=url+"extensions="+HttpUtility.UrlEncode(QueryStringextensions);
				}
				else
				{
					url=url+"&extensions="+HttpUtility.UrlEncode(QueryStringextensions);
				}
			}
			if(key!="readtop1order"&&!string.IsNullOrEmpty(QueryStringreadtop1order))
			{
				if(isappend)
				{
					isappend=false;
					url=url+"readtop1order="+HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
				else
				{
					url=url+"&readtop1order="+HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
			}
			if(!isappend)
				url+="&";
			return url;
		}
		/// <summary>
		/// Returns a link where key takes the given value and every other non-empty query value
		/// keeps its current value. In static mode the names and values are simply joined without
		/// separators and the file extension is added, for example
		/// "listboardfileboardid5pathx.htm"; in active mode it returns a relative
		/// "listboardfile.ashx?..." query URL.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			if(_isStaticMode)
			{
				url="listboardfile";
				//boardid
				if(key=="boardid")
				{
					url=url+"boardid"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringboardid))
				{
					url=url+"boardid"+QueryStringboardid;
				}
				//path
				if(key=="path")
				{
					url=url+"path"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringpath))
				{
					url=url+"path"+HttpUtility.UrlEncode(QueryStringpath);
				}
				//extensions
				if(key=="extensions")
				{
					url=url+"extensions"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringextensions))
				{
					url=url+"extensions"+HttpUtility.UrlEncode(QueryStringextensions);
				}
				//readtop1order
				if(key=="readtop1order")
				{
					url=url+"readtop1order"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringreadtop1order))
				{
					url=url+"readtop1order"+HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
				url+=_generateFileExtension;
				return url;
			}
			url="listboardfile.ashx?";
			bool isappend=true;
			//boardid
			if(key=="boardid")
			{
				isappend=false;
				url=url+"boardid="+value;
			}
			else if(!string.IsNullOrEmpty(QueryStringboardid))
			{
				isappend=false;
				url=url+"boardid="+QueryStringboardid;
			}
			//path
			if(key=="path")
			{
				if(isappend)
				{
					isappend=false;
					url=url+"path="+HttpUtility.UrlEncode(value);
				}
				else
				{
					url=url+"&path="+HttpUtility.UrlEncode(value);
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringpath))
			{
				if(isappend)
				{
					isappend=false;
					url=url+"path="+HttpUtility.UrlEncode(QueryStringpath);
				}
				else
				{
					url=url+"&path="+HttpUtility.UrlEncode(QueryStringpath);
				}
			}
			//extensions
			if(key=="extensions")
			{
				if(isappend)
				{
					isappend=false;
					url=url+"extensions="+HttpUtility.UrlEncode(value);
				}
				else
				{
					url=url+"&extensions="+HttpUtility.UrlEncode(value);
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringextensions))
			{
				if(isappend)
				{
					isappend=false;
					url=url+"extensions="+HttpUtility.UrlEncode(QueryStringextensions);
				}
				else
				{
					url=url+"&extensions="+HttpUtility.UrlEncode(QueryStringextensions);
				}
			}
			//readtop1order
			if(key=="readtop1order")
			{
				if(isappend)
				{
					isappend=false;
					url=url+"readtop1order="+HttpUtility.UrlEncode(value);
				}
				else
				{
					url=url+"&readtop1order="+HttpUtility.UrlEncode(value);
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringreadtop1order))
			{
				if(isappend)
				{
					isappend=false;
					url=url+"readtop1order="+HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
				else
				{
					url=url+"&readtop1order="+HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
			}
			return url;
		}
		/// <summary>
		/// Runs the access checks in order: site state and server URLs, login refresh, upload
		/// quota, board id, path, then the board and role rules in DataRow3. Response.Redirect ends
		/// the request, so a failed check stops the rest of the stages.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			Control2(result);
result.Append("\r\n");
			Control3(result);
result.Append("\r\n");
			DataRow2(result);
result.Append("\r\n");
if(QueryStringboardid==null||QueryStringboardid.Trim()=="")
{
result.Append("\r\n");
			HttpContext.Current.Response.Redirect("closedialog.ashx");
result.Append("\r\n");
}
// A path with a drive colon or a "." / ".." segment could leave the board's folder once combined
// with the physical root path in BeginReadTop1.
if(!IsPathInsideRoot(QueryStringpath))
{
			HttpContext.Current.Response.Redirect("closedialog.ashx");
}
result.Append("\r\n");
			DataRow3(result);
		}
		/// <summary>
		/// Accepts an empty path. It rejects any colon, and any segment split on '/' or '\' that
		/// has length but is only spaces and dots. Example: "a/../b" has segment "..", which trims
		/// to empty, so the method returns false; "a//b" passes because an empty segment is
		/// skipped.
		/// </summary>
		private static bool IsPathInsideRoot(string path)
		{
			if(string.IsNullOrEmpty(path))
				return true;
			if(path.IndexOf(':')>-1)
				return false;
			foreach(string part in path.Split(new char[]{'/','\\'}))
			{
				if(part.Length>0&&part.Trim(' ','.').Length==0)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Runs once per application, until the "htiebaurl" entry is set: it reads
		/// application.config and caches the admin, user and advertisement server URLs, plus the
		/// admin and user key and vector, in Application state.
		/// </summary>
		private void Control2(StringBuilder result)
		{
result.Append("\r\n");
			DataRow1(result);
result.Append("\r\n");
if(LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl")==null)
{
string requesturl=HttpContext.Current.Request.Url.AbsoluteUri;
if(requesturl.IndexOf('?')>-1)
{
requesturl=requesturl.Substring(0,requesturl.IndexOf('?'));
}
requesturl=requesturl.Substring(0,requesturl.LastIndexOf('/')+1);
XmlDocument doc=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
{
// The serverurl, key and vector are read only when serverurl is not cached yet, but nextclienturl
// is refreshed whenever it is missing.
if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
{
string adminserverurl=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(adminserverurl=="")
{
adminserverurl=requesturl;
}
else if(adminserverurl.Substring(0,1)=="/")
{
string host=requesturl.Substring(requesturl.IndexOf("://")+3);
// host always holds a '/', because requesturl ends with one, so IndexOf('/') cuts the host off
// cleanly.
adminserverurl=requesturl.Substring(0,requesturl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+adminserverurl;
}
else if(adminserverurl.IndexOf("://")<0)
{
adminserverurl=requesturl+adminserverurl;
}
HttpContext.Current.Application["adminserverurl"]=adminserverurl;
HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
{
if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
{
string userserverurl=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(userserverurl=="")
{
userserverurl=requesturl;
}
else if(userserverurl.Substring(0,1)=="/")
{
string host=requesturl.Substring(requesturl.IndexOf("://")+3);
userserverurl=requesturl.Substring(0,requesturl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+userserverurl;
}
else if(userserverurl.IndexOf("://")<0)
{
userserverurl=requesturl+userserverurl;
}
HttpContext.Current.Application["userserverurl"]=userserverurl;
HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
if(LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl")==null)
{
string advertisementserverurl=doc.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
if(advertisementserverurl=="")
{
advertisementserverurl=requesturl;
}
else if(advertisementserverurl.Substring(0,1)=="/")
{
string host=requesturl.Substring(requesturl.IndexOf("://")+3);
advertisementserverurl=requesturl.Substring(0,requesturl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+advertisementserverurl;
}
else if(advertisementserverurl.IndexOf("://")<0)
{
advertisementserverurl=requesturl+advertisementserverurl;
}
HttpContext.Current.Application["advertisementserverurl"]=advertisementserverurl;
}
// Written last, so the whole block runs again on a later request if any config read above throws
// first.
HttpContext.Current.Application["htiebaurl"]=requesturl;
}
		}
		/// <summary>
		/// Reads the site settings; when the site is marked closed it writes the HTML-encoded close
		/// reason and ends the request.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1=LordaTor.TieBa.BLL.Utility.GetSetting();
if(_dataRow1!=null)
{
result.Append("\r\n");
if(!Convert.ToBool(_dataRow1["IsOpened"]))
{
result.Append("\r\n<p>\r\n");
				result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
			HttpContext.Current.Response.End();
result.Append("\r\n</p>\r\n");
}
result.Append("\r\n");
// The row is only needed for this check and is dropped right away.
_dataRow1=null;
}
		}
		/// <summary>
		/// Restores a login from the "userserveraccount" cookie when the session has no account id,
		/// then stores the ids of boards the user may manage in the session, or null for a guest.
		/// </summary>
		private void Control3(StringBuilder result)
		{
if(LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")==null
&&LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount","data")!=null)
{
try
{
// The cookie holds comma-separated data encrypted with the user-server key and vector; the first
// field is taken as the account name.
string data=Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount","data"),
LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),
LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"));
// The decrypted data gets the current time appended and is encrypted again before it goes to the
// user server's relogin endpoint.
string senddata=Security.AESEncrypt(data+","+System.DateTime.Now.ToString(),
LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),
LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"),true);
// A non-empty reply is parsed as the account id; an empty reply means the relogin failed.
string reloginResult=NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")+"login.ashx?_action=relogin&data="+senddata,10000,Encoding.UTF8);
if(reloginResult!="")
{
HttpContext.Current.Session["userserveraccountid"]=int.Parse(reloginResult);
HttpContext.Current.Session["userserveraccountname"]=data.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
}
else
{
// Replaces the cookie with an empty one of the same name, so its data value is gone and the next
// request will not try the relogin again.
HttpCookie cookie=new HttpCookie("userserveraccount");
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
catch
{
HttpCookie cookie=new HttpCookie("userserveraccount");
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
result.Append("\r\n");
if(LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")!=null)
{
				int[] enableManageboardIDs=LordaTor.TieBa.BLL.Utility.GetEnableManageBoardIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
				HttpContext.Current.Session["enablemanageboardids"]=enableManageboardIDs;
}
else
{
				HttpContext.Current.Session["enablemanageboardids"]=null;
}
		}
		/// <summary>
		/// Board uploads are turned off site-wide when BoardUploadSize is zero or negative, so the
		/// dialog is closed.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2=LordaTor.TieBa.BLL.Utility.GetSetting();
if(_dataRow2!=null)
{
result.Append("\r\n");
if(System.Convert.ToDouble(_dataRow2["BoardUploadSize"])<=0.0)
{
					HttpContext.Current.Response.Redirect("closedialog.ashx");
}
result.Append("\r\n");
_dataRow2=null;
}
		}
		/// <summary>
		/// Loads the board, closes the dialog when it is missing, unapproved or closed, then works
		/// out the visitor's role and upload rights. It creates the board's folder tree when the
		/// root is being viewed.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			_dataRow3=LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(QueryStringboardid));
if(_dataRow3!=null)
{
result.Append("\r\n");
result.Append("\r\n");
if(!Convert.ToBool(_dataRow3["IsPassed"])
||!Convert.ToBool(_dataRow3["IsOpened"]))
{
			HttpContext.Current.Response.Redirect("closedialog.ashx");
}
result.Append("\r\n");
result.Append("\r\n");
// Membership and manager lookups need an account id, so guests skip them and both flags stay
// false.
if(LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")!=null)
{
result.Append("\r\n");
			DataRow4(result);
result.Append("\r\n");
			DataRow5(result);
result.Append("\r\n");
}
result.Append("\r\n");
_choose1IsBreak=false;
result.Append("\r\n");
			// The role is chosen by priority: manager, then approved member, then logged-in user,
			// then guest. Only the first matching branch runs.
			if(!_choose1IsBreak&&_isBoardManager)
			{
_choose1IsBreak=true;
}
result.Append("\r\n");
			if(!_choose1IsBreak&&_isBoardMember)
			{
_choose1IsBreak=true;
result.Append("\r\n");
				// A member who may neither add topics nor add replies cannot use this dialog;
				// otherwise the member upload flag decides whether upload controls appear.
				if(!Convert.ToBool(_dataRow3["EnableMemberAddTopic"])
				&&!Convert.ToBool(_dataRow3["EnableMemberAddReply"]))
				{
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				}
				_enableUploadFile=Convert.ToBool(_dataRow3["EnableMemberUploadFile"]);
result.Append("\r\n");
			}
result.Append("\r\n");
			if(!_choose1IsBreak&&LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")!=null)
			{
_choose1IsBreak=true;
result.Append("\r\n");
				if(!Convert.ToBool(_dataRow3["EnableUserAddTopic"])
				&&!Convert.ToBool(_dataRow3["EnableUserAddReply"]))
				{
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				}
				_enableUploadFile=Convert.ToBool(_dataRow3["EnableUserUploadFile"]);
result.Append("\r\n");
			}
result.Append("\r\n");
			if(!_choose1IsBreak)
			{
result.Append("\r\n");
				if(!Convert.ToBool(_dataRow3["EnableGuestAddTopic"])
				&&!Convert.ToBool(_dataRow3["EnableGuestAddReply"]))
				{
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				}
				_enableUploadFile=Convert.ToBool(_dataRow3["EnableGuestUploadFile"]);
result.Append("\r\n");
			}
result.Append("\r\n");
result.Append("\r\n");
// The folder is created only for the root view; subfolder paths are used as given.
if(QueryStringpath==null||QueryStringpath=="")
{
// Uses the board ID and CreateDate, the same values BeginReadTop1 uses to build the root path.
LordaTor.TieBa.BLL.Utility.CreateBoardDirectory(_physicalApplicationPath,System.Convert.ToInt32(_dataRow3["ID"]),Convert.ToDateTime(_dataRow3["CreateDate"]));
}
result.Append("\r\n");
			_dataRow3.Table.Dispose();
			_dataRow3=null;
}
else
{
result.Append("\r\n");
			HttpContext.Current.Response.Redirect("closedialog.ashx");
result.Append("\r\n");
}
		}
		/// <summary>
		/// Needs _dataRow3 loaded and a session account id; it marks the visitor as a member only
		/// when the membership record is approved.
		/// </summary>
		private void DataRow4(StringBuilder result)
		{
			_dataRow4=LordaTor.TieBa.BLL.Utility.GetBoardMember(System.Convert.ToInt32(_dataRow3["ID"]),(int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
if(_dataRow4!=null)
{
result.Append("\r\n");
				if(Convert.ToBool(_dataRow4["IsPassed"]))
				{
				_isBoardMember=true;
				}
result.Append("\r\n");
			_dataRow4=null;
}
		}
		/// <summary>
		/// Same as DataRow4 but for the board-manager record.
		/// </summary>
		private void DataRow5(StringBuilder result)
		{
			_dataRow5=LordaTor.TieBa.BLL.Utility.GetBoardManager(System.Convert.ToInt32(_dataRow3["ID"]),(int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
if(_dataRow5!=null)
{
result.Append("\r\n");
				if(Convert.ToBool(_dataRow5["IsPassed"]))
				{
				_isBoardManager=true;
				}
result.Append("\r\n");
			_dataRow5=null;
}
		}
		/// <summary>
		/// Runs the upload only when the request asks for it and DataRow3 left upload rights on;
		/// the outcome and message go to the fields that DataRow6 shows.
		/// </summary>
		private void Control4(StringBuilder result)
		{
result.Append("\r\n");
if(QueryString_action=="uploadboardfile"&&_enableUploadFile)
{
string originalName=null;
if(!string.IsNullOrEmpty(HttpContext.Current.Request.Files[0].FileName))
{
					// Keeps only the part after the last backslash of the URL-decoded file name.
					// Example: "C:\docs\a.jpg" becomes "a.jpg"; a plain "a.jpg" stays as it is
					// because LastIndexOf returns -1.
					string temp=HttpUtility.UrlDecode(HttpContext.Current.Request.Files[0].FileName);
					originalName=temp.Substring(temp.LastIndexOf("\\")+1);
}
_actionResult=LordaTor.TieBa.BLL.Action.UploadBoardFile(ref _message,_physicalApplicationPath,int.Parse(QueryStringboardid),QueryStringpath,originalName,Text.Join(Formoriginalname,",")!=null,false,HttpContext.Current.Request.Files[0].InputStream);
}
		}
		/// <summary>
		/// Loads the board again and writes the page shell: header, listing, message area, and a
		/// dialog script after &lt;/html&gt; when the upload failed.
		/// </summary>
		private void DataRow6(StringBuilder result)
		{
			_dataRow6=LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(QueryStringboardid));
if(_dataRow6!=null)
{
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/utility.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/upload.js\"></script>\r\n</head>\r\n<body>\r\n<div class=\"dataview\">\r\n");
// The board creation date must be set before ReadTop1, because BeginReadTop1 builds the upload
// root from it.
_dateFormat1=Convert.ToDateTime(_dataRow6["CreateDate"]);
if(_dateFormat1!=null)
{
result.Append("\r\n");
				ReadTop1(result);
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n<div id=\"message\">\r\n");
if(_actionResult&&!string.IsNullOrEmpty(_message))
{
result.Append("\r\n提示:");
				result.Append(_message);
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
// A failure message goes through JavaScriptStringEncode because it is placed inside a
// double-quoted script string.
if(!_actionResult&&!string.IsNullOrEmpty(_message))
{
result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append(HttpUtility.JavaScriptStringEncode(_message));
				result.Append("\");</script>\r\n");
}
result.Append("\r\n");
_dataRow6.Table.Dispose();
_dataRow6=null;
}
		}
		/// <summary>
		/// Renders the title, parent link, sort links, quota and upload form. When the listing
		/// loads it also renders the F helper and one entry per row; when it fails, the same frame
		/// is written with an empty main area.
		/// </summary>
		private void ReadTop1(StringBuilder result)
		{
if(BeginReadTop1())
{
// F(path) gives the parent window the full URL of the chosen file, the root URL plus the row's
// relative path.
result.Append("\r\n<script>\r\nfunction F(path){parent.FileSelected(\"");
			result.Append(_readTop1RootPath);
			result.Append("\"+path);}\r\n</script>\r\n<h2 id=\"title\">");
			result.Append(HtmlEncode1());
			result.Append("吧/");
			result.Append(HttpUtility.HtmlEncode(_readTop1Path));
			result.Append("</h2><hr/>\r\n");
// The root view has no parent, so the up link is left out there.
if(!string.IsNullOrEmpty(_readTop1Path))
{
result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
				result.Append(_pathUrl);
				result.Append("=");
				result.Append(UrlEncode1());
				result.Append("\">[上一级]</A></div>\r\n");
}
result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
// For each column: when it is sorted ascending the link switches to descending (▲); when
// descending the link gives the bare column, which parses as ascending (▼); other columns link to
// "column asc".
if(_readTop1OrderColumnName=="name"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name desc"));
			result.Append("\">名称▲</a>");
}
if(_readTop1OrderColumnName=="name"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name"));
			result.Append("\">名称▼</a>");
}
if(_readTop1OrderColumnName!="name")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name asc"));
			result.Append("\">名称</a>");
}
result.Append("\r\n&nbsp;");
if(_readTop1OrderColumnName=="extension"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension desc"));
			result.Append("\">类型▲</a>");
}
if(_readTop1OrderColumnName=="extension"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension"));
			result.Append("\">类型▼</a>");
}
if(_readTop1OrderColumnName!="extension")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension asc"));
			result.Append("\">类型</a>");
}
result.Append("\r\n&nbsp;");
if(_readTop1OrderColumnName=="creationtime"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime desc"));
			result.Append("\">创建时间▲</a>");
}
if(_readTop1OrderColumnName=="creationtime"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime"));
			result.Append("\">创建时间▼</a>");
}
if(_readTop1OrderColumnName!="creationtime")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime asc"));
			result.Append("\">创建时间</a>");
}
result.Append("\r\n&nbsp;");
if(_readTop1OrderColumnName=="length"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length desc"));
			result.Append("\">大小▲</a>");
}
if(_readTop1OrderColumnName=="length"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length"));
			result.Append("\">大小▼</a>");
}
if(_readTop1OrderColumnName!="length")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length asc"));
			result.Append("\">大小</a>");
}
result.Append("\r\n&nbsp;&nbsp;&nbsp;&nbsp;\r\n");
if(_enableUploadFile)
{
result.Append("\r\n");
			DataRow7(result);
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n<div class=\"main\">\r\n");
				// The loop goes through the shared index because the row renderer and UrlEncode2/3
				// read _readTop1Rows1RowIndex.
				_readTop1Rows1RowIndex=0;
				while(_readTop1.Rows.Count>_readTop1Rows1RowIndex)
				{
					ReadTop1Rows1Row1(result);
					_readTop1Rows1RowIndex++;
				}
result.Append("\r\n</div>\r\n");
if(_enableUploadFile)
{
result.Append("\r\n<form name=\"list\" method=\"post\" enctype=\"multipart/form-data\">\r\n<div class=\"toolbar\">\r\n");
_choose3IsBreak=false;
				// The file input's client-side extension list depends on the extensions filter:
				// none gives the full list, a filter starting with ".gif" gives images, and any
				// other filter gives media types. The null branch comes first, so StartsWith is
				// never reached with a null filter.
				if(!_choose3IsBreak&&QueryStringextensions==null)
				{
_choose3IsBreak=true;
				result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png,swf,asf,wmv,mpeg,wma,mp3,zip,rar,shtml,html,htm,txt');\"/>");
				}
				if(!_choose3IsBreak&&QueryStringextensions.StartsWith(".gif"))
				{
_choose3IsBreak=true;
				result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png');\"/>");
				}
				if(!_choose3IsBreak)
				{
				result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','swf,asf,wmv,mpeg,wma,mp3');\"/>");
				}
				// The button starts disabled; the upload script attached to the input decides when
				// it is enabled. On click it points the form at the handler with
				// _action=uploadboardfile and submits.
				result.Append("<button type=\"button\" id=\"upload\" disabled onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=uploadboardfile';document.list.submit();\">上传</button>");
// Redraws the "keep original name" checkbox checked or unchecked to match what was posted.
if(Text.Join(Formoriginalname,",")==null)
{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
}
if(Text.Join(Formoriginalname,",")!=null)
{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\"/>");
}
result.Append("<label for=\"originalname\">上传文件保持原名</label>\r\n</div>\r\n</form>\r\n");
}
result.Append("\r\n");
result.Append("\r\n");
			// The listing table is released here; Dispose covers the case where rendering stopped
			// before this line.
			_readTop1.Dispose();
			_readTop1=null;
}
else
{
result.Append("\r\n<h2 id=\"title\">");
			result.Append(HtmlEncode2());
			result.Append("吧/");
			result.Append(HttpUtility.HtmlEncode(_readTop1Path));
			result.Append("</h2><hr/>\r\n");
if(!string.IsNullOrEmpty(_readTop1Path))
{
result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
				result.Append(_pathUrl);
				result.Append("=");
				result.Append(UrlEncode4());
				result.Append("\">[上一级]</A></div>\r\n");
}
result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
if(_readTop1OrderColumnName=="name"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name desc"));
			result.Append("\">名称▲</a>");
}
if(_readTop1OrderColumnName=="name"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name"));
			result.Append("\">名称▼</a>");
}
if(_readTop1OrderColumnName!="name")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name asc"));
			result.Append("\">名称</a>");
}
result.Append("\r\n&nbsp;");
if(_readTop1OrderColumnName=="extension"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension desc"));
			result.Append("\">类型▲</a>");
}
if(_readTop1OrderColumnName=="extension"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension"));
			result.Append("\">类型▼</a>");
}
if(_readTop1OrderColumnName!="extension")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension asc"));
			result.Append("\">类型</a>");
}
result.Append("\r\n&nbsp;");
if(_readTop1OrderColumnName=="creationtime"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime desc"));
			result.Append("\">创建时间▲</a>");
}
if(_readTop1OrderColumnName=="creationtime"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime"));
			result.Append("\">创建时间▼</a>");
}
if(_readTop1OrderColumnName!="creationtime")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime asc"));
			result.Append("\">创建时间</a>");
}
result.Append("\r\n&nbsp;");
if(_readTop1OrderColumnName=="length"&&_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length desc"));
			result.Append("\">大小▲</a>");
}
if(_readTop1OrderColumnName=="length"&&!_readTop1OrderIsAsc)
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length"));
			result.Append("\">大小▼</a>");
}
if(_readTop1OrderColumnName!="length")
{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length asc"));
			result.Append("\">大小</a>");
}
result.Append("\r\n&nbsp;&nbsp;&nbsp;&nbsp;\r\n");
if(_enableUploadFile)
{
result.Append("\r\n");
			DataRow8(result);
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n<div class=\"main\"></div>\r\n");
if(_enableUploadFile)
{
result.Append("\r\n<form name=\"list\" method=\"post\" enctype=\"multipart/form-data\">\r\n<div class=\"toolbar\">\r\n");
_choose4IsBreak=false;
				if(!_choose4IsBreak&&QueryStringextensions==null)
				{
_choose4IsBreak=true;
				result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png,swf,asf,wmv,mpeg,wma,mp3,zip,rar,shtml,html,htm,txt');\"/>");
				}
				if(!_choose4IsBreak&&QueryStringextensions.StartsWith(".gif"))
				{
_choose4IsBreak=true;
				result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png');\"/>");
				}
				if(!_choose4IsBreak)
				{
				result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','swf,asf,wmv,mpeg,wma,mp3');\"/>");
				}
				result.Append("<button type=\"button\" id=\"upload\" disabled onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=uploadboardfile';document.list.submit();\">上传</button>");
if(Text.Join(Formoriginalname,",")==null)
{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
}
if(Text.Join(Formoriginalname,",")!=null)
{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\"/>");
}
result.Append("<label for=\"originalname\">上传文件保持原名</label>\r\n</div>\r\n</form>\r\n");
}
result.Append("\r\n");
}
		}
		/// <summary>
		/// Resolves the board's upload root and the requested folder to URL and physical forms,
		/// parses the sort spec, and loads the folder listing into _readTop1. It returns false when
		/// the listing is null.
		/// </summary>
		private bool BeginReadTop1()
		{
			// The root is "upload/<year>/<month>-<day>/<board id>/" with a leading ':', which the
			// prefix rules below resolve against the application path. Month and day are not
			// zero-padded.
			_readTop1RootPath=":upload/"
			+_dateFormat1.Value.Year+"/"
			+_dateFormat1.Value.Month+"-"
			+_dateFormat1.Value.Day+"/"
			+_dataRow6["ID"].ToString()+"/";
			_readTop1RootPath=_readTop1RootPath.Trim();
if(_readTop1RootPath=="")
{
_readTop1RootPath=_directoryPath;
_readTop1PhysicalRootPath=_physicalDirectoryPath;
}
else
{
if(_readTop1RootPath[_readTop1RootPath.Length-1]!='/')
{
_readTop1RootPath+='/';
}
// The first character picks the base: '/' means the site, '|' the virtual directory, ':' the
// application, and anything else the current directory. Example: with application path "/app/",
// ":upload/.../12/" becomes "/app/upload/.../12/", and the physical form uses backslashes under
// the physical application path.
if(_readTop1RootPath[0]=='/')
{
_readTop1RootPath=_readTop1RootPath.TrimStart('/');
_readTop1PhysicalRootPath=_physicalSitePath+_readTop1RootPath.Replace("/","\\");
_readTop1RootPath=_sitePath+_readTop1RootPath;
}
else if(_readTop1RootPath[0]=='|')
{
_readTop1RootPath=_readTop1RootPath.TrimStart('|');
_readTop1PhysicalRootPath=_physicalVirtualDirectoryPath+_readTop1RootPath.Replace("/","\\");
_readTop1RootPath=_virtualDirectoryPath+_readTop1RootPath;
}
else if(_readTop1RootPath[0]==':')
{
_readTop1RootPath=_readTop1RootPath.TrimStart(':');
_readTop1PhysicalRootPath=_physicalApplicationPath+_readTop1RootPath.Replace("/","\\");
_readTop1RootPath=_applicationPath+_readTop1RootPath;
}
else
{
_readTop1PhysicalRootPath=_physicalDirectoryPath+_readTop1RootPath.Replace("/","\\");
_readTop1RootPath=_directoryPath+_readTop1RootPath;
}
}
			_readTop1Path=QueryStringpath;
if(!string.IsNullOrEmpty(_readTop1Path))
{
_readTop1Path=_readTop1Path.Trim();
// "/" is treated like an empty path, so it shows the root.
if(_readTop1Path=="/")
_readTop1Path="";
}
if(string.IsNullOrEmpty(_readTop1Path))
{
			_readTop1PhysicalPath=_readTop1PhysicalRootPath;
}
else
{
// The path gets a trailing slash, and the parent is everything up to and including the last
// remaining slash, or empty. Examples: "a/b" becomes path "a/b/" with parent "a/"; "a" becomes
// "a/" with parent "" (the root).
if(_readTop1Path[_readTop1Path.Length-1]=='/')
{
_readTop1ParentPath=_readTop1Path.TrimEnd('/');
}
else
{
_readTop1ParentPath=_readTop1Path;
_readTop1Path+='/';
}
if(Text.Contains(_readTop1ParentPath,"/"))
{
_readTop1ParentPath=_readTop1ParentPath.Substring(0,_readTop1ParentPath.LastIndexOf('/')+1);
}
else
{
_readTop1ParentPath="";
}
_readTop1PhysicalPath=_readTop1PhysicalRootPath+_readTop1Path.Replace("/","\\");
_readTop1PhysicalParentPath=_readTop1PhysicalRootPath+_readTop1ParentPath.Replace("/","\\");
}
			// Only the extension filter and the sort order come from the request; the other
			// listing options are fixed values.
			bool enableListFile=false;
			bool enableListDirectory=true;
			bool enableListEmptyDirectory=true;
			string containsPath="";
			string containsName="";
			string extensions=QueryStringextensions;
			DateTime? filterCreationBeginTime=null;
			DateTime? filterCreationEndTime=null;
			DateTime? filterModifyBeginTime=null;
			DateTime? filterModifyEndTime=null;
			DateTime? filterLastAccessBeginTime=null;
			DateTime? filterLastAccessEndTime=null;
			int filterMinLength=0;
			int filterMaxLength=0;
			_readTop1Order="";
			if(QueryStringreadtop1order!=null)
			{
				_readTop1Order=QueryStringreadtop1order.ToString();
				// The value is URL-decoded once more because links built by GetUrl encode it.
				_readTop1Order=HttpUtility.UrlDecode(_readTop1Order);
			}
if(!string.IsNullOrEmpty(_readTop1Order))
{
			// Only the first comma-separated item counts. Example: "length desc,name" gives column
			// "length" and descending. Direction "asc" is matched case-sensitively, and a missing
			// direction means ascending.
			string columnName=_readTop1Order.Split(new char[]{','},StringSplitOptions.None)[0];
			string[] columns=columnName.Split(new char[]{' '}, StringSplitOptions.None);
			_readTop1OrderColumnName=columns[0].ToLower();
			_readTop1OrderIsAsc=(columns.Length==1||columns[1]=="asc");
			}
			// Depth 0 is passed, together with the raw order string, to the listing call.
			int depth=0;
			_readTop1=LordaTor.IOUtility.Directory.ReadTop(_readTop1PhysicalRootPath
			,_readTop1Path
			,enableListFile
			,enableListDirectory
			,enableListEmptyDirectory
			,containsPath
			,containsName
			,extensions
			,filterCreationBeginTime
			,filterCreationEndTime
			,filterModifyBeginTime
			,filterModifyEndTime
			,filterLastAccessBeginTime
			,filterLastAccessEndTime
			,filterMinLength
			,filterMaxLength
			,_readTop1Order
			,depth);
			return (_readTop1!=null);
		}
		private string HtmlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_dataRow6["BoardName"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		private string UrlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_readTop1ParentPath);
			return HttpUtility.UrlEncode(url.ToString());
		}
		/// <summary>
		/// Shows the configured quota in MB and the room left, computed from the size of the folder
		/// now being viewed.
		/// </summary>
		private void DataRow7(StringBuilder result)
		{
			_dataRow7=LordaTor.TieBa.BLL.Utility.GetSetting();
if(_dataRow7!=null)
{
result.Append("总容量");
			result.Append(_dataRow7["BoardUploadSize"].ToString());
			result.Append("M&nbsp;/&nbsp;剩余容量");
			result.Append(GetSize(System.Convert.ToDouble(_dataRow7["BoardUploadSize"]),_readTop1PhysicalPath));
			result.Append("M");
			_dataRow7=null;
}
		}
		/// <summary>
		/// Renders the row at _readTop1Rows1RowIndex. Folders become links that reload this page at
		/// that path, and the folder named "icon" is skipped; files get an icon chosen by extension
		/// plus a name link that calls F.
		/// </summary>
		private void ReadTop1Rows1Row1(StringBuilder result)
		{
result.Append("\r\n");
if(!(bool)_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"]
&&_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()!="icon")
{
result.Append("\r\n<div>\r\n<div class=\"box\">\r\n<a href=\"");
				result.Append(_pathUrl);
				result.Append("=");
				result.Append(UrlEncode2());
				result.Append("\" target=\"_self\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;\"><img src=\"images/dir.gif\"/></a>\r\n</div>\r\n<span><a href=\"");
				result.Append(_pathUrl);
				result.Append("=");
				result.Append(UrlEncode3());
				result.Append("\" target=\"_self\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;\">");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("</a></span>\r\n</div>\r\n");
}
result.Append("\r\n");
if((bool)_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"])
{
result.Append("\r\n<div>\r\n<div class=\"box\">\r\n");
_choose2IsBreak=false;
				result.Append("\r\n");
				if(!_choose2IsBreak)
				{
					// Extensions are compared case-sensitively with lower-case values, so ".JPG"
					// falls through to the generic icon.
					if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".gif"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".jpg"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".jpeg"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".bmp"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".png")
					{
_choose2IsBreak=true;
				result.Append("\r\n<a href=\"");
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
				result.Append("\" target=\"_blank\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\"><img src=\"");
				// The preview image is read from the "icon" subfolder of the current folder under
				// the same file name, which is why folder rows named "icon" are not listed.
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1Path));
				result.Append("icon/");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("\"/></a>\r\n");
					}
				}
				result.Append("\r\n");
				if(!_choose2IsBreak)
				{
					if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".swf"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".asf"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".wmv"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".mpeg"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".wma"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".mp3")
					{
_choose2IsBreak=true;
				result.Append("\r\n<a href=\"");
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
				result.Append("\" target=\"_blank\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\"><img src=\"images/media.gif\"/></a>\r\n");
					}
				}
				result.Append("\r\n");
				if(!_choose2IsBreak)
				{
					if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".zip"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".rar")
					{
_choose2IsBreak=true;
				result.Append("\r\n<a href=\"");
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
				result.Append("\" target=\"_blank\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\"><img src=\"images/zip.gif\"/></a>\r\n");
					}
				}
				result.Append("\r\n");
				if(!_choose2IsBreak)
				{
					if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".shtml"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".html"
					||_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".htm")
					{
_choose2IsBreak=true;
				result.Append("\r\n<a href=\"");
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
				result.Append("\" target=\"_blank\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\"><img src=\"images/html.gif\"/></a>\r\n");
					}
				}
				result.Append("\r\n");
				if(!_choose2IsBreak&&_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()==".txt")
				{
_choose2IsBreak=true;
				result.Append("\r\n<a href=\"");
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
				result.Append("\" target=\"_blank\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\"><img src=\"images/txt.gif\"/></a>\r\n");
				}
				result.Append("\r\n");
				if(!_choose2IsBreak)
				{
				result.Append("\r\n<a href=\"");
				result.Append(_readTop1RootPath);
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
				result.Append("\" target=\"_blank\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\"><img src=\"images/file.gif\"/></a>\r\n");
				}
				result.Append("\r\n");
result.Append("\r\n</div>\r\n<span><a href=\"#\" title=\"");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("&#13;创建时间:");
				result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
				result.Append("&#13;大小:");
				result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
				result.Append("\" onclick=\"F('");
				// Backslashes and single quotes are escaped for the single-quoted JavaScript
				// string, and the result is then HTML-encoded for the attribute.
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString().Replace("\\","\\\\").Replace("'","\\'")));
				result.Append("');return false;\">");
				result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
				result.Append("</a></span>\r\n</div>\r\n");
}
result.Append("\r\n");
		}
		private string UrlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
			return HttpUtility.UrlEncode(url.ToString());
		}
		private string UrlEncode3()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
			return HttpUtility.UrlEncode(url.ToString());
		}
		private string HtmlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_dataRow6["BoardName"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		private string UrlEncode4()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_readTop1ParentPath);
			return HttpUtility.UrlEncode(url.ToString());
		}
		/// <summary>
		/// Writes the quota text when the listing could not be loaded; the configured size is used
		/// for both figures.
		/// </summary>
		private void DataRow8(StringBuilder result)
		{
			_dataRow8=LordaTor.TieBa.BLL.Utility.GetSetting();
if(_dataRow8!=null)
{
result.Append("总容量");
			result.Append(_dataRow8["BoardUploadSize"].ToString());
			result.Append("M&nbsp;/&nbsp;剩余容量");
			result.Append(_dataRow8["BoardUploadSize"].ToString());
			result.Append("M");
			_dataRow8=null;
}
		}
		/// <summary>
		/// Remaining megabytes: the quota minus the folder's size in bytes divided by 1048576,
		/// rounded to three places. Example: quota 10 and 2621440 bytes used gives 10 - 2.5 = 7.5.
		/// </summary>
		private double GetSize(double allSize,string path)
		{
			return Math.Round(allSize-LordaTor.IOUtility.Directory.GetSize(path,false)/1048576.0,3);
		}
		/// <summary>
		/// Sizes above 1024 bytes are shown in KB rounded to three places, for example 1536 gives
		/// "1.5KB"; exactly 1024 or less stays in bytes.
		/// </summary>
		private string GetLength(long length)
		{
			if(length>1024)
			{
				return Math.Round(length/1024.0,3)+"KB";
			}
			return length+"字节";
		}
	}
}
