/*
 * Renders the administrator login page and carries out the login, relogin and exit actions named
 * by the _action query value. The caller sets the public QueryString and Form fields, then calls
 * GenerateActivePage or GenerateStaticPage. Both run Load, which empties Result, has Control1
 * cache the adminserver settings from application.config in application state, has Control2
 * perform the action, and then writes the form HTML. Control2 may redirect or end the response,
 * and then the page text in Result is never sent. The key and vector that Control1 caches encrypt
 * the cookie data and the data handed to the first client URL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.AdminServer.BLL;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
namespace LordaTor.AdminServer.Web
{
    using DateTime = System.DateTime;
    public class login
    {
        /// <summary>
        /// Folder on disk where application.config is read; it is also passed to BLL.Action.Login.
        /// </summary>
        string _physicalApplicationPath;
        /// <summary>
        /// Prefix written before login.ashx in the form's action URL.
        /// </summary>
        string _directoryPath;
        /// <summary>
        /// Set by the two Generate methods; GetUrl reads it to build either a file name or a query
        /// string.
        /// </summary>
        bool _isStaticMode;
        /// <summary>
        /// When true, static file names are the given base name plus extension, with no query
        /// values folded in.
        /// </summary>
        bool _hasBaseFileName;
        string _generateBaseFileName;
        string _generateFileExtension;

        public login(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// Renders the page and returns through fileName what GetUrl(null, null) builds: for
        /// example, a null baseFileName, no backurl or data and extension ".html" give
        /// "login.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            if (baseFileName != null)
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "login";
            }
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// Reused output buffer; Load empties it first, so a second call overwrites the text
        /// instead of adding to it.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(1282);
        /// <summary>
        /// Public inputs read by Load and its helpers. Nothing here assigns them, so they must be
        /// set before generating. Form values are arrays and are joined with commas before use.
        /// </summary>
        public string QueryString_action;
        public string QueryStringbackurl;
        public string QueryStringdata;
        public string[] Formaccountname;
        public string[] Formloginpassword;
        string __actionUrl;
        /// <summary>
        /// Filled by BLL.Action.Login through its ref argument when a login fails, and shown under
        /// the form.
        /// </summary>
        string _message;
        private void Load()
        {
// For example, with _directoryPath "/adm/" and backurl "p", GetBaseUrl gives
// "/adm/login.ashx?backurl=p&", this adds "_action", and the markup below adds "=login". So the
// post returns here with _action=login and keeps backurl.
__actionUrl = (GetBaseUrl("_action") + "_action");
System.Text.StringBuilder result = Result;
if (result.Length > 0)
{
										      result.Remove(0, result.Length);
}
// Control1 must run before Control2, because the login and relogin cases read the key and vector
// that Control1 puts in application state.
Control1(result);
result.Append("\r\n");
Control2(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>管理员登录</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<form name=\"login\" method=\"post\" action=\"");
result.Append(__actionUrl);
result.Append("=login\">\r\n<table cellspacing=\"0\">\r\n<thead><th colspan=\"2\">管理员登录");
// The back link is written only for URLs that IsWebUrl accepts, and it is attribute-encoded.
if (QueryStringbackurl != null && IsWebUrl(QueryStringbackurl))
{
result.Append("<a href=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(QueryStringbackurl));
result.Append("\">返回</a>");
}
result.Append("</th></thead>\r\n<tbody>\r\n<tr><td width=\"60\">邮箱/账号:</td><td><input type=\"text\" name=\"accountname\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td>密码:</td><td><input type=\"password\" name=\"loginpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">登录</button></td></tr>\r\n<tr>\r\n<td></td>\r\n<td id=\"message\">\r\n");
if (string.IsNullOrEmpty(_message) == false)
{
result.Append("\r\n<div class=\"error\">提示:");
result.Append(_message);
result.Append("</div>\r\n");
}
result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</form>\r\n</body>\r\n</html>");

        }
        /// <summary>
        /// An absolute URI that is not a file path passes only with an http or https scheme. Any
        /// other string passes if it has no colon, or if a '/', '?' or '#' comes before the first
        /// colon. So "a.ashx?t=1:2" passes, "javascript:x" fails on its scheme, and "c:/f" is a
        /// file URI that fails because '/' follows the colon.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
            }
            int colon = url.IndexOf(':');
            int separator = url.IndexOfAny(new char[] { '/', '?', '#' });
            return colon < 0 || (separator > -1 && separator < colon);
        }

        /// <summary>
        /// Builds "directory/login.ashx?" plus the current backurl and data values, skipping the
        /// one named by key. A trailing '&amp;' follows whenever a value was added, so the caller
        /// can append the next name directly.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            System.Text.StringBuilder sbUrl = new System.Text.StringBuilder(_directoryPath);
            sbUrl.Append("login.ashx?");
            bool urlFlag = true;
            if (key != "backurl" && QueryStringbackurl != null)
            {
                urlFlag = false;
                sbUrl.Append("backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl));
            }
            if (key != "data" && QueryStringdata != null)
            {
                if (urlFlag)
                {
                    urlFlag = false;
                    sbUrl.Append("data=" + System.Web.HttpUtility.UrlEncode(QueryStringdata));
                }
                else
                {
                    sbUrl.Append("&data=" + System.Web.HttpUtility.UrlEncode(QueryStringdata));
                }
            }
            // With no values the result ends in '?', which already works as a separator.
            if (urlFlag == false)
            {
                sbUrl.Append("&");
            }
            return sbUrl.ToString();
        }

        /// <summary>
        /// Builds the page address with key set to value and the other query values kept. A null
        /// value drops that key.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            if (_isStaticMode)
            {
                System.Text.StringBuilder sbUrl = new System.Text.StringBuilder(_generateBaseFileName);
                if (_hasBaseFileName == false)
                {
                    if (key == "backurl")
                    {
                        if (value != null)
                        {
                            sbUrl.Append("backurl" + System.Web.HttpUtility.UrlEncode(value));
                        }
                    }
                    else if (string.IsNullOrEmpty(QueryStringbackurl) == false)
                    {
                        sbUrl.Append("backurl" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl));
                    }
                    if (key == "data")
                    {
                        if (value != null)
                        {
                            sbUrl.Append("data" + System.Web.HttpUtility.UrlEncode(value));
                        }
                    }
                    else if (string.IsNullOrEmpty(QueryStringdata) == false)
                    {
                        sbUrl.Append("data" + System.Web.HttpUtility.UrlEncode(QueryStringdata));
                    }
                }
                // The extension is left off only when a key is given with a null value.
                if (key == null || value != null)
                {
                    sbUrl.Append(_generateFileExtension);
                }
                return sbUrl.ToString();
            }
            else
            {
                // In active mode the result is a bare query string starting with '?'. It is just
                // "?" when no value is present.
                System.Text.StringBuilder sbUrl = new System.Text.StringBuilder("?");
                bool urlFlag = true;
                if (key == "backurl")
                {
                    if (value != null)
                    {
                        urlFlag = false;
                        sbUrl.Append("backurl=" + System.Web.HttpUtility.UrlEncode(value));
                    }
                }
                else if (QueryStringbackurl != null)
                {
                    urlFlag = false;
                    sbUrl.Append("backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl));
                }
                if (key == "data")
                {
                    if (value != null)
                    {
                        if (urlFlag)
                        {
                            urlFlag = false;
                            sbUrl.Append("data=" + System.Web.HttpUtility.UrlEncode(value));
                        }
                        else
                        {
                            sbUrl.Append("&data=" + System.Web.HttpUtility.UrlEncode(value));
                        }
                    }
                }
                else if (QueryStringdata != null)
                {
                    if (urlFlag)
                    {
                        urlFlag = false;
                        sbUrl.Append("data=" + System.Web.HttpUtility.UrlEncode(QueryStringdata));
                    }
                    else
                    {
                        sbUrl.Append("&data=" + System.Web.HttpUtility.UrlEncode(QueryStringdata));
                    }
                }
                return sbUrl.ToString();
            }
        }
        void Control1(System.Text.StringBuilder result)
        {
// Reads application.config only while adminserverfirstclienturl is missing from application state.
// After the first request the cached values are used.
if (CurrentContext.GetApplication("adminserverfirstclienturl") == null)
{
XmlDocument xmlApplication = ConfigFile.Read(_physicalApplicationPath + "application.config");
if (CurrentContext.GetApplication("adminserverurl") == null)
{
string strRootUrl = HttpContext.Current.Request.Url.AbsolutePath;
if (strRootUrl.IndexOf('?') > -1)
{
  strRootUrl = strRootUrl.Substring(0, strRootUrl.IndexOf('?'));
}
// Keeps the folder of the request path: for example, "/adm/login.ashx" becomes "/adm/".
strRootUrl = strRootUrl.Substring(0, strRootUrl.LastIndexOf('/') + 1);
HttpContext.Current.Application["adminserverurl"] = strRootUrl;
// The root URL, key and vector are set only when adminserverurl is absent, so they are loaded once
// even when the outer block runs again.
HttpContext.Current.Application["adminserverkey"] = xmlApplication.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"] = xmlApplication.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["adminserverfirstclienturl"] = xmlApplication.GetElementsByTagName("adminserver").Item(0).Attributes["firstclienturl"].Value;
HttpContext.Current.Application["adminserveraccountkey"] = xmlApplication.GetElementsByTagName("adminserver").Item(0).Attributes["accountkey"].Value;
HttpContext.Current.Application["adminserveraccountvector"] = xmlApplication.GetElementsByTagName("adminserver").Item(0).Attributes["accountvector"].Value;
}
        }
        void Control2(System.Text.StringBuilder result)
        {
result.Append("\r\n");
switch (QueryString_action)
{
case "login":
{
string accountname = Text.Join(Formaccountname, ",");
string loginpassword = Text.Join(Formloginpassword, ",");
// A fresh value for each login attempt. It is passed to Login and later sealed into the cookie,
// where relogin reads it back.
string temporaryoperationpassword = Random.NextCode(10);
int accountid = 0;
string accountfullname = null;
// On failure Login fills _message, nothing below runs, and the form is rendered with the error.
if (BLL.Action.Login(ref _message, ref accountid, ref accountfullname, _physicalApplicationPath, accountname, loginpassword, HttpContext.Current.Request.UserHostAddress, temporaryoperationpassword))
{
HttpContext.Current.Session["adminserveraccountid"] = accountid;
HttpContext.Current.Session["adminserveraccountfullname"] = accountfullname;
// Drops any adminserveraccount cookie already queued on this response, so only the new one is
// sent.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie = new HttpCookie("adminserveraccount");
// Uses the last two host labels as a shared parent domain: for example, "x.y.z" gives ".y.z". IP
// hosts and single-label hosts such as "localhost" get an empty domain.
cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv4 || HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv6 || hosts.Length <= 1 ? "" : "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1];
cookie.Path = "/";
cookie.Expires = System.DateTime.Now.AddDays(30);
cookie.HttpOnly = true;
// The cookie holds "accountid,temporaryoperationpassword" encrypted with the cached key and
// vector. It lasts 30 days and is not readable by scripts.
cookie["data"] = Security.AESEncrypt(accountid + "," + temporaryoperationpassword, CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
HttpContext.Current.Response.Cookies.Add(cookie);
// Adds the current time as a third field. This is the three-field format that the relogin case
// decrypts and checks within a few seconds.
string encryptedData = Security.AESEncrypt(accountid + "," + temporaryoperationpassword + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
// Redirect order: the configured first client URL, then a local web backurl, otherwise the
// response simply ends. Redirect with one argument also ends the response, so the form is never
// written after a successful login.
if (string.IsNullOrEmpty(CurrentContext.GetApplicationString("adminserverfirstclienturl")) == false)
{
// backurl is resolved against the request URL, so a relative value such as "home.ashx" becomes an
// absolute address the other server can return to.
HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverfirstclienturl") + "adminclient.ashx?_action=login&data=" + encryptedData + "&backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl == null ? null : new Uri(HttpContext.Current.Request.Url, QueryStringbackurl).AbsoluteUri));
}
else if (string.IsNullOrEmpty(QueryStringbackurl) == false && IsWebUrl(QueryStringbackurl) && CurrentContext.IsLocalUrl(QueryStringbackurl))
{
HttpContext.Current.Response.Redirect(QueryStringbackurl);
}
else
{
HttpContext.Current.Response.End();
}
}
}
break;
case "relogin":
{
// Expects "accountid,temporaryoperationpassword,time". A result with fewer than three fields ends
// the response with no output.
string[] aryArgs = Security.AESDecrypt(QueryStringdata, CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector")).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
if (aryArgs == null || aryArgs.Length < 3)
{
HttpContext.Current.Response.End();
}
DateTime time = DateTime.Parse(aryArgs[2]);
// Accepts stamps within ten seconds of the server clock: a stamp of 12:00:00 passes from 11:59:50
// to 12:00:10.
if (time.CompareTo(DateTime.Now.AddSeconds(-10)) < 0 || time.CompareTo(DateTime.Now.AddSeconds(10)) > 0)
{
HttpContext.Current.Response.End();
}
string accountfullname = null;
int accountid = int.Parse(aryArgs[0]);
string temporaryoperationpassword = aryArgs[1];
if (BLL.Action.ReLogin(ref _message, ref accountfullname, accountid, temporaryoperationpassword))
{
// On success the whole response body is "accountid,accountfullname". Failure ends with an empty
// body.
HttpContext.Current.Response.Write(accountid + "," + accountfullname);
HttpContext.Current.Response.End();
}
else
{
HttpContext.Current.Response.End();
}
}
break;
case "exit":
{
// Logs out by clearing the session values and replacing the cookie with an empty one of the same
// name, domain and path. The redirect choices then follow the same order as login.
HttpContext.Current.Session["adminserveraccountid"] = null;
HttpContext.Current.Session["adminserveraccountfullname"] = null;
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie = new HttpCookie("adminserveraccount");
cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv4 || HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv6 || hosts.Length <= 1 ? "" : "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1];
cookie.Path = "/";
cookie.Expires = System.DateTime.Now.AddDays(1);
cookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(cookie);
if (string.IsNullOrEmpty(CurrentContext.GetApplicationString("adminserverfirstclienturl")) == false)
{
HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverfirstclienturl") + "adminclient.ashx?_action=exit&backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl == null ? null : new Uri(HttpContext.Current.Request.Url, QueryStringbackurl).AbsoluteUri));
}
else if (string.IsNullOrEmpty(QueryStringbackurl) == false && IsWebUrl(QueryStringbackurl) && CurrentContext.IsLocalUrl(QueryStringbackurl))
{
HttpContext.Current.Response.Redirect(QueryStringbackurl);
}
else
{
HttpContext.Current.Response.End();
}
}
break;
}
        }
    }
}
