/*
 * Builds the admin area's entry page as a frameset that loads top.ashx in a 30-pixel top row and
 * listaccount.ashx below it. Before writing any markup, Load runs two steps in a fixed order.
 * Control1 fills application-wide server URLs, keys and flags from application.config the first
 * time it runs. Control2 then needs those values to make sure an admin session exists. It either
 * restores the session from an encrypted cookie through a relogin call to the admin server, or
 * redirects to the admin login page with a return URL. Both public generate methods share Load and
 * the same Result buffer.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Web.SessionState;

namespace LordaTor.UserServer.Web.admin
{
    using DateTime = System.DateTime;
    /// <summary>
    /// index 的摘要说明
    /// </summary>
    public class index
    {
        /// <summary>
        /// Directory prefix joined directly to "application.config", so it must end with a path
        /// separator.
        /// </summary>
        private string _physicalApplicationPath;

        /// <summary>
        /// 静态模式
        /// </summary>
        private bool _isStaticMode;

        /// <summary>
        /// url
        /// </summary>
        private string _Url;


        /// <summary>
        /// Shared output buffer returned by both generate methods. Load empties it first, so an
        /// earlier returned reference shows the newer page after the next call.
        /// </summary>
        public StringBuilder Result = new StringBuilder(700);

        /// <summary>
        /// 构造函数
        /// </summary>
        public index(string physicalApplicationPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
        }

        /// <summary>
        /// 生成动态页面
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// 生成静态页面
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            Load();
            // The extension is appended as given, so ".html" yields "index.html".
            fileName = "index" + extension;
            return Result;
        }

        /// <summary>
        /// 加载
        /// </summary>
        private void Load()
        {
            #region Control
            // Control2 builds its login return address from this value, so it must be set before
            // Control2 runs.
            _Url = "index.ashx?";
            // Control1 must run before Control2 because Control2 reads the admin server URL, key
            // and vector that Control1 stores in application state.
            StringBuilder result = Result; if (result.Length > 0) { result.Remove(0, result.Length); } Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<title>海狸通行证 1.2</title>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n</head>\r\n<frameset rows=\"30,*\" frameborder=\"no\" border=\"0\" framespacing=\"0\">\r\n<frame src=\"top.ashx\" name=\"top\" scrolling=\"No\" noresize=\"noresize\" id=\"top\" />\r\n<frame src=\"listaccount.ashx\" name=\"main\" id=\"main\" />\r\n</frameset>\r\n<noframes>\r\n<body>\r\n</body>\r\n</noframes>\r\n</html>"
            );
            #endregion
        }
        #region auto partial
        private void Control1(StringBuilder result)
        {
            // The guard key is stored near the end of this block. If an earlier lookup or parse
            // throws, the key stays unset and the whole block runs again on the next request.
            if (CurrentContext.GetApplication("userserverfirstclienturl") == null)
            {
                string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1) { url = url.Substring(0, url.IndexOf('?')); }
                url = url.Substring(0, url.LastIndexOf('/') + 1);

                XmlDocument xmlDoc = ConfigFile.Read(_physicalApplicationPath + "application.config");
                // The nested guards leave admin settings that are already in application state
                // untouched and only fill in the missing ones.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminserverurl = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (adminserverurl == "") { adminserverurl = url + "../"; }//当前服务器同父目录
                        else if (adminserverurl[0] == '/')//当前服务器根目录下
                        {
                            string hostPart = url.Substring(url.IndexOf("://") + 3);
                            adminserverurl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + adminserverurl;
                        }
                        else if (adminserverurl.IndexOf("://") < 0) { adminserverurl = url + "../" + adminserverurl; }//当前服务器同父目录下
                        // Control2 later uses the key and vector stored with this URL to decrypt
                        // the account cookie and encrypt the relogin data.
                        System.Web.HttpContext.Current.Application["adminserverurl"] = adminserverurl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userserverurl") == null)
                {
                    System.Web.HttpContext.Current.Application["userserverurl"] = url + "../";
                    System.Web.HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    System.Web.HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }
                System.Web.HttpContext.Current.Application["userserverfirstclienturl"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;
                System.Web.HttpContext.Current.Application["userserveraccountkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
                System.Web.HttpContext.Current.Application["userserveraccountvector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;
                // bool.Parse accepts only "true" or "false" in any letter case. Any other value
                // throws, and the flags are then left unset.
                System.Web.HttpContext.Current.Application["userserverischeckaccountregister"] = bool.Parse(xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
                System.Web.HttpContext.Current.Application["userserverischeckaccountupdate"] = bool.Parse(xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
                System.Web.HttpContext.Current.Application["userserverenableuploadphoto"] = bool.Parse(xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
            }
        }


        private void Control2(StringBuilder result)
        {
            // Runs only when the session has no admin account id yet, so a restored session skips
            // the cookie and the remote call.
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The decrypted cookie holds comma-separated fields. The first non-empty
                        // field is kept as the account name.
                        string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        // The current time is appended before encryption, so each relogin request
                        // carries a different payload.
                        string reloginData = Security.AESEncrypt(accountData + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        // Asks the admin server's login.ashx to validate the account data with the
                        // relogin action.
                        string reloginReply = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx" + "?_action=relogin" + "&data=" + reloginData, 10000, Encoding.UTF8);
                        // A non-empty reply is read as comma-separated fields, with the first one
                        // parsed as the account id: "42,x" gives 42. A non-numeric first field
                        // throws and falls into the catch branch.
                        if (reloginReply != "")
                        {
                            System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginReply.Split(',')[0]);
                            System.Web.HttpContext.Current.Session["adminserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // Removing the cookie only affects the outgoing response collection.
                            // Adding an empty cookie with the same name, on the parent domain and
                            // root path, replaces the copy the browser holds.
                            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hosts = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            // For "a.b.example.com" the domain becomes ".example.com". When the
                            // host is an IP address, or the host has only one label, the
                            // domain is left empty.
                            cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                            cookie.Path = "/";
                            cookie.Expires = DateTime.Now.AddDays(1d);
                            cookie.HttpOnly = true;
                            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                            // Trims trailing '?' then '&', so "index.ashx?" becomes "index.ashx".
                            string backurl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                            // The return address is URL-encoded so it travels as a single backurl
                            // value and points back to this admin page on the user server.
                            System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx" + "?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + backurl));
                        }
                    }
                    catch
                    {
                        // Any exception from decryption, the remote call or parsing ends here. The
                        // cookie is cleared and the user is sent to login, just as with an empty
                        // reply.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hosts = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = DateTime.Now.AddDays(1d);
                        cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                        string backurl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                        System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx" + "?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + backurl));
                    }
                }
                else
                {
                    // With no session and no cookie, the user is sent straight to the admin login
                    // page with the same return address.
                    string backurl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                    System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx" + "?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + backurl));
                }
            }
        }
        #endregion


    }
}
