/*
 * Builds the HTML page where a signed-in user applies to become a manager of one board, and
 * optionally names a static file for it. Load runs three stages in order into the shared Result
 * buffer. Control1 first checks that the site is open and allows applications, caches server URLs
 * in application state, restores the login from a cookie, and validates the board and the user's
 * eligibility. Control4 then submits the application if the form was posted. DataRow6 finally
 * renders the form, the login prompt or the confirmation. Any failed check either redirects to
 * closedialog.ashx or ends the response, which stops the later stages.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Web.SessionState;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
    public class applyboardmanager : IDisposable
    {
        /// <summary>
        /// Raw boardid query value; Control1 sends the request to closedialog.ashx when it is null
        /// or blank, so the later int.Parse calls only see a non-blank value.
        /// </summary>
        public string QueryStringboardid;
        public string QueryString_action;
        /// <summary>
        /// Posted "content" values, joined with commas into the application text by Control4.
        /// </summary>
        public string[] Formcontent;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chooses between the two link formats GetUrl builds; set by whichever Generate method is
        /// called before Load.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Form action prefix ending in "_action", so appending "=applyboardmanager" yields the
        /// query pair Control4 checks for.
        /// </summary>
        private string __actionUrl;
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataRow _dataRow3;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        private DataRow _dataRow4;
        private DataRow _dataRow5;
        private DataRow _dataRow6;
        private string _backUrl;
        /// <summary>
        /// Stays false unless Control4 runs and the apply call succeeds; DataRow6 uses it to pick
        /// between the form and the confirmation.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// Output buffer reused across calls on the same instance; Load clears it before each
        /// render.
        /// </summary>
        public StringBuilder Result = new StringBuilder(2085);
        public applyboardmanager(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }
        ~applyboardmanager()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases any board tables still held because a redirect or Response.End interrupted
        /// DataRow3, DataTable1 or DataRow6 before they cleared their own fields. isDisposing is
        /// not consulted, so the finalizer does the same work.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_dataRow3 != null)
            {
                _dataRow3.Table.Dispose();
                _dataRow3 = null;
            }
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
            if (_dataRow6 != null)
            {
                _dataRow6.Table.Dispose();
                _dataRow6 = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }
        /// <summary>
        /// Renders like GenerateActivePage, then returns through fileName the static name built
        /// with this board's id, e.g. boardid "12" and ".htm" give
        /// "applyboardmanagerboardid12.htm".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            this._isStaticMode = true;
            this._generateFileExtension = extension;
            this.Load();
            fileName = this.GetUrl(null, null);
            return this.Result;
        }
        private void Load()
        {
            // For directory "/tieba/" and boardid 12 this gives
            // "/tieba/applyboardmanager.ashx?boardid=12&_action".
            this.__actionUrl = this.GetBaseUrl("_action") + "_action";
            StringBuilder result = this.Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            this.Control1(result);
            result.Append("\r\n");
            this.Control4(result);
            result.Append("\r\n");
            this.DataRow6(result);
        }
        /// <summary>
        /// Starts a query string with the current boardid already added, unless the caller is about
        /// to supply boardid itself, and always ends with "?" or "&amp;" so one more pair can
        /// follow.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string result = this._directoryPath + "applyboardmanager.ashx?";
            if (key != "boardid" && !string.IsNullOrEmpty(this.QueryStringboardid))
            {
                result = result + "boardid=" + this.QueryStringboardid + "&";
            }
            return result;
        }
        /// <summary>
        /// Builds a link to this page. A given boardid value wins over the current one. Static mode
        /// gives a file name such as "applyboardmanagerboardid12.htm"; otherwise it gives
        /// "applyboardmanager.ashx?boardid=12". With neither a key nor a current boardid, only the
        /// bare name or "applyboardmanager.ashx?" remains.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            if (this._isStaticMode)
            {
                string result = "applyboardmanager";
                if (key == "boardid")
                {
                    result = result + "boardid" + value;
                }
                else if (!string.IsNullOrEmpty(this.QueryStringboardid))
                {
                    result = result + "boardid" + this.QueryStringboardid;
                }
                result += this._generateFileExtension;
                return result;
            }
            string url = "applyboardmanager.ashx?";
            if (key == "boardid")
            {
                url = url + "boardid=" + value;
            }
            else if (!string.IsNullOrEmpty(this.QueryStringboardid))
            {
                url = url + "boardid=" + this.QueryStringboardid;
            }
            return url;
        }
        private void Control1(StringBuilder result)
        {
            this.Control2(result);
            result.Append("\r\n");
            this.Control3(result);
            result.Append("\r\n");
            this.DataRow2(result);
            result.Append("\r\n\r\n");
            // Response.Redirect with a single argument ends the response, so a missing or blank
            // boardid never reaches DataRow3 or the int.Parse calls that come after it.
            if (this.QueryStringboardid == null)
            {
                HttpContext.Current.Response.Redirect("closedialog.ashx");
            }
            else if (this.QueryStringboardid.Trim() == "")
            {
                HttpContext.Current.Response.Redirect("closedialog.ashx");
            }
            result.Append("\r\n");
            this.DataRow3(result);
        }
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            this.DataRow1(result);
            result.Append("\r\n");
            // Runs only until "htiebaurl" is cached, so application.config is read once per
            // application. Each server URL is cached only when its own key is missing.
            if (CurrentContext.GetApplication("htiebaurl") == null)
            {
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, url.LastIndexOf('/') + 1);
                XmlDocument xmlDocument = ConfigFile.Read(this._physicalApplicationPath + "application.config");
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverURL = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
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
                        HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    // Stored even when adminserverurl was already cached, so this key is the outer
                    // guard for the whole admin group.
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverURL = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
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
                        HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string serverURL = xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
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
                // Set last, after all the server entries exist, because this key is the guard that
                // skips the block on later requests.
                HttpContext.Current.Application["htiebaurl"] = url;
            }
        }
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = Utility.GetSetting();
            if (this._dataRow1 != null)
            {
                result.Append("\r\n");
                // When the site is closed, the close reason is HTML-encoded with line breaks
                // turned into br tags, and Response.End stops the request, so nothing else runs.
                if (!Convert.ToBool(this._dataRow1["IsOpened"]))
                {
                    result.Append("\r\n<p>\r\n");
                    result.Append(HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }
                result.Append("\r\n");
                this._dataRow1 = null;
            }
        }
        private void Control3(StringBuilder result)
        {
            // Restores a login only when the session has no account id but the account cookie is
            // present. The decrypted cookie text, followed by a comma and the current time, is
            // re-encrypted and sent to the user server's relogin action.
            if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                try
                {
                    string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
                    string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
                    string reloginResult = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
                    // A non-empty reply is parsed as the account id, and the name is taken as the
                    // first comma-separated field of the decrypted cookie. A non-numeric reply
                    // throws and falls into the catch below.
                    if (reloginResult != "")
                    {
                        HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                        HttpContext.Current.Session["userserveraccountname"] = accountData.Split(new char[]
                        {
                            ','
                        }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    else
                    {
                        // An empty reply or any exception replaces the account cookie with a
                        // valueless one on the application path, so the next request sends no
                        // usable account data.
                        HttpCookie expiredCookie = new HttpCookie("userserveraccount");
                        expiredCookie.Path = HttpContext.Current.Request.ApplicationPath;
                        expiredCookie.Expires = System.DateTime.Now.AddDays(1.0);
                        expiredCookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(expiredCookie);
                    }
                }
                catch
                {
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
                // Refreshes the list of boards this account may manage on every request, and
                // clears it when the session has no account.
                int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
                HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
                return;
            }
            HttpContext.Current.Session["enablemanageboardids"] = null;
        }
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = Utility.GetSetting();
            if (this._dataRow2 != null)
            {
                result.Append("\r\n");
                // Applications can be switched off site-wide by the EnableApplyBoardManager
                // setting; in that case the request ends here.
                if (!Convert.ToBool(this._dataRow2["EnableApplyBoardManager"]))
                {
                    result.Append("\r\n<p><br/>抱歉,本站不允许申请吧主</p>\r\n");
                    HttpContext.Current.Response.End();
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                this._dataRow2 = null;
            }
        }
        private void DataRow3(StringBuilder result)
        {
            // A board that is missing, not passed or not opened redirects to closedialog.ashx. A
            // board that disallows applications gets a message written straight to the response
            // and then ends the request.
            _dataRow3 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (this._dataRow3 != null)
            {
                result.Append("\r\n");
                result.Append("\r\n");
                if (!Convert.ToBool(this._dataRow3["IsPassed"]) || !Convert.ToBool(this._dataRow3["IsOpened"]))
                {
                    HttpContext.Current.Response.Redirect("closedialog.ashx");
                }
                if (!Convert.ToBool(this._dataRow3["EnableApplyManager"]))
                {
                    HttpContext.Current.Response.Write("<p><br/>抱歉,本吧不允许申请吧主</p>");
                    HttpContext.Current.Response.End();
                }
                result.Append("\r\n");
                this.DataTable1(result);
                result.Append("\r\n");
                // The manager and membership checks need an account id, so anonymous users skip
                // them and DataRow6 shows them a login prompt instead.
                if (CurrentContext.GetSession("userserveraccountid") != null)
                {
                    result.Append("\r\n");
                    this.DataRow4(result);
                    result.Append("\r\n");
                    this.DataRow5(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                // Disposing the row's table here leaves nothing for Dispose to release on the
                // normal path.
                this._dataRow3.Table.Dispose();
                this._dataRow3 = null;
                return;
            }
            result.Append("\r\n");
            HttpContext.Current.Response.Redirect("closedialog.ashx");
            result.Append("\r\n");
        }
        private void DataTable1(StringBuilder result)
        {
            this._dataTable1Order = "";
            // Redirects away when the board already lists 3 or more managers, so applications are
            // only accepted while fewer than 3 exist.
            this._dataTable1 = Utility.GetBoardManagerTop(System.Convert.ToInt32(this._dataRow3["ID"]), true, 0);
            if (this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
            {
                result.Append("\r\n");
                if (this._dataTable1.Rows.Count >= 3)
                {
                    result.Append("\r\n");
                    HttpContext.Current.Response.Redirect("closedialog.ashx");
                    result.Append("\r\n");
                }
                result.Append("\r\n");
            }
            if (this._dataTable1 != null)
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
        }
        /// <summary>
        /// A user who is already a manager of this board is redirected away.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = Utility.GetBoardManager(System.Convert.ToInt32(this._dataRow3["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (this._dataRow4 != null)
            {
                result.Append("\r\n");
                HttpContext.Current.Response.Redirect("closedialog.ashx");
                result.Append("\r\n");
                this._dataRow4 = null;
            }
        }
        /// <summary>
        /// Only members of the board may apply; a null membership row redirects to
        /// closedialog.ashx.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            _dataRow5 = Utility.GetBoardMember(System.Convert.ToInt32(this._dataRow3["ID"]), (int)CurrentContext.GetSession("userserveraccountid"));
            if (this._dataRow5 != null)
            {
                result.Append("\r\n");
                result.Append("\r\n");
                this._dataRow5 = null;
                return;
            }
            result.Append("\r\n");
            HttpContext.Current.Response.Redirect("closedialog.ashx");
            result.Append("\r\n");
        }
        private void Control4(StringBuilder result)
        {
            result.Append("\r\n");
            // Submits only when the posted action is "applyboardmanager" and a user is signed in.
            // The apply call fills _message through its ref argument, and its result sets
            // _actionResult.
            if (QueryString_action == "applyboardmanager" && CurrentContext.GetSession("userserveraccountid") != null)
            {
                _actionResult = LordaTor.TieBa.BLL.Action.ApplyBoardManager(ref this._message, int.Parse(QueryStringboardid), Text.Join(Formcontent, ","), (int)CurrentContext.GetSession("userserveraccountid"), CurrentContext.GetSessionString("userserveraccountname"));
            }
        }
        /// <summary>
        /// Re-reads the board because DataRow3 has already released its copy. A signed-out user
        /// gets a login prompt. A signed-in user gets the form unless the application succeeded, in
        /// which case a confirmation is shown. If a board id is valid but the row is missing here,
        /// nothing is written.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            _dataRow6 = Utility.GetBoard(int.Parse(QueryStringboardid));
            if (this._dataRow6 != null)
            {
                result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"login\">   \r\n");
                if (CurrentContext.GetSession("userserveraccountid") == null)
                {
                    result.Append("\r\n<p class=\"tip\">\r\n您需要先登录才能申请吧主<br/>");
                    this.Control5(result);
                    result.Append("\r\n</p>\r\n");
                }
                result.Append("\r\n");
                if (CurrentContext.GetSession("userserveraccountid") != null)
                {
                    result.Append("\r\n");
                    if (!this._actionResult)
                    {
                        result.Append("\r\n<form name=\"applyboardmanager\" method=\"post\" action=\"");
                        result.Append(this.__actionUrl);
                        result.Append("=applyboardmanager\" onsubmit=\"return CheckApplyBoardManager();\">\r\n<table border=\"0\" cellpadding=\"4\" cellspacing=\"0\" width=\"100%\">\r\n<tbody>\r\n<tr><td>您正在申请成为\"");
                        result.Append(this.HtmlEncode1());
                        result.Append("吧\"的吧主<br/><b>请填写申请感言</b>(不超过100个字符)</td></tr>\r\n<tr><td><textarea name=\"content\" style=\"width:350px;height:90px;\"></textarea></td></tr>\r\n<tr><td><input name=\"submit\" value=\"提交申请\" type=\"submit\"></td></tr>\r\n</tbody>\r\n</table>\r\n</form>\r\n");
                    }
                    result.Append("\r\n");
                    if (this._actionResult)
                    {
                        result.Append("\r\n<div id=\"message\">\r\n提示:您的申请已经提交系统审核<br/>审核通过后即可成为 <font color=\"red\">");
                        result.Append(this.HtmlEncode2());
                        result.Append("吧</font> 的吧主\r\n</div>\r\n");
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
                // After a failed submission with a message, a script tag is appended that shows
                // the message in a dialog.
                if (!this._actionResult)
                {
                    if (!string.IsNullOrEmpty(this._message))
                    {
                        result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
                        result.Append(this._message);
                        result.Append("\");</script>\r\n");
                    }
                }
                result.Append("\r\n");
                this._dataRow6.Table.Dispose();
                this._dataRow6 = null;
            }
        }
        /// <summary>
        /// The login link carries the board's topic list as an encoded backurl, so the user returns
        /// there after logging in. The register link passes an empty backurl.
        /// </summary>
        private void Control5(StringBuilder result)
        {
            result.Append("点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("login.ashx?backurl=");
            result.Append(UrlEncode1());
            result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("registeraccount.ashx?backurl=\" target=\"_top\">注册</a>）");
        }
        private string UrlEncode1()
        {
            StringBuilder source = new StringBuilder();
            source.Append(CurrentContext.GetApplicationString("htiebaurl"));
            source.Append("listtopic.ashx?boardid=");
            source.Append(QueryStringboardid);
            return HttpUtility.UrlEncode(source.ToString());
        }
        /// <summary>
        /// Reads _dataRow6, so it is only valid while DataRow6 holds the row.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder source = new StringBuilder();
            source.Append(_dataRow6["BoardName"].ToString());
            return HttpUtility.HtmlEncode(source.ToString());
        }
        /// <summary>
        /// Returns the same encoded board name as HtmlEncode1; this copy is used in the
        /// confirmation message.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder source = new StringBuilder();
            source.Append(_dataRow6["BoardName"].ToString());
            return HttpUtility.HtmlEncode(source.ToString());
        }
    }
}
