/*
 * Builds an admin page that shows a file-server deployment tree, or answers that tree's data
 * requests, by writing text into the shared Result builder. Load runs one fixed sequence. First,
 * Control1 caches server URLs read from application.config in application state and updates the
 * site cookie. Next, Control2 makes sure the session holds an admin account id, either by
 * re-logging in through the admin server or by redirecting to its login. After that, only account
 * id 10001 may continue. With action getchildren or getlocation, Load writes a bracketed list from
 * DataTable1 or DataTable2 and ends the response; otherwise it writes an HTML page whose script
 * builds a dTree menu.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.CMS.BLL;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Holds one request's query values and builds its output in Result. The data tables stay in
    /// fields only while a list is being written, so Dispose can release a table that an exception
    /// left behind.
    /// </summary>
    public class deployservermenu: IDisposable
    {
        
        /// <summary>
        /// Query-string values set from outside before generation; null means the parameter is
        /// absent. siteid and channelid feed links and the site cookie, _channelid also feeds the
        /// cookie, _action picks the data branch in Load, and _parentid and _id are parsed as
        /// integers for the two lists.
        /// </summary>
        public string QueryStringsiteid;
        
        public string QueryStringchannelid;
        
        public string QueryString_channelid;
        
        public string QueryString_action;
        
        public string QueryString_parentid;
        
        public string QueryString_id;
        
        /// <summary>
        /// _applicationPath is appended to the page's directory URL when server URLs are resolved,
        /// _physicalApplicationPath locates application.config, and _directoryPath prefixes the
        /// handler name in GetBaseUrl.
        /// </summary>
        private string _applicationPath;
        
        private string _physicalApplicationPath;
        
        private string _directoryPath;
        
        /// <summary>
        /// Static-mode settings that only GetUrl reads; GenerateStaticPage sets them and
        /// GenerateActivePage clears _isStaticMode.
        /// </summary>
        private bool _isStaticMode;
        
        private bool _hasBaseFileName;
        
        private string _generateBaseFileName;
        
        private string _generateFileExtension;
        
        /// <summary>
        /// Shared output buffer; Load empties it first, so generating again with the same instance
        /// replaces earlier output instead of adding to it.
        /// </summary>
        public StringBuilder Result = new StringBuilder(2351);
        
        private string _Url;
        
        /// <summary>
        /// The current list table and the row cursor that the row writers read; DataTable1 and
        /// DataTable2 fill them and dispose the table when they finish.
        /// </summary>
        private DataTable _dataTable1;
        
        private string _dataTable1Order;
        
        private int _dataTable1Rows1RowIndex;
        
        private DataTable _dataTable2;
        
        private string _dataTable2Order;
        
        private int _dataTable2Rows1RowIndex;
        
        public deployservermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            this._applicationPath = applicationPath;
            this._physicalApplicationPath = physicalApplicationPath;
            this._directoryPath = directoryPath;
        }
        
        /// <summary>
        /// The finalizer releases any table still held if Dispose was never called.
        /// </summary>
        ~deployservermenu()
        {
            this.Dispose(false);
        }
        
        /// <summary>
        /// Releases each table still held and nulls its field, so repeated calls do nothing more.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if ((this._dataTable1 != null))
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
            if ((this._dataTable2 != null))
            {
                this._dataTable2.Dispose();
                this._dataTable2 = null;
            }
        }
        
        /// <summary>
        /// SuppressFinalize keeps the finalizer from running the same cleanup a second time.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Produces the dynamic page; with static mode off, GetUrl builds query-string links
        /// instead of file names.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode  = false;
            this.Load();
            return this.Result;
        }
        
        /// <summary>
        /// Produces static output and returns the file name from GetUrl(null, null). A null
        /// baseFileName falls back to "deployservermenu" with _hasBaseFileName false, which makes
        /// GetUrl glue the query values onto the name; for example siteid "3" with extension
        /// ".html" gives "deployservermenusiteid3.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            this._isStaticMode = true;
            if ((baseFileName != null))
            {
                this._hasBaseFileName = true;
                this._generateBaseFileName = baseFileName;
            }
            else
            {
                this._hasBaseFileName = false;
                this._generateBaseFileName = "deployservermenu";
            }
            this._generateFileExtension = extension;
            this.Load();
            fileName = this.GetUrl(null, null);
            return this.Result;
        }
        
        private void Load()
        {
            this._Url = this.GetBaseUrl(null);
            StringBuilder result = this.Result;
            if ((result.Length > 0))
            {
                result.Remove(0, result.Length);
            }
            // Control1 must run first, because it puts the admin server URL, key and vector into
            // application state, which Control2 reads for re-login and redirects.
            this.Control1(result);
            result.Append("\r\n");
            this.Control2(result);
            result.Append("\r\n");

            // The cast relies on Control2 having either stored an account id in session or ended
            // the response. Any id other than 10001 gets a fixed message and the response ends.
            if ((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001)
            {
                result.Append("\r\n没有权限\r\n");
                HttpContext.Current.Response.End();
                result.Append("\r\n");
            }
            result.Append("\r\n");

            // Data request for a node's children: answers with a bracketed list of node arrays
            // from DataTable1, then ends the response so the HTML page below is not produced.
            if ((this.QueryString_action == "getchildren"))
            {
                result.Append("\r\n[\r\n");
                this.DataTable1(result);
                result.Append("\r\n]\r\n");
                HttpContext.Current.Response.End();
                result.Append("\r\n");
            }
            result.Append("\r\n");

            // Data request for a site's location: answers with a bracketed list of ids from
            // DataTable2, then ends the response.
            if ((this.QueryString_action == "getlocation"))
            {
                result.Append("\r\n[\r\n");
                this.DataTable2(result);
                result.Append("\r\n]\r\n");
                HttpContext.Current.Response.End();
                result.Append("\r\n");
            }
            // With no data action, the full page is emitted: a tree script whose links open in the
            // target named menu2.
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org" +
                        "/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\"" +
                        ">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utili" +
                        "ty.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n</head>\r\n<body>\r\n<div i" +
                        "d=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nmenu = new dTree(\"me" +
                        "nu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"menu2\";\r\n");
            // The last opened site id from the site cookie goes to the tree as openedID only when
            // it parses as an integer, so a malformed or empty value is left out without error.
            if ((WebUtility.CurrentContext.GetCookie("site", "id") != null))
            {
                int openedId;
                if (int.TryParse(WebUtility.CurrentContext.GetCookie("site", "id"), out openedId))
                {
                    result.Append("\r\nmenu.config.openedID=");
                    result.Append(openedId);
                    result.Append(";\r\n");
                }
            }
            // Adds a root node with id 0 and parent -1, shows the tree and asks for the children
            // of node 0.
            result.Append("\r\nmenu.add(0,-1,\"文件服务器部署\",false);\r\nmenu.show();\r\nmenu.getChildre" +
                        "n(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>");
        }
        
        /// <summary>
        /// Builds the handler URL from the current siteid and channelid, skipping the one named by
        /// key and URL-encoding the values. It ends with '&amp;' once anything was added, so a
        /// caller can append one more parameter. Example: directory "/admin/", siteid "3", no
        /// channelid and key null give "/admin/deployservermenu.ashx?siteid=3&amp;"; with no values
        /// the result ends in "ashx?".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string baseUrl = this._directoryPath + "deployservermenu.ashx?";
            bool notAppend = true;
            if (((key != "siteid") 
                        && (this.QueryStringsiteid != null)))
            {
                notAppend = false;
                baseUrl = (baseUrl + ("siteid=" + HttpUtility.UrlEncode(this.QueryStringsiteid)));
            }
            if (((key != "channelid") 
                        && (this.QueryStringchannelid != null)))
            {
                if (notAppend)
                {
                    notAppend = false;
                    baseUrl = (baseUrl + ("channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                }
                else
                {
                    baseUrl = (baseUrl + ("&channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                }
            }
            if ((notAppend == false))
            {
                baseUrl = (baseUrl + "&");
            }
            return baseUrl;
        }
        
        /// <summary>
        /// Forms a link or file name in which the parameter named by key takes value (a null value
        /// drops it), while the other parameter keeps its current query value.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            // In static mode the result is a file path rather than a query string.
            if (this._isStaticMode)
            {
                url = this._generateBaseFileName;
                // With an explicit base name, the parameters never enter the name. With key null,
                // the result is the full file name: for example base "menus/" with ".html" gives
                // "menus/index.html".
                if (this._hasBaseFileName)
                {
                    if ((key == null))
                    {
                        if (((url == "") 
                                    || (url[(url.Length - 1)] == '/')))
                        {
                            url = (url + "index");
                        }
                        url = (url + this._generateFileExtension);
                    }
                    else
                    {
                        // With a key and a null value, the result is the base (plus "index" for a
                        // directory) with no extension. With a value, an empty base becomes ".", a
                        // base ending in '/' stays as is, and any other base gets the extension.
                        if ((value == null))
                        {
                            if (((url == "") 
                                        || (url[(url.Length - 1)] == '/')))
                            {
                                url = (url + "index");
                            }
                        }
                        else
                        {
                            if ((url == ""))
                            {
                                url = ".";
                            }
                            else
                            {
                                if ((url[(url.Length - 1)] != '/'))
                                {
                                    url = (url + this._generateFileExtension);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a base name, parameters are glued onto the name with no '=' or
                    // separator. The keyed parameter uses value; the other uses its query value
                    // only when that value is non-empty.
                    if ((key == "siteid"))
                    {
                        if ((value != null))
                        {
                            url = (url + ("siteid" + HttpUtility.UrlEncode(value)));
                        }
                    }
                    else
                    {
                        if (((this.QueryStringsiteid == null) 
                                    || (this.QueryStringsiteid == "")) == false)
                        {
                            url = (url + ("siteid" + HttpUtility.UrlEncode(this.QueryStringsiteid)));
                        }
                    }
                    if ((key == "channelid"))
                    {
                        if ((value != null))
                        {
                            url = (url + ("channelid" + HttpUtility.UrlEncode(value)));
                        }
                    }
                    else
                    {
                        if (((this.QueryStringchannelid == null) 
                                    || (this.QueryStringchannelid == "")) == false)
                        {
                            url = (url + ("channelid" + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                        }
                    }
                    // The extension is added unless a key was given with a null value.
                    if (((key == null) 
                                || (value != null)))
                    {
                        url = (url + this._generateFileExtension);
                    }
                }
                return url;
            }
            // Active mode returns a query string that starts with '?'. For example siteid "3", key
            // "channelid" and value "7" give "?siteid=3&channelid=7"; notAppend decides whether
            // channelid needs a leading '&', and with nothing to add the result is just "?".
            url = "?";
            bool notAppend = true;
            if ((key == "siteid"))
            {
                if ((value != null))
                {
                    notAppend = false;
                    url = (url + ("siteid=" + HttpUtility.UrlEncode(value)));
                }
            }
            else
            {
                if ((this.QueryStringsiteid != null))
                {
                    notAppend = false;
                    url = (url + ("siteid=" + HttpUtility.UrlEncode(this.QueryStringsiteid)));
                }
            }
            if ((key == "channelid"))
            {
                if ((value != null))
                {
                    if (notAppend)
                    {
                        notAppend = false;
                        url = (url + ("channelid=" + HttpUtility.UrlEncode(value)));
                    }
                    else
                    {
                        url = (url + ("&channelid=" + HttpUtility.UrlEncode(value)));
                    }
                }
            }
            else
            {
                if ((this.QueryStringchannelid != null))
                {
                    if (notAppend)
                    {
                        notAppend = false;
                        url = (url + ("channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                    }
                    else
                    {
                        url = (url + ("&channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                    }
                }
            }
            return url;
        }
        
        private void Control1(StringBuilder result)
        {
            // Runs while "cmsadminurl" is unset: it takes the directory URL of the current request
            // and caches the server URLs, keys and vectors read from application.config.
            // "cmsadminurl" is written last, so if any earlier step throws, the whole block runs
            // again on the next request.
            if ((WebUtility.CurrentContext.GetApplication("cmsadminurl") == null))
            {
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if ((url.IndexOf('?') > 
                            (-1)))
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, (url.LastIndexOf('/') + 1));
                System.Xml.XmlDocument configDocument = ConfigFile.Read((this._physicalApplicationPath + "application.config"));
                // The nextclienturl entry guards the adminserver group; serverurl, key and vector
                // are loaded only if adminserverurl is also unset. Each lookup needs an
                // adminserver element with that attribute in application.config, otherwise it
                // throws.
                if ((WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null))
                {
                    if ((WebUtility.CurrentContext.GetApplication("adminserverurl") == null))
                    {
                        string serverUrl = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = (url + this._applicationPath);
                        }
                        else
                        {
                            if ((serverUrl[0] == '/'))
                            {
                                string host = url.Substring((url.IndexOf("://") + 3));
                                serverUrl = (url.Substring(0, (url.IndexOf("://") + 3)) + (host.Substring(0, host.IndexOf('/')) + serverUrl));
                            }
                            else
                            {
                                if ((serverUrl.IndexOf(":") < 0))
                                {
                                    serverUrl = (url + (this._applicationPath + serverUrl));
                                }
                            }
                        }
                        HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Same resolution and caching, applied to the userserver group.
                if ((WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null))
                {
                    if ((WebUtility.CurrentContext.GetApplication("userserverurl") == null))
                    {
                        string serverUrl = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = (url + this._applicationPath);
                        }
                        else
                        {
                            if ((serverUrl[0] == '/'))
                            {
                                string host = url.Substring((url.IndexOf("://") + 3));
                                serverUrl = (url.Substring(0, (url.IndexOf("://") + 3)) + (host.Substring(0, host.IndexOf('/')) + serverUrl));
                            }
                            else
                            {
                                if ((serverUrl.IndexOf(":") < 0))
                                {
                                    serverUrl = (url + (this._applicationPath + serverUrl));
                                }
                            }
                        }
                        HttpContext.Current.Application["userserverurl"] = serverUrl;
                        HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // An existing cmsurl is kept; cmsadminurl is set to the request's directory URL.
                if ((WebUtility.CurrentContext.GetApplication("cmsurl") == null))
                {
                    HttpContext.Current.Application["cmsurl"] = (url + this._applicationPath);
                }
                HttpContext.Current.Application["cmsadminurl"] = url;
            }
            result.Append("\r\n");
            // Keeps the site cookie in step with the request. The cookie is rewritten when siteid
            // differs from the stored id, or when either channel id differs from the value stored
            // under that site id's key.
            if ((this.QueryStringsiteid != null))
            {
                if (((this.QueryStringsiteid != WebUtility.CurrentContext.GetCookie("site", "id")) 
                            || (((this.QueryStringchannelid != null) 
                                        && (this.QueryStringchannelid != WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid))) 
                                    || ((this.QueryString_channelid != null) 
                                        && (this.QueryString_channelid != WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid))))))
                {
                    HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
                    if ((cookie == null))
                    {
                        cookie = new HttpCookie("site");
                    }
                    // The cookie is scoped to the application path and lasts 100 days. It keeps
                    // the site id under "id" and each site's last channel under a key equal to the
                    // site id.
                    cookie.Path = (HttpContext.Current.Request.ApplicationPath);
                    cookie.Expires = (DateTime.Now.AddDays(100));
                    if ((WebUtility.CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid))
                    {
                        cookie.Values["id"] = this.QueryStringsiteid;
                    }
                    if ((this.QueryStringchannelid != null))
                    {
                        cookie.Values[this.QueryStringsiteid] = this.QueryStringchannelid;
                    }
                    // When both channelid and _channelid are given, _channelid is written last and
                    // wins.
                    if ((this.QueryString_channelid != null))
                    {
                        cookie.Values[this.QueryStringsiteid] = this.QueryString_channelid;
                    }
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
        }
        
        private void Control2(StringBuilder result)
        {
            // Acts only when the session has no account id. If an admin account cookie exists, it
            // tries a silent re-login; if not, it sends the top window to the admin server login
            // page, passing the admin index page as backurl.
            if ((WebUtility.CurrentContext.GetSession("adminserveraccountid") == null))
            {
                if ((WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null))
                {
                    string[] hostLabels = null;
                    try
                    {
                        // The cookie payload is decrypted, re-encrypted with a comma and the
                        // current time appended, and sent to the admin server's relogin action
                        // using the cached key and vector.
                        string plainText = LordaTor.Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), WebUtility.CurrentContext.GetApplicationString("adminserverkey"), WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                        string cipherText = LordaTor.Security.AESEncrypt((plainText + ("," + DateTime.Now.ToString())), WebUtility.CurrentContext.GetApplicationString("adminserverkey"), WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
                        string data;
                        data = Http.Request((WebUtility.CurrentContext.GetApplicationString("adminserverurl") + ("login.ashx?_action=relogin&data=" + cipherText)), 10000, System.Text.Encoding.UTF8);
                        // A non-empty reply is read as comma-separated fields: the account id as
                        // an integer, then the full name. For example "10001,Admin" stores 10001
                        // and "Admin"; a reply that fails to parse takes the catch path.
                        if ((data != ""))
                        {
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"] = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // An empty reply replaces the account cookie with an empty one on path
                            // '/' that expires in a day. For a DNS host the cookie is scoped to
                            // the last two labels ("cms.example.com" gives ".example.com"); an IP
                            // or single-label host gets no domain. The top window is then sent to
                            // login.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            hostLabels = (HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries));
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            cookie.Domain = ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) 
                                        && (hostLabels.Length > 1)) ? (("." + hostLabels[(hostLabels.Length - 2)]) + ("." + hostLabels[(hostLabels.Length - 1)])) : "";
                            cookie.Path = "/";
                            cookie.Expires = (DateTime.Now.AddDays(1));
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            HttpContext.Current.Response.Write((((("<script>top.location=\'" + WebUtility.CurrentContext.GetApplicationString("adminserverurl")) + "login.ashx?backurl=") 
                                            + (HttpUtility.UrlEncode((WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html")) + "\';</script>"))));
                            HttpContext.Current.Response.End();                            
                        }
                    }
                    catch
                    {
                        // A failure while decrypting, requesting or parsing the reply takes the
                        // same clear-and-redirect path as an empty reply.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        hostLabels = (HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries));
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) 
                                    && (hostLabels.Length > 1)) ? (("." + hostLabels[(hostLabels.Length - 2)]) + ("." + hostLabels[(hostLabels.Length - 1)])) : "";
                        cookie.Path = "/";
                        cookie.Expires = (DateTime.Now.AddDays(1));
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        HttpContext.Current.Response.Write((((("<script>top.location=\'" + WebUtility.CurrentContext.GetApplicationString("adminserverurl")) + "login.ashx?backurl=") 
                                        + (HttpUtility.UrlEncode((WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html")) + "\';</script>"))));
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // With no account cookie at all, the top window goes straight to the login
                    // page.
                    HttpContext.Current.Response.Write((((("<script>top.location=\'" + WebUtility.CurrentContext.GetApplicationString("adminserverurl")) + "login.ashx?backurl=") 
                                        + (HttpUtility.UrlEncode((WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html")) + "\';</script>"))));
                    HttpContext.Current.Response.End();
                }
            }
        }
        
        /// <summary>
        /// Writes the child nodes under parentid that are available to the session's account, as
        /// comma-separated script arrays. _parentid must be an integer string, because int.Parse
        /// throws otherwise.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            this._dataTable1Order = "";
            this._dataTable1 = Utility.GetManagerSiteTop((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), int.Parse(this.QueryString_parentid));
            if (((this._dataTable1 != null) 
                        && (this._dataTable1.Rows.Count > 0)))
            {
                result.Append("\r\n");
                // The first row is written without a leading comma and every later row with one.
                // dataToRow1 = index + count - 1 is always capped at the row count, so the inner
                // loop reaches the end and the outer loop runs once. With 3 rows: row 0 goes
                // through Row1, index becomes 1, dataToRow1 = 3, rows 1 and 2 go through Row2, and
                // index 3 ends both loops.
                this._dataTable1Rows1RowIndex = 0;
                while ((this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex))
                {
                    result.Append("\r\n");
                    this.DataTable1Rows1Row1(result);
                    this._dataTable1Rows1RowIndex = (this._dataTable1Rows1RowIndex + 1);
                    result.Append("\r\n");
                    int dataToRow1 = (this._dataTable1Rows1RowIndex + (this._dataTable1.Rows.Count - 1));
                    if ((dataToRow1 > this._dataTable1.Rows.Count))
                    {
                        dataToRow1 = this._dataTable1.Rows.Count;
                    }
                    while ((this._dataTable1Rows1RowIndex < dataToRow1))
                    {
                        this.DataTable1Rows1Row2(result);
                        this._dataTable1Rows1RowIndex = (this._dataTable1Rows1RowIndex + 1);
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n");
            }
            // The table is released as soon as the list is written; Dispose only matters if an
            // exception leaves it set.
            if ((this._dataTable1 != null))
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
        }
        
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            // One node as a script array: id, quoted name, child count, link to the site page, and
            // two icon names. The name is HTML-encoded and script-escaped before it is placed between the single
            // quotes.
            result.Append("[");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append(",\'");
            result.Append(this.HtmlEncode1());
            result.Append("\',");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ChildCount"].ToString());
            result.Append(",\'deployservermenu2.ashx?siteid=");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append("\',\'site.gif\',\'site.gif\']");
        }
        
        /// <summary>
        /// HtmlEncode1 and HtmlEncode2 do the same work on FullName of the row at the shared
        /// cursor: HTML-encode it first, then escape it for a single-quoted script string.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder value = new StringBuilder();
            value.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(value.ToString()));
        }
        
        /// <summary>
        /// Same array as DataTable1Rows1Row1 with a leading comma, used for every row after the
        /// first.
        /// </summary>
        private void DataTable1Rows1Row2(StringBuilder result)
        {
            result.Append(",[");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append(",\'");
            result.Append(this.HtmlEncode2());
            result.Append("\',");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ChildCount"].ToString());
            result.Append(",\'deployservermenu2.ashx?siteid=");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
            result.Append("\',\'site.gif\',\'site.gif\']");
        }
        
        private string HtmlEncode2()
        {
            StringBuilder value = new StringBuilder();
            value.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());
            return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(value.ToString()));
        }
        
        /// <summary>
        /// Writes the ids that GetSitePath returns for _id as a plain comma-separated list in table
        /// order; rows 1, 4 and 9 give "1,4,9" inside the brackets Load adds. _id must parse as an
        /// integer. The row loop works the same way as in DataTable1.
        /// </summary>
        private void DataTable2(StringBuilder result)
        {
            this._dataTable2Order = "";
            this._dataTable2 = Utility.GetSitePath(int.Parse(this.QueryString_id));
            if (((this._dataTable2 != null) 
                        && (this._dataTable2.Rows.Count > 0)))
            {
                result.Append("\r\n");
                this._dataTable2Rows1RowIndex = 0;
                while ((this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex))
                {
                    result.Append("\r\n");
                    this.DataTable2Rows1Row1(result);
                    this._dataTable2Rows1RowIndex = (this._dataTable2Rows1RowIndex + 1);
                    result.Append("\r\n");
                    int dataToRow1 = (this._dataTable2Rows1RowIndex + (this._dataTable2.Rows.Count - 1));
                    if ((dataToRow1 > this._dataTable2.Rows.Count))
                    {
                        dataToRow1 = this._dataTable2.Rows.Count;
                    }
                    while ((this._dataTable2Rows1RowIndex < dataToRow1))
                    {
                        this.DataTable2Rows1Row2(result);
                        this._dataTable2Rows1RowIndex = (this._dataTable2Rows1RowIndex + 1);
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n");
            }
            if ((this._dataTable2 != null))
            {
                this._dataTable2.Dispose();
                this._dataTable2 = null;
            }
        }
        
        /// <summary>
        /// The first id, written without a separator.
        /// </summary>
        private void DataTable2Rows1Row1(StringBuilder result)
        {
            result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
        }
        
        /// <summary>
        /// Each later id, written after a comma.
        /// </summary>
        private void DataTable2Rows1Row2(StringBuilder result)
        {
            result.Append(",");
            result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
        }
    }
}
