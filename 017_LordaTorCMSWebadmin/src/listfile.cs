/*
 * Renders the HTML page of an admin file browser for one site's file server, and runs any
 * add-directory, upload or delete action posted to it. The caller fills the public QueryString*
 * and Form* fields from the request, then calls GenerateActivePage or GenerateStaticPage; both run
 * Load, which rebuilds Result from scratch. Load runs in a fixed order: application URLs and the
 * login session are set up, the server row is read, view permission is checked, and BeforeListFile
 * fills the FTP and root settings. Only then does Control3 run the posted action, and ReadTop1
 * list the folder from disk or FTP. The steps share state through private fields, so each must run
 * after the step that fills what it reads. GetBaseUrl and GetUrl rebuild links that carry the
 * current request parameters forward.
 */
namespace LordaTor.CMS.Web.admin
{
/// <summary>
/// Implements IDisposable because it can hold DataTable objects (_dataRow1's table and _readTop1)
/// between the steps of Load.
/// </summary>
public class listfile: System.IDisposable
{

/// <summary>
/// Raw query-string values, or null when the parameter is absent. GetBaseUrl and GetUrl leave null
/// values out of the links they build.
/// </summary>
public string QueryStringsiteid;
public string QueryStringserverid;
public string QueryStringchannelid;
/// <summary>
/// Second channel id. Control1 stores it in the site cookie after QueryStringchannelid, so it wins
/// when both are given. Neither URL builder carries it forward.
/// </summary>
public string QueryString_channelid;
public string QueryStringpath;
public string QueryStringfilepath;
public string QueryString_action;
public string QueryStringheight;
public string QueryStringreadtop1order;
public string QueryStringextension;
public string QueryStringmaximagewidth;
public string QueryStringmaximageheight;
public string QueryStringwatermarkmode;
/// <summary>
/// Multi-valued form fields. Load joins some of them with commas, while Control3 mostly reads only
/// element 0.
/// </summary>
public string[] Formdirectoryname;
public string[] Formmaximagewidth;
public string[] Formmaximageheight;
public string[] Formwatermarkmode;
public string[] Formoriginalname;
public string[] Formname;
/// <summary>
/// Effective image options: the query value, replaced by the comma-joined form value when the form
/// field was posted.
/// </summary>
private string _requestmaximagewidth;
private string _requestmaximageheight;
private string _requestwatermarkmode;
/// <summary>
/// Shared output buffer returned by both Generate methods. Load empties it first, so calling again
/// on the same instance does not append a second page.
/// </summary>
public System.Text.StringBuilder Result = new System.Text.StringBuilder(22210);
/// <summary>
/// Virtual/physical path pairs given to the constructor. BeginReadTop1 picks one pair from the
/// first character of the configured root path.
/// </summary>
private string _sitePath;
private string _physicalSitePath;
private string _virtualDirectoryPath;
private string _physicalVirtualDirectoryPath;
private string _applicationPath;
private string _physicalApplicationPath;
private string _directoryPath;
private string _physicalDirectoryPath;
/// <summary>
/// Static-mode settings read by GetUrl. They are set only by GenerateStaticPage and
/// GenerateActivePage.
/// </summary>
private bool _isStaticMode;
private bool _hasBaseFileName;
private string _generateBaseFileName;
private string _generateFileExtension;
/// <summary>
/// Link prefixes that end in the bare parameter name ("_action" or "path"). The renderer appends
/// "=value" to finish the query.
/// </summary>
private string __actionUrl;
private string _pathUrl;
private string _Url;
/// <summary>
/// Server row from DataRow1. DataRow1 disposes its table straight away; Dispose covers the case
/// where a failure happens first.
/// </summary>
private System.Data.DataRow _dataRow1;
/// <summary>
/// Folder listing read by BeginReadTop1. The rows are read through the columns name, extension,
/// isfile, path, lastwritetime, creationtime and length.
/// </summary>
private System.Data.DataTable _readTop1;
private string _readTop1RootPath;
private string _readTop1PhysicalRootPath;
private string _readTop1Path;
private string _readTop1PhysicalPath;
private string _readTop1ParentPath;
private string _readTop1PhysicalParentPath;
/// <summary>
/// Order text from the request, plus the parsed column and direction. AppendReadTop1OrderLink uses
/// these to mark the active column.
/// </summary>
private string _readTop1Order;
private string _readTop1OrderColumnName;
private bool _readTop1OrderIsAsc;
/// <summary>
/// Index of the row being rendered. ReadTop1Rows1Row1, UrlEncode2 and UrlEncode3 all read the
/// current row through this field.
/// </summary>
private int _readTop1Rows1RowIndex;
/// <summary>
/// Per-row "first match wins" flags. Once a flag is set, later branches in ReadTop1Rows1Row1 are
/// skipped.
/// </summary>
private bool _choose1IsBreak;
private bool _choose2IsBreak;
/// <summary>
/// Server type from the "Type" column. In ReadTop1Rows1Row1, values 1–2 and 3–5 choose different
/// thumbnail sources.
/// </summary>
private byte _serverType;
/// <summary>
/// Filled by reference in BeforeListFile. An empty _ftpHost makes BeginReadTop1 read the local
/// disk; _ftpUrl is prefixed to every file link.
/// </summary>
private string _ftpUrl;
private string _ftpHost;
private string _ftpUserName;
private string _ftpPassword;
private string _ftpRootPath;
private string _rootPath;
private string _path;
private string _filePath;
/// <summary>
/// Outcome of Control3's action. On success the message goes into the #message div; on failure it
/// goes into a script dialog. Both stay at their defaults when no action ran.
/// </summary>
private bool _actionResult;
private string _message;

/// <summary>
/// Only stores the path pairs. Nothing is read from the request until Load runs.
/// </summary>
public listfile(string sitePath, 
string physicalSitePath, 
string virtualDirectoryPath, 
string physicalVirtualDirectoryPath, 
string applicationPath, 
string physicalApplicationPath, 
string directoryPath, 
string physicalDirectoryPath)
{
_sitePath = sitePath;
_physicalSitePath = physicalSitePath;
_virtualDirectoryPath = virtualDirectoryPath;
_physicalVirtualDirectoryPath = physicalVirtualDirectoryPath;
_applicationPath = applicationPath;
_physicalApplicationPath = physicalApplicationPath;
_directoryPath = directoryPath;
_physicalDirectoryPath = physicalDirectoryPath;
}
/// <summary>
/// The finalizer releases any tables still held when Dispose was never called.
/// </summary>
~listfile()
{
Dispose(false);
}
/// <summary>
/// Disposes both tables whatever isDisposing is, and nulls the fields so a second call does
/// nothing.
/// </summary>
protected virtual void Dispose(bool isDisposing)
{
if (_dataRow1 != null)
{
_dataRow1.Table.Dispose();
_dataRow1 = null;
}
if (_readTop1 != null)
{
_readTop1.Dispose();
_readTop1 = null;
}
}
public void Dispose()
{
Dispose(true);
System.GC.SuppressFinalize(this);
}
/// <summary>
/// Dynamic mode: GetUrl produces "?query" links.
/// </summary>
public System.Text.StringBuilder GenerateActivePage()
{
_isStaticMode = false;
Load();
return Result;
}
/// <summary>
/// Static mode: a null baseFileName becomes "listfile" with _hasBaseFileName false, so GetUrl
/// spells the parameters into the file name. fileName is computed after Load, once the _request*
/// values are known. Example: base null, extension ".html", siteid=3, path "a/" gives
/// "listfilesiteid3patha%2f.html".
/// </summary>
public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string @extension)
{
_isStaticMode = true;
if (baseFileName != null)
{
_hasBaseFileName = true;
_generateBaseFileName = baseFileName;
}
else
{
_hasBaseFileName = false;
_generateBaseFileName = "listfile";
}
_generateFileExtension = @extension;
Load();
fileName = GetUrl(null, null);
return Result;
}
private void Load()
{
// Form values are assigned after query values, so a posted field overrides the query. For example,
// form maximagewidth ["800","600"] gives "800,600".
if (QueryStringmaximagewidth != null)
{
_requestmaximagewidth = QueryStringmaximagewidth;
}
if (Formmaximagewidth != null)
{
_requestmaximagewidth = string.Join(",", Formmaximagewidth);
}
if (QueryStringmaximageheight != null)
{
_requestmaximageheight = QueryStringmaximageheight;
}
if (Formmaximageheight != null)
{
_requestmaximageheight = string.Join(",", Formmaximageheight);
}
if (QueryStringwatermarkmode != null)
{
_requestwatermarkmode = QueryStringwatermarkmode;
}
if (Formwatermarkmode != null)
{
_requestwatermarkmode = string.Join(",", Formwatermarkmode);
}
// The link prefixes are built before any output, from the request values alone. Example: siteid=3,
// serverid=1 gives _pathUrl = _directoryPath + "listfile.ashx?siteid=3&serverid=1&path".
_Url = GetBaseUrl(null);
_pathUrl = GetBaseUrl("path") + "path";
__actionUrl = GetBaseUrl("_action") + "_action";
// Clears output left over from an earlier call on this instance.
System.Text.StringBuilder result = Result;
if (result.Length > 0)
{
result.Remove(0, result.Length);
}
// Remembers the chosen server per site in the "site" cookie, under the key "server" + siteid, for
// 100 days.
if (QueryStringsiteid != null && QueryStringserverid != null)
{
System.Web.HttpCookie csite = System.Web.HttpContext.Current.Request.Cookies["site"];
if (csite == null)
{
csite = new System.Web.HttpCookie("site");
}
csite.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
csite.Expires = System.DateTime.Now.AddDays(100);
csite["server" + QueryStringsiteid] = QueryStringserverid;
System.Web.HttpContext.Current.Response.Cookies.Add(csite);
}
result.Append("\r\n");
// Control1 must run first: it stores the adminserver URL, key and vector in Application state, and
// Control2 reads them to renew the login.
Control1(result);
result.Append("\r\n");
Control2(result);
result.Append("\r\n");
// A missing or blank site id ends the response here. In ASP.NET, Response.End aborts the request
// thread, so nothing after this runs.
if (QueryStringsiteid == null || QueryStringsiteid.Trim() == "")
{
result.Append("\r\n");
System.Web.HttpContext.Current.Response.End();
result.Append("\r\n");
}
result.Append("\r\n");
// Reads the server type. DataRow1 parses siteid and serverid as integers, so both must be numeric
// from here on.
DataRow1(result);
result.Append("\r\n");
// Viewing needs account 10001, a site manager, or permission code 1. Otherwise the no-permission
// text is appended and the response ends. Control2 has already made sure the session holds an
// account id.
if ((int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), 1))
{
result.Append("\r\n没有权限\r\n");
System.Web.HttpContext.Current.Response.End();
result.Append("\r\n");
}
result.Append("\r\n");
result.Append("\r\n");
// BeforeListFile receives _path by reference and may change it. _filePath is used only to
// highlight the matching file in the listing.
_path = QueryStringpath;
_filePath = QueryStringfilepath;
// Fills the FTP connection fields, _ftpUrl and _rootPath by reference. Control3 and BeginReadTop1
// both depend on these values, so this call must come before them.
LordaTor.FileServer.BLL.Utility.BeforeListFile(ref _ftpUrl, ref _ftpHost, ref _ftpUserName, ref _ftpPassword, ref _ftpRootPath, ref _rootPath, ref _path, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringserverid));
result.Append("\r\n");
// The posted action runs before the listing is read, so the page already shows the new or deleted
// entries.
Control3(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/upload.js\"></script>\r\n<script src=\"js/listfile.js\"></script>\r\n");
// The height value is HTML-encoded and written as a pixel height rule for the .dataview .main box.
if (QueryStringheight != null)
{
result.Append("\r\n<style>.dataview .main{height:");
result.Append(System.Web.HttpUtility.HtmlEncode(QueryStringheight));
result.Append("px;}</style>\r\n");
}
result.Append("\r\n</head>\r\n<body>\r\n<form name=\"list\" method=\"post\" enctype=\"multipart/form-data\">\r\n<div class=\"dataview\">\r\n");
// Writes the listing and toolbar inside the multipart form, so the buttons can post files and
// checkbox names.
ReadTop1(result);
result.Append("\r\n</div>\r\n</form>\r\n<div id=\"message\">\r\n");
// A successful action's message is shown inline, with CRLF turned into <br/>.
if (_actionResult && !string.IsNullOrEmpty(_message))
{
result.Append("\r\n提示:");
result.Append(_message.Replace("\r\n", "<br/>"));
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
// A failed action's message is written as a ShowMessageDialog script after </html>. No script is
// written when there is no message.
if (!_actionResult && !string.IsNullOrEmpty(_message))
{
result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
result.Append(_message.Replace("\r\n", "<br/>"));
result.Append("\");</script>\r\n");
}
result.Append("\r\n");
}
/// <summary>
/// Returns "listfile.ashx?" followed by every current parameter except key, in a fixed order and
/// joined by "&amp;". A trailing "&amp;" is added when any parameter was written, so the caller can
/// append the key name. siteid and serverid are written raw; the rest are URL-encoded. Since
/// "_action" is never among the parameters, action links never repeat the previous action. Example:
/// key "_action", siteid=3, path "img" gives "listfile.ashx?siteid=3&amp;path=img&amp;".
/// </summary>
private string GetBaseUrl(string key)
{
string result = _directoryPath + "listfile.ashx?";
bool first = true;
if (key != "siteid" && QueryStringsiteid != null)
{
first = false;
result = result + ("siteid=" + QueryStringsiteid);
}
if (key != "serverid" && QueryStringserverid != null)
{
if (first)
{
first = false;
result = result + ("serverid=" + QueryStringserverid);
}
else
{
result = result + ("&serverid=" + QueryStringserverid);
}
}
if (key != "channelid" && QueryStringchannelid != null)
{
if (first)
{
first = false;
result = result + ("channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid));
}
else
{
result = result + ("&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid));
}
}
if (key != "path" && QueryStringpath != null)
{
if (first)
{
first = false;
result = result + ("path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath));
}
else
{
result = result + ("&path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath));
}
}
if (key != "filepath" && QueryStringfilepath != null)
{
if (first)
{
first = false;
result = result + ("filepath=" + System.Web.HttpUtility.UrlEncode(QueryStringfilepath));
}
else
{
result = result + ("&filepath=" + System.Web.HttpUtility.UrlEncode(QueryStringfilepath));
}
}
if (key != "height" && QueryStringheight != null)
{
if (first)
{
first = false;
result = result + ("height=" + System.Web.HttpUtility.UrlEncode(QueryStringheight));
}
else
{
result = result + ("&height=" + System.Web.HttpUtility.UrlEncode(QueryStringheight));
}
}
if (key != "readtop1order" && QueryStringreadtop1order != null)
{
if (first)
{
first = false;
result = result + ("readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order));
}
else
{
result = result + ("&readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order));
}
}
if (key != "extension" && QueryStringextension != null)
{
if (first)
{
first = false;
result = result + ("extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension));
}
else
{
result = result + ("&extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension));
}
}
if (key != "maximagewidth" && _requestmaximagewidth != null)
{
if (first)
{
first = false;
result = result + ("maximagewidth=" + System.Web.HttpUtility.UrlEncode(_requestmaximagewidth));
}
else
{
result = result + ("&maximagewidth=" + System.Web.HttpUtility.UrlEncode(_requestmaximagewidth));
}
}
if (key != "maximageheight" && _requestmaximageheight != null)
{
if (first)
{
first = false;
result = result + ("maximageheight=" + System.Web.HttpUtility.UrlEncode(_requestmaximageheight));
}
else
{
result = result + ("&maximageheight=" + System.Web.HttpUtility.UrlEncode(_requestmaximageheight));
}
}
if (key != "watermarkmode" && _requestwatermarkmode != null)
{
if (first)
{
first = false;
result = result + ("watermarkmode=" + System.Web.HttpUtility.UrlEncode(_requestwatermarkmode));
}
else
{
result = result + ("&watermarkmode=" + System.Web.HttpUtility.UrlEncode(_requestwatermarkmode));
}
}
// With no parameters the result ends in "?", so the appended name directly follows it.
if (!first)
{
result += "&";
}
return result;
}
/// <summary>
/// Builds a link for the current page with the key parameter set to value; a null value drops the
/// parameter, and a null key keeps all current parameters. In static mode the result is a file
/// name; otherwise it is a relative "?query" string.
/// </summary>
private string GetUrl(string key, string value)
{
string result;
if (_isStaticMode)
{
result = _generateBaseFileName;
// With an explicit base file name, parameters are never written into the name. A null key gives
// the page's own file (adding "index" when the base is empty or ends with '/'). A null value gives
// the name without extension. Otherwise every link becomes the same file: "." for an empty base,
// or base plus extension unless the base ends with '/'.
if (_hasBaseFileName)
{
if (key == null)
{
if (result == "" || result[result.Length - 1] == '/')
{
result += "index";
}
result += _generateFileExtension;
}
else 
if (value == null)
{
if (result == "" || result[result.Length - 1] == '/')
{
result += "index";
}
}
else 
if (result == "")
{
result = ".";
}
else 
if (result[result.Length - 1] != '/')
{
result += _generateFileExtension;
}
}
else
{
// Without a base name, each parameter name is run directly into its value with no separators. The
// key parameter takes value; the others take their current values; null or empty values are
// skipped. Example: siteid=3, key "readtop1order", value "name asc" gives
// "listfilesiteid3readtop1ordername+asc" followed by the extension.
if (key == "siteid")
{
if (value != null)
{
result = result + ("siteid" + value);
}
}
else if (!string.IsNullOrEmpty(QueryStringsiteid))
{
result = result + ("siteid" + QueryStringsiteid);
}
if (key == "serverid")
{
if (value != null)
{
result = result + ("serverid" + value);
}
}
else if (!string.IsNullOrEmpty(QueryStringserverid))
{
result = result + ("serverid" + QueryStringserverid);
}
if (key == "channelid")
{
if (value != null)
{
result = result + ("channelid" + System.Web.HttpUtility.UrlEncode(value));
}
}
else if (!string.IsNullOrEmpty(QueryStringchannelid))
{
result = result + ("channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid));
}
if (key == "path")
{
if (value != null)
{
result = result + ("path" + System.Web.HttpUtility.UrlEncode(value));
}
}
else if (!string.IsNullOrEmpty(QueryStringpath))
{
result = result + ("path" + System.Web.HttpUtility.UrlEncode(QueryStringpath));
}
if (key == "filepath")
{
if (value != null)
{
result = result + ("filepath" + System.Web.HttpUtility.UrlEncode(value));
}
}
else if (!string.IsNullOrEmpty(QueryStringfilepath))
{
result = result + ("filepath" + System.Web.HttpUtility.UrlEncode(QueryStringfilepath));
}
if (key == "height")
{
if (value != null)
{
result = result + ("height" + System.Web.HttpUtility.UrlEncode(value));
}
}
else if (!string.IsNullOrEmpty(QueryStringheight))
{
result = result + ("height" + System.Web.HttpUtility.UrlEncode(QueryStringheight));
}
if (key == "readtop1order")
{
if (value != null)
{
result = result + ("readtop1order" + System.Web.HttpUtility.UrlEncode(value));
}
}
else if (!string.IsNullOrEmpty(QueryStringreadtop1order))
{
result = result + ("readtop1order" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order));
}
if (key == "extension")
{
if (value != null)
{
result = result + ("extension" + System.Web.HttpUtility.UrlEncode(value));
}
}
else if (!string.IsNullOrEmpty(QueryStringextension))
{
result = result + ("extension" + System.Web.HttpUtility.UrlEncode(QueryStringextension));
}
if (key == "maximagewidth")
{
if (value != null)
{
result = result + ("maximagewidth" + value);
}
}
else if (!string.IsNullOrEmpty(_requestmaximagewidth))
{
result = result + ("maximagewidth" + _requestmaximagewidth);
}
if (key == "maximageheight")
{
if (value != null)
{
result = result + ("maximageheight" + value);
}
}
else if (!string.IsNullOrEmpty(_requestmaximageheight))
{
result = result + ("maximageheight" + _requestmaximageheight);
}
if (key == "watermarkmode")
{
if (value != null)
{
result = result + ("watermarkmode" + value);
}
}
else if (!string.IsNullOrEmpty(_requestwatermarkmode))
{
result = result + ("watermarkmode" + _requestwatermarkmode);
}
// The extension is added unless a key was given with a null value.
if (key == null || value != null)
{
result += _generateFileExtension;
}
}
return result;
}
// Dynamic links follow GetBaseUrl's order, starting with "?". A value passed in for siteid,
// serverid or the three image options is appended as given, not URL-encoded. Example: siteid=3,
// path "a b", key "readtop1order", value "length desc" gives
// "?siteid=3&path=a+b&readtop1order=length+desc".
result = "?";
bool first = true;
if (key == "siteid")
{
if (value != null)
{
first = false;
result = result + ("siteid=" + value);
}
}
else if (QueryStringsiteid != null)
{
first = false;
result = result + ("siteid=" + QueryStringsiteid);
}
if (key == "serverid")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("serverid=" + value);
}
else
{
result = result + ("&serverid=" + value);
}
}
}
else if (QueryStringserverid != null)
{
if (first)
{
first = false;
result = result + ("serverid=" + QueryStringserverid);
}
else
{
result = result + ("&serverid=" + QueryStringserverid);
}
}
if (key == "channelid")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("channelid=" + System.Web.HttpUtility.UrlEncode(value));
}
else
{
result = result + ("&channelid=" + System.Web.HttpUtility.UrlEncode(value));
}
}
}
else if (QueryStringchannelid != null)
{
if (first)
{
first = false;
result = result + ("channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid));
}
else
{
result = result + ("&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid));
}
}
if (key == "path")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("path=" + System.Web.HttpUtility.UrlEncode(value));
}
else
{
result = result + ("&path=" + System.Web.HttpUtility.UrlEncode(value));
}
}
}
else if (QueryStringpath != null)
{
if (first)
{
first = false;
result = result + ("path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath));
}
else
{
result = result + ("&path=" + System.Web.HttpUtility.UrlEncode(QueryStringpath));
}
}
if (key == "filepath")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("filepath=" + System.Web.HttpUtility.UrlEncode(value));
}
else
{
result = result + ("&filepath=" + System.Web.HttpUtility.UrlEncode(value));
}
}
}
else if (QueryStringfilepath != null)
{
if (first)
{
first = false;
result = result + ("filepath=" + System.Web.HttpUtility.UrlEncode(QueryStringfilepath));
}
else
{
result = result + ("&filepath=" + System.Web.HttpUtility.UrlEncode(QueryStringfilepath));
}
}
if (key == "height")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("height=" + System.Web.HttpUtility.UrlEncode(value));
}
else
{
result = result + ("&height=" + System.Web.HttpUtility.UrlEncode(value));
}
}
}
else if (QueryStringheight != null)
{
if (first)
{
first = false;
result = result + ("height=" + System.Web.HttpUtility.UrlEncode(QueryStringheight));
}
else
{
result = result + ("&height=" + System.Web.HttpUtility.UrlEncode(QueryStringheight));
}
}
if (key == "readtop1order")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("readtop1order=" + System.Web.HttpUtility.UrlEncode(value));
}
else
{
result = result + ("&readtop1order=" + System.Web.HttpUtility.UrlEncode(value));
}
}
}
else if (QueryStringreadtop1order != null)
{
if (first)
{
first = false;
result = result + ("readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order));
}
else
{
result = result + ("&readtop1order=" + System.Web.HttpUtility.UrlEncode(QueryStringreadtop1order));
}
}
if (key == "extension")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("extension=" + System.Web.HttpUtility.UrlEncode(value));
}
else
{
result = result + ("&extension=" + System.Web.HttpUtility.UrlEncode(value));
}
}
}
else if (QueryStringextension != null)
{
if (first)
{
first = false;
result = result + ("extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension));
}
else
{
result = result + ("&extension=" + System.Web.HttpUtility.UrlEncode(QueryStringextension));
}
}
if (key == "maximagewidth")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("maximagewidth=" + value);
}
else
{
result = result + ("&maximagewidth=" + value);
}
}
}
else if (_requestmaximagewidth != null)
{
if (first)
{
first = false;
result = result + ("maximagewidth=" + System.Web.HttpUtility.UrlEncode(_requestmaximagewidth));
}
else
{
result = result + ("&maximagewidth=" + System.Web.HttpUtility.UrlEncode(_requestmaximagewidth));
}
}
if (key == "maximageheight")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("maximageheight=" + value);
}
else
{
result = result + ("&maximageheight=" + value);
}
}
}
else if (_requestmaximageheight != null)
{
if (first)
{
first = false;
result = result + ("maximageheight=" + System.Web.HttpUtility.UrlEncode(_requestmaximageheight));
}
else
{
result = result + ("&maximageheight=" + System.Web.HttpUtility.UrlEncode(_requestmaximageheight));
}
}
if (key == "watermarkmode")
{
if (value != null)
{
if (first)
{
first = false;
result = result + ("watermarkmode=" + value);
}
else
{
result = result + ("&watermarkmode=" + value);
}
}
}
else if (_requestwatermarkmode != null)
{
if (first)
{
first = false;
result = result + ("watermarkmode=" + System.Web.HttpUtility.UrlEncode(_requestwatermarkmode));
}
else
{
result = result + ("&watermarkmode=" + System.Web.HttpUtility.UrlEncode(_requestwatermarkmode));
}
}
return result;
}
/// <summary>
/// Runs its setup only while Application "cmsadminurl" is unset; that value is written last, so it
/// acts as the "already set up" marker. Then it syncs the site cookie with the requested site and
/// channel.
/// </summary>
private void Control1(System.Text.StringBuilder result)
{
if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
{
string applicationBaseUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
if (applicationBaseUrl.IndexOf('?') > -1)
{
applicationBaseUrl = applicationBaseUrl.Substring(0, applicationBaseUrl.IndexOf('?'));
}
applicationBaseUrl = applicationBaseUrl.Substring(0, applicationBaseUrl.LastIndexOf('/') + 1);
// The adminserver and userserver elements of application.config must each have serverurl, key,
// vector and nextclienturl attributes. A missing element or attribute throws here.
System.Xml.XmlDocument xmlApplicationConfig = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
{
if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
{
string serverURL = xmlApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if (serverURL == "")
{
serverURL = applicationBaseUrl + _applicationPath;
}
else if (serverURL[0] == '/')
{
string hostPart = applicationBaseUrl.Substring(applicationBaseUrl.IndexOf("://") + 3);
serverURL = applicationBaseUrl.Substring(0, applicationBaseUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverURL;
}
else if (serverURL.IndexOf(":") < 0)
{
serverURL = applicationBaseUrl + _applicationPath + serverURL;
}
// The URL, key and vector are stored only when the URL entry is missing, so values already present
// are not overwritten.
System.Web.HttpContext.Current.Application["adminserverurl"] = serverURL;
System.Web.HttpContext.Current.Application["adminserverkey"] = xmlApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
System.Web.HttpContext.Current.Application["adminservervector"] = xmlApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
System.Web.HttpContext.Current.Application["adminservernextclienturl"] = xmlApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
{
if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
{
// The same resolution rules as for adminserver, applied to the userserver element.
string serverURL = xmlApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if (serverURL == "")
{
serverURL = applicationBaseUrl + _applicationPath;
}
else if (serverURL[0] == '/')
{
string hostPart = applicationBaseUrl.Substring(applicationBaseUrl.IndexOf("://") + 3);
serverURL = applicationBaseUrl.Substring(0, applicationBaseUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverURL;
}
else if (serverURL.IndexOf(":") < 0)
{
serverURL = applicationBaseUrl + _applicationPath + serverURL;
}
System.Web.HttpContext.Current.Application["userserverurl"] = serverURL;
System.Web.HttpContext.Current.Application["userserverkey"] = xmlApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
System.Web.HttpContext.Current.Application["userservervector"] = xmlApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
System.Web.HttpContext.Current.Application["userservernextclienturl"] = xmlApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
// The CMS URL is set only once: the application path under the admin base URL.
if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null)
{
System.Web.HttpContext.Current.Application["cmsurl"] = applicationBaseUrl + _applicationPath;
}
System.Web.HttpContext.Current.Application["cmsadminurl"] = applicationBaseUrl;
}
result.Append("\r\n");
// Rewrites the "site" cookie when the site id differs from its "id" value, or a given channel id
// differs from the one stored under the site id. Because QueryString_channelid is assigned after
// QueryStringchannelid, it wins when both are given.
if(QueryStringsiteid!=null)
{
if(QueryStringsiteid!=LordaTor.WebUtility.CurrentContext.GetCookie("site","id")
||
(QueryStringchannelid!=null && QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))
||
(QueryString_channelid!=null && QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))
{
System.Web.HttpCookie csite=System.Web.HttpContext.Current.Request.Cookies["site"];
if(csite==null)
{
csite=new System.Web.HttpCookie("site");
}
csite.Path=System.Web.HttpContext.Current.Request.ApplicationPath;
csite.Expires=System.DateTime.Now.AddDays(100);

if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
{
csite["id"]=QueryStringsiteid;
}

if(QueryStringchannelid!=null)
{
csite[QueryStringsiteid]=QueryStringchannelid;
}

if(QueryString_channelid!=null)
{
csite[QueryStringsiteid]=QueryString_channelid;
}

System.Web.HttpContext.Current.Response.Cookies.Add(csite);
}
}
}
/// <summary>
/// When the session has no account id, the "adminserveraccount" cookie is used to log in again.
/// With no cookie, the top window is sent to the admin login page and the response ends. When the
/// session already has an account id, this method does nothing.
/// </summary>
private void Control2(System.Text.StringBuilder result)
{
if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
{
if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
{
try
{
// The cookie data is decrypted with the stored AES key and vector, re-encrypted with the current
// time appended, and sent to login.ashx with _action=relogin. The 10000 is the timeout argument to
// the HTTP helper.
string decryptContent = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
string reloginInfo = LordaTor.Security.AESEncrypt(decryptContent + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
string responseData;
responseData = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginInfo, 10000, System.Text.Encoding.UTF8);

if (responseData != "")
{
// A non-empty reply is read as "id,fullname", for example "25,Admin", giving id 25. A reply with
// no comma or a non-numeric id throws and is handled by the catch below.
System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(responseData.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries) [0]);
System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = responseData.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries) [1];
}
else
{
// An empty reply drops the cookie from the response and adds a new empty cookie with the same
// name, then redirects to login with a backurl of the admin index.html.
System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
System.Web.HttpCookie cadminserveraccount = new System.Web.HttpCookie("adminserveraccount");
string[] domains = System.Web.HttpContext.Current.Request.Url.Host.Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
// For a DNS host with at least two labels, the cookie domain is the last two labels with a leading
// dot, for example "a.b.c" gives ".b.c". IP hosts and single-label hosts get an empty domain.
cadminserveraccount.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns && domains.Length > 1 ? "." + domains[domains.Length - 2] + "." + domains[domains.Length - 1] : "");
cadminserveraccount.Path = "/";
cadminserveraccount.Expires = System.DateTime.Now.AddDays(1);
cadminserveraccount.HttpOnly = true;
System.Web.HttpContext.Current.Response.Cookies.Add(cadminserveraccount);
System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
System.Web.HttpContext.Current.Response.End();
}
}
catch (System.Exception)
{
// Any failure during decryption, the request or parsing clears the cookie and redirects to login,
// the same way as an empty reply.
System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
System.Web.HttpCookie cadminserveraccount = new System.Web.HttpCookie("adminserveraccount");
string[] domains = System.Web.HttpContext.Current.Request.Url.Host.Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
cadminserveraccount.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns && domains.Length > 1 ? "." + domains[domains.Length - 2] + "." + domains[domains.Length - 1] : "");
cadminserveraccount.Path = "/";
cadminserveraccount.Expires = System.DateTime.Now.AddDays(1);
cadminserveraccount.HttpOnly = true;
System.Web.HttpContext.Current.Response.Cookies.Add(cadminserveraccount);
System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
System.Web.HttpContext.Current.Response.End();
}
}
else
{
System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
System.Web.HttpContext.Current.Response.End();
}
}
}
/// <summary>
/// Reads only the server's Type into _serverType, then disposes the row's table at once. A missing
/// server row ends the response.
/// </summary>
private void DataRow1(System.Text.StringBuilder result)
{
_dataRow1 = LordaTor.FileServer.BLL.Utility.GetServer(int.Parse(QueryStringsiteid), int.Parse(QueryStringserverid));
if (_dataRow1 != null)
{
result.Append("\r\n");
_serverType = (byte) System.Convert.ToInt32(_dataRow1["Type"]);
result.Append("\r\n");
result.Append("\r\n");
_dataRow1.Table.Dispose();
_dataRow1 = null;
}
else
{
result.Append("\r\n");
System.Web.HttpContext.Current.Response.End();
result.Append("\r\n");
}}
/// <summary>
/// Runs the posted _action before the listing is drawn. Adding a directory and deleting need
/// account 10001 or a site manager; uploading also accepts permission code 2. An unknown action
/// does nothing, so no message appears.
/// </summary>
private void Control3(System.Text.StringBuilder result)
{
result.Append("\r\n");
if(QueryString_action!=null)
{
switch(QueryString_action)
{
case "adddirectory":
{
if((int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
{
// All posted directory names are passed as one comma-joined string, together with the _path value
// returned by BeforeListFile.
_actionResult=LordaTor.FileServer.BLL.Action.AddDirectory(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),int.Parse(QueryStringserverid),_path,LordaTor.Text.Join(Formdirectoryname,","));
}
else
{
_actionResult=false;
_message="没有权限";
}
break;
}
case "uploadfile":
{
if((int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) || LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),(int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),2))
{
// The maximum image sizes stay 0 when their field is empty; otherwise only the first posted value
// is parsed.
int maximagewidth=0;
int maximageheight=0;
if(!string.IsNullOrEmpty(LordaTor.Text.Join(Formmaximagewidth,",")))
{
maximagewidth=int.Parse(Formmaximagewidth[0]);
}
if(!string.IsNullOrEmpty(LordaTor.Text.Join(Formmaximageheight,",")))
{
maximageheight=int.Parse(Formmaximageheight[0]);
}
// The first posted file is used. An empty file name skips the upload and leaves _actionResult
// false and _message null.
if(!string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.Files[0].FileName))
{
string replacedFilePath=QueryStringfilepath;
string filepath=System.Web.HttpUtility.UrlDecode(System.Web.HttpContext.Current.Request.Files[0].FileName);
// Replace mode: when filepath is given and the uploaded file has the same extension
// (case-insensitive), the upload takes the existing file's name. Example: filepath "img/a.JPG"
// with upload "b.jpg" is saved as "a.JPG", with both flags true.
if(replacedFilePath!=null && System.IO.Path.GetExtension(filepath).ToLower()==System.IO.Path.GetExtension(replacedFilePath).ToLower())
{
string filename=replacedFilePath.Substring(replacedFilePath.LastIndexOf("/") + 1);
_actionResult=LordaTor.FileServer.BLL.Action.UploadFile(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),int.Parse(QueryStringserverid),_path,filename
,true
,true
,System.Web.HttpContext.Current.Request.Files[0].InputStream
,maximagewidth
,maximageheight
,int.Parse(Formwatermarkmode[0])
);
}
else
{
// The name is taken after the last backslash, so "C:\x\b.png" becomes "b.png". The first flag is
// true when the originalname checkbox was posted. The watermark select must be posted, because
// element 0 is parsed.
string filename=filepath.Substring(filepath.LastIndexOf("\\")+1);
_actionResult=LordaTor.FileServer.BLL.Action.UploadFile(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),int.Parse(QueryStringserverid),_path,filename
,!(LordaTor.Text.Join(Formoriginalname,",")==null)
,false
,System.Web.HttpContext.Current.Request.Files[0].InputStream
,maximagewidth
,maximageheight
,int.Parse(Formwatermarkmode[0])
);
}
}
}
else
{
_actionResult=false;
_message="没有权限";
}
break;
}
case "deletefile":
{
if((int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
{
// Formname holds the checked entries. Directory checkboxes carry a trailing '/' (see
// ReadTop1Rows1Row1), which marks them apart from files.
_actionResult=LordaTor.FileServer.BLL.Action.DeleteFile(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),int.Parse(QueryStringserverid),_path,Formname);
}
else
{
_actionResult=false;
_message="没有权限";
}
break;
}
}
}
}
/// <summary>
/// When the listing was read, writes the picker script, title, parent link, order bar, one block
/// per row and the toolbar, then frees the table. When reading returned null, it writes the same
/// header and a toolbar with no rows and no delete button.
/// </summary>
private void ReadTop1(System.Text.StringBuilder result)
{
if (BeginReadTop1())
{
// F(path,url) calls parent.FileSelected with "{$file<siteid>-<serverid>}" plus the encoded path
// when the parent defines it, and returns false to cancel the link. Example: site 3, server 1,
// path "a/b.jpg" gives "{$file3-1}a/b.jpg".
result.Append("\r\n<script>\r\nfunction F(path,url){\r\nif(parent.FileSelected){\r\nparent.FileSelected(\"{\"+\"$file");
result.Append(QueryStringsiteid);
result.Append("-");
result.Append(QueryStringserverid);
result.Append("}\"+encodeURI(path),encodeURI(url));\r\nreturn false;\r\n}\r\nreturn true;\r\n}\r\n</script>\r\n<h2 id=\"title\">/");
result.Append(System.Web.HttpUtility.HtmlEncode(_readTop1Path));
result.Append("</h2><hr/>\r\n");
// The parent link appears only below the root; its value is _readTop1ParentPath from
// BeginReadTop1.
if (!string.IsNullOrEmpty(_readTop1Path))
{
result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
result.Append(_pathUrl);
result.Append("=");
result.Append(UrlEncode1());
result.Append("\">[上一级]</A></div>\r\n");
}
AppendReadTop1Order(result);
result.Append("\r\n");
// The loop index is a field, because the row renderer and UrlEncode2/3 read the current row
// through it.
_readTop1Rows1RowIndex = 0;
while (_readTop1.Rows.Count > _readTop1Rows1RowIndex)
{
ReadTop1Rows1Row1(result);
_readTop1Rows1RowIndex++;
}
// This </div> closes the "main" div opened by AppendReadTop1Order.
result.Append("\r\n</div>\r\n<div class=\"toolbar\">\r\n");
// Managers get the new-directory and delete buttons; managers and holders of permission code 2 get
// the upload and image controls.
bool isManager = (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"));
bool canUpload = isManager || LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), 2);
if (isManager)
{
result.Append("<input name=\"directoryname\" size=\"15\"/><button type=\"button\" onclick=\"if(CheckAddDirectory()){document.list.action='");
result.Append(__actionUrl);
result.Append("=adddirectory';document.list.submit();}\">新建目录</button>");
}
result.Append("\r\n");
if (canUpload)
{
AppendUploadControls(result);
}
result.Append("\r\n");
if (isManager)
{
result.Append("&nbsp;<button type=\"button\" onclick=\"document.list.action='");
result.Append(__actionUrl);
result.Append("=deletefile';FormActionConfirm('删除');\">删除</button>");
}
result.Append("\r\n");
if (canUpload)
{
result.Append("\r\n");
AppendImageOptions(result);
}
result.Append("\r\n</div>\r\n");
result.Append("\r\n");
// The table is freed and nulled here, so Dispose later finds nothing to free.
_readTop1.Dispose();
_readTop1 = null;
}
else
{
result.Append("\r\n<h2 id=\"title\">/");
result.Append(System.Web.HttpUtility.HtmlEncode(_readTop1Path));
result.Append("</h2><hr/>\r\n");
if (!string.IsNullOrEmpty(_readTop1Path))
{
result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
result.Append(_pathUrl);
result.Append("=");
result.Append(UrlEncode4());
result.Append("\">[上一级]</A></div>\r\n");
}
AppendReadTop1Order(result);
result.Append("</div>\r\n<div class=\"toolbar\">\r\n");
bool isManager = (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"));
bool canUpload = isManager || LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), (int) LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), 2);
if (isManager)
{
result.Append("<input name=\"directoryname\" size=\"15\"/><button type=\"button\" onclick=\"if(CheckAddDirectory()){document.list.action='");
result.Append(__actionUrl);
result.Append("=adddirectory';document.list.submit();}\">新建目录</button>");
}
result.Append("\r\n");
if (canUpload)
{
AppendUploadControls(result);
AppendImageOptions(result);
}
result.Append("\r\n</div>\r\n");
}
}
/// <summary>
/// Writes the four sort links, then opens the "main" div that ReadTop1 later closes.
/// </summary>
private void AppendReadTop1Order(System.Text.StringBuilder result)
{
result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
AppendReadTop1OrderLink(result, "name", "名称");
result.Append("\r\n&nbsp;");
AppendReadTop1OrderLink(result, "extension", "类型");
result.Append("\r\n&nbsp;");
AppendReadTop1OrderLink(result, "lastwritetime", "修改时间");
result.Append("\r\n&nbsp;");
AppendReadTop1OrderLink(result, "length", "大小");
result.Append("\r\n</div>\r\n<div class=\"main\">");
}
/// <summary>
/// Each link cycles its column's order. For a column other than the current one, the link is "col
/// asc" with no mark. When the column is current and ascending, the link is "col desc" marked ▲.
/// When it is current and descending, the link is the bare "col" marked ▼, which BeginReadTop1
/// reads as ascending.
/// </summary>
private void AppendReadTop1OrderLink(System.Text.StringBuilder result, string columnName, string text)
{
string order;
string mark;
if (_readTop1OrderColumnName != columnName)
{
order = columnName + " asc";
mark = "";
}
else if (_readTop1OrderIsAsc)
{
order = columnName + " desc";
mark = "▲";
}
else
{
order = columnName;
mark = "▼";
}
result.Append("<a href=\"");
result.Append(GetUrl("readtop1order", order));
result.Append("\">");
result.Append(text);
result.Append(mark);
result.Append("</a>");
}
private void AppendUploadControls(System.Text.StringBuilder result)
{
// The extension filter is JavaScript-string-encoded, then attribute-encoded, before being passed
// to CheckUpload. The upload button starts out disabled.
result.Append("\r\n<input type=\"file\" id=\"file\" name=\"file\" size=\"20\" onChange=\"CheckUpload('file','");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(QueryStringextension)));
result.Append("');\"/>\r\n<button type=\"button\" id=\"upload\" disabled=\"disabled\" onclick=\"document.list.action='");
result.Append(__actionUrl);
result.Append("=uploadfile';document.list.submit();\">上传</button>");
// The checkbox is pre-checked when originalname was posted, so the choice stays after the form
// posts back.
if (LordaTor.Text.Join(Formoriginalname, ",") == null)
{
result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
}
else
{
result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\" title=\"上传文件保持原名\"/>");
}
result.Append("<label for=\"originalname\">原名</label>\r\n");
}
/// <summary>
/// The width and height inputs are prefilled with the effective request values. Watermark options
/// get values "1" to "6" in array order.
/// </summary>
private void AppendImageOptions(System.Text.StringBuilder result)
{
result.Append("<br/>\r\n<label>上传图片处理:</label>\r\n<label>压缩宽度:</label><input name=\"maximagewidth\" value=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(_requestmaximagewidth));
result.Append("\" size=\"4\" maxlength=\"4\"/>\r\n<label>压缩高度:</label><input name=\"maximageheight\" value=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(_requestmaximageheight));
result.Append("\" size=\"4\" maxlength=\"4\"/>\r\n<select name=\"watermarkmode\">\r\n");
string[] watermarkModes = { "不加水印", "左上角水印", "左下角水印", "居中水印", "右上角水印", "右下角水印" };
for (int i = 0; i < watermarkModes.Length; i++)
{
string mode = (i + 1).ToString();
result.Append("<option value=\"");
result.Append(mode);
result.Append("\"");
// The selected option needs an exact match, so a comma-joined value such as "1,2" selects none.
if (_requestwatermarkmode == mode)
{
result.Append(" selected=\"selected\"");
}
result.Append(">");
result.Append(watermarkModes[i]);
result.Append("</option>\r\n");
}
result.Append("</select>\r\n");
}
/// <summary>
/// Works out the listing root, the current path and its parent, and the sort order, then reads the
/// folder from disk or FTP. It returns false when no table came back.
/// </summary>
private bool BeginReadTop1()
{
string ftpHost = _ftpHost;
string ftpUserName = _ftpUserName;
string ftpPassword = _ftpPassword;
string ftpRootPath = _ftpRootPath;
bool isFtp = !string.IsNullOrEmpty(ftpHost);
_readTop1RootPath = _rootPath.Trim();
if (!isFtp)
{
// The first character of the root chooses the path pair: '/' for the site, '|' for the virtual
// directory, ':' for the application, anything else for the directory. An empty root uses the
// directory itself. Example: "/upload" becomes "upload/", with the physical path _physicalSitePath
// + "upload\" and the virtual path _sitePath + "upload/".
if (_readTop1RootPath == "")
{
_readTop1RootPath = _directoryPath;
_readTop1PhysicalRootPath = _physicalDirectoryPath;
}
else
{
// A bare "|" or ":" gets no trailing '/', so after the prefix is trimmed it points at that base
// path itself.
if (_readTop1RootPath[_readTop1RootPath.Length - 1] != '/' && _readTop1RootPath != "|" && _readTop1RootPath != ":")
{
_readTop1RootPath += '/';
}
if (_readTop1RootPath[0] == '/')
{
_readTop1RootPath = _readTop1RootPath.TrimStart('/');
_readTop1PhysicalRootPath = _physicalSitePath + _readTop1RootPath.Replace("/", "\\");
_readTop1RootPath = _sitePath + _readTop1RootPath;
}
else if (_readTop1RootPath[0] == '|')
{
_readTop1RootPath = _readTop1RootPath.TrimStart('|');
_readTop1PhysicalRootPath = _physicalVirtualDirectoryPath + _readTop1RootPath.Replace("/", "\\");
_readTop1RootPath = _virtualDirectoryPath + _readTop1RootPath;
}
else if (_readTop1RootPath[0] == ':')
{
_readTop1RootPath = _readTop1RootPath.TrimStart(':');
_readTop1PhysicalRootPath = _physicalApplicationPath + _readTop1RootPath.Replace("/", "\\");
_readTop1RootPath = _applicationPath + _readTop1RootPath;
}
else
{
_readTop1PhysicalRootPath = _physicalDirectoryPath + _readTop1RootPath.Replace("/", "\\");
_readTop1RootPath = _directoryPath + _readTop1RootPath;
}
}
}
else
{
if (_readTop1RootPath == "")
{
_readTop1RootPath = "";
_readTop1PhysicalRootPath = "ftp://" + ftpHost + "/" + ftpRootPath;
}
else
{
if (_readTop1RootPath[_readTop1RootPath.Length - 1] != '/')
{
_readTop1RootPath += '/';
}
_readTop1PhysicalRootPath = "ftp://" + ftpHost + "/" + ftpRootPath + _readTop1RootPath;
}
}
// The path is trimmed, and "/" means the root. A non-empty path gets a trailing '/', and its
// parent runs up to and including the previous '/'. Example: "a/b" gives the path "a/b/" and the
// parent "a/"; "a/" gives the parent "".
_readTop1Path = _path;
if (!string.IsNullOrEmpty(_readTop1Path))
{
_readTop1Path = _readTop1Path.Trim();
if (_readTop1Path == "/")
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
if (_readTop1Path[_readTop1Path.Length - 1] == '/')
{
_readTop1ParentPath = _readTop1Path.TrimEnd('/');
}
else
{
_readTop1ParentPath = _readTop1Path;
_readTop1Path += '/';
}
if (LordaTor.Text.Contains(_readTop1ParentPath, "/"))
{
_readTop1ParentPath = _readTop1ParentPath.Substring(0, _readTop1ParentPath.LastIndexOf('/') + 1);
}
else
{
_readTop1ParentPath = "";
}
if (isFtp)
{
_readTop1PhysicalPath = _readTop1PhysicalRootPath + _readTop1Path;
_readTop1PhysicalParentPath = _readTop1PhysicalRootPath + _readTop1ParentPath;
}
else
{
_readTop1PhysicalPath = _readTop1PhysicalRootPath + _readTop1Path.Replace("/", "\\");
_readTop1PhysicalParentPath = _readTop1PhysicalRootPath + _readTop1ParentPath.Replace("/", "\\");
}
}
// The filter arguments are fixed; only the order comes from the request.
bool includeSubdirectories = false;
bool includeDirectories = true;
bool includeFiles = true;
string namePattern = "";
string extensions = "";
string excludeExtensions = "";
LordaTor.DateTime creationTimeFrom = null;
LordaTor.DateTime creationTimeTo = null;
LordaTor.DateTime lastWriteTimeFrom = null;
LordaTor.DateTime lastWriteTimeTo = null;
LordaTor.DateTime lastAccessTimeFrom = null;
LordaTor.DateTime lastAccessTimeTo = null;
int minLength = 0;
int maxLength = 0;
_readTop1Order = "";
// The order is URL-decoded, and only the part before the first comma is used, split on spaces.
// Example: "length desc,name" gives column "length", descending; "Name" gives "name", ascending.
if (QueryStringreadtop1order != null)
{
_readTop1Order = System.Web.HttpUtility.UrlDecode(QueryStringreadtop1order.ToString());
}
if (!string.IsNullOrEmpty(_readTop1Order))
{
string[] orderParts = _readTop1Order.Split(new[] { ',' }, System.StringSplitOptions.None)[0].Split(new[] { ' ' }, System.StringSplitOptions.None);
_readTop1OrderColumnName = orderParts[0].ToLower();
_readTop1OrderIsAsc = orderParts.Length == 1 || orderParts[1] == "asc";
}
int top = 0;
if (!isFtp)
{
_readTop1 = LordaTor.IOUtility.Directory.ReadTop(_readTop1PhysicalRootPath, _readTop1Path, includeSubdirectories, includeDirectories, includeFiles, namePattern, extensions, excludeExtensions, creationTimeFrom, creationTimeTo, lastWriteTimeFrom, lastWriteTimeTo, lastAccessTimeFrom, lastAccessTimeTo, minLength, maxLength, _readTop1Order, top);
}
else
{
// A new FTP client is created per read, and ftpRootPath + root is passed as the root argument.
_readTop1 = new LordaTor.NetUtility.Ftp(ftpHost, ftpUserName, ftpPassword).ReadTop(ftpRootPath + _readTop1RootPath, _readTop1Path, includeSubdirectories, includeDirectories, includeFiles, namePattern, extensions, excludeExtensions, creationTimeFrom, creationTimeTo, lastWriteTimeFrom, lastWriteTimeTo, lastAccessTimeFrom, lastAccessTimeTo, minLength, maxLength, _readTop1Order, top);
}
return _readTop1 != null;
}
/// <summary>
/// URL-encodes the parent path for the "[上一级]" link.
/// </summary>
private string UrlEncode1()
{
System.Text.StringBuilder value = new System.Text.StringBuilder();
value.Append(_readTop1ParentPath);
return System.Web.HttpUtility.UrlEncode(value.ToString());
}
/// <summary>
/// Renders one listing row. Directories are hidden by exact name, and files by exact extension. A
/// directory shows an icon and a name link that both open its path, plus a checkbox whose value is
/// name + "/".
/// </summary>
private void ReadTop1Rows1Row1(System.Text.StringBuilder result)
{
System.Data.DataRow row = _readTop1.Rows[_readTop1Rows1RowIndex];
string name = row["name"].ToString();
string extension = row["extension"].ToString();
string[] hiddenDirectories = { "icon", "admin", "app_data", "bin", "BSDevelop", "language", "upload", "site", "wap" };
string[] hiddenExtensions = { ".config", ".ashx", ".db" };
result.Append("\r\n");
if (!(bool) row["isfile"] && System.Array.IndexOf(hiddenDirectories, name) < 0)
{
result.Append("\r\n<div>\r\n<div class=\"box\">\r\n<a href=\"");
result.Append(_pathUrl);
result.Append("=");
result.Append(UrlEncode2());
result.Append("\" target=\"_self\" title=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(name));
result.Append("&#13;修改时间:");
result.Append(row["lastwritetime"].ToString());
result.Append("&#13;\"><img src=\"images/dir.png\"/></a>\r\n</div>\r\n<span><input type=\"checkbox\" name=\"name\" value=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(name));
result.Append("/\"/><a href=\"");
result.Append(_pathUrl);
result.Append("=");
result.Append(UrlEncode3());
result.Append("\" target=\"_self\" title=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(name));
result.Append("&#13;创建时间:");
result.Append(row["creationtime"].ToString());
result.Append("&#13;\">");
result.Append(System.Web.HttpUtility.HtmlEncode(name));
result.Append("</a></span>\r\n</div>\r\n");
}
result.Append("\r\n");
if ((bool) row["isfile"] && System.Array.IndexOf(hiddenExtensions, extension) < 0)
{
string path = row["path"].ToString();
result.Append("\r\n<div>\r\n");
// Reset for each row. The box is marked selected when the row's path equals the filepath
// parameter.
_choose1IsBreak = false;
result.Append("\r\n");
if (!_choose1IsBreak && path == _filePath)
{
_choose1IsBreak = true;
result.Append("\r\n<div class=\"box selected\">\r\n");
}
result.Append("\r\n");
if (!_choose1IsBreak)
{
result.Append("\r\n<div class=\"box\">\r\n");
}
result.Append("\r\n");
result.Append("\r\n");
_choose2IsBreak = false;
result.Append("\r\n");
// Extension matches are exact, so ".JPG" falls through to images/other.png. For an image on a
// server whose type is not between 1 and 5, the box stays empty.
if (!_choose2IsBreak && (extension == ".gif" || extension == ".jpg" || extension == ".jpeg" || extension == ".bmp" || extension == ".png" || extension == ".ico"))
{
_choose2IsBreak = true;
result.Append("\r\n");
// Types 1 and 2 use the file itself as its thumbnail. The current time is appended as a query, so
// the browser fetches it again.
if (_serverType == 1 || _serverType == 2)
{
result.Append("\r\n<a href=\"");
result.Append(_ftpUrl);
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(path));
result.Append("?");
result.Append(System.DateTime.Now.ToString());
result.Append("\" target=\"_blank\" title=\"");
AppendFileTitle(result, row);
result.Append("\"><img src=\"");
result.Append(_ftpUrl);
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(path));
result.Append("?");
result.Append(System.DateTime.Now.ToString());
result.Append("\"/></a>\r\n");
}
result.Append("\r\n");
// Types 3 to 5 link to the file but show "icon/" + name under the current path as the thumbnail.
if (_serverType == 3 || _serverType == 4 || _serverType == 5)
{
result.Append("\r\n<a href=\"");
result.Append(_ftpUrl);
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(path));
result.Append("?");
result.Append(System.DateTime.Now.ToString());
result.Append("\" target=\"_blank\" title=\"");
AppendFileTitle(result, row);
result.Append("\"><img src=\"");
result.Append(_ftpUrl);
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(_readTop1Path));
result.Append("icon/");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(name));
result.Append("?");
result.Append(System.DateTime.Now.ToString());
result.Append("\"/></a>\r\n");
}
result.Append("\r\n");
}
result.Append("\r\n");
if (!_choose2IsBreak && (extension == ".swf" || extension == ".flv" || extension == ".asf" || extension == ".wmv" || extension == ".mpeg" || extension == ".wma" || extension == ".mp3"))
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/media.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && (extension == ".zip" || extension == ".rar"))
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/zip.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && (extension == ".shtml" || extension == ".html" || extension == ".htm"))
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/html.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && extension == ".txt")
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/txt.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && extension == ".doc")
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/doc.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && extension == ".xls")
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/xls.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && extension == ".ppt")
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/ppt.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && extension == ".pdf")
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/pdf.png");
}
result.Append("\r\n");
if (!_choose2IsBreak && extension == ".chm")
{
_choose2IsBreak = true;
AppendFileLink(result, row, "images/chm.png");
}
result.Append("\r\n");
if (!_choose2IsBreak)
{
AppendFileLink(result, row, "images/other.png");
}
result.Append("\r\n");
// The name link opens the file in a new window unless F cancels it. F receives the stored path and
// _ftpUrl + current path + name.
result.Append("\r\n</div>\r\n<span><input type=\"checkbox\" name=\"name\" value=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(name));
result.Append("\"/><a href=\"");
result.Append(_ftpUrl);
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(path));
result.Append("\" target=\"_blank\" title=\"");
AppendFileTitle(result, row);
result.Append("\" onclick=\"return F('");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(path)));
result.Append("','");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(_ftpUrl + _readTop1Path + name)));
result.Append("');\">");
result.Append(System.Web.HttpUtility.HtmlEncode(name));
result.Append("</a></span>\r\n</div>\r\n");
}
result.Append("\r\n");
}
/// <summary>
/// Tooltip text with name, modified time and size, split by &amp;#13;. The length column must hold
/// a boxed long for the cast to work.
/// </summary>
private void AppendFileTitle(System.Text.StringBuilder result, System.Data.DataRow row)
{
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(row["name"].ToString()));
result.Append("&#13;修改时间:");
result.Append(row["lastwritetime"].ToString());
result.Append("&#13;大小:");
result.Append(GetLength((long) row["length"]));
}
/// <summary>
/// Icon link used for any file that is not an image.
/// </summary>
private void AppendFileLink(System.Text.StringBuilder result, System.Data.DataRow row, string iconPath)
{
result.Append("\r\n<a href=\"");
result.Append(_ftpUrl);
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(row["path"].ToString()));
result.Append("\" target=\"_blank\" title=\"");
AppendFileTitle(result, row);
result.Append("\"><img src=\"");
result.Append(iconPath);
result.Append("\"/></a>\r\n");
}
/// <summary>
/// UrlEncode2 and UrlEncode3 both URL-encode the current row's path, for a directory's two links.
/// </summary>
private string UrlEncode2()
{
System.Text.StringBuilder value = new System.Text.StringBuilder();
value.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
return System.Web.HttpUtility.UrlEncode(value.ToString());
}
private string UrlEncode3()
{
System.Text.StringBuilder value = new System.Text.StringBuilder();
value.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
return System.Web.HttpUtility.UrlEncode(value.ToString());
}
private string UrlEncode4()
{
System.Text.StringBuilder value = new System.Text.StringBuilder();
value.Append(_readTop1ParentPath);
return System.Web.HttpUtility.UrlEncode(value.ToString());
}
/// <summary>
/// Sizes above 1024 bytes are shown in KB rounded to 3 decimals; smaller sizes are shown in bytes.
/// Example: 1536 gives "1.5KB", while exactly 1024 gives "1024字节".
/// </summary>
private string GetLength(long length)
{
if (length > 1024)
{
return System.Math.Round(length / 1024d, 3) + "KB";
}
return length + "字节";
}
}
}
