/*
 * Renders, as one HTML string, the page that searches the replies of a single board for a keyword,
 * either for a live request or as a static file whose name is built from the same parameters. The
 * caller fills the public query-string and form fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which empties the shared Result builder and appends a
 * checking pass followed by the page body. The checking pass loads site settings, caches server
 * URLs in application state, restores a login from a cookie, checks the board and keyword with
 * redirects, and works out the viewer's role flags. The body later reads those flags to choose
 * between the result list and a tip. Each Control and DataRow method appends one fragment to the
 * builder it is given, usually after fetching a row through Utility, and several share per-request
 * state through private fields such as the current result row index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Xml;

using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
    /// <summary>
    /// Holds per-request state, so one instance serves one page build; the DataTables behind the
    /// fetched rows are released either by the method that loaded them or by Dispose.
    /// </summary>
    public class searchreply : IDisposable
    {
        /// <summary>
        /// Raw request inputs that the caller sets before generating. A null or blank boardid sends
        /// a redirect in Control1, and the body parses boardid and pageno with int.Parse, so a
        /// non-numeric value throws FormatException there.
        /// </summary>
        public string QueryStringboardid;
        public string QueryStringpageno;
        public string QueryStringkeyword;
        /// <summary>
        /// All posted keyword values. They are read only when QueryStringkeyword is null, and are
        /// then joined with commas, so the posted values "a" and "b" give the keyword "a,b".
        /// </summary>
        public string[] Formkeyword;
        /// <summary>
        /// Untrimmed keyword picked in Load; it feeds URLs, the title, the ad request and the
        /// no-results message, while _keyword holds the trimmed form used for the search and
        /// highlighting.
        /// </summary>
        private string _requestkeyword;
        private string _physicalApplicationPath;
        private string _directoryPath;
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Output of GetBaseUrl(null): this page's own address with every current parameter, later
        /// trimmed into the back URL that login and register links carry.
        /// </summary>
        private string _Url;
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataRow _dataRow3;
        private DataRow _dataRow4;
        private DataRow _dataRow5;
        private DataRow _dataRow6;
        /// <summary>
        /// Inputs for Control6, assigned by DataRow5 just before the call. Mode 2 draws four
        /// search-type radio buttons, and type 4 makes this board's search the form action and the
        /// checked button.
        /// </summary>
        private int _control6Mode;
        private int _control6Type;
        private string _control6Keyword;
        private int _control6BoardID;
        private DataRow _dataRow7;
        /// <summary>
        /// Search result page returned by Utility.GetReplyPaging; DataPaging1 disposes it and sets
        /// it to null once the list and pager are written.
        /// </summary>
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        private DataRow _dataRow8;
        /// <summary>
        /// Inputs for Control8: how many ads to request and which keyword to send with the request.
        /// </summary>
        private int _control8Count;
        private string _control8Keyword;
        private DataRow _dataRow9;
        /// <summary>
        /// Index of the result row being rendered. DataPaging1Rows1Row1 and the DataRow10 to
        /// DataRow15 helpers all read the current row through it, so it must stay fixed while one
        /// row is written.
        /// </summary>
        private int _dataPaging1Rows1RowIndex;
        private DataRow _dataRow10;
        private DataRow _dataRow11;
        private DataRow _dataRow12;
        private DataRow _dataRow13;
        private DataRow _dataRow14;
        private DataRow _dataRow15;
        private DateTime? _dateFormat1;
        /// <summary>
        /// Window of page numbers the pager shows, plus the two loop counters that walk the numbers
        /// to the left and right of the current page.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        private DataRow _dataRow16;
        private DataRow _dataRow17;
        private DataRow _dataRow18;
        private DataRow _dataRow19;
        /// <summary>
        /// Role flags set by DataRow3 and DataRow4 during Control1; DataRow2 reads them straight
        /// after to decide whether replies may be listed.
        /// </summary>
        private bool _isBoardMember;
        private bool _isBoardManager;
        /// <summary>
        /// Message shown instead of results when _isDisplayReply is false; DataRow2 picks it from
        /// the board's permission columns.
        /// </summary>
        private string _isDisplayReplyTip;
        private string _keyword;
        /// <summary>
        /// Tick counts taken around the search call; their difference gives the elapsed time
        /// printed in the result header.
        /// </summary>
        private long _beginTicks;
        private long _endTicks;
        /// <summary>
        /// Encoded back URL, built on first use by Control5 or Control9 and then shared, so both
        /// link sets return to the same address.
        /// </summary>
        private string _backUrl;
        /// <summary>
        /// Reset to false for every result row and set to true only when the reply, its topic and
        /// the topic's board all pass the checks in DataPaging1Rows1Row1, DataRow13 and DataRow14.
        /// </summary>
        private bool _isReplyOpened;
        /// <summary>
        /// The same builder is returned by both Generate methods and emptied at the start of every
        /// Load, so a second generation overwrites text that a reference from the first call still
        /// points to.
        /// </summary>
        public StringBuilder Result = new StringBuilder(8070);
        /// <summary>
        /// Starts true and only DataRow2 turns it off, when the viewer's role is not allowed to
        /// list this board's replies.
        /// </summary>
        private bool _isDisplayReply = true;

        /// <summary>
        /// physicalApplicationPath must locate application.config for Control2; directoryPath is
        /// put in front of the address GetBaseUrl builds.
        /// </summary>
        public searchreply(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        /// <summary>
        /// Finalizer path; it runs the same release code as Dispose(), since Dispose(bool) does not
        /// branch on its argument.
        /// </summary>
        ~searchreply()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases only the fields whose rows come from GetBoard or GetTopic, along with the
        /// paging object; settings rows and the member and manager rows are never disposed here.
        /// Each of these fields is normally disposed and set to null by the method that filled it,
        /// so this acts only on fields left set when rendering stopped before that method reached
        /// its own cleanup.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!(_dataRow2 == null))
            {
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
            if (!(_dataRow5 == null))
            {
                _dataRow5.Table.Dispose();
                _dataRow5 = null;
            }
            if (!(_dataPaging1 == null))
            {
                _dataPaging1.Dispose();
                _dataPaging1 = null;
            }
            if (!(_dataRow9 == null))
            {
                _dataRow9.Table.Dispose();
                _dataRow9 = null;
            }
            if (!(_dataRow10 == null))
            {
                _dataRow10.Table.Dispose();
                _dataRow10 = null;
            }
            if (!(_dataRow11 == null))
            {
                _dataRow11.Table.Dispose();
                _dataRow11 = null;
            }
            if (!(_dataRow12 == null))
            {
                _dataRow12.Table.Dispose();
                _dataRow12 = null;
            }
            if (!(_dataRow13 == null))
            {
                _dataRow13.Table.Dispose();
                _dataRow13 = null;
            }
            if (!(_dataRow14 == null))
            {
                _dataRow14.Table.Dispose();
                _dataRow14 = null;
            }
            if (!(_dataRow15 == null))
            {
                _dataRow15.Table.Dispose();
                _dataRow15 = null;
            }
            if (!(_dataRow17 == null))
            {
                _dataRow17.Table.Dispose();
                _dataRow17 = null;
            }
        }

        /// <summary>
        /// Standard dispose pattern: releasing here makes the finalizer unnecessary, so it is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dynamic mode makes GetUrl produce query-string links such as
        /// searchreply.ashx?boardid=3&amp;pageno=2 for the pager.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// Static mode makes the pager and the returned fileName use flat names. For boardid 3,
        /// page 2, no keyword and extension ".htm", fileName is "searchreplyboardid3pageno2.htm".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string @extension)
        {
            _isStaticMode = true;
            _generateFileExtension = @extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// Order matters: the keyword must be chosen before GetBaseUrl reads it, and Control1 must
        /// run before DataRow5 because it sets the visibility flags and the trimmed keyword the
        /// body uses.
        /// </summary>
        private void Load()
        {
            // The query string takes precedence; form values are only used when no keyword arrived
            // in the URL, and if neither exists _requestkeyword stays null and Control1 redirects.
            if (QueryStringkeyword != null)
            {
                _requestkeyword = QueryStringkeyword;
            }
            else if (Formkeyword != null)
            {
                _requestkeyword = string.Join(",", Formkeyword);
            }
            _Url = GetBaseUrl(null);
            StringBuilder Result = this.Result;
            // Clears text left from an earlier generation, since the builder is a field reused
            // across calls.
            if (Result.Length > 0)
            {
                Result.Remove(0, Result.Length);
            }
            Control1(Result);
            Result.Append("\r\n");
            Control4(Result);
            Result.Append("\r\n");
            DataRow5(Result);
        }

        /// <summary>
        /// Rebuilds this page's query string leaving out the given key, and ends with "&amp;"
        /// whenever at least one parameter was added. The flag isFirst stays true until the
        /// first parameter, which decides whether to write an "&amp;" before the next one.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            // Example: with directoryPath "/", boardid 3, no pageno and keyword "a b", the result
            // is "/searchreply.ashx?boardid=3&keyword=a+b&", because UrlEncode turns the space
            // into a plus sign.
            string url = _directoryPath + "searchreply.ashx?";
            bool isFirst = true;
            if (key != "boardid" && !string.IsNullOrEmpty(QueryStringboardid))
            {
                isFirst = false;
                url += "boardid=" + QueryStringboardid;
            }
            if (key != "pageno" && !string.IsNullOrEmpty(QueryStringpageno))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url += "pageno=" + QueryStringpageno;
                }
                else
                {
                    url += "&" + "pageno=" + QueryStringpageno;
                }
            }
            if (key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                }
                else
                {
                    url += "&" + "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                }
            }
            if (!isFirst)
            {
                url += "&";
            }
            return url;
        }

        /// <summary>
        /// Builds a link to this page with one parameter replaced by value; key null keeps every
        /// current parameter. Empty current values are left out, but a replaced key is always
        /// written, even with an empty value.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            if (_isStaticMode)
            {
                // Static names have no separators: each parameter name is followed directly by its
                // value and the extension is added at the end, e.g.
                // "searchreplyboardid3pageno5keywordabc.htm".
                string url;
                url = "searchreply";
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
                if (key == "keyword")
                {
                    url += "keyword" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(_requestkeyword))
                {
                    url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
                }
                url += _generateFileExtension;
                return url;
            }
            else
            {
                // Unlike GetBaseUrl this form has no directory prefix and no trailing "&", e.g.
                // "searchreply.ashx?boardid=3&pageno=5".
                string url = "searchreply.ashx?";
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
                        url += "&" + "pageno=" + value;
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
                        url += "&" + "pageno=" + QueryStringpageno;
                    }
                }
                if (key == "keyword")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "keyword=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&" + "keyword=" + HttpUtility.UrlEncode(value);
                    }
                }
                else if (!string.IsNullOrEmpty(_requestkeyword))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                    {
                        url += "&" + "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
                return url;
            }
        }

        /// <summary>
        /// Checking pass: loads settings and server URLs, restores login, then checks the inputs
        /// before DataRow2 checks the board and sets the role flags. Nothing here produces visible
        /// markup, only line breaks.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append("\r\n");
            // A missing or whitespace-only board id gets the same message page; the check must
            // come before DataRow2, which parses the id.
            if (QueryStringboardid == null)
            {
                System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
            }
            else if (QueryStringboardid.Trim() == "")
            {
                System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
            }
            // A missing keyword sends the user to the board's topic list, while a keyword that is
            // blank after trimming goes to the index page; otherwise the trimmed form becomes
            // _keyword.
            if (_requestkeyword == null)
            {
                System.Web.HttpContext.Current.Response.Redirect("listtopic.ashx?boardid=" + QueryStringboardid);
            }
            else
            {
                _keyword = _requestkeyword.Trim();
                if (_keyword == "")
                {
                    System.Web.HttpContext.Current.Response.Redirect("index.ashx?boardid=" + QueryStringboardid);
                }
            }
            result.Append("\r\n");
            DataRow2(result);
        }

        /// <summary>
        /// Loads site settings first (which can end the response for a closed site), then fills
        /// application state once per application: the presence of "htiebaurl" marks that the
        /// server URLs are already cached.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");
            if (CurrentContext.GetApplication("htiebaurl") == null)
            {
                string Url;
                Url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if (Url.IndexOf('?') > -1)
                {
                    Url = Url.Substring(0, Url.IndexOf('?'));
                }
                Url = Url.Substring(0, Url.LastIndexOf('/') + 1);
                XmlDocument applicationDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
                // The nextclienturl key gates the whole server block, and the serverurl key gates
                // the URL, key and vector together, so a block is only read from
                // application.config when its key is absent.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        // Resolution rules for a configured server URL: empty means the base URL
                        // itself, a leading slash means a path on the current scheme and host, a
                        // value without "://" is relative to the base URL, and anything else is
                        // used unchanged.
                        string adminserverUrl = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (adminserverUrl == "")
                        {
                            adminserverUrl = Url;
                        }
                        else if (adminserverUrl[0] == '/')
                        {
                            string host = Url.Substring(Url.IndexOf("://") + 3);
                            adminserverUrl = Url.Substring(0, Url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + adminserverUrl;
                        }
                        else if (adminserverUrl.IndexOf("://") < 0)
                        {
                            adminserverUrl = Url + adminserverUrl;
                        }
                        System.Web.HttpContext.Current.Application["adminserverurl"] = adminserverUrl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string userserverUrl = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (userserverUrl == "")
                        {
                            userserverUrl = Url;
                        }
                        else if (userserverUrl[0] == '/')
                        {
                            string host = Url.Substring(Url.IndexOf("://") + 3);
                            userserverUrl = Url.Substring(0, Url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + userserverUrl;
                        }
                        else if (userserverUrl.IndexOf("://") < 0)
                        {
                            userserverUrl = Url + userserverUrl;
                        }
                        System.Web.HttpContext.Current.Application["userserverurl"] = userserverUrl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // The ad server URL follows the same resolution rules as the other two servers but
                // stores no key or vector.
                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string advertisementserverUrl = applicationDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (advertisementserverUrl == "")
                    {
                        advertisementserverUrl = Url;
                    }
                    else if (advertisementserverUrl[0] == '/')
                    {
                        string host = Url.Substring(Url.IndexOf("://") + 3);
                        advertisementserverUrl = Url.Substring(0, Url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + advertisementserverUrl;
                    }
                    else if (advertisementserverUrl.IndexOf("://") < 0)
                    {
                        advertisementserverUrl = Url + advertisementserverUrl;
                    }
                    System.Web.HttpContext.Current.Application["advertisementserverurl"] = advertisementserverUrl;
                }
                // Written last, so if reading application.config throws partway, this marker stays
                // unset and a later request reads the file again.
                System.Web.HttpContext.Current.Application["htiebaurl"] = Url;
            }
        }

        /// <summary>
        /// Stops the whole request when the site-wide IsOpened setting is false, writing the
        /// HTML-encoded close reason with line breaks turned into &lt;br/&gt; before calling
        /// Response.End.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = Utility.GetSetting();
            if (!(_dataRow1 == null))
            {
                result.Append("\r\n");
                if (!Convert.ToBool(_dataRow1["IsOpened"]))
                {
                    result.Append("\r\n");
                    result.Append("<p>\r\n");
                    result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    System.Web.HttpContext.Current.Response.End();
                    result.Append("\r\n");
                    result.Append("</p>\r\n");
                }
                result.Append("\r\n");
                _dataRow1 = null;
            }
        }

        /// <summary>
        /// Restores a login from the "userserveraccount" cookie when the session has none, then
        /// refreshes the list of boards the user may manage. It relies on Control2 having stored
        /// the user server URL, key and vector.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                try
                {
                    string userserveraccountname;
                    // The cookie's data value is AES-decrypted with the application's user server
                    // key and vector; its text before the first comma is taken as the account
                    // name.
                    userserveraccountname = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
                    string data;
                    // The decrypted text and the current time are re-encrypted and sent to the
                    // user server's relogin action; a non-empty reply is taken as the account id.
                    data = Security.AESEncrypt(userserveraccountname + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
                    string loginAccountResult;
                    loginAccountResult = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
                    if (loginAccountResult != "")
                    {
                        // int.Parse throws on a non-numeric reply, which lands in the catch below
                        // and clears the cookie like an empty reply does.
                        System.Web.HttpContext.Current.Session["userserveraccountid"] = int.Parse(loginAccountResult);
                        System.Web.HttpContext.Current.Session["userserveraccountname"] = userserveraccountname.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // Overwrites the browser's cookie with a new one of the same name and
                        // application path that holds no values, expiring one day ahead and marked
                        // HttpOnly.
                        System.Web.HttpCookie userserveraccountCookie;
                        userserveraccountCookie = new System.Web.HttpCookie("userserveraccount");
                        userserveraccountCookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                        userserveraccountCookie.Expires = System.DateTime.Now.AddDays(1.0);
                        userserveraccountCookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(userserveraccountCookie);
                    }
                }
                catch
                {
                    System.Web.HttpCookie userserveraccountCookie;
                    userserveraccountCookie = new System.Web.HttpCookie("userserveraccount");
                    userserveraccountCookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                    userserveraccountCookie.Expires = System.DateTime.Now.AddDays(1.0);
                    userserveraccountCookie.HttpOnly = true;
                    System.Web.HttpContext.Current.Response.Cookies.Add(userserveraccountCookie);
                }
            }
            result.Append("\r\n");
            // Recomputed on every request, so changes to a user's manager rights show up without a
            // new login; Control5 uses this value to show the manage link.
            if (CurrentContext.GetSession("userserveraccountid") != null)
            {
                int[] enableManageBoardIDs;
                enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
                System.Web.HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
            }
            else
            {
                System.Web.HttpContext.Current.Session["enablemanageboardids"] = null;
            }
        }

        /// <summary>
        /// Fetches the requested board, redirects when it is missing, unapproved or closed, and
        /// decides whether the current viewer may list its replies. The row must stay loaded until
        /// DataRow3 and DataRow4 have read its ID, and is disposed at the end.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (!(_dataRow2 == null))
            {
                result.Append("\r\n");
                result.Append("\r\n");
                if (!Convert.ToBool(_dataRow2["IsPassed"]))
                {
                    result.Append("\r\n");
                    System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您搜索的贴吧正在审核中"));
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                if (!Convert.ToBool(_dataRow2["IsOpened"]))
                {
                    result.Append("\r\n");
                    System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您搜索的贴吧已关闭"));
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                // Only logged-in users can be members or managers, so guests skip both lookups and
                // keep both flags false.
                if (CurrentContext.GetSession("userserveraccountid") != null)
                {
                    result.Append("\r\n");
                    DataRow3(result);
                    result.Append("\r\n");
                    DataRow4(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                // Managers always see replies. Members need EnableMemberViewReply, other logged-in
                // users need EnableUserViewReply, and guests need EnableGuestViewReply. When
                // access is refused, the tip names the lowest role whose flag is set; for a guest
                // on a board with only EnableMemberViewReply on, the member-level message is
                // chosen.
                if (!_isBoardManager)
                {
                    if (_isBoardMember)
                    {
                        if (!Convert.ToBool(_dataRow2["EnableMemberViewReply"]))
                        {
                            _isDisplayReply = false;
                            _isDisplayReplyTip = "只有本吧的吧主才能搜索其中的帖子";
                        }
                    }
                    else if (CurrentContext.GetSession("userserveraccountid") != null)
                    {
                        if (!Convert.ToBool(_dataRow2["EnableUserViewReply"]))
                        {
                            _isDisplayReply = false;
                            if (Convert.ToBool(_dataRow2["EnableMemberViewReply"]))
                            {
                                _isDisplayReplyTip = "只有本吧的会员才能搜索其中的帖子";
                            }
                            else
                            {
                                _isDisplayReplyTip = "只有本吧的吧主才能搜索其中的帖子";
                            }
                        }
                    }
                    else if (!Convert.ToBool(_dataRow2["EnableGuestViewReply"]))
                    {
                        _isDisplayReply = false;
                        if (Convert.ToBool(_dataRow2["EnableUserViewReply"]))
                        {
                            _isDisplayReplyTip = "您需要先登录才能搜索其中的帖子";
                        }
                        else if (Convert.ToBool(_dataRow2["EnableMemberViewReply"]))
                        {
                            _isDisplayReplyTip = "只有本吧的会员才能搜索其中的帖子";
                        }
                        else
                        {
                            _isDisplayReplyTip = "只有本吧的吧主才能搜索其中的帖子";
                        }
                    }
                }
                result.Append("\r\n");
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
            else
            {
                result.Append("\r\n");
                System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您搜索的贴吧不存在"));
                result.Append("\r\n");
            }
        }

        /// <summary>
        /// Marks the viewer as a member only when a membership row exists and is approved
        /// (IsPassed).
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = Utility.GetBoardMember(System.Convert.ToInt32(_dataRow2["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (!(_dataRow3 == null))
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
        /// Marks the viewer as a manager only when a manager row exists and is approved (IsPassed).
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = Utility.GetBoardManager(System.Convert.ToInt32(_dataRow2["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (!(_dataRow4 == null))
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
        /// Appends nothing; Load still writes a line break on each side of it.
        /// </summary>
        private void Control4(StringBuilder result)
        {
        }

        /// <summary>
        /// Converts a count into a 30-per-page page number by rounding up: 60 gives 2 and 61 gives
        /// 3, while 0 gives page 0.
        /// </summary>
        private int GetPageNo(int rowsCount)
        {
            if (rowsCount % 30 == 0)
            {
                return rowsCount / 30;
            }
            else
            {
                return (int)(rowsCount / 30) + 1;
            }
        }

        /// <summary>
        /// Writes the full HTML document: head, user bar, search form, then either the result list
        /// or the access tip, and the footer. If the board lookup returns null here nothing is
        /// appended, so the page body is empty.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            _dataRow5 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (!(_dataRow5 == null))
            {
                result.Append("\r\n" + "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n");
                DataRow6(result);
                result.Append("\r\n" + "<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/search.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
                Control5(result);
                result.Append("\r\n");
                // Configures the shared search form for this page: four radio buttons with this
                // board's search selected, and the trimmed keyword as its value.
                _control6BoardID = System.Convert.ToInt32(_dataRow5["ID"]);
                _control6Keyword = _keyword;
                _control6Mode = 2;
                _control6Type = 4;
                Control6(result);
                result.Append("\r\n");
                if (_isDisplayReply)
                {
                    Control7(result);
                }
                result.Append("\r\n");
                // When listing is refused the tip replaces the result list; guests also get login
                // and register links, since logging in may grant access.
                if (!_isDisplayReply)
                {
                    result.Append("\r\n" + "<table class=\"header\" width=\"100%\" align=\"center\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td nowrap=\"nowrap\">");
                    DataRow18(result);
                    result.Append("</td>\r\n<td align=\"right\" nowrap=\"nowrap\"></td>\r\n</tr>\r\n</table>\r\n<p class=\"tip\">\r\n");
                    result.Append(_isDisplayReplyTip);
                    result.Append("\r\n");
                    if (CurrentContext.GetSession("userserveraccountid") == null)
                    {
                        result.Append("<br/>");
                        Control9(result);
                    }
                    result.Append("\r\n" + "</p>\r\n");
                }
                result.Append("\r\n");
                Control10(result);
                result.Append("\r\n" + "</body>\r\n</html>\r\n");
                _dataRow5.Table.Dispose();
                _dataRow5 = null;
            }
        }

        /// <summary>
        /// Title, keywords meta and description meta all use the same pattern: HTML-encoded site
        /// name, an underscore, then the HTML-encoded untrimmed keyword.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            _dataRow6 = Utility.GetSetting();
            if (!(_dataRow6 == null))
            {
                result.Append("<title>");
                result.Append(HtmlEncode1());
                result.Append("_");
                result.Append(HtmlEncode2());
                result.Append("</title>" + "\r\n" + "<meta name=\"keywords\" content=\"");
                result.Append(HtmlEncode3());
                result.Append("_");
                result.Append(HtmlEncode4());
                result.Append("\"/>" + "\r\n" + "<meta name=\"description\" content=\"");
                result.Append(HtmlEncode5());
                result.Append("_");
                result.Append(HtmlEncode6());
                result.Append("\"/>");
                _dataRow6 = null;
            }
        }

        /// <summary>
        /// HtmlEncode1, 3 and 5 return the site name and HtmlEncode2, 4 and 6 return the untrimmed
        /// keyword, each HTML-encoded; they read _dataRow6, so they are only valid while DataRow6
        /// holds it.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow6["SiteName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode2()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode3()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow6["SiteName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode4()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode5()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow6["SiteName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode6()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// User bar: guests get register and login links, logged-in users get account, personal
        /// page, password and logout links; every user-server link carries the back URL.
        /// </summary>
        private void Control5(StringBuilder result)
        {
            if (_backUrl == null)
            {
                // The page address has its trailing "?" and then its trailing "&" trimmed before
                // encoding, so with no parameters "searchreply.ashx?" becomes "searchreply.ashx",
                // joined to the cached site URL.
                _backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
            }
            result.Append("\r\n" + "<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
            if (CurrentContext.GetSession("userserveraccountid") == null)
            {
                result.Append("\r\n" + "<li><a href=\"");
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
                result.Append("\r\n" + "<li class=\"username\"><a href=\"");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccount.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\"><strong>");
                result.Append(CurrentContext.GetSessionString("userserveraccountname"));
                result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
                result.Append(CurrentContext.GetSessionString("userserveraccountid"));
                result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
                // The manage link appears whenever Control3 stored a non-null board id list for
                // the session.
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
            result.Append("\r\n" + "</ul>\r\n</div>");
        }

        /// <summary>
        /// Shared search box. The form action and the checked radio button follow _control6Type (1
        /// to 4), and mode 1 or 2 decides whether three buttons or four are drawn; only mode 2 adds
        /// the button that searches this board.
        /// </summary>
        private void Control6(StringBuilder result)
        {
            result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>" + "\r\n" + "<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
            DataRow7(result);
            result.Append("\"/></a></td>" + "\r\n" + "<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"" + "\r\n" + "");
            // Exactly one of these four blocks writes the action, so any type outside 1 to 4
            // leaves the action attribute holding only line breaks.
            if (_control6Type == 1)
            {
                result.Append("searchboard.ashx");
            }
            result.Append("" + "\r\n" + "");
            if (_control6Type == 2)
            {
                result.Append("searchi.ashx");
            }
            result.Append("" + "\r\n" + "");
            if (_control6Type == 3)
            {
                result.Append("searchallreply.ashx");
            }
            result.Append("" + "\r\n" + "");
            if (_control6Type == 4)
            {
                result.Append("searchreply.ashx?boardid=");
                result.Append(_control6BoardID.ToString());
            }
            result.Append("" + "\r\n" + "\">\r\n<input name=\"keyword\" value=\"");
            result.Append(HtmlEncode8());
            result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>" + "\r\n" + "");
            if (_control6Mode == 1)
            {
                result.Append("\r\n" + "<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
                if (_control6Type == 1)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
                if (_control6Type == 2)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
                if (_control6Type == 3)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
            }
            result.Append("" + "\r\n" + "");
            // The fourth button's script sets the action back to this board's search, using the
            // same board id as the form action.
            if (_control6Mode == 2)
            {
                result.Append("\r\n" + "<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
                if (_control6Type == 1)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
                if (_control6Type == 2)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
                if (_control6Type == 3)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=");
                result.Append(_control6BoardID.ToString());
                result.Append("';\" ");
                if (_control6Type == 4)
                {
                    result.Append("checked");
                }
                result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
            }
            result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
        }

        /// <summary>
        /// Writes the HTML-encoded site name into the logo's alt text; nothing is written if
        /// settings are missing.
        /// </summary>
        private void DataRow7(StringBuilder result)
        {
            _dataRow7 = Utility.GetSetting();
            if (!(_dataRow7 == null))
            {
                result.Append(HtmlEncode7());
                _dataRow7 = null;
            }
        }

        private string HtmlEncode7()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow7["SiteName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Fills the search box with the trimmed keyword that DataRow5 copied into
        /// _control6Keyword.
        /// </summary>
        private string HtmlEncode8()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_control6Keyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// The start time is taken before DataPaging1 runs the search, so the time shown covers the
        /// query only, not the rendering of rows.
        /// </summary>
        private void Control7(StringBuilder result)
        {
            result.Append("<div class=\"datalist\">" + "\r\n");
            _beginTicks = System.DateTime.Now.Ticks;
            result.Append("" + "\r\n" + "");
            DataPaging1(result);
            result.Append("" + "\r\n" + "</div>");
        }

        /// <summary>
        /// Runs the search and writes either the header, ads, board name, result rows and pager, or
        /// a no-results message naming the board and keyword. The paging object is disposed at the
        /// end on both branches.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            // pageno defaults to 1 when absent; the boolean and the value 10 are passed to
            // GetReplyPaging as they stand.
            _dataPaging1 = Utility.GetReplyPaging(int.Parse(QueryStringboardid), true, _keyword, 10, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging1Order = "ID asc";
            // A null result and a result with no rows both take the no-results branch.
            if (!(_dataPaging1 == null) && _dataPaging1.RowsCount > 0)
            {
                result.Append("\r\n");
                _endTicks = System.DateTime.Now.Ticks;
                result.Append("\r\n" + "<table class=\"header\" width=\"100%\" align=\"center\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td nowrap=\"nowrap\">\r\n");
                DataRow8(result);
                result.Append("\r\n" + "</td>\r\n<td align=\"right\" nowrap=\"nowrap\">\r\n搜索一下,找到相关帖子");
                result.Append(_dataPaging1.RowsCount.ToString());
                result.Append("篇,用时");
                // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds:
                // 1,234,567 ticks print as 0.123.
                result.Append(Math.Round((double)(_endTicks - _beginTicks) / 10000000, 3));
                result.Append("秒\r\n" + "</td>\r\n</tr>\r\n</table>\r\n");
                // Up to five ads are requested for the untrimmed keyword.
                _control8Count = 5;
                _control8Keyword = _requestkeyword;
                Control8(result);
                result.Append("\r\n" + "<table width=\"100%\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td align=\"left\">\r\n以下是在<a href=\"listtopic.ashx?boardid=");
                result.Append(QueryStringboardid);
                result.Append("\"><font color=\"red\">");
                DataRow9(result);
                result.Append("</font></a>吧的搜索结果\r\n" + "</td>\r\n</tr>\r\n</table>\r\n");
                _dataPaging1Rows1RowIndex = 0;
                // Each pass writes one row of the current page; the loop is bound by the rows
                // actually returned, not by RowsCount, which counts all matches.
                while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
                {
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                }
                result.Append("\r\n");
                DataPaging1PagingNo1(result);
                result.Append("\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("\r\n" + "<table class=\"header\" width=\"100%\" align=\"center\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td nowrap=\"nowrap\">\r\n");
                DataRow16(result);
                result.Append("\r\n" + "</td>\r\n<td align=\"right\" nowrap=\"nowrap\">&nbsp;</td>\r\n</tr>\r\n</table>\r\n<div style=\"margin: 0pt 0pt 0pt 15px; font-size: 14px; line-height: 20px;\">\r\n抱歉,在<a href=\"listtopic.ashx?boardid=");
                result.Append(QueryStringboardid);
                result.Append("\">");
                DataRow17(result);
                result.Append("</a>吧中,没有找到与“<font color=\"#c60a00\">");
                result.Append(HtmlEncode14());
                result.Append("</font>”相关的结果<br/>" + "\r\n" + "</div>\r\n");
            }
            if (!(_dataPaging1 == null))
            {
                _dataPaging1.Dispose();
                _dataPaging1 = null;
            }
        }

        /// <summary>
        /// Writes an add-to-favorites link carrying the site name and the directory of the current
        /// page URL.
        /// </summary>
        private void DataRow8(StringBuilder result)
        {
            _dataRow8 = Utility.GetSetting();
            if (!(_dataRow8 == null))
            {
                result.Append("<a onclick=\"AddFavorite('");
                result.Append(_dataRow8["SiteName"].ToString());
                result.Append("','");
                string pageUrl = System.Web.HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
                // The URL is first escaped for a JavaScript string and then for an HTML attribute,
                // since it sits inside a quoted script call in an onclick attribute.
                result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(pageUrl.Substring(0, pageUrl.LastIndexOf('/') + 1))));
                result.Append("');return false;\" href=\"#\" style=\"color:rgb(0,0,0);\">加入收藏</a>");
                _dataRow8 = null;
            }
        }

        /// <summary>
        /// Asks the ad server for listings and inserts its reply as raw markup. Any exception is
        /// swallowed so an unreachable ad server leaves the rest of the page intact.
        /// </summary>
        private void Control8(StringBuilder result)
        {
            try
            {
                result.Append("\r\n");
                string advertisement;
                advertisement = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?count=" + _control8Count + "&keyword=" + HttpUtility.UrlEncode(_control8Keyword), 1000, Encoding.UTF8);
                // Replies of 30 characters or fewer are treated as no ads and produce no ad block.
                if (advertisement.Length > 30)
                {
                    result.Append("<div id=\"advertisementlist\">");
                    result.Append("<span style=\"line-height:24px;margin:0px 0px 4px;\"><a href=\"about.ashx\" target=\"_blank\"><font color=\"#666666\">推广链接</font></a></span>");
                    result.Append(advertisement);
                    result.Append("</div>");
                }
                result.Append("\r\n");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the HTML-encoded name of the searched board inside the "results in" line, then
        /// disposes its table.
        /// </summary>
        private void DataRow9(StringBuilder result)
        {
            _dataRow9 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (!(_dataRow9 == null))
            {
                result.Append(HtmlEncode9());
                _dataRow9.Table.Dispose();
                _dataRow9 = null;
            }
        }

        private string HtmlEncode9()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow9["BoardName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Writes one search hit: a title link chosen by floor, the content excerpt or a masked
        /// line, the board link, the author and the creation time.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n" + "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td>\r\n<span class=\"title\">" + "\r\n" + "");
            // Floor 1 links to the topic itself, floors 2 to 30 link to the reply's anchor on the
            // topic's first page, and higher floors add a page number. A floor of 0 or below gets
            // no link.
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) == 1)
            {
                result.Append("\r\n" + "<a href=\"listreply.ashx?topicid=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
                result.Append("\" class=\"bluelink\" target=\"_blank\">" + "\r\n");
                DataRow10(result);
                result.Append("\r\n" + "</a>\r\n");
            }
            result.Append("\r\n" + "");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) > 1 && System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) <= 30)
            {
                result.Append("\r\n" + "<a href=\"listreply.ashx?topicid=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
                result.Append("#");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\" class=\"bluelink\" target=\"_blank\">" + "\r\n" + "回复:");
                DataRow11(result);
                result.Append("\r\n" + "</a>\r\n");
            }
            result.Append("\r\n" + "");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Floor"]) > 30)
            {
                result.Append("\r\n" + "<a href=\"listreply.ashx?topicid=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"].ToString());
                result.Append("&pageno=");
                // The count returned by GetReplyCount for this topic and reply is turned into a
                // 30-per-page page number; a count of 45 gives page 2.
                result.Append(GetPageNo(Utility.GetReplyCount(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]), System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]), true)));
                result.Append("#");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\" class=\"bluelink\" target=\"_blank\">" + "\r\n" + "回复:");
                DataRow12(result);
                result.Append("\r\n" + "</a>\r\n");
            }
            result.Append("\r\n" + "</span><br/>\r\n" + "");
            result.Append("\r\n");
            // Must be reset per row, or an opened reply would let a later hidden reply's content
            // show.
            _isReplyOpened = false;
            result.Append("\r\n" + "");
            // The topic and board checks only run for a reply that is itself approved and open;
            // otherwise the masked line is written.
            if (Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsPassed"]) && Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {
                result.Append("\r\n");
                DataRow13(result);
                result.Append("\r\n");
            }
            result.Append("\r\n" + "");
            if (_isReplyOpened)
            {
                result.Append("\r\n");
                // Content is passed through HighlightSubstring with the trimmed keyword, a length
                // of 250 and "..." as the trailing text; a line break follows only when the
                // content is non-empty.
                result.Append(Text.HighlightSubstring(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Content"].ToString(), _keyword, 250, "..."));
                result.Append("\r\n" + "");
                if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Content"].ToString() != "")
                {
                    result.Append("<br/>");
                }
                result.Append("\r\n");
            }
            result.Append("\r\n" + "");
            if (!_isReplyOpened)
            {
                result.Append("****************内容已被管理员屏蔽****************<br/>");
            }
            result.Append("\r\n" + "");
            DataRow15(result);
            result.Append("\r\n" + "");
            // Authors with a positive UserID link to their personal page, a UserID of 0 is shown
            // as plain text, and negative ids show no author.
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) > 0)
            {
                result.Append("作者: <a href=\"user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\"><font class=\"violet\">");
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</font></a>");
            }
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]) == 0)
            {
                result.Append("作者: <font class=\"violet\">");
                result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</font>");
            }
            result.Append("" + "\r\n" + "　　<font class=\"green\">");
            // Year, month and day are written without padding, while hour and minute come from
            // GetHour(2) and GetMinute(2).
            _dateFormat1 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
            if (_dateFormat1 != null)
            {
                result.Append(_dateFormat1.Value.Year.ToString());
                result.Append("-");
                result.Append(_dateFormat1.Value.Month.ToString());
                result.Append("-");
                result.Append(_dateFormat1.Value.Day.ToString());
                result.Append(" ");
                result.Append(_dateFormat1.GetHour(2));
                result.Append(":");
                result.Append(_dateFormat1.GetMinute(2));
            }
            result.Append("</font> " + "\r\n" + "</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n<br/>\r\n");
        }

        /// <summary>
        /// Topic title for a floor-1 hit, passed through HighlightSubstring with the trimmed
        /// keyword, length 0 and empty trailing text, unlike the reply titles, which are only
        /// HTML-encoded.
        /// </summary>
        private void DataRow10(StringBuilder result)
        {
            _dataRow10 = Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
            if (!(_dataRow10 == null))
            {
                result.Append(Text.HighlightSubstring(_dataRow10["Title"].ToString(), _keyword, 0, ""));
                _dataRow10.Table.Dispose();
                _dataRow10 = null;
            }
        }

        /// <summary>
        /// Topic title for a hit on floors 2 to 30, HTML-encoded without highlighting.
        /// </summary>
        private void DataRow11(StringBuilder result)
        {
            _dataRow11 = Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
            if (!(_dataRow11 == null))
            {
                result.Append(HtmlEncode10());
                _dataRow11.Table.Dispose();
                _dataRow11 = null;
            }
        }

        private string HtmlEncode10()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow11["Title"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Topic title for a hit above floor 30, HTML-encoded without highlighting.
        /// </summary>
        private void DataRow12(StringBuilder result)
        {
            _dataRow12 = Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
            if (!(_dataRow12 == null))
            {
                result.Append(HtmlEncode11());
                _dataRow12.Table.Dispose();
                _dataRow12 = null;
            }
        }

        private string HtmlEncode11()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow12["Title"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Second gate for showing content: the reply's topic must be approved and open before its
        /// board is checked.
        /// </summary>
        private void DataRow13(StringBuilder result)
        {
            _dataRow13 = Utility.GetTopic(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicID"]));
            if (!(_dataRow13 == null))
            {
                result.Append("\r\n");
                if (Convert.ToBool(_dataRow13["IsPassed"]) && Convert.ToBool(_dataRow13["IsOpened"]))
                {
                    result.Append("\r\n");
                    DataRow14(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                _dataRow13.Table.Dispose();
                _dataRow13 = null;
            }
        }

        /// <summary>
        /// Last gate: the board that owns the topic must also be approved and open before
        /// _isReplyOpened becomes true.
        /// </summary>
        private void DataRow14(StringBuilder result)
        {
            _dataRow14 = Utility.GetBoard(System.Convert.ToInt32(_dataRow13["BoardID"]));
            if (!(_dataRow14 == null))
            {
                result.Append("\r\n");
                if (Convert.ToBool(_dataRow14["IsPassed"]) && Convert.ToBool(_dataRow14["IsOpened"]))
                {
                    _isReplyOpened = true;
                }
                result.Append("\r\n");
                _dataRow14.Table.Dispose();
                _dataRow14 = null;
            }
        }

        /// <summary>
        /// Links to the board stored on the reply row itself, by its id and HTML-encoded name.
        /// </summary>
        private void DataRow15(StringBuilder result)
        {
            _dataRow15 = Utility.GetBoard(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardID"]));
            if (!(_dataRow15 == null))
            {
                result.Append("贴吧: <a href=\"listtopic.ashx?boardid=");
                result.Append(_dataRow15["ID"].ToString());
                result.Append("\" target=\"_blank\"><font class=\"violet\">");
                result.Append(HtmlEncode12());
                result.Append("</font></a>");
                _dataRow15.Table.Dispose();
                _dataRow15 = null;
            }
        }

        private string HtmlEncode12()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow15["BoardName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Writes the numbered pager. At most ten page numbers are shown, with the current page as
        /// plain text and first, previous, next and last links only when there are more than ten
        /// pages.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            // Window examples: current page 8 of 20 shows 4 to 13; page 18 of 20 shows 11 to 20;
            // page 3 of 20 shows 1 to 10; with 7 pages in total all 7 are shown.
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
                result.Append("\r\n" + "<div class=\"pager\">\r\n" + "");
                // First and previous links appear only off page 1 and only when the pager window
                // cannot show every page.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", "1"));
                    result.Append("\"><font>首页</font></a>&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
                    result.Append("\"><font>上一页</font></a>&nbsp;");
                }
                result.Append("\r\n" + "");
                _dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
                // Pages from the window start up to the current page are links; the current page
                // is plain text, then links run from the next page to the window end.
                while (_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">[");
                    result.Append(_dataPaging1PagingNo1PL1No.ToString());
                    result.Append("]</a>&nbsp;");
                    _dataPaging1PagingNo1PL1No++;
                }
                result.Append(_dataPaging1.PageNo.ToString());
                result.Append(" ");
                _dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
                while (_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">[");
                    result.Append(_dataPaging1PagingNo1PR1No.ToString());
                    result.Append("]</a>&nbsp;");
                    _dataPaging1PagingNo1PR1No++;
                }
                result.Append("\r\n" + "");
                // Next and last links mirror the first and previous rule: only when not on the
                // last page and there are more than ten pages.
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append("&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
                    result.Append("\"><font>下一页</font></a>&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
                    result.Append("\"><font>尾页</font></a>");
                }
                result.Append("\r\n" + "</div>\r\n");
            }
        }

        /// <summary>
        /// Favorites link for the no-results header; it is built the same way as DataRow8 but uses
        /// different link text and leading spaces.
        /// </summary>
        private void DataRow16(StringBuilder result)
        {
            _dataRow16 = Utility.GetSetting();
            if (!(_dataRow16 == null))
            {
                result.Append("&nbsp;&nbsp;<a onclick=\"AddFavorite('");
                result.Append(_dataRow16["SiteName"].ToString());
                result.Append("','");
                string pageUrl = System.Web.HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
                result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(pageUrl.Substring(0, pageUrl.LastIndexOf('/') + 1))));
                result.Append("');return false;\" href=\"#\" style=\"color: rgb(0, 0, 0);\">收藏本站</a>");
                _dataRow16 = null;
            }
        }

        /// <summary>
        /// Writes the HTML-encoded board name inside the no-results message.
        /// </summary>
        private void DataRow17(StringBuilder result)
        {
            _dataRow17 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (!(_dataRow17 == null))
            {
                result.Append(HtmlEncode13());
                _dataRow17.Table.Dispose();
                _dataRow17 = null;
            }
        }

        private string HtmlEncode13()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow17["BoardName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// The no-results message echoes the untrimmed keyword, HTML-encoded.
        /// </summary>
        private string HtmlEncode14()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Favorites link for the access-tip header, built the same way as DataRow16.
        /// </summary>
        private void DataRow18(StringBuilder result)
        {
            _dataRow18 = Utility.GetSetting();
            if (!(_dataRow18 == null))
            {
                result.Append("<a onclick=\"AddFavorite('");
                result.Append(_dataRow18["SiteName"].ToString());
                result.Append("','");
                string pageUrl = System.Web.HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
                result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(pageUrl.Substring(0, pageUrl.LastIndexOf('/') + 1))));
                result.Append("');return false;\" href=\"#\" style=\"color: rgb(0, 0, 0);\">收藏本站</a>");
                _dataRow18 = null;
            }
        }

        /// <summary>
        /// Login and register prompt for guests under the access tip; it shares the back URL with
        /// Control5, building it if the user bar has not already done so.
        /// </summary>
        private void Control9(StringBuilder result)
        {
            if (_backUrl == null)
            {
                _backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
            }
            result.Append("\r\n" + "点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("login.ashx?backurl=");
            result.Append(_backUrl);
            result.Append("\" target=\"_top\">登录</a>\r\n" + "（若您还没有账号,请点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("registeraccount.ashx?backurl=");
            result.Append(_backUrl);
            result.Append("\" target=\"_top\">注册</a>）");
        }

        /// <summary>
        /// Footer, written as the last fragment before the closing body tag.
        /// </summary>
        private void Control10(StringBuilder result)
        {
            DataRow19(result);
        }

        private void DataRow19(StringBuilder result)
        {
            _dataRow19 = Utility.GetSetting();
            if (!(_dataRow19 == null))
            {
                result.Append("\r\n" + "<div id=\"footer\">\r\n<p>\r\n");
                result.Append(_dataRow19["Copyright"].ToString());
                result.Append("&nbsp;\r\n" + "");
                if (_dataRow19["ICP"].ToString() != "")
                {
                    result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
                    result.Append(HtmlEncode15());
                    result.Append("</a>&nbsp;");
                }
                result.Append("" + "\r\n" + "<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n" + "</p>\r\n<p>");
                result.Append(_dataRow19["TrackingCodes"].ToString());
                result.Append("</p>\r\n</div>\r\n");
                _dataRow19 = null;
            }
        }

        private string HtmlEncode15()
        {
            StringBuilder result;
            result = new StringBuilder();
            result.Append(_dataRow19["ICP"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }
    }
}
