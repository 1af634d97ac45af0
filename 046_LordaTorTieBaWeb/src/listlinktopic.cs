/*
 * Builds the HTML page that lists one board's link topics, either for a live request or as a
 * static file, and writes it into one StringBuilder. GenerateActivePage and GenerateStaticPage
 * both call Load. Load first runs Control1, which checks the site and board state, stores server
 * URLs in Application state, restores a login from a cookie and works out what the viewer may do.
 * It then runs DataRow5, which writes the markup. The methods pass state through private fields:
 * permission flags set early decide what later sections show, and each data row or table is held
 * in a field only while its section renders.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;

using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
    public class listlinktopic : IDisposable
    {
        /// <summary>
        /// Raw query values, assigned by the caller before a Generate method runs. A null or empty
        /// value is left out of every URL built by GetBaseUrl and GetUrl; a null QueryStringpageno
        /// means page 1 when topics are fetched.
        /// </summary>
        public string QueryStringboardid;
        public string QueryStringpageno;

        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chooses the link form in GetUrl: file names when true, handler query strings when false.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Base handler URL with the current query values, computed at the start of Load and
        /// trimmed by Control4 and Control9 to build the back URL.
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
        private int _control5Mode;
        private int _control5Type;
        private string _control5Keyword;
        private int _control5BoardID;
        private DataRow _dataRow9;
        private int _control6Count;
        /// <summary>
        /// Paging sets and tables are held in fields only while their section renders, because the
        /// per-row helpers read the current row through these fields and the shared row index.
        /// </summary>
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Marks that a date format has already been picked for the current row, so later branches
        /// in the same chain are skipped.
        /// </summary>
        private bool _choose1IsBreak;
        private LordaTor.DateTime _dateFormat1;
        private LordaTor.DateTime _dateFormat2;
        private LordaTor.DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private LordaTor.DateTime _dateFormat4;
        private LordaTor.DateTime _dateFormat5;
        private LordaTor.DateTime _dateFormat6;
        /// <summary>
        /// Range of page numbers shown in the pager, worked out by DataPaging1PagingNo1 before any
        /// page link is written.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        private string _control8Tip;
        private DataPaging _dataPaging2;
        private string _dataPaging2Order;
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
        /// <summary>
        /// Viewer rights for the board. DataRow3 and DataRow4 set the first four, and DataRow2
        /// lowers the display and add flags. The defaults give a guest full view and add rights
        /// until the board settings say otherwise.
        /// </summary>
        private bool _isAppliedBoardMember = false;
        private bool _isBoardMember = false;
        private bool _isAppliedBoardManager = false;
        private bool _isBoardManager = false;
        private bool _isDisplayTopic = true;
        /// <summary>
        /// Message shown in place of the topic list when _isDisplayTopic is false. It names the
        /// lowest role that is allowed to view.
        /// </summary>
        private string _isDisplayTopicTip;
        private bool _enableAddTopic = true;
        private string _enableAddTopicTip;
        /// <summary>
        /// URL-encoded return address for login and register links. It is built once by whichever
        /// of Control4 or Control9 runs first and reused by the other.
        /// </summary>
        private string _backUrl;

        /// <summary>
        /// Output buffer returned by both Generate methods. Load empties it first, so one instance
        /// can render more than once.
        /// </summary>
        public StringBuilder Result = new StringBuilder(17999);

        /// <summary>
        /// physicalApplicationPath is where application.config is read from. directoryPath is put
        /// in front of the handler name in GetBaseUrl.
        /// </summary>
        public listlinktopic(string physicalApplicationPath,string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }
        /// <summary>
        /// Finalizer path; it disposes the same leftover tables as an explicit Dispose.
        /// </summary>
        ~listlinktopic()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases the tables behind any row, paging set or table still held in a field. Each
        /// render method disposes and clears its own field when it finishes, so this only has work
        /// to do when rendering stopped before that point. isDisposing is not checked, so both
        /// paths do the same disposal.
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
            if (_dataPaging2 != null)
            {
                _dataPaging2.Dispose();
                _dataPaging2 = null;
            }
            if (_dataRow10 != null)
            {
                _dataRow10.Table.Dispose();
                _dataRow10 = null;
            }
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
            if (_dataTable3 != null)
            {
                _dataTable3.Dispose();
                _dataTable3 = null;
            }
        }
        /// <summary>
        /// Suppresses finalization after the explicit disposal, since the finalizer would only
        /// repeat it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears static mode so pager links point back to the handler with query strings, renders,
        /// and returns the same Result builder.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>
        /// Stores the extension before Load so that pager links written during rendering use it.
        /// Example: boardid "3", pageno "2" and extension ".html" give the file name
        /// "listlinktopicboardid3pageno2.html".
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
        /// The order matters. _Url must exist before Control4 builds the back URL, and Control1
        /// must finish before DataRow5 because it fills the permission flags and the Application
        /// URLs that the markup reads.
        /// </summary>
        private void Load()
        {
            _Url = GetBaseUrl(null);

            StringBuilder result = Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            Control1(result);
            result.Append("\r\n");
            DataRow5(result);
        }
        /// <summary>
        /// key names a parameter to leave out. Each non-empty query value is joined with "&amp;",
        /// and a trailing "&amp;" is added when any value was written, so a caller can append more
        /// parameters. Example: directory "/", boardid "3", no pageno and key null give
        /// "/listlinktopic.ashx?boardid=3&amp;".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = "";
            bool isFirst = true;
            url = url + _directoryPath + "listlinktopic.ashx?";
            if (key != "boardid" && QueryStringboardid != null && QueryStringboardid != "")
            {
                isFirst = false;
                url = url + "boardid=" + QueryStringboardid;
            }
            if (key != "pageno" && QueryStringpageno != null && QueryStringpageno != "")
            {
                if (isFirst)
                {
                    isFirst = false;
                    url = url + "pageno=" + QueryStringpageno;
                }
                else
                {
                    url = url + "&pageno=" + QueryStringpageno;
                }
            }
            if (!isFirst)
            {
                url = url + "&";
            }
            return url;
        }
        /// <summary>
        /// key and value replace that one query value; the others keep their current values. In
        /// static mode, names and values are joined with no separators and the extension goes last.
        /// Otherwise a relative handler URL is built. Example (not static): boardid "3", key
        /// "pageno", value "5" give "listlinktopic.ashx?boardid=3&amp;pageno=5". Unlike GetBaseUrl,
        /// there is no directory prefix and no trailing "&amp;".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            if (_isStaticMode)
            {
                string url = "";
                url = url + "listlinktopic";
                if (key == "boardid")
                {
                    url = url + "boardid" + value + "";
                }
                else if (QueryStringboardid != null && QueryStringboardid != "")
                {
                    url = url + "boardid" + QueryStringboardid + "";
                }
                if (key == "pageno")
                {
                    url = url + "pageno" + value + "";
                }
                else if (QueryStringpageno != null && QueryStringpageno != "")
                {
                    url = url + "pageno" + QueryStringpageno + "";
                }
                url = url + "" + _generateFileExtension + "";
                return url;
            }
            else
            {
                string url = "";
                bool isFirst = true;
                url = url + "listlinktopic.ashx?";
                if (key == "boardid")
                {
                    isFirst = false;
                    url = url + "boardid=" + value + "";
                }
                else if (QueryStringboardid != null && QueryStringboardid != "")
                {
                    isFirst = false;
                    url = url + "boardid=" + QueryStringboardid + "";
                }
                if (key == "pageno")
                {
                    // isFirst records whether any parameter has been written yet, so the first one is
                    // not prefixed with "&".
                    if (isFirst)
                    {
                        isFirst = false;
                        url = url + "pageno=" + value + "";
                    }
                    else
                    {
                        url = url + "&pageno=" + value + "";
                    }
                }
                else if (QueryStringpageno != null && QueryStringpageno != "")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url = url + "pageno=" + QueryStringpageno + "";
                    }
                    else
                    {
                        url = url + "&pageno=" + QueryStringpageno + "";
                    }
                }
                return url;
            }
        }
        /// <summary>
        /// Control2 runs before Control3 because the login restore reads the user server URL, key
        /// and vector that Control2 stores in Application state.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append("\r\n");
            // A missing or blank boardid redirects to the tip page. Response.Redirect(string) ends
            // the response, so DataRow2 never parses an absent id.
            if (QueryStringboardid == null)
            {
                HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数") + "");
            }
            else if (QueryStringboardid.Trim() == "")
            {
                HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数") + "");
            }
            result.Append("\r\n");
            DataRow2(result);
        }
        /// <summary>
        /// Checks the site settings, then fills Application state with the server URLs once. Once
        /// "htiebaurl" is stored, later requests skip the whole block.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");
            if (CurrentContext.GetApplication("htiebaurl") == null)
            {
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, url.LastIndexOf('/') + 1);
                // The config file is read only inside this block, so only a request that finds
                // "htiebaurl" unset reads it.
                XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
                // The server URL, key and vector are read only when the server URL is absent,
                // while nextclienturl is stored whenever it is absent. That is why the checks are
                // nested.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverURL = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverURL == "")
                        {
                            serverURL = url;
                        }
                        else if (serverURL[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            serverURL = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverURL;
                        }
                        else if (serverURL.IndexOf("://") < 0)
                        {
                            serverURL = url + serverURL;
                        }
                        HttpContext.Current.Application["adminserverurl"] = serverURL;
                        HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    // Same resolution and storage as for the admin server, applied to the
                    // "userserver" element.
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverURL = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverURL == "")
                        {
                            serverURL = url;
                        }
                        else if (serverURL[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            serverURL = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverURL;
                        }
                        else if (serverURL.IndexOf("://") < 0)
                        {
                            serverURL = url + serverURL;
                        }
                        HttpContext.Current.Application["userserverurl"] = serverURL;
                        HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // The advertisement server only needs a URL, resolved by the same three rules.
                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string serverURL = configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (serverURL == "")
                    {
                        serverURL = url;
                    }
                    else if (serverURL[0] == '/')
                    {
                        string host = url.Substring(url.IndexOf("://") + 3);
                        serverURL = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverURL;
                    }
                    else if (serverURL.IndexOf("://") < 0)
                    {
                        serverURL = url + serverURL;
                    }
                    HttpContext.Current.Application["advertisementserverurl"] = serverURL;
                }
                // Stored last, so a request that fails part way leaves the flag unset and the next
                // request runs the block again.
                HttpContext.Current.Application["htiebaurl"] = url;
            }
        }
        /// <summary>
        /// Loads the site settings. When IsOpened is false, it writes the encoded close reason and
        /// ends the response, so nothing further of the page is produced for this request.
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
                    // The reason is HTML-encoded before CRLF pairs become <br/>, so the line
                    // breaks added here are not themselves encoded.
                    result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }
                result.Append("\r\n");
                _dataRow1 = null;
            }
        }
        /// <summary>
        /// Restores a session login from the "userserveraccount" cookie when the session has no
        /// account id. It then records in the session which boards the account may manage, or null
        /// for a guest.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                try
                {
                    // The cookie holds AES-encrypted account data. It is decrypted with the
                    // Application key and vector, the current time is appended after a comma, and
                    // the result is encrypted again and sent to the user server's relogin action
                    // with a 10000 ms timeout.
                    string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
                    string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
                    string reloginResult = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData + "", 10000, Encoding.UTF8);
                    // A non-empty reply is parsed as the account id. The stored name is the first
                    // comma-separated field of the decrypted cookie data.
                    if (reloginResult != "")
                    {
                        HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                        HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // An empty reply adds a cookie with the same name and no value, scoped to
                        // the application path and marked HttpOnly.
                        HttpCookie expiredCookie = new HttpCookie("userserveraccount");
                        expiredCookie.Path = HttpContext.Current.Request.ApplicationPath;
                        expiredCookie.Expires = System.DateTime.Now.AddDays(1.0);
                        expiredCookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(expiredCookie);
                    }
                }
                catch
                {
                    // Decryption errors, request failures and a non-numeric reply all end here and
                    // get the same replacement cookie, so the page still renders as a guest.
                    HttpCookie expiredCookie = new HttpCookie("userserveraccount");
                    expiredCookie.Path = HttpContext.Current.Request.ApplicationPath;
                    expiredCookie.Expires = System.DateTime.Now.AddDays(1.0);
                    expiredCookie.HttpOnly = true;
                    HttpContext.Current.Response.Cookies.Add(expiredCookie);
                }
            }
            result.Append("\r\n");
            if (CurrentContext.GetSession("userserveraccountid") != null)
            {
                // Control4 later shows the manage link whenever this session value is non-null.
                int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
                HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
            }
            else
            {
                HttpContext.Current.Session["enablemanageboardids"] = null;
            }
        }
        /// <summary>
        /// Loads the board for the parsed boardid. It redirects when the board is missing, not yet
        /// passed or closed. Otherwise it works out the viewer's rights and lowers _isDisplayTopic
        /// and _enableAddTopic where the board's flags deny them.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            // int.Parse throws for a boardid that is not a number.
            _dataRow2 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (_dataRow2 != null)
            {
                result.Append("\r\n");
                result.Append("\r\n");
                if (!Convert.ToBool(_dataRow2["IsPassed"]))
                {
                    HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧正在审核中") + "");
                }
                if (!Convert.ToBool(_dataRow2["IsOpened"]))
                {
                    HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧已关闭") + "");
                }
                result.Append("\r\n");
                // Membership and manager rows are looked up only for a logged-in viewer. A guest
                // keeps all four role flags false.
                if (CurrentContext.GetSession("userserveraccountid") != null)
                {
                    result.Append("\r\n");
                    DataRow3(result);
                    result.Append("\r\n");
                    DataRow4(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                // Managers are never restricted. A member is checked against the Member flags, a
                // logged-in non-member against the User flags, and a guest against the Guest
                // flags. Each tip names the least privileged role still allowed. Example: a guest
                // on a board with guest viewing off but user viewing on gets the log-in message.
                if (!_isBoardManager)
                {
                    if (_isBoardMember)
                    {
                        if (!Convert.ToBool(_dataRow2["EnableMemberViewTopic"]))
                        {
                            _isDisplayTopic = false;
                            _isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
                        }
                        if (!Convert.ToBool(_dataRow2["EnableMemberAddTopic"]))
                        {
                            _enableAddTopic = false;
                            _enableAddTopicTip = "只有本吧的吧主才能发表新贴";
                        }
                    }
                    else if (CurrentContext.GetSession("userserveraccountid") != null)
                    {
                        if (!Convert.ToBool(_dataRow2["EnableUserViewTopic"]))
                        {
                            _isDisplayTopic = false;
                            if (Convert.ToBool(_dataRow2["EnableMemberViewTopic"]))
                            {
                                _isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
                            }
                            else
                            {
                                _isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
                            }
                        }
                        if (!Convert.ToBool(_dataRow2["EnableUserAddTopic"]))
                        {
                            _enableAddTopic = false;
                            if (Convert.ToBool(_dataRow2["EnableMemberAddTopic"]))
                            {
                                _enableAddTopicTip = "只有本吧的会员才能发表新贴";
                            }
                            else
                            {
                                _enableAddTopicTip = "只有本吧的吧主才能发表新贴";
                            }
                        }
                    }
                    else
                    {
                        if (!Convert.ToBool(_dataRow2["EnableGuestViewTopic"]))
                        {
                            _isDisplayTopic = false;
                            if (Convert.ToBool(_dataRow2["EnableUserViewTopic"]))
                            {
                                _isDisplayTopicTip = "您需要先登录才能浏览其中的内容";
                            }
                            else if (Convert.ToBool(_dataRow2["EnableMemberViewTopic"]))
                            {
                                _isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
                            }
                            else
                            {
                                _isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
                            }
                        }
                        if (!Convert.ToBool(_dataRow2["EnableGuestAddTopic"]))
                        {
                            _enableAddTopic = false;
                            if (Convert.ToBool(_dataRow2["EnableUserAddTopic"]))
                            {
                                _enableAddTopicTip = "您需要先登录才能发表新贴";
                            }
                            else if (Convert.ToBool(_dataRow2["EnableMemberAddTopic"]))
                            {
                                _enableAddTopicTip = "只有本吧的会员才能发表新贴";
                            }
                            else
                            {
                                _enableAddTopicTip = "只有本吧的吧主才能发表新贴";
                            }
                        }
                    }
                }
                result.Append("\r\n");
                // The board table is released here. DataRow5 and DataRow10 each fetch the board
                // again for their own sections.
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
            else
            {
                result.Append("\r\n");
                HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧不存在") + "");
                result.Append("\r\n");
            }
        }
        /// <summary>
        /// Any membership row means the viewer has applied. Only a row with IsPassed set makes the
        /// viewer a member.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = Utility.GetBoardMember(System.Convert.ToInt32(_dataRow2["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (_dataRow3 != null)
            {
                result.Append("\r\n");
                _isAppliedBoardMember = true;
                if (Convert.ToBool(_dataRow3["IsPassed"]))
                {
                    _isBoardMember = true;
                }
                result.Append("\r\n");
                _dataRow3 = null;
            }
        }
        /// <summary>
        /// Same rule for managers: a row means applied, and IsPassed means an active manager.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = Utility.GetBoardManager(System.Convert.ToInt32(_dataRow2["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (_dataRow4 != null)
            {
                result.Append("\r\n");
                _isAppliedBoardManager = true;
                if (Convert.ToBool(_dataRow4["IsPassed"]))
                {
                    _isBoardManager = true;
                }
                result.Append("\r\n");
                _dataRow4 = null;
            }
        }

        /// <summary>
        /// Writes the whole document. This covers the head with title and meta tags, the user bar,
        /// the search header, an advertisement and the section tabs. It then writes either the
        /// topic table or the access tip, followed by the sidebar and the footer. Nothing is
        /// written if the board lookup returns null.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            _dataRow5 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (_dataRow5 != null)
            {
                // Title, keywords and description each take the board name, a fixed suffix and,
                // when settings exist, "_" and the site name.
                result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>");
                result.Append(HtmlEncode1());
                result.Append("吧");
                DataRow6(result);
                result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
                result.Append(HtmlEncode3());
                result.Append("吧");
                DataRow7(result);
                result.Append("\"/>\r\n<meta name=\"description\" content=\"");
                result.Append(HtmlEncode5());
                result.Append("吧");
                DataRow8(result);
                result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/listtopic.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
                Control4(result);
                result.Append("\r\n");
                // Mode 2 with type 1 gives the four-option search form with the board-search
                // option selected and the board name as the keyword.
                _control5BoardID = System.Convert.ToInt32(_dataRow5["ID"]);
                _control5Keyword = _dataRow5["BoardName"].ToString();
                _control5Mode = 2;
                _control5Type = 1;
                Control5(result);
                result.Append("\r\n");
                _control6Count = 1;
                Control6(result);
                result.Append("\r\n<div class=\"container\">\r\n<div class=\"containerwrap\">\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"listtopic.ashx?boardid=");
                // boardid comes from the query, so it is attribute-encoded in each tab link. The
                // link-topic tab carries the focus class.
                result.Append(HttpUtility.HtmlAttributeEncode(QueryStringboardid));
                result.Append("\">");
                result.Append(HtmlEncode9());
                result.Append("吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listelitetopic.ashx?boardid=");
                result.Append(HttpUtility.HtmlAttributeEncode(QueryStringboardid));
                result.Append("\">精品区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"listlinktopic.ashx?boardid=");
                result.Append(HttpUtility.HtmlAttributeEncode(QueryStringboardid));
                result.Append("\">链接区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listimagetopic.ashx?boardid=");
                result.Append(HttpUtility.HtmlAttributeEncode(QueryStringboardid));
                result.Append("\">图片区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listmediatopic.ashx?boardid=");
                result.Append(HttpUtility.HtmlAttributeEncode(QueryStringboardid));
                result.Append("\">音频视频区</a></li>\r\n</ul>\r\n</div>\r\n<div class=\"datagrid\">\r\n");
                // Exactly one of the two branches runs: the paged list when viewing is allowed, or
                // the tip with only the topic count.
                if (_isDisplayTopic)
                {
                    Control7(result);
                }
                result.Append("\r\n");
                if (!_isDisplayTopic)
                {
                    _control8Tip = _isDisplayTopicTip;
                    Control8(result);
                }
                result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n");
                // Control10 reads its own copies of the role flags, so these are set immediately
                // before the call.
                _control10IsAppliedBoardManager = _isAppliedBoardManager;
                _control10IsAppliedBoardMember = _isAppliedBoardMember;
                _control10IsBoardManager = _isBoardManager;
                _control10IsBoardMember = _isBoardMember;
                _control10IsDisplayTopic = _isDisplayTopic;
                Control10(result);
                result.Append("\r\n");
                Control11(result);
                result.Append("\r\n</body>\r\n</html>\r\n");
                _dataRow5.Table.Dispose();
                _dataRow5 = null;
            }
        }
        /// <summary>
        /// Encodes the board name for the title. HtmlEncode3 and HtmlEncode5 do the same for the
        /// keywords and description.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow5["BoardName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Appends "_" and the site name only when a settings row exists, so without settings the
        /// title ends right after the fixed suffix.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            _dataRow6 = Utility.GetSetting();
            if (_dataRow6 != null)
            {
                result.Append("_");
                result.Append(HtmlEncode2());
                _dataRow6 = null;
            }
        }
        private string HtmlEncode2()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow6["SiteName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        private string HtmlEncode3()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow5["BoardName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        private void DataRow7(StringBuilder result)
        {
            _dataRow7 = Utility.GetSetting();
            if (_dataRow7 != null)
            {
                result.Append("_");
                result.Append(HtmlEncode4());
                _dataRow7 = null;
            }
        }
        private string HtmlEncode4()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow7["SiteName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        private string HtmlEncode5()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow5["BoardName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        private void DataRow8(StringBuilder result)
        {
            _dataRow8 = Utility.GetSetting();
            if (_dataRow8 != null)
            {
                result.Append("_");
                result.Append(HtmlEncode6());
                _dataRow8 = null;
            }
        }
        private string HtmlEncode6()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow8["SiteName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        private void Control4(StringBuilder result)
        {
            if (_backUrl == null)
            {
                _backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
            }
            result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
            // A guest sees register and log-in links on the user server. A logged-in viewer sees
            // the account name, own-page, password and exit links instead.
            if (CurrentContext.GetSession("userserveraccountid") == null)
            {
                result.Append("\r\n<li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("registeraccount.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("login.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">登录</a></li>\r\n");
            }
            result.Append("\r\n");
            if (CurrentContext.GetSession("userserveraccountid") != null)
            {
                result.Append("\r\n<li class=\"username\"><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccount.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\"><strong>");
                result.Append(HttpUtility.HtmlEncode(CurrentContext.GetSessionString("userserveraccountname")));
                result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
                // The session account id is not encoded here; Control3 stores it as an int parsed
                // from the relogin reply.
                result.Append(CurrentContext.GetSessionString("userserveraccountid"));
                result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
                if (CurrentContext.GetSession("enablemanageboardids") != null)
                {
                    result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
                }
                result.Append("<li class=\"split\">|</li><li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccountpassword.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("login.ashx?_action=exit&backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">退出</a></li>\r\n");
            }
            result.Append("\r\n</ul>\r\n</div>");
        }
        /// <summary>
        /// Writes the logo and search form. _control5Type picks the form action and the checked
        /// radio button, and _control5Mode picks how many radio options appear.
        /// </summary>
        private void Control5(StringBuilder result)
        {
            result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
            DataRow9(result);
            result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"\r\n");
            // Types 1 to 4 map to four search handlers. Only type 4 adds the board id to the
            // action, and any other value leaves the action without a handler.
            if (_control5Type == 1)
            {
                result.Append("searchboard.ashx");
            }
            result.Append("\r\n");
            if (_control5Type == 2)
            {
                result.Append("searchi.ashx");
            }
            result.Append("\r\n");
            if (_control5Type == 3)
            {
                result.Append("searchallreply.ashx");
            }
            result.Append("\r\n");
            if (_control5Type == 4)
            {
                result.Append("searchreply.ashx?boardid=");
                result.Append(_control5BoardID.ToString());
            }
            result.Append("\r\n\">\r\n<input name=\"keyword\" value=\"");
            result.Append(HtmlEncode8());
            result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n");
            // Mode 1 offers three search targets. Mode 2 adds a fourth that searches replies in
            // this board. Each radio button rewrites the form action in the browser.
            if (_control5Mode == 1)
            {
                result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
                if (_control5Type == 1)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
                if (_control5Type == 2)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
                if (_control5Type == 3)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
            }
            result.Append("\r\n");
            if (_control5Mode == 2)
            {
                result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
                if (_control5Type == 1)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
                if (_control5Type == 2)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
                if (_control5Type == 3)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=");
                result.Append(_control5BoardID.ToString());
                result.Append("';\" ");
                if (_control5Type == 4)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
            }
            result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
        }
        /// <summary>
        /// Puts the encoded site name in the logo's alt text, or nothing when settings are absent.
        /// </summary>
        private void DataRow9(StringBuilder result)
        {
            _dataRow9 = Utility.GetSetting();
            if (_dataRow9 != null)
            {
                result.Append(HtmlEncode7());
                _dataRow9 = null;
            }
        }
        private string HtmlEncode7()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow9["SiteName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// The keyword is encoded because it fills an input's value attribute.
        /// </summary>
        private string HtmlEncode8()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_control5Keyword);
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Fetches advertisement markup from the advertisement server with a 1000 ms timeout. A
        /// reply of 30 characters or fewer is dropped. Any exception is swallowed, so a failing
        /// advertisement server never breaks the page.
        /// </summary>
        private void Control6(StringBuilder result)
        {
            try
            {
                result.Append("\r\n");
                string advertisement = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?type=media&count=" + _control6Count + "", 1000, Encoding.UTF8);
                if (advertisement.Length > 30)
                {
                    result.Append(advertisement);
                }
                result.Append("\r\n");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The board name is shortened to 30 characters with a "..." marker before encoding, so the
        /// limit applies to the name and not to the longer encoded form.
        /// </summary>
        private string HtmlEncode9()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Subtext1());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        private string Subtext1()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow5["BoardName"].ToString());
            return LordaTor.Text.Subtext(sb.ToString(), 0, 30, "...");
        }

        private void Control7(StringBuilder result)
        {
            DataPaging1(result);
        }
        /// <summary>
        /// Fetches one page of 50 link topics for the board. A null pageno means page 1, and a
        /// non-numeric pageno makes int.Parse throw. It writes the table, the total count and the
        /// pager, or a no-topics tip when nothing is returned.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            _dataPaging1 = Utility.GetLinkTopicPaging(int.Parse(QueryStringboardid), true, 50, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging1Order = "ID desc";
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                result.Append("\r\n<table id=\"thread_list_table\" width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"30\" nowrap=\"nowrap\">点击</th>\r\n<th width=\"30\" nowrap=\"nowrap\">回复</th>\r\n<th>标题</th>\r\n<th width=\"100\">作者</th>\r\n<th width=\"135\">最后回复</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                _dataPaging1Rows1RowIndex = 0;
                // Each pass renders up to two rows, and the second one gets the alternate row
                // class. Example: 5 rows render as rows 0 and 1, rows 2 and 3, then row 4 alone.
                while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
                {
                    result.Append("\r\n");
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                    result.Append("\r\n");
                    if (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
                    {
                        DataPaging1Rows1Row2(result);
                        _dataPaging1Rows1RowIndex++;
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n</tbody>\r\n</table>\r\n<div class=\"footer\">\r\n共有链接主题数<span class=\"red\">");
                // RowsCount is the total across all pages, not the number of rows shown on this
                // page.
                result.Append(_dataPaging1.RowsCount.ToString());
                result.Append("</span>个\r\n");
                DataPaging1PagingNo1(result);
                result.Append("\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("<p class=\"tip\">本吧暂时还没有链接主题</p>");
            }
            // Disposed as soon as the table is written. The Dispose method only catches the case
            // where rendering stopped earlier.
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose();
                _dataPaging1 = null;
            }
        }
        /// <summary>
        /// Writes one topic row from the row at _dataPaging1Rows1RowIndex. That includes the hit
        /// and reply counts, a title link to the reply list, an elite marker, the author and the
        /// last-reply cell.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<tr>\r\n<td nowrap=\"nowrap\">");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"].ToString());
            result.Append("</td>\r\n<td nowrap=\"nowrap\">");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode10());
            result.Append("</a>\r\n");
            if (Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"]))
            {
                result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
            }
            result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            // UserID 0 shows the author as plain encoded text, and a positive UserID links to the
            // user page. A negative value matches neither branch, so no author is written.
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) == 0)
            {
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
            }
            result.Append("\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) > 0)
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            // The flag makes the three date branches act as a first-match chain. A reply from
            // today shows hour and minute, one from earlier this year shows month-day, and an
            // older one shows year-month-day. Month and day are written without zero padding.
            _choose1IsBreak = false;
            result.Append("\r\n");
            if (_choose1IsBreak == false && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]) >= LordaTor.DateTime.GetToday())
            {
                _choose1IsBreak = true;
                _dateFormat1 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if (_dateFormat1 != null)
                {
                    result.Append(((LordaTor.DateTime)_dateFormat1).GetHour(2));
                    result.Append(":");
                    result.Append(((LordaTor.DateTime)_dateFormat1).GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (_choose1IsBreak == false && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]) >= LordaTor.DateTime.GetYearStartDate())
            {
                _choose1IsBreak = true;
                _dateFormat2 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if (_dateFormat2 != null)
                {
                    result.Append(((LordaTor.DateTime)_dateFormat2).Value.Month.ToString());
                    result.Append("-");
                    result.Append(((LordaTor.DateTime)_dateFormat2).Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (_choose1IsBreak == false)
            {
                _dateFormat3 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if (_dateFormat3 != null)
                {
                    result.Append(((LordaTor.DateTime)_dateFormat3).Value.Year.ToString());
                    result.Append("-");
                    result.Append(((LordaTor.DateTime)_dateFormat3).Value.Month.ToString());
                    result.Append("-");
                    result.Append(((LordaTor.DateTime)_dateFormat3).Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n&nbsp;&nbsp;\r\n");
            // The last replier follows the same rule as the author: 0 gives plain text, and a
            // positive id gives a link.
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0)
            {
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
            }
            result.Append("\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0)
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n</tr>\r\n");
        }
        private string HtmlEncode10()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Same layout as DataPaging1Rows1Row1, but for the second row of each pair, with the
        /// thread_alt class.
        /// </summary>
        private void DataPaging1Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<tr class=\"thread_alt\">\r\n<td nowrap=\"nowrap\">");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"].ToString());
            result.Append("</td>\r\n<td nowrap=\"nowrap\">");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode11());
            result.Append("</a>\r\n");
            if (Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"]))
            {
                result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
            }
            result.Append("\t\t\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) == 0)
            {
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
            }
            result.Append("\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) > 0)
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
            _choose2IsBreak = false;
            result.Append("\r\n");
            if (_choose2IsBreak == false && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]) >= LordaTor.DateTime.GetToday())
            {
                _choose2IsBreak = true;
                _dateFormat4 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if (_dateFormat4 != null)
                {
                    result.Append(((LordaTor.DateTime)_dateFormat4).GetHour(2));
                    result.Append(":");
                    result.Append(((LordaTor.DateTime)_dateFormat4).GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (_choose2IsBreak == false && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]) >= LordaTor.DateTime.GetYearStartDate())
            {
                _choose2IsBreak = true;
                _dateFormat5 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if (_dateFormat5 != null)
                {
                    result.Append(((LordaTor.DateTime)_dateFormat5).Value.Month.ToString());
                    result.Append("-");
                    result.Append(((LordaTor.DateTime)_dateFormat5).Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (_choose2IsBreak == false)
            {
                _dateFormat6 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if (_dateFormat6 != null)
                {
                    result.Append(((LordaTor.DateTime)_dateFormat6).Value.Year.ToString());
                    result.Append("-");
                    result.Append(((LordaTor.DateTime)_dateFormat6).Value.Month.ToString());
                    result.Append("-");
                    result.Append(((LordaTor.DateTime)_dateFormat6).Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n&nbsp;&nbsp;\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0)
            {
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
            }
            result.Append("\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0)
            {
                result.Append("<a href=\"user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n</tr>\r\n");
        }
        private string HtmlEncode11()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Picks a window of up to ten page numbers around the current page. Example with 20 pages:
        /// page 8 shows 4 to 13, page 17 shows 11 to 20 because 17+5 is not below 20, and page 3
        /// shows 1 to 10. With 10 pages or fewer, all pages show.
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
            // A single page gets no pager at all.
            if (_dataPaging1.PageCount > 1)
            {
                result.Append("\r\n<div class=\"pager\">\r\n");
                // First/previous and next/last links appear only when there are more than ten
                // pages, and not on the first or last page respectively.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", "1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                // Links before the current page run from the window start, the current page is an
                // unlinked span, and links after it run up to the window end.
                _dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
                while (_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(_dataPaging1PagingNo1PL1No.ToString());
                    result.Append("</a>");
                    _dataPaging1PagingNo1PL1No++;
                }
                result.Append("<span class=\"current\">");
                result.Append(_dataPaging1.PageNo.ToString());
                result.Append("</span>");
                _dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
                while (_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(_dataPaging1PagingNo1PR1No.ToString());
                    result.Append("</a>");
                    _dataPaging1PagingNo1PR1No++;
                }
                result.Append("\r\n");
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
        private void Control8(StringBuilder result)
        {
            DataPaging2(result);
        }
        /// <summary>
        /// Used when topics are hidden from the viewer. The same page is fetched only to show the
        /// total count under the access tip, and a guest also gets log-in and register links.
        /// </summary>
        private void DataPaging2(StringBuilder result)
        {
            _dataPaging2 = Utility.GetLinkTopicPaging(int.Parse(QueryStringboardid), true, 50, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging2Order = "BoardOrderNumber asc,ID desc";
            if (_dataPaging2 != null && _dataPaging2.RowsCount > 0)
            {
                result.Append("\r\n<p class=\"tip\">");
                result.Append(_control8Tip);
                if (CurrentContext.GetSession("userserveraccountid") == null)
                {
                    result.Append("<br/>");
                    Control9(result);
                }
                result.Append("</p>\r\n<div class=\"footer\">\r\n共有链接主题数<span class=\"red\">");
                result.Append(_dataPaging2.RowsCount.ToString());
                result.Append("</span>个\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("<p class=\"tip\">本吧暂时还没有链接主题</p>");
            }
            if (_dataPaging2 != null)
            {
                _dataPaging2.Dispose();
                _dataPaging2 = null;
            }
        }
        /// <summary>
        /// Builds the back URL the same way as Control4 if it is not set yet, then writes log-in
        /// and register links on the user server that open in the top frame.
        /// </summary>
        private void Control9(StringBuilder result)
        {
            if (_backUrl == null)
            {
                _backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
            }
            result.Append("\r\n点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("login.ashx?backurl=");
            result.Append(_backUrl);
            result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("registeraccount.ashx?backurl=");
            result.Append(_backUrl);
            result.Append("\" target=\"_top\">注册</a>）");
        }
        private void Control10(StringBuilder result)
        {
            DataRow10(result);
        }
        /// <summary>
        /// Writes the right-hand sidebar: board info with managers and member count, the viewer's
        /// membership state, recommended image topics and the board directory. Nothing is written
        /// if the board lookup returns null.
        /// </summary>
        private void DataRow10(StringBuilder result)
        {
            _dataRow10 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (_dataRow10 != null)
            {
                result.Append("\r\n<div id=\"rightpart\">\r\n<div id=\"boardinfo\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td>本吧信息</td></tr>\r\n</table>\r\n</div>\r\n<div class=\"content\">\r\n");
                DataTable1(result);
                result.Append("\r\n<p><br/></p>\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td valign=\"top\">会员:</td>\r\n<td valign=\"top\">\r\n<a href=\"#\" onclick=\"ListBoardMember(");
                result.Append(_dataRow10["ID"].ToString());
                result.Append(");return false;\">\r\n<span class=\"boardmember\">\r\n");
                // Counts the board's members, with true as the second argument, and the link opens
                // the member list through a script call.
                result.Append(Utility.GetBoardMemberCount(System.Convert.ToInt32(_dataRow10["ID"]), true));
                result.Append("\r\n</span>位\r\n</a>\r\n</td>\r\n</tr>\r\n</table>\r\n");
                // Managers see no membership block. Otherwise exactly one of three states shows:
                // member, applied and waiting, or an apply button.
                if (!_control10IsBoardManager)
                {
                    result.Append("\r\n");
                    if (_control10IsBoardMember)
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您在本吧是会员身份</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
                        result.Append(_dataRow10["ID"].ToString());
                        result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                    if (!_control10IsBoardMember && _control10IsAppliedBoardMember)
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您已经在本吧申请会员,待审核</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
                        result.Append(_dataRow10["ID"].ToString());
                        result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                    if (!_control10IsBoardMember && !_control10IsAppliedBoardMember)
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr>\r\n<td><a href=\"#\" title=\"申请加入\" alt=\"申请加入\" class=\"applyboardmember\" onclick=\"ApplyBoardMember(");
                        result.Append(_dataRow10["ID"].ToString());
                        result.Append(");return false;\"></a></td>\r\n<td>&nbsp;<a href=\"#\" onclick=\"AboutBoardMember(");
                        result.Append(_dataRow10["ID"].ToString());
                        result.Append(");return false;\">了解会员特权</a></td>\r\n</tr>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n<div style=\"clear:both;\"></div>\r\n</div>\r\n</div>\r\n");
                // Image topics are left out when the viewer may not see topics, so hidden boards
                // do not show their images in the sidebar.
                if (_control10IsDisplayTopic)
                {
                    result.Append("\r\n");
                    DataTable2(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n\r\n");
                DataTable3(result);
                result.Append("\r\n\r\n</div>\r\n");
                _dataRow10.Table.Dispose();
                _dataRow10 = null;
            }
        }
        /// <summary>
        /// Lists the board's managers. When there are fewer than three and the viewer is not a
        /// manager, it first shows either a pending-application note or an apply-for-manager link.
        /// With no managers, it shows only that block.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = Utility.GetBoardManagerTop(System.Convert.ToInt32(_dataRow10["ID"]), true, 0);
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append("\r\n");
                result.Append("\r\n");
                if (_dataTable1.Rows.Count < 3 && !_control10IsBoardManager)
                {
                    result.Append("\r\n");
                    if (_control10IsAppliedBoardManager)
                    {
                        result.Append("您已经在本吧申请吧主,待审核");
                    }
                    result.Append("\r\n");
                    if (!_control10IsAppliedBoardManager)
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
                        // A guest and a member get the apply action, while a logged-in non-member
                        // gets the about-applying action instead.
                        if (CurrentContext.GetSession("userserveraccountid") == null)
                        {
                            result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                            result.Append(_dataRow10["ID"].ToString());
                            result.Append(")\"></a>");
                        }
                        result.Append("\r\n");
                        if (CurrentContext.GetSession("userserveraccountid") != null)
                        {
                            result.Append("\r\n");
                            if (_control10IsBoardMember)
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                                result.Append(_dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                            if (!_control10IsBoardMember)
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
                                result.Append(_dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                        }
                        result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td style=\"vertical-align: top;\" nowrap=\"nowrap\">吧主:</td>\r\n<td style=\"vertical-align: top;\">\r\n<ul>\r\n");
                _dataTable1Rows1RowIndex = 0;
                while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
                {
                    DataTable1Rows1Row1(result);
                    _dataTable1Rows1RowIndex++;
                }
                result.Append("\r\n</ul>\r\n</td>\r\n</tr>\r\n</table>\r\n");
            }
            else
            {
                result.Append("\r\n");
                if (!_control10IsBoardManager)
                {
                    result.Append("\r\n");
                    if (_control10IsAppliedBoardManager)
                    {
                        result.Append("您已经在本吧申请吧主,待审核");
                    }
                    result.Append("\r\n");
                    if (!_control10IsAppliedBoardManager)
                    {
                        result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
                        if (CurrentContext.GetSession("userserveraccountid") == null)
                        {
                            result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                            result.Append(_dataRow10["ID"].ToString());
                            result.Append(")\"></a>");
                        }
                        result.Append("\r\n");
                        if (CurrentContext.GetSession("userserveraccountid") != null)
                        {
                            result.Append("\r\n");
                            if (_control10IsBoardMember)
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
                                result.Append(_dataRow10["ID"].ToString());
                                result.Append(")\"></a>");
                            }
                            result.Append("\r\n");
                            if (!_control10IsBoardMember)
                            {
                                result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
                                result.Append(_dataRow10["ID"].ToString());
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
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
        }
        /// <summary>
        /// Each manager links to the user page with an encoded name.
        /// </summary>
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<li><a href=\"user.ashx?id=");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["UserID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HttpUtility.HtmlEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["UserName"].ToString()));
            result.Append("</a><span id=\"applyboardmanager\"></span></li>\r\n");
        }
        /// <summary>
        /// Shows up to 20 recommended image topics. The first image is visible and the rest are
        /// hidden, and the page calls PlayImage on the container every 5000 ms. The inner bound is
        /// count-1 past the first row, capped at the count, so one pass covers all rows. Example: 5
        /// rows give row 0 visible, then rows 1 to 4 hidden.
        /// </summary>
        private void DataTable2(StringBuilder result)
        {
            _dataTable2Order = "";
            _dataTable2 = Utility.GetRecommendedImageTopicTop(System.Convert.ToInt32(_dataRow10["ID"]), 20);
            if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
            {
                result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td><a href=\"listimagetopic.ashx?boardid=");
                result.Append(_dataRow10["ID"].ToString());
                result.Append("\" target=\"_self\">图片主题</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n");
                _dataTable2Rows1RowIndex = 0;
                while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
                {
                    DataTable2Rows1Row1(result);
                    _dataTable2Rows1RowIndex++;
                    int endIndex = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);
                    if (endIndex > _dataTable2.Rows.Count)
                    {
                        endIndex = _dataTable2.Rows.Count;
                    }
                    while (_dataTable2Rows1RowIndex < endIndex)
                    {
                        DataTable2Rows1Row2(result);
                        _dataTable2Rows1RowIndex++;
                    }
                }
                result.Append("\r\n</div>\r\n</div>\r\n<script>\r\nsetInterval(\"PlayImage('imagetopiccontent')\",5000);\r\n</script>\r\n");
            }
            if (_dataTable2 != null)
            {
                _dataTable2.Dispose();
                _dataTable2 = null;
            }
        }
        /// <summary>
        /// Visible first image. Its URL is attribute-encoded and its title is HTML-encoded.
        /// </summary>
        private void DataTable2Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\"><img src=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
            result.Append("\" title=\"");
            result.Append(HtmlEncode12());
            result.Append("\"></a>");
        }
        private string HtmlEncode12()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Same markup with display:none, for the images after the first.
        /// </summary>
        private void DataTable2Rows1Row2(StringBuilder result)
        {
            result.Append("<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\" style=\"display:none;\"><img src=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
            result.Append("\" title=\"");
            result.Append(HtmlEncode13());
            result.Append("\"></a>\r\n");
        }
        private string HtmlEncode13()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Requests 21 random boards but lists at most 20. Each pass writes up to 20 names, then
        /// the empty Row2 method consumes one row. Example: 21 rows list rows 0 to 19, row 20 is
        /// consumed without output, and the "more" link appears because the count exceeds 20.
        /// </summary>
        private void DataTable3(StringBuilder result)
        {
            _dataTable3Order = "ID asc";
            _dataTable3 = Utility.GetRandomBoardTop(21);
            if (_dataTable3 != null && _dataTable3.Rows.Count > 0)
            {
                result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">贴吧目录</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n<ul>\r\n");
                _dataTable3Rows1RowIndex = 0;
                while (_dataTable3.Rows.Count > _dataTable3Rows1RowIndex)
                {
                    result.Append("\r\n");
                    int endIndex = _dataTable3Rows1RowIndex + 20;
                    if (endIndex > _dataTable3.Rows.Count)
                    {
                        endIndex = _dataTable3.Rows.Count;
                    }
                    while (_dataTable3Rows1RowIndex < endIndex)
                    {
                        DataTable3Rows1Row1(result);
                        _dataTable3Rows1RowIndex++;
                    }
                    result.Append("\r\n");
                    if (_dataTable3.Rows.Count > _dataTable3Rows1RowIndex)
                    {
                        DataTable3Rows1Row2(result);
                        _dataTable3Rows1RowIndex++;
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                if (_dataTable3.Rows.Count > 20)
                {
                    result.Append("<li><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">更多&gt;&gt;</a></li>");
                }
                result.Append("\r\n</ul>\r\n</div>\r\n</div>\r\n");
            }
            if (_dataTable3 != null)
            {
                _dataTable3.Dispose();
                _dataTable3 = null;
            }
        }
        private void DataTable3Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<li><a href=\"listtopic.ashx?boardid=");
            result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode14());
            result.Append("</a></li>\r\n");
        }
        private string HtmlEncode14()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Subtext2());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
        /// <summary>
        /// Board names in the directory are cut to 20 characters with a ".." marker before
        /// encoding.
        /// </summary>
        private string Subtext2()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["BoardName"].ToString());
            return LordaTor.Text.Subtext(sb.ToString(), 0, 20, "..");
        }
        private void DataTable3Rows1Row2(StringBuilder result)
        {
        }
        private void Control11(StringBuilder result)
        {
            DataRow11(result);
        }
        /// <summary>
        /// Writes the site footer from settings. The ICP text appears as an encoded link only when
        /// it is non-empty.
        /// </summary>
        private void DataRow11(StringBuilder result)
        {
            _dataRow11 = Utility.GetSetting();
            if (_dataRow11 != null)
            {
                result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
                result.Append(_dataRow11["Copyright"].ToString());
                result.Append("&nbsp;\r\n");
                if (_dataRow11["ICP"].ToString() != "")
                {
                    result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
                    result.Append(HtmlEncode15());
                    result.Append("</a>&nbsp;");
                }
                result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
                result.Append(_dataRow11["TrackingCodes"].ToString());
                result.Append("</p>\r\n</div>\r\n");
                _dataRow11 = null;
            }
        }
        private string HtmlEncode15()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow11["ICP"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }
    }
}
