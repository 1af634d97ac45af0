/*
 * Static shortcuts over `HttpContext.Current` for Application and Session values, cookies, form
 * fields, query strings, response output and restarting the app domain. Each `ref` overload leaves
 * the caller's variable untouched and returns false when the item is missing or unparsable.
 * `GetCookieDomain` fixes the two-label cookie domain, and `IsLocalUrl` reuses it to decide
 * whether a return address stays on this host or a sibling host under that domain. Every member
 * requires a current HTTP context.
 */
using System.Text;
using System.Threading;
using System.Web;

namespace LordaTor.WebUtility
{
    /// <summary>
    /// 当前 HTTP 上下文（HttpContext.Current）的读写
    /// </summary>
    public class CurrentContext
    {
        /// <summary>
        /// 读取 Application 变量
        /// </summary>
        public static object GetApplication(string key)
        {
            return HttpContext.Current.Application[key];
        }

        /// <summary>
        /// 读取 Application 字符串变量，不存在时返回 null
        /// </summary>
        public static string GetApplicationString(string key)
        {
            object value = HttpContext.Current.Application[key];
            // Non-string values are turned into text with `ToString`.
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// 读取 Session 变量
        /// </summary>
        public static object GetSession(string key)
        {
            return HttpContext.Current.Session[key];
        }

        /// <summary>
        /// 读取 Session 变量的字符串，存在时返回 true
        /// </summary>
        public static bool GetSession(ref string value, string key)
        {
            // Throws if the current handler has no session state enabled, because `Session` is
            // then null.
            object session = HttpContext.Current.Session[key];
            if (session == null)
            {
                return false;
            }
            value = session.ToString();
            return true;
        }

        /// <summary>
        /// 读取 Session 字符串变量，不存在时返回 null
        /// </summary>
        public static string GetSessionString(string key)
        {
            object value = HttpContext.Current.Session[key];
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// 读取 Session 中的操作令牌，不存在时生成一个随机令牌写入
        /// </summary>
        public static string GetSessionToken(string key)
        {
            string token = GetSessionString(key);
            if (token == null)
            {
                // The "N" format gives 32 hex digits with no hyphens. The same token is returned
                // for the rest of the session unless `RemoveSession` deletes it.
                token = System.Guid.NewGuid().ToString("N");
                WriteSession(key, token);
            }
            return token;
        }

        /// <summary>
        /// 登录 cookie 的域：主机名的最后两段，IP 或单段主机名时为空
        /// </summary>
        public static string GetCookieDomain(System.Uri url)
        {
            string[] hosts = url.Host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
            return url.HostNameType == System.UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
        }

        /// <summary>
        /// 返回地址是否在本主机，或登录 cookie 所在域(主机名的最后两段)中的其他程序：相对地址，或 http/https 的这些主机
        /// </summary>
        public static bool IsLocalUrl(string value)
        {
            // Empty values, values starting with a backslash, and values containing a tab, CR or
            // LF are rejected outright.
            if (string.IsNullOrEmpty(value) || value[0] == '\\' || value.IndexOfAny(new char[] { '\t', '\r', '\n' }) >= 0) return false;
            // A lone "/" and "/path" pass. "//host" and "/\\host" fail, because a browser reads
            // them as addresses on another host.
            if (value[0] == '/') return value.Length == 1 || (value[1] != '/' && value[1] != '\\');
            System.Uri uri;
            if (System.Uri.TryCreate(value, System.UriKind.Absolute, out uri))
            {
                if (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps) return false;
                System.Uri url = HttpContext.Current.Request.Url;
                string domain = GetCookieDomain(url);
                return string.Equals(uri.Host, url.Host, System.StringComparison.OrdinalIgnoreCase) || (domain != "" && ("." + uri.Host).EndsWith(domain, System.StringComparison.OrdinalIgnoreCase));
            }
            // Anything that is not absolute, such as "list.ashx?id=1", counts as local if it forms
            // a valid relative URI.
            return System.Uri.TryCreate(value, System.UriKind.Relative, out uri);
        }

        /// <summary>
        /// 写入 Session 变量
        /// </summary>
        public static void WriteSession(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        /// <summary>
        /// 删除 Session 变量
        /// </summary>
        public static void RemoveSession(string key)
        {
            HttpContext.Current.Session.Remove(key);
        }

        /// <summary>
        /// 读取多值 Cookie 的子键，不存在时返回 null
        /// </summary>
        public static string GetCookie(string cookieName, string key)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[cookieName];
            // The indexer reads a subkey of a multi-value cookie, and it returns null when that
            // subkey is absent.
            return cookie == null ? null : cookie[key];
        }

        /// <summary>
        /// 读取多值 Cookie 的子键，存在时返回 true
        /// </summary>
        public static bool GetCookie(ref string value, string cookieName, string key)
        {
            string cookie = GetCookie(cookieName, key);
            if (cookie == null)
            {
                return false;
            }
            value = cookie;
            return true;
        }

        /// <summary>
        /// 写入多值 Cookie
        /// </summary>
        public static void WriteCookie(string name, string[] keys, string[] values, System.DateTime expires, string path)
        {
            HttpCookie cookie = new HttpCookie(name);
            // Keys and values are paired by index, so `values` must be at least as long as `keys`.
            for (int i = 0; i < keys.Length; i++)
            {
                cookie[keys[i]] = values[i];
            }
            cookie.Expires = expires;
            cookie.Path = path;
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// 写入只有一个子键的 Cookie
        /// </summary>
        public static void WriteCookie(string name, string key, string value, System.DateTime expires, string path)
        {
            WriteCookie(name, new string[] { key }, new string[] { value }, expires, path);
        }

        /// <summary>
        /// 读取表单项，不存在时返回 null
        /// </summary>
        public static string GetForm(string name)
        {
            return HttpContext.Current.Request.Form[name];
        }

        /// <summary>
        /// 读取表单项，存在时返回 true
        /// </summary>
        public static bool GetForm(ref string value, string name)
        {
            string form = HttpContext.Current.Request.Form[name];
            if (form == null)
            {
                return false;
            }
            value = form;
            return true;
        }

        /// <summary>
        /// 读取表单项的全部值，存在时返回 true
        /// </summary>
        public static bool GetForm(ref string[] values, string name)
        {
            // `GetValues` returns every value posted under the name, for example one per checked
            // checkbox.
            string[] form = HttpContext.Current.Request.Form.GetValues(name);
            if (form == null)
            {
                return false;
            }
            values = form;
            return true;
        }

        /// <summary>
        /// 读取整数表单项，存在且是整数时返回 true
        /// </summary>
        public static bool GetForm(ref int value, string name)
        {
            int result;
            // `TryParse` fails on null as well, so a missing field and a non-numeric field are
            // treated the same.
            if (!int.TryParse(HttpContext.Current.Request.Form[name], out result))
            {
                return false;
            }
            value = result;
            return true;
        }

        /// <summary>
        /// 读取请求参数（查询字符串、表单、Cookie 等），不存在时返回 null
        /// </summary>
        public static string GetRequest(string name)
        {
            // The `Request` indexer searches the query string, then the form, then cookies, then
            // server variables, and returns the first match.
            return HttpContext.Current.Request[name];
        }

        /// <summary>
        /// 读取请求参数，存在时返回 true
        /// </summary>
        public static bool GetRequest(ref string value, string name)
        {
            string request = HttpContext.Current.Request[name];
            if (request == null)
            {
                return false;
            }
            value = request;
            return true;
        }

        /// <summary>
        /// 读取布尔请求参数（“true”或“1”为真），存在时返回 true
        /// </summary>
        public static bool GetRequest(ref bool value, string name)
        {
            string request = HttpContext.Current.Request[name];
            if (request == null)
            {
                return false;
            }
            // The comparison ignores case for "true". Any other present value, such as "yes", sets
            // false but the method still returns true.
            value = request.ToLower() == "true" || request == "1";
            return true;
        }

        /// <summary>
        /// 读取整数查询参数，存在且是整数时返回 true
        /// </summary>
        public static bool GetQueryString(ref int value, string name)
        {
            int result;
            if (!int.TryParse(HttpContext.Current.Request.QueryString[name], out result))
            {
                return false;
            }
            value = result;
            return true;
        }

        /// <summary>
        /// 读取布尔查询参数（“true”或“1”为真），存在时返回 true
        /// </summary>
        public static bool GetQueryString(ref bool value, string name)
        {
            string query = HttpContext.Current.Request.QueryString[name];
            if (query == null)
            {
                return false;
            }
            // Parsed the same way as `GetRequest(ref bool ...)`, but only the query string is
            // read.
            value = query.ToLower() == "true" || query == "1";
            return true;
        }

        /// <summary>
        /// 输出文本
        /// </summary>
        public static void WriteResponse(string value)
        {
            HttpContext.Current.Response.Write(value);
        }

        /// <summary>
        /// 输出文本
        /// </summary>
        public static void WriteResponse(StringBuilder value)
        {
            HttpContext.Current.Response.Write(value.ToString());
        }

        /// <summary>
        /// 重新启动应用程序，加载 bin 中新编译的 dll（Mono 不监视文件，见 start 的 MONO_MANAGED_WATCHER）。
        /// 一秒后才卸载：卸载会中止仍在执行的请求，本次请求的输出要先送出。
        /// </summary>
        public static void RestartApplication()
        {
            // The unload runs on a thread-pool thread, so this method returns at once and the
            // current request finishes normally. The next request starts in a fresh app domain.
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(1000);
                HttpRuntime.UnloadAppDomain();
            });
        }
    }
}
