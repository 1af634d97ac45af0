/*
 * Renders the image-topic listing page of one board as an XHTML string, either for a live request
 * or as a static file with a generated name. A caller sets QueryStringboardid and
 * QueryStringpageno, then calls GenerateActivePage or GenerateStaticPage. Both run Load, which
 * refills the shared Result buffer. Control1 runs first: it checks that the site is open, caches
 * server URLs in application state, restores the login session from a cookie, validates the board
 * and records the viewer's permissions in instance fields. DataRow5 then writes the page, reading
 * those fields to choose between the topic table and a restriction notice and to shape the
 * sidebar. Each data-loading method disposes what it fetched, and Dispose releases anything a
 * redirect or exception left behind.
 */
namespace LordaTor.TieBa.Web
{
    using System.Data;
    using System.Text;
    using System.Web;
    using LordaTor;
    using LordaTor.NetUtility;
    using LordaTor.WebUtility;
    using LordaTor.DBUtility;
    using LordaTor.IOUtility;
    using LordaTor.TieBa.BLL;
    
    
    /// <summary>
    /// Holds one page render's state in fields rather than locals, so the many small render methods
    /// can share the current board row, row cursors and permission flags without passing them as
    /// arguments.
    /// </summary>
    public class listimagetopic : System.IDisposable
    {
        /// <summary>
        /// Raw boardid query value, which must be set before a generate call. Null or blank sends
        /// the visitor to the tip page. Any other value goes through int.Parse in DataRow2,
        /// DataRow5, the paging queries and DataRow10, so a non-numeric value throws
        /// FormatException.
        /// </summary>
        public string QueryStringboardid;
        /// <summary>
        /// Raw pageno query value. Null makes both paging queries ask for page 1. Any other value
        /// is parsed with int.Parse and is also copied into the links built by GetBaseUrl and
        /// GetUrl.
        /// </summary>
        public string QueryStringpageno;
        /// <summary>
        /// Output buffer shared by every render method. Load empties it at the start of each
        /// generate call, so repeated calls return the same StringBuilder holding only the latest
        /// page. The constructor argument is only its initial capacity; the builder grows as
        /// needed.
        /// </summary>
        public StringBuilder Result = new StringBuilder(0x4651);
        /// <summary>
        /// Folder that Control2 prefixes to "application.config" when it reads server settings, so
        /// it is expected to end with a path separator.
        /// </summary>
        private string _physicalApplicationPath;
        /// <summary>
        /// Prefix put in front of the handler name, but only in GetBaseUrl; GetUrl builds its links
        /// without it.
        /// </summary>
        private string _directoryPath;
        /// <summary>
        /// Set by the generate methods before Load; GetUrl reads it to choose between a file name
        /// and a handler query string.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Current page's handler URL with its query string and a trailing '&amp;' when parameters
        /// exist. Load sets it, and Control4 and Control9 turn it into the URL-encoded backurl.
        /// </summary>
        private string _Url;
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataRow _dataRow3;
        private DataRow _dataRow4;
        private DataRow _dataRow5;
        private DataRow _dataRow6;
        private DataRow _dataRow7;
        private DataRow _dataRow8;
        /// <summary>
        /// Search-box settings that DataRow5 fills in just before calling Control5. Mode selects
        /// the set of radio buttons, type selects the form action and checked radio, keyword
        /// prefills the input, and board id feeds the board-scoped search URL.
        /// </summary>
        private int _control5Mode;
        private int _control5Type;
        private string _control5Keyword;
        private int _control5BoardID;
        private DataRow _dataRow9;
        /// <summary>
        /// Number of advertisements requested by Control6; DataRow5 sets it to 1.
        /// </summary>
        private int _control6Count;
        /// <summary>
        /// Result of the image-topic paging query while DataPaging1 runs. DataPaging1 disposes it
        /// and sets it to null once the table and pager are written.
        /// </summary>
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        /// <summary>
        /// Row cursor shared by DataPaging1, its two row writers and HtmlEncode10/11. Those methods
        /// read the row at this index, so the loop must set it before each call.
        /// </summary>
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Acts as a break flag so that exactly one of the three date formats in
        /// DataPaging1Rows1Row1 is written for a row. _choose2IsBreak does the same in
        /// DataPaging1Rows1Row2.
        /// </summary>
        private bool _choose1IsBreak;
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private DateTime _dateFormat4;
        private DateTime _dateFormat5;
        private DateTime _dateFormat6;
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        /// <summary>
        /// Starts true and is cleared only by DataRow2 when board settings forbid the viewer from
        /// seeing topics. DataRow5 uses it to pick the topic table or the notice.
        /// </summary>
        private bool _isDisplayTopic = true;
        private bool _enableAddTopic = true;
        /// <summary>
        /// Notice text handed to DataPaging2. DataRow5 copies _isDisplayTopicTip into it before
        /// calling Control8.
        /// </summary>
        private string _control8Tip;
        private DataPaging _dataPaging2;
        private string _dataPaging2Order;
        /// <summary>
        /// Copy of the viewer's role flags taken by DataRow5 just before Control10, so the sidebar
        /// methods read the values as they stood after DataRow2 ran.
        /// </summary>
        private bool _control10IsBoardManager;
        private bool _control10IsAppliedBoardManager;
        private bool _control10IsBoardMember;
        private bool _control10IsAppliedBoardMember;
        private bool _control10IsDisplayTopic;
        private DataRow _dataRow10;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        private int _dataTable1Rows1RowIndex;
        private DataTable _dataTable2;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;
        private DataTable _dataTable3;
        private string _dataTable3Order;
        private int _dataTable3Rows1RowIndex;
        private DataRow _dataRow11;
        private bool _isAppliedBoardMember;
        private bool _isBoardMember;
        private bool _isAppliedBoardManager;
        private bool _isBoardManager;
        /// <summary>
        /// Notice chosen by DataRow2 that names the lowest role allowed to view topics. It is shown
        /// only when _isDisplayTopic is false.
        /// </summary>
        private string _isDisplayTopicTip;
        private string _enableAddTopicTip;
        /// <summary>
        /// URL-encoded return address for login, register and account links. Whichever of Control4
        /// or Control9 runs first computes it, and the other reuses it.
        /// </summary>
        private string _backUrl;
        
        /// <summary>
        /// Only stores the two paths. No data is read until a generate method runs Load.
        /// </summary>
        public listimagetopic(string physicalApplicationPath, string directoryPath)
        {
            this._physicalApplicationPath = physicalApplicationPath;
            this._directoryPath = directoryPath;
        }
        
        /// <summary>
        /// Runs the same cleanup as Dispose when the object is collected without being disposed.
        /// </summary>
        ~listimagetopic()
        {
            this.Dispose(false);
        }
        
        /// <summary>
        /// Disposes the tables behind any board rows, paging results and data tables still
        /// referenced. Each render method disposes and nulls its own fields when it finishes
        /// normally, so this only finds objects left over when a redirect, Response.End or
        /// exception cut a method short. The isDisposing flag does not change what is released.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if ((this._dataRow2 != null))
            {
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
            if ((this._dataRow5 != null))
            {
                this._dataRow5.Table.Dispose();
                this._dataRow5 = null;
            }
            if ((this._dataPaging1 != null))
            {
                this._dataPaging1.Dispose();
                this._dataPaging1 = null;
            }
            if ((this._dataPaging2 != null))
            {
                this._dataPaging2.Dispose();
                this._dataPaging2 = null;
            }
            if ((this._dataRow10 != null))
            {
                this._dataRow10.Table.Dispose();
                this._dataRow10 = null;
            }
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
            if ((this._dataTable3 != null))
            {
                this._dataTable3.Dispose();
                this._dataTable3 = null;
            }
        }
        
        /// <summary>
        /// Releases leftover tables and suppresses the finalizer, since the cleanup has already
        /// run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Renders for a live request. Clearing _isStaticMode makes the pager links use
        /// "listimagetopic.ashx?..." query strings.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }
        
        /// <summary>
        /// Renders for saving to disk. The extension is stored before Load because the pager links
        /// built during rendering already use it. fileName is computed afterwards with no override,
        /// so it reflects the current query values. For example, boardid 5, pageno 2 and extension
        /// ".html" give "listimagetopicboardid5pageno2.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            this._isStaticMode = true;
            this._generateFileExtension = extension;
            this.Load();
            fileName = GetUrl(null, null);
            return this.Result;
        }
        
