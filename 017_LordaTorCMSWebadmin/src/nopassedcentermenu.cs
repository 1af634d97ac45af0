/*
 * Renders an admin tree-menu page of sites and also answers the two data requests that the page's
 * tree script makes. The caller sets the public query fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which clears Result and runs Control1 and then Control2.
 * Control1 caches server URLs in application state and updates the site cookie; Control2 makes
 * sure an admin account is in session, or redirects to login and ends the response. _action then
 * picks the output: a list of child sites, a list of ids, or the HTML page that builds the tree.
 * The row loops and the row writers share the current table and row index through fields.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Each Generate call overwrites the instance state: the query fields, the mode flags, the row
    /// indexes and the Result buffer.
    /// </summary>
    public class nopassedcentermenu : IDisposable
    {
        /// <summary>
        /// Request values the caller sets before generating; null means absent. siteid and
        /// channelid feed the URLs and the site cookie, _action picks the output, and _parentid and
        /// _id are parsed as integers by the two data branches.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringchannelid;
        public string QueryString_channelid;
        public string QueryString_action;
        public string QueryString_parentid;
        public string QueryString_id;

        /// <summary>
        /// _applicationPath is appended to the page's directory URL when server URLs are resolved.
        /// _physicalApplicationPath locates application.config. _directoryPath prefixes the handler
        /// URL in GetBaseUrl.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;

        private string _directoryPath;

        /// <summary>
        /// Set by the Generate methods. GetUrl branches on it, building file names in static mode
        /// and query strings in active mode.
        /// </summary>
        private bool _isStaticMode;
        /// <summary>
        /// True when the caller supplied a base file name. GetUrl then treats _generateBaseFileName
        /// as a path and doesn't append the query values.
        /// </summary>
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;

        private string _Url;

        /// <summary>
        /// Row sources for the two data branches. They are held in fields so the row writers can
        /// read the current row through the shared index, and each is disposed and set to null when
        /// its branch finishes.
        /// </summary>
        private DataTable _dataTable1 = null;
        private string _dataTable1Order;
        /// <summary>
        /// Cursor shared by DataTable1's loop, the row writers and the encoders; it must point at
        /// the row being written whenever they run.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        private DataTable _dataTable2 = null;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;

        /// <summary>
        /// Buffer returned by both Generate methods. Load empties it first, so a second call
        /// replaces the output instead of adding to it.
        /// </summary>
        public StringBuilder Result = new StringBuilder(2198);

        public nopassedcentermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            this._applicationPath = applicationPath;
            this._physicalApplicationPath = physicalApplicationPath;

            this._directoryPath = directoryPath;
        }

        ~nopassedcentermenu()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases any table still held, whether it is called from Dispose or from the finalizer.
        /// On the normal path DataTable1 and DataTable2 have already released their tables, so this
        /// matters only when a branch stops before reaching its own disposal.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (this._dataTable1 != null)
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
            if (this._dataTable2 != null)
            {
                this._dataTable2.Dispose();
                this._dataTable2 = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// With a null baseFileName the stem is "nopassedcentermenu", to which GetUrl appends the
        /// current values; for example, siteid 3 with extension .html and no channel gives
        /// nopassedcentermenusiteid3.html. fileName is computed after Load runs.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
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
                _generateBaseFileName = "nopassedcentermenu";
            }
            _generateFileExtension = extension;

            Load();
            fileName = GetUrl(null, null);

            return Result;
        }

        private void Load()
        {
            // Handler URL carrying the current siteid and channelid; for example, siteid 3 alone
            // gives the directory plus nopassedcentermenu.ashx?siteid=3&.
            this._Url = GetBaseUrl(null);
            StringBuilder result = Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            // Control1 must run before Control2, because it stores the admin server URL, key and
            // vector in application state, and Control2 reads them to decrypt the login cookie and
            // to build the login redirect.
            Control1(result);
            result.Append(@"
");

            Control2(result);
            result.Append(@"
");

            // Child request: the sites under _parentid are written as a bracketed list of arrays,
            // and the response is then ended, so none of the page markup below is built.
            if (QueryString_action == "getchildren")
            {
                result.Append(@"
[
");
                DataTable1(result);
                result.Append(@"
]
");
                // In ASP.NET, Response.End stops the request by raising ThreadAbortException, so
                // the append that follows does not run.
                HttpContext.Current.Response.End();

                result.Append(@"
");
            }
            result.Append(@"
");

            // Location request: writes the ids returned for the site in _id as a bracketed list,
            // such as [1,5,9], and ends the response the same way.
            if (QueryString_action == "getlocation")
            {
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
menu.config.target=""main"";
");

            // The id in the site cookie is passed to the script as openedID, but only when it
            // parses as an integer; a missing or non-numeric value leaves that setting out.
            int openedSiteId;
            if (CurrentContext.GetCookie("site", "id") != null && Int32.TryParse(CurrentContext.GetCookie("site", "id"), out openedSiteId))
            {
                result.Append(@"
menu.config.openedID=");
                result.Append(openedSiteId.ToString());
                result.Append(@";
");
            }
            // Only root node 0 is written here; menu.getChildren(0) leaves fetching the sites to
            // the script.
            result.Append(@"
menu.add(0,-1,""退稿站"",false);
menu.show();
menu.getChildren(0);
</script>
</div>
</body>
</html>");
        }

        /// <summary>
        /// hasParameters stays true while nothing has been appended, and it picks between no
        /// separator and &amp;. The parameter named by key is left out. Any appended value gets a
        /// trailing &amp;, so more can be added; with no values the URL ends in ?. For example,
        /// siteid 3 and channelid 7 with a null key give ...ashx?siteid=3&amp;channelid=7&amp;.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = _directoryPath + "nopassedcentermenu.ashx?";
            bool hasParameters = true;

            if (key != "siteid" && QueryStringsiteid != null)
            {
                hasParameters = false;
                url += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
            }
            if (key != "channelid" && QueryStringchannelid != null)
            {
                if (hasParameters)
                {
                    hasParameters = false;

                    url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
                }
                else
                {
                    url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
                }
            }

            if (!hasParameters)
            {
                url += "&";
            }

            return url;
        }

        /// <summary>
        /// Builds the link to this page with key set to value: a null value drops that parameter,
        /// and a null key keeps both current values.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;

            if (this._isStaticMode)
            {
                url = this._generateBaseFileName;

                // A caller-supplied base name ignores the query values. A null key gives the page
                // file; for example, base menu/ with extension .html gives menu/index.html. A key
                // with a null value gives the bare stem. Otherwise an empty base becomes ".", and
                // a name not ending in / gets the extension.
                if (this._hasBaseFileName)
                {
                    if (key == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/') url += "index";
                        url += this._generateFileExtension;
                    }
                    else if (value == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/') url += "index";
                    }
                    else if (url == "") url = ".";
                    else if (url[url.Length - 1] != '/') url += this._generateFileExtension;
                }
                else
                {
                    // Without a base name, the values are joined with no separators, so siteid 3
                    // and channelid 7 give nopassedcentermenusiteid3channelid7. The extension is
                    // added unless a key was given with a null value.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            url += "siteid" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!String.IsNullOrEmpty(QueryStringsiteid))
                    {
                        url += "siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
                    }
                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            url += "channelid" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!String.IsNullOrEmpty(QueryStringchannelid))
                    {
                        url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }

                    if (key == null || value != null)
                    {
                        url += this._generateFileExtension;
                    }
                }

                return url;
            }
            else
            {
                // Active mode returns only a query string that starts with ? and has no trailing
                // &; for example, siteid 3 and key channelid with value 7 give
                // ?siteid=3&channelid=7.
                url = "?";
                bool hasParameters = true;
                if (key == "siteid")
                {
                    if (value != null)
                    {
                        hasParameters = false;

                        url += "siteid=" + HttpUtility.UrlEncode(value);
                    }
                }
                else if (QueryStringsiteid != null)
                {
                    hasParameters = false;

                    url += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
                }
                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (hasParameters)
                        {
                            hasParameters = false;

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
                    if (hasParameters)
                    {
                        hasParameters = false;

                        url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                    else
                    {
                        url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                }

                return url;
            }
        }


        private void Control1(StringBuilder result)
        {
            // Runs until it first succeeds. cmsadminurl is written last, so if reading the config
            // throws earlier, this guard stays open and the next request tries again.
            if (CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, url.LastIndexOf('/') + 1);

                // application.config needs adminserver and userserver elements with serverurl,
                // key, vector and nextclienturl attributes; a missing element or attribute makes
                // the lookups below throw.
                XmlDocument xmlDoc = ConfigFile.Read(_physicalApplicationPath + "application.config");

                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = url + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = url + _applicationPath + serverUrl;
                        }

                        HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
                    }

                    // nextclienturl is filled in whenever it is missing, even when the server URL
                    // is already cached.
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
                }
                // Uses the same resolution rules as the admin server, stored under the user server
                // keys.
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverUrl = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = url + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = url + _applicationPath + serverUrl;
                        }

                        HttpContext.Current.Application["userserverurl"] = serverUrl;
                        HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
                    }

                    HttpContext.Current.Application["userservernextclienturl"] = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["nextclienturl"].Value;
                }
                // Set only when absent, so any value already stored there is kept.
                if (CurrentContext.GetApplication("cmsurl") == null)
                {
                    HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
                }
                HttpContext.Current.Application["cmsadminurl"] = url;
            }
            result.Append(@"
");

            // The site cookie holds the selected site under id and, for each site, the last
            // channel under that site's id. It is rewritten only when the request names a site or
            // channel that the cookie doesn't already hold.
            if (QueryStringsiteid != null)
            {
                if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") ||
                    (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) ||
                    (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
                {
                    HttpCookie httpCookie = HttpContext.Current.Request.Cookies["site"];
                    if (httpCookie == null)
                    {
                        httpCookie = new HttpCookie("site");
                    }
                    // Reusing the request cookie keeps the channel entries of other sites; the
                    // path is the application root and the cookie lasts 100 days.
                    httpCookie.Path = HttpContext.Current.Request.ApplicationPath;
                    httpCookie.Expires = DateTime.Now.AddDays(100);

                    if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
                    {
                        httpCookie["id"] = QueryStringsiteid;
                    }
                    if (QueryStringchannelid != null)
                    {
                        httpCookie[QueryStringsiteid] = QueryStringchannelid;
                    }
                    // Written after channelid, so _channelid wins when both are present.
                    if (QueryString_channelid != null)
                    {
                        httpCookie[QueryStringsiteid] = QueryString_channelid;
                    }

                    HttpContext.Current.Response.Cookies.Add(httpCookie);
                }
            }
        }

        private void Control2(StringBuilder result)
        {
            // Login is checked only while the session has no account id; once it is set, later
            // requests skip the round trip to the server.
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The cookie holds AES-encrypted login data under the admin server's key
                        // and vector. The current time is appended before re-encryption, and the
                        // result goes to the admin server's login.ashx with _action=relogin.
                        string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string newdata = LordaTor.Security.AESEncrypt(data + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);

                        string strReturn;
                        strReturn = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + newdata, 10000, Encoding.UTF8);

                        // A non-empty reply is read as id and full name; "42,Admin" sets account
                        // id 42 and full name Admin. A reply with no comma or a non-numeric id
                        // throws and falls to the catch below.
                        if (strReturn != "")
                        {
                            HttpContext.Current.Session["adminserveraccountid"] = Int32.Parse(strReturn.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"] = strReturn.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // An empty reply replaces the login cookie with an empty one, then
                            // writes a script that sends the top window to the admin login page
                            // with cmsadminurl plus index.html as backurl, and ends the response.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] domainArray = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie httpCookie = new HttpCookie("adminserveraccount");
                            // The cookie goes on the last two host labels so it covers sibling
                            // subdomains; "cms.example.com" gives ".example.com". A single-label
                            // host, or an IP address, gets an empty domain,
                            // which keeps the cookie host-only.
                            httpCookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && domainArray.Length > 1 ? "." + domainArray[domainArray.Length - 2] + "." + domainArray[domainArray.Length - 1] : "";
                            httpCookie.Path = "/";
                            httpCookie.Expires = DateTime.Now.AddDays(1);
                            httpCookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(httpCookie);

                            HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // A failure in decryption, the server request or the parsing is handled
                        // the same way as an empty reply.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] domainArray = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie httpCookie = new HttpCookie("adminserveraccount");
                        httpCookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && domainArray.Length > 1 ? "." + domainArray[domainArray.Length - 2] + "." + domainArray[domainArray.Length - 1] : "";
                        httpCookie.Path = "/";
                        httpCookie.Expires = DateTime.Now.AddDays(1);
                        httpCookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(httpCookie);

                        HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // With no session account and no login cookie, the user goes straight to the
                    // login page.
                    HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    HttpContext.Current.Response.End();
                }
            }
        }

        /// <summary>
        /// Loads the sites for the session account under parent _parentid, passing 2 as the third
        /// argument. Control2 has either stored the account id or ended the response before this
        /// runs. A non-numeric _parentid throws.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";

            this._dataTable1 = LordaTor.CMS.BLL.Utility.GetEditorSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryString_parentid), 2);
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append(@"
");

                // The body runs only once: the first row is written without a leading comma, the
                // index advances, and the while loop writes the rest with commas, with endIndex
                // capped at the row count. With 3 rows: row 0, then index 1 and endIndex 3, then
                // rows 1 and 2, leaving index 3, which the for step raises to 4 to end the loop.
                for (_dataTable1Rows1RowIndex = 0; _dataTable1Rows1RowIndex < _dataTable1.Rows.Count; _dataTable1Rows1RowIndex++)
                {
                    result.Append(@"
");

                    this.DataTable1Rows1Row1(result);
                    _dataTable1Rows1RowIndex += 1;
                    result.Append(@"
");

                    int endIndex = _dataTable1Rows1RowIndex + _dataTable1.Rows.Count - 1;
                    if (endIndex > _dataTable1.Rows.Count) endIndex = _dataTable1.Rows.Count;
                    while (_dataTable1Rows1RowIndex < endIndex)
                    {
                        this.DataTable1Rows1Row2(result);
                        _dataTable1Rows1RowIndex++;
                    }

                    result.Append(@"
");
                }

                result.Append(@"
");
            }

            if (this._dataTable1 != null)
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
        }

        /// <summary>
        /// Writes [ID,'name',ChildCount,'listnopassedarticle.ashx?siteid=ID','site.gif','site.gif']
        /// for the current row.
        /// </summary>
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("[");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());result.Append(",'");
            result.Append(this.HtmlEncode1());
            result.Append("',");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());result.Append(",'listnopassedarticle.ashx?siteid=");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());result.Append("','site.gif','site.gif']");
        }

        private string HtmlEncode1()
        {
            StringBuilder fullnameResult = new StringBuilder();

            fullnameResult.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());

            // The name is HTML-encoded and script-escaped because it is placed inside a single-quoted literal in the
            // script output.
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(fullnameResult.ToString()));
        }

        /// <summary>
        /// Same array as DataTable1Rows1Row1 with a leading comma, used for each row after the
        /// first.
        /// </summary>
        private void DataTable1Rows1Row2(StringBuilder result)
        {
            result.Append(",[");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());result.Append(",'");
            result.Append(this.HtmlEncode2());
            result.Append("',");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());result.Append(",'listnopassedarticle.ashx?siteid=");result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());result.Append("','site.gif','site.gif']");
        }

        /// <summary>
        /// Same encoding as HtmlEncode1, for the rows after the first.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder fullnameResult = new StringBuilder();

            fullnameResult.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());

            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(fullnameResult.ToString()));
        }

        /// <summary>
        /// Loads the rows for the site in _id and writes only their ID column, joined by commas,
        /// using the same single-pass loop as DataTable1; a non-numeric _id throws.
        /// </summary>
        private void DataTable2(StringBuilder result)
        {
            _dataTable2Order = "";

            this._dataTable2 = LordaTor.CMS.BLL.Utility.GetSitePath(int.Parse(QueryString_id));
            if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
            {
                result.Append(@"
");

                for (_dataTable2Rows1RowIndex = 0; _dataTable2Rows1RowIndex < _dataTable2.Rows.Count; _dataTable2Rows1RowIndex++)
                {
                    result.Append(@"
");
                    this.DataTable2Rows1Row1(result);
                    _dataTable2Rows1RowIndex += 1;
                    result.Append(@"
");

                    int endIndex = _dataTable2Rows1RowIndex + _dataTable2.Rows.Count - 1;
                    if (endIndex > _dataTable2.Rows.Count) endIndex = _dataTable2.Rows.Count;
                    while (_dataTable2Rows1RowIndex < endIndex)
                    {
                        this.DataTable2Rows1Row2(result);
                        _dataTable2Rows1RowIndex++;
                    }

                    result.Append(@"
");
                }

                result.Append(@"
");
            }

            if (this._dataTable2 != null)
            {
                this._dataTable2.Dispose();
                this._dataTable2 = null;
            }
        }

        /// <summary>
        /// First id, written with no separator.
        /// </summary>
        private void DataTable2Rows1Row1(StringBuilder result)
        {
            result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
        }

        /// <summary>
        /// Each later id, preceded by a comma.
        /// </summary>
        private void DataTable2Rows1Row2(StringBuilder result)
        {
            result.Append(","); result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
        }
    }
}
