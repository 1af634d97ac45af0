/*
 * Renders an admin HTML page listing accounts whose profile update is still pending
 * (IsUpdateProcessed false), five per page. The page has sortable headers, pass and reject links
 * per row, pager links and an optional read-only detail panel for one account. A caller fills the
 * public QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage; each
 * runs Load and returns the shared Result builder. Load calls, in order, the configuration cache,
 * the admin login check, the action dispatcher, the paged list and the detail panel. That order
 * ensures settings exist before they are read and any action is applied before the list is
 * queried. GetBaseUrl and GetUrl rebuild links that keep the current id, sort order and page
 * number.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Web;
using System.Web.SessionState;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.UserServer.BLL;
using Action = LordaTor.UserServer.BLL.Action;

namespace LordaTor.UserServer.Web.admin
{
    #region checkaccountupdate
    /// <summary>
    /// Holds the state of one render. The caller sets the public fields, then calls a Generate
    /// method; the private fields are scratch state shared by the render methods and are
    /// overwritten on each Load. IDisposable is implemented because the paged result and the detail
    /// row hold data tables. They are released right after rendering, or in Dispose if rendering
    /// stops early.
    /// </summary>
    public class checkaccountupdate : IDisposable
    {
        //--------QueryString
        public string QueryString_action;
        /// <summary>
        /// Id of the account shown in the detail panel. When set, it is also carried into every
        /// link built by GetBaseUrl and GetUrl. It is read with int.Parse in several places, which
        /// throws FormatException on text that is not a number.
        /// </summary>
        public string QueryStringid;
        /// <summary>
        /// Target id of a single-row action from the pass or reject links. It is kept apart from
        /// QueryStringid, so acting on one row does not change which account is previewed.
        /// </summary>
        public string QueryString_id;
        /// <summary>
        /// Raw sort expression from the query string. BeginSelectPaging1 URL-decodes it and
        /// replaces it with "ID asc" unless it names one allowed column with an optional direction.
        /// </summary>
        public string QueryStringselectpaging1order;
        /// <summary>
        /// Requested page number as text. A negative value makes BeginSelectPaging1 pick a page
        /// with Random.Next instead.
        /// </summary>
        public string QueryStringselectpaging1pageno;
        //--------Form
        public string[] Formaccountname;
        /// <summary>
        /// Posted form fields arrive as string arrays. Control3 passes each through Text.Join with
        /// a comma before handing it to an Action method.
        /// </summary>
        public string[] Formintroduction;
        public string[] Formqq;//qq
        public string[] Formsex;
        /// <summary>
        /// Values of the checked "id" checkboxes written by both row renderers. The pass and reject
        /// actions use them when the query string has no single _id.
        /// </summary>
        public string[] Formid;//ID
        //--------
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chooses in GetUrl between .ashx query links and flat static file names. Each Generate
        /// method sets it before Load runs.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Base link with every current parameter except _action, ending in "_action". The row
        /// renderers append "=passaccountupdate&amp;_id=" and a row ID directly to it.
        /// </summary>
        private string __actionUrl;
        /// <summary>
        /// Base link without the id parameter, ending in "id". The row renderers append "=" and the
        /// row's ID to make the link that opens the detail panel.
        /// </summary>
        private string _idUrl;
        /// <summary>
        /// Full base link with all current parameters and a trailing '?' or '&amp;'. Control2 trims
        /// it to build the login back link, so Load must set it before Control2 runs.
        /// </summary>
        private string _Url;//checkaccountupdate.ashx?id=1&
        /// <summary>
        /// Pooled connection taken once per instance and used by both BeginSelectPaging1 and
        /// BeginSelectRow1.
        /// </summary>
        private Connection _connectionhailiuserserver;//hailiuserserver
        private DataPaging _selectPaging1;
        /// <summary>
        /// Sort expression after whitelisting and SqlString.FormatOrder, passed into the paging
        /// query.
        /// </summary>
        private string _selectPaging1Order;
        /// <summary>
        /// Lower-cased name of the first sort column. The header renderer compares it with
        /// "accountname", "sex", "qq" and "id" to pick arrows and toggle links.
        /// </summary>
        private string _selectPaging1OrderColumnName = "";
        /// <summary>
        /// True when the sort has no direction or its direction is exactly "asc"; the header arrows
        /// read it.
        /// </summary>
        private bool _selectPaging1OrderIsAsc;
        /// <summary>
        /// Index into the current page's rows. It is shared by the loop in SelectPaging1 and both
        /// row renderers, which read the row at this index rather than taking it as an argument.
        /// </summary>
        private int _selectPaging1Rows1RowIndex;
        /// <summary>
        /// Set once a date branch in SelectPaging1Rows1Row1 has written output, so the later
        /// branches are skipped; _choose2IsBreak does the same for the striped row.
        /// </summary>
        private bool _choose1IsBreak;
        /// <summary>
        /// Scratch values holding the converted CreateDate while one date branch formats it.
        /// </summary>
        private LordaTor.DateTime _dateFormat1;
        private LordaTor.DateTime _dateFormat2;
        private LordaTor.DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private LordaTor.DateTime _dateFormat4;
        private LordaTor.DateTime _dateFormat5;
        private LordaTor.DateTime _dateFormat6;
        /// <summary>
        /// First and last page numbers of the numeric pager window, computed in
        /// SelectPaging1PagingNo1.
        /// </summary>
        private int _selectPaging1PagingNo1BeginNo;
        private int _selectPaging1PagingNo1EndNo;
        /// <summary>
        /// Loop counters for the page links to the left and right of the current page.
        /// </summary>
        private int _selectPaging1PagingNo1PL1No;
        private int _selectPaging1PagingNo1PR1No;
        private DataRow _selectRow1;
        /// <summary>
        /// Outcome of the action run by Control3. Load combines it with _message to show inline
        /// text on success or a script dialog on failure.
        /// </summary>
        private bool _actionResult;
        /// <summary>
        /// Text reported by the Action methods through their ref parameter; it stays null when no
        /// action ran.
        /// </summary>
        private string _message;
        //--------
        public StringBuilder Result = new StringBuilder(7983);
        //--------
        public checkaccountupdate(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
            // The connection is taken in the constructor, so it exists before Load runs any query.
            _connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
        }
        ~checkaccountupdate()
        {
            // The finalizer path goes through the same cleanup as Dispose.
            Dispose(false);
        }
        /// <summary>
        /// Releases whatever the renderers have not already released. Each renderer disposes and
        /// nulls its own field after writing, so after a normal run both fields are null here and
        /// nothing happens. For the detail row, its owning DataTable is disposed because a DataRow
        /// has no Dispose of its own.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            //DataPaging
            if (_selectPaging1 != null)
            {
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            //DataRow
            if (_selectRow1 != null)
            {
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        //--------
        public StringBuilder GenerateActivePage()
        {
            // Dynamic mode makes GetUrl produce .ashx query links.
            _isStaticMode = false;
            Load();
            return Result;
        }
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;
            // Load runs before the file name is built, so both come from the same query-string
            // fields.
            Load();
            // In static mode with QueryStringid "7" and no sort or page, the name is
            // "checkaccountupdateid7" followed by the extension.
            fileName = GetUrl(null, null);
            return Result;
        }
        private void Load()
        {
            // The three base links must exist before Control2, which uses _Url for its back link,
            // and before the row renderers, which use _idUrl and __actionUrl. With id "7" and page
            // "2", _idUrl is the directory path plus
            // "checkaccountupdate.ashx?selectpaging1pageno=2&id".
            _Url = GetBaseUrl(null);
            _idUrl = GetBaseUrl("id") + "id";
            __actionUrl = GetBaseUrl("_action") + "_action";
            // Control1 caches settings that Control2 reads. Control2 may redirect a request
            // without an admin session to the login page before Control3 runs any action. Control3
            // runs before SelectPaging1 so the list reflects the action's result.
            StringBuilder result = Result;
            // Empties output left by an earlier Generate call on this instance.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            //Control1
            Control1(result);
            result.Append("\r\n");
            //Control2
            Control2(result);
            result.Append("\r\n");
            //Control3
            Control3(result);
            // Static page head and tab bar; the third tab, this page, carries the focus class.
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>用户个人简介更新审核</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n</head>\r\n<body>\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"listaccount.ashx\" target=\"_self\">用户账号</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkaccount.ashx\" target=\"_self\">新用户注册审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"checkaccountupdate.ashx\" target=\"_self\">用户个人资料修改审核</a></li>\r\n</ul>\r\n</div>\r\n\r\n");
            //SelectPaging1
            SelectPaging1(result);
            result.Append("\r\n\r\n");
            //SelectRow1
            if (QueryStringid != null)
            {
                // The detail panel is attempted only when an id is in the query string. SelectRow1
                // writes nothing if that account has no pending update.
                result.Append("\r\n");
                SelectRow1(result);
                result.Append("\r\n");
            }
            result.Append("\r\n\r\n<div id=\"message\">\r\n");
            // A successful action with a message writes it inside the message div. A failed action
            // with a message is written after the closing html tag as a ShowMessageDialog script
            // call. With no message, neither is written.
            if (_actionResult == true && !string.IsNullOrEmpty(_message))
            {
                result.Append("\r\n提示:");
                result.Append(_message);
                result.Append("\r\n");
            }
            result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
            if (_actionResult == false && !string.IsNullOrEmpty(_message))
            {
                result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
                result.Append(_message);
                result.Append("\");</script>\r\n");
            }
        }
        //--------action
        private string GetBaseUrl(string key)
        {
            // Builds the current link minus the parameter named by key, so the caller can append
            // that parameter with a new value. Each other parameter that has a value is added,
            // joined by '&'. Only the sort expression is URL-encoded; id and page number are added
            // as they stand. With no parameters the result ends in '?'.
            string url = _directoryPath + "checkaccountupdate.ashx?";
            bool beginUrl = true;
            if (key != "id" && !string.IsNullOrEmpty(QueryStringid))
            {
                beginUrl = false;
                url += "id=" + QueryStringid;
            }
            if (key != "selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                if (beginUrl == true)
                {
                    beginUrl = false;
                    url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
                else
                {
                    url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
            }
            if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
            {
                if (beginUrl == true)
                {
                    beginUrl = false;
                    url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
                else
                {
                    url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
            }
            // A trailing '&' lets the caller's parameter name start a new pair directly.
            if (beginUrl == false)
            {
                url += "&";
            }
            return url;
        }
        private string GetUrl(string key, string value)
        {
            // Builds a link relative to this page that keeps the current parameters but uses value
            // for the one named by key. Unlike GetBaseUrl, it has no _directoryPath prefix and no
            // trailing separator.
            string url;
            // In static mode, names and values are run together without separators. With id "7",
            // key "selectpaging1pageno" and value "3", the result is
            // "checkaccountupdateid7selectpaging1pageno3" plus the extension.
            if (_isStaticMode == true)
            {
                url = "checkaccountupdate";
                if (key == "id")
                {
                    url += "id" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringid))
                {
                    url += "id" + QueryStringid;
                }
                if (key == "selectpaging1order")
                {
                    url += "selectpaging1order" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
                {
                    url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
                if (key == "selectpaging1pageno")
                {
                    url += "selectpaging1pageno" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
                {
                    url += "selectpaging1pageno" + QueryStringselectpaging1pageno;
                }
                // The extension always comes last, after whichever parameters were written.
                url += _generateFileExtension;
                return url;
            }
            // In dynamic mode the same inputs give
            // "checkaccountupdate.ashx?id=7&selectpaging1pageno=3". The beginUrl flag decides
            // whether a pair needs a leading '&'.
            url = "checkaccountupdate.ashx?";
            bool beginUrl = true;
            if (key == "id")
            {
                beginUrl = false;
                url += "id=" + value;
            }
            else if (!string.IsNullOrEmpty(QueryStringid))
            {
                beginUrl = false;
                url += "id=" + QueryStringid;
            }
            if (key == "selectpaging1order")
            {
                if (beginUrl == true)
                {
                    beginUrl = false;
                    url += "selectpaging1order=" + HttpUtility.UrlEncode(value);
                }
                else
                {
                    url += "&selectpaging1order=" + HttpUtility.UrlEncode(value);
                }
            }
            else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                if (beginUrl == true)
                {
                    beginUrl = false;
                    url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
                else
                {
                    url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
            }
            if (key == "selectpaging1pageno")
            {
                if (beginUrl == true)
                {
                    beginUrl = false;
                    url += "selectpaging1pageno=" + value;
                }
                else
                {
                    url += "&selectpaging1pageno=" + value;
                }
            }
            else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
            {
                if (beginUrl == true)
                {
                    beginUrl = false;
                    url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
                else
                {
                    url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
            }
            return url;
        }
        private void Control1(StringBuilder result)
        {
            // The configuration block runs only while userserverfirstclienturl is missing from
            // Application state, so application.config is normally read once per application.
            // Every value stored below lives in Application state and is shared by all requests. A
            // missing element or attribute makes the chained lookups throw.
            if (CurrentContext.GetApplication("userserverfirstclienturl") == null)
            {
                //url
                string currentUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                // currentUrl becomes the request's absolute URL with the query string dropped and
                // cut after the last '/', which is this page's folder. Appending "../" then points
                // one level up.
                if (currentUrl.IndexOf('?') > -1)
                {
                    currentUrl = currentUrl.Substring(0, currentUrl.IndexOf('?'));
                }
                currentUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/') + 1);
                //application.config
                XmlDocument applicationXml = IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
                //adminserver
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        // Resolves the serverurl setting. Empty means the parent of this page's
                        // folder. A value starting with '/' is a path on the current scheme and
                        // host. A value without "://" is relative to the parent folder. Anything
                        // else is used as an absolute URL.
                        string url = applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (url == "")
                        {
                            url = currentUrl + "../";
                        }
                        else if (url[0] == '/')
                        {
                            string hostUrl = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                            url = currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + hostUrl.Substring(0, hostUrl.IndexOf('/')) + url;
                        }
                        else if (url.IndexOf("://") < 0)
                        {
                            url = currentUrl + "../" + url;
                        }
                        // The admin key and vector are stored only together with the first
                        // resolved server URL. Control2 reads them to decrypt and re-encrypt the
                        // admin cookie.
                        HttpContext.Current.Application["adminserverurl"] = url;
                        HttpContext.Current.Application["adminserverkey"] = applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    // The next-client URL is stored whenever it is missing, even if the server URL
                    // was already cached.
                    HttpContext.Current.Application["adminservernextclienturl"] = applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                //userserver
                if (CurrentContext.GetApplication("userserverurl") == null)
                {
                    // The user server URL is always derived from this page's location: the parent
                    // of the admin folder, as used in the login back link.
                    HttpContext.Current.Application["userserverurl"] = currentUrl + "../";
                    HttpContext.Current.Application["userserverkey"] = applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["userservervector"] = applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }
                // Setting userserverfirstclienturl closes the gate checked at the top, so this
                // block does not run again while the value stays in Application state.
                HttpContext.Current.Application["userserverfirstclienturl"] = applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;
                HttpContext.Current.Application["userserveraccountkey"] = applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
                HttpContext.Current.Application["userserveraccountvector"] = applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;
                // bool.Parse accepts only "true" or "false" in any letter case and throws on any
                // other text.
                HttpContext.Current.Application["userserverischeckaccountregister"] = bool.Parse(applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
                HttpContext.Current.Application["userserverischeckaccountupdate"] = bool.Parse(applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
                HttpContext.Current.Application["userserverenableuploadphoto"] = bool.Parse(applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
            }
        }
        private void Control2(StringBuilder result)
        {
            // A request with an admin account id in its session passes through untouched;
            // otherwise the admin cookie decides.
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                // Without the cookie's data value the request goes straight to the admin login
                // page.
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // Decrypts the cookie with the admin server's AES key and vector. It then
                        // re-encrypts the same data with the current time appended, as the relogin
                        // payload sent to the admin server's login.ashx.
                        string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        string reloginReply = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
                        // A non-empty reply is read as comma-separated, with an integer account id
                        // first; int.Parse throws on anything else, which sends control to the
                        // catch block. The account name is the first non-empty comma field of the
                        // decrypted cookie.
                        if (reloginReply != "")
                        {
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginReply.Split(',')[0]);
                            HttpContext.Current.Session["adminserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // An empty reply means the relogin was not accepted. The cookie is
                            // overwritten with an empty one and the browser is sent to the admin
                            // login page.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie aspCookie = new HttpCookie("adminserveraccount");
                            // For a DNS host with at least two labels, such as a.b.c, the cookie
                            // domain becomes ".b.c", covering sibling hosts. For an IP address or
                            // a single-label host it stays empty, limiting the cookie to the
                            // current host.
                            aspCookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                            aspCookie.Path = "/";
                            aspCookie.Expires = System.DateTime.Now.AddDays(1.0);
                            aspCookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(aspCookie);
                            // Strips the trailing separator from the base link: "...ashx?" becomes
                            // "...ashx" and "...ashx?id=7&" becomes "...ashx?id=7". The login page
                            // gets back a link to this same view.
                            string queryString = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + queryString));
                        }
                    }
                    catch
                    {
                        // Any exception from decryption, the HTTP call or parsing is handled like
                        // a rejected relogin: the cookie is cleared and the browser is redirected.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie aspCookie = new HttpCookie("adminserveraccount");
                        aspCookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                        aspCookie.Path = "/";
                        aspCookie.Expires = System.DateTime.Now.AddDays(1.0);
                        aspCookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(aspCookie);
                        string queryString = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + queryString));
                    }
                }
                else
                {
                    string queryString = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                    // No session and no cookie: the browser goes straight to login, with this
                    // page's current link as backurl.
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + queryString));
                }
            }
        }
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");
            // Dispatches on _action to one Action method, which reports through ref _message. An
            // unknown or missing action does nothing, leaving _actionResult false and _message
            // null. int.Parse on QueryString_id or QueryStringid throws if the needed parameter is
            // absent or not a number.
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "addaccount":
                        // Posted arrays are joined with commas, and the first uploaded file's
                        // stream is passed as the photo.
                        _actionResult = Action.AddAccount(ref _message, _physicalApplicationPath, Text.Join(Formaccountname, ","), CurrentContext.GetApplicationString("userserveraccountkey"), CurrentContext.GetApplicationString("userserveraccountvector"), Text.Join(Formintroduction, ","), HttpContext.Current.Request.Files[0].InputStream, Text.Join(Formqq, ","), Text.Join(Formsex, ","));
                        break;
                    case "updateaccount":
                        // Updating uses QueryStringid, the account shown in the detail panel, not
                        // the _id of a row link.
                        _actionResult = Action.UpdateAccount(ref _message, _physicalApplicationPath, int.Parse(QueryStringid), Text.Join(Formintroduction, ","), HttpContext.Current.Request.Files[0].InputStream, Text.Join(Formqq, ","), Text.Join(Formsex, ","));
                        break;
                    case "openaccount":
                        _actionResult = Action.OpenAccount(ref _message, int.Parse(QueryString_id));
                        break;
                    case "closeaccount":
                        _actionResult = Action.CloseAccount(ref _message, int.Parse(QueryString_id));
                        break;
                    // Single-row links carry _id. Without it, the checked ids posted as Formid are
                    // used, so the same case serves both a row link and a bulk form post.
                    case "passaccount":
                        if (QueryString_id != null)
                        {
                            _actionResult = Action.PassAccount(ref _message, int.Parse(QueryString_id));
                            break;
                        }
                        _actionResult = Action.PassAccount(ref _message, LordaTor.Convert.ToInt(Formid));
                        break;
                    case "unpassaccount":
                        if (QueryString_id != null)
                        {
                            _actionResult = Action.UnPassAccount(ref _message, int.Parse(QueryString_id));
                            break;
                        }
                        _actionResult = Action.UnPassAccount(ref _message, LordaTor.Convert.ToInt(Formid));
                        break;
                    // This case and unpassaccountupdate are the two actions the rows of this page
                    // link to.
                    case "passaccountupdate":
                        if (QueryString_id != null)
                        {
                            _actionResult = Action.PassAccountUpdate(ref _message, _physicalApplicationPath, int.Parse(QueryString_id));
                            break;
                        }
                        _actionResult = Action.PassAccountUpdate(ref _message, _physicalApplicationPath, LordaTor.Convert.ToInt(Formid));
                        break;
                    case "unpassaccountupdate":
                        if (QueryString_id != null)
                        {
                            _actionResult = Action.UnPassAccountUpdate(ref _message, int.Parse(QueryString_id));
                            break;
                        }
                        _actionResult = Action.UnPassAccountUpdate(ref _message, LordaTor.Convert.ToInt(Formid));
                        break;
                    case "resetaccountpassword":
                        // Password reset uses the account key and vector cached by Control1.
                        _actionResult = Action.ResetAccountPassword(ref _message, int.Parse(QueryString_id), CurrentContext.GetApplicationString("userserveraccountkey"), CurrentContext.GetApplicationString("userserveraccountvector"));
                        break;
                    case "deleteaccount":
                        _actionResult = Action.DeleteAccount(ref _message, _physicalApplicationPath, int.Parse(QueryString_id));
                        break;
                    case "deleteaccountphoto":
                        // Photo deletion targets the previewed account from QueryStringid.
                        _actionResult = Action.DeleteAccountPhoto(ref _message, _physicalApplicationPath, int.Parse(QueryStringid));
                        break;
                }
            }
        }
        //--------SelectPaging1
        private void SelectPaging1(StringBuilder result)
        {
            // When the paging query returns data, writes the header, the rows two at a time and
            // the pager, then releases the page data.
            if (BeginSelectPaging1() == true)
            {
                result.Append("\r\n<div class=\"datagrid\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"10\"></th>\r\n<th>");
                // Each sortable header has three exclusive cases. Sorted ascending by this column
                // shows ▲ and links to descending. Sorted descending shows ▼ and links to the bare
                // column name, which BeginSelectPaging1 treats as ascending. Any other sort links
                // to ascending.
                if (_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc == true)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "AccountName desc"));
                    result.Append("\">账号▲</a>");
                }
                if (_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc == false)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "AccountName"));
                    result.Append("\">账号▼</a>");
                }
                if (_selectPaging1OrderColumnName != "accountname")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "AccountName asc"));
                    result.Append("\">账号</a>");
                }
                result.Append("</th>\r\n<th width=\"40\">");
                if (_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc == true)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "Sex desc"));
                    result.Append("\">性别▲</a>");
                }
                if (_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc == false)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "Sex"));
                    result.Append("\">性别▼</a>");
                }
                if (_selectPaging1OrderColumnName != "sex")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "Sex asc"));
                    result.Append("\">性别</a>");
                }
                result.Append("</th>\r\n<th width=\"80\">");
                if (_selectPaging1OrderColumnName == "qq" && _selectPaging1OrderIsAsc == true)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "QQ desc"));
                    result.Append("\">QQ▲</a>");
                }
                if (_selectPaging1OrderColumnName == "qq" && _selectPaging1OrderIsAsc == false)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "QQ"));
                    result.Append("\">QQ▼</a>");
                }
                if (_selectPaging1OrderColumnName != "qq")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "QQ asc"));
                    result.Append("\">QQ</a>");
                }
                result.Append("</th>\r\n<th width=\"70\">");
                // The registration-time header sorts by ID, not by CreateDate.
                if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc == true)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "ID desc"));
                    result.Append("\">注册时间▲</a>");
                }
                if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc == false)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "ID"));
                    result.Append("\">注册时间▼</a>");
                }
                if (_selectPaging1OrderColumnName != "id")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order", "ID asc"));
                    result.Append("\">注册时间</a>");
                }
                result.Append("</th>\r\n<th width=\"100\">审核</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                // Each pass writes two rows, a plain one and a striped one: Row1 at the index,
                // then the index is advanced again for Row2. With five rows, the passes cover 0
                // and 1, 2 and 3, then 4 alone, since Row2 is skipped when the index reaches the
                // row count.
                _selectPaging1Rows1RowIndex = 0;
                for (; _selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex; _selectPaging1Rows1RowIndex++)
                {
                    result.Append("\r\n");
                    SelectPaging1Rows1Row1(result);
                    _selectPaging1Rows1RowIndex++;
                    result.Append("\r\n");
                    if (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
                    {
                        SelectPaging1Rows1Row2(result);
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n<tbody>\r\n</table>\r\n");
                // The pager reads PageNo and PageCount from _selectPaging1, so it must run before
                // the page data is disposed below.
                SelectPaging1PagingNo1(result);
                result.Append("\r\n</div>\r\n");
                result.Append("\r\n");
                // Releasing here means Dispose finds nothing to do after a normal render.
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            else
            {
                // Written when conn.SelectPaging returns null; the text says there are no profile
                // updates awaiting review yet.
                result.Append("<p class=\"tip\">暂时还没有待审核的用户个人简介更新</p>");
            }
        }
        private bool BeginSelectPaging1()
        {
            // Builds and runs the count and paging queries for pending updates and leaves the page
            // data in _selectPaging1. It returns false when SelectPaging returns null.
            Connection conn = _connectionhailiuserserver;
            string sqlContext_Table = "Account";
            string sqlContext_Columns = "AccountName,Sex,QQ,ID,createdate";
            // FieldValue.Bool formats false for the connection's database type, so the filter
            // keeps only unprocessed updates.
            string sqlContext_Where = "IsUpdateProcessed=" + FieldValue.Bool(conn.Type, false);
            //_selectPaging1Order
            _selectPaging1Order = "ID asc";
            if (QueryStringselectpaging1order != null)
            {
                _selectPaging1Order = QueryStringselectpaging1order;
                _selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
                // Only one of the four listed columns, optionally followed by asc or desc, is
                // allowed; letter case is ignored. "QQ desc" is kept, while "QQ,ID" or any extra
                // words fall back to "ID asc".
                if (!Regex.IsMatch(_selectPaging1Order, "^(AccountName|Sex|QQ|ID)( (asc|desc))?$", RegexOptions.IgnoreCase))
                {
                    _selectPaging1Order = "ID asc";
                }
            }
            if (!string.IsNullOrEmpty(_selectPaging1Order))
            {
                // Takes the first comma part and splits it on spaces. "QQ desc" gives column "qq"
                // and descending; "Sex" alone gives column "sex" and ascending.
                string[] order = _selectPaging1Order.Split(new char[] { ',' }, StringSplitOptions.None)[0].Split(new char[] { ' ' }, StringSplitOptions.None);
                _selectPaging1OrderColumnName = order[0].ToLower();
                _selectPaging1OrderIsAsc = order.Length == 1 || order[1] == "asc";
            }
            // The checked expression is rewritten by SqlString.FormatOrder for the connection's
            // database type before it enters the query.
            _selectPaging1Order = SqlString.FormatOrder(conn.Type, _selectPaging1Order);
            //Else
            bool isShowDistinctRow = false;
            // Five rows per page. The page number defaults to 1 and is otherwise parsed with
            // int.Parse, which throws on non-numeric text.
            int pageSize = 5;
            int pageNo = 1;
            if (QueryStringselectpaging1pageno != null)
            {
                pageNo = int.Parse(QueryStringselectpaging1pageno);
            }
            string sqlSelectRowsCount = SqlString.SelectValue(conn.Type, sqlContext_Table, "count(ID)", sqlContext_Where, "", "");
            int rowsCount = conn.SelectInt(sqlSelectRowsCount);
            // A negative page number picks a page by chance. For 12 pending rows, pageCount is 12
            // / 5 = 2 plus 1 for the remainder, so 3, and Random.Next gets bounds 1 and 4. With
            // one page or none, page 1 is used.
            if (pageNo < 0)
            {
                int pageCount = rowsCount / pageSize;
                if (rowsCount % pageSize > 0)
                {
                    pageCount++;
                }
                if (pageCount > 1)
                {
                    pageNo = Random.Next(1, pageCount + 1);
                }
                else
                {
                    pageNo = 1;
                }
            }
            string distinctColumn = "ID";
            // The row count from the first query goes into both building and running the paging
            // query, so counting must come first.
            string sqlSelectPaging = SqlString.SelectPaging(conn.Type, sqlContext_Table, sqlContext_Columns, sqlContext_Where, _selectPaging1Order, isShowDistinctRow, pageSize, pageNo, rowsCount, distinctColumn);
            _selectPaging1 = conn.SelectPaging(sqlSelectPaging, rowsCount, pageNo, pageSize);
            if (_selectPaging1 == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes one plain table row for the row at _selectPaging1Rows1RowIndex.
        /// SelectPaging1Rows1Row2 writes the same cells with the stripe class, so any change to the
        /// cells must be made in both.
        /// </summary>
        private void SelectPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<tr>\r\n<td>");
            // A green marker flags the row whose ID equals the previewed QueryStringid.
            if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"])) { result.Append("<font color=\"green\">▶</font>"); }
            result.Append("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\"/><a href=\"");
            result.Append(_idUrl);
            result.Append("=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">");
            // Text from the database is HTML-encoded before it is written.
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
            result.Append("</a></td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString()));
            result.Append("</td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["QQ"].ToString()));
            result.Append("</td>\r\n<td>\r\n");
            _choose1IsBreak = false;
            result.Append("\r\n");
            // Picks one date format: HH:MM via GetHour(2) and GetMinute(2) if created today,
            // month-day if created this year, else year-month-day. The "CreateDate" lookup finds
            // the "createdate" column because DataTable column names are matched without regard to
            // case when no exact match exists.
            if (_choose1IsBreak == false && LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
            {
                _choose1IsBreak = true;
                _dateFormat1 = LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat1 != null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (_choose1IsBreak == false && LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
            {
                _choose1IsBreak = true;
                _dateFormat2 = LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat2 != null)
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (_choose1IsBreak == false)
            {
                _dateFormat3 = LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat3 != null)
                {
                    result.Append(_dateFormat3.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            // Each action link calls UrlActionConfirm with a label and a link such as the base
            // link plus "_action=passaccountupdate&_id=15". Control3 then handles it with the
            // single-row branch.
            result.Append("\r\n</td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
            result.Append(__actionUrl);
            result.Append("=passaccountupdate&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append("=unpassaccountupdate&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">不通过</a></td>\r\n</tr>\r\n");
        }
        /// <summary>
        /// Same cells as SelectPaging1Rows1Row1, but the row carries the stripe class and uses the
        /// _choose2IsBreak flag and the second set of date scratch fields.
        /// </summary>
        private void SelectPaging1Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<tr class=\"stripe\">\r\n<td>");
            if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"])) { result.Append("<font color=\"green\">▶</font>"); }
            result.Append("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\"/><a href=\"");
            result.Append(_idUrl);
            result.Append("=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
            result.Append("</a></td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString()));
            result.Append("</td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["QQ"].ToString()));
            result.Append("</td>\r\n<td>\r\n");
            _choose2IsBreak = false;
            result.Append("\r\n");
            // Same three date branches as the plain row: time for today, month-day for this year,
            // full date otherwise.
            if (_choose2IsBreak == false && LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
            {
                _choose2IsBreak = true;
                _dateFormat4 = LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat4 != null)
                {
                    result.Append(_dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (_choose2IsBreak == false && LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
            {
                _choose2IsBreak = true;
                _dateFormat5 = LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat5 != null)
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat5.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (_choose2IsBreak == false)
            {
                _dateFormat6 = LordaTor.Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat6 != null)
                {
                    result.Append(_dateFormat6.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            // The pass and reject links match the plain row's, built from __actionUrl and the
            // row's ID.
            result.Append("\r\n</td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
            result.Append(__actionUrl);
            result.Append("=passaccountupdate&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append("=unpassaccountupdate&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">不通过</a></td>\r\n</tr>\r\n");
        }
        /// <summary>
        /// Computes a window of at most ten page numbers around the current page. With 20 pages and
        /// page 8: 8 &gt; 6 and 12 &lt; 20, so pages 3 to 12. With page 18, the window pins to the
        /// end: 11 to 20. With page 4, it is 1 to 10. With 7 pages in total, it is 1 to 7.
        /// </summary>
        private void SelectPaging1PagingNo1(StringBuilder result)
        {
            if (_selectPaging1.PageCount > 10)
            {
                if (_selectPaging1.PageNo > 6)
                {
                    if (_selectPaging1.PageNo + 4 < _selectPaging1.PageCount)
                    {
                        _selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 5;
                        _selectPaging1PagingNo1EndNo = _selectPaging1PagingNo1BeginNo + 9;
                    }
                    else
                    {
                        _selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
                        _selectPaging1PagingNo1BeginNo = _selectPaging1PagingNo1EndNo - 9;
                    }
                }
                else
                {
                    _selectPaging1PagingNo1BeginNo = 1;
                    _selectPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                _selectPaging1PagingNo1BeginNo = 1;
                _selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
            }
            // Nothing is written for a single page.
            if (_selectPaging1.PageCount > 1)
            {
                result.Append("\r\n<div class=\"pager\">\r\n");
                // First and previous links appear only when there are more than ten pages and the
                // current page is not the first.
                if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno", "1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                _selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
                // Links from the window start up to the page before the current one, then the
                // current page as plain text.
                while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(_selectPaging1PagingNo1PL1No.ToString());
                    result.Append("</a>");
                    _selectPaging1PagingNo1PL1No++;
                }
                result.Append("<span class=\"current\">");
                result.Append(_selectPaging1.PageNo.ToString());
                result.Append("</span>");
                _selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1;
                // Links from the page after the current one to the window end.
                while (_selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(_selectPaging1PagingNo1PR1No.ToString());
                    result.Append("</a>");
                    _selectPaging1PagingNo1PR1No++;
                }
                result.Append("\r\n");
                // Next and last links appear only when there are more than ten pages and the
                // current page is not the last.
                if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
        //--------SelectRow1
        private void SelectRow1(StringBuilder result)
        {
            // Writes a read-only panel for the previewed account, then disposes the row's table at
            // once.
            if (BeginSelectRow1() == true)
            {
                result.Append("\r\n<table style=\"float:left\">\r\n<tr><td>账号:</td><td><input type=\"text\" name=\"accountname\" value=\"");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("\" class=\"textbox\" disabled/></td></tr>\r\n<tr><td>性别:</td><td>");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["Sex"].ToString()));
                result.Append("</td></tr>\r\n");
                // An empty PhotoPath shows the default image. Otherwise the stored path gets a
                // random= query holding the current time, so the browser requests the image again
                // instead of reusing a cached copy.
                if (_selectRow1["PhotoPath"].ToString() == "")
                {
                    result.Append("\r\n<tr><td>头\u3000像:</td><td><img src=\"../images/photo.gif\"/></td></tr>\r\n");
                }
                result.Append("\r\n");
                if (_selectRow1["PhotoPath"].ToString() != "")
                {
                    result.Append("\r\n<tr><td>头\u3000像:</td><td><img src=\"../");
                    result.Append(HttpUtility.HtmlEncode(_selectRow1["PhotoPath"].ToString()));
                    result.Append("?random=");
                    result.Append(System.DateTime.Now.ToString());
                    result.Append("\"/></td></tr>\r\n");
                }
                result.Append("\r\n<tr><td>QQ:</td><td><input type=\"text\" name=\"qq\" value=\"");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["QQ"].ToString()));
                result.Append("\" maxlength=\"12\" class=\"textbox\" disabled/></td></tr>\r\n<tr><td>个人简介:</td><td><textarea name=\"introduction\" disabled>");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
                result.Append("</textarea></td></tr>\r\n</table>\r\n");
                // Disposing and nulling here leaves Dispose nothing to release for the row.
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
        }
        private bool BeginSelectRow1()
        {
            // Fetches the previewed account only while its update is still unprocessed; a null row
            // makes SelectRow1 write nothing.
            Connection conn = _connectionhailiuserserver;
            string sqlContext_Table = "Account";
            string sqlContext_Columns = "accountname,sex,qq,introduction,photopath";
            // QueryStringid is parsed with int.Parse and formatted by FieldValue.Int. If an action
            // earlier in this request changed IsUpdateProcessed for this account, the row is no
            // longer found.
            string sqlContext_Where = "ID=" + FieldValue.Int(conn.Type, int.Parse(QueryStringid)) + " and IsUpdateProcessed=" + FieldValue.Bool(conn.Type, false);
            string sqlContext_Order = "";
            string sqlContext_DistinctColumn = "ID";
            string sqlSelectRow = SqlString.SelectRow(conn.Type, sqlContext_Table, sqlContext_Columns, sqlContext_Where, sqlContext_Order, sqlContext_DistinctColumn);
            _selectRow1 = conn.SelectRow(sqlSelectRow);
            if (_selectRow1 == null)
            {
                return false;
            }
            return true;
        }
    }
    #endregion
}
