/*
 * Builds an admin tree-menu response whose root node is labelled 日志. For the getchildren action
 * the response is a bracketed list of site entries, and for getlocation it is a bracketed list of
 * IDs; for any other action it is an XHTML frameset page with a dTree script. Callers set the
 * public query-string fields, then call GenerateActivePage or GenerateStaticPage, which both run
 * Load and return the shared Result buffer. Load first runs Control1, which caches server URLs
 * from application.config in application state and keeps the "site" cookie in step with the
 * request. It then runs Control2, which restores the admin account id into the session or
 * redirects to the admin login page. The data writers read rows through index fields shared with
 * their per-row helpers, and each disposes its DataTable after writing.
 */
namespace LordaTor.CMS.Web.admin
{
    /// <summary>
    /// The type is disposable only to release the two DataTable fields; the finalizer and Dispose()
    /// both go through Dispose(bool), which does the same work whatever its flag.
    /// </summary>
    public class logcentermenu : System.IDisposable
    {
        /// <summary>
        /// The caller sets these values before generating, and null means the parameter is absent.
        /// Only siteid and channelid are carried into links built by GetBaseUrl and GetUrl.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringchannelid;
        /// <summary>
        /// QueryString_channelid is only used for the site cookie, where it overrides
        /// QueryStringchannelid when both are set.
        /// </summary>
        public string QueryString_channelid;
        public string QueryString_action;
        /// <summary>
        /// QueryString_parentid and QueryString_id go through int.Parse in DataTable1 and
        /// DataTable2, so they must hold integers when action is getchildren or getlocation, or the
        /// parse throws.
        /// </summary>
        public string QueryString_parentid;
        public string QueryString_id;
        /// <summary>
        /// One buffer serves every call. Load clears it, so a builder returned by an earlier
        /// Generate call is overwritten by the next one.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(2175);
        /// <summary>初使化新实例</summary>
        public logcentermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            _applicationPath = applicationPath;
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }
        /// <summary>析构</summary>
        ~logcentermenu()
        {
            Dispose(false);
        }

