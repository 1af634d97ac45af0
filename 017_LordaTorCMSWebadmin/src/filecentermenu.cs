/*
 * Builds the file-center tree menu for the admin area and writes the output into the shared Result
 * builder. Callers set the public query-string fields, then call GenerateActivePage or
 * GenerateStaticPage, and both run Load. Load first caches server URLs from application.config in
 * application state and records the chosen site in a "site" cookie (Control1). It then restores
 * the admin login session or redirects to the login server (Control2). An action of "getchildren"
 * or "getlocation" writes a JavaScript array and ends the response; otherwise an XHTML page that
 * starts a dTree menu is written.
 */
namespace LordaTor.CMS.Web.admin
{
 using System;
 using System.Data;
 using System.Text;
 using System.Web;
 using System.Xml;
 using LordaTor.WebUtility;
 using LordaTor.NetUtility;
 using LordaTor.IOUtility;
 using LordaTor.CMS.BLL;
 using LordaTor;
 using DateTime = System.DateTime;
 
 /// <summary>
 /// Per-request state (query fields, mode flags, row indexes) lives in fields, and the row writers
 /// read the current row through the shared index fields rather than through parameters.
 /// </summary>
 public class filecentermenu : IDisposable
 {
  /// <summary>
  /// Load clears and refills this same builder, so each Generate call returns this instance rather
  /// than a new one; 2192 is only the starting capacity.
  /// </summary>
  public StringBuilder Result=new StringBuilder(2192);
  
  private string _applicationPath;
  private string _physicalApplicationPath;
  private string _directoryPath;
  
  /// <summary>
  /// Chooses which branch of GetUrl builds links: file names in static mode, query strings
  /// otherwise.
  /// </summary>
  private bool _isStaticMode;
  
  private bool _hasBaseFileName;
  /// <summary>
  /// Holds the caller's base name, or "filecentermenu" when none was given; _hasBaseFileName tells
  /// GetUrl which naming scheme to use.
  /// </summary>
  private string _generateBaseFileName;
  private string _generateFileExtension;
  
  /// <summary>
  /// Handler URL carrying the current siteid and channelid plus a trailing separator, computed at
  /// the start of Load.
  /// </summary>
  private string _Url;
  
  public filecentermenu(string applicationPath,string physicalApplicationPath,string directoryPath)
  {
   _applicationPath=applicationPath;
   _physicalApplicationPath=physicalApplicationPath;
   _directoryPath=directoryPath;
  }
  
  ~filecentermenu()
  {
   Dispose(false);
  }

  /// <summary>
  /// Releases whichever data table is still held and nulls the field, so a second call finds
  /// nothing left to free. The tables are normally disposed inline; this covers a row pass that
  /// throws first.
  /// </summary>
  protected virtual void Dispose(bool isDisposing)
  {
   if(_dataTable1!=null)
   {
    _dataTable1.Dispose();
    _dataTable1=null;
   }
   if(_dataTable2!=null)
   {
    _dataTable2.Dispose();
    _dataTable2=null;
   }
  }

  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
  
  /// <summary>
  /// Runs the page build in query-string mode and returns Result itself.
  /// </summary>
  public StringBuilder GenerateActivePage()
  {
   _isStaticMode=false;
   Load();
   return Result;
  }
  
  /// <summary>
  /// With baseFileName "menu/" and extension ".html", fileName becomes "menu/index.html". With a
  /// null base, siteid "3" and no channelid, it becomes "filecentermenusiteid3.html".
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
    _generateBaseFileName="filecentermenu";
   }
   _generateFileExtension=extension;

