/*
 * Builds the HTML for the admin area's top bar into one reusable StringBuilder, either for a live
 * request or as a static file named "top" plus an extension. Load runs two steps in a fixed order
 * before it writes any markup. Control1 fills application state once from application.config with
 * the server URLs, keys, vectors and flags. Control2 then makes sure the session holds an admin
 * account: it restores the account from a remember-me cookie through a relogin call to the admin
 * server, or it redirects to that server's login page. The markup that follows reads the account
 * name and id from session and the admin server URL from application state.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.UserServer.BLL;
namespace LordaTor.UserServer.Web.admin
{
    using DateTime = System.DateTime;
    public class TopPage
    {
        /// <summary>
        /// Both generators return this same public instance, and each call clears it first, so
        /// output a caller got earlier is overwritten by the next call; 1170 is only the starting
        /// capacity.
        /// </summary>
        public StringBuilder Result = new StringBuilder(1170);
        private string _physicalApplicationPath;
        private bool _isStaticMode;
        /// <summary>
        /// Holds the relative page name used as the login back URL; Control2 trims the trailing '?'
        /// and '&amp;' from "top.ashx?" to get "top.ashx".
        /// </summary>
        private string _Url;
        public TopPage(string physicalApplicationPath)
        {
            // The path is joined directly to "application.config", so it has to end with a path
            // separator.
            _physicalApplicationPath = physicalApplicationPath;
        }
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            Load();
            // The extension is appended as given, so it carries its own dot: ".html" yields
            // "top.html".
            fileName = "top" + extension;
            return Result;
        }
        private void Load()
        {
            // Has to be set before Control2 runs, because Control2 builds its redirect back URL
            // from it.
            _Url = "top.ashx?";

            StringBuilder result = Result;
            if (result.Length > 0) result.Remove(0, result.Length);

            #region 初始化HaiLi.UserServer.Web的Application
            // Runs first because Control2 and the markup below read adminserverurl, userserverurl,
            // the keys and the vectors from application state that this step fills.
            Control1(result);
            #endregion
            result.Append("\r\n");
            #region 如果没有登录则
            // If Control2 calls Response.Redirect, the response ends there and the page markup
            // below is not produced.
            Control2(result);
            #endregion

            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title></title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"accountbar2\">\r\n<b>");
            result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
            result.Append("</b>");
            // The super admin 10001 is the only one offered the administrator list link; the cast
            // throws if the session holds no int.
            if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
            {
                result.Append("|<a href=\"#\" onclick=\"top.document.getElementById('main').contentWindow.ShowUrlDialog('管理员','");
                result.Append(CurrentContext.GetApplicationString("adminserverurl") + "admin/listaccount.ashx");
                result.Append("');return false;\">管理员</a>");
            }
            result.Append(@"|<a href=""");
            result.Append(CurrentContext.GetApplicationString("adminserverurl") + "updateloginpassword.ashx?backurl=");
            // UrlEncode1 and UrlEncode2 build the same value: the encoded user server
            // "admin/index.ashx". After a password change or a logout, the browser comes back to
            // the admin index.
            result.Append(UrlEncode1());
            result.Append(@""" target=""_top"">修改密码</a>|<a href=""");
            result.Append(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=exit&backurl=");
            result.Append(UrlEncode2());
            result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011<a href=\"http://www.vendor-site.example\" target=\"_blank\">蓝鲸工作室</a>\r\n</div>\r\n</body>\r\n</html>");
        }
        private void Control1(StringBuilder result)
        {
            // userserverfirstclienturl acts as the loaded marker: it is set inside this block, so
            // the config file is read once per application and not on every request.
            if (CurrentContext.GetApplication("userserverfirstclienturl") == null)
            {
                string currentUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                if (currentUrl.IndexOf('?') > -1)
                {
                    currentUrl = currentUrl.Substring(0, currentUrl.IndexOf('?'));
                }
                currentUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/') + 1);
                XmlDocument xmlDoc = ConfigFile.Read(_physicalApplicationPath + "application.config");
                // Each group is loaded only while its key is absent, so values already in
                // application state are kept.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        // Item(0) takes the first adminserver element; if that element is missing,
                        // Item returns null and reading Attributes throws.
                        string adminserverurl = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (adminserverurl == "")
                        {
                            adminserverurl = currentUrl + "../";
                        }
                        else if (adminserverurl[0] == '/')
                        {
                            string hostPart = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                            adminserverurl = currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + adminserverurl;
                        }
                        else if (adminserverurl.IndexOf("://") < 0)
                        {
                            adminserverurl = currentUrl + "../" + adminserverurl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = adminserverurl;
                        HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }

                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }

                if (CurrentContext.GetApplication("userserverurl") == null)
                {
                    // The user server root is not read from the config; it is always the parent of
                    // the folder this page is served from.
                    HttpContext.Current.Application["userserverurl"] = currentUrl + "../";
                    HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }

                HttpContext.Current.Application["userserverfirstclienturl"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;

                HttpContext.Current.Application["userserveraccountkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
                HttpContext.Current.Application["userserveraccountvector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;

                // bool.Parse accepts only "true" or "false" in any letter case and throws
                // FormatException on other text.
                HttpContext.Current.Application["userserverischeckaccountregister"] = bool.Parse(xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
                HttpContext.Current.Application["userserverischeckaccountupdate"] = bool.Parse(xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
                HttpContext.Current.Application["userserverenableuploadphoto"] = bool.Parse(xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
            }
        }
        private void Control2(StringBuilder result)
        {
            // Acts only when the session has no account id, so a session that is already logged in
            // passes straight through.
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {//如果选择了记住帐号，那么Cookie里面应该已经有了帐号信息，那么只要该帐号是属于此域名下的帐号就可以帮助第三方域名登录。
                    try
                    {
                        // Decrypts the cookie with the admin server key and vector. The first
                        // comma field of the plain text is the account name (see below).
                        string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        // Appends a comma and the current time to the account data, then encrypts
                        // the result again as the relogin payload.
                        string reloginData = Security.AESEncrypt(accountData + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        // Synchronous request to the admin server with a timeout argument of
                        // 10000. An empty reply counts as a refusal.
                        string reloginReply = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
                        if (reloginReply != "")
                        {
                            // The first comma field of the reply must parse as an int; if it does
                            // not, int.Parse throws and the catch block resets the cookie.
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginReply.Split(',')[0]);
                            HttpContext.Current.Session["adminserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // Removing the cookie from Response.Cookies only drops one that is
                            // pending output. The new cookie added below, with no data, replaces
                            // the browser's copy under the same name, domain and path.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            // For the host a.b.example.com the domain becomes ".example.com". For
                            // an IP address or a one-label host such as localhost it stays empty,
                            // which keeps the cookie host-only.
                            cookie.Domain = HttpContext.Current.Request.Url.HostNameType != UriHostNameType.Dns || hosts.Length <= 1 ? "" : "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1];
                            cookie.Path = "/";
                            cookie.Expires = DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            string urlBack = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                            // The back URL is the user server's "admin/" folder plus the trimmed
                            // page name, encoded, so the login page can return to this page.
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + urlBack));
                        }
                    }
                    catch
                    {
                        // Any exception from decryption, the relogin request or the parsing gets
                        // the same cookie reset and login redirect as a refused relogin.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = HttpContext.Current.Request.Url.HostNameType != UriHostNameType.Dns || hosts.Length <= 1 ? "" : "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1];
                        cookie.Path = "/";
                        cookie.Expires = DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string urlBack = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + urlBack));
                    }
                }
                else
                {
                    // Without a remember-me cookie, the user goes straight to the admin login page
                    // with this page as the back URL.
                    string urlBack = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + urlBack));
                }
            }
        }

        
        private string UrlEncode1()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CurrentContext.GetApplicationString("userserverurl"));
            sb.Append("admin/index.ashx");
            return HttpUtility.UrlEncode(sb.ToString());
        }
        private string UrlEncode2()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CurrentContext.GetApplicationString("userserverurl"));
            sb.Append("admin/index.ashx");
            return HttpUtility.UrlEncode(sb.ToString());
        }
    }
}
