/*
 * Builds the HTML for an admin top navigation bar into a reusable StringBuilder, either for a live
 * request or for saving as a static file. Both entry points set mode flags and call Load. Load
 * first runs Control1, which caches server URLs from application.config in application state and
 * records the site and channel choice in a "site" cookie. It then runs Control2, which restores
 * the admin session from an encrypted cookie or redirects to login, before appending the page
 * markup and a closing script chosen by DataTable1. GetBaseUrl and GetUrl build links from the
 * query-string fields, which callers set before generating.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Xml;
using System.Web;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;
namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
public  class top:IDisposable
{
/// <summary>
/// Query-string values set by the caller before generation; null means absent, and they drive both
/// the cookie update in Control1 and the links from GetBaseUrl and GetUrl.
/// </summary>
public			string QueryStringsiteid;
public			string QueryStringchannelid;
public			string QueryString_channelid;
/// <summary>
/// Shared output buffer that both generate methods return as the same object; Load empties it
/// first, so one instance can be regenerated.
/// </summary>
public			StringBuilder Result=new StringBuilder(3892);
private			string _applicationPath;
private			string _physicalApplicationPath;
private			string _directoryPath;
/// <summary>
/// Static-mode settings written by GenerateStaticPage and read by GetUrl; GenerateActivePage resets
/// only _isStaticMode, so the other three keep earlier values.
/// </summary>
private			bool _isStaticMode;
private			bool _hasBaseFileName;
private			string _generateBaseFileName;
private			string _generateFileExtension;
private			string _Url;
/// <summary>
/// Holds the table only while DataTable1 inspects it; that method disposes and nulls it, so Dispose
/// normally finds it null.
/// </summary>
private			DataTable _dataTable1;
private			string _dataTable1Order;
public top(string applicationPath,string physicalApplicationPath,string directoryPath)
{
_applicationPath=applicationPath;
_physicalApplicationPath=physicalApplicationPath;
_directoryPath=directoryPath;
}
~top()
{
Dispose(false);
}
/// <summary>
/// The same cleanup runs from Dispose and from the finalizer, because isDisposing is never checked.
/// </summary>
protected virtual void Dispose(bool isDisposing)
{
if(_dataTable1!=null)
{
_dataTable1.Dispose();
_dataTable1=null;
}
}
#region IDisposable Members
public void Dispose()
{
Dispose(true);
GC.SuppressFinalize(this);
}
#endregion
public StringBuilder GenerateActivePage()
{
_isStaticMode=false;
Load();
return Result;
}
/// <summary>
/// fileName comes from GetUrl(null,null): baseFileName "news/" with extension ".html" gives
/// "news/index.html", and a null baseFileName with siteid "3" and no channel gives
/// "topsiteid3.html".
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
_generateBaseFileName="top";
}
_generateFileExtension=extension;
Load();
fileName=GetUrl(null,null);
return Result;
}
private void Load()
{
_Url=GetBaseUrl(null);
StringBuilder result=Result;
// Clearing the buffer keeps a second Load on the same instance from appending to the previous
// page.
if(result.Length>0)
{
result.Remove(0,result.Length);
}
// Control1 and Control2 run before any markup; when Control2 redirects, Response.End stops the
// request and nothing below is reached.
Control1(result);
result.Append("\r\n");
Control2(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/top.css\" type=\"text/css\">\r\n<script src=\"js/utility.js\"></script>\r\n<script>\r\nvar current;\r\nfunction SetCurrent(obj){\r\nif(current==null){\r\ncurrent=document.getElementById(\"workprompt\");\r\n}\r\ncurrent.className=\"\";\r\ncurrent=obj;\r\ncurrent.className=\"strong\";\r\n}\r\n</script>\r\n</head>\r\n<body>\r\n<div id=\"ygmatop\">\r\n<ul id=\"ygnav\">\r\n<li><a id=\"workprompt\" href=\"workprompt.html\" target=\"center\" onclick=\"SetCurrent(this)\">工作提示</a> </li>\r\n");
// The session value is cast to int; the extra admin menu entries are added only when the account
// id equals 10001, and the same test is repeated at each optional block.
if(((int)CurrentContext.GetSession("adminserveraccountid")==10001))
{
result.Append("\r\n<li><a id=\"deploysite\"  href=\"deploysite.html\" target=\"center\" onclick=\"SetCurrent(this)\">站点部署</a></li>\r\n<li><a href=\"deployserver.html\" target=\"center\" onclick=\"SetCurrent(this)\">文件服务器部署</a></li>\r\n<li><a href=\"deploychannel.html\" target=\"center\" onclick=\"SetCurrent(this)\">频道部署</a></li>\r\n<li><a href=\"bsdevelop/index.ashx\" target=\"center\" onclick=\"SetCurrent(this)\">模板管理</a></li>\r\n");
}
result.Append("\r\n<li><a href=\"contentcenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">内容中心</a></li>\r\n<li><a href=\"checkcenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">审核站</a></li>\r\n<li><a href=\"nopassedcenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">退稿站</a></li>\r\n<li><a href=\"deletedcenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">回收站</a></li>\r\n<li><a href=\"filecenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">文件管理</a></li>\r\n");
if(((int)CurrentContext.GetSession("adminserveraccountid")==10001))
{
result.Append("\r\n<li><a href=\"");
// This link goes to the admin server URL that Control1 cached, which can be a different host from
// this page.
result.Append(CurrentContext.GetApplicationString("adminserverurl"));
result.Append("admin/listaccount.ashx\" target=\"center\" onclick=\"SetCurrent(this)\">账号管理</a></li>\r\n");
}
result.Append("\r\n<li><a href=\"workstatisticscenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">统计</a></li>\r\n<!--<li><a href=\"logcenter.html\" target=\"center\" onclick=\"SetCurrent(this)\">日志</a></li>-->\r\n");
if(((int)CurrentContext.GetSession("adminserveraccountid")==10001))
{
result.Append("\r\n<li class=\"last\"><a href=\"setting.ashx\" target=\"center\" onclick=\"SetCurrent(this)\">设置</a></li>\r\n");
}
// The password and logout links both pass backurl as the url-encoded cmsadminurl followed by
// "index.html".
result.Append("\r\n</ul>\r\n<ul id=\"ygmahelp\">\r\n<li>\r\n你好, <a href=\"");
result.Append(CurrentContext.GetApplicationString("adminserverurl"));
result.Append("updateloginpassword.ashx?backurl=");
result.Append(UrlEncode1());
result.Append("\" target=\"_top\" title=\"修改密码\"><strong style=\"color:rgb(0,0,0);\">");
result.Append(CurrentContext.GetSessionString("adminserveraccountid"));
result.Append("</strong></a>&nbsp;\r\n<a href=\"");
result.Append(CurrentContext.GetApplicationString("adminserverurl"));
result.Append("login.ashx?_action=exit&backurl=");
result.Append(UrlEncode2());
result.Append("\" target=\"_top\" class=\"last sio\">退出</a>\r\n</li>\r\n</ul>\r\n</div>\r\n<div id=\"ygmabot\"></div>\r\n</body>\r\n</html>\r\n");
// The selection script from DataTable1 is appended after the closing html tag.
DataTable1(result);
}
/// <summary>
/// Builds the self link with a trailing separator so callers can append a parameter. With directory
/// "admin/", siteid "3" and channelid "7", key null gives
/// "admin/top.ashx?siteid=3&amp;channelid=7&amp;", key "siteid" gives
/// "admin/top.ashx?channelid=7&amp;", and with neither set the result is "admin/top.ashx?".
/// </summary>
private string GetBaseUrl(string key)
{
string url=_directoryPath+"top.ashx?";
bool first=true;
if(key!="siteid" && QueryStringsiteid!=null)
{
first=false;
url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
}
if(key!="channelid" && QueryStringchannelid!=null)
{
if(first)
{
first=false;
url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
else
{
url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
}
if(!first)
{
url+="&";
}
return url;
}
/// <summary>
/// key names the parameter to override with value, a null value drops that parameter, and key null
/// keeps the current query values.
/// </summary>
private string GetUrl(string key,string value)
{
if(_isStaticMode)
{
string url=_generateBaseFileName;
if(_hasBaseFileName)
{
if(key==null)
{
// An empty base or one ending in '/' is treated as a directory, so "index" is added before the
// extension.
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
// Without a base name, parameters are joined with no separators, e.g.
// "top"+"siteid3"+"channelid7"; empty query values are skipped here, though active mode does
// include them.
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
else
{
// Active mode returns a query string only; siteid "3" with key "channelid" and value "9" gives
// "?siteid=3&channelid=9", and with nothing set it returns "?".
string url="?";
bool first=true;
if(key=="siteid")
{
if(value!=null)
{
first=false;
url+="siteid="+HttpUtility.UrlEncode(value);
}
}
else if(QueryStringsiteid!=null)
{
first=false;
url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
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
url+="&channelid="+HttpUtility.UrlEncode(value);
}
}
}
else if(QueryStringchannelid!=null)
{
if(first)
{
first=false;
url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
else
{
url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
}
}
return url;
}
}
private void Control1(StringBuilder result)
{
// cmsadminurl is written last in this block, so the configuration reading runs only while that
// entry is missing from application state.
if(CurrentContext.GetApplication("cmsadminurl")==null)
{
#region Application处理
string currentPath=HttpContext.Current.Request.Url.AbsoluteUri;
if(currentPath.IndexOf('?')>-1)
{
currentPath=currentPath.Substring(0,currentPath.IndexOf('?'));
}
currentPath=currentPath.Substring(0,currentPath.LastIndexOf('/')+1);
XmlDocument xmlDocument=IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
if(CurrentContext.GetApplication("adminservernextclienturl")==null)
{
if(CurrentContext.GetApplication("adminserverurl")==null)
{
string serverurl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(serverurl=="")
{
serverurl=currentPath+_applicationPath;
}
else if(serverurl[0]=='/')
{
string hostPath=currentPath.Substring(currentPath.IndexOf("://")+3);
serverurl=currentPath.Substring(0,currentPath.IndexOf("://")+3)+hostPath.Substring(0,hostPath.IndexOf('/'))+serverurl;
}
else if(serverurl.IndexOf(":")<0)
{
serverurl=currentPath+_applicationPath+serverurl;
}
HttpContext.Current.Application["adminserverurl"]=serverurl;
// The key and vector stored here are what Control2 passes to AESDecrypt and AESEncrypt.
HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
// nextclienturl is refreshed whenever its own entry is missing, even if serverurl is already
// cached.
HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
// Resolves the user server entry with the same rules as the admin server above.
if(CurrentContext.GetApplication("userservernextclienturl")==null)
{
if(CurrentContext.GetApplication("userserverurl")==null)
{
string serverurl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(serverurl=="")
{
serverurl=currentPath+_applicationPath;
}
else if(serverurl[0]=='/')
{
string hostPath=currentPath.Substring(currentPath.IndexOf("://")+3);
serverurl=currentPath.Substring(0,currentPath.IndexOf("://")+3)+hostPath.Substring(0,hostPath.IndexOf('/'))+serverurl;
}
else if(serverurl.IndexOf(":")<0)
{
serverurl=currentPath+_applicationPath+serverurl;
}
HttpContext.Current.Application["userserverurl"]=serverurl;
HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
if(CurrentContext.GetApplication("cmsurl")==null)
{
HttpContext.Current.Application["cmsurl"]=currentPath+_applicationPath;
}
HttpContext.Current.Application["cmsadminurl"]=currentPath;
#endregion
}
result.Append("\r\n");
if(QueryStringsiteid!=null)
{
// The cookie is rewritten only when the site id differs from the stored "id", or when a given
// channel id differs from the value stored under a subkey named after the site id.
if(QueryStringsiteid!=CurrentContext.GetCookie("site","id") || (QueryStringchannelid!=null && QueryStringchannelid!=CurrentContext.GetCookie("site",QueryStringsiteid)) || (QueryString_channelid!=null && QueryString_channelid!=CurrentContext.GetCookie("site",QueryStringsiteid)))
{
HttpCookie httpCookie=HttpContext.Current.Request.Cookies["site"];
if(httpCookie==null)
{
httpCookie=new HttpCookie("site");
}
httpCookie.Path=HttpContext.Current.Request.ApplicationPath;
// The cookie is scoped to the application path and lasts 100 days.
httpCookie.Expires=DateTime.Now.AddDays(100.00);
if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
{
httpCookie["id"]=QueryStringsiteid;
}
if(QueryStringchannelid!=null)
{
httpCookie[QueryStringsiteid]=QueryStringchannelid;
}
// QueryString_channelid is written after QueryStringchannelid under the same subkey, so it wins
// when both are present.
if(QueryString_channelid!=null)
{
httpCookie[QueryStringsiteid]=QueryString_channelid;
}
HttpContext.Current.Response.Cookies.Add(httpCookie);
}
}
}
private void Control2(StringBuilder result)
{
// Nothing happens when the session already holds an account id.
if(CurrentContext.GetSession("adminserveraccountid")==null)
{
if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
{
try
{
// Decrypts the account cookie and re-encrypts it with a comma and the current time appended. It
// then asks the admin server to re-login with that data, using a 10000 timeout.
string accountData=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
string reloginData=Security.AESEncrypt(accountData+","+DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
string response;
response=NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
if(response!="")
{
// A non-empty reply is read as "id,fullname"; the first field must parse as an int and a second
// field must exist.
HttpContext.Current.Session["adminserveraccountid"]=int.Parse(response.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
HttpContext.Current.Session["adminserveraccountfullname"]=response.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
}
else
{
// Replaces the account cookie with an empty one for the parent domain: host "a.b.c" gives ".b.c",
// while IP or single-label hosts get an empty domain. A script then sends the whole window to
// login with backurl back to this admin's index.html, and the request ends.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hostParts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
HttpCookie accountCookie=new HttpCookie("adminserveraccount");
accountCookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hostParts.Length>1?"."+hostParts[hostParts.Length-2]+"."+hostParts[hostParts.Length-1]:"";
accountCookie.Path="/";
accountCookie.Expires=DateTime.Now.AddDays(1.0);
accountCookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(accountCookie);
HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
HttpContext.Current.Response.End();
}
}
catch
{
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hostParts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
HttpCookie accountCookie=new HttpCookie("adminserveraccount");
accountCookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hostParts.Length>1?"."+hostParts[hostParts.Length-2]+"."+hostParts[hostParts.Length-1]:"";
accountCookie.Path="/";
accountCookie.Expires=DateTime.Now.AddDays(1.0);
accountCookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(accountCookie);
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
/// Returns the url-encoded cmsadminurl plus "index.html", used as backurl in the header links.
/// </summary>
private string UrlEncode1()
{
StringBuilder htmlUrl=new StringBuilder();
htmlUrl.Append(CurrentContext.GetApplicationString("cmsadminurl"));
htmlUrl.Append("index.html");
return HttpUtility.UrlEncode(htmlUrl.ToString());
}
private string UrlEncode2()
{
StringBuilder htmlUrl=new StringBuilder();
htmlUrl.Append(CurrentContext.GetApplicationString("cmsadminurl"));
htmlUrl.Append("index.html");
return HttpUtility.UrlEncode(htmlUrl.ToString());
}
private void DataTable1(StringBuilder result)
{
#region 数据处理
_dataTable1Order="";
// When rows come back, the page clicks the "workprompt" link; otherwise it clicks "deploysite", an
// element that Load renders only for account id 10001.
_dataTable1=Utility.GetManagerSiteTop(10001,0);
if(_dataTable1!=null && _dataTable1.Rows.Count>0)
{
result.Append("\r\n<script>ToClick(document.getElementById(\"workprompt\"));</script>\r\n");
result.Append("\r\n");
}
else
{
result.Append("<script>ToClick(document.getElementById(\"deploysite\"));</script>");
}
if(_dataTable1!=null)
{
_dataTable1.Dispose();
_dataTable1=null;
}
#endregion
}
}
}
