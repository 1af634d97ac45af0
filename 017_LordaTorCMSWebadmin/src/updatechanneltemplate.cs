/*
 * Renders the admin page that binds templates to one channel of a site, and runs any channel
 * action requested in the query string before rendering. The caller fills the public QueryString
 * and Form fields, then calls GenerateActivePage or GenerateStaticPage; both run Load, which
 * writes into the shared Result buffer. Load first stores site and tab cookies and may redirect to
 * a remembered tab. It then runs Control1 (caches server URLs at application level and syncs the
 * site cookie), Control2 (restores the admin login session or sends the browser to login), checks
 * the account, runs Control3 (the action), and renders the form with DataRow1. Control3 leaves
 * _actionResult and _message for the output steps, which show failures as a dialog script and
 * successes inside the page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Xml;
using LordaTor.CMS;
using LordaTor.CMS.BLL;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    using Convert = System.Convert;
    /// <summary>
    /// One page instance per request. It holds request input in public fields, builds HTML in
    /// Result, and owns the DataTable behind _dataRow1 until DataRow1 or Dispose releases it.
    /// </summary>
    public class updatechanneltemplate: IDisposable
    {
        /// <summary>
        /// Output buffer handed back to the caller. Load empties it at the start of every run, so a
        /// second Generate call on the same instance replaces the earlier page rather than
        /// appending to it.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(6433);
        /// <summary>
        /// Site id from the query string. DataRow1 and every action in Control3 run int.Parse on
        /// it, so it must be a valid integer string before Load runs. It is also the key under
        /// which the "site" cookie remembers a channel.
        /// </summary>
        public string QueryStringsiteid;
        /// <summary>
        /// Channel id from the query string. It is parsed as an integer by DataRow1 and by every
        /// action except addchannel, and Load stores it in the "site" cookie under the site id.
        /// </summary>
        public string QueryStringid;

        /// <summary>
        /// Selected tab. When set, Load saves it in the "site" cookie under "updatechanneltab".
        /// When null, the saved value may redirect the request to a sibling page.
        /// </summary>
        public string QueryString_tab;

        /// <summary>
        /// Channel id used by Control1 to remember the current channel per site. GetBaseUrl and
        /// GetUrl also carry it in the links they build, URL-encoded.
        /// </summary>
        public string QueryStringchannelid;

        /// <summary>
        /// Alternative channel id that Control1 also writes to the cookie. When both ids are set,
        /// this one is written last and wins.
        /// </summary>
        public string QueryString_channelid;

        /// <summary>
        /// Name of the operation Control3 runs before the page is rendered. A null value or an
        /// unrecognised name runs nothing.
        /// </summary>
        public string QueryString_action;

        /// <summary>
        /// Each Form field holds every posted value for one input. Control3 parses only element 0
        /// of this field and of Formtype, so those two need at least one numeric value for
        /// addchannel and updatechannel.
        /// </summary>
        public string[] Formparentid;

        /// <summary>
        /// Text fields like this one reach the business layer as a single string, with multiple
        /// posted values joined by commas.
        /// </summary>
        public string[] Formfullname;

        public string[] Formtype;

        public string[] Formrootpath;

        public string[] Formurl;

        public string[] Formwapurl;

        public string[] Formsummary;

        public string[] Formimageurl;

        public string[] Formtags;

        public string[] Formseotitle;

        public string[] Formseokeywords;

        public string[] Formseodescription;

        /// <summary>
        /// This flag and the two that follow are turned into booleans by testing whether their
        /// comma-joined value is non-null.
        /// </summary>
        public string[] Formisopened;

        public string[] Formischeck;

        public string[] Formisshowcomment;

        /// <summary>
        /// This field and the nine template-path fields after it feed only the
        /// "updatechanneltemplate" action, in this order: web index, content, search, quote search,
        /// article search, then the same five for WAP.
        /// </summary>
        public string[] Formindextemplatepath;

        public string[] Formcontenttemplatepath;

        public string[] Formsearchtemplatepath;

        public string[] Formsearchquotetemplatepath;

        public string[] Formsearcharticletemplatepath;

        public string[] Formwapindextemplatepath;

        public string[] Formwapcontenttemplatepath;

        public string[] Formwapsearchtemplatepath;

        public string[] Formwapsearchquotetemplatepath;

        public string[] Formwapsearcharticletemplatepath;

        /// <summary>
        /// Virtual application path, appended to the page directory URL in Control1 to form cmsurl
        /// and default server URLs.
        /// </summary>
        private string _applicationPath;

        /// <summary>
        /// Physical application folder. Control1 reads application.config from it, and the
        /// updatechannel and deletechannel actions receive it.
        /// </summary>
        private string _physicalApplicationPath;

        /// <summary>
        /// Prefix placed before "updatechanneltemplate.ashx" in the URLs built by GetBaseUrl.
        /// </summary>
        private string _directoryPath;

        /// <summary>
        /// Chooses the URL style GetUrl produces: a file name in static mode, a query string
        /// otherwise.
        /// </summary>
        private bool _isStaticMode;

        /// <summary>
        /// True when GenerateStaticPage received an explicit base file name. GetUrl then uses that
        /// name as is and does not encode query values into it.
        /// </summary>
        private bool _hasBaseFileName;

        private string _generateBaseFileName;

        private string _generateFileExtension;

        /// <summary>
        /// Stores the paths only. The request-specific fields must still be assigned before a
        /// Generate method is called.
        /// </summary>
        public updatechanneltemplate(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            _applicationPath = applicationPath;
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        /// <summary>
        /// Finalizer fallback that releases the row's table if Dispose was never called.
        /// </summary>
        ~updatechanneltemplate()
        {
            Dispose(false);
        }

        #region IDisposable 成员

        /// <summary>
        /// Releases the table behind _dataRow1 only while a row is still held. Normally DataRow1
        /// has already released it and set the field to null, so this does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_dataRow1 != null)
            {
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Renders the page for a live request. Links built by GetUrl then take the "?name=value"
        /// form.
        /// </summary>
        public System.Text.StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;

            Load();

            return Result;
        }

        /// <summary>
        /// Renders the page for saving to a file and reports its name through fileName. For
        /// example, with no base name, siteid "1", id "5" and extension ".html", the name is
        /// "updatechanneltemplatesiteid1id5.html". With base name "ch/", it becomes
        /// "ch/index.html".
        /// </summary>
        public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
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
                _generateBaseFileName = "updatechanneltemplate";
            }

            _generateFileExtension = extension;

            Load();

            // fileName is computed only after Load, which uses the same mode fields. Passing a
            // null key asks GetUrl for the page's own name with every current parameter.
            fileName = GetUrl(null, null);

            return Result;
        }

        /// <summary>
        /// Form action prefix. For example, directory "admin/", siteid "1" and id "5" give
        /// "admin/updatechanneltemplate.ashx?siteid=1&amp;id=5&amp;_action". DataRow1 then appends
        /// "=updatechanneltemplate".
        /// </summary>
        private string __actionUrl;

        private string _Url;

        private void Load()
        {
            // A null key keeps every parameter in the base URL. The second call drops any
            // "_action" parameter before the name is appended again.
            _Url = GetBaseUrl(null);
            __actionUrl = GetBaseUrl("_action") + "_action";

            StringBuilder result = Result;

            #region Clear

            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            #endregion

            // Remembers the channel id under the site id key of the "site" cookie for 100 days.
            // This happens only when both ids arrived in the query string.
            if (QueryStringsiteid != null && QueryStringid != null)
            {
                HttpCookie cookieSite = HttpContext.Current.Request.Cookies["site"];
                if (cookieSite == null)
                {
                    cookieSite = new HttpCookie("site");
                }
                cookieSite.Path = HttpContext.Current.Request.ApplicationPath;
                cookieSite.Expires = DateTime.Now.AddDays(100);
                cookieSite[QueryStringsiteid] = QueryStringid;
                HttpContext.Current.Response.Cookies.Add(cookieSite);
            }
            #region Redirect
            result.Append("\r\n");
            // With no tab in the request, a saved tab of "1" or "3" sends the browser to the
            // matching sibling page. Response.Redirect(string) ends the response, so nothing after
            // it runs. Any other saved value keeps this page.
            if (QueryString_tab == null)
            {
                if (CurrentContext.GetCookie("site", "updatechanneltab") == "1")
                {
                    HttpContext.Current.Response.Redirect("updatechannel.ashx" + "?siteid=" + QueryStringsiteid + "&id=" + QueryStringid);
                }
                else if (CurrentContext.GetCookie("site", "updatechanneltab") == "3")
                {
                    HttpContext.Current.Response.Redirect("listpermissions.ashx" + "?siteid=" + QueryStringsiteid + "&channelid=" + QueryStringid);
                }
            }
            else
            {
                // An explicit tab is saved so later visits without a tab return to it.
                HttpCookie cookieSite = HttpContext.Current.Request.Cookies["site"];
                if (cookieSite == null)
                {
                    cookieSite = new HttpCookie("site");
                }
                cookieSite.Path = HttpContext.Current.Request.ApplicationPath;
                cookieSite.Expires = DateTime.Now.AddDays(100);
                cookieSite["updatechanneltab"] = QueryString_tab;
                HttpContext.Current.Response.Cookies.Add(cookieSite);
            }
            #endregion

            #region Include\Globals.shtml
            result.Append("\r\n");
            // Control1 must run before Control2, because Control2 reads adminserverurl,
            // adminserverkey and adminservervector from the application state that Control1 fills.
            this.Control1(result);
            #endregion

            #region Include\LoginCheck.shtml
            result.Append("\r\n");
            this.Control2(result);
            #endregion

            result.Append("\r\n");
            // Control2 either stores the account id in the session or ends the response, so the
            // cast normally sees an int here. Any account id other than 10001 gets the "no
            // permission" text and the response is ended.
            if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001)
            {
                result.Append("");
                result.Append("\r\n没有权限\r\n");

                HttpContext.Current.Response.End();

                result.Append(@"");
                result.Append("\r\n");
            }
            result.Append("\r\n");
            // The action runs before DataRow1 reads the channel, so the form shows values that
            // already include any change just made.
            this.Control3(result);
            #region Text
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n</head>\r\n<body>\r\n");
            #endregion

            #region DataRow1
            // Writes the header, the tab links and the template form, or nothing when the channel
            // row cannot be loaded.
            DataRow1(result);
            #endregion

            #region Text
            result.Append("\r\n</body>\r\n</html>\r\n");

            // Only failed actions with a message end up here. Line breaks are converted to <br/>
            // and the text is shown through ShowMessageDialog, titled "提示". Successful actions
            // show their message in DataRow1's message div.
            if (!_actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append("\r\n<script>ShowMessageDialog(\"");
                result.Append("提示");
                result.Append("\",\"");
                result.Append(_message.Replace("\r\n", "<br/>"));
                result.Append("\");</script>\r\n");
            }
            #endregion

        }

        private System.Data.DataRow _dataRow1;

        /// <summary>
        /// Builds this page's URL from the current siteid, id and channelid, leaving out the
        /// parameter named by key. If any parameter was added, a trailing "&amp;" lets the caller
        /// append one more. For example, siteid "1" and id "5" give "…ashx?siteid=1&amp;id=5&amp;",
        /// and with no parameters the result ends at "?".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string result = _directoryPath + "updatechanneltemplate.ashx?";
            // Stays true until the first parameter is written. It decides whether the next one
            // needs a leading "&".
            bool add = true;

            if (key != "siteid" && QueryStringsiteid != null)
            {
                add = false;
                result += "siteid" + "=" + QueryStringsiteid;
            }

            if (key != "id" && QueryStringid != null)
            {
                if (add)
                {
                    add = false;
                    result += "id" + "=" + QueryStringid;
                }
                else
                {
                    result += "&" + "id" + "=" + QueryStringid;
                }
            }

            if (key != "channelid" && QueryStringchannelid != null)
            {
                if (add)
                {
                    add = false;
                    result += "channelid" + "=" + HttpUtility.UrlEncode(QueryStringchannelid);
                }
                else
                {
                    result += "&" + "channelid" + "=" + HttpUtility.UrlEncode(QueryStringchannelid);
                }
            }

            if (!add)
            {
                result += "&";
            }

            return result;
        }

        private bool _actionResult;
        private string _message;

        /// <summary>
        /// Returns a link to this page in which key is set to value, or dropped when value is null,
        /// and the other parameters keep their current values. A null key returns the page itself.
        /// Static mode yields a file name, and live mode yields a relative query string.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string result;
            if (_isStaticMode)
            {
                result = _generateBaseFileName;
                // An explicit base name is used with no parameters encoded into it. A name that is
                // empty or ends in "/" becomes a directory index, and the extension is added only
                // for the page's own name or for a key that has a value.
                if (_hasBaseFileName)
                {
                    if (key == null)
                    {
                        // Example: base "ch/" and extension ".html" give "ch/index.html".
                        if (result == "" || result[result.Length - 1] == '/')
                        {
                            result += "index";
                        }
                        result += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        if (result == "" || result[result.Length - 1] == '/')
                        {
                            result += "index";
                        }
                    }
                    else if (result == "")
                    {
                        // An empty base name combined with a key and value maps to ".", the
                        // current directory.
                        result = ".";
                    }
                    else if (result[result.Length - 1] != '/')
                    {
                        result += _generateFileExtension;
                    }
                }
                else
                {
                    // Without an explicit base name, each parameter is fused into the file name as
                    // name followed by value, with no separators. The overriding value for key
                    // replaces the current one.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            result += "siteid" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringsiteid))
                    {
                        result += "siteid" + QueryStringsiteid;
                    }

                    if (key == "id")
                    {
                        if (value != null)
                        {
                            result += "id" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringid))
                    {
                        result += "id" + QueryStringid;
                    }

                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            result += "channelid" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringchannelid))
                    {
                        result += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }

                    // The extension is left off when a key is being removed (a non-null key with a
                    // null value).
                    if (key == null || value != null)
                    {
                        result += _generateFileExtension;
                    }
                }

                return result;
            }
            else
            {
                // Live mode. For example, siteid "1", id "5" and GetUrl("id","7") give
                // "?siteid=1&id=7". With no parameters the result is just "?".
                result = "?";

                bool add = true;

                if (key == "siteid")
                {
                    if (value != null)
                    {
                        add = false;
                        result += "siteid" + "=" + value;
                    }
                }
                else if (QueryStringsiteid != null)
                {
                    add = false;
                    result += "siteid" + "=" + QueryStringsiteid;
                }

                if (key == "id")
                {
                    if (value != null)
                    {
                        if (add)
                        {
                            add = false;
                            result += "id" + "=" + value;
                        }
                        else
                        {
                            result += "&" + "id" + "=" + value;
                        }
                    }
                }
                else if (QueryStringid != null)
                {
                    if (add)
                    {
                        add = false;
                        result += "id" + "=" + QueryStringid;
                    }
                    else
                    {
                        result += "&" + "id" + "=" + QueryStringid;
                    }
                }

                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (add)
                        {
                            add = false;
                            result += "channelid" + "=" + HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            result += "&" + "channelid" + "=" + HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (QueryStringchannelid != null)
                {
                    if (add)
                    {
                        add = false;
                        result += "channelid" + "=" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                    else
                    {
                        result += "&" + "channelid" + "=" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                }

                return result;
            }
        }

        #region Control



        /// <summary>
        /// Fills application-level URLs once per application. The "cmsadminurl" entry is written
        /// last and serves as the guard, so later requests skip reading the config file.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if (CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, url.LastIndexOf('/') + 1);

                // application.config must contain "adminserver" and "userserver" elements with
                // serverurl, key, vector and nextclienturl attributes. Otherwise the element or
                // attribute lookups below fail.
                System.Xml.XmlDocument xmlDocumentApplicationConfig = ConfigFile.Read(_physicalApplicationPath + "application.config");

                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = xmlDocumentApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = url + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            // hostPart is the URL after "://", such as "h/cms/admin/". The text
                            // before its first "/" is the host, kept together with any port.
                            string hostPart = url.Substring(url.IndexOf("://") + 3);
                            serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = url + _applicationPath + serverUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        HttpContext.Current.Application["adminserverkey"] = xmlDocumentApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDocumentApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    // Written even when the server URL was already cached, so a missing
                    // nextclienturl entry is filled on its own.
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDocumentApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }

                // Same resolution as for the admin server, applied to the "userserver" element.
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverUrl = xmlDocumentApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = url + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPart = url.Substring(url.IndexOf("://") + 3);
                            serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = url + _applicationPath + serverUrl;
                        }

                        HttpContext.Current.Application["userserverurl"] = serverUrl;
                        HttpContext.Current.Application["userserverkey"] = xmlDocumentApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDocumentApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlDocumentApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }

                if (CurrentContext.GetApplication("cmsurl") == null)
                {
                    // cmsurl keeps any value already present. Otherwise it becomes the page
                    // directory plus the application path.
                    HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
                }

                HttpContext.Current.Application["cmsadminurl"] = url;
            }
            result.Append("\r\n");

            // Keeps the "site" cookie in step with the request. "id" records the current site, and
            // the entry keyed by the site id records its current channel. The cookie is rewritten
            // only when something differs.
            if (QueryStringsiteid != null)
            {

                if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") ||
                    (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) ||
                    (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
                {
                    HttpCookie cookieSite = HttpContext.Current.Request.Cookies["site"];
                    if (cookieSite == null)
                    {
                        cookieSite = new HttpCookie("site");
                    }
                    cookieSite.Path = HttpContext.Current.Request.ApplicationPath;
                    cookieSite.Expires = DateTime.Now.AddDays(100);
                    if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
                    {
                        cookieSite["id"] = QueryStringsiteid;
                    }
                    if (QueryStringchannelid != null)
                    {
                        cookieSite[QueryStringsiteid] = QueryStringchannelid;
                    }
                    // When both channel parameters are present, the underscored one overwrites the
                    // value just set.
                    if (QueryString_channelid != null)
                    {
                        cookieSite[QueryStringsiteid] = QueryString_channelid;
                    }
                    HttpContext.Current.Response.Cookies.Add(cookieSite);
                }
            }
        }

        /// <summary>
        /// Ensures the session holds the admin account. If it is absent, the login cookie is sent
        /// to the admin server for a relogin. Every failure path clears the cookie and redirects
        /// the top window to the login page.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The cookie data is decrypted and re-encrypted with the current time
                        // appended, using the key and vector that Control1 cached. The result is
                        // sent as the "data" parameter of a relogin request, with 10000 as the
                        // request's second argument.
                        string decryptData = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string encryptData = LordaTor.Security.AESEncrypt(decryptData + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);

                        #region 更新管理服务器账户Session
                        string responseText;
                        responseText = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + @"login.ashx?_action=relogin&" + "data" + "=" + encryptData, 10000, System.Text.Encoding.UTF8);
                        if (responseText != "")
                        {
                            // A non-empty reply is read as comma-separated fields: the account id,
                            // then the full name. For example, "42,Admin" stores 42 and "Admin".
                            // Empty fields are dropped before indexing.
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(responseText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"] = responseText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] strAryDomain = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie Cookie = new HttpCookie("adminserveraccount");
                            Cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && strAryDomain.Length > 1 ? "." + strAryDomain[strAryDomain.Length - 2] + "." + strAryDomain[strAryDomain.Length - 1] : "";
                            Cookie.Path = "/";
                            Cookie.Expires = DateTime.Now.AddDays(1);
                            Cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(Cookie);

                            // Sends the whole frame set to the admin server login, with backurl
                            // pointing back to this admin area's index.html.
                            HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Any exception from decryption, the request or parsing the reply takes
                        // the same path as an empty reply: the cookie is replaced and the browser
                        // goes to login.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] strAryDomain = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie Cookie = new HttpCookie("adminserveraccount");
                        Cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && strAryDomain.Length > 1 ? "." + strAryDomain[strAryDomain.Length - 2] + "." + strAryDomain[strAryDomain.Length - 1] : "";
                        Cookie.Path = "/";
                        Cookie.Expires = DateTime.Now.AddDays(1);
                        Cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(Cookie);

                        HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();
                    }
                    #endregion
                }
                else
                {
                    // No session and no login cookie: go straight to the login page.
                    HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    HttpContext.Current.Response.End();
                }
            }
        }

        /// <summary>
        /// Runs the business-layer operation named by _action. Its success flag and message stay in
        /// _actionResult and _message for Load and DataRow1 to display.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("");
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    default:
                        break;
                    case "addchannel":
                        // addchannel passes ten empty strings after the three flags, so a new
                        // channel starts with no template paths.
                        _actionResult = LordaTor.CMS.BLL.Action.AddChannel(ref _message, int.Parse(QueryStringsiteid), int.Parse(Formparentid[0]), Text.Join(Formfullname, ","), byte.Parse(Formtype[0]), Text.Join(Formrootpath, ","), Text.Join(Formurl, ","), Text.Join(Formwapurl, ","), Text.Join(Formsummary, ","), Text.Join(Formimageurl, ","), Text.Join(Formtags, ","), Text.Join(Formseotitle, ","), Text.Join(Formseokeywords, ","), Text.Join(Formseodescription, ","), Text.Join(Formisopened, ",") != null, Text.Join(Formischeck, ",") != null, Text.Join(Formisshowcomment, ",") != null, "", "", "", "", "", "", "", "", "", "");
                        break;
                    case "updatechannel":
                        // Edits the channel's basic properties. Unlike addchannel, it also passes
                        // the physical path and the channel id.
                        _actionResult = LordaTor.CMS.BLL.Action.UpdateChannel(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), int.Parse(Formparentid[0]), Text.Join(Formfullname, ","), byte.Parse(Formtype[0]), Text.Join(Formrootpath, ","), Text.Join(Formurl, ","), Text.Join(Formwapurl, ","), Text.Join(Formsummary, ","), Text.Join(Formimageurl, ","), Text.Join(Formtags, ","), Text.Join(Formseotitle, ","), Text.Join(Formseokeywords, ","), Text.Join(Formseodescription, ","), Text.Join(Formisopened, ",") != null, Text.Join(Formischeck, ",") != null, Text.Join(Formisshowcomment, ",") != null);
                        break;
                    case "updatechanneltemplate":
                        // The action posted by this page's own form. It saves the ten template
                        // paths for the channel.
                        _actionResult = LordaTor.CMS.BLL.Action.UpdateChannel(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), Text.Join(Formindextemplatepath, ","), Text.Join(Formcontenttemplatepath, ","), Text.Join(Formsearchtemplatepath, ","), Text.Join(Formsearchquotetemplatepath, ","), Text.Join(Formsearcharticletemplatepath, ","), Text.Join(Formwapindextemplatepath, ","), Text.Join(Formwapcontenttemplatepath, ","), Text.Join(Formwapsearchtemplatepath, ","), Text.Join(Formwapsearchquotetemplatepath, ","), Text.Join(Formwapsearcharticletemplatepath, ","));
                        break;
                    case "incchanneltopnumber":
                        // This and the next action take only the site and channel ids. They do not
                        // read the form.
                        _actionResult = LordaTor.CMS.BLL.Action.IncChannelTopNumber(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
                        break;
                    case "decchanneltopnumber":
                        _actionResult = LordaTor.CMS.BLL.Action.DecChannelTopNumber(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
                        break;
                    case "deletechannel":
                        // Receives the physical path as well, like updatechannel.
                        _actionResult = LordaTor.CMS.BLL.Action.DeleteChannel(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
                        break;
                }
            }
        }
        #endregion

        #region DataRow

        /// <summary>
        /// Loads the channel being edited and writes the page body. The row's table is released at
        /// the end, so the HtmlEncode helpers work only during this call.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            // When the lookup returns null, nothing is rendered between the body tags.
            _dataRow1 = Utility.GetEditChannel(int.Parse(QueryStringsiteid), int.Parse(QueryStringid));

            if (_dataRow1 != null)
            {

                #region Text
                result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
                #endregion
                result.Append(this.HtmlEncode1());
                #region Text
                // The tab links carry _tab=1 and _tab=3, which Load saves in the cookie. Later
                // visits without _tab then redirect to the same tab.
                result.Append("</h2></td>\r\n<td align=\"right\"><label>显示:</label><a href=\"updatechannel.ashx?_tab=1&siteid=");
                #endregion
                result.Append(QueryStringsiteid);
                #region Text
                result.Append("&id=");
                #endregion
                result.Append(_dataRow1["ID"].ToString());
                #region Text
                result.Append("\" target=\"_self\">基本信息</a>/<b>模板绑定</b>/<a href=\"listpermissions.ashx?_tab=3&siteid=");
                #endregion
                result.Append(QueryStringsiteid);
                #region Text
                result.Append("&channelid=");
                #endregion
                result.Append(_dataRow1["ID"].ToString());
                #region Text
                result.Append("\" target=\"_self\">权限设置</a></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"channel\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
                #endregion
                // Completed by the next text into "..._action=updatechanneltemplate", which
                // Control3 handles when the form is posted.
                result.Append(__actionUrl);
                #region Text
                result.Append("=updatechanneltemplate\" onsubmit=\"\" style=\"float:left\">\r\n<table>\r\n<tr><td>频道首页模板:</td><td><input id=\"indextemplatepath\" name=\"indextemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode2());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("indextemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>\r\n");
                #endregion
                // Only channels whose Type column equals 3 get the content-template row. The WAP
                // content row below uses the same test.
                if (Convert.ToInt32(_dataRow1["Type"]) == 3)
                {
                    #region Text
                    result.Append("<tr><td>内容页模板:</td><td><input id=\"contenttemplatepath\" name=\"contenttemplatepath\" maxlength=\"100\" value=\"");
                    #endregion
                    result.Append(this.HtmlEncode3());
                    #region Text
                    result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                    #endregion
                    result.Append("contenttemplatepath");
                    #region Text
                    result.Append("'))\">选择</button></td></tr>");
                    #endregion
                }
                #region Text
                // The search-template rows are written inside an HTML comment. The browser neither
                // shows them nor submits them, although their values are still encoded into the
                // markup.
                result.Append("\r\n<!--<tr><td>搜索页模板:</td><td><input id=\"searchtemplatepath\" name=\"searchtemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode4());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("searchtemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>-->\r\n<tr><td>引用搜索页模板:</td><td><input id=\"searchquotetemplatepath\" name=\"searchquotetemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode5());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("searchquotetemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>\r\n<tr><td>文章搜索页模板:</td><td><input id=\"searcharticletemplatepath\" name=\"searcharticletemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode6());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("searcharticletemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>\r\n<tr><td>WAP频道首页模板:</td><td><input id=\"wapindextemplatepath\" name=\"wapindextemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode7());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("wapindextemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>\r\n");
                #endregion
                if (Convert.ToInt32(_dataRow1["Type"]) == 3)
                {
                    #region Text
                    result.Append("<tr><td>WAP内容页模板:</td><td><input id=\"wapcontenttemplatepath\" name=\"wapcontenttemplatepath\" maxlength=\"100\" value=\"");
                    #endregion
                    result.Append(this.HtmlEncode8());
                    #region Text
                    result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                    #endregion
                    result.Append("wapcontenttemplatepath");
                    #region Text
                    result.Append("'))\">选择</button></td></tr>");
                    #endregion
                }
                #region Text
                result.Append("\r\n<!--<tr><td>WAP搜索页模板:</td><td><input id=\"wapsearchtemplatepath\" name=\"wapsearchtemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode9());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("wapsearchtemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>-->\r\n<tr><td>WAP引用搜索页模板:</td><td><input id=\"wapsearchquotetemplatepath\" name=\"wapsearchquotetemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode10());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("wapsearchquotetemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>\r\n<tr><td>WAP文章搜索页模板:</td><td><input id=\"wapsearcharticletemplatepath\" name=\"wapsearcharticletemplatepath\" maxlength=\"100\" value=\"");
                #endregion
                result.Append(this.HtmlEncode11());
                #region Text
                result.Append("\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectTemplatePath($('");
                #endregion
                result.Append("wapsearcharticletemplatepath");
                #region Text
                result.Append("'))\">选择</button></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n</table>\r\n</form>\r\n\r\n<div id=\"message\">\r\n");
                #endregion

                // Successful actions with a message show it here, with line breaks converted to
                // <br/>. Failures are shown by Load's dialog script instead.
                if (_actionResult && !string.IsNullOrEmpty(_message))
                {
                    #region Text
                    result.Append("\r\n提示:");
                    result.Append(_message.Replace("\r\n", "<br/>"));
                    result.Append("\r\n");
                    #endregion
                }
                #region Text
                result.Append("\r\n</div>\r\n");
                #endregion
                // Released here and set to null, so Dispose later finds nothing to release.
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }

        #endregion

        /// <summary>
        /// Each HtmlEncode helper reads one column of _dataRow1 as text and HTML-encodes it. Quotes
        /// and angle brackets in stored values then cannot end the attribute or element they are
        /// written into. This one supplies the channel's full name for the heading.
        /// </summary>
        private string HtmlEncode1()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["FullName"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the web index template input.
        /// </summary>
        private string HtmlEncode2()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["IndexTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the content template input, used only for Type 3 channels.
        /// </summary>
        private string HtmlEncode3()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["ContentTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the search template input, which sits inside the commented-out row.
        /// </summary>
        private string HtmlEncode4()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["SearchTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the quote search template input.
        /// </summary>
        private string HtmlEncode5()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["SearchQuoteTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the article search template input.
        /// </summary>
        private string HtmlEncode6()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["SearchArticleTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the WAP index template input.
        /// </summary>
        private string HtmlEncode7()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["WapIndexTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the WAP content template input, used only for Type 3 channels.
        /// </summary>
        private string HtmlEncode8()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["WapContentTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the WAP search template input, which sits inside the commented-out row.
        /// </summary>
        private string HtmlEncode9()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["WapSearchTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the WAP quote search template input.
        /// </summary>
        private string HtmlEncode10()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["WapSearchQuoteTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Value of the WAP article search template input, the last field of the form.
        /// </summary>
        private string HtmlEncode11()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(_dataRow1["WapSearchArticleTemplatePath"].ToString());

            return HttpUtility.HtmlEncode(result.ToString());
        }
    }
}
