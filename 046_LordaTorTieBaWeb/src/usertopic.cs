/*
 * Builds the HTML page that lists the topics started by one account, either for a live request or
 * as a static file. GenerateActivePage or GenerateStaticPage sets the link mode and calls Load,
 * which empties Result and runs three stages in order. First come the request checks and setup: a
 * site-open check, a one-time cache of server URLs read from application.config, session restore
 * from a cookie, and a check that an id parameter is present. Then comes an empty stage, and
 * finally the page body: the account row, its managed boards, one page of its topics and the
 * footer. The stages share state through instance fields holding the current row and loop index,
 * so each helper relies on its caller having set them first.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.IO;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
    /// <summary>
    /// 用户主题列表--生成器
    /// </summary>
    public class usertopic : IDisposable
    {
        /// <summary>
        /// Output buffer shared by every render helper. Load empties it before each run, so one
        /// instance can render more than once; GenerateActivePage and GenerateStaticPage return
        /// this same object.
        /// </summary>
        public StringBuilder Result = new StringBuilder(7390); // 将要输出的 HTML 代码

        /// <summary>
        /// 传入querystring对应的id参数传值变量
        /// </summary>
        public string QueryStringid;

        /// <summary>
        /// 传入querystring对应的pageno参数传值变量
        /// </summary>
        public string QueryStringpageno;

        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chosen by the Generate methods before Load runs. It decides whether GetUrl builds
        /// query-string links or file names for pager links.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Base URL of the current request, computed at the start of Load; Control5 trims its
        /// trailing '?' or '&amp;' to build the return address.
        /// </summary>
        private string _Url;
        /// <summary>
        /// Taken from the pool in the constructor under the name "hailiuserserver". It is used only
        /// by BeginSelectRow1 to read the Account row.
        /// </summary>
        private Connection _connectionhailiuserserver;
        private DataRow _dataRow1;
        private DataRow _selectRow1;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Cursor into _dataTable1. DataTable1 advances it, and DataRow2 reads it to pick the
        /// current board-manager row.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        private DataRow _dataRow2;
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        /// <summary>
        /// Cursor into the current topic page. DataPaging1 advances it, and DataPaging1Rows1Row1,
        /// DataRow3 and HtmlEncode3 read it.
        /// </summary>
        private int _dataPaging1Rows1RowIndex;
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DataRow _dataRow3;
        private DataRow _dataRow4;
        /// <summary>
        /// Encoded return address, built once by Control5 and reused by all user-bar links. Load
        /// does not reset it, so a second render on the same instance keeps the first value.
        /// </summary>
        private string _backUrl;

        /// <summary>
        /// physicalApplicationPath locates application.config in Control2. directoryPath is placed
        /// in front of "usertopic.ashx?" in GetBaseUrl.
        /// </summary>
        public usertopic(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
            _connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
        }

        /// <summary>
        /// Finalizer path. Dispose(bool) never reads its flag, so the finalizer path and the
        /// explicit Dispose path release the same fields.
        /// </summary>
        ~usertopic()
        {
            // 对象销毁触发
            this.Dispose(false);
        }

        /// <summary>
        /// Releases only the fields still holding data. Each render helper disposes and nulls its
        /// own table on its normal path, so this matters mainly when rendering leaves early, for
        /// example through an exception or an ended response.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            #region 释放用到的资源

            if (this._selectRow1 != null)
            {
                // A single row is released by disposing the DataTable that owns it, since the row
                // came from a table built for that query.
                this._selectRow1.Table.Dispose();
                this._selectRow1 = null;
            }
            if (this._dataTable1 != null)
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
            if (this._dataRow2 != null)
            {
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
            if (this._dataPaging1 != null)
            {
                this._dataPaging1.Dispose();
                this._dataPaging1 = null;
            }
            if (this._dataRow3 != null)
            {
                this._dataRow3.Table.Dispose();
                this._dataRow3 = null;
            }

            #endregion
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // After explicit disposal the finalizer would only repeat the same work, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 生成动态页面
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            // Dynamic mode: pager links become "usertopic.ashx?..." query strings.
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// 生成静态页面
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            // Static mode: pager links become file names that end in the given extension.
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            // The file name is taken after Load from the current parameters with no override. For
            // example, id "5", pageno "2" and extension ".html" give "usertopicid5pageno2.html".
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// 程序流程控制
        /// </summary>
        private void Load()
        {
            // Computed before any rendering because Control5, reached later through SelectRow1,
            // needs _Url to build _backUrl.
            _Url = GetBaseUrl(null);
            StringBuilder result = Result;

            #region 清空或创建结果集

            // Clears output left from an earlier Generate call so that two renders are not joined
            // together.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }

            #endregion

            // Order matters. Control1 may end the response or redirect before any page markup
            // exists, and only then does SelectRow1 load the account and write the document.
            Control1(result);
            result.Append("\r\n");
            Control4(result);
            result.Append("\r\n");
            SelectRow1(result);
        }
        
        /// <summary>
        /// 获取不带参数的基地址
        /// </summary>
        private string GetBaseUrl(string key)
        {
            // Builds "<directoryPath>usertopic.ashx?" plus the current id and pageno, leaving out
            // the parameter named by key. A trailing '&' is added when any parameter was written,
            // so a caller can append one more. For example, id 5 and pageno 2 with key null give
            // "usertopic.ashx?id=5&pageno=2&", and with neither set the result is
            // "usertopic.ashx?".
            string url = _directoryPath + "usertopic.ashx?";
            bool isFirst = true;
            if (key != "id" && QueryStringid != null && QueryStringid != "")
            {
                isFirst = false;
                url += "id=" + QueryStringid;
            }
            if (key != "pageno" && QueryStringpageno != null && QueryStringpageno != "")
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
            if (!isFirst)
            {
                url += "&";
            }
            return url;
        }

        /// <summary>
        /// 获取访问 URL
        /// </summary>
        private string GetUrl(string key, string value)
        {
            // key and value override that one parameter; the other parameter keeps its current
            // query value. Static names join parameter names and values with no separators, for
            // example GetUrl("pageno","3") with id 5 gives "usertopicid5pageno3" plus the
            // extension.
            if (_isStaticMode)
            {
                string result = "usertopic";
                if (key == "id")
                {
                    result += "id" + value;
                }
                else if (QueryStringid != null && QueryStringid != "")
                {
                    result += "id" + QueryStringid;
                }
                if (key == "pageno")
                {
                    result += "pageno" + value;
                }
                else if (QueryStringpageno != null && QueryStringpageno != "")
                {
                    result += "pageno" + QueryStringpageno;
                }
                result += _generateFileExtension;
                return result;
            }
            else
            {
                // Dynamic links are relative and carry no directory prefix. For example,
                // GetUrl("pageno","3") with id 5 gives "usertopic.ashx?id=5&pageno=3", and with no
                // id it gives "usertopic.ashx?pageno=3".
                string result = "usertopic.ashx?";
                bool isFirst = true;
                if (key == "id")
                {
                    isFirst = false;
                    result += "id=" + value;
                }
                else if (QueryStringid != null && QueryStringid != "")
                {
                    isFirst = false;
                    result += "id=" + QueryStringid;
                }
                if (key == "pageno")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        result += "pageno=" + value;
                    }
                    else
                    {
                        result += "&pageno=" + value;
                    }
                }
                else if (QueryStringpageno != null && QueryStringpageno != "")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        result += "pageno=" + QueryStringpageno;
                    }
                    else
                    {
                        result += "&pageno=" + QueryStringpageno;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Runs setup first (Control2 and Control3), then rejects the request when the id parameter
        /// is missing.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append("\r\n");

            #region If File8

            // Both a null id and a blank or whitespace-only id send the visitor to the tip page
            // with a missing-parameter message. A present but non-numeric id passes this check.
            if (QueryStringid == null)
            {
                HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
            }
            else
            {
                if (QueryStringid.Trim() == "")
                {
                    HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
                }
            }

            #endregion
        }

        /// <summary>
        /// Checks that the site is open, then fills the application-wide URL cache if it is still
        /// empty.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");

            #region If File120

            // All server URLs are loaded only while "htiebaurl" is missing. That key is written
            // last, so if reading the config fails partway, the next request tries again.
            if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
            {
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, url.LastIndexOf('/') + 1);

                // Each section read below takes the first element of its tag name and reads its
                // attributes. A missing element or attribute throws here.
                XmlDocument xmlConfig = ConfigFile.Read(_physicalApplicationPath + "application.config");

                // The next-client URL key guards the whole block. URL, key and vector are loaded
                // inside it only while the URL key is still unset.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminserverUrl = xmlConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (adminserverUrl == "")
                        {
                            adminserverUrl = url;
                        }
                        else if (adminserverUrl[0] == '/')
                        {
                            string temp = url.Substring(url.IndexOf("://") + 3);
                            adminserverUrl = url.Substring(0, url.IndexOf("://") + 3) + temp.Substring(0, temp.IndexOf('/')) + adminserverUrl;
                        }
                        else if (adminserverUrl.IndexOf("://") < 0)
                        {
                            adminserverUrl = url + adminserverUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = adminserverUrl;
                        // The key and vector stored here are the AES parameters that Control3 uses
                        // to read and write the account cookie.
                        HttpContext.Current.Application["adminserverkey"] = xmlConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }

                if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    // Same resolution and caching as the admin server, for the user server. Its
                    // URL drives the login, register and photo links.
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string userserverUrl = xmlConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (userserverUrl == "")
                        {
                            userserverUrl = url;
                        }
                        else if (userserverUrl[0] == '/')
                        {
                            string temp = url.Substring(url.IndexOf("://") + 3);
                            userserverUrl = url.Substring(0, url.IndexOf("://") + 3) + temp.Substring(0, temp.IndexOf('/')) + userserverUrl;
                        }
                        else if (userserverUrl.IndexOf("://") < 0)
                        {
                            userserverUrl = url + userserverUrl;
                        }
                        HttpContext.Current.Application["userserverurl"] = userserverUrl;
                        HttpContext.Current.Application["userserverkey"] = xmlConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }

                // The advertisement server caches only its resolved URL, with no key, vector or
                // next-client entry.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string advertisementserverUrl = xmlConfig.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (advertisementserverUrl == "")
                    {
                        advertisementserverUrl = url;
                    }
                    else if (advertisementserverUrl[0] == '/')
                    {
                        string temp = url.Substring(url.IndexOf("://") + 3);
                        advertisementserverUrl = url.Substring(0, url.IndexOf("://") + 3) + temp.Substring(0, temp.IndexOf('/')) + advertisementserverUrl;
                    }
                    else if (advertisementserverUrl.IndexOf("://") < 0)
                    {
                        advertisementserverUrl = url + advertisementserverUrl;
                    }
                    HttpContext.Current.Application["advertisementserverurl"] = advertisementserverUrl;
                }

                // Written last, as the marker that the cache above is complete.
                HttpContext.Current.Application["htiebaurl"] = url;
            }

            #endregion
        }

        /// <summary>
        /// Reads the site settings row. If the site is marked closed, it writes the close reason
        /// and ends the response, so nothing after this runs for that request.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = Utility.GetSetting();

            #region If File1

            if (_dataRow1 != null)
            {
                result.Append("\r\n");

                #region If File2

                if (!Convert.ToBool(_dataRow1["IsOpened"]))
                {
                    result.Append("\r\n<p>\r\n");
                    // The reason is HTML-encoded first, so any markup in it is shown as text; line
                    // breaks then become <br/>.
                    result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }

                result.Append("\r\n");

                #endregion

                // Only the reference is dropped here; the setting row's table is not disposed.
                _dataRow1 = null;
            }

            #endregion
        }

        /// <summary>
        /// Restores a login from the "userserveraccount" cookie when the session has no account id.
        /// It then refreshes the list of boards that session may manage.
        /// </summary>
        private void Control3(StringBuilder result)
        {

            #region If File3

            if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null && LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                try
                {
                    // Decrypts the cookie's "data" value with the cached user-server key and
                    // vector. A bad or tampered value throws and lands in the catch below.
                    string accountName = Security.AESDecrypt(
                        LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data"),
                        LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),
                        LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector")
                        );
                    // Re-encrypts the account text with the current time appended and asks the
                    // user server to confirm it through its relogin action.
                    string data = Security.AESEncrypt(accountName + "," + System.DateTime.Now.ToString(),
                        LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),
                        LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"),
                        true
                        );

                    string reloginResult = LordaTor.NetUtility.Http.Request(
                        LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + data,
                        10000,
                        Encoding.UTF8
                        );
                    // A non-empty reply is taken as the account id. A non-numeric reply makes
                    // int.Parse throw, which also clears the cookie in the catch.
                    if (reloginResult != "")
                    {
                        HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                        // The stored name is the part before the first comma of the decrypted
                        // text. For example, "name,stamp" gives "name".
                        HttpContext.Current.Session["userserveraccountname"] = accountName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // Overwrites the cookie with an empty one on the application path, so the
                        // next request does not try the same data again.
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

            // Recomputed on every request, so changes to board-manager rights apply on the next
            // page view. Control5 shows the manage link when this entry is not null.
            if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
            {
                int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
                HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
            }
            else
            {
                HttpContext.Current.Session["enablemanageboardids"] = null;
            }

            #endregion
        }

        /// <summary>
        /// Writes nothing; Load still appends a line break after it.
        /// </summary>
        private void Control4(StringBuilder result)
        {
        }

        /// <summary>
        /// 获取页码
        /// </summary>
        private int GetPageNo(int rowsCount)
        {
            // Ceiling division by the 30-per-page size. For example, 61 rows give 3 pages, 60 give
            // 2 and 0 give 0.
            if (rowsCount % 30 == 0)
            {
                return rowsCount / 30;
            }
            else
            {
                return rowsCount / 30 + 1;
            }
        }

        /// <summary>
        /// Writes the whole document for the account in QueryStringid, or redirects when the
        /// account is missing, not yet approved or closed.
        /// </summary>
        private void SelectRow1(StringBuilder result)
        {

            #region If File1

            if (BeginSelectRow1())
            {
                result.Append("\r\n");
                result.Append("\r\n");

                #region If File2

                // An account that has not passed review is redirected to the tip page. The Append
                // after the redirect is reached only if the redirect returns.
                if (!Convert.ToBool(_selectRow1["IsPassed"]))
                {
                    result.Append("\r\n");
                    HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧正在审核中"));
                    result.Append("\r\n");
                }

                result.Append("\r\n");

                #endregion

                result.Append("\r\n");

                #region If File3

                // A closed account is redirected the same way with its own message.
                if (!Convert.ToBool(_selectRow1["IsOpened"]))
                {
                    result.Append("\r\n");
                    HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧已关闭"));
                    result.Append("\r\n");
                }

                result.Append("\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">\r\n<html><head>\r\n<title>");
                // Every user-supplied field placed in the page is HTML-encoded. The ID is written
                // as it stands because it comes from the numeric key.
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("的主题_i贴吧</title>\r\n<meta name=\"keywords\" content=\"");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("的主题_i贴吧\"/>\r\n<meta name=\"description\" content=\"");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("的主题_i贴吧\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/user.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n");

                #endregion

                result.Append("</head>\r\n<body>\r\n");
                Control5(result);
                result.Append("\r\n<div id=\"main_wrapper\">\r\n<div id=\"main_back_img\">\r\n<div id=\"main_back_bottom\">\r\n<div class=\"logo\">\r\n</div>\r\n\r\n<div id=\"containerborder\">\r\n<div class=\"top_t\"><b></b><i></i></div>\r\n\r\n<div class=\"container clearfix\">\t\t\r\n<div class=\"content\">\r\n\r\n<div id=\"newTopPanel\"> \r\n<div id=\"toppanel\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td style=\"vertical-align: top;\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td>\r\n<p class=\"photo\"><a href=\"user.ashx?id=");
                result.Append(_selectRow1["ID"].ToString());
                result.Append("\"><img src=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
                result.Append("getaccountphoto.ashx?id=");
                result.Append(_selectRow1["ID"].ToString());
                result.Append("\" alt=\"");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("的主题_i贴吧\"/></a></p>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td id=\"userTopInfo\"></td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</td>\r\n<td id=\"toppanelTd\"> \r\n<div class=\"headItiebaIntroPanel\">\r\n<div id=\"iNameIntro\">\r\n<div id=\"iIntroText\">\r\n<a href=\"user.ashx?id=");
                result.Append(_selectRow1["ID"].ToString());
                result.Append("\">");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("的i贴吧</a>\r\n</div>\r\n<div style=\"clear: both;\"></div>\r\n</div>\r\n<div id=\"iIntro\">\r\n贴吧身份:");
                // Inserts one link per board this account manages, right after the identity label.
                DataTable1(result);
                result.Append("\r\n</div>\r\n<a href=\"http://wpa.qq.com/msgrd?V=1&Uin=");
                // The QQ value is URL-encoded for the query string and then HTML-encoded because
                // it sits inside an attribute.
                result.Append(HttpUtility.HtmlEncode(HttpUtility.UrlEncode(_selectRow1["QQ"].ToString())));
                result.Append("&Site=");
                result.Append(HttpContext.Current.Request.Url.Host);
                result.Append("&Menu=yes\" target=\"blank\"><img border=\"0\" src=\"http://wpa.qq.com/pa?p=1:");
                result.Append(HttpUtility.HtmlEncode(HttpUtility.UrlEncode(_selectRow1["QQ"].ToString())));
                result.Append(":7\" alt=\"点击这里给我发消息\"/></a>\r\n</div>\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</div>\r\n</div>\r\n\r\n<div id=\"nav_wrapper\">\r\n<ul id=\"nav\">\r\n<li class=\"first\"></li>\r\n<li><a href=\"user.ashx?id=");
                result.Append(_selectRow1["ID"].ToString());
                result.Append("\">");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("的全部动态</a></li>\r\n<li class=\"divide\">|</li>\t\t\r\n<li class=\"focus\"><a href=\"usertopic.ashx?id=");
                result.Append(_selectRow1["ID"].ToString());
                result.Append("\">主题</a></li>\r\n<li class=\"divide\">|</li>\t\t\r\n<li><a href=\"userreply.ashx?id=");
                result.Append(_selectRow1["ID"].ToString());
                result.Append("\">回复</a></li>\r\n</ul>\r\n</div>\r\n\t \r\n");
                // Writes the topic list and its pager between the navigation bar and the
                // right-hand panel.
                DataPaging1(result);
                result.Append("\r\n</div>\r\n\r\n<div id=\"rightpart\">\r\n<div class=\"mod iintro\">\r\n<div class=\"rc_top\"><b></b><i></i></div>\r\n<div class=\"rc_content\">\r\n<div class=\"title\"><h2>关于");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append("</h2></div>\r\n<div class=\"cnt\">\r\n<div class=\"idetailinfo\">\r\n<div>\r\n<span>姓别:</span>");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["Sex"].ToString()));
                result.Append("<br/>\r\n<span>QQ:</span>");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["QQ"].ToString()));
                result.Append("<br/>\r\n<span>简介:</span>");

                #region If File46

                // The introduction is shown only when its latest update has been approved;
                // otherwise the label stays empty.
                if (Convert.ToBool(_selectRow1["IsUpdatePassed"]))
                {
                    result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
                }
                result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n</div>\r\n<div class=\"rc_bottom\"><b></b><i></i></div>\r\n</div>\r\n\r\n<div class=\"mod\">\r\n<div class=\"rc_top\"><b></b><i></i></div>\r\n<div class=\"rc_content\">\r\n<div class=\"cnt\">\r\n<div class=\"searchform\">\r\n");
                Control6(result);
                result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n<div class=\"rc_bottom\"><b></b><i></i></div>\r\n</div>\r\n\t\r\n</div>\r\n</div>\r\n\r\n");
                Control7(result);
                result.Append("\t\t\r\n\r\n</div>\r\n</div>\r\n</div>\r\n\r\n</body>\r\n</html>\r\n");

                #endregion

                // Normal path release of the account row's table; Dispose covers the case where
                // rendering stops before this point.
                this._selectRow1.Table.Dispose();
                this._selectRow1 = null;
            }
            else
            {
                result.Append("\r\n");
                HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的i贴吧不存在"));
                result.Append("\r\n");
            }

            #endregion
        }

        /// <summary>
        /// Loads the single Account row whose ID matches the query id, reading only the columns the
        /// page uses. int.Parse throws on a non-numeric id, since Control1 rejects only null or
        /// blank values.
        /// </summary>
        private bool BeginSelectRow1()
        {
            Connection connection = _connectionhailiuserserver;
            string from = "Account";
            string selectList = "accountname,id,qq,sex,ispassed,isopened,isupdatepassed,introduction";
            // The id is parsed to an int and formatted through FieldValue.Int for the connection
            // type, not placed into the SQL as raw text.
            string where = "ID=" + FieldValue.Int(connection.Type, int.Parse(QueryStringid));
            string order = "";
            string keyColumnName = "ID";
            string sql = SqlString.SelectRow(connection.Type, from, selectList, where, order, keyColumnName);
            _selectRow1 = connection.SelectRow(sql);

            // A false result tells SelectRow1 to redirect with the not-found message.
            return (_selectRow1 != null);
        }

        /// <summary>
        /// Writes the top user bar: register and login links for guests, or account, home, my page,
        /// manage, password and exit links for a logged-in user.
        /// </summary>
        private void Control5(StringBuilder result)
        {

            #region If File1

            if (_backUrl == null)
            {
                _backUrl = HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + _Url.TrimEnd('?').TrimEnd('&'));
            }

            #endregion

            result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");

            #region If File2

            // The guest and logged-in branches test the same session value in opposite ways, so
            // exactly one of them is written.
            if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
            {
                result.Append("\r\n<li><a href=\"index.ashx\" target=\"_self\">首页</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
                result.Append("registeraccount.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
                result.Append("login.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">登录</a></li>\r\n");
            }

            result.Append("\r\n");

            #endregion

            result.Append("\r\n");

            #region If File6

            if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
            {
                result.Append("\r\n<li class=\"username\"><a href=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccount.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\"><strong>");
                result.Append(HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")));
                result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"index.ashx\" target=\"_self\">首页</a></li>");

                #region If File7

                // The "my i-tieba" link appears only when the page shows another account; when
                // viewing your own page it is left out.
                if (int.Parse(QueryStringid) != (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"))
                {
                    result.Append("<li class=\"split\">|</li><li><a href=\"user.ashx?id=");
                    result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountid"));
                    result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
                }
                // Control3 sets this entry to the array or to null, so the manage link follows its
                // result.
                if (LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids") != null)
                {
                    result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
                }

                result.Append("<li class=\"split\">|</li><li><a href=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
                result.Append("updateaccountpassword.ashx?backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
                result.Append("login.ashx?_action=exit&backurl=");
                result.Append(_backUrl);
                result.Append("\" target=\"_self\">退出</a></li>\r\n");

                #endregion
            }

            result.Append("\r\n</ul>\r\n</div>");

            #endregion
        }

        /// <summary>
        /// Lists the boards where this account is a manager. Each row's board is looked up and
        /// written as a link, and the table is released afterwards.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = Utility.GetBoardManagerTop(System.Convert.ToInt32(_selectRow1["ID"]), true);

            #region If File1

            // Nothing is written when the lookup returns null or no rows.
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append("\r\n");

                // The index is a field, not a local, because DataRow2 reads the current row
                // through it.
                _dataTable1Rows1RowIndex = 0;
                while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
                {
                    DataTable1Rows1Row1(result);
                    _dataTable1Rows1RowIndex++;
                }

                result.Append("\r\n");
            }

            #endregion

            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
        }

        private void DataTable1Rows1Row1(StringBuilder result)
        {
            DataRow2(result);
        }

        /// <summary>
        /// Looks up the board for the current manager row. If the board is not found, that row
        /// writes nothing.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = Utility.GetBoard(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["BoardID"]));

            #region If File1

            if (_dataRow2 != null)
            {
                result.Append("<a href=\"listtopic.ashx?boardid=");
                result.Append(_dataRow2["ID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HtmlEncode1());
                result.Append("吧</a>&nbsp;吧主&nbsp;&nbsp;");

                #endregion

                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
        }

        /// <summary>
        /// Returns the current board's name, HTML-encoded, for the link text.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            stringBuilder1.Append(_dataRow2["BoardName"].ToString());
            return HttpUtility.HtmlEncode(stringBuilder1.ToString());
        }

        /// <summary>
        /// Loads one page of this account's topics, 30 per page; when pageno is absent, page 1 is
        /// used.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            _dataPaging1 = Utility.GetUserTopicPaging(System.Convert.ToInt32(_selectRow1["ID"]), true, 30, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging1Order = "ID desc";

            #region If File1

            // When the account has no topics, neither the list nor the pager is written.
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                result.Append("\r\n<div class=\"ilist\">\r\n<ul>\r\n");

                _dataPaging1Rows1RowIndex = 0;
                while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
                {
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                }

                result.Append("\r\n</ul>\r\n<div class=\"pager\">\r\n");

                #region If File9

                // The pager appears only with more than one page. For example, with 3 pages on
                // page 1, only the next (2) and last (3) links show; on page 3, only the first (1)
                // and previous (2) links show.
                if (_dataPaging1.PageCount > 1)
                {
                    result.Append("\r\n");

                    #region If File10

                    if (_dataPaging1.PageNo != 1)
                    {
                        result.Append("\r\n<a href=\"");
                        // Pager links keep the current id and replace only pageno, in whichever
                        // link form the mode selects.
                        result.Append(GetUrl("pageno", "1"));
                        result.Append("\">首页</a>\r\n<a href=\"");
                        result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
                        result.Append("\">上一页</a>\r\n");
                    }

                    result.Append("\r\n");

                    #endregion

                    result.Append("\r\n");

                    #region If File11

                    if (_dataPaging1.PageCount != _dataPaging1.PageNo)
                    {
                        result.Append("\r\n<a href=\"");
                        result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
                        result.Append("\">下一页</a>\r\n<a href=\"");
                        result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
                        result.Append("\">尾页</a>\r\n");
                    }

                    result.Append("\r\n");

                    #endregion
                }

                result.Append("\r\n</div>\r\n</div>\r\n");

                #endregion
            }

            #endregion

            if (this._dataPaging1 != null)
            {
                this._dataPaging1.Dispose();
                this._dataPaging1 = null;
            }
        }

        /// <summary>
        /// Writes one list item: the creation time, the board, the title link and the reply count.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<li>\r\n<cite>\r\n");

            #region If File4

            // Topics created today show hour and minute.
            if (Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _dateFormat1 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat1 != null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }

            result.Append("\r\n");

            #endregion

            result.Append("\r\n");

            #region If File5

            // Older topics show month and day with no zero padding, for example "3-7". The two
            // date tests are opposites, so each item gets exactly one form.
            if (Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]) < DateTime.GetToday())
            {
                _dateFormat2 = Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat2 != null)
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                }
            }

            result.Append("\r\n</cite>\t\r\n<div class=\"wrap_container\">\r\n<table>\r\n<tbody>\r\n<tr>\r\n<td class=\"nowrap\">\r\n");
            DataRow3(result);
            result.Append("\r\n</td>\r\n<td class=\"wrap\">   \r\n<a href=\"listreply.ashx?topicid=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" class=\"title\" target=\"_blank\">");
            result.Append(HtmlEncode3());
            result.Append("</a>\t\t\r\n<nobr>\r\n<span class=\"b_reply_txt\"><a class=\"b_reply\" href=\"listreply.ashx?topicid=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">回复</a>");

            #region If File99

            // The count in parentheses is shown only above zero, for example "(4)" after the reply
            // link.
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]) > 0)
            {
                result.Append("(");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
                result.Append(")");
            }

            result.Append("</span>\r\n</nobr>\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n<div class=\"clear\"></div>\r\n</div>\r\n</li>\r\n");

            #endregion

            #endregion
        }

        /// <summary>
        /// Looks up the board of the current topic. If the board is not found, only the board text
        /// is left out.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = Utility.GetBoard(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardID"]));

            #region If File1

            if (_dataRow3 != null)
            {
                result.Append("在  <a href=\"\" target=\"_blank\">");
                result.Append(HtmlEncode2());
                result.Append("吧</a> 发贴 ");

                #endregion

                this._dataRow3.Table.Dispose();
                this._dataRow3 = null;
            }
        }

        private string HtmlEncode2()
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            stringBuilder1.Append(_dataRow3["BoardName"].ToString());
            return HttpUtility.HtmlEncode(stringBuilder1.ToString());
        }

        /// <summary>
        /// The topic title is HTML-encoded before it becomes the link text.
        /// </summary>
        private string HtmlEncode3()
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            stringBuilder1.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(stringBuilder1.ToString());
        }

        /// <summary>
        /// Writes a fixed search form. The radio buttons change the form's action on the client
        /// between board, i-tieba and post search.
        /// </summary>
        private void Control6(StringBuilder result)
        {
            result.Append("<form name=\"search\" method=\"post\" action=\"searchboard.ashx\">\r\n<input name=\"keyword\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<div>\r\n<input type=\"radio\" name=\"t\" id=\"t1\" onclick=\"document.search.action='searchboard.ashx';\" checked/><label for=\"t1\">贴吧</label>\r\n<input type=\"radio\" name=\"t\" id=\"t2\" onclick=\"document.search.action='searchi.ashx';\"/><label for=\"t2\">i贴吧</label>\r\n<input type=\"radio\" name=\"t\" id=\"t3\" onclick=\"document.search.action='searchallreply.ashx';\"/><label for=\"t3\">贴子</label>\r\n</div>\r\n</form>");
        }

        private void Control7(StringBuilder result)
        {
            DataRow4(result);
        }

        /// <summary>
        /// Writes the footer from the site settings row, which is read again here because DataRow1
        /// has already dropped its reference.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = Utility.GetSetting();

            #region If File1

            if (_dataRow4 != null)
            {
                result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
                result.Append(_dataRow4["Copyright"].ToString());
                result.Append("&nbsp;\r\n");

                #region If File3

                // The registration-number link is written only when that setting is not empty, and
                // its text is HTML-encoded.
                if (_dataRow4["ICP"].ToString() != "")
                {
                    result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
                    result.Append(HtmlEncode4());
                    result.Append("</a>&nbsp;");
                }

                result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
                result.Append(_dataRow4["TrackingCodes"].ToString());
                result.Append("</p>\r\n</div>\r\n");

                #endregion

                // Only the reference is dropped; the setting row's table is not disposed here.
                _dataRow4 = null;
            }

            #endregion
        }

        /// <summary>
        /// Returns the registration number, HTML-encoded, for the footer link text.
        /// </summary>
        private string HtmlEncode4()
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            stringBuilder1.Append(_dataRow4["ICP"].ToString());
            return HttpUtility.HtmlEncode(stringBuilder1.ToString());
        }
    }
}
