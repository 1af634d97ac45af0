/*
 * Builds an admin HTML page from which data collection, import and filtering are started, and
 * writes it into the shared Result buffer. A caller sets the three query-string fields, then calls
 * GenerateActivePage or GenerateStaticPage, and both run Load. Load fills application-wide server
 * URLs (Control1), then restores or demands an admin session (Control2), then runs any requested
 * action (Control3). After that it writes the account bar, region selector, tab strip, action
 * forms and messages. The action outcome is kept in _actionResult and _message, which Load reads
 * only at the very end to decide whether to add a script dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using System.IO;
using System.Xml;

using System.Web;
using System.Web.SessionState;

using LordaTor.WebUtility;
using LordaTor.SearchEngine.BLL;

using LordaTor.SearchEngineRobot.BLL;
namespace LordaTor.SearchEngine.Web.admin
{
    using DateTime = System.DateTime;
    public class collectinfos
    {
        /// <summary>
        /// Set by the caller before generating; null means the parameter is absent. This field
        /// selects which action Control3 runs.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// Control3 parses this with int.Parse, so any non-null value must be numeric or a
        /// FormatException follows. GetBaseUrl and GetUrl treat an empty string as absent, but the
        /// tab strip in Load checks only for null.
        /// </summary>
        public string QueryStringcityid;
        public string QueryStringprovinceid;

        /// <summary>
        /// physicalApplicationPath is the prefix for application.config and is passed to
        /// ImportInfo; directoryPath is prepended to every URL GetBaseUrl builds.
        /// </summary>
        public collectinfos(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chooses between the file-name form and the query-string form in GetUrl.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;

        /// <summary>
        /// Base URL ending in "_action", so appending "=importinfo" gives a complete action link.
        /// For example, with directoryPath "" and cityid "5", GetBaseUrl("_action") gives
        /// "collectinfos.ashx?cityid=5&amp;", which becomes
        /// "collectinfos.ashx?cityid=5&amp;_action".
        /// </summary>
        private string __actionUrl;
        /// <summary>
        /// The page's own URL with all current parameters and a trailing '?' or '&amp;'; callers
        /// trim that separator before using it as a back URL.
        /// </summary>
        private string _Url;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Makes the three tab-strip branches behave like a switch: the first of cityid, provinceid
        /// or neither that applies writes the tabs, and the later tests are skipped.
        /// </summary>
        private bool _choose1IsBreak;
        /// <summary>
        /// Control3 sets these only when an action is requested; otherwise they keep their earlier
        /// values (false and null on a new instance).
        /// </summary>
        private bool _actionResult;
        private string _message;

        /// <summary>
        /// One buffer per instance, cleared at the start of every Load and returned by reference,
        /// so a later Generate call overwrites the content an earlier caller still holds.
        /// </summary>
        public StringBuilder Result = new StringBuilder(7532);

        /// <summary>
        /// Non-static mode makes GetUrl produce .ashx query URLs instead of file names.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;

            Load();
            return Result;
        }

        /// <summary>
        /// The file name is derived only from the query fields and the extension. For example, with
        /// cityid "5", no provinceid and extension ".html", fileName is "collectinfoscityid5.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;

            Load();
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// The step order matters. Control1 must run before Control2 because Control2 reads
        /// adminserverkey, adminservervector and adminserverurl from application state. Control2
        /// must run before Control4 and the tab strip, which cast the session account id to int.
        /// Control3 must run before the end, where _actionResult and _message are read.
        /// </summary>
        private void Load()
        {
            // Passing null excludes no parameter, so both cityid and provinceid are kept when
            // present.
            _Url = GetBaseUrl(null);
            __actionUrl = GetBaseUrl("_action") + "_action";



            StringBuilder result = Result;
            // Clears any earlier output so repeated calls on one instance do not accumulate pages.
            if (result.Length > 0) { result.Remove(0, result.Length); }

            Control1(result);
            result.Append(@"
");

            Control2(result);
            result.Append(@"
");

            Control3(result);
            result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>星河检索平台 1.0</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" type=""text/css"" href=""css/utility.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/region.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
");

            Control4(result);
            result.Append(@"
");

            DataTable1(result);
            result.Append(@"
<div class=""tab"">
<ul>
<li class=""first""></li>
");

            // The tab strip marks the collect tab as focused. Each branch carries the current
            // region parameter into every tab link.
            _choose1IsBreak = false;
            result.Append(@"
");
            if (!_choose1IsBreak && QueryStringcityid != null)
            {
                _choose1IsBreak = true;
                result.Append(@"
<li><a href=""index.ashx?cityid=");
                result.Append(HttpUtility.UrlEncode(QueryStringcityid));
                result.Append(@""" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li><a href=""checkinfo.ashx?cityid=");
                result.Append(HttpUtility.UrlEncode(QueryStringcityid));
                result.Append(@""" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li><a href=""listinfosource.ashx?cityid=");
                result.Append(HttpUtility.UrlEncode(QueryStringcityid));
                result.Append(@""" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""collectinfos.ashx?cityid=");
                result.Append(HttpUtility.UrlEncode(QueryStringcityid));
                result.Append(@""" target=""_self"">采集数据</a></li>
");
                // The settings tab appears only when the session account id equals 10001. The
                // direct (int) cast needs the session value to be present, which Control2 arranges
                // or replaces with a redirect.
                if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
                {
                    result.Append(@"
<li class=""divide"">|</li>
<li><a href=""setting.ashx?cityid=");
                    result.Append(HttpUtility.UrlEncode(QueryStringcityid));
                    result.Append(@""" target=""_self"">基本设置</a></li>
");
                }
                result.Append(@"
");
            }

            result.Append(@"
");
            if (!_choose1IsBreak && QueryStringprovinceid != null)
            {
                _choose1IsBreak = true;
                result.Append(@"
<li><a href=""index.ashx?provinceid=");
                result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
                result.Append(@""" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li><a href=""checkinfo.ashx?provinceid=");
                result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
                result.Append(@""" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li><a href=""listinfosource.ashx?provinceid=");
                result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
                result.Append(@""" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""collectinfos.ashx?provinceid=");
                result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
                result.Append(@""" target=""_self"">采集数据</a></li>
");
                if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
                {
                    result.Append(@"
<li class=""divide"">|</li>
<li><a href=""setting.ashx?provinceid=");
                    result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
                    result.Append(@""" target=""_self"">基本设置</a></li>
");
                }
                result.Append(@"
");
            }

            result.Append(@"
");
            // Reached only when neither cityid nor provinceid was given, so the links carry no
            // region parameter.
            if (!_choose1IsBreak)
            {
                result.Append(@"
<li><a href=""index.ashx"" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li><a href=""checkinfo.ashx"" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li><a href=""listinfosource.ashx"" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""collectinfos.ashx"" target=""_self"">采集数据</a></li>
");
                if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
                {
                    result.Append(@"
<li class=""divide"">|</li>
<li><a href=""setting.ashx"" target=""_self"">基本设置</a></li>
");
                }
                result.Append(@"
");
            }

            result.Append(@"
");
            result.Append(@"
</ul>
</div>

<div style=""clear:both""><br/></div>

<form>
<input type=""button"" value=""开始采集"" onclick=""CollectInfos();""/>
</form>
<br/>
<form method=""post"" action=""");
            // These forms post to __actionUrl plus "=importinfo" or "=filterinfo", which puts the
            // action into the _action query parameter while keeping the current region parameters.
            result.Append(__actionUrl);
            result.Append(@"=importinfo"">
<input id=""upload"" type=""submit"" value=""导入数据""/>
</form>
<br/>
<form method=""post""action=""");
            result.Append(__actionUrl);
            result.Append(@"=filterinfo"">
<input id=""upload"" type=""submit"" value=""过滤数据""/>
</form>
<br/>
<div id=""message"">
");
            // Shows the robot's shared Message whenever it is non-empty, whether or not this
            // request ran an action.
            if (LordaTor.SearchEngineRobot.BLL.Utility.Message.Length > 0)
            {
                result.Append(@"
提示:<br/>");
                result.Append(LordaTor.SearchEngineRobot.BLL.Utility.Message);
                result.Append(@"
");
            }
            result.Append(@"
</div>
</body>
</html>
");
            // The dialog is written after the closing html tag and only for a failed action that
            // left a message.
            if (!_actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append(@"
<script>ShowMessageDialog(""提示"",""");
                result.Append(_message);
                result.Append(@""");</script>
");
            }
        }

        /// <summary>
        /// Builds the page URL with the current region parameters, leaving out the one named by
        /// key, and ends it with '?' or '&amp;' so the caller can append "name=value". With cityid
        /// "5" and provinceid "3": key null gives
        /// "collectinfos.ashx?cityid=5&amp;provinceid=3&amp;"; key "cityid" gives
        /// "collectinfos.ashx?provinceid=3&amp;"; with neither set, the result is
        /// "collectinfos.ashx?".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string baseUrl = _directoryPath + "collectinfos.ashx?";
            bool isFirstParameter = true;
            if (key != "cityid" && !string.IsNullOrEmpty(QueryStringcityid))
            {
                isFirstParameter = false;
                baseUrl += "cityid=" + HttpUtility.UrlEncode(QueryStringcityid);
            }
            if (key != "provinceid" && !string.IsNullOrEmpty(QueryStringprovinceid))
            {
                if (isFirstParameter)
                {
                    isFirstParameter = false;
                    baseUrl += "provinceid=" + HttpUtility.UrlEncode(QueryStringprovinceid);
                }
                else
                {
                    baseUrl += "&provinceid=" + HttpUtility.UrlEncode(QueryStringprovinceid);
                }
            }
            if (!isFirstParameter) { baseUrl += "&"; }
            return baseUrl;
        }

        /// <summary>
        /// value replaces the current parameter named by key. Static mode joins names and values
        /// with no separators and adds the extension; active mode builds a query string without
        /// encoding and with no trailing separator. For example, in active mode, key "provinceid",
        /// value "7" and cityid "5" give "collectinfos.ashx?cityid=5&amp;provinceid=7".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            
            if (_isStaticMode)
            {
                string url = "collectinfos";
                if (key == "cityid")
                {
                    url += "cityid" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringcityid))
                {
                    url += "cityid" + QueryStringcityid;
                } 
                if (key == "provinceid")
                {
                    url += "provinceid" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringprovinceid))
                {
                    url += "provinceid" + QueryStringprovinceid;
                } 
                 
                url += _generateFileExtension;
                return url;
            }
            else
            {
                string url = "collectinfos.ashx?";
                bool isFirstParameter = true;
                if (key == "cityid")
                {
                    isFirstParameter = false;
                    url += "cityid=" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringcityid))
                {
                    isFirstParameter = false;
                    url += "cityid=" + QueryStringcityid;
                } 
                if (key == "provinceid")
                {
                    if (isFirstParameter)
                    {
                        isFirstParameter = false;
                        url += "provinceid=" + value;
                    }
                    else
                    {
                        url += "&provinceid=" + value;
                    }
                }
                else if (!string.IsNullOrEmpty(QueryStringprovinceid))
                {
                    if (isFirstParameter)
                    {
                        isFirstParameter = false;
                        url += "provinceid=" + QueryStringprovinceid;
                    }
                    else
                    {
                        url += "&provinceid=" + QueryStringprovinceid;
                    }
                } 
                 
                return url;
            }
        }
        
        /// <summary>
        /// Nothing in this class sets htiebaadminurl, so the inner null checks decide what is
        /// loaded. Entries already in application state are kept, while searchengineadminurl is
        /// rewritten on each pass.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if (CurrentContext.GetApplication("htiebaadminurl") == null)
            {
                // Reduces the request URL to its directory. For example, a request for
                // /se/admin/collectinfos.ashx?cityid=5 keeps the scheme and host followed by
                // /se/admin/.
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1) { url = url.Substring(0, url.IndexOf('?')); }
                url = url.Substring(0, url.LastIndexOf('/') + 1);

                // application.config must contain adminserver, userserver and advertisementserver
                // elements with the attributes read below; Item(0) of a missing element is null,
                // so the attribute access would throw.
                XmlDocument configInfo = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
                // nextclienturl is reread whenever its own entry is missing, but serverurl, key
                // and vector are reread only when adminserverurl is also missing.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = configInfo.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = url + "../";
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPart = url.Substring(url.IndexOf("://") + 3);
                            serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf("://") < 0)
                        {
                            serverUrl = url + "../" + serverUrl;
                        }

                        System.Web.HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = configInfo.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = configInfo.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }

                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = configInfo.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverUrl = configInfo.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = url + "../";
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPart = url.Substring(url.IndexOf("://") + 3);
                            serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf("://") < 0)
                        {
                            serverUrl = url + "../" + serverUrl;
                        }
                         
                        System.Web.HttpContext.Current.Application["userserverurl"] = serverUrl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = configInfo.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = configInfo.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = configInfo.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Only the URL is stored for the advertisement server, resolved by the same rules
                // as above.
                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string serverUrl = configInfo.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (serverUrl == "")
                    {
                        serverUrl = url + "../";
                    }
                    else if (serverUrl[0] == '/')
                    {
                        string hostPart = url.Substring(url.IndexOf("://") + 3);
                        serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                    }
                    else if (serverUrl.IndexOf("://") < 0)
                    {
                        serverUrl = url + "../" + serverUrl;
                    }
                     
                    System.Web.HttpContext.Current.Application["advertisementserverurl"] = serverUrl;
                }

                if (CurrentContext.GetApplication("searchengineurl") == null)
                {
                    // Defaults the search engine URL to the parent of the admin directory and
                    // records the admin directory itself for building back URLs.
                    System.Web.HttpContext.Current.Application["searchengineurl"] = url + "../";
                }
                System.Web.HttpContext.Current.Application["searchengineadminurl"] = url;
            }
        }
         
        /// <summary>
        /// Ensures an admin session. Without a session account id, it tries a silent relogin from
        /// the adminserveraccount cookie; failing that, it redirects to the admin server's login
        /// page with a back URL to this page.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The cookie is decrypted with the application key and vector, then
                        // re-encrypted with the current time appended and sent to the admin
                        // server's relogin action.
                        string account = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string data = Security.AESEncrypt(account + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
                        string reply = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + @"login.ashx?_action=relogin&data=" + data, 10000, System.Text.Encoding.UTF8);
                        if (reply != "")
                        {
                            // The reply is read as "id,name": the text before the first comma must
                            // parse as int, and everything after it becomes the name. For example,
                            // "42,admin1" gives id 42 and name "admin1".
                            System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reply.Split(',')[0]);
                            System.Web.HttpContext.Current.Session["adminserveraccountname"] = reply.Substring(reply.IndexOf(',') + 1);
                        }
                        else
                        {
                            // An empty reply replaces the cookie with an empty one of the same
                            // name before redirecting to login. For a DNS host such as x.y.z, the
                            // cookie domain is ".y.z"; for an IP address or a single-label host,
                            // it is "".
                            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            cookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (hostLabels.Length > 1) ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
                            cookie.Path = "/";
                            cookie.Expires = DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);

                            string pageUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                            System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + @"login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl") + pageUrl));
                        }
                    }
                    catch
                    {
                        // Any exception from decrypting, the request or parsing the reply leads to
                        // the same cookie replacement and login redirect.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (hostLabels.Length > 1) ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);

                        string pageUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                        System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + @"login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl") + pageUrl));
                    }
                }
                else
                { 
                    // With neither a session nor a cookie, the page goes straight to login. The
                    // trims strip the trailing separator from _Url: "collectinfos.ashx?cityid=5&"
                    // becomes "collectinfos.ashx?cityid=5", and "collectinfos.ashx?" becomes
                    // "collectinfos.ashx".
                    string pageUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                    System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + @"login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl") + pageUrl));
                }
            }
        }
         
        private void Control3(StringBuilder result)
        {
            result.Append(@"
");
            // The collect action first runs an import, whose result and message are discarded,
            // then runs collection. A missing cityid or provinceid is passed as 0, and a present
            // one is parsed with int.Parse.
            if (QueryString_action == "collectinfos")
            {
                string importMessage = null;
                LordaTor.SearchEngine.BLL.Action.ImportInfo(ref importMessage, _physicalApplicationPath);
                _actionResult = LordaTor.SearchEngineRobot.BLL.Action.CollectInfos(ref _message, QueryStringcityid == null ? (short)0 : (short)int.Parse(QueryStringcityid), QueryStringprovinceid == null ? (byte)0 : (byte)int.Parse(QueryStringprovinceid));
            }
            else if (QueryString_action == "importinfo")
            {
                _actionResult = LordaTor.SearchEngine.BLL.Action.ImportInfo(ref _message, _physicalApplicationPath);
            }
            else if (QueryString_action == "filterinfo")
            {
                _actionResult = LordaTor.SearchEngine.BLL.Action.FilterInfo(ref _message);
            }
        }

        /// <summary>
        /// Writes the account bar with the session account name and links to the site home,
        /// advertisement, user, password and exit pages. The administrator link appears only for
        /// session account id 10001.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append(@"<div id=""accountbar"">
<b>");
            result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
            result.Append(@"</b>|<a href=""../s.ashx"" target=""_blank"">网站首页</a>|<a href=""#"" onclick=""ShowUrlDialog('广告','");
            result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
            result.Append(@"admin/listadvertisement.ashx');"">广告</a>");
            if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
            {
                result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('管理员','");
                result.Append(CurrentContext.GetApplicationString("adminserverurl"));
                result.Append(@"admin/listaccount.ashx');"">管理员</a>");
            }
            result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('用户','");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"admin/listaccount.ashx');"">用户</a>|<a href=""");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append(@"updateaccountpassword.ashx?backurl=");
            result.Append(UrlEncode1());
            result.Append(@""" target=""_top"">修改密码</a>|<a href=""");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append(@"login.ashx?_action=exit&backurl=");
            result.Append(UrlEncode2());
            result.Append(@""" target=""_top"">退出</a>
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=""http://www.yunshan-studio.example"" target=""_blank"">云杉工作室</a>
</div>");
        }

        /// <summary>
        /// Back URL for the password page: the admin directory plus this page's URL without its
        /// trailing separator, encoded so it fits into one query parameter.
        /// </summary>
        private string UrlEncode1()
        { 
            StringBuilder url = new StringBuilder();
            url.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("searchengineadminurl"));
            url.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
            return HttpUtility.UrlEncode(url.ToString());
        }

        /// <summary>
        /// Builds the same back URL for the exit link.
        /// </summary>
        private string UrlEncode2()
        {
            StringBuilder url = new StringBuilder();
            url.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("searchengineadminurl"));
            url.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
            return HttpUtility.UrlEncode(url.ToString());
        }

        /// <summary>
        /// Lets only integer text into the generated script. For example, "12" stays "12", while
        /// "abc" or "" becomes "0".
        /// </summary>
        private static string ToScriptNumber(string value)
        {
            int number;
            return int.TryParse(value, out number) ? number.ToString(System.Globalization.CultureInfo.InvariantCulture) : "0";
        }

        /// <summary>
        /// The region selector is written only when GetProvinceTop returns rows; the table serves
        /// only as that gate and is dropped at the end. The script calls depend on the parameters
        /// given. Neither yields UpdateProvince(...,0,0) and UpdateCity(...,0). provinceid 3 alone
        /// yields UpdateProvince(...,3,0) and UpdateCity(...,0). cityid 5 yields
        /// UpdateProvince(...,0,5) and UpdateCity(...,5), after the provinceid call when that is
        /// also set.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = @""; 
            _dataTable1 = LordaTor.SearchEngine.BLL.Utility.GetProvinceTop();

            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append(@"
<table id=""header"">
<tr>
<td>
地区:<select name=""provinceid2"" id=""provinceid2"" onchange=""UpdateCity('2',true,0);GoProvince();""></select>
<select name=""cityid2"" id=""cityid2"" onchange=""GoCity();""></select>
<script>
");
                if (QueryStringprovinceid == null && QueryStringcityid == null)
                {
                    result.Append(@"UpdateProvince('2',true,0,0);UpdateCity('2',true,0);");
                }
                result.Append(@"
");
                if (QueryStringprovinceid != null)
                {
                    result.Append(@"UpdateProvince('2',true,");
                    result.Append(ToScriptNumber(QueryStringprovinceid));
                    result.Append(@",0);");
                }
                result.Append(@"
");
                if (QueryStringcityid == null)
                {
                    result.Append(@"UpdateCity('2',true,0);");
                }
                result.Append(@"
");
                if (QueryStringcityid != null)
                {
                    result.Append(@"UpdateProvince('2',true,0,");
                    result.Append(ToScriptNumber(QueryStringcityid));
                    result.Append(@");UpdateCity('2',true,");
                    result.Append(ToScriptNumber(QueryStringcityid));
                    result.Append(@");");
                }
                result.Append(@"
</script>
</td>
</tr>
</table>
");
            }
            _dataTable1 = null;
        }
    }
}