        /// <summary>
        /// Builds the whole page into Result. Control1 must run before DataRow5 because it
        /// redirects on bad input and fills the permission fields that DataRow5 reads.
        /// </summary>
        private void Load()
        {
            // Computed before any rendering, because Control4 near the top of the body needs it to
            // build the backurl.
            this._Url = GetBaseUrl(null);
            StringBuilder result = this.Result;
            // Empties the buffer so that a second generate call on the same instance does not
            // append to the previous page.
            if ((result.Length > 0))
            {
                result.Remove(0, result.Length);
            }
            this.Control1(result);
            result.Append("\r\n");
            this.DataRow5(result);
        }
        
        /// <summary>
        /// Builds the handler URL from the current query values, leaving out the parameter named by
        /// key, and ends it with '&amp;' when at least one parameter was added. This lets a caller
        /// append another "name=value" directly.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = (this._directoryPath + "listimagetopic.ashx?");
            bool isFirst = true;
            // With key null, directory "/", boardid 5 and pageno 2 the result is
            // "/listimagetopic.ashx?boardid=5&pageno=2&". With key "pageno" it is
            // "/listimagetopic.ashx?boardid=5&". With neither value set it stays
            // "/listimagetopic.ashx?".
            if (((key != "boardid") 
                        && (string.IsNullOrEmpty(QueryStringboardid) == false)))
            {
                isFirst = false;
                url = (url + ("boardid=" + QueryStringboardid));
            }
            if (((key != "pageno") 
                        && (string.IsNullOrEmpty(QueryStringpageno) == false)))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url = (url + ("pageno=" + QueryStringpageno));
                }
                else
                {
                    url = (url + ("&pageno=" + QueryStringpageno));
                }
            }
            // The trailing '&' is added only after a parameter, so an empty query keeps a bare
            // '?'. Control4 and Control9 trim both characters off before encoding.
            if ((isFirst == false))
            {
                url = (url + "&");
            }
            return url;
        }
        
        /// <summary>
        /// Returns a link to this page with one parameter replaced by value, keeping the other
        /// current query values. In static mode it returns a file name; otherwise it returns a
        /// relative handler URL.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            // Static names concatenate parameter names and values without separators. For example,
            // boardid 5, key "pageno", value "3" and extension ".html" give
            // "listimagetopicboardid5pageno3.html". With no parameters at all the name is
            // "listimagetopic" plus the extension.
            if (this._isStaticMode)
            {
                url = "listimagetopic";
                if ((key == "boardid"))
                {
                    url = (url + ("boardid" + value));
                }
                else if ((string.IsNullOrEmpty(QueryStringboardid) == false))
                {
                    url = (url + ("boardid" + QueryStringboardid));
                }
                if ((key == "pageno"))
                {
                    url = (url + ("pageno" + value));
                }
                else if ((string.IsNullOrEmpty(QueryStringpageno) == false))
                {
                    url = (url + ("pageno" + QueryStringpageno));
                }
                url = (url + this._generateFileExtension);
                return url;
            }
            // For boardid 5 and key "pageno" with value "3" this gives
            // "listimagetopic.ashx?boardid=5&pageno=3". pageno is joined with '&' only when
            // boardid was already written.
            url = "listimagetopic.ashx?";
            bool isFirst = true;
            if ((key == "boardid"))
            {
                isFirst = false;
                url = (url + ("boardid=" + value));
            }
            else if ((string.IsNullOrEmpty(QueryStringboardid) == false))
            {
                isFirst = false;
                url = (url + ("boardid=" + QueryStringboardid));
            }
            if ((key == "pageno"))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url = (url + ("pageno=" + value));
                }
                else
                {
                    url = (url + ("&pageno=" + value));
                }
            }
            else if ((string.IsNullOrEmpty(QueryStringpageno) == false))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url = (url + ("pageno=" + QueryStringpageno));
                }
                else
                {
                    url = (url + ("&pageno=" + QueryStringpageno));
                }
            }
            return url;
        }
        
        /// <summary>
        /// Runs the request checks in order. Control2 ensures the site is open and server URLs are
        /// cached, Control3 restores the login session, the boardid check follows, and DataRow2
        /// loads the board and works out permissions. Control2 and Control3 run first, so the
        /// site-closed check and the session restore happen even when boardid is missing.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            this.Control2(result);
            result.Append("\r\n");
            this.Control3(result);
            result.Append("\r\n");
            // Null and whitespace-only boardid both redirect to the tip page. Response.Redirect
            // with a single argument ends the response, so on this path DataRow2 and its int.Parse
            // are never reached.
            if ((QueryStringboardid == null))
            {
                HttpContext.Current.Response.Redirect(("tip.ashx?message=" 
                                + HttpUtility.UrlEncode("您访问的地址缺少参数")));
            }
            else if ((QueryStringboardid.Trim() == ""))
            {
                HttpContext.Current.Response.Redirect(("tip.ashx?message=" 
                                + HttpUtility.UrlEncode("您访问的地址缺少参数")));
            }
            result.Append("\r\n");
            this.DataRow2(result);
        }
        
        /// <summary>
        /// Checks that the site is open, then caches the admin, user and advertisement server URLs
        /// in application state on the first request that finds "htiebaurl" missing.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            this.DataRow1(result);
            result.Append("\r\n");
            // "htiebaurl" is written last, at the end of this block. If any lookup below throws,
            // the block runs again on the next request.
            if ((CurrentContext.GetApplication("htiebaurl") == null))
            {
                string baseUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                if ((baseUrl.IndexOf('?') > -1))
                {
                    baseUrl = baseUrl.Substring(0, baseUrl.IndexOf('?'));
                }
                baseUrl = baseUrl.Substring(0, (baseUrl.LastIndexOf('/') + 1));
                // application.config is read from the physical application path each time this
                // caching block runs. A missing file or a missing adminserver, userserver or
                // advertisementserver element makes the lookups below throw.
                System.Xml.XmlDocument config = ConfigFile.Read((this._physicalApplicationPath + "application.config"));
                // nextclienturl is cached separately from serverurl, key and vector. The outer
                // check decides whether it is written, and the inner check skips the other three
                // when serverurl is already cached.
                if ((CurrentContext.GetApplication("adminservernextclienturl") == null))
                {
                    if ((CurrentContext.GetApplication("adminserverurl") == null))
                    {
                        // Resolves the configured serverurl against the request. An empty value
                        // means this application's base URL. A leading '/' means a path on the
                        // same scheme and host. A value without "://" is relative to the base URL.
                        // Anything else is used as written.
                        string adminServerUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if ((adminServerUrl == ""))
                        {
                            adminServerUrl = baseUrl;
                        }
                        else if ((adminServerUrl[0] == '/'))
                        {
                            string host = baseUrl.Substring((baseUrl.IndexOf("://") + 3));
                            adminServerUrl = ((baseUrl.Substring(0, (baseUrl.IndexOf("://") + 3)) 
                                        + (host.Substring(0, host.IndexOf('/')) 
                                        + adminServerUrl)));
                        }
                        else if ((adminServerUrl.IndexOf("://") < 0))
                        {
                            adminServerUrl = (baseUrl + adminServerUrl);
                        }
                        // The key and vector stored beside the URL are later read to AES-decrypt
                        // and AES-encrypt account data for that server.
                        HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
                        HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    // Read straight from config every time this outer branch runs, even when the
                    // URL, key and vector were already cached.
                    HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if ((CurrentContext.GetApplication("userservernextclienturl") == null))
                {
                    if ((CurrentContext.GetApplication("userserverurl") == null))
                    {
                        // Same resolution rules as for the admin server. Control3 uses the key and
                        // vector cached here, and Control4 and Control9 use the URL cached here.
                        string userServerUrl = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if ((userServerUrl == ""))
                        {
                            userServerUrl = baseUrl;
                        }
                        else if ((userServerUrl[0] == '/'))
                        {
                            string host = baseUrl.Substring((baseUrl.IndexOf("://") + 3));
                            userServerUrl = ((baseUrl.Substring(0, (baseUrl.IndexOf("://") + 3)) 
                                        + (host.Substring(0, host.IndexOf('/')) 
                                        + userServerUrl)));
                        }
                        else if ((userServerUrl.IndexOf("://") < 0))
                        {
                            userServerUrl = (baseUrl + userServerUrl);
                        }
                        HttpContext.Current.Application["userserverurl"] = userServerUrl;
                        HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if ((CurrentContext.GetApplication("advertisementserverurl") == null))
                {
                    // Only a URL is cached for the advertisement server; Control6 appends its list
                    // handler to it.
                    string advertisementServerUrl = config.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if ((advertisementServerUrl == ""))
                    {
                        advertisementServerUrl = baseUrl;
                    }
                    else if ((advertisementServerUrl[0] == '/'))
                    {
                        string host = baseUrl.Substring((baseUrl.IndexOf("://") + 3));
                        advertisementServerUrl = ((baseUrl.Substring(0, (baseUrl.IndexOf("://") + 3)) 
                                    + (host.Substring(0, host.IndexOf('/')) 
                                    + advertisementServerUrl)));
                    }
                    else if ((advertisementServerUrl.IndexOf("://") < 0))
                    {
                        advertisementServerUrl = (baseUrl + advertisementServerUrl);
                    }
                    HttpContext.Current.Application["advertisementserverurl"] = advertisementServerUrl;
                }
                // Stored last, so the whole block is skipped only after everything above it has
                // succeeded.
                HttpContext.Current.Application["htiebaurl"] = baseUrl;
            }
        }
        
        /// <summary>
        /// Reads the site settings row. When the site is marked closed, writes the close reason and
        /// ends the response so no page follows. A null settings row leaves the site treated as
        /// open.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            this._dataRow1 = Utility.GetSetting();
            if ((this._dataRow1 != null))
            {
                result.Append("\r\n");
                if ((Convert.ToBool(this._dataRow1["IsOpened"]) == false))
                {
                    result.Append("\r\n<p>\r\n");
                    // The close reason is HTML-encoded before its line breaks are turned into
                    // <br/>, so stored markup is shown as text.
                    result.Append(HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    // Response.End stops the request here, so nothing appended after this point
                    // reaches the visitor.
                    HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }
                result.Append("\r\n");
                this._dataRow1 = null;
            }
        }
        
        /// <summary>
        /// Restores a login from the "userserveraccount" cookie when the session has no account id,
        /// then refreshes the session list of board ids the account may manage.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            // The user server is contacted only once per session: after a successful relogin the
            // session id is set and this branch is skipped.
            if (((CurrentContext.GetSession("userserveraccountid") == null) 
                        && (CurrentContext.GetCookie("userserveraccount", "data") != null)))
            {
                try
                {
                    // Cookie data is AES-decrypted with the user server key and vector cached by
                    // Control2. The plain text is comma-separated, and its first field is used as
                    // the account name.
                    string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
                    // Appends "," and the current local time to the decrypted data and re-encrypts
                    // it with the same key and vector. The result is sent to the user server's
                    // relogin action as the data parameter.
                    string reloginData = Security.AESEncrypt(((accountData + ",") 
                                    + System.DateTime.Now.ToString()), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
                    string response = Http.Request((CurrentContext.GetApplicationString("userserverurl") 
                                    + ("login.ashx?_action=relogin&data=" 
                                    + reloginData)), 10000, Encoding.UTF8);
                    // A non-empty reply is parsed as the numeric account id. A reply that is not
                    // an integer throws and is handled by the catch below.
                    if ((response != ""))
                    {
                        HttpContext.Current.Session["userserveraccountid"] = int.Parse(response);
                        // Example: decrypted data "name,extra" stores "name" as the session
                        // account name. RemoveEmptyEntries drops empty fields, so leading commas
                        // do not produce an empty name.
                        HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[] {
                                    ','}, System.StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // An empty reply replaces the browser cookie with one that carries no
                        // values, scoped to the application path. The stored account data is then
                        // no longer sent.
                        System.Web.HttpCookie cookie = new System.Web.HttpCookie("userserveraccount");
                        cookie.Path = HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                    }
                }
                catch {
                    // Any failure in decryption, the relogin request or the id parse replaces the
                    // cookie the same way, so the page still renders for a guest.
                    System.Web.HttpCookie expiredCookie = new System.Web.HttpCookie("userserveraccount");
                    expiredCookie.Path = HttpContext.Current.Request.ApplicationPath;
                    expiredCookie.Expires = System.DateTime.Now.AddDays(1);
                    expiredCookie.HttpOnly = true;
                    HttpContext.Current.Response.Cookies.Add(expiredCookie);
                }
            }
            result.Append("\r\n");
            // Recomputed on every request for logged-in visitors and cleared for guests. Control4
            // shows the board-management link only when this session value is non-null.
            if ((CurrentContext.GetSession("userserveraccountid") != null))
            {
                int[] manageBoardIds = Utility.GetEnableManageBoardIDs(((int)(CurrentContext.GetSession("userserveraccountid"))));
                HttpContext.Current.Session["enablemanageboardids"] = manageBoardIds;
            }
            else
            {
                HttpContext.Current.Session["enablemanageboardids"] = null;
            }
        }
        
        /// <summary>
        /// Loads the board and applies its status and permission rules. It redirects when the board
        /// is missing, unapproved or closed. Otherwise it sets the role flags and, for
        /// non-managers, clears _isDisplayTopic and _enableAddTopic with a matching notice when the
        /// board settings forbid them.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            // Reached only with a non-blank boardid, because Control1 redirects first. A
            // non-numeric value still throws here.
            this._dataRow2 = Utility.GetBoard(int.Parse(this.QueryStringboardid));
            if ((this._dataRow2 != null))
            {
                result.Append("\r\n");
                result.Append("\r\n");
                // An unapproved board is checked before a closed one. Because the redirect ends
                // the response, a board that is both unapproved and closed gets the unapproved
                // notice.
                if ((Convert.ToBool(this._dataRow2["IsPassed"]) == false))
                {
                    HttpContext.Current.Response.Redirect(("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧正在审核中")));
                }
                if ((Convert.ToBool(this._dataRow2["IsOpened"]) == false))
                {
                    HttpContext.Current.Response.Redirect(("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧已关闭")));
                }
                result.Append("\r\n");
                // Membership and manager lookups run only for logged-in visitors, and guests keep
                // all role flags false. DataRow3 and DataRow4 read _dataRow2, so they must run
                // before the disposal at the end of this method.
                if ((CurrentContext.GetSession("userserveraccountid") != null))
                {
                    result.Append("\r\n");
                    this.DataRow3(result);
                    result.Append("\r\n");
                    this.DataRow4(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                // Approved managers are never restricted. Members are checked against the Member
                // flags, other logged-in users against the User flags, and guests against the
                // Guest flags. Each notice names the lowest role that the flags would still allow.
                if ((this._isBoardManager == false))
                {
                    // A member whose board disallows member viewing or posting gets a notice that
                    // only board managers may do it.
                    if (this._isBoardMember)
                    {
                        if ((Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == false))
                        {
                            this._isDisplayTopic = false;
                            this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
                        }
                        if ((Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == false))
                        {
                            this._enableAddTopic = false;
                            this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
                        }
                    }
                    else if ((CurrentContext.GetSession("userserveraccountid") != null))
                    {
                        // Example: a logged-in non-member on a board with EnableUserViewTopic
                        // false and EnableMemberViewTopic true gets a "members only" notice. If
                        // both are false, the notice says managers only.
                        if ((Convert.ToBool(this._dataRow2["EnableUserViewTopic"]) == false))
                        {
                            this._isDisplayTopic = false;
                            if (Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]))
                            {
                                this._isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
                            }
                            else
                            {
                                this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
                            }
                        }
                        if ((Convert.ToBool(this._dataRow2["EnableUserAddTopic"]) == false))
                        {
                            this._enableAddTopic = false;
                            if (Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]))
                            {
                                this._enableAddTopicTip = "只有本吧的会员才能发表新贴";
                            }
                            else
                            {
                                this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
                            }
                        }
                    }
                    else
                    {
                        // Example: a guest on a board with EnableGuestViewTopic false and
                        // EnableUserViewTopic true is told to log in. If user viewing is also off,
                        // the notice names members when member viewing is on, and managers
                        // otherwise.
                        if ((Convert.ToBool(this._dataRow2["EnableGuestViewTopic"]) == false))
                        {
                            this._isDisplayTopic = false;
                            if (Convert.ToBool(this._dataRow2["EnableUserViewTopic"]))
                            {
                                this._isDisplayTopicTip = "您需要先登录才能浏览其中的内容";
                            }
                            else if (Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]))
                            {
                                this._isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
                            }
                            else
                            {
                                this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
                            }
                        }
                        if ((Convert.ToBool(this._dataRow2["EnableGuestAddTopic"]) == false))
                        {
                            this._enableAddTopic = false;
                            if (Convert.ToBool(this._dataRow2["EnableUserAddTopic"]))
                            {
                                this._enableAddTopicTip = "您需要先登录才能发表新贴";
                            }
                            else if (Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]))
                            {
                                this._enableAddTopicTip = "只有本吧的会员才能发表新贴";
                            }
                            else
                            {
                                this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
                            }
                        }
                    }
                }
                result.Append("\r\n");
                // The board row is released here; DataRow5 and DataRow10 each load the board again
                // for their own output.
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
            else
            {
                result.Append("\r\n");
                // A missing board ends the request with the "does not exist" notice, so DataRow5
                // never runs with a null board for this id.
                HttpContext.Current.Response.Redirect(("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧不存在")));
                result.Append("\r\n");
            }
        }
        
        /// <summary>
        /// Any membership row marks the user as having applied. Only an approved row (IsPassed)
        /// makes them a member, so a pending application gives applied true and member false.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            this._dataRow3 = Utility.GetBoardMember(System.Convert.ToInt32(this._dataRow2["ID"]), ((int)(CurrentContext.GetSession("userserveraccountid"))));
            if ((this._dataRow3 != null))
            {
                result.Append("\r\n");
                this._isAppliedBoardMember = true;
                if (Convert.ToBool(this._dataRow3["IsPassed"]))
                {
                    this._isBoardMember = true;
                }
                result.Append("\r\n");
                this._dataRow3 = null;
            }
        }
        
        /// <summary>
        /// Same rule for managers: any row means applied, and IsPassed means an active manager.
        /// Only the active flag lifts the permission limits in DataRow2.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            this._dataRow4 = Utility.GetBoardManager(System.Convert.ToInt32(this._dataRow2["ID"]), ((int)(CurrentContext.GetSession("userserveraccountid"))));
            if ((this._dataRow4 != null))
            {
                result.Append("\r\n");
                this._isAppliedBoardManager = true;
                if (Convert.ToBool(this._dataRow4["IsPassed"]))
                {
                    this._isBoardManager = true;
                }
                result.Append("\r\n");
                this._dataRow4 = null;
            }
        }
        
        /// <summary>
        /// Writes the complete document. The head comes first, then the user bar, search box,
        /// advertisement and tab bar. The topic list or a notice follows, then the sidebar and the
        /// footer. Nothing is written if the board cannot be reloaded.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            this._dataRow5 = Utility.GetBoard(int.Parse(this.QueryStringboardid));
            if ((this._dataRow5 != null))
            {
                result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>");
                // Title is the encoded board name, a fixed suffix character, then "_" and the site
                // name when a settings row exists. The keywords and description meta tags below
                // use the same pattern.
                result.Append(this.HtmlEncode1());
                result.Append("吧");
                this.DataRow6(result);
                result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
                result.Append(this.HtmlEncode3());
                result.Append("吧");
                this.DataRow7(result);
                result.Append("\"/>\r\n<meta name=\"description\" content=\"");
                result.Append(this.HtmlEncode5());
                result.Append("吧");
                this.DataRow8(result);
                result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/listtopic.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
                this.Control4(result);
                result.Append("\r\n");
                // Configures the search box for this page: mode 2 adds the board-scoped search
                // radio, type 1 makes the board search the form action and the checked radio, and
                // the board name prefills the keyword.
                this._control5BoardID = System.Convert.ToInt32(this._dataRow5["ID"]);
                this._control5Keyword = this._dataRow5["BoardName"].ToString();
                this._control5Mode = 2;
                this._control5Type = 1;
                this.Control5(result);
                result.Append("\r\n");
                // Requests one advertisement for the strip under the search box.
                this._control6Count = 1;
                this.Control6(result);
                // Tab bar linking the board's other listing pages. This page's tab carries the
                // "focus" class, and the board name in the first tab is truncated by Subtext1.
                result.Append("\r\n<div class=\"container\">\r\n<div class=\"containerwrap\">\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"listtopic.ashx?boardid=");
                result.Append(this.QueryStringboardid);
                result.Append("\">");
                result.Append(this.HtmlEncode9());
                result.Append("吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listelitetopic.ashx?boardid=");
                result.Append(this.QueryStringboardid);
                result.Append("\">精品区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listlinktopic.ashx?boardid=");
                result.Append(this.QueryStringboardid);
                result.Append("\">链接区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"listimagetopic.ashx?boardid=");
                result.Append(this.QueryStringboardid);
                result.Append("\">图片区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listmediatopic.ashx?boardid=");
                result.Append(this.QueryStringboardid);
                result.Append("\">音频视频区</a></li>\r\n</ul>\r\n</div>\r\n<div class=\"datagrid\">\r\n");
                // Exactly one of the two branches writes content into the datagrid div, so it is
                // never left without content.
                if (this._isDisplayTopic)
                {
                    this.Control7(result);
                }
                result.Append("\r\n");
                if ((this._isDisplayTopic == false))
                {
                    this._control8Tip = this._isDisplayTopicTip;
                    this.Control8(result);
                }
                result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n");
                // Role flags are copied into the _control10 fields so that the sidebar works from
                // the values DataRow2 settled on.
                this._control10IsAppliedBoardManager = this._isAppliedBoardManager;
                this._control10IsAppliedBoardMember = this._isAppliedBoardMember;
                this._control10IsBoardManager = this._isBoardManager;
                this._control10IsBoardMember = this._isBoardMember;
                this._control10IsDisplayTopic = this._isDisplayTopic;
                this.Control10(result);
                result.Append("\r\n");
                this.Control11(result);
                result.Append("\r\n</body>\r\n</html>\r\n");
                // Releases the board table once the last reader of _dataRow5, the footer step, has
                // finished.
                this._dataRow5.Table.Dispose();
                this._dataRow5 = null;
            }
        }
        
        /// <summary>
        /// Board name for the title, HTML-encoded. HtmlEncode3 and HtmlEncode5 produce the same
        /// value for the keywords and description meta tags.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder value = new StringBuilder(this._dataRow5["BoardName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Loads the settings row again and appends "_" and the encoded site name. When there are
        /// no settings, the title ends after the board name and suffix.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            this._dataRow6 = Utility.GetSetting();
            if ((this._dataRow6 != null))
            {
                result.Append("_");
                result.Append(this.HtmlEncode2());
                this._dataRow6 = null;
            }
        }
        
        /// <summary>
        /// Site name from the settings row loaded by DataRow6. It is valid only while that row is
        /// set, which is just before DataRow6 clears it.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder value = new StringBuilder(this._dataRow6["SiteName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        private string HtmlEncode3()
        {
            StringBuilder value = new StringBuilder(this._dataRow5["BoardName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Same as DataRow6 for the keywords meta tag, with its own settings fetch.
        /// </summary>
        private void DataRow7(StringBuilder result)
        {
            this._dataRow7 = Utility.GetSetting();
            if ((this._dataRow7 != null))
            {
                result.Append("_");
                result.Append(this.HtmlEncode4());
                this._dataRow7 = null;
            }
        }
        
        private string HtmlEncode4()
        {
            StringBuilder value = new StringBuilder(this._dataRow7["SiteName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        private string HtmlEncode5()
        {
            StringBuilder value = new StringBuilder(this._dataRow5["BoardName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Same as DataRow6 for the description meta tag.
        /// </summary>
        private void DataRow8(StringBuilder result)
        {
            this._dataRow8 = Utility.GetSetting();
            if ((this._dataRow8 != null))
            {
                result.Append("_");
                result.Append(this.HtmlEncode6());
                this._dataRow8 = null;
            }
        }
        
        private string HtmlEncode6()
        {
            StringBuilder value = new StringBuilder(this._dataRow8["SiteName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Writes the user bar. Guests get register and login links. Logged-in users get their
        /// account name, personal-page link, optional manage link, password and logout links. Every
        /// link into the user server carries backurl.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            if ((this._backUrl == null))
            {
                this._backUrl = HttpUtility.UrlEncode((CurrentContext.GetApplicationString("htiebaurl") 
                                + this._Url.TrimEnd(new char[] {
                                    '?'}).TrimEnd(new char[] {
                                    '&'})));
            }
            result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
            // The two session checks are separate ifs on the same value, so exactly one of the two
            // link sets is written.
            if ((CurrentContext.GetSession("userserveraccountid") == null))
            {
                result.Append("\r\n<li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("registeraccount.ashx?backurl=");
                result.Append(this._backUrl);
                result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("login.ashx?backurl=");
                result.Append(this._backUrl);
                result.Append("\" target=\"_self\">登录</a></li>\r\n");
            }
            result.Append("\r\n");
            if ((CurrentContext.GetSession("userserveraccountid") != null))
            {
                result.Append("\r\n<li class=\"username\"><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccount.ashx?backurl=");
                result.Append(this._backUrl);
                result.Append("\" target=\"_self\"><strong>");
                result.Append(CurrentContext.GetSessionString("userserveraccountname"));
                result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
                result.Append(CurrentContext.GetSessionString("userserveraccountid"));
                result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
                // The manage link depends only on Control3 having stored a non-null result from
                // GetEnableManageBoardIDs for this account.
                if ((CurrentContext.GetSession("enablemanageboardids") != null))
                {
                    result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
                }
                result.Append("<li class=\"split\">|</li><li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccountpassword.ashx?backurl=");
                result.Append(this._backUrl);
                result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("login.ashx?_action=exit&backurl=");
                result.Append(this._backUrl);
                result.Append("\" target=\"_self\">退出</a></li>\r\n");
            }
            result.Append("\r\n</ul>\r\n</div>");
        }
        
        /// <summary>
        /// Writes the header table with the logo and the search form. The form action comes from
        /// _control5Type, and the radio buttons shown come from _control5Mode.
        /// </summary>
        private void Control5(StringBuilder result)
        {
            result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
            this.DataRow9(result);
            result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"\r\n");
            // Types 1 to 4 map to the board search, personal search, all-reply search and
            // board-scoped reply search handlers. Any other type leaves the action blank apart
            // from whitespace.
            if ((this._control5Type == 1))
            {
                result.Append("searchboard.ashx");
            }
            result.Append("\r\n");
            if ((this._control5Type == 2))
            {
                result.Append("searchi.ashx");
            }
            result.Append("\r\n");
            if ((this._control5Type == 3))
            {
                result.Append("searchallreply.ashx");
            }
            result.Append("\r\n");
            if ((this._control5Type == 4))
            {
                result.Append("searchreply.ashx?boardid=");
                result.Append(this._control5BoardID.ToString());
            }
            result.Append("\r\n\">\r\n<input name=\"keyword\" value=\"");
            result.Append(this.HtmlEncode8());
            result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n");
            // Mode 1 offers three radios and mode 2 adds a fourth for board-scoped reply search.
            // Each radio's onclick rewrites the form action, and the one matching _control5Type
            // gets "checked". Other modes show no radios.
            if ((this._control5Mode == 1))
            {
                result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action=\'searchboard.ashx\';\" ");
                if ((this._control5Type == 1))
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action=\'searchi.ashx\';\" ");
                if ((this._control5Type == 2))
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action=\'searchallreply.ashx\';\" ");
                if ((this._control5Type == 3))
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
            }
            result.Append("\r\n");
            if ((this._control5Mode == 2))
            {
                result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action=\'searchboard.ashx\';\" ");
                if ((this._control5Type == 1))
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action=\'searchi.ashx\';\" ");
                if ((this._control5Type == 2))
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action=\'searchallreply.ashx\';\" ");
                if ((this._control5Type == 3))
                {
                    result.Append("checked");
                }
                // The board-scoped radio embeds the numeric board id directly into the search
                // handler URL.
                result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action=\'searchreply.ashx?boardid=");
                result.Append(this._control5BoardID.ToString());
                result.Append("\';\" ");
                if ((this._control5Type == 4))
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
            }
            result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
        }
        
        /// <summary>
        /// Writes the encoded site name as the logo's alt text, or nothing when there is no
        /// settings row.
        /// </summary>
        private void DataRow9(StringBuilder result)
        {
            this._dataRow9 = Utility.GetSetting();
            if ((this._dataRow9 != null))
            {
                result.Append(this.HtmlEncode7());
                this._dataRow9 = null;
            }
        }
        
        private string HtmlEncode7()
        {
            StringBuilder value = new StringBuilder(this._dataRow9["SiteName"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Encodes the search keyword; on this page it is the board name set by DataRow5.
        /// </summary>
        private string HtmlEncode8()
        {
            StringBuilder value = new StringBuilder(this._control5Keyword);
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Fetches advertisement markup from the advertisement server and inserts it unchanged. A
        /// reply of 30 characters or fewer is dropped.
        /// </summary>
        private void Control6(StringBuilder result)
        {
            try
            {
                result.Append("\r\n");
                string advertisement = Http.Request((CurrentContext.GetApplicationString("advertisementserverurl") 
                                + ("listadvertisement.ashx?type=media&count=" 
                                + this._control6Count)), 1000, Encoding.UTF8);
                if ((advertisement.Length > 30))
                {
                    result.Append(advertisement);
                }
                result.Append("\r\n");
            }
            catch (System.Exception){}
        }
        
        /// <summary>
        /// Truncates the board name with Subtext1 before HTML-encoding, so encoded entities are
        /// never cut in half.
        /// </summary>
        private string HtmlEncode9()
        {
            StringBuilder value = new StringBuilder(this.Subtext1());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Passes the board name to Text.Subtext with 0, 30 and "..." for the short form used in
        /// the tab bar.
        /// </summary>
        private string Subtext1()
        {
            StringBuilder value = new StringBuilder(this._dataRow5["BoardName"].ToString());
            return Text.Subtext(value.ToString(), 0, 30, "...");
        }
        
        /// <summary>
        /// Used only when topics are visible; DataRow5 calls Control8 in the other case.
        /// </summary>
        private void Control7(StringBuilder result)
        {
            this.DataPaging1(result);
        }
        
        /// <summary>
        /// Writes the topic table for the requested page, a footer with the total topic count and
        /// the pager. A null result or a zero row count writes the empty-board notice instead.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            // Missing pageno asks for page 1. The order string on the next line is stored but the
            // query call does not receive it.
            this._dataPaging1 = Utility.GetImageTopicPaging(int.Parse(this.QueryStringboardid), true, 50, ((this.QueryStringpageno == null) ? 1 : int.Parse(this.QueryStringpageno)));
            this._dataPaging1Order = "ID desc";
            if (((this._dataPaging1 != null) 
                        && (this._dataPaging1.RowsCount > 0)))
            {
                result.Append("\r\n<table id=\"thread_list_table\" width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"30\" nowrap=\"nowrap\">点击</th>\r\n<th width=\"30\" nowrap=\"nowrap\">回复</th>\r\n<th>标题</th>\r\n<th width=\"100\">作者</th>\r\n<th width=\"135\">最后回复</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                // Rows are written in pairs, the second with the "thread_alt" class, which stripes
                // the table. With 5 rows the loop writes 0 and 1, then 2 and 3, then row 4 alone,
                // because the inner check stops at the end.
                this._dataPaging1Rows1RowIndex = 0;
                while ((this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex))
                {
                    result.Append("\r\n");
                    this.DataPaging1Rows1Row1(result);
                    this._dataPaging1Rows1RowIndex = (this._dataPaging1Rows1RowIndex + 1);
                    result.Append("\r\n");
                    if ((this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex))
                    {
                        this.DataPaging1Rows1Row2(result);
                        this._dataPaging1Rows1RowIndex = (this._dataPaging1Rows1RowIndex + 1);
                    }
                    result.Append("\r\n");
                }
                // The count shown is RowsCount from the paging result, compared with zero above,
                // not the number of rows on this page.
                result.Append("\r\n</tbody>\r\n</table>\r\n<div class=\"footer\">\r\n共有图片主题数<span class=\"red\">");
                result.Append(this._dataPaging1.RowsCount.ToString());
                result.Append("</span>个\r\n");
                this.DataPaging1PagingNo1(result);
                result.Append("\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("<p class=\"tip\">本吧暂时还没有图片主题</p>");
            }
            // Disposed on both branches, because the paging result exists even when it has no
            // rows.
            if ((this._dataPaging1 != null))
            {
                this._dataPaging1.Dispose();
                this._dataPaging1 = null;
            }
        }
        
        /// <summary>
        /// Writes one table row for the topic at the current cursor: hit and reply counts, a title
        /// link to its replies page, an elite marker, the author and the last-reply time and
        /// author.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<tr>\r\n<td nowrap=\"nowrap\">");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["HitCount"].ToString());
            result.Append("</td>\r\n<td nowrap=\"nowrap\">");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(this.HtmlEncode10());
            result.Append("</a>\r\n");
            if (Convert.ToBool(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["IsElite"]))
            {
                result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
            }
            result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            // A UserID of 0 writes the author name as plain text, a positive UserID links to the
            // user's page, and a negative value writes no author. Names are HTML-encoded in both
            // cases.
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) == 0))
            {
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
            }
            result.Append("\r\n");
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) > 0))
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            // Picks one date format: a last reply today shows hour and minute, one earlier this
            // year shows month-day, and anything older shows year-month-day. Numbers are not
            // zero-padded except as GetHour(2) and GetMinute(2) produce.
            this._choose1IsBreak = false;
            result.Append("\r\n");
            if ((this._choose1IsBreak 
                        || (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) < DateTime.GetToday())))
            {
            }
            else
            {
                this._choose1IsBreak = true;
                this._dateFormat1 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if ((this._dateFormat1 != null))
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append("\r\n");
            // Reached with the flag still false only for replies before today. A reply on or after
            // the year's start date gets month-day and sets the flag, so the year-month-day branch
            // below is skipped.
            if ((this._choose1IsBreak 
                        || (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) < DateTime.GetYearStartDate())))
            {
            }
            else
            {
                this._choose1IsBreak = true;
                this._dateFormat2 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if ((this._dateFormat2 != null))
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if ((this._choose1IsBreak == false))
            {
                this._dateFormat3 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if ((this._dateFormat3 != null))
                {
                    result.Append(_dateFormat3.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n&nbsp;&nbsp;\r\n");
            // The last replier follows the same rule as the author: 0 writes plain text, positive
            // links to the user page, and negative writes nothing.
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0))
            {
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
            }
            result.Append("\r\n");
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0))
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n</tr>\r\n");
        }
        
        /// <summary>
        /// Reads the title of the row at the current cursor, so it must be called while
        /// DataPaging1Rows1Row1 is writing that row.
        /// </summary>
        private string HtmlEncode10()
        {
            StringBuilder value = new StringBuilder(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Same output as DataPaging1Rows1Row1 except for the "thread_alt" row class and extra
        /// whitespace. A change to one row format usually needs the same change here.
        /// </summary>
        private void DataPaging1Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<tr class=\"thread_alt\">\r\n<td nowrap=\"nowrap\">");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["HitCount"].ToString());
            result.Append("</td>\r\n<td nowrap=\"nowrap\">");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(this.HtmlEncode11());
            result.Append("</a>\r\n");
            if (Convert.ToBool(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["IsElite"]))
            {
                result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
            }
            result.Append("\t\t\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) == 0))
            {
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
            }
            result.Append("\r\n");
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) > 0))
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            // Uses its own flag and date fields, but the branch rules are the same as in
            // DataPaging1Rows1Row1.
            this._choose2IsBreak = false;
            result.Append("\r\n");
            if ((this._choose2IsBreak 
                        || (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) < DateTime.GetToday())))
            {
            }
            else
            {
                this._choose2IsBreak = true;
                this._dateFormat4 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if ((this._dateFormat4 != null))
                {
                    result.Append(_dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if ((this._choose2IsBreak 
                        || (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) < DateTime.GetYearStartDate())))
            {
            }
            else
            {
                this._choose2IsBreak = true;
                this._dateFormat5 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if ((this._dateFormat5 != null))
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat5.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if ((this._choose2IsBreak == false))
            {
                this._dateFormat6 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if ((this._dateFormat6 != null))
                {
                    result.Append(_dateFormat6.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n&nbsp;&nbsp;\r\n");
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0))
            {
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
            }
            result.Append("\r\n");
            if ((System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0))
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n</tr>\r\n");
        }
        
        private string HtmlEncode11()
        {
            StringBuilder value = new StringBuilder(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Chooses a window of at most 10 page numbers around the current page, then writes the
        /// pager. First/previous and next/last links appear only when there are more than 10 pages.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            // Examples with 20 pages: page 8 gives 4 to 13, page 17 gives 11 to 20 because 22 is
            // not below 20, and page 3 gives 1 to 10. With 7 pages the window is always 1 to 7.
            if ((this._dataPaging1.PageCount > 10))
            {
                if ((this._dataPaging1.PageNo > 5))
                {
                    if (((this._dataPaging1.PageNo + 5) 
                                < this._dataPaging1.PageCount))
                    {
                        this._dataPaging1PagingNo1BeginNo = (this._dataPaging1.PageNo - 4);
                        this._dataPaging1PagingNo1EndNo = (this._dataPaging1PagingNo1BeginNo + 9);
                    }
                    else
                    {
                        this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
                        this._dataPaging1PagingNo1BeginNo = (this._dataPaging1PagingNo1EndNo - 9);
                    }
                }
                else
                {
                    this._dataPaging1PagingNo1BeginNo = 1;
                    this._dataPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                this._dataPaging1PagingNo1BeginNo = 1;
                this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
            }
            // A single page, or no pages, writes no pager at all.
            if ((this._dataPaging1.PageCount > 1))
            {
                result.Append("\r\n<div class=\"pager\">\r\n");
                // First and previous links are skipped on page 1 and whenever there are 10 pages
                // or fewer.
                if (((this._dataPaging1.PageNo != 1) 
                            && (this._dataPaging1.PageCount > 10)))
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", "1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                this._dataPaging1PagingNo1PL1No = this._dataPaging1PagingNo1BeginNo;
                // Links for the window pages before the current one. The current page is then
                // written as an unlinked span.
                for (; (this._dataPaging1PagingNo1PL1No < this._dataPaging1.PageNo); this._dataPaging1PagingNo1PL1No = (this._dataPaging1PagingNo1PL1No + 1))
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(this._dataPaging1PagingNo1PL1No.ToString());
                    result.Append("</a>");
                }
                result.Append("<span class=\"current\">");
                result.Append(this._dataPaging1.PageNo.ToString());
                result.Append("</span>");
                // Links for the pages after the current one up to the window end. Every link comes
                // from GetUrl, so static renders link to generated file names.
                this._dataPaging1PagingNo1PR1No = (this._dataPaging1.PageNo + 1);
                for (; (this._dataPaging1PagingNo1PR1No <= this._dataPaging1PagingNo1EndNo); this._dataPaging1PagingNo1PR1No = (this._dataPaging1PagingNo1PR1No + 1))
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(this._dataPaging1PagingNo1PR1No.ToString());
                    result.Append("</a>");
                }
                result.Append("\r\n");
                // Next and last links are skipped on the last page and whenever there are 10 pages
                // or fewer.
                if (((this._dataPaging1.PageCount != this._dataPaging1.PageNo) 
                            && (this._dataPaging1.PageCount > 10)))
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
        
        /// <summary>
        /// Used only when topics are hidden from this viewer; shows the notice in place of the
        /// table.
        /// </summary>
        private void Control8(StringBuilder result)
        {
            this.DataPaging2(result);
        }
        
        /// <summary>
        /// Runs the same paging query as DataPaging1 but writes only the restriction notice and the
        /// topic count, not the topics. An empty board gets the empty notice instead.
        /// </summary>
        private void DataPaging2(StringBuilder result)
        {
            this._dataPaging2 = Utility.GetImageTopicPaging(int.Parse(this.QueryStringboardid), true, 50, ((this.QueryStringpageno == null) ? 1 : int.Parse(this.QueryStringpageno)));
            this._dataPaging2Order = "BoardOrderNumber asc,ID desc";
            if (((this._dataPaging2 != null) 
                        && (this._dataPaging2.RowsCount > 0)))
            {
                result.Append("\r\n<p class=\"tip\">");
                result.Append(this._control8Tip);
                // Guests also get login and register links under the notice, since logging in may
                // lift the restriction.
                if ((CurrentContext.GetSession("userserveraccountid") == null))
                {
                    result.Append("<br/>");
                    this.Control9(result);
                }
                result.Append("</p>\r\n<div class=\"footer\">\r\n共有图片主题数<span class=\"red\">");
                result.Append(this._dataPaging2.RowsCount.ToString());
                result.Append("</span>个\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("<p class=\"tip\">本吧暂时还没有图片主题</p>");
            }
            if ((this._dataPaging2 != null))
            {
                this._dataPaging2.Dispose();
                this._dataPaging2 = null;
            }
        }
        
        /// <summary>
        /// Writes the guest login and register links, sharing the lazily built _backUrl with
        /// Control4. Both open in the top frame.
        /// </summary>
        private void Control9(StringBuilder result)
        {
            if ((this._backUrl == null))
            {
                this._backUrl = HttpUtility.UrlEncode((CurrentContext.GetApplicationString("htiebaurl") 
                                + this._Url.TrimEnd(new char[] {
                                    '?'}).TrimEnd(new char[] {
                                    '&'})));
            }
            result.Append("\r\n点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("login.ashx?backurl=");
            result.Append(this._backUrl);
            result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("registeraccount.ashx?backurl=");
            result.Append(this._backUrl);
            result.Append("\" target=\"_top\">注册</a>）");
        }
        
        /// <summary>
        /// Writes the right-hand sidebar from the role flags copied in DataRow5.
        /// </summary>
        private void Control10(StringBuilder result)
        {
            this.DataRow10(result);
        }
        
        /// <summary>
        /// Reloads the board and writes the board-info box: managers, member count and the viewer's
        /// membership status. It adds the recommended-image carousel when topics are visible and
        /// always adds the board directory box.
        /// </summary>
        private void DataRow10(StringBuilder result)
        {
            this._dataRow10 = Utility.GetBoard(int.Parse(this.QueryStringboardid));
            if ((this._dataRow10 != null))
            {
                result.Append("\r\n<div id=\"rightpart\">\r\n<div id=\"boardinfo\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td>本吧信息</td></tr>\r\n</table>\r\n</div>\r\n<div class=\"content\">\r\n");
                this.DataTable1(result);
                result.Append("\r\n<p><br/></p>\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td valign=\"top\">会员:</td>\r\n<td valign=\"top\">\r\n<a href=\"#\" onclick=\"ListBoardMember(");
                result.Append(this._dataRow10["ID"].ToString());
                result.Append(");return false;\">\r\n<span class=\"boardmember\">\r\n");
                // Member count comes from a separate GetBoardMemberCount call, and clicking it
                // calls the ListBoardMember script with the board id.
                result.Append(Utility.GetBoardMemberCount(System.Convert.ToInt32(this._dataRow10["ID"]), true));
                result.Append("\r\n</span>位\r\n</a>\r\n</td>\r\n</tr>\r\n</table>\r\n");
                // Active managers see no membership block. For others, an approved member sees the
                // member notice, a pending applicant sees the waiting notice, and everyone else,
                // guests included, sees the join button.
                if ((this._control10IsBoardManager == false))
                {
                    result.Append("\r\n");
                    if (this._control10IsBoardMember)
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您在本吧是会员身份</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
                        result.Append(this._dataRow10["ID"].ToString());
                        result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                    if (((this._control10IsBoardMember == false) 
                                && this._control10IsAppliedBoardMember))
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您已经在本吧申请会员,待审核</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
                        result.Append(this._dataRow10["ID"].ToString());
                        result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                    if ((this._control10IsBoardMember == false))
                    {
                        if ((this._control10IsAppliedBoardMember == false))
                        {
                            result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr>\r\n<td><a href=\"#\" title=\"申请加入\" alt=\"申请加入\" class=\"applyboardmember\" onclick=\"ApplyBoardMember(");
                            result.Append(this._dataRow10["ID"].ToString());
                            result.Append(");return false;\"></a></td>\r\n<td>&nbsp;<a href=\"#\" onclick=\"AboutBoardMember(");
                            result.Append(this._dataRow10["ID"].ToString());
                            result.Append(");return false;\">了解会员特权</a></td>\r\n</tr>\r\n</table>\r\n");
                        }
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n<div style=\"clear:both;\"></div>\r\n</div>\r\n</div>\r\n");
                // The carousel is skipped when topics are hidden, so recommended image titles are
                // not shown to viewers who may not read them.
                if (this._control10IsDisplayTopic)
                {
                    result.Append("\r\n");
                    this.DataTable2(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n\r\n");
                this.DataTable3(result);
                result.Append("\r\n\r\n</div>\r\n");
                this._dataRow10.Table.Dispose();
                this._dataRow10 = null;
            }
        }
        
        /// <summary>
        /// Writes the manager section. When the board has fewer than 3 managers and the viewer is
        /// not an active manager, it first offers the manager application or shows that one is
        /// pending. It then lists the managers.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            this._dataTable1Order = "";
            this._dataTable1 = Utility.GetBoardManagerTop(System.Convert.ToInt32(this._dataRow10["ID"]), true, 0);
            if (((this._dataTable1 != null) 
                        && (this._dataTable1.Rows.Count > 0)))
            {
                result.Append("\r\n");
                result.Append("\r\n");
                // Example: with 2 managers and a logged-in non-member who has not applied, the
                // AboutApplyBoardManager link is written above the list. With 3 or more managers
                // no application link appears.
                if (((this._dataTable1.Rows.Count < 3) 
                            && (this._control10IsBoardManager == false)))
                {
                    result.Append("\r\n");
                    if (this._control10IsAppliedBoardManager)
                    {
                        result.Append("您已经在本吧申请吧主,待审核");
                    }
                    result.Append("\r\n");
                    if ((this._control10IsAppliedBoardManager == false))
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
                        // Guests and members get the ApplyBoardManager script link, and logged-in
                        // non-members get AboutApplyBoardManager. All three cases use the same
                        // link text and class.
                        if ((CurrentContext.GetSession("userserveraccountid") == null))
                        {
                            result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                            result.Append(this._dataRow10["ID"].ToString());
                            result.Append(")\"></a>");
                        }
                        result.Append("\r\n");
                        if ((CurrentContext.GetSession("userserveraccountid") != null))
                        {
                            result.Append("\r\n");
                            if (this._control10IsBoardMember)
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                                result.Append(this._dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                            if ((this._control10IsBoardMember == false))
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
                                result.Append(this._dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                        }
                        result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                }
                // Each manager row becomes a user-page link with the HTML-encoded user name.
                result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td style=\"vertical-align: top;\" nowrap=\"nowrap\">吧主:</td>\r\n<td style=\"vertical-align: top;\">\r\n<ul>\r\n");
                this._dataTable1Rows1RowIndex = 0;
                for (; (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex); this._dataTable1Rows1RowIndex = (this._dataTable1Rows1RowIndex + 1))
                {
                    this.DataTable1Rows1Row1(result);
                }
                result.Append("\r\n</ul>\r\n</td>\r\n</tr>\r\n</table>\r\n");
            }
            else
            {
                // No managers, or a null result, shows the same application prompt without a list,
                // unless the viewer is an active manager.
                result.Append("\r\n");
                if ((this._control10IsBoardManager == false))
                {
                    result.Append("\r\n");
                    if (this._control10IsAppliedBoardManager)
                    {
                        result.Append("您已经在本吧申请吧主,待审核");
                    }
                    result.Append("\r\n");
                    if ((this._control10IsAppliedBoardManager == false))
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
                        if ((CurrentContext.GetSession("userserveraccountid") == null))
                        {
                            result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                            result.Append(this._dataRow10["ID"].ToString());
                            result.Append(")\"></a>");
                        }
                        result.Append("\r\n");
                        if ((CurrentContext.GetSession("userserveraccountid") != null))
                        {
                            result.Append("\r\n");
                            if (this._control10IsBoardMember)
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                                result.Append(this._dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                            if ((this._control10IsBoardMember == false))
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
                                result.Append(this._dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                        }
                        result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n");
            }
            // Disposed whether or not rows were found.
            if ((this._dataTable1 != null))
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
        }
        
        /// <summary>
        /// Writes one manager list item from the row at the shared cursor.
        /// </summary>
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<li><a href=\"user.ashx?id=");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["UserID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HttpUtility.HtmlEncode(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["UserName"].ToString()));
            result.Append("</a><span id=\"applyboardmanager\"></span></li>\r\n");
        }
        
        /// <summary>
        /// Writes up to 20 recommended image topics as a slideshow: the first image visible, the
        /// rest hidden, rotated by the PlayImage script.
        /// </summary>
        private void DataTable2(StringBuilder result)
        {
            this._dataTable2Order = "";
            this._dataTable2 = Utility.GetRecommendedImageTopicTop(System.Convert.ToInt32(this._dataRow10["ID"]), 20);
            if (((this._dataTable2 != null) 
                        && (this._dataTable2.Rows.Count > 0)))
            {
                result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td><a href=\"listimagetopic.ashx?boardid=");
                result.Append(this._dataRow10["ID"].ToString());
                result.Append("\" target=\"_self\">图片主题</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n");
                // After the first row, i becomes 1 + Count - 1 = Count, so the inner loop writes
                // every remaining row hidden and the outer loop runs once. With 5 rows, row 0 is
                // visible and rows 1 to 4 are hidden.
                this._dataTable2Rows1RowIndex = 0;
                while ((this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex))
                {
                    this.DataTable2Rows1Row1(result);
                    this._dataTable2Rows1RowIndex = (this._dataTable2Rows1RowIndex + 1);
                    int i = (this._dataTable2Rows1RowIndex 
                                + (this._dataTable2.Rows.Count - 1));
                    if ((i > this._dataTable2.Rows.Count))
                    {
                        i = this._dataTable2.Rows.Count;
                    }
                    for (; (this._dataTable2Rows1RowIndex < i); this._dataTable2Rows1RowIndex = (this._dataTable2Rows1RowIndex + 1))
                    {
                        this.DataTable2Rows1Row2(result);
                    }
                }
                // The script calls PlayImage on the content div every 5000 milliseconds. It relies
                // on the "imagetopiccontent" id, which DataTable3 also uses for its box.
                result.Append("\r\n</div>\r\n</div>\r\n<script>\r\nsetInterval(\"PlayImage(\'imagetopiccontent\')\",5000);\r\n</script>\r\n");
            }
            if ((this._dataTable2 != null))
            {
                this._dataTable2.Dispose();
                this._dataTable2 = null;
            }
        }
        
        private void DataTable2Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\"><img src=\"");
            // ImageUrl is attribute-encoded because it goes into src, and the title is
            // HTML-encoded for the title attribute.
            result.Append(HttpUtility.HtmlAttributeEncode(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
            result.Append("\" title=\"");
            result.Append(this.HtmlEncode12());
            result.Append("\"></a>");
        }
        
        private string HtmlEncode12()
        {
            StringBuilder value = new StringBuilder(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Same link as DataTable2Rows1Row1 but with an inline display:none, so only the first
        /// image shows until the script switches them.
        /// </summary>
        private void DataTable2Rows1Row2(StringBuilder result)
        {
            result.Append("<a href=\"listreply.ashx?topicid=");
            result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\" style=\"display:none;\"><img src=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
            result.Append("\" title=\"");
            result.Append(this.HtmlEncode13());
            result.Append("\"></a>\r\n");
        }
        
        private string HtmlEncode13()
        {
            StringBuilder value = new StringBuilder(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Writes the board directory box from GetRandomBoardTop(21). Asking for one more row than
        /// the 20 listed shows whether to add the "more" link.
        /// </summary>
        private void DataTable3(StringBuilder result)
        {
            this._dataTable3Order = "ID asc";
            this._dataTable3 = Utility.GetRandomBoardTop(21);
            if (((this._dataTable3 != null) 
                        && (this._dataTable3.Rows.Count > 0)))
            {
                result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">贴吧目录</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n<ul>\r\n");
                // The inner loop writes up to 20 rows, then the cursor moves past one more row if
                // any remain, and the outer loop repeats while rows are left. With 12 rows all 12
                // are listed. With 21 rows, rows 0 to 19 are listed and row 20 is handled by
                // DataTable3Rows1Row2.
                this._dataTable3Rows1RowIndex = 0;
                while ((this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex))
                {
                    result.Append("\r\n");
                    int i = (this._dataTable3Rows1RowIndex + 20);
                    if ((i > this._dataTable3.Rows.Count))
                    {
                        i = this._dataTable3.Rows.Count;
                    }
                    for (; (this._dataTable3Rows1RowIndex < i); this._dataTable3Rows1RowIndex = (this._dataTable3Rows1RowIndex + 1))
                    {
                        this.DataTable3Rows1Row1(result);
                    }
                    result.Append("\r\n");
                    if ((this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex))
                    {
                        this.DataTable3Rows1Row2(result);
                        this._dataTable3Rows1RowIndex = (this._dataTable3Rows1RowIndex + 1);
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                // The "more" link appears only when more than 20 boards came back, and opens the
                // full list through the ListBoard script.
                if ((this._dataTable3.Rows.Count > 20))
                {
                    result.Append("<li><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">更多&gt;&gt;</a></li>");
                }
                result.Append("\r\n</ul>\r\n</div>\r\n</div>\r\n");
            }
            if ((this._dataTable3 != null))
            {
                this._dataTable3.Dispose();
                this._dataTable3 = null;
            }
        }
        
        /// <summary>
        /// Each directory entry links to the board's main listing with its name shortened by
        /// Subtext2.
        /// </summary>
        private void DataTable3Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<li><a href=\"listtopic.ashx?boardid=");
            result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(this.HtmlEncode14());
            result.Append("</a></li>\r\n");
        }
        
        private string HtmlEncode14()
        {
            StringBuilder value = new StringBuilder(this.Subtext2());
            return HttpUtility.HtmlEncode(value.ToString());
        }
        
        /// <summary>
        /// Passes the board name to Text.Subtext with 0, 20 and "..", a shorter limit than the 30
        /// used for the tab bar.
        /// </summary>
        private string Subtext2()
        {
            StringBuilder value = new StringBuilder(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["BoardName"].ToString());
            return Text.Subtext(value.ToString(), 0, 20, "..");
        }
        
        private void DataTable3Rows1Row2(StringBuilder result)
        {
        }
        
        /// <summary>
        /// Writes the footer from the site settings, or nothing when there is no settings row.
        /// </summary>
        private void Control11(StringBuilder result)
        {
            this.DataRow11(result);
        }
        
        private void DataRow11(StringBuilder result)
        {
            this._dataRow11 = Utility.GetSetting();
            if ((this._dataRow11 != null))
            {
                result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
                result.Append(this._dataRow11["Copyright"].ToString());
                result.Append("&nbsp;\r\n");
                // The ICP link is written only when the ICP setting is non-empty.
                if ((this._dataRow11["ICP"].ToString() != ""))
                {
                    result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
                    result.Append(this.HtmlEncode15());
                    result.Append("</a>&nbsp;");
                }
                result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
                result.Append(this._dataRow11["TrackingCodes"].ToString());
                result.Append("</p>\r\n</div>\r\n");
                this._dataRow11 = null;
            }
        }
        
        private string HtmlEncode15()
        {
            StringBuilder value = new StringBuilder(this._dataRow11["ICP"].ToString());
            return HttpUtility.HtmlEncode(value.ToString());
        }
    }
}
