/*
 * Renders an admin HTML list of one site's articles, as selected by the paging queries with the
 * flags false, true, false; each row can be resubmitted, and selected rows can be moved to the
 * recycle bin. The caller fills the public QueryString and Form fields from the request, then
 * calls GenerateActivePage or GenerateStaticPage. Both run Load, which builds link prefixes and
 * may save or act on a tab choice. Load then runs Control1, which caches server URLs from
 * application.config in application state, Control2, which makes sure the session holds an admin
 * account id, and DataRow1, which checks rights, runs any requested action and writes the page.
 * All output goes into the shared Result builder, which Load empties at the start of every call.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
namespace LordaTor.CMS.Web.admin
{
    /// <summary>
    /// One instance per page build. Its private fields carry state between steps, such as link
    /// prefixes, site mode, rights, action result and the current row index, so its methods only
    /// work in the order Load calls them.
    /// </summary>
    public class listnopassedarticle : IDisposable
    {
        #region 变量

        /// <summary>
        /// The capacity is only a size hint. The same builder is returned by both Generate methods
        /// and is cleared on each Load, so a caller that keeps the returned reference sees it
        /// change on the next call.
        /// </summary>
        public StringBuilder Result = new StringBuilder(18658);

        /// <summary>
        /// When set, this value is stored as "listtab" in the "site" cookie. When it is null, that
        /// stored value may cause a redirect.
        /// </summary>
        public string QueryString_tab;
        /// <summary>
        /// Optional. It is carried into every generated link, used for per-channel rights in
        /// DataRow1, and stored in the "site" cookie under the site id.
        /// </summary>
        public string QueryStringchannelid;
        /// <summary>
        /// Required in practice: DataRow1, GetData, Control3 and the per-row helpers all call
        /// int.Parse on it, so a missing or non-numeric value throws.
        /// </summary>
        public string QueryStringsiteid;
        /// <summary>
        /// Only read by Control1. It is written into the "site" cookie after QueryStringchannelid,
        /// so it wins when both are present.
        /// </summary>
        public string QueryString_channelid;
        /// <summary>
        /// Selects the action Control3 runs. Any value other than "recheckarticle" or
        /// "deletedarticle" is ignored.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// With recheckarticle, it picks a single article instead of the posted ids. It also marks
        /// the matching row as selected; rows call int.Parse on it.
        /// </summary>
        public string QueryStringid;
        public string QueryStringtype;
        public string QueryStringorder;
        /// <summary>
        /// GetData calls int.Parse on it and uses 1 when it is null. The static file name also
        /// reads it directly rather than _requestpageno.
        /// </summary>
        public string QueryStringpageno;
        /// <summary>
        /// Posted ids, converted with LordaTor.Convert.ToInt for the bulk actions in Control3.
        /// </summary>
        public string[] Formid;
        /// <summary>
        /// If posted, its values are joined with commas and replace the query page number, but only
        /// for building links.
        /// </summary>
        public string[] Formpageno;

        /// <summary>
        /// The page number that goes into links. Load sets it, and the posted value wins over the
        /// query value.
        /// </summary>
        private string _requestpageno;
        #endregion

        #region 构造和析构函数
        /// <summary>
        /// _directoryPath prefixes every GetBaseUrl link. _physicalApplicationPath locates
        /// application.config and is passed to UnPublishArticle. _applicationPath is appended to
        /// the current directory URL when Control1 builds default server URLs.
        /// </summary>
        public listnopassedarticle(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            _applicationPath = applicationPath;
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }
        /// <summary>
        /// Runs the same release as Dispose when the object is finalized without being disposed.
        /// </summary>
        ~listnopassedarticle()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable成员
        /// <summary>
        /// isDisposing is not checked, so both paths release the site row's table and the paging
        /// object. Each field is set to null afterwards, so a second call finds nothing left to
        /// release.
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
        /// Releases the resources and removes the instance from the finalizer queue, since nothing
        /// is left to clean up.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

        #region  GetPage

        /// <summary>
        /// Dynamic mode: pager links built by GetUrl become relative query strings that start with
        /// "?".
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>
        /// Static mode: after rendering, fileName is GetUrl(null, null). For example, baseFileName
        /// "news/", QueryStringpageno "3" and extension ".html" give "news/indexpageno3.html". A
        /// null baseFileName gives "listnopassedarticle" followed by key-value pairs, such as
        /// "listnopassedarticlesiteid5.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            // A non-null base name switches GetUrl to the form that encodes only the page number.
            // An empty string still counts as a base name.
            if (!(baseFileName == null))
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "listnopassedarticle";
            }
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }
        #endregion

        #region Load
        private void Load()
        {
            // Both sources are checked in turn, so a posted pageno overrides a query pageno. If
            // neither is present, the value from an earlier Load on this instance remains.
            if (QueryStringpageno != null)
            {
                _requestpageno = QueryStringpageno;
            }
            if (Formpageno != null)
            {
                _requestpageno = string.Join(",", Formpageno);
            }

            // Each prefix leaves out its own key and ends with "?" or "&", so rendering appends
            // "=value". For example, with siteid "5" and type "1", _typeUrl is
            // "listnopassedarticle.ashx?siteid=5&type", and the image link appends "=1". With no
            // parameters it is "listnopassedarticle.ashx?type".
            _Url = GetBaseUrl(null);
            _typeUrl = GetBaseUrl("type") + "type";
            __actionUrl = GetBaseUrl("_action") + "_action";
            _idUrl = GetBaseUrl("id") + "id";
            StringBuilder result = Result;
            // Result is reused across calls, so output from an earlier Load is removed before the
            // new page is built.
            if (result.Length > 0) { result.Remove(0, result.Length); }

            #region listnopassedarticle

            // With no tab given, a stored listtab of "2" sends a site-level request (no channelid)
            // to the quote list. Response.Redirect ends the response, so nothing below runs in
            // that case.
            if (QueryString_tab == null)
            {
                if (QueryStringchannelid == null && LordaTor.WebUtility.CurrentContext.GetCookie("site", "listtab") == "2")
                {
                    HttpContext.Current.Response.Redirect("listnopassedquote.ashx?siteid=" + QueryStringsiteid );
                }
            }
            else
            {
                // The existing request cookie is reused so its other subkeys, such as the site id
                // and channel ids per site, are sent back unchanged. The cookie is scoped to the
                // application path and kept for 100 days.
                HttpCookie httpcookie = HttpContext.Current.Request.Cookies["site"];
                if (httpcookie == null)
                {
                    httpcookie = new HttpCookie("site");
                }
                
                httpcookie.Path = HttpContext.Current.Request.ApplicationPath;
                httpcookie.Expires = System.DateTime.Now.AddDays(100.0);
                httpcookie["listtab"] = QueryString_tab;
                HttpContext.Current.Response.Cookies.Add(httpcookie);
            }
            // The order matters. Control2 reads adminserverkey, adminservervector and
            // adminserverurl from the application state that Control1 fills. DataRow1 casts the
            // session account id to int, which Control2 must have set or the response must have
            // ended.
            result.Append("\r\n"); Control1(result);
            result.Append("\r\n"); Control2(result);
            result.Append("\r\n"); DataRow1(result);
            result.Append("\r\n");
            #endregion

        }
        #endregion

        #region GetBaseUrl
        /// <summary>
        /// Builds "&lt;_directoryPath&gt;listnopassedarticle.ashx?" plus the current parameters, in
        /// the fixed order channelid, siteid, id, type, order, pageno, leaving out the one named by
        /// key. _action, _tab and _channelid are never carried over, so passing "_action" leaves
        /// all parameters in.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string result = _directoryPath + "listnopassedarticle.ashx?";
            bool isFirstKey = true;
            if (!(key == "channelid") && !(QueryStringchannelid == null)) { isFirstKey = false; result += "channelid" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid); }
            if (!(key == "siteid") && !(QueryStringsiteid == null)) { if (isFirstKey) { isFirstKey = false; result += "siteid" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid); } else { result += "&" + "siteid" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid); } }
            if (!(key == "id") && !(QueryStringid == null)) { if (isFirstKey) { isFirstKey = false; result += "id" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringid); } else { result += "&" + "id" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringid); } }
            if (!(key == "type") && !(QueryStringtype == null)) { if (isFirstKey) { isFirstKey = false; result += "type" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringtype); } else { result += "&" + "type" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringtype); } }
            if (!(key == "order") && !(QueryStringorder == null)) { if (isFirstKey) { isFirstKey = false; result += "order" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringorder); } else { result += "&" + "order" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringorder); } }
            if (!(key == "pageno") && !(_requestpageno == null)) { if (isFirstKey) { isFirstKey = false; result += "pageno" + "=" + System.Web.HttpUtility.UrlEncode(_requestpageno); } else { result += "&" + "pageno" + "=" + System.Web.HttpUtility.UrlEncode(_requestpageno); } }
            // A trailing "&" lets the caller append the next key directly. With no parameters, the
            // string still ends in "?".
            if (!isFirstKey) { result += "&"; }
            return result;
        }
        #endregion

        #region GetUrl
        /// <summary>
        /// Returns a link to the same list with key set to value. A null value drops that key, and
        /// a null key keeps everything as it is. DataPagingPagingNo1 calls it for page links, and
        /// GenerateStaticPage calls it with both arguments null for the output file name.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            if (_isStaticMode)
            {
                string result = _generateBaseFileName;

                // With a base file name, only the page number is encoded into the name, and every
                // other parameter is ignored.
                if (_hasBaseFileName)
                {

                    if (key == "pageno")
                    {
                        // Page "1" adds nothing, so the first page keeps the plain base name. For
                        // a base ending in "/", "index" is inserted first: "list/" with page "2"
                        // becomes "list/indexpageno2".
                        if (!(value == null) && !(value == "1")) { if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/') { result += "index"; } result += "pageno" + value; }
                    }
                    else
                    {
                        // For keys other than pageno, the page comes from QueryStringpageno, not
                        // from the posted value held in _requestpageno.
                        if (!String.IsNullOrEmpty(QueryStringpageno) && !(QueryStringpageno == "1")) { if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/') { result += "index"; } result += "pageno" + QueryStringpageno; }
                    }
                    // key null means a full file name, so the extension is always added, and
                    // "index" is added first when the name is empty or ends in "/".
                    if (key == null)
                    {
                        if (result == "" || result[result.Length - 1] == '/') { result += "index"; } result += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        if (result == "" || result[result.Length - 1] == '/') { result += "index"; }
                    }
                    else if (result == "")
                    {
                        result = ".";
                    }
                    else if (result[result.Length - 1] != '/')
                    {
                        result += _generateFileExtension;
                    }
                }
                else
                {
                    // Without a base file name, key-value pairs are joined with no separators.
                    // With siteid "5", GetUrl("pageno", "2") gives
                    // "listnopassedarticlesiteid5pageno2" plus the extension. Empty current values
                    // are skipped here, unlike the dynamic form, which only skips null.
                    if (key == "channelid") { if (!(value == null)) { result += "channelid" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!String.IsNullOrEmpty(QueryStringchannelid)) { result += "channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid); } }
                    if (key == "siteid") { if (!(value == null)) { result += "siteid" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!String.IsNullOrEmpty(QueryStringsiteid)) { result += "siteid" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid); } }
                    if (key == "id") { if (!(value == null)) { result += "id" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!String.IsNullOrEmpty(QueryStringid)) { result += "id" + System.Web.HttpUtility.UrlEncode(QueryStringid); } }
                    if (key == "type") { if (!(value == null)) { result += "type" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!String.IsNullOrEmpty(QueryStringtype)) { result += "type" + System.Web.HttpUtility.UrlEncode(QueryStringtype); } }
                    if (key == "order") { if (!(value == null)) { result += "order" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!String.IsNullOrEmpty(QueryStringorder)) { result += "order" + System.Web.HttpUtility.UrlEncode(QueryStringorder); } }
                    // As with the base-name form, page "1" is left out so the first page has the
                    // shortest name.
                    if (key == "pageno") { if (!(value == null) && !(value == "1")) { result += "pageno" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!String.IsNullOrEmpty(_requestpageno) && !(_requestpageno == "1")) { result += "pageno" + System.Web.HttpUtility.UrlEncode(_requestpageno); } }
                    // The extension is added only for a full name (null key) or when a value was
                    // given, so a key with a null value yields a bare stem.
                    if (key == null || value != null) { result += _generateFileExtension; }
                }

                return result;
            }
            else
            {
                // Dynamic form: with siteid "5" and type "1", GetUrl("pageno", "3") gives
                // "?siteid=5&type=1&pageno=3". With no parameters the result is "?", and a null
                // value removes that key.
                string result = "?";
                bool isFirstKey = true;
                if (key == "channelid") { if (!(value == null)) { isFirstKey = false; result += "channelid" + "=" + System.Web.HttpUtility.UrlEncode(value); } } else { if (!(QueryStringchannelid == null)) { isFirstKey = false; result += "channelid" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid); } }
                if (key == "siteid") { if (!(value == null)) { if (isFirstKey) { isFirstKey = false; result += "siteid" + "=" + System.Web.HttpUtility.UrlEncode(value); } else { result += "&" + "siteid" + "=" + System.Web.HttpUtility.UrlEncode(value); } } } else { if (!(QueryStringsiteid == null)) { if (isFirstKey) { isFirstKey = false; result += "siteid" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid); } else { result += "&" + "siteid" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid); } } }
                if (key == "id") { if (!(value == null)) { if (isFirstKey) { isFirstKey = false; result += "id" + "=" + System.Web.HttpUtility.UrlEncode(value); } else { result += "&" + "id" + "=" + System.Web.HttpUtility.UrlEncode(value); } } } else { if (!(QueryStringid == null)) { if (isFirstKey) { isFirstKey = false; result += "id" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringid); } else { result += "&" + "id" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringid); } } }
                if (key == "type") { if (!(value == null)) { if (isFirstKey) { isFirstKey = false; result += "type" + "=" + System.Web.HttpUtility.UrlEncode(value); } else { result += "&" + "type" + "=" + System.Web.HttpUtility.UrlEncode(value); } } } else { if (!(QueryStringtype == null)) { if (isFirstKey) { isFirstKey = false; result += "type" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringtype); } else { result += "&" + "type" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringtype); } } }
                if (key == "order") { if (!(value == null)) { if (isFirstKey) { isFirstKey = false; result += "order" + "=" + System.Web.HttpUtility.UrlEncode(value); } else { result += "&" + "order" + "=" + System.Web.HttpUtility.UrlEncode(value); } } } else { if (!(QueryStringorder == null)) { if (isFirstKey) { isFirstKey = false; result += "order" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringorder); } else { result += "&" + "order" + "=" + System.Web.HttpUtility.UrlEncode(QueryStringorder); } } }
                if (key == "pageno") { if (!(value == null)) { if (isFirstKey) { isFirstKey = false; result += "pageno" + "=" + System.Web.HttpUtility.UrlEncode(value); } else { result += "&" + "pageno" + "=" + System.Web.HttpUtility.UrlEncode(value); } } } else { if (!(_requestpageno == null)) { if (isFirstKey) { isFirstKey = !true; result += "pageno" + "=" + System.Web.HttpUtility.UrlEncode(_requestpageno); } else { result += "&" + "pageno" + "=" + System.Web.HttpUtility.UrlEncode(_requestpageno); } } }
                return result;
            }
        }
        #endregion

        #region Control1

        /// <summary>
        /// Fills application state once. Everything inside is skipped as soon as "cmsadminurl" is
        /// set, and that key is written last. For the site given by the query, the "site" cookie is
        /// updated on every call.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
            {

                // Trims the request URL to its directory: the query is cut off first, then
                // everything after the last '/'. The result always ends in '/', which the host
                // extraction below depends on.
                string currentUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                if (currentUrl.IndexOf('?') > -1) { currentUrl = currentUrl.Substring(0, currentUrl.IndexOf('?')); }
                currentUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/') + 1);

                // application.config must contain "adminserver" and "userserver" elements with
                // serverurl, key, vector and nextclienturl attributes. Item(0) or a missing
                // attribute would otherwise raise NullReferenceException here.
                XmlDocument xml = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");

                // nextclienturl is what gates this block. The server URL, key and vector are only
                // read when adminserverurl is not yet cached.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        // serverurl is resolved in one of four ways: an empty value becomes the
                        // application root under the current directory; a value starting with '/'
                        // is placed on the current scheme and host; a value with no ':' is
                        // relative to the application root; anything containing ':' is taken as an
                        // absolute URL.
                        string url = xml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (url == "")
                        {
                            url = currentUrl + _applicationPath;
                        }
                        else if (url[0] == '/')
                        {
                            // hostPart is the text after "://". Cutting it at its first '/' leaves
                            // only the host and port. Because currentUrl ends in '/', that '/' is
                            // always found.
                            string hostPart = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                            url = currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
                        }
                        else if (url.IndexOf(":") < 0)
                        {
                            url = currentUrl + _applicationPath + url;
                        }
                        HttpContext.Current.Application["adminserverurl"] = url;
                        HttpContext.Current.Application["adminserverkey"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;

                    }
                    // Written even when the URL, key and vector were already cached, so this key
                    // can be filled on its own.
                    HttpContext.Current.Application["adminservernextclienturl"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;

                }

                // Same resolution as for the admin server, applied to the "userserver" element and
                // the userserver application keys.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string url = xml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (url == "")
                        {
                            url = currentUrl + _applicationPath;
                        }
                        else if (url[0] == '/')
                        {
                            string hostPart = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                            url = currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
                        }
                        else if (url.IndexOf(":") < 0)
                        {
                            url = currentUrl + _applicationPath + url;
                        }
                        HttpContext.Current.Application["userserverurl"] = url;
                        HttpContext.Current.Application["userserverkey"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }

                // cmsurl is only written if absent, while cmsadminurl is overwritten with the
                // current directory each time this block runs.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null)
                {
                    HttpContext.Current.Application["cmsurl"] = currentUrl + _applicationPath;
                }
                HttpContext.Current.Application["cmsadminurl"] = currentUrl;
            }
            result.Append("\r\n");
            // The cookie is written only when the query's site id differs from the stored "id", or
            // a given channel id differs from the subkey named by that site id. That subkey
            // remembers one channel per site.
            if (!(QueryStringsiteid == null))
            {
                if (QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") || (!(QueryStringchannelid == null) && QueryStringchannelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)) || (!(QueryString_channelid == null) && QueryString_channelid != LordaTor.WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid)))
                {
                    HttpCookie httpcookie = HttpContext.Current.Request.Cookies["site"];
                    if (httpcookie == null)
                    {
                        httpcookie = new HttpCookie("site");
                    }
                    httpcookie.Path = HttpContext.Current.Request.ApplicationPath;
                    httpcookie.Expires = System.DateTime.Now.AddDays(100.0);
                    // "id" is only reassigned when it changed. When only the channel differs, the
                    // existing cookie values are kept.
                    if (LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
                    {
                        httpcookie["id"] = QueryStringsiteid;
                    }
                    if (!(QueryStringchannelid == null))
                    {
                        httpcookie[QueryStringsiteid] = QueryStringchannelid;
                    }
                    // Because this runs second, _channelid overwrites channelid in the per-site
                    // subkey when both are given.
                    if (!(QueryString_channelid == null))
                    {
                        httpcookie[QueryStringsiteid] = QueryString_channelid;
                    }
                    HttpContext.Current.Response.Cookies.Add(httpcookie);
                }
            }
        }
        #endregion

        #region Control2

        /// <summary>
        /// Makes sure the session holds "adminserveraccountid" before DataRow1 casts it. If it is
        /// missing, the encrypted "adminserveraccount" cookie is used to log in again. If that
        /// cookie is missing or the attempt fails, a script sends the top window to the admin login
        /// and the response ends.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The cookie is decrypted and then re-encrypted with the current time
                        // appended, using the admin key and vector that Control1 cached. The new
                        // value becomes the data parameter of the relogin request.
                        string account = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                        string data = LordaTor.Security.AESEncrypt(account + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
                        string adminAccountResult;
                        // The request passes 10000 and UTF-8 to LordaTor.NetUtility.Http.Request.
                        // The reply is read as comma-separated text, and an empty reply counts as
                        // a failed relogin.
                        adminAccountResult = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, System.Text.Encoding.UTF8);
                        if (!adminAccountResult.Equals(""))
                        {
                            // The first field must parse as the int account id and the second is
                            // the full name. Fewer fields or a non-numeric id throws, which the
                            // catch handles as a failed login.
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(adminAccountResult.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"] = adminAccountResult.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // The outgoing cookie is dropped, and a new empty cookie with the same
                            // name, path "/" and HttpOnly is added, so the browser's stored login
                            // value is replaced.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] host = HttpContext.Current.Request.Url.Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            // When the host is not an IP address and has at least two
                            // labels, the cookie domain is the last two labels with a leading dot.
                            // For example, "a.b.c" gives ".b.c". Otherwise the domain is left
                            // empty.
                            cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && host.Length > 1 ? "." + host[host.Length - 2] + "." + host[host.Length - 1] : "";
                            cookie.Path = "/";
                            cookie.Expires = System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            // backurl is the cached admin directory plus "index.html",
                            // URL-encoded, so login returns to the admin home rather than to this
                            // list. Response.End stops the request, so DataRow1 never runs.
                            HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {

                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] host = HttpContext.Current.Request.Url.Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && host.Length > 1 ? "." + host[host.Length - 2] + "." + host[host.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();

                    }

                }
                else
                {
                    // With no session and no login cookie, the request goes straight to login and
                    // nothing else is rendered.
                    HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    HttpContext.Current.Response.End();
                }
            }

        }
        #endregion

        #region DataRow1

        /// <summary>
        /// The loaded site row. DataRow1 disposes its table after rendering and sets the field to
        /// null.
        /// </summary>
        private DataRow _dataRow1;
        /// <summary>
        /// The current result page. DataPaging disposes it once its markup is written, and Dispose
        /// calls Dispose on it again if the field is still set.
        /// </summary>
        public LordaTor.DataPaging _dataPaging;
        private string _dataPagingOrder;
        /// <summary>
        /// Index of the row being rendered. DataPaging advances it and the per-row helpers read it,
        /// so those helpers are only valid inside DataPaging's loop.
        /// </summary>
        private int _dataPagingRows1RowIndex;
        /// <summary>
        /// The choose flags make sure only the first matching branch of each if-chain writes
        /// output: the selected or plain row tag, and the date format.
        /// </summary>
        private bool _choose1IsBreak;
        private bool _choose2IsBreak;
        private LordaTor.DateTime _dateFormat1;
        private LordaTor.DateTime _dateFormat2;
        private LordaTor.DateTime _dateFormat3;
        private bool _choose3IsBreak;
        private bool _choose4IsBreak;
        private LordaTor.DateTime _dateFormat4;
        private LordaTor.DateTime _dateFormat5;
        private LordaTor.DateTime _dateFormat6;
        /// <summary>
        /// Range of page numbers shown by the pager, set in DataPagingPagingNo1. PL1 walks the
        /// numbers before the current page and PR1 the numbers after it.
        /// </summary>
        private int _dataPagingPagingNo1BeginNo;
        private int _dataPagingPagingNo1EndNo;
        private int _dataPagingPagingNo1PL1No;
        private int _dataPagingPagingNo1PR1No;

        /// <summary>
        /// If GetSite returns null, only line breaks are written and the page has no HTML.
        /// Otherwise it sets rights, runs any action, then writes the header, type filter, list and
        /// message.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
            if (!(_dataRow1 == null))
            {
                result.Append("\r\n"); result.Append("\r\n");
                // The Mode column decides which preview column is shown: 1 shows WEB and WAP, 2
                // shows WEB, 3 shows WAP, and any other value shows none.
                _siteMode = System.Convert.ToInt32(_dataRow1["Mode"]);
                // Account id 10001 and site managers get both rights. Other accounts get rights
                // only when a channel is given, checked with permission value 2 for edit and 6 for
                // delete. Without a channel they keep their defaults, which are false on a new
                // instance.
                if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                {
                    _enableEdit = true;
                    _enableDelete = true;
                }
                else if (!(QueryStringchannelid == null))
                {
                    _enableEdit = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), (byte)2);
                    _enableDelete = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), (byte)6);
                }
                // The action runs before the list is queried, so the rows already reflect a
                // resubmit or delete made in this request.
                result.Append("\r\n"); Control3(result);
                result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
                result.Append(HtmlEncode1());
                result.Append("</h2></td>\r\n<td align=\"right\">\r\n<label>显示:</label><b>文章</b>/<a href=\"listnopassedquote.ashx?_tab=2&siteid=");
                result.Append(QueryStringsiteid);
                result.Append("\" target=\"_self\">引用</a>&nbsp;\r\n<label>类型:</label>");
                // The current type is shown in bold and the others as links. A type value outside
                // "1" to "3" writes no selector at all, while GetData still returns the unfiltered
                // list.
                if (QueryStringtype == null || QueryStringtype == "")
                {
                    // The "不限" link appends no "=value" to _typeUrl, and this branch treats both
                    // null and empty type as unfiltered.
                    result.Append("<b>不限</b>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=3\" target=\"_self\">附件</a>");
                }
                if (QueryStringtype == "1")
                {
                    result.Append("<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("\" target=\"_self\">不限</a>/<b>图片</b>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=3\" target=\"_self\">附件</a>");
                }
                if (QueryStringtype == "2")
                {
                    result.Append("<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("\" target=\"_self\">不限</a>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=1\" target=\"_self\">图片</a>/<b>音视频</b>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=3\" target=\"_self\">附件</a>");
                }
                if (QueryStringtype == "3")
                {
                    result.Append("<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("\" target=\"_self\">不限</a>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
                    result.Append(_typeUrl);
                    result.Append("=2\" target=\"_self\">音视频</a>/<b>附件</b>");
                }
                result.Append("&nbsp;\r\n</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n");
                DataPaging(result);
                result.Append("\r\n</div>\r\n\r\n<div id=\"message\">\r\n");
                // On success, the message is shown inline in the #message div. On failure, it is
                // shown with ShowMessageDialog after the closing html tag. Line breaks become
                // <br/> in both cases.
                if (_actionResult && !string.IsNullOrEmpty(_message))
                {
                    result.Append("\r\n提示:");
                    result.Append(_message.Replace("\r\n","<br/>"));
                    result.Append("\r\n");
                }
                result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
                if (!_actionResult && !string.IsNullOrEmpty(_message))
                {
                    result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
                    result.Append(_message.Replace("\r\n", "<br/>"));
                    result.Append("\");</script>\r\n");
                }
                result.Append("\r\n");
                // The site row is only needed while writing the page, so its table is released
                // here.
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }

        /// <summary>
        /// Dispatches the requested action. Each branch first checks rights, then stores the
        /// outcome in _actionResult and _message for DataRow1. Any other action, including the
        /// "deletetopic" default of the list form, does nothing.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");
            if (!(QueryString_action == null))
            {

                switch (QueryString_action)
                {
                    case "recheckarticle":
                        {
                            // A query id acts on one article, otherwise the posted ids are used.
                            if (!(QueryStringid == null))
                            {
                                // Non-managers may act only on an article that
                                // LordaTor.CMSArticle.BLL.Utility.Exists finds within channels
                                // where they hold permission value 6. Otherwise nothing runs,
                                // _actionResult keeps its earlier value and _message stays
                                // unchanged.
                                if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                                {
                                    _actionResult = LordaTor.CMSArticle.BLL.Action.ReCheckArticle(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
                                    break;
                                }
                                else if (LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)6), int.Parse(QueryStringid), false, true, false))
                                {
                                    _actionResult = LordaTor.CMSArticle.BLL.Action.ReCheckArticle(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                                {
                                    _actionResult = LordaTor.CMSArticle.BLL.Action.ReCheckArticle(ref _message, int.Parse(QueryStringsiteid), LordaTor.Convert.ToInt(Formid));
                                    break;
                                }
                                else
                                {
                                    // Posted ids are filtered by GetIDs to those within the
                                    // account's permission-6 channels, and only that subset is
                                    // resubmitted.
                                    int[] ids = LordaTor.CMSArticle.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)6), LordaTor.Convert.ToInt(Formid), false, true, false);
                                    _actionResult = LordaTor.CMSArticle.BLL.Action.ReCheckArticle(ref _message, int.Parse(QueryStringsiteid), ids);
                                    break;
                                }
                            }
                        }
                    // Always acts on posted ids. Unpublishing runs first and the delete only
                    // follows on success, so _message holds the text of whichever step ran last.
                    case "deletedarticle":
                        {
                            if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                            {
                                _actionResult = LordaTor.CMS.BLL.Action.UnPublishArticle(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), LordaTor.Convert.ToInt(Formid));
                                if (_actionResult)
                                {
                                    _actionResult = LordaTor.CMSArticle.BLL.Action.DeletedArticle(ref _message, int.Parse(QueryStringsiteid), LordaTor.Convert.ToInt(Formid));
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // The same channel filter as for resubmit, so a non-manager can
                                // only delete articles in permitted channels.
                                int[] ids = LordaTor.CMSArticle.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)6), LordaTor.Convert.ToInt(Formid), false, true, false);
                                _actionResult = LordaTor.CMS.BLL.Action.UnPublishArticle(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), ids);
                                if (_actionResult)
                                {
                                    _actionResult = LordaTor.CMSArticle.BLL.Action.DeletedArticle(ref _message, int.Parse(QueryStringsiteid), ids);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }

                        }
                }
            }
        }
        #endregion

        #region DataRow1_HtmlEncode1

        /// <summary>
        /// The site's FullName, HTML-encoded for the page heading.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder text = new StringBuilder();
        text.Append(_dataRow1["FullName"].ToString());
        return HttpUtility.HtmlEncode(text.ToString());
        }
        #endregion

        #region DataPaging

        /// <summary>
        /// Gets one page from GetData and writes a form table that renders two rows per loop pass:
        /// a plain row, then a striped row. For example, 5 rows render as 0 and 1, 2 and 3, then 4
        /// alone. With a null result or zero rows, only the "没有被退回的文章" tip is shown.
        /// </summary>
        private void DataPaging(StringBuilder result)
        {
            _dataPaging = GetData();
            _dataPagingOrder = "";
            if (!(_dataPaging == null) && _dataPaging.RowsCount > 0)
            {
                result.Append("\r\n<form name=\"list\" method=\"post\" action=\"");
                result.Append(__actionUrl);
                result.Append("=deletetopic\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"20\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/></th>\r\n<th><a>标题</a></th>\r\n<th width=\"60\">创建时间</th>\r\n<th width=\"60\">发稿人</th>\r\n<th width=\"100\">所属频道</th>\r\n<th width=\"60\">提交审核</th>\r\n");
                // The header widths differ by mode: 45 for the two-link WEB/WAP column in mode 1,
                // and 26 for the single link in modes 2 and 3.
                if (_siteMode == 1)
                {
                    result.Append("\r\n<th width=\"45\">预览</th>\r\n");
                }
                result.Append("\r\n");
                if (_siteMode == 2 || _siteMode == 3)
                {
                    result.Append("\r\n<th width=\"26\">预览</th>\r\n");
                }
                result.Append("\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                _dataPagingRows1RowIndex = 0;
                // Row2 runs only while rows remain, so an odd row count ends on a plain row.
                while (_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
                {
                    result.Append("\r\n"); DataPagingRows1Row1(result);
                    _dataPagingRows1RowIndex++;
                    result.Append("\r\n");
                    if (_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
                    { DataPagingRows1Row2(result); _dataPagingRows1RowIndex++; }
                    result.Append("\r\n");
                }
                // The count comes from _dataPaging.RowsCount, while the loop renders only the rows
                // in _dataPaging.Value.
                result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n<div class=\"footer\">\r\n\r\n共有<span class=\"red\">");
                result.Append(_dataPaging.RowsCount.ToString());
                result.Append("</span>篇文章\r\n"); DataPagingPagingNo1(result);
                // Each button sets the form action to a URL with _action, then asks for
                // confirmation. The resubmit button is always shown, and Control3 checks rights
                // when the form is posted.
                result.Append("\r\n\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
                result.Append(__actionUrl);
                result.Append("=recheckarticle';FormActionConfirm('提交审核');\">提交审核</button>");
                // The delete button is only shown when DataRow1 granted delete rights.
                if (_enableDelete)
                {
                    result.Append("<button type=\"button\" onclick=\"document.list.action='");
                    result.Append(__actionUrl);
                    result.Append("=deletedarticle';FormActionConfirm('放入回收站');\">删除</button>");
                }
                result.Append("\r\n</div>\r\n\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("\r\n<p class=\"tip\">\r\n没有被退回的文章\r\n</p>\r\n");
            }
            // Disposed only after the pager and footer have read PageNo, PageCount and RowsCount.
            if (!(_dataPaging == null))
            {
                _dataPaging.Dispose();
            }
        }
        #endregion

        #region DataPagingRows1Row1
        /// <summary>
        /// Writes the plain (non-striped) row for _dataPagingRows1RowIndex: checkbox, edit link,
        /// created date, creator, channel, resubmit link and the preview cell for the site mode.
        /// </summary>
        private void DataPagingRows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            _choose1IsBreak = false;
        result.Append("\r\n");
        // The row whose ID equals the query id gets class "selected". int.Parse on a non-numeric
        // id throws here.
        if (!_choose1IsBreak && !(QueryStringid == null) && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])){ _choose1IsBreak = true;
result.Append("<tr class=\"selected\">");
}
result.Append("\r\n");
if (!_choose1IsBreak){ result.Append("<tr>");
}
result.Append("\r\n");
result.Append("\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\"/></td>\r\n<td class=\"title\"><a href=\"updatearticle.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("&backurl=");
// backurl is this list's URL with id set to the row, so returning from the editor highlights the
// edited row.
result.Append(UrlEncode1());
result.Append("\" target=\"_self\">");
result.Append(HtmlEncode2());
result.Append("</a></td>\r\n<td>\r\n");
// The created date is formatted by age. Today shows hour and minute, from GetHour(2) and
// GetMinute(2). Earlier this year shows month and day without padding, so March 7 gives "3-7".
// Older dates show year-month-day. Each step checks the flag, so only the first matching format is
// written.
_choose2IsBreak = false;
        result.Append("\r\n");
        if (!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday()){ _choose2IsBreak = true;
_dateFormat1 = (LordaTor.DateTime)LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
// The converted date is compared with null before use, so the cell is left empty in that case.
if(!(_dateFormat1==(LordaTor.DateTime)(null))){
result.Append(_dateFormat1.GetHour(2));
result.Append(":");
result.Append(_dateFormat1.GetMinute(2));
}
}
result.Append("\r\n");
if (!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate()){ _choose2IsBreak = true;
_dateFormat2 = (LordaTor.DateTime)LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(!(_dateFormat2==(LordaTor.DateTime)(null))){
result.Append(_dateFormat2.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat2.Value.Day.ToString());
}
}
result.Append("\r\n");
if (!_choose2IsBreak){ _dateFormat3 = (LordaTor.DateTime)LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(!(_dateFormat3==(LordaTor.DateTime)(null))){
result.Append(_dateFormat3.Value.Year.ToString());
result.Append("-");
result.Append(_dateFormat3.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat3.Value.Day.ToString());
}
}
result.Append("\r\n");
result.Append("\r\n</td>\r\n<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
result.Append("</td>\r\n<td>");
result.Append(HtmlEncode3());
// UrlActionConfirm receives the current list URL with id set and _action=recheckarticle appended,
// so the filters and page survive the action.
result.Append("</td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('提交审核','");
result.Append(_idUrl);
result.Append("=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("&_action=recheckarticle')\">提交审核</a></td>\r\n");
// Preview links pass the row's ChannelID and ID with type=3. iswap is false for the WEB link and
// true for the WAP link.
if (_siteMode == 1){
result.Append("\r\n<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WEB</a>/<a href=\"preview.ashx?type=3&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
}
result.Append("\r\n");
if (_siteMode == 2){
result.Append("\r\n<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
}
result.Append("\r\n");
if (_siteMode == 3){
result.Append("\r\n<td><a href=\"preview.ashx?type=3&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
}
result.Append("\r\n</tr>\r\n");
        }
        #endregion
        #region DataPagingRows1Row1_UrlEncode1
        /// <summary>
        /// Builds the list URL for this row and URL-encodes it as a whole, so its "?" and "&amp;"
        /// stay inside the single backurl value.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder text = new StringBuilder();
        text.Append(_idUrl);
        text.Append("=");
        text.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        return HttpUtility.UrlEncode(text.ToString());
        }
        #endregion
        #region DataPagingRows1Row1_HtmlEncode2
        /// <summary>
        /// The row's Title, HTML-encoded for the link text.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder text = new StringBuilder();
        text.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
        return HttpUtility.HtmlEncode(text.ToString());
        }
        #endregion
        #region DataPagingRows1Row1_HtmlEncode3
        /// <summary>
        /// Looks up the channel's full name for the row; this runs once per rendered row.
        /// </summary>
        private string HtmlEncode3()
        {
            StringBuilder text = new StringBuilder();
        text.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
        return HttpUtility.HtmlEncode(text.ToString());
        }
        #endregion
        #region DataPagingRows1Row2
        /// <summary>
        /// Mirrors Row1 but writes "stripe" and "stripe selected" row classes. Changes to one row's
        /// layout need the same change in the other.
        /// </summary>
        private void DataPagingRows1Row2(StringBuilder result)
        {
            result.Append("\r\n");
            _choose3IsBreak = false;
        result.Append("\r\n");
        if (!_choose3IsBreak && !(QueryStringid == null) && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])){ _choose3IsBreak = true;
result.Append("<tr class=\"stripe selected\">");
}
result.Append("\r\n");
if (!_choose3IsBreak){ result.Append("<tr class=\"stripe\">");
}
result.Append("\r\n");
result.Append("\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\"/></td>\r\n<td class=\"title\"><a href=\"updatearticle.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("&backurl=");
result.Append(UrlEncode2());
result.Append("\" target=\"_self\">");
result.Append(HtmlEncode4());
result.Append("</a></td>\r\n<td>\r\n");
_choose4IsBreak = false;
        result.Append("\r\n");
        if (!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday()){ _choose4IsBreak = true;
_dateFormat4 = (LordaTor.DateTime)LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(!(_dateFormat4==(LordaTor.DateTime)(null))){
result.Append(_dateFormat4.GetHour(2));
result.Append(":");
result.Append(_dateFormat4.GetMinute(2));
}
}
result.Append("\r\n");
if (!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate()){ _choose4IsBreak = true;
_dateFormat5 = (LordaTor.DateTime)LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(!(_dateFormat5==(LordaTor.DateTime)(null))){
result.Append(_dateFormat5.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat5.Value.Day.ToString());
}
}
result.Append("\r\n");
if (!_choose4IsBreak){ _dateFormat6 = (LordaTor.DateTime)LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
if(!(_dateFormat6==(LordaTor.DateTime)(null))){
result.Append(_dateFormat6.Value.Year.ToString());
result.Append("-");
result.Append(_dateFormat6.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat6.Value.Day.ToString());
}
}
result.Append("\r\n");
result.Append("\r\n</td>\r\n<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
result.Append("</td>\r\n<td>");
result.Append(HtmlEncode5());
result.Append("</td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('提交审核','");
result.Append(_idUrl);
result.Append("=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("&_action=recheckarticle')\">提交审核</a></td>\r\n");
if (_siteMode == 1){
result.Append("\r\n<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WEB</a>/<a href=\"preview.ashx?type=3&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
}
result.Append("\r\n");
if (_siteMode == 2){
result.Append("\r\n<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
}
result.Append("\r\n");
if (_siteMode == 3){
result.Append("\r\n<td><a href=\"preview.ashx?type=3&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append("&channelid=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
result.Append("&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
}
result.Append("\r\n</tr>\r\n");
        }
        #endregion
        #region DataPagingRows1Row2_UrlEncode2
        /// <summary>
        /// Same encoded backurl as UrlEncode1, for striped rows.
        /// </summary>
        private string UrlEncode2()
        {
            StringBuilder text = new StringBuilder();
        text.Append(_idUrl);
        text.Append("=");
        text.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        return HttpUtility.UrlEncode(text.ToString());
        }
        #endregion
        #region DataPagingRows1Row2_HtmlEncode4
        /// <summary>
        /// Same title encoding as HtmlEncode2, for striped rows.
        /// </summary>
        private string HtmlEncode4()
        {
            StringBuilder text = new StringBuilder();
        text.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
        return HttpUtility.HtmlEncode(text.ToString());
        }
        #endregion
        #region DataPagingRows1Row2_HtmlEncode5
        /// <summary>
        /// Same channel name lookup as HtmlEncode3, for striped rows.
        /// </summary>
        private string HtmlEncode5()
        {
            StringBuilder text = new StringBuilder();
        text.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
        return HttpUtility.HtmlEncode(text.ToString());
        }
        #endregion
        #region DataPagingPagingNo1
        /// <summary>
        /// Picks a window of up to 10 page numbers. With 20 pages: page 8 gives 4 to 13 (PageNo
        /// minus 4, plus 9); page 17 gives 11 to 20, pinned to the end; page 3 gives 1 to 10. With
        /// 10 or fewer pages, all of them are shown.
        /// </summary>
        private void DataPagingPagingNo1(StringBuilder result)
        {
            if (_dataPaging.PageCount > 10)
        {
        if (_dataPaging.PageNo > 5)
        {
        if (_dataPaging.PageNo + 5 < _dataPaging.PageCount)
        {
        _dataPagingPagingNo1BeginNo = _dataPaging.PageNo - 4;
        _dataPagingPagingNo1EndNo = _dataPagingPagingNo1BeginNo + 9;
        }
        else
        {
        _dataPagingPagingNo1EndNo = _dataPaging.PageCount;
        _dataPagingPagingNo1BeginNo = _dataPagingPagingNo1EndNo - 9;
        }
        }
        else
        {
        _dataPagingPagingNo1BeginNo = 1;
        _dataPagingPagingNo1EndNo = 10;
        }
        }
        else
        {
        _dataPagingPagingNo1BeginNo = 1;
        _dataPagingPagingNo1EndNo = _dataPaging.PageCount;
        }
        // A single page gets no pager at all.
        if (_dataPaging.PageCount > 1)
        {
        result.Append("\r\n<span class=\"pager\">\r\n");
        // The first-page and previous links only appear when there are more than 10 pages and the
        // current page is not the first.
        if (_dataPaging.PageNo != 1 && _dataPaging.PageCount > 10)
        {
        result.Append("<a href=\"");
        result.Append(GetUrl("pageno", "1"));
        result.Append("\">首页</a><a href=\"");
        result.Append(GetUrl("pageno", _dataPaging.PrevPageNo.ToString()));
        result.Append("\">上一页</a>");
        }
        result.Append("\r\n");
        _dataPagingPagingNo1PL1No = _dataPagingPagingNo1BeginNo;
        // Links run from the window start up to the page before the current one. The current page
        // is then written as a span without a link.
        while (_dataPagingPagingNo1PL1No < _dataPaging.PageNo)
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
        _dataPagingPagingNo1PR1No = _dataPaging.PageNo + 1;
        while (_dataPagingPagingNo1PR1No <= _dataPagingPagingNo1EndNo)
        {
        result.Append("<a href=\"");
        result.Append(GetUrl("pageno", _dataPagingPagingNo1PR1No.ToString()));
        result.Append("\">");
        result.Append(_dataPagingPagingNo1PR1No.ToString());
        result.Append("</a>");
        _dataPagingPagingNo1PR1No++;
        }
        result.Append("\r\n");
        // The next-page and last-page links only appear when there are more than 10 pages and the
        // current page is not the last.
        if (_dataPaging.PageCount != _dataPaging.PageNo && _dataPaging.PageCount > 10)
        {
        result.Append("<a href=\"");
        result.Append(GetUrl("pageno", _dataPaging.NextPageNo.ToString()));
        result.Append("\">下一页</a><a href=\"");
        result.Append(GetUrl("pageno", _dataPaging.PageCount.ToString()));
        result.Append("\">尾页</a>");
        }
        result.Append("\r\n</span >\r\n");
        }
        }
        #endregion

        #region DataPaging_GetData

        /// <summary>
        /// Returns one page of 10 articles, with the flags false, true, false, QueryStringorder
        /// passed through, and page 1 when no pageno is given. Type "1", "2" or "3" picks the
        /// image, media or other query; any other type lists all. Non-managers are restricted to
        /// channels where they hold permission value 2.
        /// </summary>
        private LordaTor.DataPaging GetData()
        {
            if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
            {
                if (QueryStringtype == "1")
                    return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid), false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                else if (QueryStringtype == "2")
                    return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid), false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                else if (QueryStringtype == "3")
                    return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid), false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                else
                    return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid), false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            }
            else
            {
                int[] ids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)2);
                if (QueryStringtype == "1")
                    return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(QueryStringsiteid), ids, false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                else if (QueryStringtype == "2")
                    return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(QueryStringsiteid), ids, false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                else if (QueryStringtype == "3")
                    return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(QueryStringsiteid), ids, false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                else
                    return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(QueryStringsiteid), ids, false, true, false, QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));

            }

        }
        #endregion

        #region 属性

        /// <summary>
        /// These fields are set by the constructor and Load, then read throughout rendering.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Set by the Generate methods; it decides which form GetUrl builds.
        /// </summary>
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        private string _idUrl;
        private string __actionUrl;
        private string _typeUrl;
        private string _Url;
        /// <summary>
        /// Mode column of the site row; it controls the preview header and cells.
        /// </summary>
        private int _siteMode;
        private bool _enableEdit;
        private bool _enableDelete;
        /// <summary>
        /// _actionResult and _message are filled by Control3 through ref, and read after the list
        /// to decide how the message is shown.
        /// </summary>
        private bool _actionResult;
        private string _message;
        #endregion

    }
}