   Load();
   // Computed after Load, from the same fields Load used.
   fileName=GetUrl(null,null);
   return Result;
  }
  
  /// <summary>
  /// A null field means the parameter was absent. _parentid and _id are parsed with Int32.Parse, so
  /// they must be numeric when the getchildren or getlocation action is used.
  /// </summary>
  public string QueryStringsiteid;
  public string QueryStringchannelid;
  public string QueryString_channelid;
  public string QueryString_action;
  public string QueryString_parentid;
  public string QueryString_id;
  
  private void Load()
  {
_Url=GetBaseUrl(null);
StringBuilder result=Result;
// Clearing matters because Result is reused; without it a second Generate call would append a
// second page.
if(result.Length>0)
{
 result.Remove(0,result.Length);
}
// Control1 must run before Control2, because Control2 reads adminserverkey, adminservervector,
// adminserverurl and cmsadminurl from application state, and Control1 fills them on first use.
Control1(result);
result.Append("\r\n");
Control2(result);
result.Append("\r\n");
// Child request: the rows go between "[" and "]", and Response.End follows at once, so the page
// markup below is meant only for requests without an action.
if(QueryString_action=="getchildren")
{
result.Append("\r\n[\r\n");
DataTable1(result);
result.Append("\r\n]\r\n");
HttpContext.Current.Response.End();
result.Append("\r\n");
}
result.Append("\r\n");
// Location request: writes the comma-separated IDs of the site's path inside brackets, then ends
// the response the same way.
if(QueryString_action=="getlocation")
{
result.Append("\r\n[\r\n");
DataTable2(result);
result.Append("\r\n]\r\n");
HttpContext.Current.Response.End();
result.Append("\r\n");
}
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"menu2\";\r\n");
int openedSiteId;
// Only a numeric "id" in the "site" cookie is used. A cookie value of "7" adds
// "menu.config.openedID=7;", and a missing or non-numeric value leaves the option out.
if(Int32.TryParse(CurrentContext.GetCookie("site","id"),out openedSiteId))
{
result.Append("\r\nmenu.config.openedID=");
result.Append(openedSiteId);
result.Append(";\r\n");
}
// Adds the root as node 0 with parent -1 and asks for node 0's children.
result.Append("\r\nmenu.add(0,-1,\"文件管理\",false);\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>");
  }
  
  /// <summary>
  /// Skips the parameter named by key and always ends with "?" or "&amp;", so a caller can append
  /// one more parameter. Directory "/admin/", siteid "3" and channelid "5" give
  /// "/admin/filecentermenu.ashx?siteid=3&amp;channelid=5&amp;".
  /// </summary>
  private string GetBaseUrl(string key)
  {
   string url=this._directoryPath+"filecentermenu.ashx?";
   bool first=true;
   if(key!="siteid"&&this.QueryStringsiteid!=null)
   {
    first=false;
    url+="siteid="+HttpUtility.UrlEncode(this.QueryStringsiteid);
   }
   if(key!="channelid"&&this.QueryStringchannelid!=null)
   {
    if(first)
    {
     first=false;
     url+="channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);
    }
    else
    {
     url+="&"+"channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);
    }
   }
   if(!first)
   {
    url+="&";
   }
   return url;
  }
  
  /// <summary>
  /// In query-string mode, key names the parameter to replace with value, and a null value drops
  /// it. With siteid "3", key "channelid" and value "9", the result is "?siteid=3&amp;channelid=9",
  /// with no trailing "&amp;".
  /// </summary>
  private string GetUrl(string key,string value)
  {
   
   string url;
   if(this._isStaticMode)
   {
    url=_generateBaseFileName;
    // A base name ending in "/" or empty is treated as a folder, so "index" is added before the
    // extension. With a key, value is never part of the name.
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
      if(url==""||url[url.Length-1]=='/')
      {
       url+="index";
      }
     }
     else
     {
      // An empty base with a key and value becomes "." (the current folder). A folder-style base
      // is returned unchanged.
      if(url=="")
      {
       url=".";
      }
      else if(url[url.Length-1]!='/')
      {
       url+=_generateFileExtension;
      }
     }
    }
    else
    {
     // Parameter names and values are joined with no separators, so siteid "3" and channelid "5"
     // give "filecentermenusiteid3channelid5" plus the extension.
     if(key=="siteid")
     {
      if(value!=null)
      {
       url+="siteid"+HttpUtility.UrlEncode(value);
      }
     }
     else if(!string.IsNullOrEmpty(QueryStringsiteid))
     {
      url+="siteid"+HttpUtility.UrlEncode(QueryStringsiteid);
     }
     if(key=="channelid")
     {
      if(value!=null)
      {
       url+="channelid"+HttpUtility.UrlEncode(value);
      }
     }
     else if(!string.IsNullOrEmpty(QueryStringchannelid))
     {
      url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
     }
     // The extension is left off only when a key is given with a null value.
     if(key==null||value!=null)
     {
      url+=_generateFileExtension;
     }
    }
    return url;
   }
   
   url="?";
   bool first=true;
   if(key=="siteid")
   {
    if(value!=null)
    {
     first=false;
     url+="siteid="+HttpUtility.UrlEncode(value);
    }
   }
   else if(this.QueryStringsiteid!=null)
   {
    first=false;
    url+="siteid="+HttpUtility.UrlEncode(this.QueryStringsiteid);
   }
   if(key=="channelid")
   {
    if(value!=null)
    {
     if(first)
     {
      first=false;
      url+="channelid="+HttpUtility.UrlEncode(value);
     }
     else
     {
      url+="&"+"channelid="+HttpUtility.UrlEncode(value);
     }
    }
   }
   else if(this.QueryStringchannelid!=null)
   {
    if(first)
    {
     first=false;
     url+="channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);
    }
    else
    {
     url+="&"+"channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);
    }
   }
   return url;
  }
  
  /// <summary>
  /// The whole setup block runs only while cmsadminurl is missing from application state, and
  /// cmsadminurl is set last. That makes the setup effectively once per application.
  /// </summary>
  private void Control1(StringBuilder result)
  {

{if(CurrentContext.GetApplication("cmsadminurl")==null)
{
 string requestUrl=HttpContext.Current.Request.Url.AbsoluteUri;
 if(requestUrl.IndexOf('?')>-1)
 {
  requestUrl=requestUrl.Substring(0,requestUrl.IndexOf('?'));
 }
 
 requestUrl=requestUrl.Substring(0,requestUrl.LastIndexOf('/')+1);
 XmlDocument doc=ConfigFile.Read(this._physicalApplicationPath+"application.config");
 if(CurrentContext.GetApplication("adminservernextclienturl")==null)
 {
  if(CurrentContext.GetApplication("adminserverurl")==null)
  {
   string serverUrl=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
   if(serverUrl=="")
   {
    serverUrl=requestUrl+this._applicationPath;
   }
   else if(serverUrl[0]=='/')
   {
    string hostAndPath=requestUrl.Substring(requestUrl.IndexOf("://")+3);
    serverUrl=requestUrl.Substring(0,requestUrl.IndexOf("://")+3)+hostAndPath.Substring(0,hostAndPath.IndexOf('/'))+serverUrl;
   }
   else if(serverUrl.IndexOf(":")<0)
   {
    serverUrl=requestUrl+this._applicationPath+serverUrl;
   }
   
   HttpContext.Current.Application["adminserverurl"]=serverUrl;
   HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
   HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
  }
  // nextclienturl is cached whether or not the URL, key and vector were already set, and its
  // presence is what skips this block on later requests.
  HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
 }
 
 // Same resolution and caching as the admin server, read from the userserver element.
 if(CurrentContext.GetApplication("userservernextclienturl")==null)
 {
  if(CurrentContext.GetApplication("userserverurl")==null)
  {
   string serverUrl=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
   if(serverUrl=="")
   {
    serverUrl=requestUrl+this._applicationPath;
   }
   else if(serverUrl[0]=='/')
   {
    string hostAndPath=requestUrl.Substring(requestUrl.IndexOf("://")+3);
    serverUrl=requestUrl.Substring(0,requestUrl.IndexOf("://")+3)+hostAndPath.Substring(0,hostAndPath.IndexOf('/'))+serverUrl;
   }
   else if(serverUrl.IndexOf(":")<0)
   {
    serverUrl=requestUrl+this._applicationPath+serverUrl;
   }
   
   HttpContext.Current.Application["userserverurl"]=serverUrl;
   HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
   HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
  }
  HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
 }
 
 if(CurrentContext.GetApplication("cmsurl")==null)
 {
  HttpContext.Current.Application["cmsurl"]=requestUrl+this._applicationPath;
 }

 // Set last, so a failure above leaves the block to be retried on the next request.
 HttpContext.Current.Application["cmsadminurl"]=requestUrl;
}

result.Append("\r\n");
if(this.QueryStringsiteid!=null)
{
 // The cookie is rewritten only when the site differs from the stored one, or when a given channel
 // differs from the one stored under that site's key.
 if(this.QueryStringsiteid!=CurrentContext.GetCookie("site","id")||(this.QueryStringchannelid!=null&&this.QueryStringchannelid!=CurrentContext.GetCookie("site",this.QueryStringsiteid))||(this.QueryString_channelid!=null&&this.QueryString_channelid!=CurrentContext.GetCookie("site",this.QueryStringsiteid)))
 {
  HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
  if(cookie==null)
  {
   cookie=new HttpCookie("site");
  }
  // Scoped to the application path and kept for 100 days, so the last site and channel are
  // remembered between visits.
  cookie.Path=HttpContext.Current.Request.ApplicationPath;
  cookie.Expires=DateTime.Now.AddDays(100);
  if(CurrentContext.GetCookie("site","id")!=this.QueryStringsiteid)
  {
   cookie["id"]=this.QueryStringsiteid;
  }
  if(this.QueryStringchannelid!=null)
  {
   cookie[this.QueryStringsiteid]=this.QueryStringchannelid;
  }
  if(this.QueryString_channelid!=null)
  {
   // Written after channelid, so _channelid wins when both are present.
   cookie[this.QueryStringsiteid]=this.QueryString_channelid;
  }
  HttpContext.Current.Response.Cookies.Add(cookie);
 }
}
}
  }
  
  /// <summary>
  /// Only acts when the session has no account id. If the login cookie exists, it tries a silent
  /// relogin; if that fails, throws, or the cookie is absent, it sends a script that moves the top
  /// window to the login page with the admin index as backurl.
  /// </summary>
  private void Control2(StringBuilder result)
  {

{if(CurrentContext.GetSession("adminserveraccountid")==null)
{
 if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
 {
  try
  {
   // The cookie data is decrypted and re-encrypted with the current time appended, using the admin
   // server's key and vector from application state. Control1 therefore has to have run first.
   string serverLoginText=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
   string clientLoginData=LordaTor.Security.AESEncrypt(serverLoginText+","+DateTime.Now,CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
   string responseText=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin"+"&data="+clientLoginData,10000,System.Text.Encoding.UTF8);
   if(responseText!="")
   {
    // The reply is split on commas: "12,Name" stores account id 12 and full name "Name". A
    // non-numeric first part or a missing second part throws and is handled by the catch below.
    HttpContext.Current.Session["adminserveraccountid"]=Int32.Parse(responseText.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
    HttpContext.Current.Session["adminserveraccountfullname"]=responseText.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
   }
   else
   {
    // Removing the cookie only affects this response's collection; the empty cookie added next,
    // with the same name, path and parent domain, overwrites the stored login data in the browser.
    HttpContext.Current.Response.Cookies.Remove("adminserveraccount");

    string[] hostPart=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);

    HttpCookie cookie=new HttpCookie("adminserveraccount");
    // Uses the last two host labels, so "a.b.c" gives ".b.c" and the empty cookie replaces one
    // shared across subdomains. When the host is an IP address or has a single label, the
    // domain is left empty.
    cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostPart.Length>1?"."+hostPart[hostPart.Length-2]+"."+hostPart[hostPart.Length-1]:"");
    cookie.Path="/";
    cookie.Expires=DateTime.Now.AddDays(1);
    cookie.HttpOnly=true;
    HttpContext.Current.Response.Cookies.Add(cookie);
    
    HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
    HttpContext.Current.Response.End();
   }
  }
  catch
  {
   HttpContext.Current.Response.Cookies.Remove("adminserveraccount");

   string[] hostPart=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);

   HttpCookie cookie=new HttpCookie("adminserveraccount");
   cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostPart.Length>1?"."+hostPart[hostPart.Length-2]+"."+hostPart[hostPart.Length-1]:"");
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
  }
  
  /// <summary>
  /// Held only while DataTable1 runs, and disposed at its end.
  /// </summary>
  private DataTable _dataTable1;
  private string _dataTable1Order;
  
  /// <summary>
  /// Requires the session account id, which Control2 ensures, and a numeric parentid. The first row
  /// is written without a leading comma and the rest with one. With 3 rows, row 0 is written, the
  /// limit becomes 1+2=3, rows 1 and 2 follow, and the while loop ends.
  /// </summary>
  private void DataTable1(StringBuilder result)
  {
_dataTable1Order="";

// A missing session id makes the Int32 cast throw.
_dataTable1=LordaTor.CMS.BLL.Utility.GetEditorSiteTop((Int32)CurrentContext.GetSession("adminserveraccountid"),Int32.Parse(QueryString_parentid),(byte)1);
if(_dataTable1!=null&&_dataTable1.Rows.Count>0)
{
 result.Append("\r\n");
 this._dataTable1Rows1RowIndex=0;
 while(_dataTable1.Rows.Count>this._dataTable1Rows1RowIndex)
 {
  result.Append("\r\n");
  DataTable1Rows1Row1(result);
  this._dataTable1Rows1RowIndex++;
  result.Append("\r\n");
  
  int _dataTable1Rows1RowCount=this._dataTable1Rows1RowIndex+(_dataTable1.Rows.Count-1);
  
  // The limit is capped at the row count, so the inner loop finishes all remaining rows after the
  // first.
  if(_dataTable1Rows1RowCount>_dataTable1.Rows.Count)
  {
   _dataTable1Rows1RowCount=_dataTable1.Rows.Count;
  }
  
  for(;this._dataTable1Rows1RowIndex<_dataTable1Rows1RowCount;this._dataTable1Rows1RowIndex++)
  {
   DataTable1Rows1Row2(result);
  }
  result.Append("\r\n");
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
result.Append("[");
// Each item is [id,'name',childCount,'link','icon','icon']. Only the name is quoted and
// HTML-encoded and script-escaped; ID and ChildCount are written bare.
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
result.Append(",");
result.Append("'");
result.Append(this.HtmlEncode1());
result.Append("'");
result.Append(",");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
result.Append(",");
result.Append("'");
result.Append("filecentermenu2.ashx?siteid=");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
result.Append("'");
result.Append(",");
result.Append("'");
result.Append("site.gif");
result.Append("'");
result.Append(",");
result.Append("'");
result.Append("site.gif");
result.Append("'");
result.Append("]");
  }
  
  /// <summary>
  /// HTML-encodes first, then escapes for a JavaScript string, so quotes and backslashes in the
  /// name cannot end the single-quoted literal.
  /// </summary>
  private string HtmlEncode1()
  {
   System.Text.StringBuilder source=new System.Text.StringBuilder();
   
   source.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
   return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(source.ToString()));
  }
  
  /// <summary>
  /// Same item format as DataTable1Rows1Row1, with a leading comma as the separator.
  /// </summary>
  private void DataTable1Rows1Row2(StringBuilder result)
  {
result.Append(",[");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
result.Append(",");
result.Append("'");
result.Append(this.HtmlEncode2());
result.Append("'");
result.Append(",");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
result.Append(",");
result.Append("'");
result.Append("filecentermenu2.ashx?siteid=");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
result.Append("'");
result.Append(",");
result.Append("'");
result.Append("site.gif");
result.Append("'");
result.Append(",");
result.Append("'");
result.Append("site.gif");
result.Append("'");
result.Append("]");
  }
  
  /// <summary>
  /// Identical to HtmlEncode1.
  /// </summary>
  private string HtmlEncode2()
  {
   System.Text.StringBuilder source=new System.Text.StringBuilder();
   
   source.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
   return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(source.ToString()));
  }
  
  /// <summary>
  /// Set by the loop in DataTable1 and read by its row writers and encoders, so it must point at a
  /// valid row before they are called.
  /// </summary>
  private int _dataTable1Rows1RowIndex;

  private DataTable _dataTable2;
  private string _dataTable2Order;
  
  /// <summary>
  /// Writes the IDs that GetSitePath returns for the numeric id, comma-separated and in the
  /// returned order. Rows with IDs 1, 4 and 9 give "1,4,9". The loop works the same way as the one
  /// in DataTable1.
  /// </summary>
  private void DataTable2(StringBuilder result)
  {
_dataTable2Order="";

_dataTable2=LordaTor.CMS.BLL.Utility.GetSitePath(Int32.Parse(QueryString_id));
if(_dataTable2!=null&&_dataTable2.Rows.Count>0)
{
 result.Append("\r\n");
 this._dataTable2Rows1RowIndex=0;
 while(_dataTable2.Rows.Count>this._dataTable2Rows1RowIndex)
 {
  result.Append("\r\n");
  DataTable2Rows1Row1(result);
  this._dataTable2Rows1RowIndex++;
  result.Append("\r\n");
  
  int _dataTable2Rows1RowCount=this._dataTable2Rows1RowIndex+(_dataTable2.Rows.Count-1);
  
  if(_dataTable2Rows1RowCount>_dataTable2.Rows.Count)
  {
   _dataTable2Rows1RowCount=_dataTable2.Rows.Count;
  }
  
  for(;this._dataTable2Rows1RowIndex<_dataTable2Rows1RowCount;this._dataTable2Rows1RowIndex++)
  {
   DataTable2Rows1Row2(result);
  }
  result.Append("\r\n");
 }
 result.Append("\r\n");
}

if(_dataTable2!=null)
{
 _dataTable2.Dispose();
 _dataTable2=null;
}
  }
  
  private void DataTable2Rows1Row1(StringBuilder result)
  {
// Writes the first ID with no separator before it.
result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
  }
  
  private void DataTable2Rows1Row2(StringBuilder result)
  {
result.Append(",");
result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
  }
  
  /// <summary>
  /// Shared with DataTable2's row writers in the same way as _dataTable1Rows1RowIndex.
  /// </summary>
  private int _dataTable2Rows1RowIndex;
 }
}
