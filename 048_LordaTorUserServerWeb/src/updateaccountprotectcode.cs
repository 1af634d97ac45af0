/*
 * Renders the protect-code page for a signed-in account as one HTML string, held in a reusable
 * StringBuilder. Load runs Control1, Control2 and Control3 in order: Control1 loads shared
 * settings from application.config once, and Control2 makes sure the session holds an account id
 * or redirects to login. Control3 handles a posted change by checking the one-time verification
 * code and calling the business layer. Load then writes the whole page itself, taking the account
 * name from the session rather than from a database query, so no connection or disposal is
 * involved. The caller fills the query and form fields before calling a Generate method.
 */
using System;
using System.Text;
using System.Xml;
using System.Web;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.DBUtility;
using LordaTor.UserServer.BLL;

namespace LordaTor.UserServer.Web {
    using DateTime = System.DateTime;
    /// <summary>
    /// 用户修改密码保护码类
    /// </summary>
    public class updateaccountprotectcode {
        /// <summary>
        /// Filled by the caller before a Generate method; _action selects the posted operation, and
        /// backurl feeds the header link and every URL this page builds.
        /// </summary>
        public string QueryString_action;
        public string QueryStringbackurl;
        /// <summary>
        /// Each form value is an array because a name can be posted more than once; Control3 joins
        /// the entries with commas before using them.
        /// </summary>
        public string[] Formverificationcode;
        public string[] Formaccountpassword;
        public string[] Formprotectcode;
        private string _physicalApplicationPath;
        private string _directoryPath;
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Both are rebuilt on each Load: __actionUrl is the form's post target and _Url is this
        /// page's address for the login redirect.
        /// </summary>
        private string __actionUrl;
        private string _Url;
        /// <summary>
        /// Set only by a successful business call; it hides the input rows and moves _message out
        /// of the error div.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// 可重用的字符串操作类，内存分配空间1898个字符初始大小
        /// </summary>
        public StringBuilder Result = new StringBuilder(1898);
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="physicalApplicationPath">网站物理根目录</param>
        /// <param name="directoryPath">虚拟目录的相对路径</param>
        public updateaccountprotectcode(string physicalApplicationPath, string directoryPath) {
            //获取设置的成员变量
            _physicalApplicationPath = physicalApplicationPath;
            // The physical path is where Control1 finds application.config; the directory path
            // prefixes the URLs from GetBaseUrl.
            _directoryPath = directoryPath;
        }
        /// <summary>
        /// 生成激活页
        /// </summary>
        /// <returns>远程调用返回一个StringBuilder类的流</returns>
        public StringBuilder GenerateActivePage() {
            // Active mode makes GetUrl return .ashx query URLs rather than file names.
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>
        /// Util类使用此方法生成静态页面，用于可直接在远程主机使用此方法，生成静态文件
        /// </summary>
        /// <param name="fileName">用于Util类，获取返回网页文件名</param>
        /// <param name="extension">生成文件后缀名称，用于发布远程使用，如后缀名.htm</param>
        /// <returns>远程调用返回一个StringBuilder类的流</returns>
        public StringBuilder GenerateStaticPage(out string fileName, string extension) {
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            // The name is taken after Load, so with extension ".htm" and backurl "home" it is
            // "updateaccountprotectcodebackurlhome.htm"; with no backurl it is
            // "updateaccountprotectcode.htm".
            fileName = GetUrl(null, null);
            return Result;
        }
        /// <summary>
        /// 控件分解构造过程，加载控件树
        /// </summary>
        private void Load() {
            //构造缓存变量
            _Url = GetBaseUrl(null);
            // With directory "/u/" and no backurl this is
            // "/u/updateaccountprotectcode.ashx?_action", and the form appends
            // "=updateaccountprotectcode"; a backurl "home" is kept before it as "backurl=home&".
            __actionUrl = GetBaseUrl("_action") + "_action";
            //清空输出流
            StringBuilder result = Result;
            // The shared builder is emptied so that repeated calls do not stack pages; callers
            // receive the same instance every time.
            if (result.Length > 0) {
                result.Remove(0, result.Length);
            }
            // Control2 depends on the key and vector from Control1, and Control3 reads the session
            // id that Control2 requires and sets the state that the markup below uses, so the
            // order cannot change.
            Control1(result); result.Append("\r\n");
            Control2(result); result.Append("\r\n");
            Control3(result);
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>用户通行证</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"header\">\r\n密码保护码设置");
            // The header link appears only when backurl is present and is limited by HrefAttribute
            // to http, https or relative targets.
            if(QueryStringbackurl != null) {result.Append("&nbsp;<a href=\"");result.Append(HrefAttribute(QueryStringbackurl));result.Append("\">返回</a>");}
            result.Append("\r\n</div>\r\n<div class=\"container\">\r\n<form name=\"updateaccountprotectcode\" method=\"post\" action=\"");result.Append(__actionUrl);result.Append("=updateaccountprotectcode\">\r\n<table>\r\n");
            // Once the change succeeds the inputs are dropped and only the message is shown.
            if(!_actionResult) {
                // The account name shown comes from the session, where Control2 stored it on
                // re-login.
                result.Append("\r\n<tr><td width=\"80\">账\u3000号:</td><td>");result.Append(CurrentContext.GetSessionString("userserveraccountname"));result.Append("</td></tr>\r\n<tr><td>当前密码:</td><td><input type=\"password\" name=\"accountpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>密码保护码:</td><td><input type=\"password\" name=\"protectcode\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>验证码:</td><td><input type=\"text\" name=\"verificationcode\" size=\"10\" maxlength=\"5\"/><img src=\"updateaccountprotectcodeverificationcode.ashx\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n");
            }
            result.Append("\r\n<tr>\r\n<td></td>\r\n<td id=\"message\">\r\n");
            // On success the message is plain text; on failure it goes in the error div; an empty
            // message produces neither.
            if(_actionResult && !string.IsNullOrEmpty(_message)) {result.Append("\r\n提示:");result.Append(_message);result.Append("\r\n");}
            result.Append("\r\n");
            if(!_actionResult && !string.IsNullOrEmpty(_message)) {result.Append("\r\n<div class=\"error\">提示:");result.Append(_message);result.Append("</div>\r\n");}
            result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n</body>\r\n</html>");
        }
        /// <summary>
        /// 生成基址url
        /// </summary>
        /// <param name="key">排除url中的键值</param>
        /// <returns>url字符串</returns>
        private string GetBaseUrl(string key) {
            //获取url字符串
            string s = _directoryPath + "updateaccountprotectcode.ashx?";
            // Only a "backurl" key drops backurl; every other key keeps it, and the '&' lets
            // another parameter follow directly.
            if(key != "backurl" && !string.IsNullOrEmpty(QueryStringbackurl)) { s=s+"backurl="+HttpUtility.UrlEncode(QueryStringbackurl)+"&";}
            //返回url字符串
            return s;
        }
        /// <summary>
        /// 生成url
        /// </summary>
        /// <param name="key">键名称</param>
        /// <param name="value">值</param>
        /// <returns>url字符串</returns>
        private string GetUrl(string key, string value) {
            //获取url字符串(用值替换关键字的值)
            string s;
            // Static names are the page name, then "backurl" and the encoded value if any, then
            // the extension, with no '?' or '='.
            if(_isStaticMode) {
                s = "updateaccountprotectcode";
                // A backurl given as the key overrides the current one; no directory path is
                // prefixed here.
                if(key == "backurl") { s=s+"backurl"+HttpUtility.UrlEncode(value);}
                else if(!string.IsNullOrEmpty(QueryStringbackurl)) { s=s+"backurl"+HttpUtility.UrlEncode(QueryStringbackurl);}
                s += _generateFileExtension;
                return s;
            }
            s = "updateaccountprotectcode.ashx?";
            if(key == "backurl") { s=s+"backurl="+HttpUtility.UrlEncode(value);}
            else if(!string.IsNullOrEmpty(QueryStringbackurl)) { s=s+"backurl="+HttpUtility.UrlEncode(QueryStringbackurl);}
            return s;
        }
        /// <summary>
        /// 初始化应用程序
        /// </summary>
        private void Control1(StringBuilder result) {
            //初始化应用程序Application
            if(CurrentContext.GetApplication("userserverfirstclienturl") == null) {
                //远程计算机的URL地址，将对象存储在Application中
                string serverURL = HttpContext.Current.Request.Url.AbsoluteUri;
                //去除“？”号后面的数据
                if(serverURL.IndexOf('?') > -1) {
                    // The query is removed so that its '/' characters cannot shift the last
                    // separator used next.
                    serverURL = serverURL.Substring(0, serverURL.IndexOf('?'));
                }
                serverURL = serverURL.Substring(0, serverURL.LastIndexOf('/') + 1);
                //读取应用程序的配置文件，将对象存储在Application中
                XmlDocument applicationDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
                //读取应用程序的配置文件，将对象存储在Application中
                if(CurrentContext.GetApplication("adminservernextclienturl") == null) {
                    // Already-stored groups are skipped, so only missing Application entries are
                    // filled from the file.
                    if(CurrentContext.GetApplication("adminserverurl") == null) {
                        string url = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if(url == "") { url=serverURL;}
                        else if(url[0] == '/') {
                            string serverHost = serverURL.Substring(serverURL.IndexOf("://") + 3);
                            url=serverURL.Substring(0, serverURL.IndexOf("://") + 3)+serverHost.Substring(0, serverHost.IndexOf('/'))+url;
                        }
                        else if(url.IndexOf("://") < 0) { url=serverURL+url;}
                        HttpContext.Current.Application["adminserverurl"] = url;
                        HttpContext.Current.Application["adminserverkey"] = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = applicationDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if(CurrentContext.GetApplication("userserverurl") == null) {
                    // The key and vector stored with this derived folder URL are the ones Control2
                    // uses to decrypt the login cookie.
                    HttpContext.Current.Application["userserverurl"] = serverURL;
                    HttpContext.Current.Application["userserverkey"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["userservervector"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }
                // This is the entry the top check tests, so writing it is what stops later
                // requests from reading the file.
                HttpContext.Current.Application["userserverfirstclienturl"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;
                HttpContext.Current.Application["userserveraccountkey"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
                HttpContext.Current.Application["userserveraccountvector"] = applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;
                // Each flag must read true or false in any case, or bool.Parse throws.
                HttpContext.Current.Application["userserverischeckaccountregister"] = bool.Parse(applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
                HttpContext.Current.Application["userserverischeckaccountupdate"] = bool.Parse(applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
                HttpContext.Current.Application["userserverenableuploadphoto"] = bool.Parse(applicationDocument.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
            }
        }
        /// <summary>
        /// 用户登录身份验证，验证用户身份是否合法授权
        /// </summary>
        private void Control2(StringBuilder result) {
            //验证用户登录身份
            if(CurrentContext.GetSession("userserveraccountid") == null) {
                // A missing session id falls back to the login cookie, and a missing cookie sends
                // the user to login.
                if(CurrentContext.GetCookie("userserveraccount", "data") != null) {
                    string errorText = null;
                    int accountID = 0;
                    #region 解析用户登录数据
                    // The decrypted cookie text is split on commas with empty parts dropped;
                    // "name,code" gives the account name first and the login code second.
                    string[] accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector")).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // With fewer than two parts the cookie is overwritten and the user is
                    // redirected; Redirect with only a URL ends the response, so the reads below
                    // are not reached.
                    if(accountData == null || accountData.Length < 2) {
                        //清除Cookie的帐号数据
                        HttpContext.Current.Response.Cookies.Remove("userserveraccount");
                        //构造HttpCookie的对象
                        string[] host = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        // An empty cookie of the same name is sent to replace the browser's copy.
                        HttpCookie cookie = new HttpCookie("userserveraccount");
                        // Host "a.b.c" gives domain ".b.c"; a one-label host or an IP address
                        // leaves the domain empty.
                        cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && host.Length > 1 ? "." + host[host.Length - 2] + "." + host[host.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = DateTime.Now.AddDays(1d);
                        cookie.HttpOnly = true;
                        //将HttpCookie的对象添加到Cookies中
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string url = _Url;
                        // Trimming drops the trailing '?' or '&' from GetBaseUrl before the
                        // address is joined to userserverurl and encoded as backurl.
                        url = url.TrimEnd('?').TrimEnd('&');
                        HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + url));
                    }
                    string accountName = accountData[0];
                    string loginCode = accountData[1];
                    #endregion
                    // On success ReLogin fills accountID, and the id and name are cached in the
                    // session for later requests.
                    if(BLL.Action.ReLogin(
                        ref errorText,
                        ref accountID,
                        accountName,
                        loginCode)) {
                        //将帐号数据存储在会话中
                        HttpContext.Current.Session["userserveraccountid"] = accountID;
                        HttpContext.Current.Session["userserveraccountname"] = accountName;
                        return;
                    }
                    else {
                        //清除Cookie的帐号数据
                        HttpContext.Current.Response.Cookies.Remove("userserveraccount");
                        //构造HttpCookie的对象
                        string[] host = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        // The cookie is cleared and the user redirected just as above, this time
                        // because ReLogin rejected the cookie.
                        HttpCookie cookie = new HttpCookie("userserveraccount");
                        cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && host.Length > 1 ? "." + host[host.Length - 2] + "." + host[host.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = DateTime.Now.AddDays(1d);
                        cookie.HttpOnly = true;
                        //将HttpCookie的对象添加到Cookies中
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string url = _Url;
                        url = url.TrimEnd('?').TrimEnd('&');
                        HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + url));
                        return;
                    }
                }
                else {
                    // With neither session nor cookie, login is required and this page's address
                    // is passed as backurl.
                    string url = _Url;
                    url = url.TrimEnd('?').TrimEnd('&');
                    HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + url));
                }
            }
        }
        /// <summary>
        /// 子表格登录动作分析，匹配用户表单动作数据
        /// </summary>
        private void Control3(StringBuilder result) {
            //操作动作
            result.Append("\r\n");
            // Posts for any other action, and plain visits, leave _message null and _actionResult
            // false.
            if(QueryString_action == "updateaccountprotectcode") {
                // The typed code must be non-empty and match the value kept in the session under
                // this page's key.
                if(string.IsNullOrEmpty(Text.Join(Formverificationcode, ","))) {
                    _message = "验证码不能为空";
                }
                else if(CurrentContext.GetSessionString("userserverupdateaccountprotectcodeverificationcode") != Text.Join(Formverificationcode, ",")) {
                    _message="验证码错误";
                }
                else {
                    // The business call gets the account id from the session, the current
                    // password, the new protect code and the account key and vector, and fills
                    // _message with its outcome.
                    _actionResult=BLL.Action.UpdateAccountProtectCode(
                        ref _message,
                        (int)CurrentContext.GetSession("userserveraccountid"),
                        Text.Join(Formaccountpassword, ","),
                        Text.Join(Formprotectcode, ","),
                        CurrentContext.GetApplicationString("userserveraccountkey"),
                        CurrentContext.GetApplicationString("userserveraccountvector"));
                }
                // The session code is cleared whether or not the attempt passed, so each code
                // serves one submission.
                HttpContext.Current.Session["userserverupdateaccountprotectcodeverificationcode"] = null;
            }
        }
        /// <summary>
        /// 生成href属性值（仅允许http、https或相对地址）
        /// </summary>
        private static string HrefAttribute(string url) {
            Uri uri;
            // Absolute URLs other than http or https are emptied, so "mailto:x" yields an empty
            // href.
            if(Uri.TryCreate(url, UriKind.Absolute, out uri)) {
                if(uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) { url = ""; }
            }
            else {
                // For other values, a colon ahead of the first '/', '?' or '#' is treated as a
                // scheme and empties the value; "a/b:c" is kept.
                int colon = url.IndexOf(':');
                int separator = url.IndexOfAny(new char[] { '/', '?', '#' });
                if(colon > -1 && (separator < 0 || colon < separator)) { url = ""; }
            }
            // The kept value is encoded for placement inside the double-quoted href.
            return HttpUtility.HtmlAttributeEncode(url);
        }
    }
}