        /// <summary>Dispose</summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // DataTable1 and DataTable2 already dispose and null their tables after writing, so
            // this only releases a table left set when writing threw.
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
            if (_dataTable2 != null)
            {
                _dataTable2.Dispose();
                _dataTable2 = null;
            }
        }
        /// <summary>释放资源</summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>生成动态页面</summary>
        public System.Text.StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>生成静态页面</summary>
        /// <param name="fileName">静态文件名</param>
        /// <param name="baseFileName">基础文件名</param>
        /// <param name="extension">扩展名</param>
        public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            // Without a base file name, the name falls back to logcentermenu, and GetUrl then
            // appends the siteid and channelid values to it.
            _isStaticMode = true;
            if (baseFileName != null) { _hasBaseFileName = true; _generateBaseFileName = baseFileName; }
            else { _hasBaseFileName = false; _generateBaseFileName = "logcentermenu"; }
            _generateFileExtension = extension;
            Load();
            // The static file name is GetUrl with no key: for example, base "news/" with extension
            // ".html" gives "news/index.html".
            fileName = GetUrl(null, null);
            return Result;
        }

        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;

        private string _Url;
        private System.Data.DataTable _dataTable1;
        private string _dataTable1Order;
        private int _dataTable1Rows1RowIndex;

        private System.Data.DataTable _dataTable2;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;
        private void Load()
        {
            _Url = GetBaseUrl(null);
            System.Text.StringBuilder result = Result;
            // Clearing lets the same instance be regenerated without keeping the previous output.
            if (result.Length > 0) { result.Remove(0, result.Length); }

            // Control1 runs before Control2 so the admin server URL, key and vector are already in
            // application state when Control2 needs them for re-login and redirects.
            Control1(result);

            result.Append("\r\n");

            Control2(result);

            result.Append("\r\n");

            // For getchildren the output is a bracketed list of child site entries. Response.End
            // then ends the request, so nothing after it in Load runs for this action.
            if (this.QueryString_action == "getchildren")
            {
                result.Append("\r\n[\r\n");

                DataTable1(result);




                result.Append("\r\n]\r\n");
                System.Web.HttpContext.Current.Response.End();

                result.Append("\r\n");
            }
            result.Append("\r\n");

            // For getlocation the output is a bracketed list of IDs from GetSitePath, again
            // followed by Response.End.
            if (this.QueryString_action == "getlocation")
            {
                result.Append("\r\n[\r\n");

                DataTable2(result);




                result.Append("\r\n]\r\n");
                System.Web.HttpContext.Current.Response.End();

                result.Append("\r\n");
            }
            // Any other request gets the frameset page: a dTree named menu inside div dtree, whose
            // links open in the frame named main.
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\n");

            // When the session holds a siteid, it becomes the tree's openedID; the value is
            // written into the script without quotes.
            if (LordaTor.WebUtility.CurrentContext.GetSession("siteid") != null)
            {

                result.Append("\r\nmenu.config.openedID=");
                result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("siteid"));
                result.Append(";\r\n");
            }
            // Node 0 with parent -1 is the root labelled 日志, and the script then calls getChildren
            // for it.
            result.Append("\r\nmenu.add(0,-1,\"日志\",false);\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>");
        }
        /// <summary>
        /// Builds a handler link under _directoryPath that carries every known parameter except
        /// key, always ending in "?" or "&amp;" so one more pair can be appended. With siteid 5,
        /// channelid 9 and key null it gives dir +
        /// "logcentermenu.ashx?siteid=5&amp;channelid=9&amp;"; with key "siteid" it gives
        /// "...?channelid=9&amp;".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string result = _directoryPath + "logcentermenu.ashx?";
            // controlFlag stays true until a first parameter is written, and it decides whether
            // the next one needs a leading "&".
            bool controlFlag = true;

            if (key != "siteid" && this.QueryStringsiteid != null) { controlFlag = false; result += "siteid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringsiteid); }
            if (key != "channelid" && this.QueryStringchannelid != null) { if (controlFlag) { controlFlag = false; result += "channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid); } else { result += "&" + "channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid); } }
            if (!controlFlag) { result += "&"; }
            return result;
        }
        /// <summary>
        /// Returns a link to this menu with parameter key set to value, or dropped when value is
        /// null; a null key keeps the current parameters. The form depends on whether a static page
        /// or a query string is being generated.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string result;
            if (_isStaticMode)
            {
                result = _generateBaseFileName;
                if (_hasBaseFileName)
                {
                    // With a base file name, parameters are never added. A null key gives the page
                    // file itself, appending "index" to an empty or slash-ending base before the
                    // extension.
                    if (key == null)
                    {
                        if (result == "" || result[result.Length - 1] == '/') { result += "index"; }
                        result += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        // A key with a null value gives the file name without an extension. A key
                        // with a value gives "." for an empty base, and otherwise adds the
                        // extension unless the base ends in "/".
                        if (result == "" || result[result.Length - 1] == '/') { result += "index"; }
                    }
                    else if (result == "") { result = "."; }
                    else if (result[result.Length - 1] != '/') { result += _generateFileExtension; }
                }
                else
                {
                    // Without a base file name, parameter names and encoded values are joined onto
                    // the name with no separators. For example, siteid 5 and no channel gives
                    // "logcentermenusiteid5" plus the extension. Empty current values are skipped
                    // here, unlike in the query-string branch.
                    if (key == "siteid") { if (value != null) { result += "siteid" + System.Web.HttpUtility.UrlEncode(value); } }
                    else if (!string.IsNullOrEmpty(this.QueryStringsiteid)) { result += "siteid" + System.Web.HttpUtility.UrlEncode(this.QueryStringsiteid); }
                    if (key == "channelid") { if (value != null) { result += "channelid" + System.Web.HttpUtility.UrlEncode(value); } }
                    else if (!string.IsNullOrEmpty(this.QueryStringchannelid)) { result += "channelid" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid); }
                    // The extension is left off only when a key is given with a null value.
                    if (key == null || value != null) { result += _generateFileExtension; }
                }
            }
            else
            {
                // In query-string mode, siteid 5 and channelid 9 with key "channelid" and value
                // "3" give "?siteid=5&channelid=3". With no parameters the result is just "?".
                result = "?";
                bool controlFlag = true;

                if (key == "siteid") { if (value != null) { controlFlag = false; result += "siteid=" + System.Web.HttpUtility.UrlEncode(value); } }
                else if (this.QueryStringsiteid != null) { controlFlag = false; result += "siteid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringsiteid); }
                if (key == "channelid") { if (value != null) { if (controlFlag) { controlFlag = false; result += "channelid=" + System.Web.HttpUtility.UrlEncode(value); } else { result += "&channelid=" + System.Web.HttpUtility.UrlEncode(value); } } }
                else if (this.QueryStringchannelid != null) { if (controlFlag) { controlFlag = false; result += "channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid); } else { result += "&channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid); } }
            }
            return result;
        }
        /// <summary>
        /// The first job runs only while cmsadminurl is missing from application state: it resolves
        /// and caches server URLs, keys and vectors from application.config. The second job keeps
        /// the "site" cookie in line with the requested site and channel.
        /// </summary>
        private void Control1(System.Text.StringBuilder result)
        {
            // cmsadminurl is written last in this block. If any config read throws, for example on
            // a missing adminserver or userserver element or attribute, the whole block runs again
            // on the next request.
            if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string httpUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if (httpUrl.IndexOf('?') > -1) { httpUrl = httpUrl.Substring(0, httpUrl.IndexOf('?')); }
                httpUrl = httpUrl.Substring(0, httpUrl.LastIndexOf('/') + 1);

                System.Xml.XmlDocument doc = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");

                if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = httpUrl + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            // httpUrl always ends in "/", so this host cut always finds a slash
                            // after the scheme.
                            string domain = httpUrl.Substring(httpUrl.IndexOf("://") + 3);
                            serverUrl = httpUrl.Substring(0, httpUrl.IndexOf("://") + 3) + domain.Substring(0, domain.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = httpUrl + _applicationPath + serverUrl;
                        }
                        System.Web.HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    // nextclienturl is checked on its own: it is reread whenever it is missing,
                    // even when the server URL is already cached.
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }

                if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        // The same resolution rules as for the admin server, applied to the
                        // userserver element.
                        string serverUrl = doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = httpUrl + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string domain = httpUrl.Substring(httpUrl.IndexOf("://") + 3);
                            serverUrl = httpUrl.Substring(0, httpUrl.IndexOf("://") + 3) + domain.Substring(0, domain.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = httpUrl + _applicationPath + serverUrl;
                        }
                        System.Web.HttpContext.Current.Application["userserverurl"] = serverUrl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null)
                {
                    System.Web.HttpContext.Current.Application["cmsurl"] = httpUrl + _applicationPath;
                }
                System.Web.HttpContext.Current.Application["cmsadminurl"] = httpUrl;
            }





            result.Append("\r\n");

            // The cookie is rewritten only when siteid is given and either the cookie's id or its
            // stored channel for that site differs from the request.
            if (this.QueryStringsiteid != null && (this.QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") || (this.QueryStringchannelid != null && this.QueryStringchannelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid)) || (this.QueryString_channelid != null && this.QueryString_channelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid))))
            {
                System.Web.HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
                if (cookie == null) { cookie = new System.Web.HttpCookie("site"); }
                // The cookie is scoped to the application path and kept for 100 days.
                cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                cookie.Expires = System.DateTime.Now.AddDays(100);
                if (LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid) { cookie["id"] = this.QueryStringsiteid; }
                // The cookie keeps one channel per site under a subkey named by the site id, so
                // siteid=5&channelid=9 stores id=5 and 5=9. If both channel parameters are
                // present, QueryString_channelid is written last and wins.
                if (this.QueryStringchannelid != null) { cookie[this.QueryStringsiteid] = this.QueryStringchannelid; }
                if (this.QueryString_channelid != null) { cookie[this.QueryStringsiteid] = this.QueryString_channelid; }
                System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
            }
        }







        /// <summary>
        /// Makes sure the session holds an admin account id. When it is missing, the
        /// adminserveraccount cookie is used to log in again through the admin server. Any failure,
        /// or a missing cookie, sends the top window to the admin login page with cmsadminurl +
        /// "index.html" as the back URL, then ends the request.
        /// </summary>
        private void Control2(System.Text.StringBuilder result)
        {
            if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The cookie data is decrypted and re-encrypted with the current time
                        // appended, using the key and vector that Control1 cached.
                        string data = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                        string parameter = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
                        string reloginResult = "";
                        // A non-empty reply is read as "id,fullname", and an empty reply is
                        // treated as a refusal.
                        reloginResult = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + parameter, 10000, System.Text.Encoding.UTF8);
                        if (reloginResult != "")
                        {
                            // A reply of "42,Admin" stores id 42 and full name "Admin". A
                            // non-numeric first part or a missing second part throws and ends up
                            // in the catch.
                            System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[0]);
                            System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // Removing from Response.Cookies only drops a pending response cookie;
                            // the empty cookie added below replaces the client copy when domain
                            // and path match.
                            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] serverAddressArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                            System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                            // The domain is the last two host labels, so "cms.example.com" gives
                            // ".example.com". It stays empty when the host has one label or is an
                            // IP address.
                            cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns && serverAddressArray.Length > 1 ? "." + serverAddressArray[serverAddressArray.Length - 2] + "." + serverAddressArray[serverAddressArray.Length - 1] : "";
                            cookie.Path = "/";
                            cookie.Expires = System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                            // The redirect is a script that sets top.location, so it leaves the
                            // whole frameset and not just this frame.
                            System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            System.Web.HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Any exception in the re-login path, such as a decrypt, HTTP or parse
                        // failure, gets the same cookie reset and login redirect.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] serverAddressArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                        System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                        // Same domain rule as in the empty-reply branch above.
                        cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == System.UriHostNameType.Dns && serverAddressArray.Length > 1 ? "." + serverAddressArray[serverAddressArray.Length - 2] + "." + serverAddressArray[serverAddressArray.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                        System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // No session and no cookie: redirect straight to the login page.
                    System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
        }

        /// <summary>
        /// Writes each site from GetManagerSiteTop for the account and parentid as
        /// [ID,'FullName',ChildCount,'listlog.ashx?siteid=ID','site.gif','site.gif'], with entries
        /// separated by commas. The cast of the session id to int relies on Control2 having stored
        /// an int earlier in Load.
        /// </summary>
        private void DataTable1(System.Text.StringBuilder result)
        {
            _dataTable1Order = "";

            _dataTable1 = LordaTor.CMS.BLL.Utility.GetManagerSiteTop((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), int.Parse(this.QueryString_parentid));
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append("\r\n");
                // The index field is shared with the row writers, which read the current row
                // through it.
                _dataTable1Rows1RowIndex = 0;
                while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
                {
                    result.Append("\r\n");

                    // The first row is written without a leading comma; the rest go through
                    // DataTable1Rows1Row2, which adds one.
                    DataTable1Rows1Row1(result);

                    _dataTable1Rows1RowIndex += 1;
                    result.Append("\r\n");
                    // After the first row, index + count - 1 equals count, so the inner loop
                    // writes every remaining row and the outer loop runs once. With 3 rows: Row1
                    // writes row 0, the index becomes 1, the upper bound is 1+2=3, and Row2 writes
                    // rows 1 and 2.
                    int _dataTable1Rows1RowIndexUpper = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1);
                    if (_dataTable1Rows1RowIndexUpper > _dataTable1.Rows.Count) { _dataTable1Rows1RowIndexUpper = _dataTable1.Rows.Count; }
                    while (_dataTable1Rows1RowIndex < _dataTable1Rows1RowIndexUpper)
                    {


                        DataTable1Rows1Row2(result);

                        _dataTable1Rows1RowIndex += 1;
                    }
                    result.Append("\r\n");


                }
                result.Append("\r\n");
            }
            // Disposed here so the table lives only while its rows are written.
            if (_dataTable1 != null) { _dataTable1.Dispose(); _dataTable1 = null; }
        }
        private void DataTable1Rows1Row1(System.Text.StringBuilder result)
        {
            result.Append("[");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");



            result.Append(HtmlEncode1());
            result.Append("',");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
            result.Append(",'listlog.ashx?siteid=");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append("','site.gif','site.gif']");
        }

        /// <summary>
        /// The site name is HTML-encoded and script-escaped before it is placed in the quoted script string.
        /// </summary>
        private string HtmlEncode1()
        {
            System.Text.StringBuilder temporaryString = new System.Text.StringBuilder();


            temporaryString.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

            // HTML encoding runs first, so the JavaScript escaping applies to its output before it
            // goes between single quotes.
            return System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(temporaryString.ToString()));


        }
        /// <summary>
        /// Same entry format as DataTable1Rows1Row1, prefixed with a comma so entries stay
        /// separated.
        /// </summary>
        private void DataTable1Rows1Row2(System.Text.StringBuilder result)
        {
            result.Append(",[");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");



            result.Append(HtmlEncode2());
            result.Append("',");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
            result.Append(",'listlog.ashx?siteid=");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append("','site.gif','site.gif']");
        }

        /// <summary>
        /// Same encoding as HtmlEncode1, used for the rows written by DataTable1Rows1Row2.
        /// </summary>
        private string HtmlEncode2()
        {
            System.Text.StringBuilder temporaryString = new System.Text.StringBuilder();


            temporaryString.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

            return System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(temporaryString.ToString()));


        }














        /// <summary>
        /// Writes the IDs that GetSitePath returns for QueryString_id as a comma-separated list:
        /// rows 1, 4 and 9 give "1", then ",4" and ",9". The loop runs once, as in DataTable1, and
        /// the table is disposed afterwards.
        /// </summary>
        private void DataTable2(System.Text.StringBuilder result)
        {
            _dataTable2Order = "";

            _dataTable2 = LordaTor.CMS.BLL.Utility.GetSitePath(int.Parse(this.QueryString_id));
            if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
            {
                result.Append("\r\n");
                _dataTable2Rows1RowIndex = 0;
                while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
                {
                    result.Append("\r\n");

                    DataTable2Rows1Row1(result);

                    _dataTable2Rows1RowIndex += 1;
                    result.Append("\r\n");
                    int _dataTable2Rows1RowIndexUpper = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);
                    if (_dataTable2Rows1RowIndexUpper > _dataTable2.Rows.Count) { _dataTable2Rows1RowIndexUpper = _dataTable2.Rows.Count; }
                    while (_dataTable2Rows1RowIndex < _dataTable2Rows1RowIndexUpper)
                    {


                        DataTable2Rows1Row2(result);

                        _dataTable2Rows1RowIndex += 1;
                    }
                    result.Append("\r\n");


                }
                result.Append("\r\n");
            }
            if (_dataTable2 != null) { _dataTable2.Dispose(); _dataTable2 = null; }
        }
        /// <summary>
        /// The first ID is written alone, with no leading comma.
        /// </summary>
        private void DataTable2Rows1Row1(System.Text.StringBuilder result)
        {
            result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
        }
        /// <summary>
        /// Each later ID gets a leading comma.
        /// </summary>
        private void DataTable2Rows1Row2(System.Text.StringBuilder result)
        {
            result.Append(",");
            result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
        }





    }
}
