/*
 * Renders the administrator change-password page and handles its post. Load first builds _Url and
 * the form action URL. Control1 then caches the adminserver settings from application.config, and
 * Control2 makes sure a logged-in account is in session, restoring it from the adminserveraccount
 * cookie through BLL.Action.ReLogin or redirecting to login.ashx. Only then does Control3 check
 * the verification code and call BLL.Action.UpdateLoginPassword. _actionResult and _message from
 * Control3 decide whether the form is shown again and how the message is styled.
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
    public class updateloginpassword
    {
        string _physicalApplicationPath;
        string _directoryPath;
        bool _isStaticMode;
        /// <summary>
        /// When true, static file names are the base name plus extension, with no backurl folded
        /// in.
        /// </summary>
        bool _hasBaseFileName;
        string _generateBaseFileName;
        string _generateFileExtension;

        public updateloginpassword(string physicalApplicationPath, string directoryPath)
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
        /// example, a null baseFileName, no backurl and ".html" give "updateloginpassword.html".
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
                _generateBaseFileName = "updateloginpassword";
            }
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// Reused output buffer that Load empties before writing.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(2034);
        /// <summary>
        /// Public inputs read during Load. Nothing here assigns them, so the caller sets them
        /// first. Form arrays are joined with commas.
        /// </summary>
        public string QueryString_action;
        public string QueryStringbackurl;
        public string[] Formverificationcode;
        public string[] Formoldloginpassword;
        public string[] Formnewloginpassword;
        public string[] Formnewloginpassword2;
        string __actionUrl;
        /// <summary>
        /// Address of this page with its backurl kept; Control2 uses it as the return target when
        /// sending the user to log in.
        /// </summary>
        string _Url;
        /// <summary>
        /// Stays false unless UpdateLoginPassword succeeds. While false, the input rows are
        /// rendered and any message shows as an error.
        /// </summary>
        bool _actionResult;
        string _message;
        private void Load()
        {
// For example, "/adm/updateloginpassword.ashx?backurl=p&", or "/adm/updateloginpassword.ashx?"
// when no backurl is given.
_Url = GetBaseUrl(null);
__actionUrl = (GetBaseUrl("_action") + "_action");
System.Text.StringBuilder result = Result;
if (result.Length > 0)
{
										      result.Remove(0, result.Length);
}
// The order matters: Control2 must place the account id in session before Control3 casts it to
// int, and both read the key and vector Control1 caches.
Control1(result);
result.Append("\r\n");
Control2(result);
result.Append("\r\n");
Control3(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>修改密码</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<form name=\"updateloginpassword\" method=\"post\" action=\"");
result.Append(__actionUrl);
result.Append("=updateloginpassword\">\r\n<table cellspacing=\"0\">\r\n<thead><th colspan=\"2\">修改密码");
if (QueryStringbackurl != null && IsWebUrl(QueryStringbackurl))
{
result.Append("<a href=\"");
result.Append(System.Web.HttpUtility.HtmlAttributeEncode(QueryStringbackurl));
result.Append("\">返回</a>");
}
result.Append("</th></thead>\r\n<tbody>\r\n");
// After a successful change only the message row is written, so the same form cannot be posted
// again from this page.
if (_actionResult == false)
{
result.Append("\r\n<tr><td width=\"70\">账号:</td><td><input type=\"text\" name=\"accountname\" value=\"");
// Shows the session account id. The input is disabled, so browsers do not post it.
result.Append(CurrentContext.GetSessionString("adminserveraccountid"));
result.Append("\" disabled=\"disabled\" class=\"textbox\"/></td></tr>\r\n<tr><td>当前密码:</td><td><input type=\"password\" name=\"oldloginpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>新密码:</td><td><input type=\"password\" name=\"newloginpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>确认新密码:</td><td><input type=\"password\" name=\"newloginpassword2\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>验证码:</td><td><input type=\"text\" name=\"verificationcode\" size=\"10\" maxlength=\"5\"/><img src=\"updateloginpasswordverificationcode.ashx\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n");
}
result.Append("\r\n<tr>\r\n<td></td>\r\n<td id=\"message\">\r\n");
// A success message is written as plain text, and a failure message inside the error div below.
if (_actionResult == true && string.IsNullOrEmpty(_message) == false)
{
result.Append("\r\n提示:");
result.Append(_message);
result.Append("\r\n");
}
result.Append("\r\n");
if (_actionResult == false && string.IsNullOrEmpty(_message) == false)
{
result.Append("\r\n<div class=\"error\">提示:");
result.Append(_message);
result.Append("</div>\r\n");
}
result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</form>\r\n</body>\r\n</html>");

        }
        /// <summary>
        /// Same rules as login's IsWebUrl: http or https for absolute non-file URIs, otherwise no
        /// colon or a '/', '?' or '#' before the first colon.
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
        /// Always ends in '?' or '&amp;', so the caller can append the next name, as Load does with
        /// "_action".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            System.Text.StringBuilder sbUrl = new System.Text.StringBuilder(_directoryPath);
            sbUrl.Append("updateloginpassword.ashx?");
            if (key != "backurl" && QueryStringbackurl != null)
            {
                sbUrl.Append("backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl) + "&");
            }
            return sbUrl.ToString();
        }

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
                System.Text.StringBuilder sbUrl = new System.Text.StringBuilder("?");
                if (key == "backurl")
                {
                    if (value != null)
                    {
                        sbUrl.Append("backurl=" + System.Web.HttpUtility.UrlEncode(value));
                    }
                }
                else if (QueryStringbackurl != null)
                {
                    sbUrl.Append("backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl));
                }
                return sbUrl.ToString();
            }
        }
        /// <summary>
        /// Loads application.config only until adminserverfirstclienturl is cached. The root URL,
        /// key and vector are set once, while adminserverurl is absent.
        /// </summary>
        void Control1(System.Text.StringBuilder result)
        {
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
strRootUrl = strRootUrl.Substring(0, strRootUrl.LastIndexOf('/') + 1);
HttpContext.Current.Application["adminserverurl"] = strRootUrl;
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
// With no session account, the cookie is the only way to stay on this page. Every failure path
// redirects to login.ashx, and because Redirect ends the response, Control3 never runs without a
// session id.
if (CurrentContext.GetSession("adminserveraccountid") == null)
{
string message = null;
if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
{
// The cookie data is "accountid,temporaryoperationpassword" as written by login. It is decrypted
// with the cached key and vector.
string[] aryArgs = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector")).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
// A cookie with fewer than two fields is replaced by an empty one and the user is sent to login.
// The redirect ends the response, so the parsing below is not reached.
if (aryArgs == null || aryArgs.Length < 2)
{
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie = new HttpCookie("adminserveraccount");
cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv4 || HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv6 || hosts.Length <= 1 ? "" : "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1];
cookie.Path = "/";
cookie.Expires = System.DateTime.Now.AddDays(1);
cookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(cookie);
// Strips the trailing separator: "/adm/updateloginpassword.ashx?backurl=p&" becomes
// ".../updateloginpassword.ashx?backurl=p", and ".../updateloginpassword.ashx?" becomes
// ".../updateloginpassword.ashx".
string _Url_rd = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
// The return address is the cached root URL plus the trimmed _Url, URL-encoded as login's backurl.
HttpContext.Current.Response.Redirect("login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + _Url_rd));
}
string accountfullname = null;
int accountid = int.Parse(aryArgs[0]);
string temporaryoperationpassword = aryArgs[1];
// A valid cookie restores the session without asking for the password again. The message ReLogin
// fills stays in a local variable and is not shown.
if (BLL.Action.ReLogin(ref message, ref accountfullname, accountid, temporaryoperationpassword))
{
HttpContext.Current.Session["adminserveraccountid"] = accountid;
HttpContext.Current.Session["adminserveraccountfullname"] = accountfullname;
}
else
{
// A rejected cookie is cleared the same way as an unreadable one before redirecting to login.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie = new HttpCookie("adminserveraccount");
cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv4 || HttpContext.Current.Request.Url.HostNameType == UriHostNameType.IPv6 || hosts.Length <= 1 ? "" : "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1];
cookie.Path = "/";
cookie.Expires = System.DateTime.Now.AddDays(1);
cookie.HttpOnly = true;
HttpContext.Current.Response.Cookies.Add(cookie);
string _Url_rd = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
HttpContext.Current.Response.Redirect("login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + _Url_rd));
}
}
else
{
// No session and no cookie: go straight to login and come back here afterwards.
string _Url_rd = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
HttpContext.Current.Response.Redirect("login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + _Url_rd));
}
}
        }
        /// <summary>
        /// Acts only on the "updateloginpassword" post. Any other _action value leaves _message
        /// null and _actionResult false.
        /// </summary>
        void Control3(System.Text.StringBuilder result)
        {
result.Append("\r\n");
switch (QueryString_action)
{
case "updateloginpassword":
{
// An empty code stops before the password check and shows the form again with an error.
if (string.IsNullOrEmpty(Text.Join(Formverificationcode, ",")))
{
_message = "验证码不能为空";
}
else if (CurrentContext.GetSessionString("adminserverupdateloginpasswordverificationcode") != Text.Join(Formverificationcode, ","))
{
_message = "验证码错误";
}
else
{
// UpdateLoginPassword receives the old password and both new entries as posted, and returns
// whether the change succeeded.
_actionResult = BLL.Action.UpdateLoginPassword(ref _message, _physicalApplicationPath, (int)CurrentContext.GetSession("adminserveraccountid"), Text.Join(Formoldloginpassword, ","), Text.Join(Formnewloginpassword, ","), Text.Join(Formnewloginpassword2, ","));
}
// The stored code is cleared after every attempt, pass or fail, so each code is checked at most
// once.
HttpContext.Current.Session["adminserverupdateloginpasswordverificationcode"] = null;
}
break;
}
        }
    }
}
