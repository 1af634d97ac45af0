/*
 * Builds the admin page that binds templates to a site, accumulating HTML in Result. A caller
 * fills the public query and form fields, then calls GenerateActivePage or GenerateStaticPage, and
 * both run Load. Load updates the "site" cookie and may redirect to a remembered tab. It then runs
 * Control1 (caches server URLs from application.config in application state), Control2 (restores
 * the admin session or sends the browser to login), an account check, Control3 (performs the
 * posted _action) and DataRow1 (loads the site row and writes the form). GetBaseUrl and GetUrl
 * rebuild links from the current query values.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.Security;
using System.Collections.Generic;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.BSDevelop.BLL;
using LordaTor.CMS.BLL;
using LordaTor.CMS.Web.admin;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
/// <summary>
/// One instance produces one page per Load call. It is disposable because _dataRow1 can hold the
/// DataTable behind the loaded site row between DataRow1 and Dispose.
/// </summary>
public class updatesitetemplate:IDisposable
{
/// <summary>
/// Receives the whole generated page. Load clears it first, so calling a Generate method twice does
/// not append a second copy.
/// </summary>
public System.Text.StringBuilder Result = new System.Text.StringBuilder(5837);

/// <summary>
/// The query-string fields are read but never assigned in this class, so they must be filled before
/// a Generate method runs. A null value means the parameter was absent, and GetBaseUrl and GetUrl
/// then leave it out of the links they build.
/// </summary>
public string QueryStringid;
public string QueryString_tab;
public string QueryStringsiteid;
public string QueryStringchannelid;
public string QueryString_channelid;
public string QueryString_action;

/// <summary>
/// Each form field is an array holding every value posted under that name. Control3 joins text
/// fields with commas and parses only element [0] of numeric fields, so a numeric field that was
/// not posted makes that action throw.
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

string _applicationPath;
string _physicalApplicationPath;
string _directoryPath;
/// <summary>
/// Set by the Generate methods and read by GetUrl to choose between file-name links and
/// query-string links.
/// </summary>
bool _isStaticMode;
bool _hasBaseFileName;
string _generateBaseFileName;
string _generateFileExtension;

/// <summary>
/// Built once per Load. The form's action attribute appends "=updatesitetemplate" to it.
/// </summary>
string __actionUrl;
string _Url;

/// <summary>
/// The site row loaded by DataRow1 and read by the HtmlEncode helpers. It is reset to null after
/// rendering so that Dispose does not dispose its table a second time.
/// </summary>
DataRow _dataRow1;
/// <summary>
/// Filled by Control3. A success message is shown inside the page by DataRow1, and a failure
/// message is shown as a dialog at the end of Load.
/// </summary>
bool _actionResult;
string _message;

public updatesitetemplate(string applicationPath,string physicalApplicationPath,string directoryPath)
{
_applicationPath=applicationPath;
_physicalApplicationPath=physicalApplicationPath;
_directoryPath=directoryPath;
}//Construct function
~updatesitetemplate()
{
Dispose(false);
}

/// <summary>
/// Disposing the row's owning DataTable releases the loaded site data. The null check makes
/// repeated calls harmless.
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


public StringBuilder GenerateActivePage()
{
_isStaticMode=false;
Load();
return Result;
}

/// <summary>
/// The returned fileName comes from GetUrl(null,null) after Load, so it reflects the query values.
/// With no base name and QueryStringid "5", the name is "updatesitetemplateid5" plus extension.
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
_generateBaseFileName="updatesitetemplate";
}
_generateFileExtension=extension;
Load();
fileName=GetUrl(null,null);
return Result;
}

private void Load()
{
_Url=GetBaseUrl(null);
// The key "_action" matches none of the parameter names, so every present parameter is kept. With
// id=5 this gives "...updatesitetemplate.ashx?id=5&_action", and with no parameters it gives
// "...updatesitetemplate.ashx?_action".
__actionUrl=GetBaseUrl("_action")+"_action";
System.Text.StringBuilder result=Result;
if(result.Length>0)
{
result.Remove(0,result.Length);
}
// Remembers the site id in the "site" cookie for 100 days, but only when the cookie value differs,
// so an unchanged id causes no Set-Cookie header.
if((QueryStringid!=null)&&(CurrentContext.GetCookie("site","id")!=QueryStringid))
{
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
if(cookie==null)
{
cookie=new HttpCookie("site");
}
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=DateTime.Now.AddDays(100);
cookie["id"]=QueryStringid;
HttpContext.Current.Response.Cookies.Add(cookie);
}
result.Append("\r\n");
// Without _tab, a remembered tab of "1", "3" or "4" sends the browser to that tab's page;
// Response.Redirect ends the request. Any other remembered value stays on this page. With _tab,
// the choice is stored so later visits return to it.
if(QueryString_tab==null)
{
if(CurrentContext.GetCookie("site","updatesitetab")=="1")
{
HttpContext.Current.Response.Redirect("updatesite.ashx?id="+QueryStringid);
}
else if(CurrentContext.GetCookie("site","updatesitetab")=="3")
{
HttpContext.Current.Response.Redirect("listmanager.ashx?siteid="+QueryStringid);
}
else if(CurrentContext.GetCookie("site","updatesitetab")=="4")
{
HttpContext.Current.Response.Redirect("listeditor.ashx?siteid="+QueryStringid);
}
}
else
{
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
if(cookie==null)
{
cookie=new HttpCookie("site");
}
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=DateTime.Now.AddDays(100);
cookie["updatesitetab"]=QueryString_tab;
HttpContext.Current.Response.Cookies.Add(cookie);
}
result.Append("\r\n");
Control1(result);
result.Append("\r\n");
Control2(result);
result.Append("\r\n");
// Control2 must run before this line. It either sets the session account id or ends the response,
// because unboxing a missing session value to int would throw. Any account id other than 10001
// gets a short text reply and the response ends.
if(((int)CurrentContext.GetSession("adminserveraccountid"))!=10001)
{
result.Append("\r\n没有权限\r\n");
HttpContext.Current.Response.End();
result.Append("\r\n");
}
result.Append("\r\n");
// The posted action runs before DataRow1 reads the site, so the form shows values that already
// include the update.
Control3(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n</head>\r\n<body>\r\n");
DataRow1(result);
result.Append("\r\n</body>\r\n</html>\r\n");
// Only failures are reported here, as a script dialog after </html>. Successful messages were
// written inside the page by DataRow1. Line breaks become <br/>, but the text is not otherwise
// escaped.
if((!_actionResult)&&!string.IsNullOrEmpty(_message))
{
result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
result.Append(_message.Replace("\r\n","<br/>"));
result.Append("\");</script>\r\n");
}
}

/// <summary>
/// Starts with the page path and a "?", appends id, siteid and channelid when present, except the
/// one named by key, and adds a trailing "&amp;" if anything was appended. This lets callers
/// concatenate another "name=value". Only siteid and channelid are URL-encoded.
/// </summary>
private string GetBaseUrl(string key)
{
string url=_directoryPath+"updatesitetemplate.ashx?";
bool first=true;
if(key!="id")
{
if(QueryStringid!=null)
{
first=false;
url=url+"id="+QueryStringid;
}
}
if(key!="siteid")
{
if(QueryStringsiteid!=null)
{
if(first)
{
first=false;
url=url+"siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
}
else
{
url=url+"&siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
}
}
}
if(key!="channelid")
{
if(QueryStringchannelid!=null)
{
if(first)
{
first=false;
url=url+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
else
{
url=url+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
}
}
if(!first)
{
url=url+"&";
}
return url;
}

/// <summary>
/// key names one parameter to override with value, and a null value drops that parameter. In query
/// mode, GetUrl(null,null) with id 5 and siteid "a" returns "?id=5&amp;siteid=a".
/// </summary>
private string GetUrl(string key,string value)
{
string url;
if(_isStaticMode)
{
url=_generateBaseFileName;
// When a base name was supplied, query values are ignored. A name that is empty or ends in "/"
// gets "index", and the extension is added only for the page's own name (key null) or a non-folder
// link.
if(_hasBaseFileName)
{
if(key==null)
{
if((url=="")||(url[url.Length-1]=='/'))
{
url+="index";
}
url+=_generateFileExtension;
}
else if(value==null)
{
if((url=="")||(url[url.Length-1]=='/'))
{
url+="index";
}
}
else if(url=="")
{
url=".";
}
else if(url[url.Length-1]!='/')
{
url+=_generateFileExtension;
}
}
else
{
// Without a base name, the parameters are concatenated without separators after the default name.
// For example, id 5 and siteid 7 give "updatesitetemplateid5siteid7".
if(key=="id")
{
if(value!=null)
{
url=url+"id"+value;
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringid))
{
url=url+"id"+QueryStringid;
}
}
if(key=="siteid")
{
if(value!=null)
{
url=url+"siteid"+HttpUtility.UrlEncode(value);
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringsiteid))
{
url=url+"siteid"+HttpUtility.UrlEncode(QueryStringsiteid);
}
}
if(key=="channelid")
{
if(value!=null)
{
url=url+"channelid"+HttpUtility.UrlEncode(value);
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringchannelid))
{
url=url+"channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
}
}
// A link that overrides a key with a null value gets no extension. Every other link gets the
// extension.
if((key==null)||(value!=null))
{
url+=_generateFileExtension;
}
}
return url;
}
else
{
url="?";
bool first=true;
if(key=="id")
{
if(value!=null)
{
first=false;
url=url+"id="+value;
}
}
else
{
if(QueryStringid!=null)
{
first=false;
url=url+"id="+QueryStringid;
}
}
if(key=="siteid")
{
if(value!=null)
{
if(first)
{
first=false;
url=url+"siteid="+HttpUtility.UrlEncode(value);
}
else
{
url=url+"&siteid="+HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringsiteid!=null)
{
if(first)
{
first=false;
url=url+"siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
}
else
{
url=url+"&siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
}
}
}
if(key=="channelid")
{
if(value!=null)
{
if(first)
{
first=false;
url=url+"channelid="+HttpUtility.UrlEncode(value);
}
else
{
url=url+"&channelid="+HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringchannelid!=null)
{
if(first)
{
first=false;
url=url+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
else
{
url=url+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
}
}
return url;
}
}

//Control

private void Control1(System.Text.StringBuilder result)
{
// Runs only until "cmsadminurl" is set in application state, so application.config is read once
// per application. Each server URL is resolved and cached only when not already present.
if(CurrentContext.GetApplication("cmsadminurl")==null)
{
string currentUrl=HttpContext.Current.Request.Url.AbsoluteUri;
if(currentUrl.IndexOf('?')>-1)
{
currentUrl=currentUrl.Substring(0,currentUrl.IndexOf('?'));
}
currentUrl=currentUrl.Substring(0,currentUrl.LastIndexOf('/')+1);
XmlDocument document=ConfigFile.Read(_physicalApplicationPath+"application.config");
if(CurrentContext.GetApplication("adminservernextclienturl")==null)
{
if(CurrentContext.GetApplication("adminserverurl")==null)
{
string url=document.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(url=="")
{
url=currentUrl+_applicationPath;
}
else if(url[0]=='/')
{
// The search for "/" in hostPart always succeeds because currentUrl ends with "/" after the
// trimming above.
string hostPart=currentUrl.Substring(currentUrl.IndexOf("://")+3);
url=currentUrl.Substring(0,currentUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+url;
}
else if(url.IndexOf(":")<0)
{
url=currentUrl+_applicationPath+url;
}
HttpContext.Current.Application["adminserverurl"]=url;
HttpContext.Current.Application["adminserverkey"]=document.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"]=document.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["adminservernextclienturl"]=document.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
// Same resolution and caching as for the admin server, applied to the userserver element.
if(CurrentContext.GetApplication("userservernextclienturl")==null)
{
if(CurrentContext.GetApplication("userserverurl")==null)
{
string url=document.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(url=="")
{
url=currentUrl+_applicationPath;
}
else if(url[0]=='/')
{
string hostPart=currentUrl.Substring(currentUrl.IndexOf("://")+3);
url=currentUrl.Substring(0,currentUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+url;
}
else if(url.IndexOf(":")<0)
{
url=currentUrl+_applicationPath+url;
}
HttpContext.Current.Application["userserverurl"]=url;
HttpContext.Current.Application["userserverkey"]=document.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"]=document.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"]=document.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
if(CurrentContext.GetApplication("cmsurl")==null)
{
HttpContext.Current.Application["cmsurl"]=currentUrl+_applicationPath;
}
HttpContext.Current.Application["cmsadminurl"]=currentUrl;
}
result.Append("\r\n");
// The "site" cookie stores the current site under "id" and, for each site, its last channel under
// a subkey named by the site id. It is rewritten only when one of these differs from the query.
if(QueryStringsiteid!=null)
{
if(QueryStringsiteid!=CurrentContext.GetCookie("site","id")
||(QueryStringchannelid!=null)&&(QueryStringchannelid!=CurrentContext.GetCookie("site",QueryStringsiteid))
||(QueryString_channelid!=null)&&(QueryString_channelid!=CurrentContext.GetCookie("site",QueryStringsiteid)))
{
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
if(cookie==null)
{
cookie=new HttpCookie("site");
}
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=DateTime.Now.AddDays(100);
if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
{
cookie["id"]=QueryStringsiteid;
}
if(QueryStringchannelid!=null)
{
cookie[QueryStringsiteid]=QueryStringchannelid;
}
// When both channelid and _channelid are present, _channelid wins because it is written last.
if(QueryString_channelid!=null)
{
cookie[QueryStringsiteid]=QueryString_channelid;
}
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
}

private void Control2(System.Text.StringBuilder result)
{
// With no session account, the encrypted account cookie is used to log in again silently. Failing
// that, the top window is sent to the admin server's login page, with this admin's index.html as
// backurl.
if(CurrentContext.GetSession("adminserveraccountid")==null)
{
if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
{
string accountData=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
// The decrypted account data is re-encrypted together with the current time and sent to the admin
// server's relogin action.
string reloginData=LordaTor.Security.AESEncrypt(accountData+","+DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
string reloginResult;
string[] hostLabels;
HttpCookie adminserveraccountcookie;
string[] hostLabels1;
HttpCookie adminserveraccountcookie1;
try
{
reloginResult=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
if(reloginResult!="")
{
// A non-empty reply is read as comma-separated values. The first value is parsed as the numeric
// account id and the second is the full name. A reply without both values throws and is handled by
// the catch below.
HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
}
else
{
// An empty reply removes the pending response cookie and adds an empty "adminserveraccount" cookie
// in its place, which overwrites the browser's copy before the redirect.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
adminserveraccountcookie=new HttpCookie("adminserveraccount");
// When the host is not an IP address and has at least two labels, the cookie domain is
// the last two labels, e.g. "a.b.c" gives ".b.c". Otherwise the domain is empty.
adminserveraccountcookie.Domain=((HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns)&&((hostLabels.Length)>1))?("."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]):("");
adminserveraccountcookie.Path="/";
adminserveraccountcookie.Expires=DateTime.Now.AddDays(1.0);
adminserveraccountcookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(adminserveraccountcookie);
HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
HttpContext.Current.Response.End();
}
}
catch
{
// Any exception from the request, decryption or parsing gets the same handling: the cookie is
// cleared under the same domain rule, and the browser is sent to login.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
hostLabels1=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
adminserveraccountcookie1=new HttpCookie("adminserveraccount");
adminserveraccountcookie1.Domain=((HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns)&&((hostLabels1.Length)>1))?("."+hostLabels1[hostLabels1.Length-2]+"."+hostLabels1[hostLabels1.Length-1]):("");
adminserveraccountcookie1.Path="/";
adminserveraccountcookie1.Expires=DateTime.Now.AddDays(1.0);
adminserveraccountcookie1.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(adminserveraccountcookie1);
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

private void Control3(System.Text.StringBuilder result)
{
result.Append("\r\n");
if(QueryString_action!=null)
{
switch(QueryString_action)
{
case "addsite":
string host=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
host=host.Substring(0,host.LastIndexOf("/")+1);
_actionResult=LordaTor.CMS.BLL.Action.AddSite(ref _message,host,int.Parse(Formparentid[0]),LordaTor.Text.Join(Formfullname,","),(byte)(int.Parse(Formmode[0])),LordaTor.Text.Join(Formnaturallanguage,","),LordaTor.Text.Join(Formcopyright,","),LordaTor.Text.Join(Formicp,","),LordaTor.Text.Join(Formsummary,","),LordaTor.Text.Join(Formimageurl,","),LordaTor.Text.Join(Formtags,","),LordaTor.Text.Join(Formseotitle,","),LordaTor.Text.Join(Formseokeywords,","),LordaTor.Text.Join(Formseodescription,","),LordaTor.Text.Join(Formtrackingcodes,","),LordaTor.Text.Join(Formconnectionname,","),int.Parse(Formhtmlserverid[0]),int.Parse(Formwaphtmlserverid[0]),int.Parse(Formimageserverid[0]),int.Parse(Formmediaserverid[0]),int.Parse(Formotherserverid[0]),LordaTor.Text.Join(Formisopened,",")==null,"","","","","","","","");
break;
case "updatesite":
_actionResult=LordaTor.CMS.BLL.Action.UpdateSite(ref _message,_physicalApplicationPath,int.Parse(QueryStringid),int.Parse(Formparentid[0]),LordaTor.Text.Join(Formfullname,","),(byte)(int.Parse(Formmode[0])),LordaTor.Text.Join(Formnaturallanguage,","),LordaTor.Text.Join(Formcopyright,","),LordaTor.Text.Join(Formicp,","),LordaTor.Text.Join(Formsummary,","),LordaTor.Text.Join(Formimageurl,","),LordaTor.Text.Join(Formtags,","),LordaTor.Text.Join(Formseotitle,","),LordaTor.Text.Join(Formseokeywords,","),LordaTor.Text.Join(Formseodescription,","),LordaTor.Text.Join(Formtrackingcodes,","),int.Parse(Formhtmlserverid[0]),int.Parse(Formwaphtmlserverid[0]),int.Parse(Formimageserverid[0]),int.Parse(Formmediaserverid[0]),int.Parse(Formotherserverid[0]),LordaTor.Text.Join(Formisopened,",")==null);
break;
case "updatesitetemplate":
// The template paths are joined from the posted arrays, so the fields rendered inside HTML
// comments are simply absent from the post.
_actionResult=LordaTor.CMS.BLL.Action.UpdateSite(ref _message,int.Parse(QueryStringid),LordaTor.Text.Join(Formindextemplatepath,","),LordaTor.Text.Join(Formsearchtemplatepath,","),LordaTor.Text.Join(Formsearchquotetemplatepath,","),LordaTor.Text.Join(Formsearcharticletemplatepath,","),LordaTor.Text.Join(Formwapindextemplatepath,","),LordaTor.Text.Join(Formwapsearchtemplatepath,","),LordaTor.Text.Join(Formwapsearchquotetemplatepath,","),LordaTor.Text.Join(Formwapsearcharticletemplatepath,","));
break;
case "incsitetopnumber":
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

private void DataRow1(System.Text.StringBuilder result)
{
// A missing site row renders nothing between <body> and </body>. A non-numeric or missing id
// throws here.
_dataRow1=LordaTor.CMS.BLL.Utility.GetEditSite(int.Parse(QueryStringid));
if(_dataRow1!=null)
{
result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
result.Append(HtmlEncode1());
// Tab links carry the matching _tab value, so following one records that tab in the cookie on the
// target page.
result.Append("</h2></td>\r\n<td align=\"right\"><label>显示:</label><a href=\"updatesite.ashx?_tab=1&id=");
result.Append(_dataRow1["ID"].ToString());
result.Append("\" target=\"_self\">基本信息</a>/<b>模板绑定</b>/<a href=\"listmanager.ashx?_tab=3&siteid=");
result.Append(_dataRow1["ID"].ToString());
result.Append("\" target=\"_self\">管理员设置</a>/<a href=\"listeditor.ashx?_tab=4&siteid=");
result.Append(_dataRow1["ID"].ToString());
// The form posts multipart data to __actionUrl, which Control3 then handles as the
// "updatesitetemplate" action.
result.Append("\" target=\"_self\">编辑人员设置</a></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"channel\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
result.Append(__actionUrl);
result.Append("=updatesitetemplate\" onsubmit=\"\" style=\"float:left\">\r\n<table>\r\n<tr><td>站点首页模板:</td><td><input id=\"indextemplatepath\" name=\"indextemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode2());
// The general search and WAP search rows are wrapped in HTML comments, so their values are written
// into the markup but not shown or posted.
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('indextemplatepath'))\">选择</button></td></tr>\r\n<!--<tr><td>搜索页模板:</td><td><input id=\"searchtemplatepath\" name=\"searchtemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode3());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('searchtemplatepath'))\">选择</button></td></tr>-->\r\n<tr><td>引用搜索页模板:</td><td><input id=\"searchquotetemplatepath\" name=\"searchquotetemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode4());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('searchquotetemplatepath'))\">选择</button></td></tr>\r\n<tr><td>文章搜索页模板:</td><td><input id=\"searcharticletemplatepath\" name=\"searcharticletemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode5());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('searcharticletemplatepath'))\">选择</button></td></tr>\r\n<tr><td>WAP站点首页模板:</td><td><input id=\"wapindextemplatepath\" name=\"wapindextemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode6());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('wapindextemplatepath'))\">选择</button></td></tr>\r\n<!--<tr><td>WAP搜索页模板:</td><td><input id=\"wapsearchtemplatepath\" name=\"wapsearchtemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode7());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('wapsearchtemplatepath'))\">选择</button></td></tr>-->\r\n<tr><td>WAP引用搜索页模板:</td><td><input id=\"wapsearchquotetemplatepath\" name=\"wapsearchquotetemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode8());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('wapsearchquotetemplatepath'))\">选择</button></td></tr>\r\n<tr><td>WAP文章搜索页模板:</td><td><input id=\"wapsearcharticletemplatepath\" name=\"wapsearcharticletemplatepath\" maxlength=\"100\" value=\"");
result.Append(HtmlEncode9());
result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('wapsearcharticletemplatepath'))\">选择</button></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n</table>\r\n</form>\r\n\r\n<div id=\"message\">\r\n");
// Only successful actions show their message here. Failures are shown by the dialog at the end of
// Load.
if(_actionResult&&!string.IsNullOrEmpty(_message))
{
result.Append("\r\n提示:");
result.Append(_message.Replace("\r\n","<br/>"));
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n");
// The table is released as soon as rendering ends and the field is cleared, so a later Dispose
// skips it.
_dataRow1.Table.Dispose();
_dataRow1=null;
}
}


//HtmlEncode

private string HtmlEncode1()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["FullName"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode2()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["IndexTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode3()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["SearchTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode4()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["SearchQuoteTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode5()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["SearchArticleTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode6()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["WapIndexTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode7()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["WapSearchTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode8()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["WapSearchQuoteTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

private string HtmlEncode9()
{
System.Text.StringBuilder sb=new StringBuilder();
sb.Append(_dataRow1["WapSearchArticleTemplatePath"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
}

}
}
