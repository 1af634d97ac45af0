/*
 * Renders the site's home page as one HTML string in Result. Load runs three steps in a fixed
 * order. Control1 stops the request if the site is closed and caches server URLs and keys from
 * application.config in Application state. Control2 restores a login from the cookie and refreshes
 * the manageable board list in Session, and DataRow2 then writes the document from the site
 * settings. The nested helpers share per-table row-index fields, so each row helper and its
 * encoder read whichever row the enclosing loop currently points at. Each table is disposed as
 * soon as its section is written, and Dispose releases any table still held when an exception
 * escapes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.Web
{
    public class index : IDisposable
    {
        private string _physicalApplicationPath;

        /// <summary>
        /// Both Generate methods return this same builder, so the caller gets a live object that
        /// the next Load clears and refills. The 7794 is only a starting capacity; the builder
        /// grows past it as needed.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(7794);

        /// <summary>
        /// The path is joined directly to "application.config" in Control1, so it is expected to
        /// end with a directory separator.
        /// </summary>
        public index(string physicalApplicationPath)
        {
            //默认
            _physicalApplicationPath = physicalApplicationPath;
        }
        /// <summary>
        /// The finalizer and the public Dispose do the same work, because Dispose(bool) never reads
        /// its flag.
        /// </summary>
        ~index()
        {
            Dispose(false);
        }

        /// <summary>
        /// Each render step disposes and nulls its own table once its section is written, so in a
        /// normal run every field here is already null. This only matters when an exception escapes
        /// partway through a section. The board row in _dataRow4 is released through its owning
        /// Table. The settings, member and manager rows are only dropped by their steps, never
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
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
            if (_dataRow4 != null)
            {
                _dataRow4.Table.Dispose();
                _dataRow4 = null;
            }
            if (_dataTable3 != null)
            {
                _dataTable3.Dispose();
                _dataTable3 = null;
            }
            if (_dataTable4 != null)
            {
                _dataTable4.Dispose();
                _dataTable4 = null;
            }
            if (_dataTable5 != null)
            {
                _dataTable5.Dispose();
                _dataTable5 = null;
            }
            if (_dataTable6 != null)
            {
                _dataTable6.Dispose();
                _dataTable6 = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _isStaticMode;
        /// <summary>
        /// The page's own relative URL, reset by every Load. The back URL strips a trailing "?" and
        /// then "&amp;", so "index.ashx?" becomes "index.ashx".
        /// </summary>
        private string _Url;
        //控件定义
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataRow _dataRow3;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Row indexes live in fields rather than loop locals so that the row helpers, HtmlEncode
        /// and Subtext methods called inside a loop can read the current row without parameters.
        /// Calling those helpers outside their loop would read a stale or out-of-range index.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        /// <summary>
        /// Number of title advertisements requested from the advertisement server. Control6 sets it
        /// to 20 just before Control7 runs.
        /// </summary>
        private int _control7Count;
        private DataTable _dataTable2;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;
        private int _dataTable2Rows2RowIndex;
        private DataRow _dataRow4;
        private DataTable _dataTable3;
        private string _dataTable3Order;
        private int _dataTable3Rows1RowIndex;
        /// <summary>
        /// Each choose flag emulates a first-match branch chain. The first test that passes sets
        /// it, and every later test in the same chain is skipped.
        /// </summary>
        private bool _choose1IsBreak;
        /// <summary>
        /// Each date field holds the CreateDate of the row being rendered, parsed again by the
        /// branch that wins its chain.
        /// </summary>
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private DateTime _dateFormat4;
        private DateTime _dateFormat5;
        private DateTime _dateFormat6;
        private int _control9Count;
        private DataTable _dataTable4;
        private string _dataTable4Order;
        private int _dataTable4Rows1RowIndex;
        private DataRow _dataRow5;
        private DataRow _dataRow6;
        private bool _choose3IsBreak;
        private bool _choose4IsBreak;
        private bool _choose5IsBreak;
        private DataTable _dataTable5;
        private string _dataTable5Order;
        private int _dataTable5Rows1RowIndex;
        private bool _choose6IsBreak;
        private DateTime _dateFormat7;
        private DateTime _dateFormat8;
        private DateTime _dateFormat9;
        private bool _choose7IsBreak;
        private DateTime _dateFormat10;
        private DateTime _dateFormat11;
        private DateTime _dateFormat12;
        private bool _choose8IsBreak;
        private DateTime _dateFormat13;
        private DateTime _dateFormat14;
        private DateTime _dateFormat15;
        private DataTable _dataTable6;
        private string _dataTable6Order;
        private int _dataTable6Rows1RowIndex;
        private DataRow _dataRow7;

        /// <summary>
        /// Live rendering for the current request. The result depends on the session and on
        /// Application state.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;

            Load();
            return Result;
        }
        /// <summary>
        /// The file name ignores any query because the home page takes no parameters. For example,
        /// extension ".html" gives "index.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;

            Load();
            fileName = "index" + extension;
            return Result;
        }

        /// <summary>
        /// Control1 must run first because it fills the Application values (user server URL, key,
        /// vector and htiebaurl) that Control2 and the renderers read. Control2 must run before
        /// DataRow2 because the session account id it may set decides the user bar and the
        /// per-board access checks.
        /// </summary>
        private void Load()
        {
            //初始化
            _Url = "index.ashx?";
            // Clearing first lets one instance generate more than once without output from a
            // previous run carrying over.
            StringBuilder result = Result;
            if (result.Length > 0)
                result.Remove(0, result.Length);
            
            Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            DataRow2(result);
        }

        /// <summary>
        /// Runs the site-open check before the URL setup, so a closed site ends the request before
        /// any configuration is read.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");

            // Server URLs are resolved once per application and then reused. htiebaurl is written
            // last, so a request that throws partway through leaves it null and the next request
            // repeats the whole setup.
            if (CurrentContext.GetApplication("htiebaurl") == null)
            {
                // Reduces the request URL to its folder. For example, ".../tieba/index.ashx?x=1"
                // loses its query to become ".../tieba/index.ashx", and cutting after the last "/"
                // leaves ".../tieba/".
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf("?") > -1)
                {
                    url = url.Substring(0, url.IndexOf("?"));
                }
                url = url.Substring(0, url.LastIndexOf("/") + 1);

                // The config file is read only on this setup path, never on requests where
                // htiebaurl is already cached.
                XmlDocument xmlDoc = IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
                // nextclienturl is cached separately from serverurl. Clearing only the
                // nextclienturl key re-reads it without recomputing the server URL, key and
                // vector, while clearing serverurl alone does nothing until nextclienturl is also
                // cleared.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminserverurl = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        // An empty serverurl means this site's own folder. For example, with
                        // folder ".../tieba/", "/user/" becomes the request's scheme and host
                        // followed by "/user/", "user/" becomes ".../tieba/user/", and a value
                        // that already contains "://" is kept as it is.
                        if (adminserverurl == "")
                        {
                            adminserverurl = url;
                        }
                        else if (adminserverurl[0] == '/')
                        {
                            string domainurl = url.Substring(url.IndexOf("://") + 3);
                            adminserverurl = url.Substring(0, url.IndexOf("://") + 3) + domainurl.Substring(0, domainurl.IndexOf("/")) + adminserverurl;
                        }
                        else if (adminserverurl.IndexOf("://") < 0)
                        {
                            adminserverurl = url + adminserverurl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = adminserverurl;
                        // The key and vector are cached beside the URL. For the user server,
                        // Control2 uses the matching pair to decrypt and re-encrypt the login
                        // cookie.
                        HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Same resolution rules as the admin server, applied to the "userserver" element,
                // whose URL Control2 calls for relogin and Control3 and Control11 use for account
                // links.
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string userserverurl = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (userserverurl == "")
                        {
                            userserverurl = url;
                        }
                        else if (userserverurl[0] == '/')
                        {
                            string domainurl = url.Substring(url.IndexOf("://") + 3);
                            userserverurl = url.Substring(0, url.IndexOf("://") + 3) + domainurl.Substring(0, domainurl.IndexOf("/")) + userserverurl;
                        }
                        else if (userserverurl.IndexOf("://") < 0)
                        {
                            userserverurl = url + userserverurl;
                        }
                        HttpContext.Current.Application["userserverurl"] = userserverurl;
                        HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Only a URL is kept for the advertisement server, since Control7 and Control9
                // call it with plain query strings and no encryption.
                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string advertisementserverurl = xmlDoc.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (advertisementserverurl == "")
                    {
                        advertisementserverurl = url;
                    }
                    else if (advertisementserverurl[0] == '/')
                    {
                        string domainurl = url.Substring(url.IndexOf("://") + 3);
                        advertisementserverurl = url.Substring(0, url.IndexOf("://") + 3) + domainurl.Substring(0, domainurl.IndexOf("/")) + advertisementserverurl;
                    }
                    else if (advertisementserverurl.IndexOf("://") < 0)
                    {
                        advertisementserverurl = url + advertisementserverurl;
                    }
                    HttpContext.Current.Application["advertisementserverurl"] = advertisementserverurl;
                }
                HttpContext.Current.Application["htiebaurl"] = url;
            }
        }
        /// <summary>
        /// Loads the site settings only to check whether the site is open. A null settings row
        /// skips the check, and the page renders normally.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = Utility.GetSetting();
            if (_dataRow1 != null)
            {
                result.Append("\r\n");
                // When the site is closed, the reason is HTML-encoded and line breaks become
                // <br/>. Response.End stops the request here, so the closing tag and every later
                // step of Load are never reached.
                if (!Convert.ToBool(_dataRow1["IsOpened"]))
                {
                    result.Append("\r\n<p>\r\n");
                    result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
                    HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }
                result.Append("\r\n");
                // The row is dropped, not disposed. Later steps fetch the settings again when they
                // need them.
                _dataRow1 = null;
            }
        }
        /// <summary>
        /// Restores a signed-in session from the "userserveraccount" cookie when the session has no
        /// account id. Afterwards it always recomputes the boards the account may manage.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                try
                {
                    // The cookie's data value is decrypted with the user server's cached key and
                    // vector, which is why Control1 must have run first.
                    string account = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
                    // The decrypted account text is re-encrypted with a comma and the current time
                    // appended, so each relogin request carries a fresh time field.
                    string data = Security.AESEncrypt(account + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
                    // The user server gets 10000 ms to answer. A timeout or any other failure
                    // throws into the catch block below.
                    string reloginResult = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, System.Text.Encoding.UTF8);
                    // A non-empty reply is taken as the account id. A non-numeric reply makes
                    // int.Parse throw and is handled by the catch block, the same as a failed
                    // request.
                    if (reloginResult != "")
                    {
                        HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                        HttpContext.Current.Session["userserveraccountname"] = account.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // An empty reply replaces the login cookie with one that has no data
                        // value. The cookie is scoped to the application path, HttpOnly, and
                        // expires after one day.
                        HttpCookie cookie = new HttpCookie("userserveraccount");
                        cookie.Path = HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                    }
                }
                catch
                {
                    // Any exception during decryption, the request or parsing clears the cookie
                    // the same way, so a bad cookie never breaks the page.
                    HttpCookie cookie = new HttpCookie("userserveraccount");
                    cookie.Path = HttpContext.Current.Request.ApplicationPath;
                    cookie.Expires = System.DateTime.Now.AddDays(1);
                    cookie.HttpOnly = true;
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
            result.Append("\r\n");

            // The manageable board ids are recomputed on every request. When no one is signed in
            // the value is set back to null, so a list from an earlier sign-in in the same session
            // does not linger.
            if (CurrentContext.GetSession("userserveraccountid") != null)
            {
                int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
                HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
            }
            else
            {
                HttpContext.Current.Session["enablemanageboardids"] = null;
            }
        }
        /// <summary>
        /// Writes the whole document from a fresh settings row. If the settings row is null,
        /// nothing is appended and Result holds only the line breaks written by Load and Control1.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = Utility.GetSetting();
            if (_dataRow2 != null)
            {
                result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<title>");
                result.Append(HtmlEncode1());
                result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
                result.Append(HtmlEncode2());
                result.Append("\"/>\r\n<meta name=\"description\" content=\"");
                result.Append(HtmlEncode3());
                result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/index.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/slider.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n<script src=\"js/slider.js\"></script>\r\n</head>\r\n<body>\r\n");
                Control3(result);
                result.Append("\r\n<div id=\"wrapper\">\r\n");
                Control4(result);
                result.Append("\r\n");
                Control5(result);
                result.Append("\r\n<div id=\"container\">\r\n");
                Control6(result);
                result.Append("\r\n");
                // Asks the advertisement server for one media advertisement in Control9.
                _control9Count = 1;
                Control9(result);
                result.Append("\r\n");
                Control10(result);
                result.Append("\r\n</div>\r\n</div>\r\n");
                Control12(result);
                result.Append("\r\n</body>\r\n</html>\r\n");
                // The row is only dropped here. The page sections use their own lookups and do not
                // need it.
                _dataRow2 = null;
            }
        }
        //HTML编码
        private string HtmlEncode1()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataRow2["Title"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //HTML编码
        private string HtmlEncode2()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataRow2["Keywords"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //HTML编码
        private string HtmlEncode3()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataRow2["Description"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        private string _backUrl;
        /// <summary>
        /// The back URL is computed once and kept for Control11. For example, htiebaurl
        /// ".../tieba/" plus "index.ashx" is URL-encoded, so the login, register and account pages
        /// return to the home page.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            if (_backUrl == null)
                _backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd('?').TrimEnd('&'));
            result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
            // The guest branch and the signed-in branch test the same session value, so exactly
            // one set of links is written.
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
                result.Append(CurrentContext.GetSessionString("userserveraccountname"));
                result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
                result.Append(CurrentContext.GetSessionString("userserveraccountid"));
                result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
                // The management link depends only on the list that Control2 stored in Session
                // this request, not on the board ids it contains.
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
                // The exit link asks the user server to sign out and then return to this page
                // through the same back URL.
                result.Append("login.ashx?_action=exit&backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">退出</a></li>\r\n");
            }
            result.Append("\r\n</ul>\r\n</div>");
        }

        /// <summary>
        /// DataRow3 is called in the middle of the alt attribute of the logo image, so it must
        /// write only the encoded site name and nothing else.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
            DataRow3(result);
            result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"searchboard.ashx\">\r\n<input name=\"keyword\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n<input type=\"radio\" id=\"t1\" name=\"t\" checked=\"checked\" onclick=\"document.search.action='searchboard.ashx';\"><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\"><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\"><label for=\"t3\">贴子搜索</label>\r\n</p>\r\n</form>\r\n</td>\r\n</table>");
        }
        /// <summary>
        /// Fetches the settings again, independently of the other settings lookups. If the row is
        /// null, the alt attribute is left empty.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = Utility.GetSetting();
            if (_dataRow3 != null)
            {
                result.Append(HtmlEncode4());
                _dataRow3 = null;
            }
        }
        //HTML编码
        private string HtmlEncode4()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataRow3["SiteName"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }

        /// <summary>
        /// Running width estimate for the navigation bar, summed across all boards in DataTable1.
        /// It is not reset by Load.
        /// </summary>
        private double _barLength;
        /// <summary>
        /// The "more" link is written only when the estimate has gone past 42, meaning at least one
        /// board was left out of the bar.
        /// </summary>
        private void Control5(StringBuilder result)
        {
            result.Append("\r\n<div id=\"nav\">\r\n<ul class=\"nav_main\">\r\n<li style=\"background-image:none;\"><div><a href=\"index.ashx\" target=\"_self\">贴吧首页</a></div></li>\r\n");
            DataTable1(result);
            result.Append("\r\n</ul>\r\n");
            if (_barLength > 42)
            {
                result.Append("\r\n<ul class=\"nav_aside\"><li><a href=\"#\" style=\"*line-height:29px;\" onclick=\"ListBoard();return false;\">更多&gt;&gt;</a></li></ul>\r\n");
            }
            result.Append("\r\n</div>");
        }
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "ID asc";
            // Asks for 15 opened boards. A null or empty table writes no board links and is still
            // disposed below.
            _dataTable1 = Utility.GetOpenedBoardTop(15);
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append("\r\n");
                for (_dataTable1Rows1RowIndex = 0; _dataTable1Rows1RowIndex < _dataTable1.Rows.Count; _dataTable1Rows1RowIndex++)
                {
                    DataTable1Rows1Row1(result);
                }
                result.Append("\r\n");
            }
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
        }
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            // Names longer than 15 characters count as 16.6, and shorter names as their length
            // plus 1.6. For example, lengths 4, 20, 10 and 8 add 5.6, 16.6, 11.6 and 9.6, giving
            // totals 22.2, 33.8 and 43.4. Only the first three fit under 42, and since the total
            // only grows, every later board is skipped too.
            _barLength += _dataTable1.Rows[_dataTable1Rows1RowIndex]["BoardName"].ToString().Length > 15 ? 16.6 : _dataTable1.Rows[_dataTable1Rows1RowIndex]["BoardName"].ToString().Length + 1.6;
            result.Append("\r\n");
            if (_barLength <= 42)
            {
                result.Append("\r\n<li><a href=\"listtopic.ashx?boardid=");
                result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
                result.Append("\" target=\"_self\">");
                result.Append(HtmlEncode5());
                result.Append("</a></li>\r\n");
            }
            result.Append("\r\n");
        }
        //HTML编码
        private string HtmlEncode5()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext1());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext1()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["BoardName"].ToString());
            // The link text is the board name passed through Text.Subtext with a limit of 30 and
            // ".." as the suffix, then HTML-encoded by HtmlEncode5.
            return Text.Subtext(html.ToString(), 0, 30,"..");
        }

        private void Control6(StringBuilder result)
        {
            // The featured area holds the title advertisement bar, the image slider on the right
            // and the latest topics on the left. _control7Count is set just before Control7 reads
            // it.
            result.Append("<div class=\"area\">\r\n<div class=\"content\">\r\n<dl>\r\n<dt class=\"tit\" style=\"overflow:hidden;position:relative;\">\r\n<div class=\"ecom\"><a href=\"addboard.ashx\" target=\"_self\" style=\"font-size:12px;color:#BB2A31;\">立即创建贴吧</a></div>\r\n<b><a href=\"#\" onclick=\"ListBoard();return false;\">贴吧看点</a></b>\r\n");
            _control7Count = 20;
            Control7(result);
            result.Append("\r\n</dt>\r\n<dd>\r\n<div class=\"rightImg rightImgMain\">\r\n");
            Control8(result);
            result.Append("\r\n</div>\r\n<div class=\"leftCont leftContMain\">\r\n");
            DataTable3(result);
            result.Append("\r\n</div>\r\n</dd>\r\n</dl>\r\n</div>\r\n<div style=\"clear:both\"></div>\r\n</div>");
        }

        /// <summary>
        /// Any failure from the advertisement server is swallowed so that the home page still
        /// renders without the advertisement bar.
        /// </summary>
        private void Control7(StringBuilder result)
        {
            try
            {
                result.Append("\r\n");

                // The advertisement server gets only 1000 ms. Its reply is inserted as HTML
                // without encoding.
                string str = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?type=title&count=" + _control7Count, 1000, Encoding.UTF8);
                // A reply of 30 characters or fewer is treated as having no advertisements, and
                // nothing is written, not even the bar element.
                if (str.Length > 30)
                {
                    result.Append("<div id=\"advertisementbar\">");
                    result.Append(str);
                    result.Append("</div>");
                    // The bar is rotated every 5000 ms by PlayAdvertisement, which is defined in
                    // the page scripts.
                    result.Append("<script>setInterval(\"PlayAdvertisement('advertisementbar')\",5000);</script>");
                }

                result.Append("\r\n");
            }
            catch (Exception)
            {

            }
        }
        private void Control8(StringBuilder result)
        {
            DataTable2(result);
        }
        /// <summary>
        /// Makes two passes over the same rows. The first writes image divs Switch_1 to Switch_N,
        /// and the second writes the script array Switcher[1] to Switcher[N]. For example, 3 rows
        /// give MaxScreen = 3 and matching indexes 1 to 3, which the slider script ties together.
        /// Separate index fields keep the passes from sharing a counter.
        /// </summary>
        private void DataTable2(StringBuilder result)
        {
            _dataTable2Order = "ID desc";
            // Asks for 7 image topics. With no rows, neither the slider markup nor its script is
            // written.
            _dataTable2 = Utility.GetIndexImageTopicTop(7);
            if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
            {
                result.Append("\r\n<div class=\"slider\">\r\n");
                for (_dataTable2Rows1RowIndex = 0; _dataTable2Rows1RowIndex < _dataTable2.Rows.Count; _dataTable2Rows1RowIndex++)
                {
                    DataTable2Rows1Row1(result);
                }
                result.Append("\r\n<div id=\"SwitchTitle\" onmouseover=\"pauseSwitch();\"  onmouseout=\"goonSwitch();\"></div>\r\n<ul id=\"SwitchNav\"></ul>\r\n<div class=\"bg\" onmouseover=\"pauseSwitch();\"  onmouseout=\"goonSwitch();\"></div>\r\n</div>\r\n<p>\r\n<script type=\"text/javascript\">\r\nvar MaxScreen = ");
                result.Append(_dataTable2.Rows.Count.ToString());
                result.Append(";\r\nvar CurScreen = 1;\r\nvar Switcher = new Array();\r\n");
                for (_dataTable2Rows2RowIndex = 0; _dataTable2Rows2RowIndex < _dataTable2.Rows.Count; _dataTable2Rows2RowIndex++)
                {
                    DataTable2Rows2Row1(result);
                }
                result.Append("\r\nvar refreshSwitchTimer = null;\r\nswitchPic(CurScreen);\r\nrefreshSwitchTimer = setTimeout('reSwitchPic();', 3000);\r\n</script>\r\n</p>\r\n");
            }
            if (_dataTable2 != null)
            {
                _dataTable2.Dispose();
                _dataTable2 = null;
            }
        }
        private void DataTable2Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<div id=\"Switch_");
            result.Append((_dataTable2Rows1RowIndex + 1).ToString());
            result.Append("\"><a  href=\"listreply.ashx?topicid=");
            result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\" blockid=\"1121\"><img src=\"");
            // The image URL is HTML-encoded because it sits inside a quoted src attribute.
            result.Append(HttpUtility.HtmlEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
            result.Append("\" alt=\"");
            result.Append(HtmlEncode6());
            result.Append("\" onmouseover=\"pauseSwitch();\" onmouseout=\"goonSwitch();\"/></a></div>\r\n");
        }
        //HTML编码
        private string HtmlEncode6()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        private void DataTable2Rows2Row1(StringBuilder result)
        {
            result.Append("\r\nSwitcher[");
            result.Append((_dataTable2Rows2RowIndex + 1).ToString());
            result.Append("] = Array();\r\nSwitcher[");
            result.Append((_dataTable2Rows2RowIndex + 1).ToString());
            result.Append("]['title']=\"");
            // The slide title is the name of the topic's board, fetched per row by DataRow4. The
            // stitle entry is the topic's own title.
            DataRow4(result);
            result.Append("\";\r\nSwitcher[");
            result.Append((_dataTable2Rows2RowIndex + 1).ToString());
            result.Append("]['stitle']=\"");
            result.Append(HtmlEncode8());
            result.Append("\";\r\nSwitcher[");
            result.Append((_dataTable2Rows2RowIndex + 1).ToString());
            result.Append("]['link']=\"listreply.ashx?topicid=");
            result.Append(_dataTable2.Rows[_dataTable2Rows2RowIndex]["ID"].ToString());
            result.Append("\";\r\n");
        }
        /// <summary>
        /// Runs once per slide and disposes the board's table right away. If the board is missing,
        /// the title string is left empty.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = Utility.GetBoard(System.Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows2RowIndex]["BoardID"]));
            if (_dataRow4 != null)
            {
                result.Append(HtmlEncode7());
                _dataRow4.Table.Dispose();
                _dataRow4 = null;
            }
        }
        //HTML编码
        private string HtmlEncode7()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext2());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext2()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataRow4["BoardName"].ToString());
            // Board names are cut by Text.Subtext with a limit of 25 and ".." as the suffix before
            // encoding.
            return Text.Subtext(html.ToString(), 0, 25,"..");
        }
        //HTML编码
        private string HtmlEncode8()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext3());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext3()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable2.Rows[_dataTable2Rows2RowIndex]["Title"].ToString());
            // Slide titles use a limit of 35 and an empty suffix.
            return Text.Subtext(html.ToString(), 0, 35,"");
        }
        /// <summary>
        /// Consumes rows in groups of up to 11: one headline, then up to 5 rows in a first list and
        /// up to 5 in a second list. For example, 14 rows give a headline at row 0, lists of rows
        /// 1–5 and 6–10, then a headline at row 11, a list of rows 12–13 and an empty second list.
        /// </summary>
        private void DataTable3(StringBuilder result)
        {
            _dataTable3Order = "ID desc";
            // The arguments 11 and 7 are passed through to the topic query as they stand.
            _dataTable3 = Utility.GetIndexTopicTop(11, 7);
            if (_dataTable3 != null && _dataTable3.Rows.Count > 0)
            {
                result.Append("\r\n");
                for (_dataTable3Rows1RowIndex = 0; _dataTable3Rows1RowIndex < _dataTable3.Rows.Count; )
                {
                    result.Append("\r\n");
                    DataTable3Rows1Row1(result); _dataTable3Rows1RowIndex += 1;
                    result.Append("\r\n<ul class=\"list\">\r\n");
                    // The end of each list is clamped to the row count, so a short last group ends
                    // early instead of reading past the table.
                    for (int i = _dataTable3Rows1RowIndex + 5; _dataTable3Rows1RowIndex < (i <= _dataTable3.Rows.Count ? i : _dataTable3.Rows.Count); _dataTable3Rows1RowIndex++)
                    {
                        DataTable3Rows1Row2(result); 
                    }
                    result.Append("\r\n</ul>\r\n<ul class=\"list\" style=\"height:130px;overflow:hidden;\">\r\n");
                    for (int endIndex = _dataTable3Rows1RowIndex + 5; _dataTable3Rows1RowIndex < (endIndex <= _dataTable3.Rows.Count ? endIndex : _dataTable3.Rows.Count); _dataTable3Rows1RowIndex++)
                    {
                        DataTable3Rows1Row3(result); 
                    }
                    result.Append("\r\n</ul>\r\n");
                }
                result.Append("\r\n");
            }
            if (_dataTable3 != null)
            {
                _dataTable3.Dispose();
                _dataTable3 = null;
            }
        }
        private void DataTable3Rows1Row1(StringBuilder result)
        {
            result.Append("<h1><a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\" class=\"a3\"><font color=\"#BB2A31\">");
            result.Append(HtmlEncode9());
            result.Append("</font></a></h1>");
        }
        //HTML编码
        private string HtmlEncode9()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext4());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext4()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Title"].ToString());
            return Text.Subtext(html.ToString(), 0, 42,"");
        }
        private void DataTable3Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<li>\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode10());
            result.Append("</a>\r\n<i>\r\n");
            _choose1IsBreak = false;
            result.Append("\r\n");
            // The date shows the hour and minute for topics created today, month-day for earlier
            // topics this year, and year-month-day for anything older. The choose flag makes the
            // first matching test the only one that writes.
            if (!_choose1IsBreak && Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose1IsBreak = true;
                _dateFormat1 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
                if (_dateFormat1 != null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak && Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose1IsBreak = true;
                _dateFormat2 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
                if (_dateFormat2 != null)
                {
                    // Month and day are written without padding, so single-digit values stay one
                    // digit.
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak)
            {
                _dateFormat3 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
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
            result.Append("\r\n</i>\r\n</li>\r\n");
        }
        //HTML编码
        private string HtmlEncode10()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext5());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext5()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Title"].ToString());
            // List titles use a limit of 46 and an empty suffix, the same as the other topic list
            // rows.
            return Text.Subtext(html.ToString(), 0, 46,"");
        }
        private void DataTable3Rows1Row3(StringBuilder result)
        {
            result.Append("\r\n<li>\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode11());
            result.Append("</a>\r\n<i>\r\n");
            _choose2IsBreak = false;
            result.Append("\r\n");
            if (!_choose2IsBreak && Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose2IsBreak = true;
                _dateFormat4 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
                if (_dateFormat4 != null)
                {
                    result.Append(_dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose2IsBreak && Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose2IsBreak = true;
                _dateFormat5 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
                if (_dateFormat5 != null)
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat5.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose2IsBreak)
            {
                _dateFormat6 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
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
            result.Append("\r\n</i>\r\n</li>\r\n");
        }
        //HTML编码
        private string HtmlEncode11()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext6());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext6()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Title"].ToString());
            return Text.Subtext(html.ToString(), 0, 46,"");
        }
        /// <summary>
        /// Uses the same failure handling as Control7. The media advertisement is inserted only
        /// when the reply is longer than 30 characters.
        /// </summary>
        private void Control9(StringBuilder result)
        {
            try
            {
                result.Append("\r\n");

                string str = Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?type=media&count=" + _control9Count, 1000, Encoding.UTF8);
                if (str.Length > 30)
                {
                    result.Append(str);
                }

                result.Append("\r\n");
            }
            catch (Exception)
            {

            }
        }
        private void Control10(StringBuilder result)
        {
            DataTable4(result);
        }
        /// <summary>
        /// Writes one section for each recommended board. The board's row index is read by the
        /// access checks and by DataTable5 and DataTable6 below.
        /// </summary>
        private void DataTable4(StringBuilder result)
        {
            _dataTable4Order = "";
            _dataTable4 = Utility.GetRecommendedBoardTop();
            if (_dataTable4 != null && _dataTable4.Rows.Count > 0)
            {
                result.Append("\r\n");
                for (_dataTable4Rows1RowIndex = 0; _dataTable4Rows1RowIndex < _dataTable4.Rows.Count; _dataTable4Rows1RowIndex++)
                {
                    DataTable4Rows1Row1(result);
                }
                result.Append("\r\n");
            }
            if (_dataTable4 != null)
            {
                _dataTable4.Dispose();
                _dataTable4 = null;
            }
        }
        private void DataTable4Rows1Row1(StringBuilder result)
        {
            // The board ID is written unencoded into each section link: 精品区, 链接区, 图片区 and 音频视频区.
            result.Append("\r\n<div class=\"area\">\r\n<div class=\"content\" >\r\n<dl>\r\n<dt class=\"tit\" >\r\n<div><a href=\"listtopic.ashx?boardid=");
            result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_self\">精品区</a>&nbsp;|&nbsp;<a href=\"listlinktopic.ashx?boardid=");
            result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_self\">链接区</a>&nbsp;|&nbsp;<a href=\"listimagetopic.ashx?boardid=");
            result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_self\">图片区</a>&nbsp;|&nbsp;<a href=\"listmediatopic.ashx?boardid=");
            result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_self\">音频视频区</a></div>\r\n<b><a href=\"listtopic.ashx?boardid=");
            result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_self\" class=\"a2\">");
            result.Append(HtmlEncode12());
            result.Append("</a></b>&nbsp;&nbsp;&nbsp;<a href=\"listtopic.ashx?boardid=");
            result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_self\" class=\"ul\">进入>></a>\r\n</dt>\r\n<dd>\r\n");
            result.Append("\r\n");
            // The access flags are fields shared across loop iterations, so they are reset per
            // board. Otherwise one board's membership or manager status would carry over to the
            // next.
            _isBoardMember = false;
            _isBoardManager = false;
            _isDisplayTopic = false;
            result.Append("\r\n");
            // Membership and manager lookups need an account id, so guests skip them and both
            // flags stay false.
            if (CurrentContext.GetSession("userserveraccountid") != null)
            {
                result.Append("\r\n");
                DataRow5(result);
                result.Append("\r\n");
                DataRow6(result);
                result.Append("\r\n");
            }
            result.Append("\r\n");
            _choose3IsBreak = false;
            result.Append("\r\n");
            // Access is decided by the first matching role. A manager always sees topics. A member
            // sees them if EnableMemberViewTopic is set, another signed-in user if
            // EnableUserViewTopic is set, and a guest if EnableGuestViewTopic is set.
            if (!_choose3IsBreak && _isBoardManager)
            {
                _choose3IsBreak = true;
                _isDisplayTopic = true;
            }
            result.Append("\r\n");
            if (!_choose3IsBreak && _isBoardMember)
            {
                _choose3IsBreak = true;
                result.Append("\r\n");
                _isDisplayTopic = Convert.ToBool(_dataTable4.Rows[_dataTable4Rows1RowIndex]["EnableMemberViewTopic"]);
                result.Append("\r\n");
                if (!_isDisplayTopic)
                {
                    // A member who is denied is told that only the board's managers can view the
                    // content.
                    result.Append("<p class=\"tip\">只有本吧的吧主才能浏览其中的内容</p>");
                }
                result.Append("\r\n");
            }
            result.Append("\r\n");
            // A signed-in non-member who is denied gets a tip naming the lowest role that can
            // view: members if EnableMemberViewTopic is set, otherwise managers.
            if (!_choose3IsBreak && CurrentContext.GetSession("userserveraccountid") != null)
            {
                _choose3IsBreak = true;
                result.Append("\r\n");
                _isDisplayTopic = Convert.ToBool(_dataTable4.Rows[_dataTable4Rows1RowIndex]["EnableUserViewTopic"]);
                result.Append("\r\n");
                if (!_isDisplayTopic)
                {
                    result.Append("\r\n");
                    _choose4IsBreak = false;
                    result.Append("\r\n");
                    if (!_choose4IsBreak && Convert.ToBool(_dataTable4.Rows[_dataTable4Rows1RowIndex]["EnableMemberViewTopic"]))
                    {
                        _choose4IsBreak = true;
                        result.Append("<p class=\"tip\">只有本吧的会员才能浏览其中的内容</p>");
                    }
                    result.Append("\r\n");
                    if (!_choose4IsBreak)
                    {
                        result.Append("<p class=\"tip\">只有本吧的吧主才能浏览其中的内容</p>");
                    }
                    result.Append("\r\n");
                    result.Append("\r\n");
                }
                result.Append("\r\n");
            }
            result.Append("\r\n");
            // A denied guest gets a tip naming the lowest role allowed, plus login and register
            // links. For example, with guest and user viewing off but member viewing on, the tip
            // says members only.
            if (!_choose3IsBreak)
            {
                result.Append("\r\n");
                _isDisplayTopic = Convert.ToBool(_dataTable4.Rows[_dataTable4Rows1RowIndex]["EnableGuestViewTopic"]);
                result.Append("\r\n");
                if (!_isDisplayTopic)
                {
                    result.Append("\r\n");
                    _choose5IsBreak = false;
                    result.Append("\r\n");
                    if (!_choose5IsBreak && Convert.ToBool(_dataTable4.Rows[_dataTable4Rows1RowIndex]["EnableUserViewTopic"]))
                    {
                        _choose5IsBreak = true;
                        result.Append("<p class=\"tip\">您需要先登录才能浏览其中的内容<br/>");
                        Control11(result);
                        result.Append("</p>");
                    }
                    result.Append("\r\n");
                    if (!_choose5IsBreak && Convert.ToBool(_dataTable4.Rows[_dataTable4Rows1RowIndex]["EnableMemberViewTopic"]))
                    {
                        _choose5IsBreak = true;
                        result.Append("<p class=\"tip\">只有本吧的会员才能浏览其中的内容<br/>");
                        Control11(result);
                        result.Append("</p>");
                    }
                    result.Append("\r\n");
                    if (!_choose5IsBreak)
                    {
                        result.Append("<p class=\"tip\">只有本吧的吧主才能浏览其中的内容<br/>");
                        Control11(result);
                        result.Append("</p>");
                    }
                    result.Append("\r\n");
                    result.Append("\r\n");
                }
                result.Append("\r\n");
            }
            result.Append("\r\n");
            result.Append("\r\n");
            // Topic lists and images are fetched only for boards the viewer may see, so hidden
            // boards cost no topic queries.
            if (_isDisplayTopic)
            {
                result.Append("\r\n<div class=\"leftCont\">\r\n");
                DataTable5(result);
                result.Append("\r\n</div>\r\n<div class=\"rightImg\">\r\n");
                DataTable6(result);
                result.Append("\r\n</div>\r\n");
            }
            result.Append("\r\n</dd>\r\n</dl>\r\n</div>\r\n<div style=\"clear:both\"></div>\r\n</div>\r\n");
        }
        //HTML编码
        private string HtmlEncode12()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext7());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext7()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["BoardName"].ToString());
            // Board names in the section heading use a limit of 60 with ".." as the suffix.
            return Text.Subtext(html.ToString(), 0, 60,"..");
        }
        /// <summary>
        /// A membership row counts only when IsPassed is true, so a pending application does not
        /// yet grant member access.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            _dataRow5 = Utility.GetBoardMember(System.Convert.ToInt32(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (_dataRow5 != null)
            {
                result.Append("\r\n");
                if (Convert.ToBool(_dataRow5["IsPassed"]))
                {
                    _isBoardMember = true;
                }
                result.Append("\r\n");
                _dataRow5 = null;
            }
        }
        /// <summary>
        /// A manager row likewise counts only when IsPassed is true.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            _dataRow6 = Utility.GetBoardManager(System.Convert.ToInt32(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (_dataRow6 != null)
            {
                result.Append("\r\n");
                if (Convert.ToBool(_dataRow6["IsPassed"]))
                {
                    _isBoardManager = true;
                }
                result.Append("\r\n");
                _dataRow6 = null;
            }
        }
        private bool _isBoardMember;
        private bool _isBoardManager;
        private bool _isDisplayTopic;
        /// <summary>
        /// Control3 always runs before this, so _backUrl is already set and the check only guards a
        /// direct call. The links target _top so that login replaces the whole window.
        /// </summary>
        private void Control11(StringBuilder result)
        {
            if (_backUrl == null)
                _backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd('?').TrimEnd('&'));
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
        /// <summary>
        /// Groups rows like DataTable3: a headline, then two lists of up to 5 rows each. The ID, 11
        /// and 2 are passed to the query as they stand.
        /// </summary>
        private void DataTable5(StringBuilder result)
        {
            _dataTable5Order = "";
            _dataTable5 = Utility.GetIndexRecommendedTopicTop(System.Convert.ToInt32(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"]), 11, 2);
            if (_dataTable5 != null && _dataTable5.Rows.Count > 0)
            {
                result.Append("\r\n");
                for (_dataTable5Rows1RowIndex = 0; _dataTable5Rows1RowIndex < _dataTable5.Rows.Count; )
                {
                    result.Append("\r\n");
                    DataTable5Rows1Row1(result); _dataTable5Rows1RowIndex += 1;
                    result.Append("\r\n<ul class=\"list\">\r\n");
                    for (int i = _dataTable5Rows1RowIndex + 5; _dataTable5Rows1RowIndex < (i <= _dataTable5.Rows.Count ? i : _dataTable5.Rows.Count); _dataTable5Rows1RowIndex++)
                    {
                        DataTable5Rows1Row2(result); 
                    }
                    result.Append("\r\n</ul>\r\n<ul class=\"list\">\r\n");
                    for (int endIndex = _dataTable5Rows1RowIndex + 5; _dataTable5Rows1RowIndex < (endIndex <= _dataTable5.Rows.Count ? endIndex : _dataTable5.Rows.Count); _dataTable5Rows1RowIndex++)
                    {
                        DataTable5Rows1Row3(result); 
                    }
                    result.Append("\r\n</ul>\r\n");
                }
                result.Append("\r\n");
            }
            if (_dataTable5 != null)
            {
                _dataTable5.Dispose();
                _dataTable5 = null;
            }
        }
        /// <summary>
        /// The headline carries its own date, using the same today, this year and older rules as
        /// the list rows.
        /// </summary>
        private void DataTable5Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<h2><a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable5.Rows[_dataTable5Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\" class=\"a1 f14\">");
            result.Append(HtmlEncode13());
            result.Append("</a></h2>\r\n<i>\r\n");
            _choose6IsBreak = false;
            result.Append("\r\n");
            if (!_choose6IsBreak && Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose6IsBreak = true;
                _dateFormat7 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat7 != null)
                {
                    result.Append(_dateFormat7.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat7.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose6IsBreak && Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose6IsBreak = true;
                _dateFormat8 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat8 != null)
                {
                    result.Append(_dateFormat8.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat8.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose6IsBreak)
            {
                _dateFormat9 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat9 != null)
                {
                    result.Append(_dateFormat9.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat9.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat9.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</i>\r\n");
        }
        //HTML编码
        private string HtmlEncode13()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext8());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext8()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable5.Rows[_dataTable5Rows1RowIndex]["Title"].ToString());
            return Text.Subtext(html.ToString(), 0, 46,"");
        }
        private void DataTable5Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<li>\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable5.Rows[_dataTable5Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode14());
            result.Append("</a>\r\n<i>\r\n");
            _choose7IsBreak = false;
            result.Append("\r\n");
            if (!_choose7IsBreak && Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose7IsBreak = true;
                _dateFormat10 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat10 != null)
                {
                    result.Append(_dateFormat10.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat10.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose7IsBreak && Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose7IsBreak = true;
                _dateFormat11 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat11 != null)
                {
                    result.Append(_dateFormat11.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat11.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose7IsBreak)
            {
                _dateFormat12 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat12 != null)
                {
                    result.Append(_dateFormat12.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat12.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat12.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</i>\r\n</li>\r\n");
        }
        //HTML编码
        private string HtmlEncode14()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext9());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext9()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable5.Rows[_dataTable5Rows1RowIndex]["Title"].ToString());
            return Text.Subtext(html.ToString(), 0, 46,"");
        }
        private void DataTable5Rows1Row3(StringBuilder result)
        {
            result.Append("\r\n<li>\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable5.Rows[_dataTable5Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode15());
            result.Append("</a>\r\n<i>\r\n");
            _choose8IsBreak = false;
            result.Append("\r\n");
            if (!_choose8IsBreak && Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose8IsBreak = true;
                _dateFormat13 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat13 != null)
                {
                    result.Append(_dateFormat13.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat13.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose8IsBreak && Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose8IsBreak = true;
                _dateFormat14 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat14 != null)
                {
                    result.Append(_dateFormat14.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat14.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose8IsBreak)
            {
                _dateFormat15 = Convert.ToDateTime(_dataTable5.Rows[_dataTable5Rows1RowIndex]["CreateDate"]);
                if (_dateFormat15 != null)
                {
                    result.Append(_dateFormat15.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat15.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat15.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</i>\r\n</li>\r\n");
        }
        //HTML编码
        private string HtmlEncode15()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext10());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext10()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable5.Rows[_dataTable5Rows1RowIndex]["Title"].ToString());
            return Text.Subtext(html.ToString(), 0, 46,"");
        }
        /// <summary>
        /// Image topics for the current recommended board. They are written as one table row each,
        /// with the image above its linked title.
        /// </summary>
        private void DataTable6(StringBuilder result)
        {
            _dataTable6Order = "";
            _dataTable6 = Utility.GetIndexRecommendedImageTopicTop(System.Convert.ToInt32(_dataTable4.Rows[_dataTable4Rows1RowIndex]["ID"]), 2);
            if (_dataTable6 != null && _dataTable6.Rows.Count > 0)
            {
                result.Append("\r\n<table>\r\n");
                for (_dataTable6Rows1RowIndex = 0; _dataTable6Rows1RowIndex < _dataTable6.Rows.Count; _dataTable6Rows1RowIndex++)
                {
                    DataTable6Rows1Row1(result);
                }
                result.Append("\r\n</table>\r\n");
            }
            if (_dataTable6 != null)
            {
                _dataTable6.Dispose();
                _dataTable6 = null;
            }
        }
        private void DataTable6Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<tr>\r\n<td>\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable6.Rows[_dataTable6Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\"><img src=\"");
            // The image URL is HTML-encoded because it sits in a quoted src attribute, while the
            // topic ID is written as stored.
            result.Append(HttpUtility.HtmlEncode(_dataTable6.Rows[_dataTable6Rows1RowIndex]["ImageUrl"].ToString()));
            result.Append("\"></a><br/>\r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataTable6.Rows[_dataTable6Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode16());
            result.Append("</a>\r\n</td>\r\n</tr>\r\n");
        }
        //HTML编码
        private string HtmlEncode16()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(Subtext11());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        //截取指定长度的字符串
        private string Subtext11()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append(_dataTable6.Rows[_dataTable6Rows1RowIndex]["Title"].ToString());
            return Text.Subtext(html.ToString(), 0, 46,"");
        }
        private void Control12(StringBuilder result)
        {
            DataRow7(result);
        }
        private void DataRow7(StringBuilder result)
        {
            _dataRow7 = Utility.GetSetting();
            if (_dataRow7 != null)
            {
                result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
                result.Append(_dataRow7["Copyright"].ToString());
                result.Append("&nbsp;\r\n");
                // The ICP link appears only when the ICP value is non-empty, and its text is
                // HTML-encoded by HtmlEncode17.
                if (_dataRow7["ICP"].ToString() != "")
                {
                    result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
                    result.Append(HtmlEncode17());
                    result.Append("</a>&nbsp;");
                }
                result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
                result.Append(_dataRow7["TrackingCodes"].ToString());
                result.Append("</p>\r\n</div>\r\n");
                _dataRow7 = null;
            }
        }
        //HTML编码
        private string HtmlEncode17()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            // Valid only while DataRow7 holds _dataRow7, which is dropped once the footer is
            // written.
            html.Append(_dataRow7["ICP"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
    }
}
