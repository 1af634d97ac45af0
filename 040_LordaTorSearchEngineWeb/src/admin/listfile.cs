/*
 * Builds an admin page, as HTML in Result, that lists one folder under the application's "upload"
 * directory, and carries out the add-directory, upload and delete actions posted back to it.
 * Callers fill the public query-string and form fields, then call GenerateActivePage or
 * GenerateStaticPage. Both run Load, which builds the link prefixes, empties Result and then calls
 * Control1, Control2, Control3 and ReadTop1 in that order. Control3 leaves _actionResult and
 * _message behind, and Load later renders them. The DataTable in _readTop1 is shared by the
 * ReadTop1 helpers; ReadTop1 releases it after a successful listing, and Dispose releases it if
 * rendering stops earlier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.SearchEngine.BLL;


namespace LordaTor.SearchEngine.Web.admin
{
    /// <summary>
    /// One instance serves one render. Its public fields are the inputs and must be set before a
    /// Generate method is called. Its private fields are scratch state passed between the render
    /// steps, so the steps must run in the order Load uses.
    /// </summary>
    public class listfile:IDisposable
    {
        /// <summary>
        /// Only "adddirectory", "uploadfile" and "deletefile" trigger work in Control3. A null
        /// value or any other value just renders the listing.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// Folder relative to the upload directory, written with '/' separators; null, empty or "/"
        /// all mean the upload root. Control3 resolves it through GetUploadPhysicalPath, and
        /// BeginReadTop1 normalises it for the listing.
        /// </summary>
        public string QueryStringpath;
        /// <summary>
        /// Passed to Directory.ReadTop as its extension filter. It also picks the upload whitelist:
        /// null gives the broad list, a value starting with ".gif" gives images only, and anything
        /// else gives swf only.
        /// </summary>
        public string QueryStringextensions;
        /// <summary>
        /// Sort text such as "name desc". BeginReadTop1 passes the whole decoded value to ReadTop,
        /// but it parses only the first comma-separated part to mark the active sort link.
        /// </summary>
        public string QueryStringreadtop1order;
        /// <summary>
        /// Joined with commas and handed to AddDirectory as the new directory name or names.
        /// </summary>
        public string[] Formdirectoryname;
        /// <summary>
        /// Only whether Text.Join of this array returns null is tested. A non-null result sets the
        /// keep-original-name flag for uploads and re-renders the checkbox as checked.
        /// </summary>
        public string[] Formoriginalname;
        /// <summary>
        /// Values of the ticked checkboxes, handed to DeleteFile. Directory entries carry a
        /// trailing '/' because ReadTop1Rows1Row1 writes them that way.
        /// </summary>
        public string[] Formname;

        /// <summary>
        /// Virtual application path, used to build browser links into upload/.
        /// </summary>
        private string _applicationPath;
        /// <summary>
        /// Physical application path. The code appends "upload\\" and "application.config" to it
        /// directly, so it is expected to end with a separator.
        /// </summary>
        private string _physicalApplicationPath;
        /// <summary>
        /// Prefix placed before "listfile.ashx?" in the links built by GetBaseUrl.
        /// </summary>
        private string _directoryPath;
        /// <summary>
        /// Set by the Generate methods. It decides whether GetUrl builds static file names or
        /// query-string links.
        /// </summary>
        private bool _isStaticMode;
        /// <summary>
        /// Suffix that GetUrl appends to static file names, such as ".html".
        /// </summary>
        private string _generateFileExtension;
        /// <summary>
        /// Link prefix without the current path parameter; ReadTop1 appends "=" and the encoded
        /// target folder to it.
        /// </summary>
        private string _pathUrl;
        /// <summary>
        /// Link prefix ending in "_action"; the toolbar script appends "=adddirectory",
        /// "=uploadfile" or "=deletefile" to it.
        /// </summary>
        private string __actionUrl;
        /// <summary>
        /// Link to this page with all current parameters. Control2 uses it, with the trailing '?'
        /// or '&amp;' trimmed, as the back URL for the login redirect.
        /// </summary>
        private string _Url;
        /// <summary>
        /// Output buffer returned by both Generate methods. Load empties it first, so every call
        /// returns this same builder holding only the latest render.
        /// </summary>
        public StringBuilder Result = new StringBuilder(18785);
        /// <summary>
        /// Result of Directory.ReadTop. ReadTop1Rows1Row1 reads these columns from each row:
        /// isfile, name, path, extension, creationtime and length.
        /// </summary>
        private DataTable _readTop1;
        /// <summary>
        /// Virtual "upload/" root, prefixed to each row's path in file links.
        /// </summary>
        private string _readTop1RootPath;
        private string _readTop1PhysicalRootPath;
        /// <summary>
        /// Normalised relative folder: either empty for the root, or ending in '/'. Example: "a/b"
        /// becomes "a/b/".
        /// </summary>
        private string _readTop1Path;
        private string _readTop1PhysicalPath;
        /// <summary>
        /// Parent of _readTop1Path, also ending in '/' or empty. It stays unset when the root is
        /// shown, which is fine because the parent link only renders when _readTop1Path is
        /// non-empty.
        /// </summary>
        private string _readTop1ParentPath;
        private string _readTop1PhysicalParentPath;
        private string _readTop1Order;
        /// <summary>
        /// Lower-cased column of the first sort term. It stays null when no order is given, so
        /// every sort link then renders as inactive.
        /// </summary>
        private string _readTop1OrderColumnName;
        /// <summary>
        /// True when the first sort term has no direction word or has exactly "asc".
        /// </summary>
        private bool _readTop1OrderIsAsc;
        /// <summary>
        /// Row cursor shared by the ReadTop1 loop, ReadTop1Rows1Row1, UrlEncode2 and UrlEncode3;
        /// all of them read the row it points at.
        /// </summary>
        private int _readTop1Rows1RowIndex;
        /// <summary>
        /// These flags turn a chain of if statements into a first-match choice: once a branch sets
        /// its flag, the later branches are skipped.
        /// </summary>
        private bool _choose1IsBreak;
        private bool _choose2IsBreak;
        private bool _choose3IsBreak;
        /// <summary>
        /// Outcome of the Control3 action. Load prints _message inline when this is true and in a
        /// script dialog when it is false.
        /// </summary>
        private bool _actionResult;
        private string _message;

        /// <summary>
        /// Only stores the three paths; all other work happens in Load.
        /// </summary>
        public listfile(string applicationPath,string physicalApplicationPath,string directoryPath)
        {
            _applicationPath = applicationPath;
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        /// <summary>
        /// Finalizer path; it only drops the DataTable if it is still held.
        /// </summary>
        ~listfile()
        {
            Dispose(false);
        }

        /// <summary>
        /// Nulls _readTop1 after disposing it, so a second call, or a call after ReadTop1 has
        /// already released the table, does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_readTop1 != null)
            {
                _readTop1.Dispose();
                _readTop1 = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Renders with query-string links to listfile.ashx.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>
        /// fileName comes from GetUrl after Load has run. Example: path "a/", no other parameters,
        /// extension ".html" gives "listfilepatha%2f.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }
        private void Load()
        {

            // With path "img" and nothing else, this gives
            // "{_directoryPath}listfile.ashx?path=img&". With no parameters it ends in "?".
            _Url=GetBaseUrl(null);
            // GetBaseUrl has no "_action" parameter to drop, so this is _Url followed by
            // "_action", for example "...?path=img&_action".
            __actionUrl=GetBaseUrl("_action")+"_action";
            // Leaves out the current path so a new one can be appended. Example: with extensions
            // ".gif" this is "...?extensions=.gif&path".
            _pathUrl=GetBaseUrl("path")+"path";
        StringBuilder result = Result;
        // Clearing the buffer first keeps a second render on the same instance from appending to
        // the previous page.
        if (result.Length > 0) { result.Remove(0, result.Length); };
        // Order matters here. Control1 caches the server URLs and keys that Control2 reads.
        // Control2 may redirect before any action runs. Control3 changes the folder before
        // ReadTop1 lists it, so the listing shows the result of the action.
        Control1(result);
        result.Append("\r\n");
        Control2(result);
        result.Append("\r\n");
        Control3(result);
        // The form is multipart so the upload action can receive the posted file through
        // Request.Files.
        result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"../js/upload.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n<form name=\"list\" method=\"post\" enctype=\"multipart/form-data\">\r\n<div class=\"dataview\">\r\n");
        ReadTop1(result);
        result.Append("\r\n</div>\r\n</form>\r\n<div id=\"message\">\r\n");
        // A successful action's message goes inside the #message div. A failed action's message is
        // JavaScript-encoded and shown through ShowMessageDialog after the closing html tag.
        if(_actionResult&&!string.IsNullOrEmpty(_message)){
        result.Append("\r\n提示:");
        result.Append(_message);
        result.Append("\r\n");
        }
        result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
        if(!_actionResult&&!string.IsNullOrEmpty(_message)){
        result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
        result.Append(HttpUtility.JavaScriptStringEncode(_message));
        result.Append("\");</script>\r\n");
        }
        result.Append("\r\n\r\n");
        }
        /// <summary>
        /// Builds a link prefix that carries every current parameter except key, in the order path,
        /// extensions, readtop1order. Example: path "a/", extensions ".gif" and key "path" give
        /// "{dir}listfile.ashx?extensions=.gif&amp;".
        /// </summary>
        private string GetBaseUrl(string key){
            string url = _directoryPath + "listfile.ashx?";
            bool isFirst = true;
            if (key != "path" && (!string.IsNullOrEmpty(QueryStringpath)))
            {
                isFirst = false;
                url += "path=" + HttpUtility.UrlEncode(QueryStringpath);
            }
            if (key != "extensions" && (!string.IsNullOrEmpty(QueryStringextensions)))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url += "extensions=" + HttpUtility.UrlEncode(QueryStringextensions);
                }
                else
                {
                    url += "&extensions=" + HttpUtility.UrlEncode(QueryStringextensions);
                }
            }
            if (key != "readtop1order" && (!string.IsNullOrEmpty(QueryStringreadtop1order)))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url += "readtop1order=" + HttpUtility.UrlEncode(QueryStringreadtop1order);
                }
                else
                {
                    url += "&readtop1order=" + HttpUtility.UrlEncode(QueryStringreadtop1order);
                }
            }
            // The trailing '&' lets callers append "name=value" directly. With no parameters the
            // prefix ends in "?", which serves the same purpose.
            if (!isFirst)
            {
                url += "&";
            }
            return url;
        }
        /// <summary>
        /// Returns a link to this page where key takes value and the other parameters keep their
        /// current values. Static mode joins each name and encoded value with no separators and
        /// adds _generateFileExtension. Active mode builds a relative query string without
        /// _directoryPath. Example, active mode, path "a/", key readtop1order, value "name desc":
        /// "listfile.ashx?path=a%2f&amp;readtop1order=name+desc".
        /// </summary>
        private string GetUrl(string key,string value)
        {
            if (_isStaticMode)
            {
                string url = "listfile";
                if (key == "path")
                {
                    url += "path" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringpath))
                {
                    url += "path" + HttpUtility.UrlEncode(QueryStringpath);
                }
                if (key == "extensions")
                {
                    url += "extensions" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringextensions))
                {
                    url += "extensions" + HttpUtility.UrlEncode(QueryStringextensions);
                }
                if (key == "readtop1order")
                {
                    url += "readtop1order" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringreadtop1order))
                {
                    url += "readtop1order" + HttpUtility.UrlEncode(QueryStringreadtop1order);
                }
                url += _generateFileExtension;
                return url;
            }

            // Same parameter order as static mode; isFirst decides whether each parameter needs a
            // leading '&'.
            string activeUrl = "listfile.ashx?";
            bool isFirst = true;
            if (key == "path")
            {
                isFirst = false;
                activeUrl += "path=" + HttpUtility.UrlEncode(value);
            }
            else if (!string.IsNullOrEmpty(QueryStringpath))
            {
                isFirst = false;
                activeUrl += "path=" + HttpUtility.UrlEncode(QueryStringpath);
            }
            if (key == "extensions")
            {
                if (isFirst)
                {
                    isFirst = false;
                    activeUrl += "extensions=" + HttpUtility.UrlEncode(value);
                }
                else
                {
                    activeUrl += "&extensions=" + HttpUtility.UrlEncode(value);
                }
            }
            else if (!string.IsNullOrEmpty(QueryStringextensions))
            {
                if (isFirst)
                {
                    isFirst = false;
                    activeUrl += "extensions=" + HttpUtility.UrlEncode(QueryStringextensions);
                }
                else
                {
                    activeUrl += "&extensions=" + HttpUtility.UrlEncode(QueryStringextensions);
                }
            }
            if (key == "readtop1order")
            {
                if (isFirst)
                {
                    isFirst = false;
                    activeUrl += "readtop1order=" + HttpUtility.UrlEncode(value);
                }
                else
                {
                    activeUrl += "&readtop1order=" + HttpUtility.UrlEncode(value);
                }
            }
            else if (!string.IsNullOrEmpty(QueryStringreadtop1order))
            {
                if (isFirst)
                {
                    isFirst = false;
                    activeUrl += "readtop1order=" + HttpUtility.UrlEncode(QueryStringreadtop1order);
                }
                else
                {
                    activeUrl += "&readtop1order=" + HttpUtility.UrlEncode(QueryStringreadtop1order);
                }
            }
            return activeUrl;
        }
        /// <summary>
        /// Resolves the service URLs, keys and vectors from application.config and caches them in
        /// application state. Each group has its own null check, so values already cached are not
        /// re-read. Only searchengineadminurl is rewritten on every pass of the outer block.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if(CurrentContext.GetApplication("htiebaadminurl")==null)
        {
            {
            string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
            if(url.IndexOf('?')>-1)
{
url=url.Substring(0,url.IndexOf('?'));
}
url=url.Substring(0,url.LastIndexOf('/')+1);
// Read before the inner checks, so the file is loaded on every pass of this block even when every
// entry is already cached.
XmlDocument configXmlDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
// The nextclienturl entry guards the whole adminserver group. serverurl, key and vector are loaded
// only if adminserverurl is also missing.
if(CurrentContext.GetApplication("adminservernextclienturl")==null)
              {
if(CurrentContext.GetApplication("adminserverurl")==null)
            {
string serverurl;
serverurl=configXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(serverurl=="")
{
serverurl=url+"../";
}
else if(serverurl[0]=='/')
{

// Strips the scheme and then keeps everything up to the first '/'. This relies on url ending in
// '/', which the trimming above guarantees.
string host=url.Substring(url.IndexOf("://")+3);
serverurl= url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/'))+serverurl;
}
else if(serverurl.IndexOf("://")<0)
{
serverurl=url+"../"+serverurl;
}

// Key and vector are cached together with the URL; Control2 uses them to decrypt and encrypt the
// account cookie data.
System.Web.HttpContext.Current.Application["adminserverurl"]=serverurl;
System.Web.HttpContext.Current.Application["adminserverkey"]=configXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
System.Web.HttpContext.Current.Application["adminservervector"]=configXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}

 System.Web.HttpContext.Current.Application["adminservernextclienturl"] =configXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
// Same resolution rules and caching as the adminserver group, applied to the userserver element.
if(CurrentContext.GetApplication("userservernextclienturl")==null)
              {
if(CurrentContext.GetApplication("userserverurl")==null)
            {
string serverurl;
serverurl=configXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(serverurl=="")
{
serverurl=url+"../";
}
else if(serverurl[0]=='/')
{

string host=url.Substring(url.IndexOf("://")+3);
serverurl= url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/'))+serverurl;
}
else if(serverurl.IndexOf("://")<0)
{
serverurl=url+"../"+serverurl;
}

System.Web.HttpContext.Current.Application["userserverurl"]=serverurl;
System.Web.HttpContext.Current.Application["userserverkey"]=configXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
System.Web.HttpContext.Current.Application["userservervector"]=configXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}

 System.Web.HttpContext.Current.Application["userservernextclienturl"] =configXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
// The advertisement server caches only its URL, with the same resolution rules.
if(CurrentContext.GetApplication("advertisementserverurl")==null)
              {
string serverurl;
serverurl=configXmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
if(serverurl=="")
{
serverurl=url+"../";
}
else if(serverurl[0]=='/')
{

string host=url.Substring(url.IndexOf("://")+3);
serverurl= url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/'))+serverurl;
}
else if(serverurl.IndexOf("://")<0)
{
serverurl=url+"../"+serverurl;
}

System.Web.HttpContext.Current.Application["advertisementserverurl"]=serverurl;
}
            if(CurrentContext.GetApplication("searchengineurl")==null)
              {
          System.Web.HttpContext.Current.Application["searchengineurl"] = url+"../";
            }
            // Control2 prefixes its login back URL with this value.
            System.Web.HttpContext.Current.Application["searchengineadminurl"]=url;
            }
        }
        }
        /// <summary>
        /// Runs only when the session has no admin account id. If the account cookie exists, its
        /// data is decrypted, re-encrypted with the current time appended, and sent to the admin
        /// server's relogin action. A reply of "id,name" fills the session. An empty reply, or any
        /// exception, clears the cookie and redirects to the login page. With no cookie at all, the
        /// redirect happens directly.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if(CurrentContext.GetSession("adminserveraccountid")==null)
                {
                if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
                {
try
{
String data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));

// Appends a comma and the current local time to the decrypted data before re-encrypting it with
// the cached key and vector.
String sendData=Security.AESEncrypt(data+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
String reply=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+sendData, 10000, Encoding.UTF8);

// Any non-empty reply is taken as success; an empty string is the failure signal.
if(reply!="")
{
// A reply whose first field is not an integer throws here and falls into the catch block, which
// clears the cookie and redirects just like an empty reply.
System.Web.HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reply.Split(',')[0]);
// The name is everything after the first comma, so names that contain commas are kept whole.
System.Web.HttpContext.Current.Session["adminserveraccountname"]=reply.Substring(reply.IndexOf(',') + 1);
}
else
{
// Drops any pending cookie from the response and adds an "adminserveraccount" cookie with no data
// value in its place.
System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] splitHost=System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries );
HttpCookie cookie=new HttpCookie("adminserveraccount");
// For a DNS host with at least two labels, the domain becomes the last two labels, for example
// "x.a.b" becomes ".a.b". IP addresses and single-label hosts get an empty domain.
cookie.Domain=System.Web.HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&splitHost.Length>1?"."+splitHost[splitHost.Length-2]+"."+splitHost[splitHost.Length-1]:"";
cookie.Path="/";
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
// Trims the trailing '?' and then '&' from _raw link_. Example: "listfile.ashx?path=a&" becomes
// "listfile.ashx?path=a".
string url=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
// The one-argument Response.Redirect ends the response, so the rest of Load does not run for this
// request.
System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+url));
}
}
catch
{
System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] splitHost=System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries );
HttpCookie cookie=new HttpCookie("adminserveraccount");
cookie.Domain=System.Web.HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&splitHost.Length>1?"."+splitHost[splitHost.Length-2]+"."+splitHost[splitHost.Length-1]:"";
cookie.Path="/";
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
string url=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+url));
}
                    }
else
{
// No cookie: redirect to the login page straight away, with the same back URL.
string url=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+url));
}
            }
        }
        /// <summary>
        /// Each action resolves its target through GetUploadPhysicalPath. A null result records the
        /// failure "路径无效" without calling the action. The break inside each inner block leaves the
        /// whole switch.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");
            if (QueryString_action != null)
            switch(QueryString_action)
{
case "adddirectory":
{
// The target is the current folder; the posted directory names are joined with commas.
string directoryPath = GetUploadPhysicalPath();
if (directoryPath == null)
{
    _actionResult = false;
    _message = "路径无效";
    break;
}
_actionResult= LordaTor.SearchEngine.BLL.Action.AddDirectory(ref _message, directoryPath, Text.Join(Formdirectoryname, ","));
};
break;
case "uploadfile":
{
string fileName = null;
// Only the first posted file is read. Its name is URL-decoded and cut after the last backslash, so
// "C:\\x\\a.png" becomes "a.png". An empty name is passed on as null.
if (!string.IsNullOrEmpty(HttpContext.Current.Request.Files[0].FileName))
{
    string fileNameAndPath = HttpUtility.UrlDecode(HttpContext.Current.Request.Files[0].FileName);
    fileName = fileNameAndPath.Substring(fileNameAndPath.LastIndexOf("\\") + 1);
}
string uploadPath = GetUploadPhysicalPath();
if (uploadPath == null)
{
    _actionResult = false;
    _message = "路径无效";
    break;
}
// The keep-original-name flag is true whenever Text.Join of the originalname field returns
// non-null.
_actionResult= LordaTor.SearchEngine.BLL.Action.UploadFile(ref _message, uploadPath, fileName, (Text.Join(Formoriginalname, ","))!=null, false, HttpContext.Current.Request.Files[0].InputStream);
};
break;
case "deletefile":
{
string deletePath = GetUploadPhysicalPath();
if (deletePath == null)
{
    _actionResult = false;
    _message = "路径无效";
    break;
}
// The ticked names are passed unjoined. Directory entries end with '/'.
_actionResult= LordaTor.SearchEngine.BLL.Action.DeleteFile(ref _message, deletePath, Formname);
};
break;
default:
break;
}
        }
        /// <summary>
        /// Has two branches. When BeginReadTop1 gets a table, it renders the F() picker script, the
        /// header, the sort links, one tile per row and the full toolbar, then releases the table.
        /// When there is no table, it renders the same header and sort links with an empty main
        /// area, and a toolbar without the delete button.
        /// </summary>
        private void ReadTop1(StringBuilder result)
        {
            if (BeginReadTop1())
            {
            // F passes a file's path, prefixed with "upload/", to FileSelected in the parent
            // window, so the page can act as a file picker inside a frame.
            result.Append("\r\n<script>\r\nfunction F(path){parent.FileSelected(\"upload/\"+path);}\r\n</script>\r\n<h2 id=\"title\">/");
            result.Append(HttpUtility.HtmlEncode(_readTop1Path));
            result.Append("</h2><hr/>\r\n");
            // The parent link is shown only below the root. It points at _pathUrl with the parent
            // path as its value.
            if (!string.IsNullOrEmpty(_readTop1Path))
            {
            result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
            result.Append(_pathUrl);
            result.Append("=");
            result.Append(UrlEncode1());
            result.Append("\">[上一级]</A></div>\r\n");
            }
            result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
            // For each column there are three cases. Active ascending shows ▲ and links to "col
            // desc". Active descending shows ▼ and links to the bare column, which parses as
            // ascending. Inactive links to "col asc". Example: order "name" marks name ascending,
            // and its link sorts by "name desc".
            if (_readTop1OrderColumnName == "name" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "name desc"));
            result.Append("\">名称▲</a>");
            }
            if (_readTop1OrderColumnName == "name" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "name"));
            result.Append("\">名称▼</a>");
            }
            if (_readTop1OrderColumnName != "name")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "name asc"));
            result.Append("\">名称</a>");
            }
            result.Append("\r\n&nbsp;");
            if (_readTop1OrderColumnName == "extension" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "extension desc"));
            result.Append("\">类型▲</a>");
            }
            if (_readTop1OrderColumnName == "extension" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "extension"));
            result.Append("\">类型▼</a>");
            }
            if (_readTop1OrderColumnName != "extension")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "extension asc"));
            result.Append("\">类型</a>");
            }
            result.Append("\r\n&nbsp;");
            if (_readTop1OrderColumnName == "creationtime" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "creationtime desc"));
            result.Append("\">创建时间▲</a>");
            }
            if (_readTop1OrderColumnName == "creationtime" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "creationtime"));
            result.Append("\">创建时间▼</a>");
            }
            if (_readTop1OrderColumnName != "creationtime")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "creationtime asc"));
            result.Append("\">创建时间</a>");
            }
            result.Append("\r\n&nbsp;");
            if (_readTop1OrderColumnName == "length" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "length desc"));
            result.Append("\">大小▲</a>");
            }
            if (_readTop1OrderColumnName == "length" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "length"));
            result.Append("\">大小▼</a>");
            }
            if (_readTop1OrderColumnName != "length")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "length asc"));
            result.Append("\">大小</a>");
            }
            result.Append("\r\n&nbsp;&nbsp;&nbsp;&nbsp;\r\n</div>\r\n<div class=\"main\">\r\n");
            // Resets the shared cursor; ReadTop1Rows1Row1 renders the row at
            // _readTop1Rows1RowIndex.
            _readTop1Rows1RowIndex=0;
            while(_readTop1.Rows.Count>_readTop1Rows1RowIndex)
            {
           ReadTop1Rows1Row1(result);
            _readTop1Rows1RowIndex++;
            }
            result.Append("\r\n</div>\r\n<div class=\"toolbar\">\r\n<input name=\"directoryname\" size=\"15\"/><button type=\"button\" onclick=\"if(CheckAddDirectory()){document.list.action='");
            result.Append(__actionUrl);
            result.Append("=adddirectory';document.list.submit();}\">新建目录</button>\r\n");
            // The null test comes first, so StartsWith is only reached when extensions has a
            // value.
            _choose2IsBreak=false;
            if (!_choose2IsBreak && QueryStringextensions==null)
            {
            _choose2IsBreak = true;
            result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"25\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png,swf,zip,rar,shtml,html,htm,txt');\"/>");
            }
            if (!_choose2IsBreak && QueryStringextensions.StartsWith(".gif"))
            {
            _choose2IsBreak = true;
            result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"25\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png');\"/>");
            }
            if (!_choose2IsBreak)
            {
            result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"25\" onChange=\"CheckUpload('file','swf');\"/>");
            }
            // The upload button is rendered disabled.
            result.Append("<button type=\"button\" id=\"upload\" disabled=\"disabled\" onclick=\"document.list.action='");
            result.Append(__actionUrl);
            result.Append("=uploadfile';document.list.submit();\">上传</button>");
            // Re-checks the keep-original-name box when it was posted, so the choice survives the
            // round trip.
            if ((Text.Join(Formoriginalname, ","))==null)
            {
            result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
            }
            if ((Text.Join(Formoriginalname, ","))!=null)
            {
            result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\"/>");
            }
            result.Append("<label for=\"originalname\">上传文件保持原名</label>\r\n&nbsp;<button type=\"button\" onclick=\"document.list.action='");
            result.Append(__actionUrl);
            result.Append("=deletefile';FormActionConfirm('删除');\">删除</button>\r\n</div>\r\n");
            result.Append("\r\n");
            // Released here, right after the rows are rendered. Nulling the field makes the later
            // Dispose call a no-op.
            _readTop1.Dispose();
            _readTop1=null;
            return;
            }
            // Reached when Directory.ReadTop returned null.
            result.Append("\r\n<h2 id=\"title\">/");
            result.Append(HttpUtility.HtmlEncode(_readTop1Path));
            result.Append("</h2><hr/>\r\n");
            if (!string.IsNullOrEmpty(_readTop1Path))
            {
            result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
            result.Append(_pathUrl);
            result.Append("=");
            result.Append(UrlEncode4());
            result.Append("\">[上一级]</A></div>\r\n");
            }
            result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
            if (_readTop1OrderColumnName == "name" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "name desc"));
            result.Append("\">名称▲</a>");
            }
            if (_readTop1OrderColumnName == "name" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "name"));
            result.Append("\">名称▼</a>");
            }
            if (_readTop1OrderColumnName != "name")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "name asc"));
            result.Append("\">名称</a>");
            }
            result.Append("\r\n&nbsp;");
            if (_readTop1OrderColumnName == "extension" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "extension desc"));
            result.Append("\">类型▲</a>");
            }
            if (_readTop1OrderColumnName == "extension" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "extension"));
            result.Append("\">类型▼</a>");
            }
            if (_readTop1OrderColumnName != "extension")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "extension asc"));
            result.Append("\">类型</a>");
            }
            result.Append("\r\n&nbsp;");
            if (_readTop1OrderColumnName == "creationtime" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "creationtime desc"));
            result.Append("\">创建时间▲</a>");
            }
            if (_readTop1OrderColumnName == "creationtime" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "creationtime"));
            result.Append("\">创建时间▼</a>");
            }
            if (_readTop1OrderColumnName != "creationtime")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "creationtime asc"));
            result.Append("\">创建时间</a>");
            }
            result.Append("\r\n&nbsp;");
            if (_readTop1OrderColumnName == "length" && _readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "length desc"));
            result.Append("\">大小▲</a>");
            }
            if (_readTop1OrderColumnName == "length" && !_readTop1OrderIsAsc)
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "length"));
            result.Append("\">大小▼</a>");
            }
            if (_readTop1OrderColumnName != "length")
            {
            result.Append("<a href=\"");
            result.Append(GetUrl("readtop1order", "length asc"));
            result.Append("\">大小</a>");
            }
            // The main area is empty and there is no F() script, because there are no rows to
            // pick.
            result.Append("\r\n&nbsp;&nbsp;&nbsp;&nbsp;\r\n</div>\r\n<div class=\"main\"></div>\r\n<div class=\"toolbar\">\r\n<input name=\"directoryname\" size=\"15\"/><button type=\"button\" onclick=\"if(CheckAddDirectory()){document.list.action='");
            result.Append(__actionUrl);
            result.Append("=adddirectory';document.list.submit();}\">新建目录</button>\r\n");
            _choose3IsBreak=false;
            if (!_choose3IsBreak && QueryStringextensions==null)
            {
            _choose3IsBreak = true;
            result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"25\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png,swf,zip,rar,shtml,html,htm,txt');\"/>");
            }
            if (!_choose3IsBreak && QueryStringextensions.StartsWith(".gif"))
            {
            _choose3IsBreak = true;
            result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"25\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png');\"/>");
            }
            if (!_choose3IsBreak)
            {
            result.Append("<input type=\"file\" id=\"file\" name=\"file\" size=\"25\" onChange=\"CheckUpload('file','swf');\"/>");
            }
            result.Append("<button type=\"button\" id=\"upload\" disabled=\"disabled\" onclick=\"document.list.action='");
            result.Append(__actionUrl);
            result.Append("=uploadfile';document.list.submit();\">上传</button>");
            if ((Text.Join(Formoriginalname, ","))==null)
            {
            result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
            }
            if ((Text.Join(Formoriginalname, ","))!=null)
            {
            result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\"/>");
            }
            // This toolbar ends without the delete button.
            result.Append("<label for=\"originalname\">上传文件保持原名</label>\r\n</div>\r\n");
        }
        private string GetUploadPhysicalPath()
        {
            string root = _physicalApplicationPath + "upload\\";
            // An empty path yields the root itself, because concatenating null adds nothing.
            string path = root + (string.IsNullOrEmpty(QueryStringpath) ? null : QueryStringpath.Replace("/", "\\"));
            try
            {
                string fullRoot = System.IO.Path.GetFullPath(root);
                if (!fullRoot.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    fullRoot += System.IO.Path.DirectorySeparatorChar;
                }
                string fullPath = System.IO.Path.GetFullPath(path);
                if (!fullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    fullPath += System.IO.Path.DirectorySeparatorChar;
                }
                if (!fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return path;
        }
        /// <summary>
        /// Normalises the requested folder, works out its parent, parses the sort order and asks
        /// Directory.ReadTop for the listing. It returns whether a table came back. Example: "a/b"
        /// gives path "a/b/" and parent "a/"; "a/" gives parent "".
        /// </summary>
        private bool BeginReadTop1()
        {
            _readTop1RootPath=_applicationPath+"upload/";
            _readTop1PhysicalRootPath = _physicalApplicationPath + "upload\\";
            _readTop1Path = QueryStringpath;
            if (!string.IsNullOrEmpty(_readTop1Path))
            {
            _readTop1Path = _readTop1Path.Trim();
            if(_readTop1Path == "/")
            {
            _readTop1Path = "";
            }
            }
            if (string.IsNullOrEmpty(_readTop1Path))
            {
            _readTop1PhysicalPath = _readTop1PhysicalRootPath;
            }
            else
            {
            // A trailing slash is trimmed before looking for the parent; otherwise the slash is
            // added to the path instead.
            if (_readTop1Path[_readTop1Path.Length - 1] == '/')
            {
                _readTop1ParentPath = _readTop1Path.TrimEnd(new char[]{'/'});
            }
            else
            {
                _readTop1ParentPath = _readTop1Path;
                _readTop1Path = _readTop1Path + '/';
            }
            // Keeps everything up to and including the last '/', so the parent always ends in '/'
            // or is empty.
            if (_readTop1ParentPath.Contains("/"))
            {
                _readTop1ParentPath = _readTop1ParentPath.Substring(0, _readTop1ParentPath.LastIndexOf('/') + 1);
            }
            else
            {
                _readTop1ParentPath = "";
            }
            // Physical paths mirror the relative ones, with '/' turned into '\\'.
            _readTop1PhysicalPath = _readTop1PhysicalRootPath + _readTop1Path.Replace("/", "\\");
            _readTop1PhysicalParentPath = _readTop1PhysicalRootPath + _readTop1ParentPath.Replace("/", "\\");
            }
            // These options are fixed for every request; only the extension filter and the sort
            // order come from the query string.
            bool isReadFile = false;
            bool isReadDirectory = true;
            bool isProcessPhysicalPath = true;
            string includeExtension = "";
            string excludeExtension = "";
            string extension = QueryStringextensions;
            DateTime? minCreationTime = null;
            DateTime? maxCreationTime = null;
            DateTime? minModificationTime = null;
            DateTime? maxModificationTime = null;
            int? minLength = null;
            int? maxLength = null;
            int pageCount = 0;
            int pageSize = 0;
            _readTop1Order = "";
            if (QueryStringreadtop1order!=null)
            {
            _readTop1Order = QueryStringreadtop1order;
            // Decoded here once more, so an order sent as "name%20desc" becomes "name desc".
            _readTop1Order = HttpUtility.UrlDecode(_readTop1Order);
            }
            if(!string.IsNullOrEmpty(_readTop1Order))
            {
                // Only the first comma-separated term is parsed. Its column is lower-cased, but
                // the direction test is case-sensitive: only a missing second word or exactly
                // "asc" counts as ascending, so "name ASC" is treated as descending.
                string[] orders = _readTop1Order.Split(new char[] { ',' })[0].Split(new char[] { ' ' });
                _readTop1OrderColumnName = orders[0].ToLower();
                _readTop1OrderIsAsc = orders.Length == 1 || orders[1] == "asc";
            }
            int count = 0;
            // Length bounds default to 0 when unset; the full order string goes through unparsed.
            _readTop1 =  Directory.ReadTop(_readTop1PhysicalRootPath, _readTop1Path, isReadFile, isReadDirectory, isProcessPhysicalPath, includeExtension, excludeExtension, extension, minCreationTime, maxCreationTime, minModificationTime, maxModificationTime, null, null, minLength ?? 0, maxLength ?? 0, _readTop1Order, pageSize);
            return (!(_readTop1== null));
        }
        /// <summary>
        /// Encodes the parent path for use as the value of the path parameter.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_readTop1ParentPath);
            return(HttpUtility.UrlEncode(builder.ToString()));
        }
        /// <summary>
        /// Renders the row at the shared cursor. Directories, except one named "icon", become
        /// folder tiles that navigate into them. Files become tiles whose icon depends on their
        /// extension, with a name link that calls F. Both kinds of tile carry a checkbox used by
        /// the delete action.
        /// </summary>
        private void ReadTop1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            // The isfile column must hold a boolean, since it is unboxed directly.
            if (!(bool)_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"]&&_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()!="icon")
            {
            result.Append("\r\n<div>\r\n<div class=\"box\">\r\n<a href=\"");
            result.Append(_pathUrl);
            result.Append("=");
            result.Append(UrlEncode2());
            result.Append("\" target=\"_self\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;\"><img src=\"images/dir.gif\"/></a>\r\n</div>\r\n<span><input type=\"checkbox\" name=\"name\" value=\"");
            // The appended '/' marks this checkbox value as a directory for DeleteFile.
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("/\"/><a href=\"");
            result.Append(_pathUrl);
            result.Append("=");
            result.Append(UrlEncode3());
            result.Append("\" target=\"_self\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;\">");
            result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("</a></span>\r\n</div>\r\n");
            }
            result.Append("\r\n");
            if ((bool)_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"])
            {
            result.Append("\r\n<div>\r\n<div class=\"box\">\r\n");
            _choose1IsBreak=false;
            result.Append("\r\n");
            if (!_choose1IsBreak)
            {
            // Extensions are compared exactly as the row stores them; any value not matched by a
            // branch falls through to the generic file icon.
            if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()== ".gif" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".jpg" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".jpeg" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".bmp" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".png")
            {
            _choose1IsBreak = true;
            result.Append("\r\n<a href=\"");
            result.Append(_readTop1RootPath);
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
            result.Append("\" target=\"_blank\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            // The length column must hold an Int64, since it is unboxed as long.
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\"><img src=\"");
            result.Append(_readTop1RootPath);
            // Image thumbnails load from an icon/ subfolder of the current folder under the file's
            // own name, while the link opens the full file from its row path.
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1Path));
            result.Append("icon/");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("\"/></a>\r\n");
            }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak&&_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()== ".swf")
            {
            _choose1IsBreak = true;
            result.Append("\r\n<a href=\"");
            result.Append(_readTop1RootPath);
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
            result.Append("\" target=\"_blank\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\"><img src=\"images/media.gif\"/></a>\r\n");
            }
            result.Append("\r\n");
            if (!_choose1IsBreak)
            {
            if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()== ".zip" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".rar")
            {
            _choose1IsBreak = true;
            result.Append("\r\n<a href=\"");
            result.Append(_readTop1RootPath);
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
            result.Append("\" target=\"_blank\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\"><img src=\"images/zip.gif\"/></a>\r\n");
            }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak)
            {
            if(_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()== ".shtml" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".html" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".htm")
            {
            _choose1IsBreak = true;
            result.Append("\r\n<a href=\"");
            result.Append(_readTop1RootPath);
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
            result.Append("\" target=\"_blank\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\"><img src=\"images/html.gif\"/></a>\r\n");
            }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak&&_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString()== ".txt")
            {
            _choose1IsBreak = true;
            result.Append("\r\n<a href=\"");
            result.Append(_readTop1RootPath);
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
            result.Append("\" target=\"_blank\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\"><img src=\"images/txt.gif\"/></a>\r\n");
            }
            result.Append("\r\n");
            // Fallback for files whose extension matched no earlier branch.
            if (!_choose1IsBreak)
            {
            result.Append("\r\n<a href=\"");
            result.Append(_readTop1RootPath);
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
            result.Append("\" target=\"_blank\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\"><img src=\"images/file.gif\"/></a>\r\n");
            }
            result.Append("\r\n");
            result.Append("\r\n</div>\r\n<span><input type=\"checkbox\" name=\"name\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("\"/><a href=\"#\" title=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("&#13;创建时间:");
            result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
            result.Append("&#13;大小:");
            result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
            result.Append("\" onclick=\"F('");
            // The path is JavaScript-encoded for the quoted string inside F(...) and then
            // attribute-encoded because that call sits inside an HTML attribute.
            result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString())));
            // Returning false keeps the browser from following the "#" link.
            result.Append("');return false;\">");
            result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
            result.Append("</a></span>\r\n</div>\r\n");
            }
            result.Append("\r\n");
        }
        /// <summary>
        /// Encodes the current row's path as the path value for the icon link; UrlEncode3 does the
        /// same for the name link.
        /// </summary>
        private string UrlEncode2()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
            return(HttpUtility.UrlEncode(builder.ToString()));
        }
        private string UrlEncode3()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
            return(HttpUtility.UrlEncode(builder.ToString()));
        }
        private string UrlEncode4()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_readTop1ParentPath);
            return(HttpUtility.UrlEncode(builder.ToString()));
        }
        /// <summary>
        /// Sizes above 1024 bytes are shown in KB rounded to three decimals: 1536 gives "1.5KB" and
        /// 2000 gives "1.953KB". A size of 1024 or less is shown in bytes, for example "1024字节".
        /// </summary>
        private string GetLength(long length)
        {
        if (length > 1024)
{
    return(Math.Round(length / 1024.0, 3) + "KB");
}
return(length+"字节");
        }
    }
}
