/*
 * Renders an admin HTML page listing one site's editor accounts, with each account's article
 * counts for today, yesterday, this week, this month, this year and in total. The caller fills the
 * public QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage; both
 * set the link mode and run Load. Load merges request values, runs Control1 (caches server URLs in
 * Application state, updates the site cookie) and Control2 (restores the login session or sends
 * the browser to the login page), checks permission, then calls DataRow1. DataRow1 loads the site
 * and calls DataPaging, which renders the search bar, sortable header, striped rows and pager. All
 * output goes into the shared Result buffer, and every link comes from GetUrl.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
    /// <summary>
    /// Holds the request values and per-render state for one page build; the instance keeps
    /// per-render data in fields and disposes its data objects itself.
    /// </summary>
    public class listeditorworkstatistics : IDisposable
    {
        /// <summary>
        /// Raw request values, set by the caller before generating; null means the parameter was
        /// absent. Several are passed to int.Parse, so a non-numeric siteid or pageno throws.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringchannelid;
        public string QueryString_channelid;
        public string QueryString_tab;
        public string QueryStringorder;
        public string QueryStringisopened;
        public string QueryStringpageno;
        public string QueryStringkeyword;
        /// <summary>
        /// Posted form values; when set they take precedence over the matching query-string values
        /// in Load.
        /// </summary>
        public string[] Formkeyword;
        public string[] Formpageno;

        /// <summary>
        /// Merged keyword and page number that Load produces, with form values winning. GetBaseUrl
        /// and GetUrl read these, so Load must run first.
        /// </summary>
        private string _requestkeyword;
        private string _requestpageno;

        /// <summary>
        /// Paths given to the constructor; Control1 combines _applicationPath with the request URL,
        /// and _directoryPath prefixes the form action URL.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Link mode flags set by the two Generate methods: static mode makes GetUrl build file
        /// names instead of query strings.
        /// </summary>
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        /// <summary>
        /// Form action URL built once per Load by GetBaseUrl(null).
        /// </summary>
        private string _Url;
        /// <summary>
        /// Current site row from GetSite; DataRow1 disposes its table and clears the field once
        /// rendering finishes, so Dispose only finds it set if rendering stopped early.
        /// </summary>
        private DataRow _dataRow1;
        /// <summary>
        /// Current page of editor accounts plus paging numbers (PageNo, PageCount, PrevPageNo,
        /// NextPageNo); rows are read through Value.Rows.
        /// </summary>
        public LordaTor.DataPaging _dataPaging;
        /// <summary>
        /// Active sort clause, its lower-cased first column name and direction; they pick which
        /// header shows an arrow and what its link sorts by.
        /// </summary>
        private string _dataPagingOrder;
        private string _dataPagingOrderColumnName;
        private bool _dataPagingOrderIsAsc;
        /// <summary>
        /// Index of the row being rendered, shared by the loop in DataPaging and the two row
        /// methods that read it.
        /// </summary>
        private int _dataPagingRows1RowIndex;
        /// <summary>
        /// Scratch state for the date cell: the flag stops later branches once one date format has
        /// been chosen for the row.
        /// </summary>
        private bool _choose1IsBreak;
        /// <summary>
        /// Parsed CreateDate values, one per date branch in each of the two row methods.
        /// </summary>
        private LordaTor.DateTime _dateFormat1;
        private LordaTor.DateTime _dateFormat2;
        private LordaTor.DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private LordaTor.DateTime _dateFormat4;
        private LordaTor.DateTime _dateFormat5;
        private LordaTor.DateTime _dateFormat6;
        /// <summary>
        /// First and last page numbers shown in the pager window, and the counters that walk left
        /// and right of the current page.
        /// </summary>
        private int _dataPagingPagingNo1BeginNo;
        private int _dataPagingPagingNo1EndNo;
        private int _dataPagingPagingNo1PL1No;
        private int _dataPagingPagingNo1PR1No;

        /// <summary>
        /// Output buffer reused across calls; Load clears it before writing. The number is only the
        /// starting capacity and the builder grows past it.
        /// </summary>
        public StringBuilder Result = new StringBuilder(16705);

        /// <summary>
        /// Stores paths only; no request data is read until a Generate method runs.
        /// </summary>
        public listeditorworkstatistics(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
           _applicationPath = applicationPath;
           _physicalApplicationPath = physicalApplicationPath;
           _directoryPath = directoryPath;
        }

        /// <summary>
        /// Finalizer path; it runs the same cleanup as Dispose because Dispose(bool) does not check
        /// isDisposing.
        /// </summary>
        ~listeditorworkstatistics()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the site table and the paging object; each field is nulled after release so a
        /// repeated call skips it.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_dataRow1 != null)
            {
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
            if (_dataPaging != null)
            {
                _dataPaging.Dispose();
                _dataPaging = null;
            }
        }

        /// <summary>
        /// Public cleanup; suppressing finalization avoids running the same cleanup again from the
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds the page for a live request: GetUrl then produces "?name=value&amp;..." links.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// Builds the page for saving as a file and returns the file name through fileName. Without
        /// baseFileName the name is "listeditorworkstatistics" followed by name/value pairs, e.g.
        /// siteid "3" and extension ".html" give "listeditorworkstatisticssiteid3.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            // A given base file name puts only the page number into file names; without one, every
            // present parameter is joined onto the name.
            if (baseFileName != null)
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "listeditorworkstatistics";
            }
            _generateFileExtension = extension;
            Load();
            // GetUrl(null, null) keeps all current parameters and appends the extension, so it
            // names the file for the page just rendered.
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// Runs the whole render in a fixed order; Control2 needs the Application values Control1
        /// stores, and the permission test needs the session id that Control2 restores.
        /// </summary>
        private void Load()
        {
            if (QueryStringkeyword != null)
            {
                _requestkeyword = QueryStringkeyword;
            }
            // Form values override query values; several values under one name are joined with
            // commas, so {"a","b"} becomes "a,b".
            if (Formkeyword != null)
            {
                _requestkeyword = string.Join(",", Formkeyword);
            }
            if (QueryStringpageno != null)
            {
                _requestpageno = QueryStringpageno;
            }
            if (Formpageno != null)
            {
                _requestpageno = string.Join(",", Formpageno);
            }
            // Computed after the merge so the search form posts back with the current keyword and
            // page number.
            _Url = GetBaseUrl(null);
            var result = Result;
            // Clears output from an earlier call on the same instance.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }

            // Control1 fills Application entries for server URLs and the crypto key and vector
            // that Control2 reads.
            Control1(result);
            result.Append("\r\n");

            // After Control2 either the session holds an account id or the response has been
            // ended.
            Control2(result);
            result.Append("\r\n");

// Account id 10001 skips this test; any other account must be a manager of the site given by
// siteid. The (int) cast throws if the session value is missing, and int.Parse throws if siteid is
// absent or not a number.
if(((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001)
    && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))) {
result.Append("\r\n没有权限\r\n");
// Response.End stops the request by raising ThreadAbortException, so the following Append never
// runs.
HttpContext.Current.Response.End();result.Append("\r\n");
}

result.Append("\r\n");
// A request without _tab falls back to the tab remembered in the session.
if(QueryString_tab == null) {


result.Append("\r\n");
// A remembered tab of "2" sends the browser to the manager statistics page for the same site;
// Response.Redirect ends the request.
if(LordaTor.WebUtility.CurrentContext.GetSessionString("listworkstatisticstab") == "2") {

result.Append("\r\n");
HttpContext.Current.Response.Redirect("listmanagerworkstatistics.ashx?siteid=" + QueryStringsiteid);
result.Append("\r\n");
}

result.Append("\r\n");
}

result.Append("\r\n");
// An explicit _tab is stored in the session so later visits without _tab reuse it; storing "2"
// makes those visits redirect.
if(QueryString_tab != null) {


result.Append("\r\n");
HttpContext.Current.Session["listworkstatisticstab"] = QueryString_tab;result.Append("\r\n");
}

// Document head is written only after all checks and redirects, so a stopped request never gets a
// half page.
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n");

            // Writes everything inside body; DataRow1 writes nothing when the site is not found.
            DataRow1(result);
            result.Append("\r\n</body>\r\n</html>\r\n");
        }

        /// <summary>
        /// Builds the URL of this handler with every present parameter except the one named key,
        /// ending in "&amp;" so a field can be appended. For example, siteid "3" and keyword "x y"
        /// give "&lt;dir&gt;listeditorworkstatistics.ashx?siteid=3&amp;keyword=x+y&amp;"; with no
        /// parameters it ends in "?".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            var urlBuilder = new StringBuilder(_directoryPath + "listeditorworkstatistics.ashx?");
            bool isFirst = true;
            // siteid is added as given, while the later values are URL-encoded.
            if (key != "siteid" && QueryStringsiteid != null)
            {
                isFirst = false;
                urlBuilder.Append("siteid=" + QueryStringsiteid);
            }
            // isFirst decides whether the pair needs a leading "&"; the same pattern repeats for
            // each parameter below.
            if (key != "channelid" && QueryStringchannelid != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    urlBuilder.Append("channelid=" + HttpUtility.UrlEncode(QueryStringchannelid));
                }
                else
                {
                    urlBuilder.Append("&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid));
                }
            }
            if (key != "order" && QueryStringorder != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    urlBuilder.Append("order=" + HttpUtility.UrlEncode(QueryStringorder));
                }
                else
                {
                    urlBuilder.Append("&order=" + HttpUtility.UrlEncode(QueryStringorder));
                }
            }
            if (key != "isopened" && QueryStringisopened != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    urlBuilder.Append("isopened=" + HttpUtility.UrlEncode(QueryStringisopened));
                }
                else
                {
                    urlBuilder.Append("&isopened=" + HttpUtility.UrlEncode(QueryStringisopened));
                }
            }
            if (key != "keyword" && _requestkeyword != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    urlBuilder.Append("keyword=" + HttpUtility.UrlEncode(_requestkeyword));
                }
                else
                {
                    urlBuilder.Append("&keyword=" + HttpUtility.UrlEncode(_requestkeyword));
                }
            }
            if (key != "pageno" && _requestpageno != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    urlBuilder.Append("pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno));
                }
                else
                {
                    urlBuilder.Append("&pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno));
                }
            }
            // The trailing "&" is only added after at least one pair, so an empty query stays
            // "...ashx?".
            if (!isFirst)
            {
                urlBuilder.Append("&");
            }
            return urlBuilder.ToString();
        }

        /// <summary>
        /// Returns the current page's link with one parameter replaced: key names the parameter and
        /// value its new value, with null removing it. Static mode yields a file name, and active
        /// mode yields a relative "?..." query string with no trailing "&amp;".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            // Static mode with a base name encodes only the page number; without one it joins all
            // parameters with no separators.
            if (_isStaticMode)
            {
                string url = _generateBaseFileName;
                if (_hasBaseFileName)
                {
                    // Page 1 is never written into the name, so GetUrl("pageno","1") points at the
                    // plain base name.
                    if (key == "pageno")
                    {
                        if (value != null && value != "1")
                        {
                            // A base name that is empty or ends in "/" gets "index" first, so
                            // "stats/" with page 3 becomes "stats/indexpageno3".
                            if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
                            {
                                url += "index";
                            }
                            url += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1")
                    {
                        // When not overriding pageno this branch reads QueryStringpageno rather
                        // than the merged _requestpageno.
                        if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += "pageno" + QueryStringpageno;
                    }
                    // With no key the result is a full file name: "stats/" becomes "stats/index"
                    // plus the extension.
                    if (key == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += _generateFileExtension;
                    }
                    else
                    {
                        // Removing a parameter leaves the name without an extension, only adding
                        // "index" after a trailing "/".
                        if (value == null)
                        {
                            if (url == "" || url[url.Length - 1] == '/')
                            {
                                url += "index";
                            }
                        }
                        else
                        {
                            // A set value adds the extension unless the name ends in "/", which is
                            // kept as a directory link; an empty name becomes "." so the link has
                            // a target.
                            if (url == "")
                            {
                                url = ".";
                            }
                            else if (url[url.Length - 1] != '/')
                            {
                                url += _generateFileExtension;
                            }
                        }
                    }
                }
                else
                {
                    // Each parameter name is written straight before its value, e.g. siteid 3 and
                    // order "ID desc" give "siteid3orderID+desc".
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            url += "siteid" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringsiteid))
                    {
                        url += "siteid" + QueryStringsiteid;
                    }
                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            url += "channelid" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringchannelid))
                    {
                        url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                    if (key == "order")
                    {
                        if (value != null)
                        {
                            url += "order" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringorder))
                    {
                        url += "order" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                    if (key == "isopened")
                    {
                        if (value != null)
                        {
                            url += "isopened" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringisopened))
                    {
                        url += "isopened" + HttpUtility.UrlEncode(QueryStringisopened);
                    }
                    if (key == "keyword")
                    {
                        if (value != null)
                        {
                            url += "keyword" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(_requestkeyword))
                    {
                        url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                    // As in the base-name case, page 1 is left out of the name.
                    if (key == "pageno")
                    {
                        if (value != null && value != "1")
                        {
                            url += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(_requestpageno) && _requestpageno != "1")
                    {
                        url += "pageno" + _requestpageno;
                    }
                    // The extension is left off only when a parameter was removed (key set, value
                    // null).
                    if (key == null || value != null)
                    {
                        url += _generateFileExtension;
                    }
                }
                return url;
            }
            else
            {
                // Active mode: the link is relative to the current handler, e.g. siteid 3 with
                // GetUrl("order","ID desc") gives "?siteid=3&order=ID+desc".
                string url = "?";
                bool isFirst = true;
                // siteid values are appended without encoding; the other parameters are
                // URL-encoded.
                if (key == "siteid")
                {
                    if (value != null)
                    {
                        isFirst = false;
                        url += "siteid=" + value;
                    }
                }
                else if (QueryStringsiteid != null)
                {
                    isFirst = false;
                    url += "siteid=" + QueryStringsiteid;
                }
                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url += "channelid=" + HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += "&channelid=" + HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (QueryStringchannelid != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                    else
                    {
                        url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                }
                if (key == "order")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url += "order=" + HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += "&order=" + HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (QueryStringorder != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                    else
                    {
                        url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                }
                if (key == "isopened")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url += "isopened=" + HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += "&isopened=" + HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (QueryStringisopened != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "isopened=" + HttpUtility.UrlEncode(QueryStringisopened);
                    }
                    else
                    {
                        url += "&isopened=" + HttpUtility.UrlEncode(QueryStringisopened);
                    }
                }
                if (key == "keyword")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url += "keyword=" + HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += "&keyword=" + HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (_requestkeyword != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                    {
                        url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
                // A new pageno value is appended unencoded, while the inherited _requestpageno is
                // encoded.
                if (key == "pageno")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url += "pageno=" + value;
                        }
                        else
                        {
                            url += "&pageno=" + value;
                        }
                    }
                }
                else if (_requestpageno != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
                    }
                    else
                    {
                        url += "&pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
                    }
                }
                return url;
            }
        }
//---------
//Control#1
//---------
private void Control1(StringBuilder result)
{
// Runs only while Application has no "cmsadminurl"; that entry is set last, so the configuration
// is read once per application unless an exception stops this block first.
if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null) {
string url = HttpContext.Current.Request.Url.AbsoluteUri;
if(url.IndexOf('?') > -1) {
url = url.Substring(0, url.IndexOf('?'));
}
url = url.Substring(0, url.LastIndexOf('/') + 1);
// application.config must contain "adminserver" and "userserver" elements with the attributes read
// below; a missing element or attribute raises NullReferenceException.
var xmlDocument = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
// The server URL, key and vector are only resolved when no server URL is cached yet; the
// next-client URL is stored whenever it is missing.
if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null) {
if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null) {
// Resolves serverurl: empty means the CMS root, a leading "/" is host-relative, a value without
// ":" is relative to the CMS root, anything else is kept as an absolute URL.
string adminServerUrl = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(adminServerUrl == "") {
adminServerUrl = url + _applicationPath;
} else if(adminServerUrl[0] == '/') {
string hostPath = url.Substring(url.IndexOf("://") + 3);
adminServerUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + adminServerUrl;
} else if(adminServerUrl.IndexOf(":") < 0) {
// A relative value such as "auth/" becomes url + _applicationPath + "auth/".
adminServerUrl = url + _applicationPath + adminServerUrl;
}
HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
// Stored outside the inner check, so it is filled even when the server URL was already cached.
HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
// Same resolution as for the admin server, applied to the "userserver" element.
if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null) {
if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null) {
string userserverurl = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(userserverurl == "") {
userserverurl = url + _applicationPath;
} else if(userserverurl[0] == '/') {
string hostPath = url.Substring(url.IndexOf("://") + 3);
userserverurl = url.Substring(0, url.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + userserverurl;
} else if(userserverurl.IndexOf(":") < 0) {
userserverurl = url + _applicationPath + userserverurl;
}
HttpContext.Current.Application["userserverurl"] = userserverurl;
HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
// cmsurl is only set if absent, so a value placed earlier by other code is kept.
if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null) {
HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
}
// Marks the configuration as loaded; Control2 uses this value to build the login return address.
HttpContext.Current.Application["cmsadminurl"] = url;
}

result.Append("\r\n");
// The "site" cookie remembers the last site id under "id" and, per site id, the last channel under
// a subkey named by that id.
if(QueryStringsiteid != null) {

// The cookie is rewritten only when the site or a supplied channel differs from what it already
// holds.
if(QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site", "id")
|| (QueryStringchannelid != null && QueryStringchannelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid))
|| (QueryString_channelid != null && QueryString_channelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)))
{
HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
if(cookie == null) {
cookie = new HttpCookie("site");
}
// Scoped to the application path and kept for 100 days.
cookie.Path = HttpContext.Current.Request.ApplicationPath;
cookie.Expires = System.DateTime.Now.AddDays(100);
if(LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") != QueryStringsiteid) {
cookie["id"] = QueryStringsiteid;
}
// Both channel parameters write the same subkey; _channelid is written last, so it wins when both
// are present.
if(QueryStringchannelid != null) {
cookie[QueryStringsiteid] = QueryStringchannelid;
}
if(QueryString_channelid != null) {
cookie[QueryStringsiteid] = QueryString_channelid;
}
HttpContext.Current.Response.Cookies.Add(cookie);
}
}
}
//---------
//Control#2
//---------
private void Control2(StringBuilder result)
{
// With no account in the session, tries to rebuild it from the "adminserveraccount" cookie before
// sending the user to log in.
if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null) {
// The cookie's "data" value is AES-encrypted with the key and vector Control1 cached in
// Application state.
if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null) {
try {
// Any failure in decrypting, requesting or parsing falls through to the catch block, which clears
// the cookie and redirects to login.
string data = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
// Appends "," and the current time to the decrypted data and encrypts it again for the relogin
// request.
string reloginData = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
string reloginResult;
// Synchronous HTTP call to the admin server's login handler, passing 10000 as the timeout
// argument; the reply is read as UTF-8.
reloginResult = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
// A non-empty reply is read as comma-separated fields, id first and full name second, e.g.
// "25,Editor" gives id 25; a non-numeric id throws and goes to the catch block.
if(reloginResult != "") {
HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
} else {
// An empty reply means the relogin was refused: the cookie is blanked and the browser sent to
// login.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string hostName = HttpContext.Current.Request.Url.Host;
var hosts = hostName.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
var hostCookie = new HttpCookie("adminserveraccount");
// For a DNS host with at least two labels the cookie domain is the last two, e.g.
// "admin.example.com" gives ".example.com"; IP addresses and single-label hosts get an empty
// domain.
hostCookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1) ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
hostCookie.Path = "/";
// A cookie with no value under the same name, path and domain replaces the browser's stored
// account data.
hostCookie.Expires = System.DateTime.Now.AddDays(1);
hostCookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(hostCookie);
// The script moves the top window, so a page shown inside a frame still leaves for login; backurl
// returns the user to cmsadminurl + "index.html".
HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
HttpContext.Current.Response.End();
}
} catch {
// Same cookie reset and login redirect as the empty-reply case.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string hostName = HttpContext.Current.Request.Url.Host;
var hosts = hostName.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
var hostCookie = new HttpCookie("adminserveraccount");
hostCookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1) ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
hostCookie.Path = "/";
hostCookie.Expires = System.DateTime.Now.AddDays(1);
hostCookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(hostCookie);
HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
HttpContext.Current.Response.End();
}
} else {
// No session and no cookie: go straight to the login page.
HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
HttpContext.Current.Response.End();
}
}
}

//---------
//DataRow#1
//---------
private void DataRow1(StringBuilder result)
{
// Looks up the site by siteid; int.Parse throws if siteid is absent or not numeric.
_dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
// An unknown site renders an empty body.
if(_dataRow1 != null) {

result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\">\r\n<h2>\r\n");
// Without a search the heading is the site name; with one, the name links back to the unfiltered
// list, followed by a search-results label.
if(string.IsNullOrEmpty(_requestkeyword)) {
HtmlEncode1(result);
}
result.Append("\r\n");
if(!string.IsNullOrEmpty(_requestkeyword)) {
result.Append("<a href=\"listeditorworkstatistics.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append("\" target=\"_self\">");
HtmlEncode2(result);
result.Append("</a>&gt;&gt;搜索结果");
}
// The heading's right-hand cell links to the manager statistics page with _tab=2 for this site.
result.Append("\r\n</h2>\r\n</td>\r\n<td align=\"right\"><label>显示:</label><b>编辑人员</b>/<a href=\"listmanagerworkstatistics.ashx?_tab=2&siteid=");
result.Append(_dataRow1["ID"].ToString());
result.Append("\" target=\"_self\">管理员</a></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n");

DataPaging(result);
result.Append("\r\n</div>\r\n");

// The site row is released here, once its name and id have been written.
_dataRow1.Table.Dispose();
_dataRow1 = null;
}
}//---------
//HtmlEncode#1
//---------
private void HtmlEncode1(StringBuilder result_)
{
// Same output as HtmlEncode2: the site's FullName, HTML-encoded.
StringBuilder result = new StringBuilder();
result.Append(_dataRow1["FullName"].ToString());
result_.Append(HttpUtility.HtmlEncode(result.ToString()));
}
//---------
//HtmlEncode#2
//---------
private void HtmlEncode2(StringBuilder result_)
{
// Same output as HtmlEncode1; this one is used when the heading is a link.
StringBuilder result = new StringBuilder();
result.Append(_dataRow1["FullName"].ToString());
result_.Append(HttpUtility.HtmlEncode(result.ToString()));
}

private void DataPaging(StringBuilder result)
{
// Fetches one page of editor accounts before the order fields are parsed; GetData receives
// QueryStringorder itself, so without an order it gets null.
_dataPaging = GetData();
// Default sort used for the header arrows when the request has no order.
_dataPagingOrder = "CreateDate asc";
// The order value is URL-decoded once more before parsing.
if(QueryStringorder != null)
{
_dataPagingOrder = QueryStringorder;
_dataPagingOrder = HttpUtility.UrlDecode(_dataPagingOrder);
}
// Only the first comma-separated clause is read: "FullName desc, ID" gives column "fullname" with
// ascending false.
if(!string.IsNullOrEmpty(_dataPagingOrder))
{
string order = _dataPagingOrder;
string[] _orders = order.Split(new char[]{','}, StringSplitOptions.None)[0].Split(new char[]{' '}, StringSplitOptions.None);
_dataPagingOrderColumnName = _orders[0].ToLower();
// A clause with one word counts as ascending; otherwise only the exact word "asc" does, so "ID
// ASC" counts as descending.
_dataPagingOrderIsAsc = _orders.Length == 1 || _orders[1] == "asc";
}
// The table and pager render only when the page has rows; otherwise a message is shown.
if(_dataPaging != null && _dataPaging.RowsCount > 0)
{
result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
result.Append(_Url);
result.Append("\">\r\n<table>\r\n<tr>\r\n<td><input type=\"text\" name=\"keyword\" value=\"");
HtmlEncode3(result);
result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button></td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"50\">");
// For each sortable column exactly one of three links is written: ascending shows ▲ and links to
// descending, descending shows ▼ and links to the bare column name (parsed as ascending), and any
// other column links to ascending.
if(_dataPagingOrderColumnName == "id" && _dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "ID desc"));result.Append("\">账号▲</a>");
}
if(_dataPagingOrderColumnName == "id" && !_dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "ID"));result.Append("\">账号▼</a>");
}
if(_dataPagingOrderColumnName != "id")
{
result.Append("<a href=\"");result.Append(GetUrl("order", "ID asc"));result.Append("\">账号</a>");
}
result.Append("</th>\r\n<th width=\"60\">");
if(_dataPagingOrderColumnName == "fullname" && _dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "FullName desc"));result.Append("\">姓名▲</a>");
}
if(_dataPagingOrderColumnName == "fullname" && !_dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "FullName"));result.Append("\">姓名▼</a>");
}
if(_dataPagingOrderColumnName != "fullname")
{
result.Append("<a href=\"");result.Append(GetUrl("order", "FullName asc"));result.Append("\">姓名</a>");
}
result.Append("</th>\r\n<th>");
if(_dataPagingOrderColumnName == "email" && _dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "Email desc"));result.Append("\">邮箱▲</a>");
}
if(_dataPagingOrderColumnName == "email" && !_dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "Email"));result.Append("\">邮箱▼</a>");
}
if(_dataPagingOrderColumnName != "email")
{
result.Append("<a href=\"");result.Append(GetUrl("order", "Email asc"));result.Append("\">邮箱</a>");
}
result.Append("</th>\r\n<th width=\"60\">");
if(_dataPagingOrderColumnName == "createdate" && _dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "CreateDate desc"));result.Append("\">创建时间▲</a>");
}
if(_dataPagingOrderColumnName == "createdate" && !_dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "CreateDate"));result.Append("\">创建时间▼</a>");
}
if(_dataPagingOrderColumnName != "createdate")
{
result.Append("<a href=\"");result.Append(GetUrl("order", "CreateDate asc"));result.Append("\">创建时间</a>");
}
result.Append("</th>\r\n<th width=\"40\">");
if(_dataPagingOrderColumnName == "isopened" && _dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "IsOpened desc"));result.Append("\">状态▲</a>");
}
if(_dataPagingOrderColumnName == "isopened" && !_dataPagingOrderIsAsc)
{
result.Append("<a href=\"");result.Append(GetUrl("order", "IsOpened"));result.Append("\">状态▼</a>");
}
if(_dataPagingOrderColumnName != "isopened")
{
result.Append("<a href=\"");result.Append(GetUrl("order", "IsOpened asc"));result.Append("\">状态</a>");
}
result.Append("</th>\r\n<th width=\"65\">今天发稿量</th>\r\n<th width=\"65\">昨日发稿量</th>\r\n<th width=\"65\">本周发稿量</th>\r\n<th width=\"65\">本月发稿量</th>\r\n<th width=\"65\">本年发稿量</th>\r\n<th width=\"50\">总发稿量</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");

// Each pass writes a plain row and, if one remains, a striped row, so rows alternate; an odd row
// count ends with a plain row.
_dataPagingRows1RowIndex = 0;
while(_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
{
result.Append("\r\n");
DataPagingRows1Row1(result);
_dataPagingRows1RowIndex++;
result.Append("\r\n");
// Checked again because Row1 advanced the index and the page may end after it.
if(_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
{
DataPagingRows1Row2(result);
_dataPagingRows1RowIndex++;
}
result.Append("\r\n");
}
result.Append("\r\n<tbody>\r\n</table>\r\n");

// Pager follows the table and reads the page numbers held by _dataPaging.
DataPagingPagingNo1(result);
result.Append("\r\n");
result.Append("\r\n");
}
else
{
// No rows: the search bar appears only when a keyword is set, so the user can change the search.
result.Append("\r\n\r\n");
// Form action is _Url, which carries the current keyword and page number.
if(!string.IsNullOrEmpty(_requestkeyword)) {
result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
result.Append(_Url);
result.Append("\">\r\n<table>\r\n<tr>\r\n<td>\r\n<input type=\"text\" name=\"keyword\" value=\"");
HtmlEncode4(result);
result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button>\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n");
}
result.Append("\r\n<p class=\"tip\">\r\n");
// The message depends on whether a keyword was used, and the keyword is shown HTML-encoded.
if(string.IsNullOrEmpty(_requestkeyword)) {
result.Append("暂时还没有编辑人员");
}
result.Append("\r\n");
if(!string.IsNullOrEmpty(_requestkeyword)) {
result.Append("没有找到“");
HtmlEncode5(result);
result.Append("”相关的编辑人员");
}
result.Append("\r\n</p>\r\n");
}
// The paging object is released here after rendering.
if(_dataPaging != null)
{
_dataPaging.Dispose();
}

}

//---------
//HtmlEncode#3
//---------
private void HtmlEncode3(StringBuilder result_)
{
// HtmlEncode turns quotes, angle brackets and ampersands into entities, so the keyword appears as
// text inside the input's value attribute.
StringBuilder result = new StringBuilder();
result.Append(_requestkeyword);
result_.Append(HttpUtility.HtmlEncode(result.ToString()));
}
//--------------------------
//DataPaging.Rows#1.Row#1
//--------------------------
private void DataPagingRows1Row1(StringBuilder result_)
{
// Builds the row in a local builder and appends it to the page at the end.
StringBuilder result = new StringBuilder();
result.Append("\r\n<tr>\r\n<td class=\"title\">");
// ID is written as is; FullName and Email are HTML-encoded.
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("</td>\r\n<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
result.Append("</td>\r\n<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
result.Append("</td>\r\n<td>\r\n");
// The flag ensures only the first matching date format is written in the cell.
_choose1IsBreak = false;result.Append("\r\n");
// Accounts created today show hour and minute.
if(!_choose1IsBreak && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])) >= (LordaTor.DateTime.GetToday()))
{
_choose1IsBreak = true;
_dateFormat1 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat1 != null)
{result.Append(_dateFormat1.GetHour(2));result.Append(":");result.Append(_dateFormat1.GetMinute(2));}
}
result.Append("\r\n");
// Created earlier this year: month and day without padding, e.g. "3-5".
if(!_choose1IsBreak && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])) >= (LordaTor.DateTime.GetYearStartDate()))
{
_choose1IsBreak = true;
_dateFormat2 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat2 != null)
{result.Append(_dateFormat2.Value.Month.ToString());result.Append("-");result.Append(_dateFormat2.Value.Day.ToString());}
}
result.Append("\r\n");
// Created before this year: year, month and day, e.g. "2019-11-2".
if(!_choose1IsBreak)
{
_dateFormat3 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat3 != null)
{result.Append(_dateFormat3.Value.Year.ToString());result.Append("-");result.Append(_dateFormat3.Value.Month.ToString());result.Append("-");result.Append(_dateFormat3.Value.Day.ToString());}
}
result.Append("\r\n");
result.Append("\r\n</td>\r\n");
// IsOpened picks one of two status cells; the two tests are exact opposites, so exactly one is
// written.
if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
{result.Append("<td class=\"yes\">开通</td>");}
result.Append("\r\n");
if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
{result.Append("<td class=\"no\">冻结</td>");}
result.Append("\r\n<td>");
// Six article counts follow, each a call to GetCount with the site, the account id and a date
// range; today runs from its start to 23:59:59.
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
// Yesterday's range ends one second before today's start.
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds(-1)));
result.Append("</td>\r\n<td>");
// Week, month and year ranges run from the period's start date to 23:59:59 on its end date.
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
// Null bounds give the account's count over all time.
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, null, null));
result.Append("</td>\r\n</tr>\r\n");
// Appends the finished row to the page buffer.
result_.Append(result);
}
//--------------------------
//DataPaging.Rows#1.Row#2
//--------------------------
private void DataPagingRows1Row2(StringBuilder result_)
{
// Same cells as DataPagingRows1Row1 but on a row with class "stripe", using its own flag and date
// fields.
StringBuilder result = new StringBuilder();
result.Append("\r\n<tr class=\"stripe\">\r\n<td class=\"title\">");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("</td>\r\n<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
result.Append("</td>\r\n<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
result.Append("</td>\r\n<td>\r\n");
// Same date rules as Row1: time for today, month-day for this year, full date otherwise.
_choose2IsBreak = false;result.Append("\r\n");
if(!_choose2IsBreak && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])) >= (LordaTor.DateTime.GetToday()))
{
_choose2IsBreak = true;
_dateFormat4 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat4 != null)
{result.Append(_dateFormat4.GetHour(2));result.Append(":");result.Append(_dateFormat4.GetMinute(2));}
}
result.Append("\r\n");
if(!_choose2IsBreak && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])) >= (LordaTor.DateTime.GetYearStartDate()))
{
_choose2IsBreak = true;
_dateFormat5 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat5 != null)
{result.Append(_dateFormat5.Value.Month.ToString());result.Append("-");result.Append(_dateFormat5.Value.Day.ToString());}
}
result.Append("\r\n");
if(!_choose2IsBreak)
{
_dateFormat6 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(_dateFormat6 != null)
{result.Append(_dateFormat6.Value.Year.ToString());result.Append("-");result.Append(_dateFormat6.Value.Month.ToString());result.Append("-");result.Append(_dateFormat6.Value.Day.ToString());}
}
result.Append("\r\n");
result.Append("\r\n</td>\r\n");
if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
{result.Append("<td class=\"yes\">开通</td>");}
result.Append("\r\n");
if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
{result.Append("<td class=\"no\">冻结</td>");}
result.Append("\r\n<td>");
// Same six counts as Row1; each row makes six GetCount calls.
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetToday() - 1, LordaTor.DateTime.GetToday().AddSeconds(-1)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetWeekStartDate(), LordaTor.DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetMonthStartDate(), LordaTor.DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, LordaTor.DateTime.GetYearStartDate(), LordaTor.DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
result.Append("</td>\r\n<td>");
result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, null, null));
result.Append("</td>\r\n</tr>\r\n");
result_.Append(result);
}//---------
//DataPaging.PagingNo#1
//---------
private void DataPagingPagingNo1(StringBuilder result)
{
// Picks a window of at most ten page numbers: with more than ten pages it slides to keep the
// current page sixth where it can.
if(_dataPaging.PageCount > 10)
{
// Pages 1 to 6 use the fixed window 1 to 10.
if(_dataPaging.PageNo > 6)
{
// Middle pages: PageCount 20 and PageNo 8 gives 3 to 12, since 8 + 4 < 20.
if(_dataPaging.PageNo + 4 < _dataPaging.PageCount)
{
_dataPagingPagingNo1BeginNo = _dataPaging.PageNo - 5;
_dataPagingPagingNo1EndNo = _dataPagingPagingNo1BeginNo + 9;
}
else
{
// Near the end the window is pinned to the last page: PageCount 20 and PageNo 18 gives 11 to 20.
_dataPagingPagingNo1EndNo = _dataPaging.PageCount;
_dataPagingPagingNo1BeginNo = _dataPagingPagingNo1EndNo - 9;
}
}
else
{
// Early pages, e.g. PageNo 4 of 20, show 1 to 10.
_dataPagingPagingNo1BeginNo = 1;
_dataPagingPagingNo1EndNo = 10;
}
}
else
{
// Ten pages or fewer: all of them, e.g. 1 to 7.
_dataPagingPagingNo1BeginNo = 1;
_dataPagingPagingNo1EndNo = _dataPaging.PageCount;
}
// A single page gets no pager at all.
if(_dataPaging.PageCount > 1)
{
result.Append("\r\n<div class=\"pager\">\r\n");
// First and previous links appear only when the window cannot show every page and the current page
// is not the first.
if(_dataPaging.PageNo != 1 && _dataPaging.PageCount > 10)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", "1"));
result.Append("\">首页</a><a href=\"");
result.Append(GetUrl("pageno", _dataPaging.PrevPageNo.ToString()));
result.Append("\">上一页</a>");
}
result.Append("\r\n");
_dataPagingPagingNo1PL1No = _dataPagingPagingNo1BeginNo;
// Numbers from the window start up to the page before the current one are links; the current page
// is a span.
while(_dataPagingPagingNo1PL1No < _dataPaging.PageNo)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _dataPagingPagingNo1PL1No.ToString()));
result.Append("\">");
result.Append(_dataPagingPagingNo1PL1No.ToString());
result.Append("</a>");
_dataPagingPagingNo1PL1No++;
}
result.Append("<span class=\"current\">");
result.Append(_dataPaging.PageNo.ToString());
result.Append("</span>");
// Numbers after the current page run to the window end.
_dataPagingPagingNo1PR1No = _dataPaging.PageNo + 1;
while(_dataPagingPagingNo1PR1No <= _dataPagingPagingNo1EndNo)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _dataPagingPagingNo1PR1No.ToString()));
result.Append("\">");
result.Append(_dataPagingPagingNo1PR1No.ToString());
result.Append("</a>");
_dataPagingPagingNo1PR1No++;
}
result.Append("\r\n");
// Next and last links appear only when there are more than ten pages and the current page is not
// the last.
if(_dataPaging.PageCount != _dataPaging.PageNo && _dataPaging.PageCount > 10)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _dataPaging.NextPageNo.ToString()));
result.Append("\">下一页</a><a href=\"");
result.Append(GetUrl("pageno", _dataPaging.PageCount.ToString()));
result.Append("\">尾页</a>");
}
result.Append("\r\n</div>\r\n");
}
}
//---------
//HtmlEncode#4
//---------
private void HtmlEncode4(StringBuilder result_)
{
// Encodes the keyword for the search box shown when no rows were found.
StringBuilder result = new StringBuilder();
result.Append(_requestkeyword);
result_.Append(HttpUtility.HtmlEncode(result.ToString()));
}
//---------
//HtmlEncode#5
//---------
private void HtmlEncode5(StringBuilder result_)
{
// Encodes the keyword inside the not-found message.
StringBuilder result = new StringBuilder();
result.Append(_requestkeyword);
result_.Append(HttpUtility.HtmlEncode(result.ToString()));
}

//---------
//GetData
//---------
private LordaTor.DataPaging GetData() {
// isopened "true" or "false" filters accounts by status; any other value, including absent, uses
// the unfiltered overload. Every call is limited to the site's editor account ids, with 10 rows
// per page.
if(QueryStringisopened == "true") {
return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)), true, _requestkeyword, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
} else if(QueryStringisopened == "false") {
return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)), false, _requestkeyword, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
} else {
// The page number comes from QueryStringpageno only, defaulting to 1; a posted pageno reaches the
// links through _requestpageno but not this query, and a non-numeric value throws.
return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)), _requestkeyword, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
}
}
    }
}
