/*
 * Renders the member list of a single board as an HTML page, either for a live request or as a
 * static file whose name is built from the query values. Load clears the shared Result buffer and
 * resets the permission flags. It then runs the request checks: site open state, cached server
 * settings, cookie re-login, board state and viewer role. Only after that does it write the page.
 * DataRow2 sets _isDisplayMember and _isDisplayMemberTip, and DataRow5 reads them to choose
 * between the paged member grid and a tip. GetUrl builds every page link from the three query
 * fields, so those must be set before either Generate method is called.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using LordaTor.TieBa.BLL;
using System.Xml;
using LordaTor.NetUtility;
using System.IO;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.DBUtility;

namespace LordaTor.TieBa.Web
{
    /// <summary>
    /// Not thread-safe and not reentrant: one instance holds per-render state in fields, so each
    /// concurrent request needs its own instance; an instance can be reused serially because Load
    /// resets its state.
    /// </summary>
    public class listboardmember : IDisposable
    {
        /// <summary>
        /// Chosen by the Generate method that was called; it switches GetUrl between file-name
        /// links and query-string links.
        /// </summary>
        private bool _isStaticMode;
        /// <summary>
        /// Appended as-is to static file names, so it must include any leading dot the caller
        /// wants.
        /// </summary>
        private string _generateFileExtension;
        /// <summary>
        /// Shared output buffer returned by both Generate methods; Load empties it at the start of
        /// each render, so a caller that keeps the returned reference sees its contents replaced on
        /// the next call.
        /// </summary>
        public StringBuilder Result = new StringBuilder(3217);
        /// <summary>
        /// Raw query values supplied by the caller; boardid is parsed with int.Parse in several
        /// places, so a non-numeric value throws, and a null or blank one redirects away in
        /// Control1.
        /// </summary>
        public string QueryStringboardid;
        public string QueryStringpageno;
        public string QueryStringorder;
        private string _physicalApplicationPath;
        /// <summary>
        /// Starts true and is cleared only by the permission rules in DataRow2; Load sets it back
        /// to true before each render.
        /// </summary>
        private bool _isDisplayMember = true;

        private System.Data.DataRow _dataRow1;
        private System.Data.DataRow _dataRow2;
        private System.Data.DataRow _dataRow3;
        private System.Data.DataRow _dataRow4;
        private System.Data.DataRow _dataRow5;
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        /// <summary>
        /// Loop cursor shared between DataPaging1 and DataPaging1Rows1Row1; the row writer reads
        /// the row at this index instead of taking a parameter.
        /// </summary>
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Inclusive range of page numbers shown in the pager, computed at the top of
        /// DataPaging1PagingNo1.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        /// <summary>
        /// Counters for the page links written left and right of the current page.
        /// </summary>
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        /// <summary>
        /// Set only by DataRow3 and DataRow4 when the viewer's membership or manager record has
        /// IsPassed true, and read by the rules in DataRow2.
        /// </summary>
        private bool _isBoardMember;
        private bool _isBoardManager;
        private string _isDisplayMemberTip;
        /// <summary>
        /// Not read or written anywhere in the code shown here.
        /// </summary>
        private string _backUrl;

        /// <summary>
        /// The path is joined directly to "application.config" in Control2, so it must end with a
        /// directory separator.
        /// </summary>
        public listboardmember(string physicalApplicationPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
        }
        ~listboardmember()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases the board tables and the paging object that a render may still hold if it was
        /// interrupted; a normal render has already disposed and cleared them. Both the finalizer
        /// and Dispose() run this same body, because isDisposing is not checked.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_dataRow2 != null)
            {
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
            if (_dataRow5 != null)
            {
                _dataRow5.Table.Dispose();
                _dataRow5 = null;
            }
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose();
                _dataPaging1 = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public StringBuilder GenerateActivePage()
        {
            // Live mode: links are written as listboardmember.ashx query strings.
            _isStaticMode = false;

            Load();

            return Result;
        }
        /// <summary>
        /// Static mode renders the same page, but GetUrl writes file names. The output fileName
        /// comes from GetUrl(null, null), which keeps the current query values. Example: boardid
        /// "5", pageno "2" and extension ".htm" give "listboardmemberboardid5pageno2.htm".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;

            Load();

            fileName = GetUrl(null, null);

            return Result;
        }
        /// <summary>
        /// Control1 must run before DataRow5: it performs every check that can end or redirect the
        /// request, and it sets the display flags that DataRow5 uses to choose what to render.
        /// </summary>
        private void Load()
        {
            StringBuilder result = Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            // Resets every per-render flag so a reused instance does not carry a previous viewer's
            // role or tip into this render.
            _isDisplayMember = true;
            _isDisplayMemberTip = null;
            _isBoardMember = false;
            _isBoardManager = false;


            Control1(result);
            result.Append("\r\n");
            DataRow5(result);

        }
        /// <summary>
        /// Builds a link to this page in which one parameter, named by key, is replaced by value,
        /// and the other parameters keep their current query values. Empty or null query values are
        /// left out. Only order is URL-encoded. In live mode, isFirst makes sure '?' is followed by
        /// no leading '&amp;'. Example: boardid "5" and a key/value of pageno/"3" give
        /// "listboardmember.ashx?boardid=5&amp;pageno=3". In static mode the same call gives
        /// "listboardmemberboardid5pageno3" plus the extension.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            if (_isStaticMode)
            {
                // Parameter names and values are simply concatenated with no separators, so the
                // file name depends on this fixed order: boardid, then pageno, then order.
                url = "listboardmember";
                if (key == "boardid")
                {
                    url += "boardid" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringboardid))
                {
                    url += "boardid" + QueryStringboardid;
                }
                if (key == "pageno")
                {
                    url += "pageno" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringpageno))
                {
                    url += "pageno" + QueryStringpageno;
                }
                if (key == "order")
                {
                    url += "order" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringorder))
                {
                    url += "order" + HttpUtility.UrlEncode(QueryStringorder);
                }

                url += _generateFileExtension;
            }
            else
            {
                url= "listboardmember.ashx?";
                bool isFirst = true;

                if (key == "boardid")
                {
                    isFirst = false;
                    url += "boardid=" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringboardid))
                {
                    isFirst = false;
                    url += "boardid=" + QueryStringboardid;
                }

                if (key == "pageno")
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
                else if (!string.IsNullOrEmpty(QueryStringpageno))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "pageno=" + QueryStringpageno;
                    }
                    else
                    {
                        url += "&pageno=" + QueryStringpageno;
                    }
                }

                if (key == "order")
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
                else if (!string.IsNullOrEmpty(QueryStringorder))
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
            }
            return url;
        }

        /// <summary>
        /// Order matters: Control2 caches the user server URL, key and vector that Control3 needs
        /// for the cookie re-login. The board check in DataRow2 also needs the session account that
        /// Control3 may restore.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append("\r\n");
            // A missing or blank boardid sends the client to closedialog.ashx; in classic ASP.NET,
            // Response.Redirect(url) also ends the request, so DataRow2's int.Parse is not reached
            // for these inputs.
            if (QueryStringboardid == null)
            {
                HttpContext.Current.Response.Redirect("closedialog.ashx");
            }
            else if (QueryStringboardid.Trim() == "")
            {
                HttpContext.Current.Response.Redirect("closedialog.ashx");
            }
            result.Append("\r\n");
            DataRow2(result);
        }
        /// <summary>
        /// Checks that the site is open, then resolves and caches the admin, user and advertisement
        /// server settings in application state.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");
            // htiebaurl is written last in this block and acts as its run-once guard. After one
            // request has cached everything, later requests skip the config file read.
            if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
            {
                // Reduces the current request URL to its directory: the query string is dropped
                // first, so a '/' inside it cannot be taken as the last path separator, and the
                // result keeps its trailing '/'.
                string fileName = HttpContext.Current.Request.Url.AbsoluteUri;
                if (fileName.IndexOf('?') > -1)
                {
                    fileName = fileName.Substring(0, fileName.IndexOf('?'));
                }
                fileName = fileName.Substring(0, fileName.LastIndexOf('/') + 1);

                XmlDocument config = ConfigFile.Read(_physicalApplicationPath + "application.config");

                // Two guards are nested here: nextclienturl is re-read whenever it is missing, but
                // the URL, key and vector are read only if the server URL itself is not cached
                // yet.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        // A configured serverurl is resolved against the current page directory.
                        // An empty value means the page directory itself. A value starting with
                        // '/' keeps only the page's scheme and host and appends the value. A value
                        // without "://" is appended to the page directory. A value with "://" is
                        // used as it is.
                        string theServerUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (theServerUrl == "")
                        {
                            theServerUrl = fileName;
                        }
                        else if (theServerUrl[0] == '/')
                        {
                            // host is the part after "://", and cutting it at its first '/' leaves
                            // just the host and port, to which the root-relative value is joined.
                            string host = fileName.Substring(fileName.IndexOf("://") + 3);
                            theServerUrl = fileName.Substring(0, fileName.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + theServerUrl;
                        }
                        else if (theServerUrl.IndexOf("://") < 0)
                        {
                            theServerUrl = fileName + theServerUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = theServerUrl;
                        HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Same resolution as the admin server; the user server key and vector cached here
                // are the ones Control3 uses to decrypt and re-encrypt the account cookie.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string theServerUrl = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (theServerUrl == "")
                        {
                            theServerUrl = fileName;
                        }
                        else if (theServerUrl[0] == '/')
                        {
                            string host = fileName.Substring(fileName.IndexOf("://") + 3);
                            theServerUrl = fileName.Substring(0, fileName.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + theServerUrl;
                        }
                        else if (theServerUrl.IndexOf("://") < 0)
                        {
                            theServerUrl = fileName + theServerUrl;
                        }
                        HttpContext.Current.Application["userserverurl"] = theServerUrl;
                        HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // The advertisement server has only a URL to cache, with no key, vector or
                // next-client URL.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string theServerUrl = config.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (theServerUrl == "")
                    {
                        theServerUrl = fileName;
                    }
                    else if (theServerUrl[0] == '/')
                    {
                        string host = fileName.Substring(fileName.IndexOf("://") + 3);
                        theServerUrl = fileName.Substring(0, fileName.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + theServerUrl;
                    }
                    else if (theServerUrl.IndexOf("://") < 0)
                    {
                        theServerUrl = fileName + theServerUrl;
                    }
                    HttpContext.Current.Application["advertisementserverurl"] = theServerUrl;
                }
                HttpContext.Current.Application["htiebaurl"] = fileName;
            }
        }
        /// <summary>
        /// When the site settings row marks the site as closed, the encoded close reason, with CRLF
        /// turned into &lt;br/&gt;, is appended and Response.End stops the request. If no settings
        /// row is returned, no check is made and rendering goes on.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = Utility.GetSetting();
            if (_dataRow1 != null)
            {
                result.Append("\r\n");
                if (!Convert.ToBool(_dataRow1["IsOpened"]))
                {
                    result.Append("\r\n<p>\r\n");
                    result.Append(HttpUtility.HtmlEncode((_dataRow1["CloseReason"]).ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }

                result.Append("\r\n");
                _dataRow1 = null;
            }
        }
        /// <summary>
        /// Restores a login from the account cookie when the session has none. It then refreshes
        /// the list of boards this account may manage, or clears it for guests.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null && LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                try
                {
                    // The cookie holds encrypted comma-separated account data. The decrypted text
                    // plus a comma and the current time is encrypted again and sent to the user
                    // server's relogin action. The value 10000 is passed as the request timeout
                    // argument.
                    string accountData = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"));
                    string data = LordaTor.Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"), true);
                    string reloginResult = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, System.Text.Encoding.UTF8);
                    // A non-empty reply is parsed as the account ID, and a reply that is not an
                    // integer throws into the catch below. The account name is taken as the first
                    // comma-separated field of the decrypted cookie data.
                    if (reloginResult != "")
                    {
                        HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                        HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // An empty reply replaces the account cookie with one that carries no data
                        // value, so that the next request does not attempt the same re-login
                        // again.
                        HttpCookie cookie = new HttpCookie("userserveraccount");
                        cookie.Path = HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                    }
                }
                catch
                {
                    HttpCookie cookie = new HttpCookie("userserveraccount");
                    cookie.Path = HttpContext.Current.Request.ApplicationPath;
                    cookie.Expires = System.DateTime.Now.AddDays(1);
                    cookie.HttpOnly = true;
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }

            result.Append("\r\n");
            if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
            {
                // Re-read on every render, so the session's manageable-board list follows the
                // account's current rights.
                var enableboardids = Utility.GetEnableManageBoardIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
                HttpContext.Current.Session["enablemanageboardids"] = enableboardids;
            }
            else
            {
                HttpContext.Current.Session["enablemanageboardids"] = null;
            }
        }
        /// <summary>
        /// Loads the board and redirects away if it is missing, not passed or not opened. For a
        /// logged-in viewer it resolves member and manager status, then decides whether the member
        /// list may be shown.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (_dataRow2 != null)
            {
                result.Append("\r\n");

                result.Append("\r\n");
                if (!Convert.ToBool(_dataRow2["IsPassed"]) || !Convert.ToBool(_dataRow2["IsOpened"]))
                {
                    result.Append("\r\n");
                    HttpContext.Current.Response.Redirect("closedialog.ashx");
                    result.Append("\r\n");
                }

                result.Append("\r\n");
                // DataRow3 and DataRow4 cast the session account ID to int, so they run only when
                // a login exists; guests keep both role flags false.
                if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
                {
                    result.Append("\r\n");
                    DataRow3(result);
                    result.Append("\r\n");
                    DataRow4(result);
                    result.Append("\r\n");
                }

                // Access rules: a manager always sees the list. A member needs
                // EnableMemberViewMember. Another logged-in user needs EnableUserViewMember. A
                // guest needs EnableGuestViewMember. When access is denied, the tip names the
                // lowest role that is allowed. Example: for a guest where the guest flag is false
                // and the user flag is true, the tip asks the viewer to log in.
                result.Append("\r\n");
                if (!_isBoardManager)
                {
                    if (_isBoardMember)
                    {
                        if (!Convert.ToBool(_dataRow2["EnableMemberViewMember"]))
                        {
                            _isDisplayMember = false;
                            _isDisplayMemberTip = "只有本吧的吧主才能浏览会员清单";
                        }
                    }
                    else
                    {
                        if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
                        {
                            if (!Convert.ToBool(_dataRow2["EnableUserViewMember"]))
                            {
                                _isDisplayMember = false;
                                if (Convert.ToBool(_dataRow2["EnableMemberViewMember"]))
                                {
                                    _isDisplayMemberTip = "只有本吧的会员才能浏览会员清单";
                                }
                                else
                                {
                                    _isDisplayMemberTip = "只有本吧的吧主才能浏览会员清单";
                                }
                            }
                        }
                        else
                        {
                            if (!Convert.ToBool(_dataRow2["EnableGuestViewMember"]))
                            {
                                _isDisplayMember = false;
                                if (Convert.ToBool(_dataRow2["EnableUserViewMember"]))
                                {
                                    _isDisplayMemberTip = "您需要先登录才能浏览会员清单";
                                }
                                else if (Convert.ToBool(_dataRow2["EnableMemberViewMember"]))
                                {
                                    _isDisplayMemberTip = "只有本吧的会员才能浏览会员清单";
                                }
                                else
                                {
                                    _isDisplayMemberTip = "只有本吧的吧主才能浏览会员清单";
                                }
                            }
                        }
                    }
                }
                result.Append("\r\n");
                // The board row is dropped here, after the rules are applied, so DataRow5 loads
                // the board again to render the page.
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
            else
            {
                result.Append("\r\n");
                HttpContext.Current.Response.Redirect("closedialog.ashx");
                result.Append("\r\n");
            }
        }
        /// <summary>
        /// The membership record counts only when IsPassed is true; an existing record that is not
        /// passed leaves _isBoardMember false.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = Utility.GetBoardMember(System.Convert.ToInt32((_dataRow2["ID"])), (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
            if (_dataRow3 != null)
            {
                result.Append("\r\n");
                if (Convert.ToBool(_dataRow3["IsPassed"]))
                {
                    _isBoardMember = true;
                }

                result.Append("\r\n");
                _dataRow3 = null;
            }
        }
        /// <summary>
        /// The same rule applies to manager status: the record must exist and be passed.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = Utility.GetBoardManager(System.Convert.ToInt32((_dataRow2["ID"])), (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
            if (_dataRow4 != null)
            {
                result.Append("\r\n");
                if (Convert.ToBool(_dataRow4["IsPassed"]))
                {
                    _isBoardManager = true;
                }

                result.Append("\r\n");
                _dataRow4 = null;
            }
        }
        /// <summary>
        /// Writes the full HTML page, but only when the board row can be loaded again; otherwise
        /// Result keeps only the line breaks written so far.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            _dataRow5 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (_dataRow5 != null)
            {
                result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script type=""text/javascript"" src=""js/utility.js""></script>
</head>
<body>
");
                if (_isDisplayMember)
                {
                    result.Append("\r\n");
                    DataPaging1(result);
                    result.Append("\r\n");
                }

                result.Append("\r\n");
                // The tip comes from DataRow2. Login and register links are added only for guests,
                // because a logged-in viewer cannot gain access by logging in.
                if (!_isDisplayMember)
                {
                    result.Append("\r\n<p class=\"tip\">\r\n");
                    result.Append(_isDisplayMemberTip);
                    result.Append("\r\n");
                    if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
                    {
                        result.Append("<br/>");
                        Control4(result);
                    }
                    result.Append("\r\n</p>\r\n");
                }

                result.Append("\r\n</body>\r\n</html>\r\n");
                _dataRow5.Table.Dispose();
                _dataRow5 = null;
            }
        }
        /// <summary>
        /// Requests one page of 10 board members, using the order string as given and defaulting to
        /// page 1 when pageno is absent. A non-numeric pageno throws from int.Parse.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            _dataPaging1 = Utility.GetBoardMemberPaging(int.Parse(QueryStringboardid), true, QueryStringorder == null ? null : QueryStringorder, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging1Order = "ID desc";
            // A null paging result and a page with no rows both lead to the "no members yet" tip;
            // the pager is written only inside the non-empty branch.
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                result.Append(@"
<div class=""dataview"">
<div class=""main"">
");
                _dataPaging1Rows1RowIndex = 0;
                while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
                {
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                }
                result.Append(@"
</div>
");
                DataPaging1PagingNo1(result);
                result.Append(@"
</div>
");
                result.Append("\r\n");
            }
            else
            {
                result.Append("<p class=\"tip\">本吧暂时还没有会员</p>");
            }
            // The paging object is disposed at the end of the render, so Dispose() has nothing
            // left to release after a normal run.
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose();
                _dataPaging1 = null;
            }
        }
        /// <summary>
        /// Writes one member cell: an avatar and a name, both linking to user.ashx. UserName is
        /// HTML-encoded in the text and in the title attributes. The avatar URL is the cached user
        /// server URL plus getaccountphoto.ashx and the user ID.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append(@"
<div>
<div class=""box"">
<a href=""user.ashx?id=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
            result.Append(@""" target=""_blank"" title=""");
            result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserName"].ToString()));
            result.Append(@"""><img src=""");
            result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
            result.Append("getaccountphoto.ashx?id=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
            result.Append(@"""/></a>
</div>
<span><a href=""user.ashx?id=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
            result.Append(@""" target=""_blank"" title=""");
            result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserName"].ToString()));
            result.Append(@""">");
            result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserName"].ToString()));
            result.Append(@"</a></span>
</div>
");
        }
        /// <summary>
        /// Shows at most 10 page numbers around the current page. Example with 20 pages: page 8
        /// gives 4..13 (current minus 4, plus 9 more); page 17 gives 11..20, pinned to the last
        /// page; page 3 gives 1..10. With 7 pages, all of 1..7 are shown.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            if (_dataPaging1.PageCount > 10)
            {
                if (_dataPaging1.PageNo > 5)
                {
                    if (_dataPaging1.PageNo + 5 < _dataPaging1.PageCount)
                    {
                        _dataPaging1PagingNo1BeginNo = _dataPaging1.PageNo - 4;
                        _dataPaging1PagingNo1EndNo = _dataPaging1PagingNo1BeginNo + 9;
                    }
                    else
                    {
                        _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
                        _dataPaging1PagingNo1BeginNo = _dataPaging1PagingNo1EndNo - 9;
                    }
                }
                else
                {
                    _dataPaging1PagingNo1BeginNo = 1;
                    _dataPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                _dataPaging1PagingNo1BeginNo = 1;
                _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
            }

            // A single page of results gets no pager at all.
            if (_dataPaging1.PageCount > 1)
            {
                result.Append(@"
<div class=""pager"">
");
                // First and previous links appear only when there are more than 10 pages and the
                // current page is not 1, because with 10 or fewer pages every page number is
                // already listed.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", "1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(GetUrl("pageno", (_dataPaging1.PrevPageNo).ToString()));
                    result.Append(@""">上一页</a>");
                }
                result.Append("\r\n");
                _dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
                while (_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", (_dataPaging1PagingNo1PL1No).ToString()));
                    result.Append("\">");
                    result.Append((_dataPaging1PagingNo1PL1No).ToString());
                    result.Append("</a>");
                    _dataPaging1PagingNo1PL1No++;
                }
                result.Append("<span class=\"current\">");
                result.Append((_dataPaging1.PageNo).ToString());
                result.Append("</span>");
                // The current page is shown as an unlinked span, and numbered links continue after
                // it up to the end of the window.
                _dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
                while (_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", (_dataPaging1PagingNo1PR1No).ToString()));
                    result.Append("\">");
                    result.Append((_dataPaging1PagingNo1PR1No).ToString());
                    result.Append("</a>");
                    _dataPaging1PagingNo1PR1No++;
                }
                result.Append("\r\n");
                // Next and last links follow the same rule as first and previous, using the last
                // page in place of page 1.
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append(@"
</div>
");
            }
        }
        /// <summary>
        /// Writes the login and register links for guests, pointing at the cached user server URL.
        /// After login, the user is sent back to this board's topic list; the register link is
        /// given an empty backurl.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append("点此<a href=\"");
            result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
            result.Append("login.ashx?backurl=");
            result.Append(UrlEncode1());
            result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
            result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
            result.Append("registeraccount.ashx?backurl=\" target=\"_top\">注册</a>）");
        }
        /// <summary>
        /// Builds the return URL from the cached page directory plus listtopic.ashx and this
        /// boardid, then URL-encodes the whole URL so it can be passed safely as a single backurl
        /// query value.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder url = new StringBuilder();
            url.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl"));
            url.Append("listtopic.ashx?boardid=");
            url.Append(QueryStringboardid);
            return HttpUtility.UrlEncode(url.ToString());
        }
    }
}
