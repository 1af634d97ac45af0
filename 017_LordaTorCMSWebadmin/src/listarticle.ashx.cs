/*
 * Builds the HTML for an admin list of the articles in one CMS site, or in one channel of a site,
 * into the shared Result buffer. The caller fills the public QueryString* and Form* fields, then
 * calls GenerateActivePage or GenerateStaticPage, and both of those call Load. Load merges the
 * filter values and then runs these steps in order: Control1 caches server URLs and updates the
 * site cookie, Control2 makes sure an admin login exists, a channel permission gate runs, Control3
 * performs any requested _action, and DataRow1 renders the page. DataRow1 reads the site row,
 * works out the _enable* permission flags, and calls DataPaging, which fetches one page of rows
 * through GetData and renders the grid, the pager and the toolbars. Control3 leaves its outcome in
 * _actionResult and _message, and DataRow1 shows that outcome at the bottom of the page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Data;
using System.Xml;
using LordaTor;
using LordaTor.CMS.BLL;
using LordaTor.CMSArticle.BLL;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;

namespace LordaTor.CMS.Web.admin
{
/// <summary>
/// Holds all per-request state in instance fields, so one instance serves one page generation. Load
/// clears Result but does not reset the action outcome, the permission flags or the row index, so
/// reusing an instance carries those values over from the last run.
/// </summary>
public class listarticle : IDisposable
{
/// <summary>
/// Every rendering method appends to this field, not to the result parameter it receives. Load
/// passes Result as that parameter, so both names refer to the same builder. The number is only the
/// starting capacity in characters.
/// </summary>
public StringBuilder Result = new StringBuilder(58069);
/// <summary>
/// Each QueryString* field holds the raw query-string value that the caller sets before Load. Null
/// means the parameter was absent, and most branches in this class test for null rather than for an
/// empty string.
/// </summary>
public string QueryString_tab;
public string QueryStringchannelid;
public string QueryStringsiteid;
public string QueryString_channelid;
public string QueryString_action;
public string QueryStringid;
public string QueryStringpublishstate;
public string QueryStringtype;
public string QueryStringisreadchildchannel;
public string QueryStringorder;
public string QueryStringpageno;
public string QueryStringkeyword;
public string QueryStringmincreatedate;
public string QueryStringmaxcreatedate;
/// <summary>
/// Each Form* array holds posted values. When an array is non-null, Load joins it with commas and
/// uses it in place of the query value, so posted "a" and "b" become "a,b".
/// </summary>
public string[] Formid;
public string[] Formkeyword;
public string[] Formmincreatedate;
public string[] Formmaxcreatedate;
public string[] Formpageno;
/// <summary>
/// These fields hold the merged filter values that Load produces. Links, search inputs and GetData
/// read them in place of the raw QueryString fields.
/// </summary>
private string _requestkeyword;
private string _requestmincreatedate;
private string _requestmaxcreatedate;
private string _requestpageno;
/// <summary>
/// The constructor supplies these three paths. _directoryPath prefixes the links built by
/// GetBaseUrl. _physicalApplicationPath locates application.config and is passed to the publish
/// calls. _applicationPath is appended to the derived admin URL in Control1.
/// </summary>
private string _applicationPath;
private string _physicalApplicationPath;
private string _directoryPath;
/// <summary>
/// GenerateStaticPage sets these fields and GetUrl reads them. GenerateActivePage clears only
/// _isStaticMode, so GetUrl then builds query-string links and ignores the rest.
/// </summary>
private bool _isStaticMode;
private bool _hasBaseFileName;
private string _generateBaseFileName;
private string _generateFileExtension;
/// <summary>
/// Each of these holds a listarticle.ashx link carrying every current parameter except one,
/// followed by that parameter's name. The page appends "=value" to switch just that filter, for
/// example _typeUrl + "=2".
/// </summary>
private string __actionUrl;
private string _idUrl;
private string _isreadchildchannelUrl;
private string _typeUrl;
private string _publishstateUrl;
private string _Url;
/// <summary>
/// Holds the site row for the whole time DataRow1 renders. DataRow1 disposes its table at the end
/// and sets it to null, so Dispose skips it afterwards.
/// </summary>
private DataRow _dataRow1;
public DataPaging _dataPaging;
private string _dataPagingOrder;
/// <summary>
/// DataPaging's loop, both row renderers, and the UrlEncode1/2 and HtmlEncode8–11 helpers all share
/// this index, so those helpers must only run while the loop points at the row being drawn.
/// </summary>
private int _dataPagingRows1RowIndex;
/// <summary>
/// Each of these flags makes a sequence of if blocks behave as a choose: the first branch that
/// matches sets the flag, and the later branches then skip.
/// </summary>
private bool _choose1IsBreak;
private bool _choose2IsBreak;
/// <summary>
/// These hold the converted CreateDate of the current row for the date-format branches. Each is
/// null when the conversion gives null, and the date cell then stays empty.
/// </summary>
private LordaTor.DateTime _dateFormat1;
private LordaTor.DateTime _dateFormat2;
private LordaTor.DateTime _dateFormat3;
private bool _choose3IsBreak;
private bool _choose4IsBreak;
private LordaTor.DateTime _dateFormat4;
private LordaTor.DateTime _dateFormat5;
private LordaTor.DateTime _dateFormat6;
/// <summary>
/// BeginNo and EndNo bound the window of numbered page links that DataPagingPagingNo1 computes.
/// PL1No and PR1No are its loop counters for the pages left and right of the current one.
/// </summary>
private int _dataPagingPagingNo1BeginNo;
private int _dataPagingPagingNo1EndNo;
private int _dataPagingPagingNo1PL1No;
private int _dataPagingPagingNo1PR1No;
private DataRow _dataRow2;
private DataRow _dataRow3;
/// <summary>
/// Control3 writes these two fields and DataRow1 reads them. True with a message shows the message
/// inline. False with a message emits a dialog script. With no action both stay false and null, and
/// nothing is shown.
/// </summary>
private bool _actionResult;
private string _message;
/// <summary>
/// Copied from the site row's Mode column. Mode 1 renders both WEB and WAP preview and visit links,
/// mode 2 renders only WEB links, mode 3 renders only WAP links, and any other value renders none
/// of these columns.
/// </summary>
private int _siteMode;
/// <summary>
/// These flags start false. Account id 10001 or a site manager gets all of them. Otherwise each is
/// looked up per channel through ExistsPermissions, and with no channelid a non-manager keeps them
/// all false.
/// </summary>
private bool _enableEdit;
private bool _enablePublish;
private bool _enableUnPublish;
private bool _enableDelete;
private bool _enablePublishChannel;
/// <summary>
/// Only stores the paths. All request work waits until a Generate method calls Load.
/// </summary>
public listarticle(string applicationPath, string physicalApplicationPath, string directoryPath)
{
_applicationPath=applicationPath;
_physicalApplicationPath=physicalApplicationPath;
_directoryPath=directoryPath;
}
/// <summary>
/// The finalizer reaches the same cleanup with isDisposing false.
/// </summary>
~listarticle()
{
this.Dispose(false);
}
/// <summary>
/// Releases the DataTable behind each held row and the paging object. isDisposing is not consulted,
/// so both entry paths do the same work. Each field is set to null after release, so a repeated
/// call finds nothing left to free.
/// </summary>
protected virtual void Dispose(bool isDisposing)
{
if(_dataRow1!=null)
{
_dataRow1.Table.Dispose();
_dataRow1 = null;
}
if(_dataPaging!=null)
{
_dataPaging.Dispose();
_dataPaging=null;
}
if(_dataRow2!=null)
{
_dataRow2.Table.Dispose();
_dataRow2 = null;
}
if(_dataRow3!=null)
{
_dataRow3.Table.Dispose();
_dataRow3 = null;
}
}
public void Dispose()
{
Dispose(true);
GC.SuppressFinalize(this);
}
/// <summary>
/// Dynamic mode makes every link built by GetUrl a "?name=value" query string that resolves against
/// this handler.
/// </summary>
public StringBuilder GenerateActivePage()
{
_isStaticMode=false;
this.Load();
return Result;
}
/// <summary>
/// Static mode makes GetUrl produce file names. A null baseFileName falls back to "listarticle" and
/// sets _hasBaseFileName false, which makes GetUrl encode every parameter into the name instead of
/// only the page number.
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
_generateBaseFileName="listarticle";
}
_generateFileExtension=extension;
this.Load();
// The output file name is computed after Load so that it reflects the merged filters. For example,
// with base "news/", QueryStringpageno "3" and extension ".html", the name is "news/" plus "index"
// plus "pageno3" plus ".html", which gives "news/indexpageno3.html".
fileName=this.GetUrl(null,null);
return Result;
}
/// <summary>
/// Load's steps depend on one another. The merged filters must exist before the link bases are
/// built, and Control2 must establish the session account id before the permission gate and
/// Control3 cast it to int.
/// </summary>
private void Load()
{
// For each filter the query value is taken first and a posted value then replaces it. Query
// keyword=x with posted keyword=y gives "y". A filter that is absent from both stays null and is
// left out of the links.
if(QueryStringkeyword!=null)
{
_requestkeyword=QueryStringkeyword;
}
if(Formkeyword!=null)
{
_requestkeyword=string.Join(",",Formkeyword);
}
if(QueryStringmincreatedate!=null)
{
_requestmincreatedate=QueryStringmincreatedate;
}
if(Formmincreatedate!=null)
{
_requestmincreatedate=string.Join(",",Formmincreatedate);
}
if(QueryStringmaxcreatedate!=null)
{
_requestmaxcreatedate=QueryStringmaxcreatedate;
}
if(Formmaxcreatedate!=null)
{
_requestmaxcreatedate=string.Join(",",Formmaxcreatedate);
}
if(QueryStringpageno!=null)
{
_requestpageno=QueryStringpageno;
}
if(Formpageno!=null)
{
_requestpageno=string.Join(",",Formpageno);
}
// _Url carries every current parameter and ends with "&" when any was present. It serves as the
// search form action and, once URL-encoded, as the backurl for the new-article button.
_Url=this.GetBaseUrl(null);
// GetBaseUrl leaves out the named key, and the name is then appended, so the link holds no stale
// value. With channelid=5 and publishstate=1, _publishstateUrl becomes
// "listarticle.ashx?channelid=5&publishstate", and the page adds "=2".
_publishstateUrl=GetBaseUrl("publishstate") + "publishstate";
_typeUrl=GetBaseUrl("type") + "type";
_isreadchildchannelUrl=GetBaseUrl("isreadchildchannel") + "isreadchildchannel";
_idUrl=GetBaseUrl("id") + "id";
__actionUrl=GetBaseUrl("_action") + "_action";
// Clearing Result lets a reused instance start from an empty buffer.
Result.Remove(0,Result.Length);
// With no _tab parameter, a site-level request whose "site" cookie has listtab "2" is sent to
// listquote.ashx. A request that carries _tab instead stores the chosen tab in that cookie.
if(QueryString_tab==null)
{
if(QueryStringchannelid==null && CurrentContext.GetCookie("site","listtab")=="2")
{
// Response.Redirect with only a URL ends the response, so nothing after this line runs for that
// request.
HttpContext.Current.Response.Redirect("listquote.ashx?siteid=" + QueryStringsiteid);
}
}
else
{
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
if(cookie==null)
{
cookie=new HttpCookie("site");
}
// The cookie is scoped to the application path and lasts 100 days, so the chosen tab applies
// across the admin pages of this application.
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=System.DateTime.Now.AddDays(100);
cookie["listtab"]=QueryString_tab;
HttpContext.Current.Response.Cookies.Add(cookie);
}
Result.Append(@"
");
// Control1 must run before Control2, because Control2 reads the server URL, key and vector that
// Control1 caches in application state.
this.Control1(Result);
Result.Append(@"
");
this.Control2(Result);
Result.Append(@"
");
// This gate applies only to channel-level requests from accounts other than 10001 that do not
// manage the site. Such an account needs ExistsPermissions with code 1 on the channel. The parse
// and cast calls require siteid, channelid and the session account id to be present and numeric.
if(QueryStringchannelid!=null && (int)CurrentContext.GetSession("adminserveraccountid")!=10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)1))
{
Result.Append(@"
没有权限
");
// Response.End stops the request here, so Control3 and the rendering steps never run for a caller
// who fails the gate.
HttpContext.Current.Response.End();
}
Result.Append(@"
");
// The action runs before DataRow1 fetches rows, so the list that follows already shows the effect
// of a publish, move or delete.
this.Control3(Result);
Result.Append(@"
");
this.DataRow1(Result);
Result.Append(@"
");
//加载数据结束
}
/// <summary>
/// Builds an absolute-path link to this handler from _directoryPath. It adds every known parameter
/// except key, in a fixed order: channelid, siteid, id, publishstate, type, isreadchildchannel,
/// order, then the merged keyword, mincreatedate, maxcreatedate and pageno. _tab and _action are
/// never carried over. Example: siteid=2 and keyword "a b" give
/// "listarticle.ashx?siteid=2&amp;keyword=a+b&amp;".
/// </summary>
private string GetBaseUrl(string key)
{
string url=_directoryPath+"listarticle.ashx?";
// This flag decides whether the next pair needs a leading "&". It goes false once the first
// present parameter has been written.
bool isFirstParameter=true;
if(key!="channelid"&&QueryStringchannelid!=null)
{
isFirstParameter=false;
url +="channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
}
if(key!="siteid"&&QueryStringsiteid!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
}
else
{
url +="&siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
}
}
if(key!="id"&&QueryStringid!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
}
else
{
url +="&id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
}
}
if(key!="publishstate"&&QueryStringpublishstate!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="publishstate=" + System.Web.HttpUtility.UrlEncode(QueryStringpublishstate);
}
else
{
url +="&publishstate=" + System.Web.HttpUtility.UrlEncode(QueryStringpublishstate);
}
}
if(key!="type"&&QueryStringtype!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="type=" + System.Web.HttpUtility.UrlEncode(QueryStringtype);
}
else
{
url +="&type=" + System.Web.HttpUtility.UrlEncode(QueryStringtype);
}
}
if(key!="isreadchildchannel"&&QueryStringisreadchildchannel!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="isreadchildchannel=" + System.Web.HttpUtility.UrlEncode(QueryStringisreadchildchannel);
}
else
{
url +="&isreadchildchannel=" + System.Web.HttpUtility.UrlEncode(QueryStringisreadchildchannel);
}
}
if(key!="order"&&QueryStringorder!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
}
else
{
url +="&order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
}
}
// From here on the values come from the merged _request* fields, so a posted search term survives
// in the generated links.
if(key!="keyword"&&_requestkeyword!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
}
else
{
url +="&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
}
}
if(key!="mincreatedate"&&_requestmincreatedate!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="mincreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmincreatedate);
}
else
{
url +="&mincreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmincreatedate);
}
}
if(key!="maxcreatedate"&&_requestmaxcreatedate!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="maxcreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmaxcreatedate);
}
else
{
url +="&maxcreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmaxcreatedate);
}
}
if(key!="pageno"&&_requestpageno!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
}
else
{
url +="&pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
}
}
// The trailing "&" lets callers append "name=value" directly. With no parameters the result ends
// in "?" alone, so appending still forms a valid query.
if(!isFirstParameter)
{
url +="&";
}
return url;
}
/// <summary>
/// Returns the link for this page with one parameter replaced: key names the parameter and value
/// its new content. A null key keeps every current value. In static mode the result is a file name
/// built by concatenating name-value pairs, and in dynamic mode it is a relative query string.
/// </summary>
private string GetUrl(string key,string value)
{
string url;
if(_isStaticMode)
{
url=_generateBaseFileName;
// When an explicit base name was given, only the page number is encoded into the file name and
// every other parameter is ignored.
if(_hasBaseFileName)
{
// Page "1" and a null value add no suffix, so the first page maps to the bare file name.
if(key=="pageno")
{
if(value!=null && value!="1")
{
// An empty base, or a base ending in "/", names a directory, so "index" is inserted. Base "news/"
// with page "2" gives "news/indexpageno2".
if(_generateBaseFileName=="" || _generateBaseFileName[_generateBaseFileName.Length-1]=='/')
{
url +="index";
}
url+="pageno"+value;
}
}
else
{
// When some other key is being replaced, the current query page number stays in the name. This
// branch reads QueryStringpageno rather than the merged _requestpageno.
if(!string.IsNullOrEmpty(QueryStringpageno))
{
if(QueryStringpageno!="1")
{
if(_generateBaseFileName=="" || _generateBaseFileName[_generateBaseFileName.Length-1]=='/')
{
url +="index";
}
url+="pageno"+QueryStringpageno;
}
}
}
// A null key asks for the page's own file, which always gets a stem and the extension. An empty
// base becomes "index" plus the extension.
if(key==null)
{
if(url=="" || url[url.Length-1]=='/')
{
url +="index";
}
url+=_generateFileExtension;
}
else if(value==null)
{
if(url=="" || url[url.Length-1]=='/')
{
url +="index";
}
}
else if(url=="")
{
url +=".";
}
else if(url[url.Length-1]!='/')
{
url+=_generateFileExtension;
}
}
else
{
// Without a base name, every non-empty parameter is concatenated in the same order GetBaseUrl
// uses, and the key parameter takes the given value instead of its current one. Base "listarticle"
// with channelid 5, siteid 2, page 3 and ".html" gives "listarticlechannelid5siteid2pageno3.html".
if(key=="channelid")
{
if(value!=null)
{
url+="channelid"+value;
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringchannelid))
{
url+="channelid"+QueryStringchannelid;
}
}
if(key=="siteid")
{
if(value!=null)
{
url+="siteid"+value;
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringsiteid))
{
url+="siteid"+QueryStringsiteid;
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
if(!string.IsNullOrEmpty(QueryStringid))
{
url+="id"+QueryStringid;
}
}
// Only publishstate, type, order and keyword are URL-encoded here. The ids, isreadchildchannel and
// the date values are concatenated raw.
if(key=="publishstate")
{
if(value!=null)
{
url+="publishstate"+System.Web.HttpUtility.UrlEncode(value);
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringpublishstate))
{
url+="publishstate"+System.Web.HttpUtility.UrlEncode(QueryStringpublishstate);
}
}
if(key=="type")
{
if(value!=null)
{
url+="type"+System.Web.HttpUtility.UrlEncode(value);
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringtype))
{
url+="type"+System.Web.HttpUtility.UrlEncode(QueryStringtype);
}
}
if(key=="isreadchildchannel")
{
if(value!=null)
{
url+="isreadchildchannel"+value;
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringisreadchildchannel))
{
url+="isreadchildchannel"+QueryStringisreadchildchannel;
}
}
if(key=="order")
{
if(value!=null)
{
url+="order"+System.Web.HttpUtility.UrlEncode(value);
}
}
else
{
if(!string.IsNullOrEmpty(QueryStringorder))
{
url+="order"+System.Web.HttpUtility.UrlEncode(QueryStringorder);
}
}
if(key=="keyword")
{
if(value!=null)
{
url+="keyword"+System.Web.HttpUtility.UrlEncode(value);
}
}
else
{
if(!string.IsNullOrEmpty(_requestkeyword))
{
url+="keyword"+System.Web.HttpUtility.UrlEncode(_requestkeyword);
}
}
if(key=="mincreatedate")
{
if(value!=null)
{
url+="mincreatedate"+value;
}
}
else
{
if(!string.IsNullOrEmpty(_requestmincreatedate))
{
url+="mincreatedate"+_requestmincreatedate;
}
}
if(key=="maxcreatedate")
{
if(value!=null)
{
url+="maxcreatedate"+value;
}
}
else
{
if(!string.IsNullOrEmpty(_requestmaxcreatedate))
{
url+="maxcreatedate"+_requestmaxcreatedate;
}
}
// As in the base-name branch, page "1" is left out, so the first page and the unnumbered page
// share one name.
if(key=="pageno")
{
if(value!=null && value!="1")
{
url+="pageno"+value;
}
}
else
{
if(!string.IsNullOrEmpty(_requestpageno) && _requestpageno!="1")
{
url+="pageno"+_requestpageno;
}
}
// The extension is added when key is null or a value is given. A key with a null value yields a
// bare stem.
if(key==null || value!=null)
{
url+=_generateFileExtension;
}
}
return url;
}
// Dynamic links start with "?" and carry no path, so a browser resolves them against the current
// handler. Unlike GetBaseUrl, the result has no trailing "&", and a key with a null value drops
// that parameter. With siteid=2 and pageno=3, GetUrl("pageno","4") gives "?siteid=2&pageno=4".
url="?";
bool isFirstParameter=true;
if(key=="channelid")
{
if(value!=null)
{
isFirstParameter=false;
url +="channelid=" + System.Web.HttpUtility.UrlEncode(value);
}
}
else
{
if(QueryStringchannelid!=null)
{
isFirstParameter=false;
url +="channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
}
}
if(key=="siteid")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="siteid=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&siteid=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringsiteid!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
}
else
{
url +="&siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
}
}
}
if(key=="id")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="id=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&id=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringid!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
}
else
{
url +="&id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
}
}
}
if(key=="publishstate")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="publishstate=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&publishstate=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringpublishstate!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="publishstate=" + System.Web.HttpUtility.UrlEncode(QueryStringpublishstate);
}
else
{
url +="&publishstate=" + System.Web.HttpUtility.UrlEncode(QueryStringpublishstate);
}
}
}
if(key=="type")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="type=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&type=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringtype!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="type=" + System.Web.HttpUtility.UrlEncode(QueryStringtype);
}
else
{
url +="&type=" + System.Web.HttpUtility.UrlEncode(QueryStringtype);
}
}
}
if(key=="isreadchildchannel")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="isreadchildchannel=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&isreadchildchannel=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringisreadchildchannel!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="isreadchildchannel=" + System.Web.HttpUtility.UrlEncode(QueryStringisreadchildchannel);
}
else
{
url +="&isreadchildchannel=" + System.Web.HttpUtility.UrlEncode(QueryStringisreadchildchannel);
}
}
}
if(key=="order")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="order=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&order=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(QueryStringorder!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
}
else
{
url +="&order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
}
}
}
if(key=="keyword")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="keyword=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&keyword=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(_requestkeyword!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
}
else
{
url +="&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
}
}
}
if(key=="mincreatedate")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="mincreatedate=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&mincreatedate=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(_requestmincreatedate!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="mincreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmincreatedate);
}
else
{
url +="&mincreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmincreatedate);
}
}
}
if(key=="maxcreatedate")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="maxcreatedate=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&maxcreatedate=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(_requestmaxcreatedate!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="maxcreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmaxcreatedate);
}
else
{
url +="&maxcreatedate=" + System.Web.HttpUtility.UrlEncode(_requestmaxcreatedate);
}
}
}
// Unlike the static branch, the dynamic branch keeps page "1" as an explicit pageno=1 pair.
if(key=="pageno")
{
if(value!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="pageno=" + System.Web.HttpUtility.UrlEncode(value);
}
else
{
url +="&pageno=" + System.Web.HttpUtility.UrlEncode(value);
}
}
}
else
{
if(_requestpageno!=null)
{
if(isFirstParameter)
{
isFirstParameter=false;
url +="pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
}
else
{
url +="&pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
}
}
}
return url;
}
/// <summary>
/// Runs one-time configuration on the first request that finds no "cmsadminurl" in application
/// state. It resolves the URLs of the admin and user servers and caches them, with their keys, in
/// application state. After that it keeps the "site" cookie in line with the site and channel being
/// viewed.
/// </summary>
private void Control1(StringBuilder result)
{
if(CurrentContext.GetApplication("cmsadminurl")==null)
{
string url=HttpContext.Current.Request.Url.AbsoluteUri;
if(url.IndexOf('?') > -1)
{
url=url.Substring(0,url.IndexOf('?'));
}
url=url.Substring(0,url.LastIndexOf('/')+1);
// application.config is read only on this first pass. If the adminserver or userserver element or
// one of its attributes is missing, the indexing throws.
XmlDocument xmlDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
// The two levels of checks let either value be set without the other. If serverurl is already
// cached, its key and vector are not read again, and only nextclienturl is refreshed.
if(CurrentContext.GetApplication("adminservernextclienturl")==null)
{
if(CurrentContext.GetApplication("adminserverurl")==null)
{
string adminServerUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(adminServerUrl=="")
{
adminServerUrl=url+_applicationPath;
}
else if(adminServerUrl[0]=='/')
{
adminServerUrl=url.Substring(0,url.IndexOf('/',url.IndexOf("://")+3))+adminServerUrl;
}
else if(adminServerUrl.IndexOf(":")<0)
{
adminServerUrl=url+_applicationPath+adminServerUrl;
}
HttpContext.Current.Application["adminserverurl"]=adminServerUrl;
// The key and vector stored here are the AES parameters that Control2 uses to decrypt and
// re-encrypt the login cookie.
HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
// The user server goes through the same resolution and caching as the admin server above.
if(CurrentContext.GetApplication("userservernextclienturl")==null)
{
if(CurrentContext.GetApplication("userserverurl")==null)
{
string userServerUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(userServerUrl=="")
{
userServerUrl=url+_applicationPath;
}
else if(userServerUrl[0]=='/')
{
userServerUrl=url.Substring(0,url.IndexOf('/',url.IndexOf("://")+3))+userServerUrl;
}
else if(userServerUrl.IndexOf(":")<0)
{
userServerUrl=url+_applicationPath+userServerUrl;
}
HttpContext.Current.Application["userserverurl"]=userServerUrl;
HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
// cmsurl is only filled in if it is still empty, so a value stored earlier by other code is kept.
if(CurrentContext.GetApplication("cmsurl")==null)
{
HttpContext.Current.Application["cmsurl"]=url+_applicationPath;
}
// cmsadminurl is written last and is the guard for this whole block. If anything above fails, it
// stays unset and the block runs again on the next request.
HttpContext.Current.Application["cmsadminurl"]=url;
}
Result.Append(@"
");
// The "site" cookie remembers the last site under "id" and the last channel for each site under a
// key equal to the site id. It is rewritten only when one of those stored values differs from the
// request.
if(QueryStringsiteid!=null)
{
if(QueryStringsiteid!=CurrentContext.GetCookie("site","id") || (QueryStringchannelid!=null&&QueryStringchannelid != CurrentContext.GetCookie("site",QueryStringsiteid)) || (QueryString_channelid!=null&&QueryString_channelid!= CurrentContext.GetCookie("site",QueryStringsiteid)))
{
HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
if(cookie==null)
{
cookie=new HttpCookie("site");
}
cookie.Path=HttpContext.Current.Request.ApplicationPath;
cookie.Expires=System.DateTime.Now.AddDays(100);
// With siteid 2 and channelid 5, the cookie ends up holding id=2 and 2=5.
if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
{
cookie["id"]=QueryStringsiteid;
}
if(QueryStringchannelid!=null)
{
cookie[QueryStringsiteid]=QueryStringchannelid;
}
// _channelid is assigned after channelid, so when both are present, _channelid is the value that
// is remembered.
if(QueryString_channelid!=null)
{
cookie[QueryStringsiteid]=QueryString_channelid;
}
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
}
/// <summary>
/// Makes sure the session holds "adminserveraccountid" before any code casts it. If the session
/// lacks it, this method tries a silent re-login from the "adminserveraccount" cookie. If there is
/// no cookie, or the re-login fails, it sends the top window to the admin server's login page and
/// ends the response.
/// </summary>
private void Control2(StringBuilder result)
{
if(CurrentContext.GetSession("adminserveraccountid")==null)
{
if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
{
try
{
// The cookie payload is decrypted with the cached admin key and vector. It is then re-encrypted
// together with a comma and the current server time, which makes each relogin request different.
string data=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
string cookieData=LordaTor.Security.AESEncrypt((data + "," + System.DateTime.Now.ToString()),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
string reLoginResult;
// The admin server is called synchronously with the timeout argument 10000 and UTF-8 decoding. An
// empty reply counts as a rejection.
reLoginResult=NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") +"login.ashx?_action=relogin&data=" + cookieData,10000,System.Text.Encoding.UTF8);
if(reLoginResult!="")
{
// The reply is split on commas with empty entries removed. "123,Name" stores id 123 and full name
// "Name", and a full name that contains a comma is cut at the first comma.
HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reLoginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
HttpContext.Current.Session["adminserveraccountfullname"]=reLoginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
}
else
{
//客户端非法
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
// The cookie domain becomes the last two labels of a DNS host with at least two labels, so
// "admin.example.com" gives ".example.com". For an IP address or a single-label host the domain is
// empty.
string[] hosts=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie=new HttpCookie("adminserveraccount");
// The new cookie has no value, path "/", HttpOnly and a one-day expiry. It replaces the browser's
// copy of the account cookie.
cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hosts.Length>1?(("." + hosts[hosts.Length-2])+ ('.' + hosts[hosts.Length-1])):("");
cookie.Path="/";
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(cookie);
// The redirect is written as script that sets top.location, so it replaces the whole window even
// when this list is shown inside a frame. backurl points back at cmsadminurl plus "index.html".
HttpContext.Current.Response.Write(("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl"))+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
HttpContext.Current.Response.End();
}
}
catch
{
//客户端非法
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
// Any exception in decryption, the HTTP call or the parsing ends in the same cookie replacement
// and login redirect as an empty reply.
string[] hosts=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie=new HttpCookie("adminserveraccount");
cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hosts.Length>1?(("." + hosts[hosts.Length-2])+ ('.' + hosts[hosts.Length-1])):("");
cookie.Path="/";
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(cookie);
HttpContext.Current.Response.Write(("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl"))+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
HttpContext.Current.Response.End();
}
}
else
{
// A request that has neither a session nor the account cookie goes straight to the login page.
HttpContext.Current.Response.Write(("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl"))+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
HttpContext.Current.Response.End();
}
}
//检查管理员是否已经登录结束
}
/// <summary>
/// Performs the operation named by _action and then returns. Account 10001 or a site manager may
/// act on any article. Other accounts pass only when the article lies in a channel where they hold
/// the permission code that the action requires. When that check fails, nothing runs and
/// _actionResult and _message stay unset. Actions that touch one article need numeric siteid and id
/// parameters.
/// </summary>
private void Control3(StringBuilder result)
{
Result.Append(@"
");
if(QueryString_action!=null)
{
switch(QueryString_action)
{
case "setarticletopnumber":
// The four top-number actions share one rule: a non-manager needs the article to exist within the
// channels where the account holds code 2, the same code that sets _enableEdit.
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.SetArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
else
{
if(LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2),int.Parse(QueryStringid),false,true,true))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.SetArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
}
return;
case "cancelarticletopnumber":
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.CancelArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
else
{
if(LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2),int.Parse(QueryStringid),false,true,true))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.CancelArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
}
return;
case "incarticletopnumber":
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.IncArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
else
{
if(LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2),int.Parse(QueryStringid),false,true,true))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.IncArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
}
return;
case "decarticletopnumber":
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.DecArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
else
{
if(LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2),int.Parse(QueryStringid),false,true,true))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.DecArticleTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
}
return;
// Publishing needs the address of the directory above this handler's directory, which is passed on
// to PublishArticle.
case "publisharticle":
string url=HttpContext.Current.Request.Url.AbsoluteUri.Substring(0,HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
url=url.Substring(0,url.LastIndexOf("/")+1);
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMS.BLL.Action.PublishArticle(ref _message,_physicalApplicationPath,url,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
else
{
// Publish checks code 4, unpublish checks code 5 and delete checks code 6. These are the same
// codes that set _enablePublish, _enableUnPublish and _enableDelete, so the links and the checks
// agree.
if(LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)4),int.Parse(QueryStringid),false,true,true))
{
_actionResult=LordaTor.CMS.BLL.Action.PublishArticle(ref _message,_physicalApplicationPath,url,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
}
return;
case "unpublisharticle":
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMS.BLL.Action.UnPublishArticle(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
else
{
if(LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)5),int.Parse(QueryStringid),false,true,true))
{
_actionResult=LordaTor.CMS.BLL.Action.UnPublishArticle(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
}
}
return;
// Records the ticked ids (Formid) as a pending move selection in the session, with the site and
// type 3, and clears any pending quote selection, so at most one kind of selection is pending at a
// time. When the ids convert to null, the failure message is shown as a dialog.
case "movefrom":
if(LordaTor.Convert.ToInt(Formid)==null)
{
_message="请先选择要移动的文章";
_actionResult=false;
}
else
{
HttpContext.Current.Session["movefromsiteid"]=int.Parse(QueryStringsiteid);
HttpContext.Current.Session["movefromtype"]=3;
HttpContext.Current.Session["movefromids"]=LordaTor.Convert.ToInt(Formid);
HttpContext.Current.Session["elitefromsiteid"]=null;
HttpContext.Current.Session["elitefromtype"]=null;
HttpContext.Current.Session["elitefromids"]=null;
_message="移动选择成功";
_actionResult=true;
}
return;
// Clearing the three move keys returns the toolbar to showing the selection buttons.
case "cancelmove":
HttpContext.Current.Session["movefromsiteid"]=null;
HttpContext.Current.Session["movefromtype"]=null;
HttpContext.Current.Session["movefromids"]=null;
_message="取消移动选择成功";
_actionResult=true;
return;
// Moves the pending ids into the current channel, so this action needs a numeric channelid. A
// non-manager moves only the ids that GetIDs keeps for channels with code 2. The pending selection
// is cleared whether or not the move succeeds.
case "move":
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMSArticle.BLL.Action.MoveArticle(ref _message,int.Parse(QueryStringsiteid),(int[])CurrentContext.GetSession("movefromids"),int.Parse(QueryStringchannelid));
}
else
{
int[] ids=LordaTor.CMSArticle.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2),(int[])CurrentContext.GetSession("movefromids"),false,true,true);
_actionResult=LordaTor.CMSArticle.BLL.Action.MoveArticle(ref _message,int.Parse(QueryStringsiteid),ids,int.Parse(QueryStringchannelid));
}
HttpContext.Current.Session["movefromsiteid"]=null;
HttpContext.Current.Session["movefromtype"]=null;
HttpContext.Current.Session["movefromids"]=null;
return;
// Mirrors movefrom for quoting: it stores the ids under the elite* keys and clears any pending
// move.
case "elitefrom":
if(LordaTor.Convert.ToInt(Formid)==null)
{
_message="请先选择要引用的文章";
_actionResult=false;
}
else
{
HttpContext.Current.Session["elitefromsiteid"]=int.Parse(QueryStringsiteid);
HttpContext.Current.Session["elitefromtype"]=3;
HttpContext.Current.Session["elitefromids"]=LordaTor.Convert.ToInt(Formid);
HttpContext.Current.Session["movefromsiteid"]=null;
HttpContext.Current.Session["movefromtype"]=null;
HttpContext.Current.Session["movefromids"]=null;
_message="引用选择成功";
_actionResult=true;
}
return;
case "cancelelite":
HttpContext.Current.Session["elitefromsiteid"]=null;
HttpContext.Current.Session["elitefromtype"]=null;
HttpContext.Current.Session["elitefromids"]=null;
_message="取消引用选择成功";
_actionResult=true;
return;
// Delete first unpublishes the ticked articles and calls DeletedArticle only if unpublishing
// succeeded. _message therefore comes from the last call that ran.
case "deletedarticle":
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_actionResult=LordaTor.CMS.BLL.Action.UnPublishArticle(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),LordaTor.Convert.ToInt(Formid));
if(_actionResult)
{
_actionResult=LordaTor.CMSArticle.BLL.Action.DeletedArticle(ref _message,int.Parse(QueryStringsiteid),LordaTor.Convert.ToInt(Formid));
}
}
else
{
// A non-manager's ticked ids are first narrowed by GetIDs to channels where the account holds code
// 6, and both steps then work on that narrowed list.
int[] ids=LordaTor.CMSArticle.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)6),LordaTor.Convert.ToInt(Formid),false,true,true);
_actionResult=LordaTor.CMS.BLL.Action.UnPublishArticle(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),ids);
if(_actionResult)
{
_actionResult=LordaTor.CMSArticle.BLL.Action.DeletedArticle(ref _message,int.Parse(QueryStringsiteid),ids);
}
}
return;
}
}
}
/// <summary>
/// Renders the page for the site given by siteid. If GetSite returns null, nothing beyond the
/// whitespace already appended is written. Otherwise it sets _siteMode and the permission flags,
/// writes the heading and filter links, hands the grid to DataPaging, and finally places the action
/// message.
/// </summary>
private void DataRow1(StringBuilder result)
{
_dataRow1=LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
if(_dataRow1!=null)
{
Result.Append(@"
");
Result.Append(@"
");
_siteMode=System.Convert.ToInt32(_dataRow1["Mode"]);
// A non-manager viewing the whole site (no channelid) keeps every flag false, so the grid shows no
// edit, publish, unpublish or delete controls.
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
_enableEdit = true;
_enablePublish = true;
_enableUnPublish = true;
_enableDelete = true;
_enablePublishChannel = true;
}
else if(QueryStringchannelid!=null)
{
_enableEdit = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)2);
_enablePublish = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)4);
_enableUnPublish = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)5);
_enableDelete = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)6);
_enablePublishChannel = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)8);
}
Result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""js/utility.js""></script>
<script src=""js/calendar.js""></script>
<script type=""text/javascript"">
var datepicker=new Calendar(""datepicker"");
document.write(datepicker);
</script>
</head>
<body>
<table width=""100%"">
<tr>
<td align=""left"">
<h2>
");
// The heading names the site at site level and the channel at channel level. When any search
// filter is active, the name becomes a link back to the unfiltered list and is followed by "搜索结果".
if(QueryStringchannelid==null)
{
Result.Append(@"
");
// This condition and the one below are exact opposites, so only one form of the heading is
// written.
if(string.IsNullOrEmpty(_requestkeyword) && string.IsNullOrEmpty(_requestmincreatedate) && string.IsNullOrEmpty(_requestmaxcreatedate))
{
Result.Append(HtmlEncode1());
}
Result.Append(@"
");
if(!string.IsNullOrEmpty(_requestkeyword) || !string.IsNullOrEmpty(_requestmincreatedate) || !string.IsNullOrEmpty(_requestmaxcreatedate))
{
Result.Append(@"<a href=""listarticle.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_self"">");
Result.Append(HtmlEncode2());
Result.Append(@"</a>&gt;&gt;搜索结果");
}
Result.Append(@"
");
}
Result.Append(@"
");
if(QueryStringchannelid!=null)
{
Result.Append(@"
");
if(string.IsNullOrEmpty(_requestkeyword) && string.IsNullOrEmpty(_requestmincreatedate) && string.IsNullOrEmpty(_requestmaxcreatedate))
{
Result.Append(HtmlEncode3());
}
Result.Append(@"
");
if(!string.IsNullOrEmpty(_requestkeyword) || !string.IsNullOrEmpty(_requestmincreatedate) || !string.IsNullOrEmpty(_requestmaxcreatedate))
{
Result.Append(@"<a href=""listarticle.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_self"">");
Result.Append(HtmlEncode4());
Result.Append(@"</a>&gt;&gt;搜索结果");
}
Result.Append(@"
");
}
Result.Append(@"
</h2>
</td>
<td align=""right"">
");
// The site-level tab links send the quote tab through listquote.ashx with _tab=2.
if(QueryStringchannelid==null)
{
Result.Append(@"<label>显示:</label><b>文章</b>/<a href=""listquote.ashx?_tab=2&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_self"">引用</a><!--/<a href=""listarticlecomment.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_self"">评论</a>/<a href=""listboard.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_self"">贴吧</a>/<a href=""listtopic.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_self"">主题</a>/<a href=""listreply.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_self"">贴子</a>-->&nbsp;");
}
Result.Append(@"
<label>状态:</label>");
// In each filter group the active value is shown in bold and the others are links built from
// _publishstateUrl. The "全部" link leaves the parameter empty, and an empty value counts as no
// filter. Any value other than empty, "1" or "2" writes no links for this group.
if(QueryStringpublishstate==null || QueryStringpublishstate=="")
{
Result.Append(@"<b>全部</b>/<a href=""");
Result.Append(_publishstateUrl);
Result.Append(@"=1"" target=""_self"">草稿</a>/<a href=""");
Result.Append(_publishstateUrl);
Result.Append(@"=2"" target=""_self"">已发</a>");
}
if(QueryStringpublishstate=="1")
{
Result.Append(@"<a href=""");
Result.Append(_publishstateUrl);
Result.Append(@""" target=""_self"">全部</a>/<b>草稿</b>/<a href=""");
Result.Append(_publishstateUrl);
Result.Append(@"=2"" target=""_self"">已发</a>");
}
if(QueryStringpublishstate=="2")
{
Result.Append(@"<a href=""");
Result.Append(_publishstateUrl);
Result.Append(@""" target=""_self"">全部</a>/<a href=""");
Result.Append(_publishstateUrl);
Result.Append(@"=1"" target=""_self"">草稿</a>/<b>已发</b>");
}
Result.Append(@"&nbsp;
<label>类型:</label>");
// The type group follows the same pattern with the values "1" to "3". An unrecognised type writes
// no links.
if(QueryStringtype==null || QueryStringtype=="")
{
Result.Append(@"<b>不限</b>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=1"" target=""_self"">图片</a>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=2"" target=""_self"">音视频</a>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=3"" target=""_self"">附件</a>");
}
if(QueryStringtype=="1")
{
Result.Append(@"<a href=""");
Result.Append(_typeUrl);
Result.Append(@""" target=""_self"">不限</a>/<b>图片</b>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=2"" target=""_self"">音视频</a>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=3"" target=""_self"">附件</a>");
}
if(QueryStringtype=="2")
{
Result.Append(@"<a href=""");
Result.Append(_typeUrl);
Result.Append(@""" target=""_self"">不限</a>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=1"" target=""_self"">图片</a>/<b>音视频</b>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=3"" target=""_self"">附件</a>");
}
if(QueryStringtype=="3")
{
Result.Append(@"<a href=""");
Result.Append(_typeUrl);
Result.Append(@""" target=""_self"">不限</a>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=1"" target=""_self"">图片</a>/<a href=""");
Result.Append(_typeUrl);
Result.Append(@"=2"" target=""_self"">音视频</a>/<b>附件</b>");
}
Result.Append(@"&nbsp;
<!--");
if(QueryStringchannelid!=null)
{
Result.Append(@"<label>显示子频道:</label>");
if(QueryStringisreadchildchannel==null || QueryStringisreadchildchannel=="false")
{
Result.Append(@"<a href=""");
Result.Append(_isreadchildchannelUrl);
Result.Append(@"=true"" target=""_self"">显示</a>/<b>不显示</b>");
}
if(QueryStringisreadchildchannel=="true")
{
Result.Append(@"<b>显示</b>/<a href=""");
Result.Append(_isreadchildchannelUrl);
Result.Append(@"=false"" target=""_self"">不显示</a>");
}
}
Result.Append(@"-->
</td>
</tr>
</table>
<hr/>

<div class=""datagrid"">
");
// DataPaging fills the datagrid div. It also reads the search fields, _siteMode and the _enable*
// flags that were set above.
DataPaging(result);
Result.Append(@"
</div>

<div id=""message"">
");
// A successful action with a message is shown as text inside the message div, with CRLF turned
// into <br/>.
if(_actionResult && !string.IsNullOrEmpty(_message))
{
Result.Append(@"
提示:");
Result.Append(_message.Replace("\r\n","<br/>"));
Result.Append(@"
");
}
Result.Append(@"
</div>
</body>
</html>
");
// A failed action with a message is emitted as a ShowMessageDialog script after the closing html
// tag.
if(!_actionResult && !string.IsNullOrEmpty(_message))
{
Result.Append(@"
<script>ShowMessageDialog(""提示"",""");
Result.Append(_message.Replace("\r\n","<br/>"));
Result.Append(@""");</script>
");
}
Result.Append(@"
");
// Releasing the site row here means that the later Dispose call has nothing left to free for it.
_dataRow1.Table.Dispose();
_dataRow1=null;
}
}
/// <summary>
/// Supplies the HTML-encoded site FullName for the plain heading. HtmlEncode2 supplies the same
/// value for the link form.
/// </summary>
private string HtmlEncode1()
{
StringBuilder builder=new StringBuilder();
builder.Append(_dataRow1["FullName"].ToString());
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode2()
{
StringBuilder builder=new StringBuilder();
builder.Append(_dataRow1["FullName"].ToString());
return HttpUtility.HtmlEncode(builder.ToString());
}
/// <summary>
/// Looks up the channel full name by site and channel id and HTML-encodes it. HtmlEncode4 repeats
/// the same lookup for the link form.
/// </summary>
private string HtmlEncode3()
{
StringBuilder builder=new StringBuilder();
builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid)));
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode4()
{
StringBuilder builder=new StringBuilder();
builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid)));
return HttpUtility.HtmlEncode(builder.ToString());
}
/// <summary>
/// Renders the data grid. When rows exist it writes the search bar, header, rows, footer with count
/// and pager, preview links, toolbar and publish form. When there are no rows it writes the search
/// bar only if a filter is active, followed by a notice, the preview links and a reduced toolbar.
/// </summary>
private void DataPaging(StringBuilder result)
{
_dataPaging=GetData();
_dataPagingOrder="";
// RowsCount is the number displayed as the article total in the footer, while Value.Rows holds
// only the rows of the current page.
if(_dataPaging!=null&&_dataPaging.RowsCount>0)
{
Result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");
// The search form posts to _Url, which still carries the old filters in its query string. The
// posted Form values replace them in Load.
Result.Append(_Url);
Result.Append(@""">
<table>
<tr>
<td>
<label>关键字:</label><input type=""text"" name=""keyword"" value=""");
// HtmlEncode5–7 put the current filters back into the input value attributes, HTML-encoded. A null
// filter appends nothing, so the box is empty.
Result.Append(HtmlEncode5());
Result.Append(@""" size=""15"" maxlength=""30""/><label>&nbsp;创建日期:</label><input type=""text"" name=""mincreatedate"" value=""");
Result.Append(HtmlEncode6());
Result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/><label>&nbsp;-&nbsp;</label><input type=""text"" name=""maxcreatedate"" value=""");
Result.Append(HtmlEncode7());
Result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/>&nbsp;<button type=""submit"">搜索</button>
</td>
</tr>
</table>
</form>
</div>
<form name=""list"" method=""post"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""20""><input type=""checkbox"" onclick=""SelectAll(this,'id')""/></th>
<th><a>标题</a></th>
<th width=""60"">创建时间</th>
<th width=""60"">发稿人</th>
");
// The header columns follow the same conditions as the cells written by DataPagingRows1Row1 and
// DataPagingRows1Row2. Changing one without the other misaligns the table.
if(QueryStringchannelid==null)
{
Result.Append(@"<th width=""100"">所属频道</th>");
}
Result.Append(@"
");
// The top-number columns appear only at channel level with _enableEdit, matching the top-number
// cells in the row renderers.
if(QueryStringchannelid!=null && _enableEdit)
{
Result.Append(@"
<th width=""40"">置顶</th>
<th width=""90"">调节顺序</th>
");
}
Result.Append(@"
<th width=""26"">状态</th>
");
if(_enablePublish)
{
Result.Append(@"
<th width=""26"">发布</th>
");
}
Result.Append(@"
");
if(_enableUnPublish)
{
Result.Append(@"
<th width=""26"">撤稿</th>
");
}
Result.Append(@"
");
// Mode 1 gets wider preview and visit columns because each cell holds both WEB and WAP links.
if(_siteMode==1)
{
Result.Append(@"
<th width=""45"">预览</th>
<th width=""45"">访问</th>
");
}
Result.Append(@"
");
if(_siteMode==2 || _siteMode==3)
{
Result.Append(@"
<th width=""26"">预览</th>
<th width=""26"">访问</th>
");
}
Result.Append(@"
</tr>
</thead>
<tbody>
");
// Each pass of this loop renders up to two rows: a plain row through Row1 and a striped row
// through Row2. The index advances after each one. With 5 rows, the passes render rows 0 and 1,
// then 2 and 3, then row 4 alone.
for(_dataPagingRows1RowIndex=0;_dataPagingRows1RowIndex < _dataPaging.Value.Rows.Count;)
{
//替换行内数据开始
Result.Append(@"
");
DataPagingRows1Row1(result);
_dataPagingRows1RowIndex++;
//替换行内数据结束
Result.Append(@"
");
if(_dataPagingRows1RowIndex < _dataPaging.Value.Rows.Count)
{
//替换行内数据开始
DataPagingRows1Row2(result);
//替换行内数据结束
_dataPagingRows1RowIndex++;
}
Result.Append(@"
");
}
Result.Append(@"
</tbody>
</table>
</form>
<div class=""footer"">
<div class=""left"">
共有<span class=""red"">");
Result.Append(_dataPaging.RowsCount.ToString());
Result.Append(@"</span>篇文章
");
// The pager is written inside the footer after the total count, and it is written only when there
// is more than one page.
DataPagingPagingNo1(result);
Result.Append(@"
</div>

<div class=""right"">
");
// At site level the footer links to the preview and public homepage of the site. At channel level,
// DataRow2 writes the same links for the channel.
if(QueryStringchannelid==null)
{
Result.Append(@"
");
if(_siteMode==1)
{
Result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=1&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
Result.Append(_dataRow1["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
Result.Append(_dataRow1["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
if(_siteMode==2)
{
Result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WEB</a>
访问网站首页:<a href=""");
Result.Append(_dataRow1["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>
");
}
Result.Append(@"
");
if(_siteMode==3)
{
Result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
Result.Append(_dataRow1["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
}
Result.Append(@"

");
if(QueryStringchannelid!=null)
{
Result.Append(@"
");
DataRow2(result);
Result.Append(@"
");
}
Result.Append(@"
</div>

<div class=""toolbar"">
<div class=""left"">
");
if(QueryStringchannelid!=null)
{
if(_enableEdit)
{
Result.Append(@"<button type=""button"" onclick=""window.location='addarticle.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@"&backurl=");
// The new-article button passes the URL-encoded _Url as backurl, so returning lands on the same
// filtered list.
Result.Append(UrlEncode3());
Result.Append(@"'"">新建</button>");
}
}
// The move-selection and quote-selection buttons appear only while no selection is pending and
// editing is allowed. Each one points the list form at __actionUrl with its action and submits, so
// the ticked ids arrive as Formid.
if((CurrentContext.GetSession("movefromtype")==null && CurrentContext.GetSession("elitefromtype")==null) && _enableEdit)
{
Result.Append(@"<button type=""button"" onclick=""document.list.action='");
Result.Append(__actionUrl);
Result.Append(@"=movefrom';document.list.submit();"">移动选择</button><button type=""button"" onclick=""document.list.action='");
Result.Append(__actionUrl);
Result.Append(@"=elitefrom';document.list.submit();"">引用选择</button>");
}
// Delete sets the form action and then calls FormActionConfirm with "放入回收站".
if(_enableDelete)
{
Result.Append(@"<button type=""button"" onclick=""document.list.action='");
Result.Append(__actionUrl);
Result.Append(@"=deletedarticle';FormActionConfirm('放入回收站');"">删除</button>");
}
Result.Append(@"
");
// While a move is pending, "移动到本频道" is enabled only on a channel page of the same site with
// selection type 3. The second condition is the exact negation of the first, so exactly one copy
// of the button is written. The cancel button is always written.
if(CurrentContext.GetSession("movefromtype")!=null && _enableEdit)
{
// The casts rely on movefrom having stored both session values as ints.
if((int)CurrentContext.GetSession("movefromsiteid")==int.Parse(QueryStringsiteid) && (int)CurrentContext.GetSession("movefromtype")==3 && QueryStringchannelid!=null)
{
Result.Append(@"<button type=""button"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=move';"">移动到本频道</button>");
}
if((int)CurrentContext.GetSession("movefromsiteid")!= int.Parse(QueryStringsiteid) || (int)CurrentContext.GetSession("movefromtype")!=3 || QueryStringchannelid==null)
{
Result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=move';"">移动到本频道</button>");
}
Result.Append(@"<button type=""button"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=cancelmove';"">取消移动选择</button>");
}
Result.Append(@"
");
// While a quote selection is pending, the quote-here button is always written disabled, and only
// the cancel button is active.
if(CurrentContext.GetSession("elitefromtype")!=null && _enableEdit)
{
Result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=elite';"">引用到本频道</button><button type=""button"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=cancelelite';"">取消引用选择</button>");
}
Result.Append(@"
</div>
");
// The publish form opens publish.ashx in a new window. Its sign parameter is the account id, "_",
// and the URL-encoded current server time, followed by the site and any channel.
if(_enablePublishChannel)
{
Result.Append(@"
<div class=""right"">
<form name=""publish"" method=""post"" action=""publish.ashx?sign=");
Result.Append(CurrentContext.GetSessionString("adminserveraccountid"));
Result.Append(@"_");
Result.Append(UrlEncode4());
Result.Append(@"&siteid=");
Result.Append(QueryStringsiteid);
if(QueryStringchannelid!=null)
{
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
}
Result.Append(@""" target=""_blank"">
");
if(QueryStringchannelid==null)
{
Result.Append(@"<input type=""checkbox"" id=""ispublishindex"" name=""ispublishindex"" value=""true"" checked=""checked""/><label for=""ispublishindex"">首页</label><input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
// At site level, only account 10001 gets the child-site checkbox.
if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
{
Result.Append(@"<input type=""checkbox"" id=""ispublishchildsite"" name=""ispublishchildsite"" value=""true""/><label for=""ispublishchildsite"">发布子站点</label>");
}
}
if(QueryStringchannelid!=null)
{
Result.Append(@"<input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
// At channel level, account 10001 or a site manager gets the child-channel checkbox.
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
Result.Append(@"<input type=""checkbox"" id=""ispublishchildchannel"" name=""ispublishchildchannel"" value=""true""/><label for=""ispublishchildchannel"">发布子频道</label>");
}
}
Result.Append(@"<label>&nbsp;</label><select name=""publishtype""><option value=""1"" selected=""selected"">全部</option><option value=""2"">草稿</option><option value=""3"">已发</option></select><button type=""button"" onclick=""FormActionConfirm('发布','publish');"">发布</button>
</form>
</div>
");
}
Result.Append(@"
</div>

</div>
");
Result.Append(@"
");
}
else
{
Result.Append(@"

");
// With no rows, the search bar is shown only while a filter is active. An unfiltered empty list
// shows no search box.
if(!string.IsNullOrEmpty(_requestkeyword) || !string.IsNullOrEmpty(_requestmincreatedate) || !string.IsNullOrEmpty(_requestmaxcreatedate))
{
Result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");
Result.Append(_Url);
Result.Append(@""">
<table>
<tr>
<td>
<label>关键字:</label><input type=""text"" name=""keyword"" value=""");
Result.Append(HtmlEncode12());
Result.Append(@""" size=""15"" maxlength=""30""/><label>&nbsp;创建日期:</label><input type=""text"" name=""mincreatedate"" value=""");
Result.Append(HtmlEncode13());
Result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/><label>&nbsp;-&nbsp;</label><input type=""text"" name=""maxcreatedate"" value=""");
Result.Append(HtmlEncode14());
Result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/>&nbsp;<button type=""submit"">搜索</button>
</td>
</tr>
</table>
</form>
</div>
");
}
Result.Append(@"

<p class=""tip"">
");
// Without a keyword the notice is generic, even when date filters are set. With a keyword, the
// encoded keyword is quoted in the notice.
if(string.IsNullOrEmpty(_requestkeyword))
{
Result.Append(@"没有相关文章");
}
Result.Append(@"
");
if(!string.IsNullOrEmpty(_requestkeyword))
{
Result.Append(@"没有找到“");
Result.Append(HtmlEncode15());
Result.Append(@"”相关的文章");
}
Result.Append(@"
<br/>

");
// The empty-list branch repeats the homepage links of the site, using the same mode rules as the
// footer above.
if(QueryStringchannelid==null)
{
Result.Append(@"
");
if(_siteMode==1)
{
Result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=1&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
Result.Append(_dataRow1["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
Result.Append(_dataRow1["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
if(_siteMode==2)
{
Result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WEB</a>
访问网站首页:<a href=""");
Result.Append(_dataRow1["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>
");
}
Result.Append(@"
");
if(_siteMode==3)
{
Result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
Result.Append(_dataRow1["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
}
Result.Append(@"

");
// DataRow3 writes the channel homepage links for the empty-list branch.
if(QueryStringchannelid!=null)
{
Result.Append(@"
");
DataRow3(result);
Result.Append(@"
");
}
Result.Append(@"

</p>
<div class=""toolbar"">
<div class=""left"">
");
// The empty-list toolbar omits the selection and delete buttons, since there are no rows to tick.
// It keeps new-article, the pending-selection buttons and the publish form.
if(QueryStringchannelid!=null)
{
if(_enableEdit)
{
Result.Append(@"<button type=""button"" onclick=""window.location='addarticle.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@"&backurl=");
Result.Append(UrlEncode5());
Result.Append(@"'"">新建</button>");
}
}
Result.Append(@"
");
// The pending-move buttons here follow the same rules as in the non-empty toolbar, so a move can
// still target an empty channel.
if(CurrentContext.GetSession("movefromtype")!=null && _enableEdit)
{
if((int)CurrentContext.GetSession("movefromsiteid")==int.Parse(QueryStringsiteid) && (int)CurrentContext.GetSession("movefromtype")==3 && QueryStringchannelid!=null)
{
Result.Append(@"<button type=""button"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=move';"">移动到本频道</button>");
}
if((int)CurrentContext.GetSession("movefromsiteid")!= int.Parse(QueryStringsiteid) || (int)CurrentContext.GetSession("movefromtype")!=3 || QueryStringchannelid==null)
{
Result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=move';"">移动到本频道</button>");
}
Result.Append(@"<button type=""button"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=cancelmove';"">取消移动选择</button>");
}
Result.Append(@"
");
if(CurrentContext.GetSession("elitefromtype")!=null && _enableEdit)
{
Result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=elite';"">引用到本频道</button><button type=""button"" onclick=""window.location='");
Result.Append(__actionUrl);
Result.Append(@"=cancelelite';"">取消引用选择</button>");
}
Result.Append(@"
</div>
");
// This publish form is built like the one in the non-empty branch. Only the wrapping div's float
// style differs.
if(_enablePublishChannel)
{
Result.Append(@"
<div style=""float:right"">
<form name=""publish"" method=""post"" action=""publish.ashx?sign=");
Result.Append(CurrentContext.GetSessionString("adminserveraccountid"));
Result.Append(@"_");
Result.Append(UrlEncode6());
Result.Append(@"&siteid=");
Result.Append(QueryStringsiteid);
if(QueryStringchannelid!=null)
{
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
}
Result.Append(@""" target=""_blank"">
");
if(QueryStringchannelid==null)
{
Result.Append(@"<input type=""checkbox"" id=""ispublishindex"" name=""ispublishindex"" value=""true"" checked=""checked""/><label for=""ispublishindex"">首页</label><input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
{
Result.Append(@"<input type=""checkbox"" id=""ispublishchildsite"" name=""ispublishchildsite"" value=""true""/><label for=""ispublishchildsite"">发布子站点</label>");
}
}
if(QueryStringchannelid!=null)
{
Result.Append(@"<input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
Result.Append(@"<input type=""checkbox"" id=""ispublishchildchannel"" name=""ispublishchildchannel"" value=""true""/><label for=""ispublishchildchannel"">发布子频道</label>");
}
}
Result.Append(@"<label>&nbsp;</label><select name=""publishtype""><option value=""1"" selected=""selected"">全部</option><option value=""2"">草稿</option><option value=""3"">已发</option></select><button type=""button"" onclick=""FormActionConfirm('发布','publish');"">发布</button>
</form>
</div>
");
}
Result.Append(@"
</div>
");
}
// After this point the paging rows are no longer read. The footer count and the pager were written
// above.
if(_dataPaging!=null)
{
_dataPaging.Dispose();
}
}
private string HtmlEncode5()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestkeyword);
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode6()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestmincreatedate);
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode7()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestmaxcreatedate);
return HttpUtility.HtmlEncode(builder.ToString());
}
/// <summary>
/// Writes one odd-numbered grid row. The tr gets class "selected" when the row's ID equals
/// QueryStringid, and the cells that follow match the header columns.
/// </summary>
private void DataPagingRows1Row1(StringBuilder result)
{
Result.Append(@"
");
_choose1IsBreak=false;
Result.Append(@"
");
// Action and edit links return to this page with id=<row ID>, so after acting on an article its
// row comes back highlighted. A non-numeric id parameter makes int.Parse throw here.
if(!_choose1IsBreak && QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
{
_choose1IsBreak=true;
Result.Append(@"<tr class=""selected"">");
}
Result.Append(@"
");
if(!_choose1IsBreak)
{
Result.Append(@"<tr>");
}
Result.Append(@"
");
Result.Append(@"
<td><input type=""checkbox"" name=""id"" value=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"""/></td>
<td class=""title""><a href=""updatearticle.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&backurl=");
// The edit link's backurl is the URL-encoded _idUrl plus "=" plus the row ID, so leaving the
// editor returns to the filtered list with this row highlighted.
Result.Append(UrlEncode1());
Result.Append(@""" target=""_self"">");
Result.Append(HtmlEncode8());
Result.Append(@"</a></td>
<td>
");
_choose2IsBreak=false;
Result.Append(@"
");
// The create date is shown in one of three forms. Today's articles show the hour and minute from
// GetHour(2) and GetMinute(2). Articles from earlier this year show unpadded month-day, such as
// "3-7". Older ones show year-month-day joined with hyphens.
if(!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday())
{
_choose2IsBreak=true;
_dateFormat1=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat1!=null)
{
Result.Append(_dateFormat1.GetHour(2));
Result.Append(@":");
Result.Append(_dateFormat1.GetMinute(2));
}
}
Result.Append(@"
");
// This branch is tried only when the today branch did not match, so its lower bound of the year
// start never overrides the time-of-day form.
if(!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate())
{
_choose2IsBreak=true;
_dateFormat2=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat2!=null)
{
Result.Append(_dateFormat2.Value.Month.ToString());
Result.Append(@"-");
Result.Append(_dateFormat2.Value.Day.ToString());
}
}
Result.Append(@"
");
if(!_choose2IsBreak)
{
_dateFormat3=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat3!=null)
{
Result.Append(_dateFormat3.Value.Year.ToString());
Result.Append(@"-");
Result.Append(_dateFormat3.Value.Month.ToString());
Result.Append(@"-");
Result.Append(_dateFormat3.Value.Day.ToString());
}
}
Result.Append(@"
");
Result.Append(@"
</td>
<td>");
// The creator name is HTML-encoded inline rather than through a helper.
Result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
Result.Append(@"</td>
");
// The channel column is written only at site level. HtmlEncode9 looks up each row's channel name
// separately, once per row.
if(QueryStringchannelid==null)
{
Result.Append(@"<td>");
Result.Append(HtmlEncode9());
Result.Append(@"</td>");
}
Result.Append(@"
");
if(QueryStringchannelid!=null && _enableEdit)
{
Result.Append(@"
");
// A TopNumber of 2000000000 or less is shown as pinned: a √ cell with a cancel link, then the
// value with "上移" (decarticletopnumber) and "下移" (incarticletopnumber) links. A TopNumber equal to
// int.MaxValue is shown with × and a set link.
if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"])<=2000000000)
{
Result.Append(@"
<td class=""yes"">√&nbsp;<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=cancelarticletopnumber"">修改</a></td>
<td>");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"].ToString());
Result.Append(@"&nbsp;<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=decarticletopnumber"">上移</a>/<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=incarticletopnumber"">下移</a></td>
");
}
Result.Append(@"
");
if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"])==int.MaxValue)
{
Result.Append(@"
<td class=""no"">×&nbsp;<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=setarticletopnumber"">修改</a></td>
<td></td>
");
}
Result.Append(@"
");
}
Result.Append(@"
");
// IsPublished is converted twice, once for each branch, so exactly one of "已发" and "草稿" is
// written.
if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
{
Result.Append(@"<td class=""yes"">已发</td>");
}
if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
{
Result.Append(@"<td class=""no"">草稿</td>");
}
Result.Append(@"
");
// The publish and unpublish links are built on _idUrl, so they keep every current filter and add
// this row's id and the action.
if(_enablePublish)
{
Result.Append(@"<td><a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=publisharticle"">发布</a></td>");
}
Result.Append(@"
");
if(_enableUnPublish)
{
Result.Append(@"<td><a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=unpublisharticle"">撤稿</a></td>");
}
Result.Append(@"
");
// The preview links use type=3 with the row's ChannelID and ID. The visit links use the row's own
// Url and WapUrl columns.
if(_siteMode==1)
{
Result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=3&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
<td><a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
");
}
Result.Append(@"
");
if(_siteMode==2)
{
Result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WEB</a></td>
<td><a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a></td>
");
}
Result.Append(@"
");
if(_siteMode==3)
{
Result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
<td><a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
");
}
Result.Append(@"
</tr>
");
}
/// <summary>
/// Supplies the backurl for Row1's edit link. It reads the row at the shared index.
/// </summary>
private string UrlEncode1()
{
StringBuilder builder=new StringBuilder();
builder.Append(_idUrl);
builder.Append(@"=");
builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
return System.Web.HttpUtility.UrlEncode(builder.ToString());
}
/// <summary>
/// Supplies the article title, HTML-encoded for the link text.
/// </summary>
private string HtmlEncode8()
{
StringBuilder builder=new StringBuilder();
builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode9()
{
StringBuilder builder=new StringBuilder();
builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
return HttpUtility.HtmlEncode(builder.ToString());
}
/// <summary>
/// Writes the even-numbered rows. Its cells follow Row1 exactly, but the row class is "stripe" or
/// "stripe selected", and it uses its own choose flag and date fields.
/// </summary>
private void DataPagingRows1Row2(StringBuilder result)
{
Result.Append(@"
");
_choose3IsBreak=false;
Result.Append(@"
");
// The selected-row test is the same one Row1 uses, so a matching id is highlighted on both odd and
// even rows.
if(!_choose3IsBreak && QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
{
_choose3IsBreak=true;
Result.Append(@"<tr class=""stripe selected"">");
}
Result.Append(@"
");
if(!_choose3IsBreak)
{
Result.Append(@"<tr class=""stripe"">");
}
Result.Append(@"
");
Result.Append(@"
<td><input type=""checkbox"" name=""id"" value=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"""/></td>
<td class=""title""><a href=""updatearticle.ashx?siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&backurl=");
// UrlEncode2 and HtmlEncode10/11 repeat Row1's helpers for this row.
Result.Append(UrlEncode2());
Result.Append(@""" target=""_self"">");
Result.Append(HtmlEncode10());
Result.Append(@"</a></td>
<td>
");
_choose4IsBreak=false;
Result.Append(@"
");
if(!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday())
{
_choose4IsBreak=true;
_dateFormat4=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat4!=null)
{
Result.Append(_dateFormat4.GetHour(2));
Result.Append(@":");
Result.Append(_dateFormat4.GetMinute(2));
}
}
Result.Append(@"
");
if(!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate())
{
_choose4IsBreak=true;
_dateFormat5=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat5!=null)
{
Result.Append(_dateFormat5.Value.Month.ToString());
Result.Append(@"-");
Result.Append(_dateFormat5.Value.Day.ToString());
}
}
Result.Append(@"
");
if(!_choose4IsBreak)
{
_dateFormat6=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat6!=null)
{
Result.Append(_dateFormat6.Value.Year.ToString());
Result.Append(@"-");
Result.Append(_dateFormat6.Value.Month.ToString());
Result.Append(@"-");
Result.Append(_dateFormat6.Value.Day.ToString());
}
}
Result.Append(@"
");
Result.Append(@"
</td>
<td>");
Result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
Result.Append(@"</td>
");
if(QueryStringchannelid==null)
{
Result.Append(@"<td>");
Result.Append(HtmlEncode11());
Result.Append(@"</td>");
}
Result.Append(@"
");
if(QueryStringchannelid!=null && _enableEdit)
{
Result.Append(@"
");
// The top-number rules here are the same as in Row1.
if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"])<=2000000000)
{
Result.Append(@"
<td class=""yes"">√&nbsp;<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=cancelarticletopnumber"">修改</a></td>
<td>");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"].ToString());
Result.Append(@"&nbsp;<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=decarticletopnumber"">上移</a>/<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=incarticletopnumber"">下移</a></td>
");
}
Result.Append(@"
");
if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"])==int.MaxValue)
{
Result.Append(@"
<td class=""no"">×&nbsp;<a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=setarticletopnumber"">修改</a></td>
<td></td>
");
}
Result.Append(@"
");
}
Result.Append(@"
");
if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
{
Result.Append(@"<td class=""yes"">已发</td>");
}
if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
{
Result.Append(@"<td class=""no"">草稿</td>");
}
Result.Append(@"
");
if(_enablePublish)
{
Result.Append(@"<td><a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=publisharticle"">发布</a></td>");
}
Result.Append(@"
");
if(_enableUnPublish)
{
Result.Append(@"<td><a href=""");
Result.Append(_idUrl);
Result.Append(@"=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@"&_action=unpublisharticle"">撤稿</a></td>");
}
Result.Append(@"
");
if(_siteMode==1)
{
Result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=3&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
<td><a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
");
}
Result.Append(@"
");
if(_siteMode==2)
{
Result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WEB</a></td>
<td><a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a></td>
");
}
Result.Append(@"
");
if(_siteMode==3)
{
Result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
Result.Append(@"&id=");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
<td><a href=""");
Result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a></td>
");
}
Result.Append(@"
</tr>
");
}
private string UrlEncode2()
{
StringBuilder builder=new StringBuilder();
builder.Append(_idUrl);
builder.Append(@"=");
builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
return System.Web.HttpUtility.UrlEncode(builder.ToString());
}
private string HtmlEncode10()
{
StringBuilder builder=new StringBuilder();
builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode11()
{
StringBuilder builder=new StringBuilder();
builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
return HttpUtility.HtmlEncode(builder.ToString());
}
/// <summary>
/// Computes a window of at most ten page numbers and writes the pager. With more than ten pages: a
/// current page of 5 or less shows pages 1–10. A current page with PageNo+5 below PageCount shows
/// PageNo−4 to PageNo+5. Otherwise the last ten pages are shown. With 30 pages, page 12 shows 8–17
/// and page 25 shows 21–30.
/// </summary>
private void DataPagingPagingNo1(StringBuilder result)
{
if(_dataPaging.PageCount>10)
{
if(_dataPaging.PageNo>5)
{
if((_dataPaging.PageNo+5)<_dataPaging.PageCount)
{
_dataPagingPagingNo1BeginNo=(_dataPaging.PageNo-4);
_dataPagingPagingNo1EndNo=(_dataPagingPagingNo1BeginNo+9);
}
else
{
_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
_dataPagingPagingNo1BeginNo=(_dataPagingPagingNo1EndNo-9);
}
}
else
{
_dataPagingPagingNo1BeginNo=1;
_dataPagingPagingNo1EndNo=10;
}
}
else
{
// With ten pages or fewer, every page is listed. With a single page the window is just 1, and no
// pager is written.
_dataPagingPagingNo1BeginNo=1;
_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
}
if(_dataPaging.PageCount>1)
{
Result.Append(@"
<span class=""pager"">
");
// The first-page and previous-page links appear only when there are more than ten pages and the
// current page is not page 1. Smaller page sets rely on the numbered links alone.
if(_dataPaging.PageNo!=1 && _dataPaging.PageCount>10)
{
Result.Append(@"<a href=""");
// In dynamic mode this link carries pageno=1. In static mode GetUrl leaves page 1 out of the file
// name.
Result.Append(GetUrl("pageno","1"));
Result.Append(@""">首页</a><a href=""");
Result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
Result.Append(@""">上一页</a>");
}
Result.Append(@"
");
//开始输出中间页信息1
for(_dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;_dataPagingPagingNo1PL1No<_dataPaging.PageNo;_dataPagingPagingNo1PL1No++)
{
// Pages from BeginNo up to the page before the current one are written as links. The current page
// follows as a plain span.
Result.Append(@"<a href=""");
Result.Append(GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString()));
Result.Append(@""">");
Result.Append(_dataPagingPagingNo1PL1No.ToString());
Result.Append(@"</a>");
}//结束输出中间页信息1
Result.Append(@"<span class=""current"">");
Result.Append(_dataPaging.PageNo.ToString());
Result.Append(@"</span>");
//开始输出中间页信息1
for(_dataPagingPagingNo1PR1No=(_dataPaging.PageNo+1);_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo;_dataPagingPagingNo1PR1No++)
{
// The loop continues through the pages after the current one up to EndNo. With 30 pages and page
// 25 it writes links for 26–30.
Result.Append(@"<a href=""");
Result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
Result.Append(@""">");
Result.Append(_dataPagingPagingNo1PR1No.ToString());
Result.Append(@"</a>");
}//结束输出中间页信息1
Result.Append(@"
");
// The next-page and last-page links mirror the first-page and previous-page rule: more than ten
// pages, and the current page is not the last.
if(_dataPaging.PageCount!=_dataPaging.PageNo && _dataPaging.PageCount>10)
{
Result.Append(@"<a href=""");
Result.Append(GetUrl("pageno",_dataPaging.NextPageNo.ToString()));
Result.Append(@""">下一页</a><a href=""");
Result.Append(GetUrl("pageno",_dataPaging.PageCount.ToString()));
Result.Append(@""">尾页</a>");
}
Result.Append(@"
</span >
");
}
}
/// <summary>
/// Looks up the current channel and writes its preview (type=2) and visit links according to
/// _siteMode. It then releases the channel table. If the channel is not found, nothing is written.
/// </summary>
private void DataRow2(StringBuilder result)
{
_dataRow2=LordaTor.CMS.BLL.Utility.GetChannel(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid));
if(_dataRow2!=null)
{
Result.Append(@"
");
if(_siteMode==1)
{
Result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=2&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
Result.Append(_dataRow2["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
Result.Append(_dataRow2["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
if(_siteMode==2)
{
Result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WEB</a>
访问频道首页:<a href=""");
Result.Append(_dataRow2["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>
");
}
Result.Append(@"
");
if(_siteMode==3)
{
Result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
Result.Append(_dataRow2["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
_dataRow2.Table.Dispose();
_dataRow2=null;
}
}
/// <summary>
/// Supplies the backurl for the new-article button: the URL-encoded _Url. UrlEncode5 does the same
/// for the empty-list toolbar.
/// </summary>
private string UrlEncode3()
{
StringBuilder builder=new StringBuilder();
builder.Append(_Url);
return System.Web.HttpUtility.UrlEncode(builder.ToString());
}
/// <summary>
/// Supplies the URL-encoded current server time, formatted by the current culture, for the sign
/// parameter of the publish form. UrlEncode6 does the same for the empty-list form.
/// </summary>
private string UrlEncode4()
{
StringBuilder builder=new StringBuilder();
builder.Append(System.DateTime.Now.ToString());
return System.Web.HttpUtility.UrlEncode(builder.ToString());
}
/// <summary>
/// HtmlEncode12–14 refill the search inputs in the empty-list branch. HtmlEncode15 quotes the
/// keyword in the not-found notice.
/// </summary>
private string HtmlEncode12()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestkeyword);
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode13()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestmincreatedate);
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode14()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestmaxcreatedate);
return HttpUtility.HtmlEncode(builder.ToString());
}
private string HtmlEncode15()
{
StringBuilder builder=new StringBuilder();
builder.Append(_requestkeyword);
return HttpUtility.HtmlEncode(builder.ToString());
}
/// <summary>
/// Does the same as DataRow2, for the empty-list branch, with its own row field.
/// </summary>
private void DataRow3(StringBuilder result)
{
_dataRow3=LordaTor.CMS.BLL.Utility.GetChannel(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid));
if(_dataRow3!=null)
{
Result.Append(@"
");
if(_siteMode==1)
{
Result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=2&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
Result.Append(_dataRow3["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
Result.Append(_dataRow3["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
if(_siteMode==2)
{
Result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WEB</a>
访问频道首页:<a href=""");
Result.Append(_dataRow3["Url"].ToString());
Result.Append(@""" target=""_blank"">WEB</a>
");
}
Result.Append(@"
");
if(_siteMode==3)
{
Result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=true&siteid=");
Result.Append(QueryStringsiteid);
Result.Append(@"&channelid=");
Result.Append(QueryStringchannelid);
Result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
Result.Append(_dataRow3["WapUrl"].ToString());
Result.Append(@""" target=""_blank"">WAP</a>
");
}
Result.Append(@"
");
_dataRow3.Table.Dispose();
_dataRow3=null;
}
}
private string UrlEncode5()
{
StringBuilder builder=new StringBuilder();
builder.Append(_Url);
return System.Web.HttpUtility.UrlEncode(builder.ToString());
}
private string UrlEncode6()
{
StringBuilder builder=new StringBuilder();
builder.Append(System.DateTime.Now.ToString());
return System.Web.HttpUtility.UrlEncode(builder.ToString());
}
/// <summary>
/// Fetches one page of ten rows. The type value picks the call: "1" GetImageArticlePaging, "2"
/// GetMediaArticlePaging, "3" GetOtherArticlePaging, anything else GetArticlePaging. Publishstate
/// "1" passes false, "2" passes true, and any other value uses the overload without that argument.
/// The page number comes from QueryStringpageno only and defaults to 1.
/// </summary>
private DataPaging GetData()
{
// isReadChildChannel is used only by the channel-level calls. A missing parameter keeps it false.
bool isReadChildChannel=false;
if(QueryStringisreadchildchannel!=null)
{
isReadChildChannel=LordaTor.Convert.ToBool(QueryStringisreadchildchannel);
}
if(QueryStringchannelid==null)
{
// At site level, account 10001 or a manager searches the whole site. Other accounts are limited to
// the channel ids where they hold code 1.
if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
{
if(QueryStringtype=="1")
{
if(QueryStringpublishstate=="1")
{
// The min date is parsed as given. The max date is moved forward one day and back one second, so a
// max date parsed as midnight covers that whole day. An empty max date passes null.
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else if(QueryStringtype=="2")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else if(QueryStringtype=="3")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
}
else
{
// Code 1 is the same permission code that the gate in Load checks for channel pages.
int[] permissionsChannelIDs = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)1);
if(QueryStringtype=="1")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else if(QueryStringtype=="2")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else if(QueryStringtype=="3")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
}
}
else
{
// Channel-level queries make no manager check here, because Load has already ended the response
// for any account without code 1 on this channel. These calls add the channel id and the
// child-channel flag.
if(QueryStringtype=="1")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else if(QueryStringtype=="2")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else if(QueryStringtype=="3")
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
else
{
if(QueryStringpublishstate=="1")
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else if(QueryStringpublishstate=="2")
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
else
{
return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isReadChildChannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),string.IsNullOrEmpty(_requestmaxcreatedate)?null:((LordaTor.DateTime)LordaTor.DateTime.Parse(_requestmaxcreatedate)).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
}
}
}
}
}
}
