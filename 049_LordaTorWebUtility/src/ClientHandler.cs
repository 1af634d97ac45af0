/*
 * Relays a login or logout across client hosts. It reads the key, vector and `nextclienturl` from
 * the `adminserver` or `userserver` element of application.config. On login it checks the
 * decrypted timestamp and sets a 30-day cookie holding the re-encrypted first two fields. On exit
 * it replaces that cookie with an empty one. It then hands the same action on to the next client's
 * page of the same name. The last client in the chain sends the browser to `backurl`.
 */
using System;
using System.Web;
using System.Xml;

namespace LordaTor.WebUtility
{
    /// <summary>
    /// 跨域登录中转页 adminclient.ashx / userclient.ashx：管理员服务器(或用户服务器)的 login.ashx 在设置了
    /// firstclienturl 时跳转到这里。在本客户端程序的主机上设置(_action=login，data 为加密的"编号,登录码,时间")
    /// 或清除(_action=exit)登录 cookie，然后转到本程序 application.config 中的 nextclienturl 的中转页，没有时转到 backurl。
    /// </summary>
    public class ClientHandler : IHttpHandler
    {
        private readonly string _name;
        private readonly string _server;

        /// <summary>
        /// 是否中转页的名称(adminclient 或 userclient)
        /// </summary>
        public static bool IsClientPage(string name)
        {
            return string.Equals(name, "adminclient", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "userclient", StringComparison.OrdinalIgnoreCase);
        }

        /// <param name="name">adminclient 或 userclient</param>
        public ClientHandler(string name)
        {
            _name = name.ToLower();
            // For example, "adminclient" gives "adminserver". This name is both the config element
            // looked up below and the prefix of the cookie name "adminserveraccount".
            _server = _name.Replace("client", "server");
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            XmlDocument application = new XmlDocument();
            // The config file is parsed again on every request and does not go through the
            // `ConfigFile` cache. If no element named `_server` exists, the next lines throw.
            application.Load(Global.GetPhysicalApplicationPath() + "application.config");
            XmlNode node = application.GetElementsByTagName(_server).Item(0);
            string key = node.Attributes["key"].Value;
            string vector = node.Attributes["vector"].Value;
            string action = request.QueryString["_action"];
            string data = request.QueryString["data"];
            string backurl = request.QueryString["backurl"];
            // 与 login.ashx 相同的 cookie 域
            HttpCookie cookie = new HttpCookie(_server + "account");
            cookie.Domain = CurrentContext.GetCookieDomain(request.Url);
            cookie.Path = "/";
            cookie.HttpOnly = true;
            if (action == "login")
            {
                // 与 relogin 相同：数据的时间须在前后10秒内
                string[] values = string.IsNullOrEmpty(data) ? new string[0] : Security.AESDecrypt(data, key, vector).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                System.DateTime time;
                // At least three fields are needed, and the third must parse as a time within 10
                // seconds either side of this server's clock. Otherwise no cookie is written, but
                // the redirect below still happens.
                if (values.Length >= 3 && System.DateTime.TryParse(values[2], out time) && time >= System.DateTime.Now.AddSeconds(-10) && time <= System.DateTime.Now.AddSeconds(10))
                {
                    cookie.Expires = System.DateTime.Now.AddDays(30);
                    // Only the first two fields go into the cookie; the timestamp is left out.
                    cookie["data"] = Security.AESEncrypt(values[0] + "," + values[1], key, vector, true);
                    context.Response.Cookies.Add(cookie);
                }
            }
            else if (action == "exit")
            {
                // The new cookie has no "data" subkey, so it overwrites the stored login value
                // with an empty cookie.
                cookie.Expires = System.DateTime.Now.AddDays(1);
                context.Response.Cookies.Add(cookie);
            }
            XmlAttribute nextclienturl = node.Attributes["nextclienturl"];
            if (nextclienturl != null && nextclienturl.Value != "")
            {
                // `data` is forwarded only for login. `backurl` travels unchanged down the chain.
                // Passing `false` means the response is not ended, so no `ThreadAbortException` is
                // raised.
                context.Response.Redirect(nextclienturl.Value + _name + ".ashx?_action=" + HttpUtility.UrlEncode(action) + (action == "login" ? "&data=" + HttpUtility.UrlEncode(data) : "") + "&backurl=" + HttpUtility.UrlEncode(backurl), false);
            }
            else if (!string.IsNullOrEmpty(backurl))
            {
                context.Response.Redirect(backurl, false);
            }
        }
    }
}
