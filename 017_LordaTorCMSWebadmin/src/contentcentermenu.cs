/*
 * Serves the admin content-centre site tree: it either renders an HTML frame page that builds a
 * dTree menu, or, for the AJAX actions "getchildren" and "getlocation", builds a bracketed list of
 * rows and ends the request. The caller fills the public QueryString fields, then calls
 * GenerateActivePage or GenerateStaticPage; both run Load, which clears the shared Result buffer
 * and calls the steps in a fixed order. Control1 caches server URLs from application.config in
 * Application state and syncs the "site" cookie with the query string. Control2 ensures the
 * session holds an admin account id, re-logging in from a cookie or redirecting to the login
 * server. Only then are DataTable1 or DataTable2 run, since they read that session id.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
public class contentcentermenu : IDisposable
{
/// <summary>
/// Request parameters set by the caller before generating; null means the parameter was absent, and
/// GetBaseUrl and GetUrl skip null values.
/// </summary>
public string QueryStringsiteid=null;
public string QueryStringchannelid=null;
/// <summary>
/// Written to the site cookie after QueryStringchannelid, so when both are given this value is the
/// one stored.
/// </summary>
public string QueryString_channelid=null;
public string QueryString_action=null;
public string QueryString_parentid=null;
public string QueryString_id=null;

private string _applicationPath=null;//contentcentermenu
private string _physicalApplicationPath=null;//contentcentermenu
private string _directoryPath=null;//contentcentermenu

/// <summary>
/// Set only by GenerateActivePage and GenerateStaticPage, and read by GetUrl to choose between
/// file-name and query-string output.
/// </summary>
private bool _isStaticMode=false;//contentcentermenu
private bool _hasBaseFileName=false;//contentcentermenu
private string _generateBaseFileName=null;//contentcentermenu
private string _generateFileExtension=null;//contentcentermenu

private string _Url=null;//contentcentermenu

private DataTable _dataTable1=null;//contentcentermenu
private string _dataTable1Order=null;//contentcentermenu
/// <summary>
/// Current row shared between the DataTable1 loop and the row writers, which read their row through
/// this index rather than a parameter.
/// </summary>
private int _dataTable1Rows1RowIndex=0;//contentcentermenu

private DataTable _dataTable2=null;//contentcentermenu
private string _dataTable2Order=null;//contentcentermenu
private int _dataTable2Rows1RowIndex=0;//contentcentermenu

/// <summary>
/// The same builder is returned by every Generate call; Load empties it first, so a caller holding
/// an earlier result sees it overwritten.
/// </summary>
public StringBuilder Result=new StringBuilder(2198);


/// <summary>
/// 初始化
/// </summary>
public contentcentermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
{
	_applicationPath=applicationPath;
	_physicalApplicationPath=physicalApplicationPath;
	_directoryPath=directoryPath;
}

/// <summary>
/// 析构方法
/// </summary>
~contentcentermenu()
{
	Dispose(false);
}

/// <summary>
/// 释放记录集
/// </summary>
protected virtual void Dispose(bool isDisposing)
{
	// The flag is ignored; both tables are normally already disposed and nulled at the end of
	// DataTable1 and DataTable2, so these checks usually find null.
	if (_dataTable1 != null)	{_dataTable1.Dispose();_dataTable1=null;}
	if (_dataTable2 != null)	{_dataTable2.Dispose();_dataTable2=null;}
}

/// <summary>
/// 释放资源和引用的内存
/// </summary>
public void Dispose()
{
	Dispose(true);
	//请勿更改此代码。将清理代码放入上面的 Dispose(bool isDisposing) 方法中
	GC.SuppressFinalize(this);
}

/// <summary>
/// 生成动态页面
/// </summary>
public StringBuilder GenerateActivePage()
{
	_isStaticMode=false;
	Load();
	return Result;
}

/// <summary>
/// 生成静态页面
/// </summary>
public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
{
	_isStaticMode=true;
	// With no base name, GetUrl later builds the file name from "contentcentermenu" plus the
	// current siteid and channelid values.
	if (baseFileName != null)
	{
		_hasBaseFileName=true;
		_generateBaseFileName=baseFileName;
	}
	else
	{
		_hasBaseFileName=false;
		_generateBaseFileName="contentcentermenu";
	}
	_generateFileExtension=extension;
	Load();
	// Computed after Load with a null key; for example a base name "pages/" gives "pages/index"
	// plus the extension, while no base name and siteid "3" gives "contentcentermenusiteid3" plus
	// the extension.
	fileName=GetUrl(null, null);
	return Result;
}

private void Load()
{
	// Current parameters with none excluded, for example "admin/contentcentermenu.ashx?siteid=3&".
	_Url=GetBaseUrl(null);
	StringBuilder result=Result;
	// Empties the reused buffer so output from an earlier call is not repeated.
	if (result.Length > 0){result.Remove(0, result.Length);}
// Control1 must run before Control2, because Control2 reads the adminserver URL, key and vector
// that Control1 caches.
Control1(result);
result.Append(@"
");
Control2(result);
result.Append(@"
");
// AJAX request for the child sites of QueryString_parentid; the list is wrapped in square
// brackets.
if (QueryString_action == "getchildren"){
	result.Append(@"
[
");
	DataTable1(result);
	result.Append(@"
]
");
	// Response.End stops further processing of the request, so the frame page below is not built
	// for this action.
	HttpContext.Current.Response.End();
	result.Append(@"
");
}
result.Append(@"
");
// AJAX request for the ID path of site QueryString_id, written as "[1,4,9]" with line breaks
// around the IDs.
if (QueryString_action == "getlocation"){
	result.Append(@"
[
");
	DataTable2(result);
	result.Append(@"
]
");
	HttpContext.Current.Response.End();
	result.Append(@"
");
}
result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<link rel=""stylesheet"" href=""css/tree.css""/>
<script src=""js/utility.js""></script>
<script src=""js/tree.js""></script>
</head>
<body>
<div id=""dtree"" class=""dtree"">
<script type=""text/javascript"">
menu = new dTree(""menu"",""dtree"",""goods"");
menu.config.target=""menu2"";
");
	int openedSiteId;
	// openedID is written only when the "site" cookie's id parses as an integer; otherwise the
	// tree opens with its default.
	if (int.TryParse(CurrentContext.GetCookie("site", "id"), out openedSiteId)) {
	result.Append(@"
menu.config.openedID=");
   result.Append(openedSiteId);
	result.Append(@";
");
	}
	result.Append(@"
menu.add(0,-1,""内容中心"",false);
menu.show();
menu.getChildren(0);
</script>
</div>
</body>
</html>");}

/// <summary>
/// Builds this handler's URL with every set parameter except the one named by key, leaving a
/// trailing "&amp;" so a caller can append one more pair; with siteid "3", GetBaseUrl("siteid")
/// returns just "...contentcentermenu.ashx?".
/// </summary>
private string GetBaseUrl(string key)
{
	string Url=_directoryPath + "contentcentermenu.ashx?";
	bool firstParameter=true;
	if (key != "siteid") {
		if (QueryStringsiteid != null) {
	if (firstParameter) {
	firstParameter=false;
	Url=Url + "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
} else {
	Url=Url + "&siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
}
		}
	}

	if (key != "channelid") {
		if (QueryStringchannelid != null) {
	if (firstParameter) {
	firstParameter=false;
	Url=Url + "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
} else {
	Url=Url + "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
}
		}
	}
	// The "&" is added only after at least one parameter, so with none the URL ends in "?".
	if (!firstParameter) {Url += "&";}
	return Url;
}

/// <summary>
/// Returns a link with the parameter named by key set to value (dropped when value is null) and the
/// others kept from the query string; in active mode with siteid "3", GetUrl("channelid","5") gives
/// "?siteid=3&amp;channelid=5".
/// </summary>
private string GetUrl(string key, string value)
{
	string Url;
if (_isStaticMode)
{
	Url=_generateBaseFileName;
	if (_hasBaseFileName)
	{
		if (key == null)
		{
			// A base name that is empty or ends in "/" names a directory, so "index" is added
			// before the extension.
			if (Url == "" || Url[Url.Length - 1] == '/'){Url+="index";}Url+=_generateFileExtension;
		}else if (value == null){
			if (Url == "" || Url[Url.Length - 1] == '/'){Url+="index";}
		}else if (Url == ""){
			Url=".";
		}else if(Url[Url.Length - 1] != '/'){Url+=_generateFileExtension;}
	}else{
		if (key == "siteid") {
			if (value != null) {
				Url=Url + "siteid" + HttpUtility.UrlEncode(value);
			}
		} else if(!string.IsNullOrEmpty(QueryStringsiteid)) {
			Url=Url + "siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
		}

		if (key == "channelid") {
			if (value != null) {
				Url=Url + "channelid" + HttpUtility.UrlEncode(value);
			}
		} else if(!string.IsNullOrEmpty(QueryStringchannelid)) {
			Url=Url + "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
		}
		// The extension is left off when a key is given with a null value.
		if (key == null || value != null){Url+=_generateFileExtension;}
	}
	return Url;
}else{
	Url="?";
	bool firstParameter=true;
	if (key == "siteid") {
		if (value != null) {
	firstParameter=false;
	Url=Url + "siteid=" + HttpUtility.UrlEncode(value);
		}
	} else if(QueryStringsiteid != null) {
	firstParameter=false;
	Url=Url + "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
	}

	if (key == "channelid") {
		if (value != null) {
	if (firstParameter) {
	firstParameter=false;
	Url=Url + "channelid=" + HttpUtility.UrlEncode(value);
} else {
	Url=Url + "&channelid=" + HttpUtility.UrlEncode(value);
}
		}
	} else if(QueryStringchannelid != null) {
	if (firstParameter) {
	firstParameter=false;
	Url=Url + "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
} else {
	Url=Url + "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
}
	}
	return Url;
}
}

/// <summary>
/// This first block runs only until "cmsadminurl" is set, which happens last, so the config file is
/// read once per application unless that entry is cleared.
/// </summary>
private void Control1(StringBuilder result){{
	if (CurrentContext.GetApplication("cmsadminurl") == null) {
	string url=HttpContext.Current.Request.Url.AbsoluteUri;
	if (url.IndexOf('?') > -1) {url=url.Substring(0, url.IndexOf('?'));}
	url=url.Substring(0, url.LastIndexOf('/') + 1);

	XmlDocument applicationConfigXmlDocument=IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
	if (CurrentContext.GetApplication("adminservernextclienturl") == null) {
		if (CurrentContext.GetApplication("adminserverurl") == null) {
			string serverUrl=applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
			if (serverUrl == "") {
				serverUrl=url + _applicationPath;
			} else if (serverUrl[0] == '/') {
				string hostPart=url.Substring(url.IndexOf("://") + 3);
				serverUrl=url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
			} else if (serverUrl.IndexOf(":") < 0) {
				serverUrl=url + _applicationPath + serverUrl;
			}
			HttpContext.Current.Application["adminserverurl"]=serverUrl;
				HttpContext.Current.Application["adminserverkey"]=applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
				HttpContext.Current.Application["adminservervector"]=applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
		}
		// Stored even when adminserverurl was already cached, since this branch depends only on
		// nextclienturl being missing.
		HttpContext.Current.Application["adminservernextclienturl"]=applicationConfigXmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
	}

	if (CurrentContext.GetApplication("userservernextclienturl") == null) {
		if (CurrentContext.GetApplication("userserverurl") == null) {
			string serverUrl=applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
			if (serverUrl == "") {
				serverUrl=url + _applicationPath;
			} else if (serverUrl[0] == '/') {
				string hostPart=url.Substring(url.IndexOf("://") + 3);
				serverUrl=url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
			} else if (serverUrl.IndexOf(":") < 0) {
				serverUrl=url + _applicationPath + serverUrl;
			}
			HttpContext.Current.Application["userserverurl"]=serverUrl;
				HttpContext.Current.Application["userserverkey"]=applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
				HttpContext.Current.Application["userservervector"]=applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
		}
		HttpContext.Current.Application["userservernextclienturl"]=applicationConfigXmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
	}
	
	// cmsurl keeps any value already set; cmsadminurl is always overwritten here.
	if (CurrentContext.GetApplication("cmsurl") == null) {
	HttpContext.Current.Application["cmsurl"]=url + _applicationPath;
	}
	HttpContext.Current.Application["cmsadminurl"]=url;
	}
}
{
	result.Append(@"
");
//affirm QueryString parameter
if (QueryStringsiteid != null){
	//like http://localhost:8080/cms/admin/contentcentermenu.ashx?siteid=3
	//load site
	if ((QueryStringsiteid != CurrentContext.GetCookie("site", "id"))
		|| ((QueryStringchannelid != null) && (QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
		|| ((QueryString_channelid != null) && (QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))){

		// Reached only when the query string differs from the cookie's site id or from the channel
		// stored under that site id's key, so an unchanged request sends no cookie.
		HttpCookie siteCookie = HttpContext.Current.Request.Cookies["site"];

		if (siteCookie == null){

			// The cookie is scoped to the application path and renewed for 100 days each time it
			// is rewritten.
			siteCookie = new HttpCookie("site");}siteCookie.Path = "" + HttpContext.Current.Request.ApplicationPath + "";siteCookie.Expires = DateTime.Now.AddDays(100D);

		if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid){			siteCookie["id"] = QueryStringsiteid;}

		// The cookie keeps one channel per site, keyed by the site id itself.
		if (QueryStringchannelid != null){			siteCookie[QueryStringsiteid] = QueryStringchannelid;}

		if (QueryString_channelid != null){			siteCookie[QueryStringsiteid] = QueryString_channelid;}

		HttpContext.Current.Response.Cookies.Add(siteCookie);
	}
}
}}

/// <summary>
/// Ensures the session has an admin account id; if not, tries a silent re-login from the
/// "adminserveraccount" cookie, else sends the browser's top window to the login server with
/// cmsadminurl + "index.html" as the return URL.
/// </summary>
private void Control2(StringBuilder result){
//affirm account
if (CurrentContext.GetSession("adminserveraccountid") == null){
	if (CurrentContext.GetCookie("adminserveraccount", "data") != null) {
try {
	string aesDataString=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
	// The decrypted data is re-encrypted with the current time appended and sent to the admin
	// server's login.ashx as a relogin request.
	string aesReDataString=Security.AESEncrypt(aesDataString + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
	string resultString;
	resultString=NetUtility.Http.Request(
		CurrentContext.GetApplicationString("adminserverurl")
		+ "login.ashx?_action=relogin&data=" + aesReDataString, 10000, Encoding.UTF8);
	if (resultString != ""){
		// A non-empty reply is read as "id,fullname"; the first part must parse as an int or the
		// catch branch runs.
		HttpContext.Current.Session["adminserveraccountid"]=int.Parse(resultString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
		HttpContext.Current.Session["adminserveraccountfullname"]=resultString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
	}else{
		// An empty reply means the re-login was refused: the stored account cookie is replaced by
		// an empty one and the user is redirected to log in.
		HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
		
		string[] resultSplitArray=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
		HttpCookie accountCookie=new HttpCookie("adminserveraccount");
		// The domain is the host's last two labels, so "admin.example.com" gives ".example.com"
		// and the cookie covers its subdomains. It stays empty when the host is an IP
		// address or has a single label.
		accountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && resultSplitArray.Length > 1)?("." + resultSplitArray[resultSplitArray.Length - 2] + "." + resultSplitArray[resultSplitArray.Length - 1]) : "";
		accountCookie.Path="/";
		accountCookie.Expires=DateTime.Now.AddDays(1D);
		accountCookie.HttpOnly=true;
		HttpContext.Current.Response.Cookies.Add(accountCookie);
		
		HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl")
			+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html")
			+ "';</script>");
		HttpContext.Current.Response.End();
	}
}catch {
		// Any failure while decrypting, requesting or parsing is handled like a refused re-login.
		HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
		
		string[] resultSplitArray=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
		HttpCookie accountCookie=new HttpCookie("adminserveraccount");
		accountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && resultSplitArray.Length > 1)?("." + resultSplitArray[resultSplitArray.Length - 2] + "." + resultSplitArray[resultSplitArray.Length - 1]) : "";
		accountCookie.Path="/";
		accountCookie.Expires=DateTime.Now.AddDays(1D);
		accountCookie.HttpOnly=true;
		HttpContext.Current.Response.Cookies.Add(accountCookie);
		
		HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl")
			+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html")
			+ "';</script>");
		HttpContext.Current.Response.End();
	}
} else {
	// No session id and no account cookie: redirect straight to the login server.
	HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl")
		+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html")
		+ "';</script>");
	HttpContext.Current.Response.End();
}
}
}

private void DataTable1(StringBuilder result){
	_dataTable1Order="";
	// The session cast relies on Control2 having run first, which either stores the account id or
	// ends the response; QueryString_parentid must parse as an int.
	_dataTable1=Utility.GetEditorSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryString_parentid), 1);
	if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
	{
		result.Append(@"
");
		_dataTable1Rows1RowIndex=0;
		while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
		{
			result.Append(@"
");
			DataTable1Rows1Row1(result);
			_dataTable1Rows1RowIndex++;
			result.Append(@"
");
			// Row 0 is written by DataTable1Rows1Row1 without a comma and the rest by
			// DataTable1Rows1Row2 with a leading comma; with 3 rows the index is 1, the bound is 1
			// + 2 = 3, rows 1 and 2 are written and the while loop then exits.
			for (int _dataTable1Rows1RowMaxRow=_dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1);_dataTable1Rows1RowIndex<_dataTable1Rows1RowMaxRow && _dataTable1Rows1RowIndex<_dataTable1.Rows.Count;_dataTable1Rows1RowIndex++){
			DataTable1Rows1Row2(result);}
			result.Append(@"
");
		}
		result.Append(@"
");
	}
	if (_dataTable1 != null)	{_dataTable1.Dispose();_dataTable1=null;}
}

private void DataTable1Rows1Row1(StringBuilder result){
	// Each child is written as
	// [ID,'FullName',ChildCount,'contentcentermenu2.ashx?siteid=ID','site.gif','site.gif']. The
	// name is HTML-encoded and script-escaped inside single quotes.
	result.Append(@"[");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append(@",'");
	result.Append(HtmlEncode1());
	result.Append(@"',");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
	result.Append(@",'contentcentermenu2.ashx?siteid=");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append(@"','site.gif','site.gif']");
}
/// <summary>
/// HTML-encodes first, then escapes for a JavaScript string, so quotes in a site name cannot end
/// the single-quoted literal.
/// </summary>
private string HtmlEncode1()
{
	StringBuilder sb=new StringBuilder();
	sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
	return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(sb.ToString()));
}

/// <summary>
/// Same array entry as DataTable1Rows1Row1, preceded by a comma separator.
/// </summary>
private void DataTable1Rows1Row2(StringBuilder result){
	result.Append(@",[");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append(@",'");
	result.Append(HtmlEncode2());
	result.Append(@"',");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
	result.Append(@",'contentcentermenu2.ashx?siteid=");
	result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
	result.Append(@"','site.gif','site.gif']");
}
private string HtmlEncode2()
{
	StringBuilder sb=new StringBuilder();
	sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
	return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(sb.ToString()));
}

/// <summary>
/// QueryString_id must parse as an int; the table's rows are written in the order GetSitePath
/// returns them.
/// </summary>
private void DataTable2(StringBuilder result){
	_dataTable2Order="";
	_dataTable2=Utility.GetSitePath(int.Parse(QueryString_id));
	if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
	{
		result.Append(@"
");
		_dataTable2Rows1RowIndex=0;
		while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
		{
			result.Append(@"
");
			DataTable2Rows1Row1(result);
			_dataTable2Rows1RowIndex++;
			result.Append(@"
");
			for (int _dataTable2Rows1RowMaxRow=_dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);_dataTable2Rows1RowIndex<_dataTable2Rows1RowMaxRow && _dataTable2Rows1RowIndex<_dataTable2.Rows.Count;_dataTable2Rows1RowIndex++){
			DataTable2Rows1Row2(result);}
			result.Append(@"
");
		}
		result.Append(@"
");
	}
	if (_dataTable2 != null)	{_dataTable2.Dispose();_dataTable2=null;}
}

/// <summary>
/// Only the ID column is written, the first without a separator and each later one after a comma.
/// </summary>
private void DataTable2Rows1Row1(StringBuilder result){
	result.Append(@"");
	result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
}

private void DataTable2Rows1Row2(StringBuilder result){
	result.Append(@",");
	result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
}
}
}
