/*
 * Renders an admin page with a form for creating a channel under a site, and first carries out any
 * channel action named by the _action query value. Load runs every step in a fixed order: Control1
 * caches server URLs from application.config in application state and remembers the site in a
 * cookie, Control2 restores the admin session or redirects to login, and Control3 performs the
 * posted action. After that, the HTML, script variables and form are written into the shared
 * Result builder. The query and form values arrive through public fields that the caller fills
 * before calling GenerateActivePage or GenerateStaticPage. The helper methods hand state to each
 * other through private fields, such as the site id, the open rows and the action outcome, so
 * their order of calls matters.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;
using LordaTor.BSDevelop;
namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    /// <summary>
    /// One instance renders one page; the DataRow and DataTable fields hold rows that are open
    /// during rendering, so Dispose can release any that a failed render left behind.
    /// </summary>
    public class addchannel : IDisposable
    {
        /// <summary>
        /// Output buffer for the whole page. Load empties it at the start of each render, so
        /// repeated calls return this same builder with fresh content.
        /// </summary>
        public StringBuilder Result = new StringBuilder(8969);
        /// <summary>
        /// Raw query values, null when absent. siteid is required in practice: Load, Control3,
        /// DataRow3 and Control5 all pass it to int.Parse, which throws on null or non-numeric
        /// text.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringchannelid;
        /// <summary>
        /// Control1 writes both channelid and _channelid into the same cookie subkey; when both are
        /// present, _channelid ends up stored because it is written second.
        /// </summary>
        public string QueryString_channelid;
        /// <summary>
        /// Read only by Load, which stores it in the "site" cookie under the site id.
        /// </summary>
        public string QueryString_id;
        /// <summary>
        /// Selects the case in Control3; the value "addchannel" also makes a successful result
        /// reload the menu2 frame.
        /// </summary>
        public string QueryString_action;
        public string QueryStringid;
        /// <summary>
        /// Picks the channel whose settings prefill the form in DataRow3; it must parse as an int.
        /// </summary>
        public string QueryStringparentid;
        /// <summary>
        /// Posted form values, one array per field name. Nothing in this class assigns them, yet
        /// Control3 and DataRow3 read them, so the caller must set them first. Most are joined with
        /// commas before use; parentid and type use only their first element.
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
        /// _directoryPath prefixes the links from GetBaseUrl, _physicalApplicationPath locates
        /// application.config, and _applicationPath is appended to the request folder to build
        /// server URLs in Control1.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Set by the two Generate methods; GetUrl returns a file name when true and a query string
        /// when false.
        /// </summary>
        private bool _isStaticMode;
        /// <summary>
        /// Static-mode settings used only by GetUrl; _generateBaseFileName is "addchannel" when no
        /// base name was given.
        /// </summary>
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        /// <summary>
        /// Form action prefix built in Load; the page appends "=addchannel" to it.
        /// </summary>
        private string __actionUrl;
        private string _Url;
        /// <summary>
        /// Site id parsed in Load just before Control4; DataRow1, DataRow2 and DataTable1 all query
        /// with it.
        /// </summary>
        private int _control4SiteID;
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Loop index shared between DataTable1 and DataTable1Rows1Row1, which reads the current
        /// row through it.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        private DataRow _dataRow3;
        /// <summary>
        /// Inputs for Control5 and GetChannelTree, set by DataRow3 immediately before each call.
        /// </summary>
        private int _control5SiteID;
        private int _control5ChannelID;
        private int _control5ParentChannelID;
        /// <summary>
        /// Outcome of Control3, read at the end of Load. When no action runs they stay false and
        /// null, and no message is written.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// Upload defaults read by Control4 and written as script variables by DataRow1.
        /// </summary>
        private int _defaultMaxImageWidth;
        private int _defaultMaxImageHeight;
        private int _defaultWatermarkMode;
        /// <summary>
        /// Only stores the paths; no request data is touched until a Generate method runs.
        /// </summary>
        public addchannel(string applicationPath,string physicalApplicationPath,string directoryPath)
        {
            _applicationPath=applicationPath;
            _physicalApplicationPath=physicalApplicationPath;
            _directoryPath=directoryPath;
        }
        ~addchannel()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// isDisposing is not consulted, so the finalizer and Dispose do the same work. Each field
        /// is nulled after its table is disposed, so a second call finds nothing left to do.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if(_dataRow1!=null)
            {
                _dataRow1.Table.Dispose();
                _dataRow1=null;
            }
            if(_dataRow2!=null)
            {
                _dataRow2.Table.Dispose();
                _dataRow2=null;
            }
            if(_dataTable1!=null)
            {
                _dataTable1.Dispose();
                _dataTable1=null;
            }
            if(_dataRow3!=null)
            {
                _dataRow3.Table.Dispose();
                _dataRow3=null;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Active mode: GetUrl returns query strings rather than file names.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode=false;
            this.Load();
            return Result;
        }
        /// <summary>
        /// Static mode renders the same page and reports a file name. Example: baseFileName null,
        /// siteid "3", id "7", extension ".html" gives "addchannelsiteid3id7.html".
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
                _generateBaseFileName="addchannel";
            }
            _generateFileExtension=extension;
            this.Load();
            fileName=GetUrl(null,null);
            return Result;
        }
        /// <summary>
        /// The order of steps matters: Control1 fills the application values that Control2 needs,
        /// and Control3 sets the action outcome before the message block near the end reads it.
        /// </summary>
        private void Load()
        {
            // Example for __actionUrl: _directoryPath "admin/", siteid "3", id "7" give
            // "admin/addchannel.ashx?siteid=3&id=7&", then "_action" is appended. With no query
            // values, the result is "admin/addchannel.ashx?_action".
            _Url=GetBaseUrl(null);
            __actionUrl=GetBaseUrl("_action")+"_action";
            StringBuilder result=null;
            result=Result;
            // Clears output from an earlier call on the same instance.
            if(result.Length>0)result.Remove(0,result.Length);
            Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            
            

            // Any session account id other than 10001 ends the response here, so nothing below
            // runs. The unboxing cast relies on Control2, which either sets this session value or
            // ends the response itself.
            if((int)CurrentContext.GetSession("adminserveraccountid")!=10001)
            {
            result.Append("\r\n没有权限\r\n");

            HttpContext.Current.Response.End();
            	
            result.Append("\r\n");
            }
            result.Append("\r\n");
            // When siteid and _id are both present, the site's cookie subkey is set to the _id
            // value.
            if(QueryStringsiteid!=null&&QueryString_id!=null)
            {
            result.Append("\r\n");

//记忆站点栏目
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
// Starting from the request's cookie keeps its other subkeys, for example the ids remembered for
// other sites, when it is sent back. It lasts 100 days and is scoped to the application path.
if(cookie==null)cookie=new HttpCookie("site");
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=DateTime.Now.AddDays(100);
cookie[QueryStringsiteid]=QueryString_id;
HttpContext.Current.Response.Cookies.Add(cookie);
            	

            result.Append("\r\n");
            }
            result.Append("\r\n");
            // Control3 runs before any markup, so _actionResult and _message are ready for the
            // message block below.
            Control3(result);
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n<script src=\"js/deploy.js\"></script>\r\n");
            
            
            
            // Throws when siteid is missing or not numeric, before any site data is read.
            _control4SiteID=int.Parse(QueryStringsiteid);
            Control4(result);
            result.Append("\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>新建频道</h2></td>\r\n<td align=\"right\"></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"channel\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
            result.Append(__actionUrl);
            result.Append("=addchannel\" onsubmit=\"return CheckChannel();\" style=\"float:left\">\r\n");
            
            // Writes the form fields, prefilled from the parent channel when one is found.
            DataRow3(result);
            result.Append("\r\n</form>\r\n<div id=\"message\">\r\n");
            // On success the message goes into the message div; on failure it is shown by the
            // dialog script after the closing html tag. Line breaks become "<br/>", so "a\r\nb"
            // shows as "a<br/>b".
            if(_actionResult&&!string.IsNullOrEmpty(_message))
            {
            result.Append("\r\n");
            if(QueryString_action=="addchannel")
            {
            // Reloads the parent window's menu2 frame with the posted parent ids joined by commas
            // as selectedid.
            result.Append("<script>window.parent.frames[\"menu2\"].location=\"deploychannelmenu2.ashx?siteid=");result.Append(HttpUtility.UrlEncode(QueryStringsiteid));result.Append("&selectedid=");result.Append(HttpUtility.UrlEncode(Text.Join(Formparentid,",")));result.Append("\";</script>");
            }
            result.Append("\r\n提示:");result.Append(_message.Replace("\r\n","<br/>"));result.Append("\r\n");
            }
            result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
            if(!_actionResult&&!string.IsNullOrEmpty(_message))
            {
            result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");result.Append(_message.Replace("\r\n","<br/>"));result.Append("\");</script>\r\n");
            }
        }
        /// <summary>
        /// The parameter named by key is left out. The rest are joined with "&amp;", and a trailing
        /// "&amp;" is added when any was written, so the caller can append more. Only channelid, id
        /// and parentid are URL-encoded.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            // Example: _directoryPath "admin/", siteid "3", channelid "a b", key "id" gives
            // "admin/addchannel.ashx?siteid=3&channelid=a+b&".
            string url=_directoryPath+"addchannel.ashx?";
            bool isEmpty=true;
            if(key!="siteid"&&QueryStringsiteid!=null)
            {
            isEmpty=false;
            url+="siteid="+QueryStringsiteid;
            }
            if(key!="channelid"&&QueryStringchannelid!=null)
            {
            if(isEmpty)
            {
            isEmpty=false;
            url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
            }
            else
            url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
            }
            if(key!="id"&&QueryStringid!=null)
            {
            if(isEmpty)
            {
            isEmpty=false;
            url+="id="+HttpUtility.UrlEncode(QueryStringid);
            }
            else
            url+="&id="+HttpUtility.UrlEncode(QueryStringid);
            }
            if(key!="parentid"&&QueryStringparentid!=null)
            {
            if(isEmpty)
            {
            isEmpty=false;
            url+="parentid="+HttpUtility.UrlEncode(QueryStringparentid);
            }
            else
            url+="&parentid="+HttpUtility.UrlEncode(QueryStringparentid);
            }
            // With no parameters the URL ends in "?" with no "&".
            if(!isEmpty)url+="&";
            return url;
        }
        /// <summary>
        /// Rebuilds the current link with the value of key replaced by value, or with key dropped
        /// when value is null; key null keeps every current value. In active mode it returns only
        /// the query part, starting with "?", with no page name and no trailing "&amp;", and only
        /// channelid is URL-encoded. In static mode it returns a file name.
        /// </summary>
        private string GetUrl(string key,string value)
        {
            if(_isStaticMode)
            {
            // A given base name ignores all query values. Examples with extension ".html": key
            // null turns "pages/" into "pages/index.html" and "news" into "news.html". A key with
            // null value turns "pages/" into "pages/index" without an extension. A key with a
            // value turns "" into "." and "news" into "news.html", and leaves "pages/" unchanged.
            string url=_generateBaseFileName;
            if(_hasBaseFileName)
            {
            if(key==null)
            {
            if(url==""||url[url.Length-1]=='/')
            url+="index";
            url+=_generateFileExtension;
            }
            else
            if(value==null)
            {
            if(url==""||url[url.Length-1]=='/')
            url+="index";
            }
            else
            if(url=="")
            url=".";
            else
            if(url[url.Length-1]!='/')
            url+=_generateFileExtension;
            }
            else
            {
            // Each value is appended straight after its name with no separator. Example: siteid
            // "3", id "7", extension ".html", key "id", value "9" gives
            // "addchannelsiteid3id9.html". Empty strings are skipped here, whereas active mode
            // only skips nulls.
            if(key=="siteid")
            {
            if(value!=null)
            url+="siteid"+value;
            }
            else if(!string.IsNullOrEmpty(QueryStringsiteid))
            url+="siteid"+QueryStringsiteid;
            if(key=="channelid")
            {
            if(value!=null)
            url+="channelid"+HttpUtility.UrlEncode(value);
            }
            else if(!string.IsNullOrEmpty(QueryStringchannelid))
            url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
            if(key=="id")
            {
            if(value!=null)
            url+="id"+value;
            }
            else if(!string.IsNullOrEmpty(QueryStringid))
            url+="id"+QueryStringid;
            if(key=="parentid")
            {
            if(value!=null)
            url+="parentid"+value;
            }
            else if(!string.IsNullOrEmpty(QueryStringparentid))
            url+="parentid"+QueryStringparentid;
            // The extension is left off only when a key is given with a null value.
            if(key==null||value!=null)
            url+=_generateFileExtension;
            }
            return url;
            }
            // Example: siteid "3" and parentid "5". GetUrl("parentid","8") gives
            // "?siteid=3&parentid=8", GetUrl("parentid",null) gives "?siteid=3", and with no
            // values at all the result is "?".
            string parameters="?";
bool isEmpty=true;

if(key=="siteid")
{
if(value!=null)
{
isEmpty=false;
parameters+="siteid="+value;
}
}
else if(QueryStringsiteid!=null)
{
isEmpty=false;
parameters+="siteid="+QueryStringsiteid;
}
if(key=="channelid")
{
if(value!=null)
{
if(isEmpty)
{
isEmpty=false;
parameters+="channelid="+HttpUtility.UrlEncode(value);
}
else
parameters+="&channelid="+HttpUtility.UrlEncode(value);
}
}
else if(QueryStringchannelid!=null)
{
if(isEmpty)
{
isEmpty=false;
parameters+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
else
parameters+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
if(key=="id")
{
if(value!=null)
{
if(isEmpty)
{
isEmpty=false;
parameters+="id="+value;
}
else
parameters+="&id="+value;
}
}
else if(QueryStringid!=null)
{
if(isEmpty)
{
isEmpty=false;
parameters+="id="+QueryStringid;
}
else
parameters+="&id="+QueryStringid;
}
if(key=="parentid")
{
if(value!=null)
{
if(isEmpty)
{
isEmpty=false;
parameters+="parentid="+value;
}
else
parameters+="&parentid="+value;
}
}
else if(QueryStringparentid!=null)
{
if(isEmpty)
{
isEmpty=false;
parameters+="parentid="+QueryStringparentid;
}
else
parameters+="&parentid="+QueryStringparentid;
}

return parameters;
        }
        /// <summary>
        /// Application values are filled only while "cmsadminurl" is unset, so normally only the
        /// first request reads application.config. Because "cmsadminurl" is written last, an
        /// exception from a missing element leaves it unset, and a later request tries again.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            


if(CurrentContext.GetApplication("cmsadminurl")==null)
{
//获取文章服务器的地址
string url=HttpContext.Current.Request.Url.AbsoluteUri;
if(url.IndexOf('?')>-1)url=url.Substring(0,url.IndexOf('?'));
url=url.Substring(0,url.LastIndexOf('/')+1);

//读取文件
XmlDocument configFile=ConfigFile.Read(_physicalApplicationPath+"application.config");
//读取后台管理服务器信息
if(CurrentContext.GetApplication("adminservernextclienturl")==null)
{
  if(CurrentContext.GetApplication("adminserverurl")==null)
  {
      //确定服务器的地址
      string serverUrl=configFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
      if(serverUrl=="")
      {
        serverUrl=url+_applicationPath;
      }
      else if(serverUrl[0]=='/')
      {
      // After the trim above, url always has a '/' after the host, so the IndexOf('/') here finds
      // the end of the host.
      string hostPart=url.Substring(url.IndexOf("://")+3);
        serverUrl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+serverUrl;
      }
      else if(serverUrl.IndexOf(":")<0)
      {
        serverUrl=url+_applicationPath+serverUrl;
      }
      // The key and vector are the ones Control2 passes to AESDecrypt and AESEncrypt.
      HttpContext.Current.Application["adminserverurl"]=serverUrl;
      HttpContext.Current.Application["adminserverkey"]=configFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
      HttpContext.Current.Application["adminservervector"]=configFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
  }
  // nextclienturl is checked apart from serverurl, so it is re-read on its own when only it is
  // missing.
  HttpContext.Current.Application["adminservernextclienturl"]=configFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
//读取会员服务器信息
if(CurrentContext.GetApplication("userservernextclienturl")==null)
{
  if(CurrentContext.GetApplication("userserverurl")==null)
  {
      //确定服务器的地址
      string serverUrl=configFile.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
      if(serverUrl=="")
      {
        serverUrl=url+_applicationPath;
      }
      else if(serverUrl[0]=='/')
      {
      string hostPart=url.Substring(url.IndexOf("://")+3);
        serverUrl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+serverUrl;
      }
      else if(serverUrl.IndexOf(":")<0)
      {
        serverUrl=url+_applicationPath+serverUrl;
      }
      HttpContext.Current.Application["userserverurl"]=serverUrl;
      HttpContext.Current.Application["userserverkey"]=configFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
      HttpContext.Current.Application["userservervector"]=configFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
  }
  HttpContext.Current.Application["userservernextclienturl"]=configFile.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
//读取文章服务器信息
if(CurrentContext.GetApplication("cmsurl")==null)
{
      HttpContext.Current.Application["cmsurl"]=url+_applicationPath;
}

// Written last, so that it marks the whole block as done.
HttpContext.Current.Application["cmsadminurl"]=url;
}

            result.Append("\r\n");
            // The cookie is written only when something changed: siteid differs from the "id"
            // subkey, or a given channelid or _channelid differs from the subkey named by the site
            // id.
            if(QueryStringsiteid!=null)
            {
            
//判断是否需要记忆cookie
if(QueryStringsiteid!=CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=CurrentContext.GetCookie("site",QueryStringsiteid)))
{
//记忆站点栏目
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
if(cookie==null)cookie=new HttpCookie("site");
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=DateTime.Now.AddDays(100);
// Example: siteid "3" and channelid "12" store id=3 and 3=12 in the "site" cookie.
if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
cookie["id"]=QueryStringsiteid;
if(QueryStringchannelid!=null)
cookie[QueryStringsiteid]=QueryStringchannelid;
if(QueryString_channelid!=null)
cookie[QueryStringsiteid]=QueryString_channelid;
HttpContext.Current.Response.Cookies.Add(cookie);
}
            }
        }
        /// <summary>
        /// Acts only when the session has no account id. It then tries to restore the login from
        /// the "adminserveraccount" cookie; otherwise it redirects the top window to the admin
        /// server's login page.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            


if(CurrentContext.GetSession("adminserveraccountid")==null)
{
    //进行自动登录

    if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
    {
      try
      {
        // The cookie data is decrypted, then re-encrypted with "," and the current time appended,
        // using the key and vector Control1 cached.
        string data=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
        string encryptData=LordaTor.Security.AESEncrypt(data+","+DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
        string value;
        // Asks the admin server's login.ashx to log in again. An empty reply means refusal; any
        // other reply is read as "id,fullname".
        value=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+encryptData,10000,System.Text.Encoding.UTF8);
        if(value!="")
        {
        // Example: the reply "25,Editor" sets account id 25 and full name "Editor". Empty entries
        // are removed, so a reply without a second part makes the [1] index throw, which leads
        // into the catch below.
        HttpContext.Current.Session["adminserveraccountid"]=int.Parse(value.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
        HttpContext.Current.Session["adminserveraccountfullname"]=value.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
        }
        else
        {
        // Replaces the browser's cookie with an empty HttpOnly cookie of the same name, with path
        // "/" and the derived domain.
        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
        
        //删除cookie
        string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
        HttpCookie cookie=new HttpCookie("adminserveraccount");
        // The domain is the last two host labels, so "cms.example.com" gives ".example.com". It is
        // left empty when the host is an IP address or has a single label.
        cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1)?("."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]):"";
        cookie.Path="/";
        cookie.Expires=DateTime.Now.AddDays(1);
        cookie.HttpOnly=true;
        HttpContext.Current.Response.Cookies.Add(cookie);
        
        // Sends the top window to the login page with a backurl of cmsadminurl plus "index.html",
        // then ends the request.
        HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
        HttpContext.Current.Response.End();
        }
      }
      catch
      {
      
      // Any exception from decryption, the HTTP request or parsing the reply takes the same path
      // as a refused login.
      HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
        
        //删除cookie
        string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
        HttpCookie cookie=new HttpCookie("adminserveraccount");
        cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1)?("."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]):"";
        cookie.Path="/";
        cookie.Expires=DateTime.Now.AddDays(1);
        cookie.HttpOnly=true;
        HttpContext.Current.Response.Cookies.Add(cookie);
        
        HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
        HttpContext.Current.Response.End();
      }
    }
    else
    {
    HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
    HttpContext.Current.Response.End();
    }
}
        }
        /// <summary>
        /// Runs the action named by _action. For an unknown or missing action, _actionResult stays
        /// false and _message stays null, so Load writes no message.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");
            
// POST数据
if(QueryString_action!=null)
{
switch(QueryString_action)
{
case "addchannel":
// Only the first parentid and type values are used; type is cast to byte, which in the default
// unchecked context turns 256 into 0. isopened is passed as true when Text.Join returns null for
// it, while ischeck and isshowcomment are true when it returns non-null. The ten trailing empty
// strings fill the template path parameters.
_actionResult=CMS.BLL.Action.AddChannel(
ref _message,
int.Parse(QueryStringsiteid),
int.Parse(Formparentid[0]),
Text.Join(Formfullname,","),
(byte)int.Parse(Formtype[0]),
Text.Join(Formrootpath,","),
Text.Join(Formurl,","),
Text.Join(Formwapurl,","),
Text.Join(Formsummary,","),
Text.Join(Formimageurl,","),
Text.Join(Formtags,","),
Text.Join(Formseotitle,","),
Text.Join(Formseokeywords,","),
Text.Join(Formseodescription,","),
Text.Join(Formisopened,",")==null,
Text.Join(Formischeck,",")!=null,
Text.Join(Formisshowcomment,",")!=null,
"",
"",
"",
"",
"",
"",
"",
"",
"",
"");
break;
case "updatechannel":
// Like addchannel, but it needs the channel id from the id query value and also takes the physical
// application path.
_actionResult=CMS.BLL.Action.UpdateChannel(
ref _message,
_physicalApplicationPath,
int.Parse(QueryStringsiteid),
int.Parse(QueryStringid),
int.Parse(Formparentid[0]),
Text.Join(Formfullname,","),
(byte)int.Parse(Formtype[0]),
Text.Join(Formrootpath,","),
Text.Join(Formurl,","),
Text.Join(Formwapurl,","),
Text.Join(Formsummary,","),
Text.Join(Formimageurl,","),
Text.Join(Formtags,","),
Text.Join(Formseotitle,","),
Text.Join(Formseokeywords,","),
Text.Join(Formseodescription,","),
Text.Join(Formisopened,",")==null,
Text.Join(Formischeck,",")!=null,
Text.Join(Formisshowcomment,",")!=null
);
break;
case "updatechanneltemplate":
// This overload updates only the ten template paths of channel id.
_actionResult=CMS.BLL.Action.UpdateChannel(
ref _message,
int.Parse(QueryStringsiteid),
int.Parse(QueryStringid),
Text.Join(Formindextemplatepath,","),
Text.Join(Formcontenttemplatepath,","),
Text.Join(Formsearchtemplatepath,","),
Text.Join(Formsearchquotetemplatepath,","),
Text.Join(Formsearcharticletemplatepath,","),
Text.Join(Formwapindextemplatepath,","),
Text.Join(Formwapcontenttemplatepath,","),
Text.Join(Formwapsearchtemplatepath,","),
Text.Join(Formwapsearchquotetemplatepath,","),
Text.Join(Formwapsearcharticletemplatepath,",")
);
break;
// The top-number actions and delete need only siteid and id from the query.
case "incchanneltopnumber":
_actionResult=CMS.BLL.Action.IncChannelTopNumber(
ref _message,
int.Parse(QueryStringsiteid),
int.Parse(QueryStringid)
);
break;
case "decchanneltopnumber":
_actionResult=CMS.BLL.Action.DecChannelTopNumber(
ref _message,
int.Parse(QueryStringsiteid),
int.Parse(QueryStringid)
);
break;
case "deletechannel":
_actionResult=CMS.BLL.Action.DeleteChannel(
ref _message,
_physicalApplicationPath,
int.Parse(QueryStringsiteid),
int.Parse(QueryStringid)
);
break;
}
}
        }
        /// <summary>
        /// Unlike Control1, this reads application.config on every render; a missing upload element
        /// or a non-numeric attribute throws.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append("\r\n");
            
XmlDocument configFile=ConfigFile.Read(_physicalApplicationPath+"application.config");

_defaultMaxImageWidth=int.Parse(configFile.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
_defaultMaxImageHeight=int.Parse(configFile.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
_defaultWatermarkMode=int.Parse(configFile.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);

            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");
            
        }
        private void DataRow1(StringBuilder result)
        {
            
            // With no site row, no script block is written, so SiteID, SiteUrl and ServerIDs are
            // never declared on the page.
            _dataRow1=CMS.BLL.Utility.GetSimpleSite(_control4SiteID);
            if(_dataRow1!=null)
            {
            result.Append("\r\n<script>\r\nvar SiteID=");result.Append(_dataRow1["ID"].ToString());result.Append(";\r\nvar ImageServerID=");result.Append(_dataRow1["ImageServerID"].ToString());result.Append(";\r\nvar MediaServerID=");result.Append(_dataRow1["MediaServerID"].ToString());result.Append(";\r\nvar OtherServerID=");result.Append(_dataRow1["OtherServerID"].ToString());result.Append(";\r\nvar DefaultMaxImageWidth=");result.Append(_defaultMaxImageWidth);result.Append(";\r\nvar DefaultMaxImageHeight=");result.Append(_defaultMaxImageHeight);result.Append(";\r\nvar DefaultWatermarkMode=");result.Append(_defaultWatermarkMode);result.Append(";\r\n");
            // DataRow2 must run while _dataRow1 is still held, because it reads HtmlServerID from
            // it.
            DataRow2(result);
            result.Append("\r\nvar ServerIDs=[\r\n");
            DataTable1(result);
            result.Append("\r\n]\r\n</script>\r\n");
            
_dataRow1.Table.Dispose();
_dataRow1=null;
            }
        }
        private void DataRow2(StringBuilder result)
        {
            
// SiteUrl is declared only when this server row is found; the Mode 2 entries from DataTable1 refer
// to it.
_dataRow2=FileServer.BLL.Utility.GetServer(_control4SiteID,System.Convert.ToInt32(_dataRow1["HtmlServerID"]));
            if(_dataRow2!=null)
{
result.Append("\r\nvar SiteUrl=\"");result.Append(_dataRow2["Url"].ToString());result.Append("\";\r\n");

_dataRow2.Table.Dispose();
_dataRow2=null;
}
        }
        private void DataTable1(StringBuilder result)
        {
            
            _dataTable1Order="";
            // Each row that passes the Type filter adds one entry to the ServerIDs array literal.
            _dataTable1=FileServer.BLL.Utility.GetServerTop(_control4SiteID,0);
            if(_dataTable1!=null&&_dataTable1.Rows.Count>0)
            {
            result.Append("\r\n");
            _dataTable1Rows1RowIndex=0;
            while(_dataTable1.Rows.Count>_dataTable1Rows1RowIndex)
            {
            DataTable1Rows1Row1(result);
            _dataTable1Rows1RowIndex++;
            }
            result.Append("\r\n");
            }
            if(_dataTable1!=null)
            {
            _dataTable1.Dispose();
            _dataTable1=null;
            }
        }
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            // Rows with Type 1 or 2 add nothing; Mode 2 builds its URL from SiteUrl in script, and
            // any other Mode uses the row's own Url.
            if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=1&&System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=2)
            {
            result.Append("\r\n");
            if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])==2)
            {
            result.Append("[");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());result.Append(",SiteUrl+'");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());result.Append("'],");
            }
            result.Append("\r\n");
            if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])!=2)
            {
            result.Append("[");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());result.Append(",'");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());result.Append("'],");
            }
            result.Append("\r\n");
            }
            result.Append("\r\n");
        }
        /// <summary>
        /// With a parent channel found, the form copies its type and flags and preselects it in the
        /// parent list; otherwise a plain form is written and the type comes from the posted value.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            
            // Throws when siteid or parentid is missing or not numeric.
            _dataRow3=CMS.BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid),int.Parse(QueryStringparentid));
            if(_dataRow3!=null)
            {
            result.Append("\r\n<table>\r\n<tr><td>频道名称:</td><td colspan=\"2\"><input name=\"fullname\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>频道类型:</td>\r\n<td colspan=\"2\">\r\n<select name=\"type\" onchange=\"ChangeChannelType(this);\">\r\n<option value=\"1\"");
            if(System.Convert.ToInt32(_dataRow3["Type"])==1)
            {
            result.Append(" selected=\"selected\"");
            }
            result.Append(">空</option>\r\n<option value=\"2\"");
            if(System.Convert.ToInt32(_dataRow3["Type"])==2)
            {
            result.Append(" selected=\"selected\"");
            }
            result.Append(">引用</option>\r\n<option value=\"3\"");
            if(System.Convert.ToInt32(_dataRow3["Type"])==3)
            {
            result.Append(" selected=\"selected\"");
            }
            result.Append(">文章</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>上一级频道:</td>\r\n<td colspan=\"2\">\r\n<select name=\"parentid\">\r\n");
            // Setting the parent id makes GetChannelTree mark that channel's option as selected.
            _control5ChannelID=0;_control5ParentChannelID=System.Convert.ToInt32(_dataRow3["ID"]);_control5SiteID=int.Parse(QueryStringsiteid);
            Control5(result);
            result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr><td>根路径:</td><td colspan=\"2\"><input name=\"rootpath\" maxlength=\"50\" value=\"\" disabled=\"disabled\" class=\"textbox\"/></td></tr>\r\n<tr><td>跳转网址:</td><td colspan=\"2\"><input id=\"url\" name=\"url\" maxlength=\"255\" value=\"\" class=\"textbox\"/><button type=\"button\" id=\"firstchannelurl\" onclick=\"$('url').value='");
            // The placeholder text is written literally, so these buttons fill the field with
            // "{$firstchannelurl}" or "{$firstinfourl}".
            result.Append("{$firstchannelurl}");result.Append("';\">第一个子频道</button><button type=\"button\" id=\"firstinfourl\" onclick=\"$('url').value='");
            result.Append("{$firstinfourl}");result.Append("';\">第一篇内容</button></td></tr>\r\n<tr><td>WAP跳转网址:</td><td colspan=\"2\"><input id=\"wapurl\" name=\"wapurl\" maxlength=\"255\" value=\"\" class=\"textbox\"/><button type=\"button\" id=\"wapfirstchannelurl\" onclick=\"$('wapurl').value='");
            result.Append("{$firstchannelurl}");result.Append("';\">第一个子频道</button><button type=\"button\" id=\"wapfirstinfourl\" onclick=\"$('wapurl').value='");
            result.Append("{$firstinfourl}");result.Append("';\">第一篇内容</button></td></tr>\r\n<tr><td valign=\"top\">简介:</td><td colspan=\"2\"><textarea name=\"summary\" class=\"summary\"></textarea></td></tr>\r\n<tr><td>封面图片:</td><td colspan=\"2\"><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr>\r\n<td>标签:</td>\r\n<td><input name=\"tags\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td>\r\n<td rowspan=\"5\" valign=\"top\"><div id=\"imageurlcontainer\"></div></td>\r\n</tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\"></textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\"></textarea></td></tr>\r\n<tr>\r\n<td>其它属性:</td>\r\n<td>\r\n");
// The isopened checkbox is inverted: it is checked when the parent's IsOpened is false, and its
// value is "false". The other two checkboxes follow the parent's flags directly.
if(Convert.ToBool(_dataRow3["IsOpened"]))
{
result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\"/>");
}
if(!Convert.ToBool(_dataRow3["IsOpened"]))
{
result.Append("<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\" checked=\"checked\"/>");
}
result.Append("<label for=\"isopened\">隐藏频道首页</label>\r\n");
if(Convert.ToBool(_dataRow3["IsCheck"]))
{
result.Append("<input type=\"checkbox\" id=\"ischeck\" name=\"ischeck\" value=\"true\" checked=\"checked\"/>");
}
if(!Convert.ToBool(_dataRow3["IsCheck"]))
{
result.Append("<input type=\"checkbox\" id=\"ischeck\" name=\"ischeck\" value=\"true\"/>");
}
result.Append("<label for=\"ischeck\">需要审核</label>\r\n");
if(Convert.ToBool(_dataRow3["IsShowComment"]))
{
result.Append("<input type=\"checkbox\" id=\"isshowcomment\" name=\"isshowcomment\" value=\"true\" checked=\"checked\"/>");
}
if(!Convert.ToBool(_dataRow3["IsShowComment"]))
{
result.Append("<input type=\"checkbox\" id=\"isshowcomment\" name=\"isshowcomment\" value=\"true\"/>");
}
result.Append("<label for=\"isshowcomment\">显示评论</label>\r\n</td>\r\n</tr>\r\n<tr><td></td><td colspan=\"2\"><button type=\"submit\">创建</button>&nbsp;</td></tr>\r\n</table>\r\n\r\n");
            result.Append("\r\n\r\n");
            
            _dataRow3.Table.Dispose();
            _dataRow3=null;
            // Returning here skips the fallback form below.
            return;
            }
            result.Append("\r\n<table>\r\n<tr><td>频道名称:</td><td colspan=\"2\"><input name=\"fullname\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>频道类型:</td>\r\n<td colspan=\"2\">\r\n<select name=\"type\" onchange=\"ChangeChannelType(this);\">\r\n");
            
            // With no posted type, "3" is selected; otherwise the posted type is selected, and
            // Formtype[0] must then parse as an int.
            if(Text.Join(Formtype,",")==null)
            {
            result.Append("\r\n<option value=\"1\">空</option>\r\n<option value=\"2\">引用</option>\r\n<option value=\"3\" selected=\"selected\">文章</option>\r\n");
            }
            result.Append("\r\n");
            if(Text.Join(Formtype,",")!=null)
            {
            result.Append("\r\n<option value=\"1\"");
            if(int.Parse(Formtype[0])==1)
            {
            result.Append(" selected=\"selected\"");
            }
            result.Append(">空</option>\r\n<option value=\"2\"");
            if(int.Parse(Formtype[0])==2)
            {
            result.Append(" selected=\"selected\"");
            }
            result.Append(">引用</option>\r\n<option value=\"3\"");
            if(int.Parse(Formtype[0])==3)
            {
            result.Append(" selected=\"selected\"");
            }
            result.Append(">文章</option>\r\n");
            }
            result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>上一级频道:</td>\r\n<td colspan=\"2\">\r\n<select name=\"parentid\">\r\n");
            // A parent id of 0 marks no tree option, so the root option, which comes first, is the
            // one selected.
            _control5ChannelID=0;_control5ParentChannelID=0;_control5SiteID=int.Parse(QueryStringsiteid);
            Control5(result);
            result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr><td>根路径:</td><td colspan=\"2\"><input name=\"rootpath\" maxlength=\"50\" value=\"\" disabled=\"disabled\" class=\"textbox\"/></td></tr>\r\n<tr><td>跳转网址:</td><td colspan=\"2\"><input id=\"url\" name=\"url\" maxlength=\"255\" value=\"\" class=\"textbox\"/><button type=\"button\" id=\"firstchannelurl\" onclick=\"$('url').value='");
            result.Append("{$firstchannelurl}");result.Append("';\">第一个子频道</button><button type=\"button\" id=\"firstinfourl\" onclick=\"$('url').value='");
            result.Append("{$firstinfourl}");result.Append("';\">第一篇内容</button></td></tr>\r\n<tr><td>WAP跳转网址:</td><td colspan=\"2\"><input id=\"wapurl\" name=\"wapurl\" maxlength=\"255\" value=\"\" class=\"textbox\"/><button type=\"button\" id=\"wapfirstchannelurl\" onclick=\"$('wapurl').value='");
            result.Append("{$firstchannelurl}");result.Append("';\">第一个子频道</button><button type=\"button\" id=\"wapfirstinfourl\" onclick=\"$('wapurl').value='");
            result.Append("{$firstinfourl}");result.Append("';\">第一篇内容</button></td></tr>\r\n<tr><td valign=\"top\">简介:</td><td colspan=\"2\"><textarea name=\"summary\" class=\"summary\"></textarea></td></tr>\r\n<tr><td>封面图片:</td><td colspan=\"2\"><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($('imageurl'))\">选择</button></td></tr>\r\n<tr>\r\n<td>标签:</td>\r\n<td><input name=\"tags\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td>\r\n<td rowspan=\"5\" valign=\"top\"><div id=\"imageurlcontainer\"></div></td>\r\n</tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\"></textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\"></textarea></td></tr>\r\n<tr>\r\n<td>其它属性:</td>\r\n<td>\r\n<input type=\"checkbox\" id=\"isopened\" name=\"isopened\" value=\"false\"/><label for=\"isopened\">隐藏频道首页</label>\r\n<input type=\"checkbox\" id=\"ischeck\" name=\"ischeck\" value=\"true\"/><label for=\"ischeck\">需要审核</label>\r\n<input type=\"checkbox\" id=\"isshowcomment\" name=\"isshowcomment\" value=\"true\"/><label for=\"isshowcomment\">显示评论</label>\r\n</td>\r\n</tr>\r\n<tr><td></td><td colspan=\"2\"><button type=\"submit\">创建</button>&nbsp;</td></tr>\r\n</table>\r\n");
            
        }
        /// <summary>
        /// Writes the root option with value 0, then the channel tree from channel 0 downward.
        /// </summary>
        private void Control5(StringBuilder result)
        {
            
            result.Append("\r\n<option value=\"0\">----------------------------根&nbsp;&nbsp;&nbsp;</option>\r\n");
            result.Append(GetChannelTree(new StringBuilder(),_control5SiteID,0,"&nbsp;"));
            result.Append("\r\n");
        }
        private StringBuilder GetChannelTree(StringBuilder result, int siteID,int channelID,string leftPadding)
        {
            // Loads the child channels of channelID for the session's account id, passing 1; the
            // cast needs Control2 to have set the session value.
            DataTable dataTable=CMS.BLL.Utility.GetEditorChannelTop((int)CurrentContext.GetSession("adminserveraccountid"),siteID,channelID,(byte)1);
            if(dataTable!=null)
            {
                for(int i=0;i<dataTable.Rows.Count;i++)
                {
                // A row whose ID equals _control5ChannelID is skipped together with its subtree;
                // both callers here set that id to 0.
                if(System.Convert.ToInt32(dataTable.Rows[i]["ID"])!=_control5ChannelID)
                {
                if(System.Convert.ToInt32(dataTable.Rows[i]["ID"])==_control5ParentChannelID)
                result.Append("<option value=\""+dataTable.Rows[i]["ID"]+"\" selected=\"selected\">"+leftPadding+HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString())+"</option>");
                else
                result.Append("<option value=\""+dataTable.Rows[i]["ID"]+"\">"+leftPadding+HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString())+"</option>");
                // Each level adds two &nbsp; of indent, so depth 0 gets one and depth 1 gets
                // three. This makes one query per channel, and recursion depth equals tree depth.
                // Names are HTML-encoded; ids are written as stored.
                GetChannelTree(result,siteID,System.Convert.ToInt32(dataTable.Rows[i]["ID"]),leftPadding+"&nbsp;&nbsp;");
                }
                }
            }
            return result;
        }
    }
}
