/*
 * Renders the admin page that lists passed topics as one HTML string, with type and keyword
 * filters, sortable columns, paging and per-topic moderation links. Load drives everything in a
 * fixed order: Control1 caches server URLs from application.config in application state, Control2
 * restores or demands an admin login using those values, and Control3 runs any requested
 * moderation action. Only after those steps is the markup written, so the list already reflects
 * the action. The public query and form fields must be set before GenerateActivePage or
 * GenerateStaticPage; GetWhere and BeginSelectPaging1 turn them into a paged query whose rows
 * SelectPaging1 writes two at a time. GetBaseUrl and GetUrl rebuild links that keep the current
 * sort, page, keyword and type.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Web;
using CurrentContext = LordaTor.WebUtility.CurrentContext;
namespace LordaTor.TieBa.Web.admin
{
    /// <summary>
    /// Implements IDisposable because it can hold a DataPaging result and board DataRows between
    /// method calls; dispose the instance after generating a page.
    /// </summary>
    public class listalltopic : System.IDisposable
    {
        /// <summary>
        /// Output buffer shared by both generate methods. Load empties it before writing, so
        /// reusing an instance rebuilds the page instead of appending to it, and the same
        /// StringBuilder object is returned each time.
        /// </summary>
        public StringBuilder Result = new StringBuilder(21103);
        /// <summary>
        /// Holds the moderation action name. The links and form actions this page emits put it in
        /// the _action query parameter, and Control3 switches on it.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// Topic id for single-topic actions. Control3 parses it with int.Parse, so it must be an
        /// integer string whenever one of the id-only actions is requested.
        /// </summary>
        public string QueryString_id;
        /// <summary>
        /// Raw type filter from the query string. Values "0" to "4" mark the matching option of the
        /// type select and choose the type word in the empty-list tip; any other value marks none.
        /// </summary>
        public string QueryStringtype;
        /// <summary>
        /// Sort expression such as "Title desc". BeginSelectPaging1 validates it, and both URL
        /// builders carry it into new links.
        /// </summary>
        public string QueryStringselectpaging1order;
        /// <summary>
        /// Requested page number as text. BeginSelectPaging1 parses it with int.Parse, and a
        /// negative value there asks for a random page.
        /// </summary>
        public string QueryStringselectpaging1pageno;
        public string QueryStringkeyword;
        /// <summary>
        /// Posted values of the checkboxes named id in the list form. passtopic, unpasstopic and
        /// deletetopic use them when no _id is in the query string, which is how the bulk delete
        /// button reaches Control3.
        /// </summary>
        public string[] Formid;
        /// <summary>
        /// Form fallbacks for keyword and type, read only when the matching query field is null;
        /// Load joins several values with commas.
        /// </summary>
        public string[] Formkeyword;
        public string[] Formtype;
        /// <summary>
        /// Effective keyword and type after Load prefers query over form. GetWhere, the URL
        /// builders and the breadcrumb read these rather than the raw fields.
        /// </summary>
        private string _requestkeyword;
        private string _requesttype;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Set by the generate method that was called; true makes GetUrl produce flat file names
        /// instead of .ashx query URLs.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// Base URL ending in _action, so appending "=name" gives an action link that keeps the
        /// current sort, page, keyword and type.
        /// </summary>
        private string __actionUrl;
        /// <summary>
        /// URL of this page with its current parameters and a trailing ? or &amp;. Those separators
        /// are trimmed before it serves as a back URL for login, logout and password change.
        /// </summary>
        private string _Url;
        private LordaTor.DBUtility.Connection _connectionhailitieba;
        /// <summary>
        /// Page of topics from BeginSelectPaging1. It lives only while SelectPaging1 renders, which
        /// disposes it and sets it to null afterwards.
        /// </summary>
        private DataPaging _selectPaging1;
        private string _selectPaging1Order;
        /// <summary>
        /// Lowercased first word of the sort expression and its direction. The column headers
        /// compare against them to choose arrows and the next sort link; the name stays null when
        /// the sort is empty, so no header is marked.
        /// </summary>
        private string _selectPaging1OrderColumnName;
        private bool _selectPaging1OrderIsAsc;
        /// <summary>
        /// Row index shared by the row writers and their encode helpers, which read the current row
        /// through it instead of taking a parameter.
        /// </summary>
        private int _selectPaging1Rows1RowIndex;
        /// <summary>
        /// Board row for the current topic, held in a field so HtmlEncode4 and HtmlEncode5 can read
        /// it. DataRow1 disposes its table right after use.
        /// </summary>
        private DataRow _dataRow1;
        /// <summary>
        /// Records that a date branch already wrote output for the current row, so the later,
        /// broader branches are skipped.
        /// </summary>
        private bool _choose1IsBreak;
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DateTime _dateFormat3;
        private DataRow _dataRow2;
        private bool _choose2IsBreak;
        private DateTime _dateFormat4;
        private DateTime _dateFormat5;
        private DateTime _dateFormat6;
        /// <summary>
        /// Inclusive range of page numbers the pager shows, plus the loop counters that walk left
        /// and right of the current page.
        /// </summary>
        private int _selectPaging1PagingNo1BeginNo;
        private int _selectPaging1PagingNo1EndNo;
        private int _selectPaging1PagingNo1PL1No;
        private int _selectPaging1PagingNo1PR1No;
        /// <summary>
        /// Outcome of the action Control3 ran and the message it returned. Success messages go into
        /// the message div and failures into a script dialog; with no action both keep their
        /// defaults, so nothing is shown.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// Takes the physical root used to find application.config and the directory prefix that
        /// GetBaseUrl puts before listalltopic.ashx. It gets the hailitieba connection from the
        /// pool once for the whole life of the instance.
        /// </summary>
        public listalltopic(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
            _connectionhailitieba = LordaTor.DBUtility.ConnectionPool.GetConnection("hailitieba");
        }
        /// <summary>
        /// Runs Dispose(false) if the caller never disposed the instance.
        /// </summary>
        ~listalltopic()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases any render state still held. SelectPaging1 and the DataRow methods normally
        /// dispose and null these fields themselves, so this matters when rendering stopped
        /// partway, for example after an exception. isDisposing is not consulted, so the finalizer
        /// path does the same work.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_selectPaging1 != null)
            {
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            if (_dataRow1 != null)
            {
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
            if (_dataRow2 != null)
            {
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
        }
        /// <summary>
        /// Runs the cleanup, then suppresses the finalizer because there is nothing left for it to
        /// do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Renders the page for a live request with .ashx links; fill the public request fields
        /// before calling.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>
        /// Renders the page with static file-name links and also returns the file name for this
        /// page in fileName. GetUrl(null,null) runs after Load because it needs _requestkeyword and
        /// _requesttype, which Load sets. With no parameters and extension ".html" the name is
        /// "listalltopic.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName,string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null,null);
            return Result;
        }
        /// <summary>
        /// Builds the whole page into Result, and the order of steps is required. The effective
        /// keyword and type must exist before _Url and __actionUrl are built, and _Url must exist
        /// before Control2 can redirect with a back URL. Control1 must fill application state
        /// before Control2 reads the admin server key and URL. Control3 must apply any action
        /// before SelectPaging1 queries the list.
        /// </summary>
        private void Load()
        {
            // The query string wins over the form, and a multi-value form field becomes one
            // comma-joined string: keyword values "a" and "b" give "a,b". If both sources are
            // null, the field keeps whatever value it already had.
            if (QueryStringkeyword!=null)
                _requestkeyword = QueryStringkeyword;
            else if (Formkeyword!=null)
                _requestkeyword = String.Join(",",Formkeyword);
            if (QueryStringtype!=null)
                _requesttype = QueryStringtype;
            else if (Formtype!=null)
                _requesttype = String.Join(",",Formtype);
            // Example: with order "Title asc", no page, keyword "abc" and no type, _Url is
            // directoryPath + "listalltopic.ashx?selectpaging1order=Title+asc&keyword=abc&", and
            // __actionUrl is the same followed by "_action". With no parameters, __actionUrl is
            // directoryPath + "listalltopic.ashx?_action". No key equals "_action", so the action
            // base leaves out no parameter.
            _Url = GetBaseUrl(null);
            __actionUrl = GetBaseUrl("_action")+"_action";
            StringBuilder result = Result;
            // Clears output left over from an earlier call on this instance.
            if (result.Length > 0)
                result.Remove(0, result.Length);
            // Control1 to Control3 add nothing but line breaks to the page. They set up
            // application, session and action state, and Control2 may redirect.
            Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append("\r\n");
            result.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例贴吧 1.5</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n");
            result.Append("<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n");
            result.Append("<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n");
            result.Append("<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n");
            result.Append("<script src=\"../js/utility.js\"></script>\r\n");
            result.Append("<script src=\"js/main.js\"></script>");
            result.Append("\r\n</head>\r\n<body>\r\n");
            // The account bar reads the session values that Control2 either restored or redirected
            // for.
            Control4(result);
            // Type selector: changing it navigates to ?type=value, which drops keyword, sort and
            // page. The search form posts to "?", so its type and keyword arrive as form values
            // rather than query values.
            result.Append("\r\n<table id=\"header\">\r\n<tr>\r\n<td>\r\n<form name=\"searchtopic\" method=\"post\" action=\"?\">\r\n<select name=\"type\" onchange=\"Go('?type='+this.value)\">\r\n<option value=\"\">全部主题</option>\r\n");
            // Each type writes exactly one option because the two tests are opposites: the
            // selected variant when the query type equals it, the plain one otherwise. For type
            // "2" only option 2 carries selected.
            if (QueryStringtype == "0"){result.Append("<option value=\"0\" selected>推荐主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype != "0"){result.Append("<option value=\"0\">推荐主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype == "1"){result.Append("<option value=\"1\" selected>精品主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype != "1"){result.Append("<option value=\"1\">精品主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype == "2"){result.Append("<option value=\"2\" selected>链接主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype != "2"){result.Append("<option value=\"2\">链接主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype == "3"){result.Append("<option value=\"3\" selected>图片主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype != "3"){result.Append("<option value=\"3\">图片主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype == "4"){result.Append("<option value=\"4\" selected>音频视频主题</option>");}
            result.Append("\r\n");
            if (QueryStringtype != "4"){result.Append("<option value=\"4\">音频视频主题</option>");}
            result.Append("\r\n</select>\r\n<input type=\"text\" name=\"keyword\" value=\"");
            // The keyword is HTML-encoded for the value attribute, so the search box shows the
            // current search.
            result.Append(HtmlEncode1());
            result.Append("\" maxlength=\"40\"/><button type=\"submit\">搜索主题</button>\r\n</form>\r\n</td>\r\n</tr>\r\n");
            // Breadcrumb shown only during a search. Its link keeps the type but drops the
            // keyword, returning to the full list; the type is URL-encoded for the query and then
            // attribute-encoded for the href.
            if (!string.IsNullOrEmpty(_requestkeyword)){
            result.Append("<tr><td><a href=\"?type=");
            result.Append(HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(_requesttype)));
            result.Append("\" target=\"_self\">主题列表</a>");
            result.Append("&gt;&gt;");
            result.Append("搜索结果");
            result.Append("</td></tr>");
            }
            // Admin navigation; this page's own entry carries the focus class.
            result.Append("</table>\r\n<div class=\"tab\">\r\n<div id=\"frs_nav_wrap\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"listalltopic.ashx\" target=\"_self\">贴吧看点</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboard.ashx\" target=\"_self\">审核贴吧创建</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\" target=\"_self\">审核会员申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmanager.ashx\" target=\"_self\">审核吧主申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listboard.ashx\" target=\"_self\">权限设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
            // Only the account whose session id equals 10001 gets the settings entry. The cast
            // relies on Control2 having stored an int id in the session.
            if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001){
            result.Append("\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n");
            result.Append("<li class=\"divide\">|</li>\r\n");
            }
            result.Append("\r\n</ul>\r\n</div>\r\n</div>\r\n\r\n");
            // Writes either the topic grid or a no-results tip.
            SelectPaging1(result);
            result.Append("\r\n\r\n<div id=\"message\">\r\n");
            // A successful action's message is shown in the message div. A failed action's message
            // is handled below through a script dialog instead.
            if (_actionResult && !string.IsNullOrEmpty(_message)){
            result.Append("\r\n提示:");
            result.Append(_message);
            result.Append("\r\n");
            }
            result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
            // A failure message goes into a ShowMessageDialog call inside a JavaScript string,
            // written after the closing html tag.
            if (!_actionResult && !string.IsNullOrEmpty(_message)){
            result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
            result.Append(_message);
            result.Append("\");</script>\r\n");
            }
            result.Append("\r\n");
        }
        /// <summary>
        /// Builds this page's URL with the current sort, page, keyword and type, leaving out the
        /// parameter named by key. It ends in ? or &amp; so the caller can append one more
        /// name=value. Order, keyword and type are URL-encoded, while the page number is written as
        /// given; isFirst decides whether a parameter needs a leading &amp;.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string baseUrl = _directoryPath + "listalltopic.ashx?";
            bool isFirst = true;
            if (key != "selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                isFirst = false;
                baseUrl = baseUrl + "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
            }
            if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
            {
                if (isFirst)
                {
                    isFirst = false;
                    baseUrl = baseUrl + "selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
                else
                    baseUrl = baseUrl + "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
            }
            if (key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
            {
                if (isFirst)
                {
                    isFirst = false;
                    baseUrl = baseUrl + "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                }
                else
                    baseUrl = baseUrl + "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
            }
            if (key != "type" && !string.IsNullOrEmpty(_requesttype))
            {
                if (isFirst)
                {
                    isFirst = false;
                    baseUrl = baseUrl + "type=" + HttpUtility.UrlEncode(_requesttype);
                }
                else
                    baseUrl = baseUrl + "&type=" + HttpUtility.UrlEncode(_requesttype);
            }
            // The & is added only if at least one parameter was written; with none, the URL ends
            // in the bare ?.
            if (!isFirst)
                baseUrl += "&";
            return baseUrl;
        }
        /// <summary>
        /// Returns a link to this page with one parameter replaced by value and the others taken
        /// from the current request. In static mode names and values run together into a file name:
        /// key selectpaging1pageno, value "2", only type "1" set and extension ".html" give
        /// "listalltopicselectpaging1pageno2type1.html". In live mode it returns a relative
        /// "listalltopic.ashx?..." URL with no trailing separator and, unlike GetBaseUrl, no
        /// directory prefix.
        /// </summary>
        private string GetUrl(string key,string value)
        {
            if (_isStaticMode)
            {
                string Url = "listalltopic";
                // When key matches, the new value is used even if it is empty. Otherwise the
                // current value is carried over only when it is non-empty.
                if (key == "selectpaging1order")
                    Url = Url + "selectpaging1order" + HttpUtility.UrlEncode(value);
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
                    Url = Url + "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                if (key == "selectpaging1pageno")
                    Url = Url + "selectpaging1pageno" + value;
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
                    Url = Url + "selectpaging1pageno" + QueryStringselectpaging1pageno;
                if (key == "keyword")
                    Url = Url + "keyword" + HttpUtility.UrlEncode(value);
                else if (!string.IsNullOrEmpty(_requestkeyword))
                    Url = Url + "keyword" + HttpUtility.UrlEncode(_requestkeyword);
                if (key == "type")
                    Url = Url + "type" + HttpUtility.UrlEncode(value);
                else if (!string.IsNullOrEmpty(_requesttype))
                    Url = Url + "type" + HttpUtility.UrlEncode(_requesttype);
                Url += _generateFileExtension;
                return Url;
            }
            else
            {
                string Url = "listalltopic.ashx?";
                bool isFirst = true;
                // Parameters come in the same order as in static mode: sort, page, keyword, type.
                // Example: key selectpaging1order, value "ID desc" and current page "3" give
                // "listalltopic.ashx?selectpaging1order=ID+desc&selectpaging1pageno=3".
                if (key == "selectpaging1order")
                {
                    isFirst = false;
                    Url = Url + "selectpaging1order=" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
                {
                    isFirst = false;
                    Url = Url + "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
                if (key == "selectpaging1pageno")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        Url = Url + "selectpaging1pageno=" + value;
                    }
                    else
                        Url = Url + "&selectpaging1pageno=" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        Url = Url + "selectpaging1pageno=" + QueryStringselectpaging1pageno;
                    }
                    else
                        Url = Url + "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
                if (key == "keyword")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        Url = Url + "keyword=" + HttpUtility.UrlEncode(value);
                    }
                    else
                        Url = Url + "&keyword=" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(_requestkeyword))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        Url = Url + "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                        Url = Url + "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                }
                if (key == "type")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        Url = Url + "type=" + HttpUtility.UrlEncode(value);
                    }
                    else
                        Url = Url + "&type=" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(_requesttype))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        Url = Url + "type=" + HttpUtility.UrlEncode(_requesttype);
                    }
                    else
                        Url = Url + "&type=" + HttpUtility.UrlEncode(_requesttype);
                }
                return Url;
            }
        }
        /// <summary>
        /// Resolves the URLs of the admin, user and advertisement servers and of the site, and
        /// caches them in application state once per application. Everything runs only while
        /// htiebaadminurl is unset, and that key is written last, so if any step throws, the next
        /// request starts over.
        /// </summary>
        private void Control1(StringBuilder result){
            if (CurrentContext.GetApplication("htiebaadminurl")==null)
            {
                // Strips the query and the file name: a request for
                // /tieba/admin/listalltopic.ashx?type=1 leaves the absolute URL of /tieba/admin/
                // on the same host. The result always ends in '/', which the host parsing below
                // relies on.
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                    url = url.Substring(0,url.IndexOf('?'));
                url = url.Substring(0,url.LastIndexOf('/')+1);
                // Reads application.config from the physical application root. The first element
                // of each tag is used, so adminserver, userserver and advertisementserver must
                // each be present with the attributes read below.
                System.Xml.XmlDocument xmlDoc = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+@"application.config");
                // nextclienturl is loaded under the outer check, while the server URL, key and
                // vector load only if that URL is also unset. On the first pass all four entries
                // for a server are filled together.
                if (CurrentContext.GetApplication("adminservernextclienturl")==null)
                {
                    if (CurrentContext.GetApplication("adminserverurl")==null)
                    {
                        // serverurl resolution: an empty value means the parent of this admin
                        // folder (url + "../"). A leading '/' means a path on this request's
                        // scheme and host, so "/account/" becomes that host's /account/. A value
                        // without "://" is relative to the parent folder; anything else is used as
                        // given.
                        string serverURL = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverURL=="")
                            serverURL = url + "../";
                        else if (serverURL[0] == '/')
                        {
                            // host is everything after "://", so cutting at its first '/' leaves
                            // the host and port. That '/' always exists because url ends with one.
                            string host = url.Substring(url.IndexOf("://") + 3);
                            serverURL = url.Substring(0,url.IndexOf("://") + 3) + host.Substring(0,host.IndexOf('/')) + serverURL;
                        }
                        else if (serverURL.IndexOf("://") < 0)
                            serverURL = url + "../" + serverURL;
                        HttpContext.Current.Application["adminserverurl"] = serverURL;
                        // Control2 passes this key and vector to Security.AESDecrypt and
                        // AESEncrypt for the admin login cookie.
                        HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userservernextclienturl")==null)
                {
                    if (CurrentContext.GetApplication("userserverurl")==null)
                    {
                        // The user server URL is resolved by the same rules as the admin server
                        // URL.
                        string serverURL = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverURL=="")
                            serverURL = url + "../";
                        else if (serverURL[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            serverURL = url.Substring(0,url.IndexOf("://") + 3) + host.Substring(0,host.IndexOf('/')) + serverURL;
                        }
                        else if (serverURL.IndexOf("://") < 0)
                            serverURL = url + "../" + serverURL;
                        HttpContext.Current.Application["userserverurl"] = serverURL;
                        HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("advertisementserverurl")==null)
                {
                    // The advertisement server URL uses the same rules and feeds the advertisement
                    // dialog in Control4.
                    string serverURL = xmlDoc.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (serverURL=="")
                        serverURL = url + "../";
                    else if (serverURL[0] == '/')
                    {
                        string host = url.Substring(url.IndexOf("://") + 3);
                        serverURL = url.Substring(0,url.IndexOf("://") + 3) + host.Substring(0,host.IndexOf('/')) + serverURL;
                    }
                    else if (serverURL.IndexOf("://") < 0)
                        serverURL = url + "../" + serverURL;
                    HttpContext.Current.Application["advertisementserverurl"] = serverURL;
                }
                // The site root defaults to the parent of the admin folder unless already set.
                if (CurrentContext.GetApplication("htiebaurl")==null)
                    HttpContext.Current.Application["htiebaurl"] = url + "../";
                // Written last, so its presence means every entry above has been set.
                HttpContext.Current.Application["htiebaadminurl"] = url;
            }
        }
        /// <summary>
        /// Ensures the session holds an admin account before the page renders. With no session id
        /// it tries to restore one from the adminserveraccount cookie by asking the admin server to
        /// re-login. If the cookie is absent, the server replies with an empty string, or any step
        /// throws, the browser goes to the admin server's login page with a backurl pointing at
        /// this page and its current parameters.
        /// </summary>
        private void Control2(StringBuilder result){
            if (CurrentContext.GetSession("adminserveraccountid")==null)
            {
                if (CurrentContext.GetCookie("adminserveraccount","data")!=null)
                {
                    try
                    {
                        // The decrypted cookie value is comma-separated, with the account name as
                        // its first non-empty part. It is re-encrypted with the current time
                        // appended and sent to login.ashx with _action=relogin.
                        string account = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
                        string data = Security.AESEncrypt(account + "," + System.DateTime.Now,CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
                        string requestString = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+data,10000,Encoding.UTF8);
                        // A non-empty reply starts with the account id, before its first comma.
                        // That id and the name from the cookie become the session values the rest
                        // of the page reads; a non-numeric id makes int.Parse throw, which lands
                        // in the catch below.
                        if (requestString != "")
                        {
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(requestString.Split(',')[0]);
                            HttpContext.Current.Session["adminserveraccountname"] = account.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // Replaces the stored cookie with an empty one of the same name and
                            // application path, so the old encrypted value is no longer sent back.
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            cookie.Path = HttpContext.Current.Request.ApplicationPath;
                            cookie.Expires = System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            // Example: _Url "dir/listalltopic.ashx?type=1&" trims to
                            // "dir/listalltopic.ashx?type=1", and a bare "dir/listalltopic.ashx?"
                            // trims to "dir/listalltopic.ashx". The result is appended to
                            // htiebaadminurl to form an absolute back URL.
                            string backurl = _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backurl));
                        }
                    }
                    catch
                    {
                        // Any exception in the relogin path, such as a cookie that will not
                        // decrypt or a failed request, is handled like an empty reply: the cookie
                        // is cleared and the user is sent to log in.
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Path = HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string backurl = _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backurl));
                    }
                }
                else
                {
                    // No session and no cookie means a direct redirect to login.
                    string backurl = _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backurl));
                }
            }
        }
        /// <summary>
        /// Runs the moderation action named by _action against the topic in _id and keeps the
        /// result and message for Load to display. Each BLL call reports through ref _message. An
        /// unlisted action leaves _actionResult false and _message unset, so no message appears and
        /// the topics are listed as usual.
        /// </summary>
        private void Control3(StringBuilder result){
            result.Append("\r\n");
            if (QueryString_action!=null)
                switch (QueryString_action)
                {
                    case "recommendtopic":
                        _actionResult = LordaTor.TieBa.BLL.Action.RecommendTopic(ref _message,int.Parse(QueryString_id));
                        break;
                    case "cancelrecommendtopic":
                        _actionResult = LordaTor.TieBa.BLL.Action.CancelRecommendTopic(ref _message,int.Parse(QueryString_id));
                        break;
                    case "elitetopic":
                        _actionResult = LordaTor.TieBa.BLL.Action.EliteTopic(ref _message,int.Parse(QueryString_id));
                        break;
                    case "cancelelitetopic":
                        _actionResult = LordaTor.TieBa.BLL.Action.CancelEliteTopic(ref _message,int.Parse(QueryString_id));
                        break;
                    case "settopicboardtopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.SetTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "canceltopicboardtopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.CancelTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "inctopicboardtopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.IncTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "dectopicboardtopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.DecTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "settopictopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.SetTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "canceltopictopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.CancelTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "inctopictopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.IncTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "dectopictopnumber":
                        _actionResult = LordaTor.TieBa.BLL.Action.DecTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        break;
                    case "opentopic":
                        _actionResult = LordaTor.TieBa.BLL.Action.OpenTopic(ref _message,int.Parse(QueryString_id));
                        break;
                    case "closetopic":
                        _actionResult = LordaTor.TieBa.BLL.Action.CloseTopic(ref _message,int.Parse(QueryString_id));
                        break;
                    // These three actions also accept several ids from the posted id checkboxes
                    // when _id is absent. The list form and its toolbar button post to
                    // _action=deletetopic this way.
                    case "passtopic":
                        if (QueryString_id!=null)
                            _actionResult = LordaTor.TieBa.BLL.Action.PassTopic(ref _message,int.Parse(QueryString_id));
                        else
                            _actionResult = LordaTor.TieBa.BLL.Action.PassTopic(ref _message,Convert.ToInt(Formid));
                        break;
                    case "unpasstopic":
                        if (QueryString_id!=null)
                            _actionResult = LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,int.Parse(QueryString_id));
                        else
                            _actionResult = LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,Convert.ToInt(Formid));
                        break;
                    case "deletetopic":
                        if (QueryString_id!=null)
                            _actionResult = LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,int.Parse(QueryString_id));
                        else
                            _actionResult = LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,Convert.ToInt(Formid));
                        break;
                }
        }
        /// <summary>
        /// Writes the account bar: the session account name; dialogs for advertisement,
        /// administrator and user management, opened through ShowUrlDialog at the server URLs
        /// Control1 cached; and password-change and logout links on the admin server that carry
        /// this page as backurl.
        /// </summary>
        private void Control4(StringBuilder result){
            result.Append("<div id=\"accountbar\">\r\n<b>");
            result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
            result.Append("</b>|");
            result.Append("<a href=\"../index.ashx\" target=\"_blank\">贴吧首页</a>");
            result.Append("|");
            result.Append("<a href=\"#\" onclick=\"ShowUrlDialog('广告','");
            result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
            result.Append("admin/listadvertisement.ashx');\">广告</a>");
            // Administrator management appears only for session id 10001, the same test that gates
            // the settings entry.
            if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001){
            result.Append("|");
            result.Append("<a href=\"#\" onclick=\"ShowUrlDialog('管理员','");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append("admin/listaccount.ashx');\">管理员</a>");
            }
            result.Append("|");
            result.Append("<a href=\"#\" onclick=\"ShowUrlDialog('用户','");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("admin/listaccount.ashx');\">用户</a>");
            result.Append("|");
            result.Append("<a href=\"");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append("updateaccountpassword.ashx?backurl=");
            result.Append(UrlEncode1());
            result.Append("\" target=\"_top\">修改密码</a>");
            result.Append("|");
            result.Append("<a href=\"");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append("login.ashx?_action=exit&backurl=");
            result.Append(UrlEncode2());
            result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=\"http://www.vendor.example\" target=\"_blank\">示例软件</a>\r\n</div>");
        }
        /// <summary>
        /// Absolute URL of this page with its current parameters, URL-encoded for use as a backurl
        /// query value. UrlEncode2 builds the same string for the logout link.
        /// </summary>
        private string UrlEncode1(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
            strBld.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
            return HttpUtility.UrlEncode(strBld.ToString());
        }
        private string UrlEncode2(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
            strBld.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
            return HttpUtility.UrlEncode(strBld.ToString());
        }
        /// <summary>
        /// Current keyword HTML-encoded for the search box; a null keyword gives an empty string
        /// because StringBuilder.Append ignores null.
        /// </summary>
        private string HtmlEncode1(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(strBld.ToString());
        }
        /// <summary>
        /// Writes the topic grid when BeginSelectPaging1 yields a page of results, and a tip naming
        /// the search and type when it does not. The grid sits in a form that posts to
        /// _action=deletetopic, so checked id boxes reach Control3 as Formid.
        /// </summary>
        private void SelectPaging1(StringBuilder result)
        {
            if (BeginSelectPaging1())
            {
                result.Append("\r\n");
                result.Append("<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\" action=\"");
                result.Append(__actionUrl);
                result.Append("=deletetopic\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n");
                result.Append("<th width=\"40\">");
                // Each sortable header has three exclusive cases. Sorted ascending shows ▲ and
                // links to descending; sorted descending shows ▼ and links to the bare column
                // name, which BeginSelectPaging1 reads as ascending; any other column links to
                // "Column asc". With order "HitCount desc" the click column shows ▼ and its link
                // sets "HitCount".
                if (_selectPaging1OrderColumnName == "hitcount" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","HitCount desc"));
                    result.Append("\">点击▲</a>");
                }
                if (_selectPaging1OrderColumnName == "hitcount" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","HitCount"));
                    result.Append("\">点击▼</a>");
                }
                if (_selectPaging1OrderColumnName != "hitcount")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","HitCount asc"));
                    result.Append("\">点击</a>");
                }
                result.Append("</th>\r\n");
                result.Append("<th width=\"40\">");
                // Reply count header, same three cases.
                if (_selectPaging1OrderColumnName == "replycount" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","ReplyCount desc"));
                    result.Append("\">回复▲</a>");
                }
                if (_selectPaging1OrderColumnName == "replycount" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","ReplyCount"));
                    result.Append("\">回复▼</a>");
                }
                if (_selectPaging1OrderColumnName != "replycount")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","ReplyCount asc"));
                    result.Append("\">回复</a>");
                }
                result.Append("</th>\r\n");
                result.Append("<th><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/>");
                // The title header also holds the select-all checkbox, which toggles every
                // checkbox named id for bulk delete.
                if (_selectPaging1OrderColumnName == "title" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","Title desc"));
                    result.Append("\">主题▲</a>");
                }
                if (_selectPaging1OrderColumnName == "title" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","Title"));
                    result.Append("\">主题▼</a>");
                }
                if (_selectPaging1OrderColumnName != "title")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","Title asc"));
                    result.Append("\">主题</a>");
                }
                result.Append("</th>\r\n");
                result.Append("<th width=\"100\">");
                if (_selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","BoardID desc"));
                    result.Append("\">贴吧▲</a>");
                }
                if (_selectPaging1OrderColumnName == "boardid" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","BoardID"));
                    result.Append("\">贴吧▼</a>");
                }
                if (_selectPaging1OrderColumnName != "boardid")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","BoardID asc"));
                    result.Append("\">贴吧</a>");
                }
                result.Append("</th>\r\n");
                result.Append("<th width=\"80\">");
                if (_selectPaging1OrderColumnName == "author" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","Author desc"));
                    result.Append("\">作者▲</a>");
                }
                if (_selectPaging1OrderColumnName == "author" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","Author"));
                    result.Append("\">作者▼</a>");
                }
                if (_selectPaging1OrderColumnName != "author")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","Author asc"));
                    result.Append("\">作者</a>");
                }
                result.Append("</th>\r\n");
                result.Append("<th width=\"70\">");
                // The posting-time header sorts by ID, not by a date column.
                if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","ID desc"));
                    result.Append("\">发表时间▲</a>");
                }
                if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","ID"));
                    result.Append("\">发表时间▼</a>");
                }
                if (_selectPaging1OrderColumnName != "id")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","ID asc"));
                    result.Append("\">发表时间</a>");
                }
                result.Append("</th>\r\n");
                result.Append("<th width=\"40\">");
                if (_selectPaging1OrderColumnName == "isopened" && _selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","IsOpened desc"));
                    result.Append("\">开放▲</a>");
                }
                if (_selectPaging1OrderColumnName == "isopened" && !_selectPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","IsOpened"));
                    result.Append("\">开放▼</a>");
                }
                if (_selectPaging1OrderColumnName != "isopened")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1order","IsOpened asc"));
                    result.Append("\">开放</a>");
                }
                result.Append("</th>\r\n");
                // Ordering, cancel, delete and site columns have no sort link.
                result.Append("<th width=\"100\">调节顺序</th>\r\n<th width=\"60\">取消看点</th>\r\n<th width=\"25\">删除</th>\r\n<th width=\"25\">访问</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                // Writes two rows per pass so the second gets the thread_alt class: the index
                // advances inside the body and again in the for step. With 3 rows, pass one writes
                // row 0 plain and row 1 alternate. Pass two writes row 2 plain, moves the index to
                // 3, skips the alternate and ends.
                for (_selectPaging1Rows1RowIndex = 0; _selectPaging1Rows1RowIndex < _selectPaging1.Value.Rows.Count; _selectPaging1Rows1RowIndex++)
                {
                    result.Append("\r\n");
                    SelectPaging1Rows1Row1(result);
                    _selectPaging1Rows1RowIndex++;
                    result.Append("\r\n");
                    if (_selectPaging1Rows1RowIndex < _selectPaging1.Value.Rows.Count)
                        SelectPaging1Rows1Row2(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n<div class=\"footer\">\r\n共有主题数<span class=\"red\">");
                // RowsCount is the total of matching topics across all pages, not this page's
                // count.
                result.Append(_selectPaging1.RowsCount.ToString());
                result.Append("</span>个");
                result.Append("\r\n");
                SelectPaging1PagingNo1(result);
                result.Append("\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
                result.Append(__actionUrl);
                result.Append("=deletetopic';FormActionConfirm('删除');\">删除选中的主题</button>\r\n</div>\r\n</div>\r\n</div>\r\n");
                result.Append("\r\n");
                // Released here once rendered; setting it to null keeps Dispose from releasing it
                // again.
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            else
            {
                result.Append("\r\n");
                result.Append("<p class=\"tip\">\r\n");
                // The tip is composed in pieces: "none yet" with no keyword, or "nothing found
                // for" plus the encoded keyword; then a type word chosen from the query type; then
                // the fixed ending.
                if (string.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("暂时还没有");
                }
                if (!string.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("没有找到“");
                    result.Append(HtmlEncode10());
                    result.Append("”相关的");
                }
                if (QueryStringtype=="0")
                {
                    result.Append("推荐");
                }
                if (QueryStringtype=="1")
                {
                    result.Append("精品");
                }
                if (QueryStringtype=="2")
                {
                    result.Append("链接");
                }
                if (QueryStringtype=="3")
                {
                    result.Append("图片");
                }
                if (QueryStringtype=="4")
                {
                    result.Append("音频视频");
                }
                result.Append("看点主题\r\n</p>\r\n");
            }
        }
        /// <summary>
        /// Builds and runs the paged query on Topic: the filter from GetWhere, a validated sort and
        /// a page size of 10. The row count is taken first so the paging SQL and the DataPaging
        /// object know the total. Returns false when connection.SelectPaging returns null, which
        /// sends SelectPaging1 to its empty-list tip.
        /// </summary>
        private bool BeginSelectPaging1()
        {
            LordaTor.DBUtility.Connection connection = _connectionhailitieba;
            string table = "Topic";
            string fields = "HitCount,ReplyCount,Title,BoardID,Author,ID,IsOpened,topnumber,userid,createdate";
            string where = GetWhere();
            // The default sort is TopNumber ascending, which is why the move-up link decrements a
            // topic's TopNumber.
            _selectPaging1Order = "TopNumber asc";
            if (QueryStringselectpaging1order!=null)
            {
                _selectPaging1Order = QueryStringselectpaging1order;
                // The requested order is URL-decoded and must be one word of letters, optionally
                // followed by a space and lowercase asc or desc; otherwise the default is
                // restored. "Title desc" passes, while "Title DESC" and "Title,ID" fall back. An
                // empty string is let through and leaves no header marked.
                _selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
                if (!string.IsNullOrEmpty(_selectPaging1Order) && !System.Text.RegularExpressions.Regex.IsMatch(_selectPaging1Order, @"^[A-Za-z]+( (asc|desc))?$"))
                    _selectPaging1Order = "TopNumber asc";
            }
            if (!string.IsNullOrEmpty(_selectPaging1Order))
            {
                // The column name is the first word, lowercased for the header comparisons, and
                // the direction is ascending unless the second word is desc. "ReplyCount desc"
                // gives replycount and false.
                string[] orders = _selectPaging1Order.Split(new char[]{','},StringSplitOptions.None)[0].Split(new char[]{' '},StringSplitOptions.None);
                _selectPaging1OrderColumnName = orders[0].ToLower();
                _selectPaging1OrderIsAsc = (orders.Length == 1 || orders[1] == "asc");
            }
            // The order is converted for the connection's database type only after the column and
            // direction have been read from it.
            _selectPaging1Order = LordaTor.DBUtility.SqlString.FormatOrder(connection.Type,_selectPaging1Order);
            bool distinct = false;
            int pageSize = 10;
            int pageNo = 1;
            if (QueryStringselectpaging1pageno!=null)
                pageNo = int.Parse(QueryStringselectpaging1pageno);
            string countCommand = LordaTor.DBUtility.SqlString.SelectValue(connection.Type,table,"count(ID)",where,"","");
            // The count uses the same filter, so page numbers and the footer total match the
            // listed rows.
            int rowsCount = connection.SelectInt(countCommand);
            // A negative page number picks a random page. pageCount is the row count divided by
            // 10, rounded up: 23 rows give 3 pages, and Random.Next is called with 1 and 4. With
            // one page or none, page 1 is used.
            if (pageNo < 0)
            {
                int pageCount = rowsCount / pageSize;
                if (rowsCount % pageSize > 0)
                    pageCount++;
                if (pageCount > 1)
                    pageNo = Random.Next(1, pageCount + 1);
                else
                    pageNo = 1;
            }
            string keyColumnName = "ID";
            string sqlStr = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type,table,fields,where,_selectPaging1Order,distinct,pageSize,pageNo,rowsCount,keyColumnName);
            _selectPaging1 = connection.SelectPaging(sqlStr,rowsCount,pageNo,pageSize);
            return _selectPaging1!=null;
        }
        /// <summary>
        /// Writes one plain table row for the topic at _selectPaging1Rows1RowIndex.
        /// SelectPaging1Rows1Row2 writes the same cells with the thread_alt class, so any change to
        /// the cells must be made in both.
        /// </summary>
        private void SelectPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            result.Append("<tr>\r\n");
            result.Append("<td>");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["HitCount"].ToString());
            result.Append("</td>\r\n");
            result.Append("<td>");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n");
            // The checkbox value is the topic id, posted as id for bulk delete. The title link
            // calls ListReply with the id and the script-encoded title.
            result.Append("<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\"/><a href=\"#\" target=\"_self\" onclick=\"ListReply(");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");
            result.Append(HtmlEncode2());
            result.Append("');return false;\">");
            result.Append(HtmlEncode3());
            result.Append("</a></td>\r\n");
            result.Append("<td>");
            DataRow1(result);
            result.Append("</td>\r\n");
            result.Append("<td>\r\n");
            // Author cell: UserID 0 prints the name as plain text, and a positive id links it to
            // that user's page; a negative id leaves the cell blank. The name is HTML-encoded in
            // both cases.
            if (System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"])==0)
            {
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
            }
            result.Append("\r\n");
            if (System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"])>0)
            {
                result.Append("<a href=\"../user.ashx?id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n");
            result.Append("<td>\r\n");
            // The date is shown by age, with the newest case checked first: created today shows
            // hour and minute, earlier this year shows month and day, and older shows year, month
            // and day. The flag makes the first match win, which matters because a date from today
            // also passes the year-start test.
            _choose1IsBreak = false;
            result.Append("\r\n");
            if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
            {
                _choose1IsBreak = true;
                _dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat1 !=null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
            {
                _choose1IsBreak = true;
                _dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat2 !=null)
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose1IsBreak)
            {
                _dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat3 !=null)
                {
                    result.Append(_dateFormat3.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</td>\r\n");
            // Open topics show √ with a link to closetopic and closed ones show × with a link to
            // opentopic, so the link always toggles the state.
            if (Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closetopic&_id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            if (!Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=opentopic&_id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            result.Append("<td>");
            // Move up uses dectopictopnumber and move down uses inctopictopnumber, because a
            // smaller TopNumber comes first in the default sort.
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"].ToString());
            result.Append("&nbsp;<a href=\"");
            result.Append(__actionUrl);
            result.Append("=dectopictopnumber&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">上移</a>/<a href=\"");
            result.Append(__actionUrl);
            result.Append("=inctopictopnumber&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">下移</a></td>\r\n");
            result.Append("<td><a href=\"");
            result.Append(__actionUrl);
            result.Append("=canceltopictopnumber&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">取消</a></td>\r\n");
            // A single delete asks for confirmation through UrlActionConfirm before requesting
            // deletetopic with _id.
            result.Append("<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");
            result.Append(__actionUrl);
            result.Append("=deletetopic&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">删除</a></td>\r\n");
            result.Append("<td><a href=\"../listreply.ashx?topicid=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">网站</a></td>\r\n");
            result.Append("</tr>\r\n");
        }
        /// <summary>
        /// Title for the ListReply argument: JavaScript-string-encoded to escape quotes and
        /// backslashes for the script string, then HTML-encoded because it sits in an onclick
        /// attribute.
        /// </summary>
        private string HtmlEncode2(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(strBld.ToString()));
        }
        /// <summary>
        /// Title as visible link text, HTML-encoded only.
        /// </summary>
        private string HtmlEncode3(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(strBld.ToString());
        }
        /// <summary>
        /// Looks up the topic's board by BoardID through BLL.Utility.GetBoard and writes a
        /// ListTopic link with its id and name; if no board row comes back, the cell stays empty.
        /// The row's table is disposed right after use and the field set to null, so Dispose does
        /// not touch it again.
        /// </summary>
        private void DataRow1(StringBuilder result){
            _dataRow1 = LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
            if (_dataRow1!=null)
            {
                result.Append("<a href=\"#\" onclick=\"ListTopic(");
                result.Append(_dataRow1["ID"].ToString());
                result.Append(",'");
                result.Append(HtmlEncode4());
                result.Append("');return false;\">");
                result.Append(HtmlEncode5());
                result.Append("</a>");
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }
        /// <summary>
        /// Board name for the ListTopic argument, encoded in the same two steps as the topic title.
        /// </summary>
        private string HtmlEncode4(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_dataRow1["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(strBld.ToString()));
        }
        /// <summary>
        /// Board name as visible link text.
        /// </summary>
        private string HtmlEncode5(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_dataRow1["BoardName"].ToString());
            return HttpUtility.HtmlEncode(strBld.ToString());
        }
        /// <summary>
        /// Alternate-row twin of SelectPaging1Rows1Row1, with its own flag, date fields, board row
        /// and encode helpers; in the output only the tr class differs.
        /// </summary>
        private void SelectPaging1Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n");
            result.Append("<tr class=\"thread_alt\">\r\n");
            result.Append("<td>");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["HitCount"].ToString());
            result.Append("</td>\r\n");
            result.Append("<td>");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n");
            result.Append("<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\"/><a href=\"#\" target=\"_self\" onclick=\"ListReply(");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");
            result.Append(HtmlEncode6());
            result.Append("');return false;\">");
            result.Append(HtmlEncode7());
            result.Append("</a></td>\r\n");
            result.Append("<td>");
            DataRow2(result);
            result.Append("</td>\r\n");
            result.Append("<td>\r\n");
            if (System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"])==0)
            {
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
            }
            result.Append("\r\n");
            if (System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"])>0)
            {
                result.Append("<a href=\"../user.ashx?id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append("</a>");
            }
            result.Append("\r\n</td>\r\n");
            result.Append("<td>\r\n");
            // Same today, this year or older choice as the plain row, tracked by _choose2IsBreak.
            _choose2IsBreak = false;
            result.Append("\r\n");
            if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
            {
                _choose2IsBreak = true;
                _dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat4 !=null)
                {
                    result.Append(_dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
            {
                _choose2IsBreak = true;
                _dateFormat5 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat5 !=null)
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat5.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!_choose2IsBreak)
            {
                _dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat6 !=null)
                {
                    result.Append(_dateFormat6.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</td>\r\n");
            if (Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closetopic&_id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            if (!Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=opentopic&_id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            result.Append("<td>");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"].ToString());
            result.Append("&nbsp;<a href=\"");
            result.Append(__actionUrl);
            result.Append("=dectopictopnumber&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">上移</a>/<a href=\"");
            result.Append(__actionUrl);
            result.Append("=inctopictopnumber&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">下移</a></td>\r\n");
            result.Append("<td><a href=\"");
            result.Append(__actionUrl);
            result.Append("=canceltopictopnumber&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\">取消</a></td>\r\n");
            result.Append("<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");
            result.Append(__actionUrl);
            result.Append("=deletetopic&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">删除</a></td>\r\n");
            result.Append("<td><a href=\"../listreply.ashx?topicid=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">网站</a></td>\r\n");
            result.Append("</tr>\r\n");
        }
        private string HtmlEncode6(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(strBld.ToString()));
        }
        private string HtmlEncode7(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
            return HttpUtility.HtmlEncode(strBld.ToString());
        }
        /// <summary>
        /// Same board lookup as DataRow1, but through _dataRow2 for the alternate row.
        /// </summary>
        private void DataRow2(StringBuilder result){
            _dataRow2 = LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
            if (_dataRow2!=null)
            {
                result.Append("<a href=\"#\" onclick=\"ListTopic(");
                result.Append(_dataRow2["ID"].ToString());
                result.Append(",'");
                result.Append(HtmlEncode8());
                result.Append("');return false;\">");
                result.Append(HtmlEncode9());
                result.Append("</a>");
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
        }
        private string HtmlEncode8(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_dataRow2["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(strBld.ToString()));
        }
        private string HtmlEncode9(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_dataRow2["BoardName"].ToString());
            return HttpUtility.HtmlEncode(strBld.ToString());
        }
        /// <summary>
        /// Picks a window of at most 10 page numbers around the current page, then writes the pager
        /// only when there is more than one page. With more than 10 pages, a current page of 5 or
        /// less shows 1 to 10. Otherwise the window starts 4 before the current page, so page 8 of
        /// 20 shows 4 to 13; if that would reach the end, it shows the last 10, so page 17 of 20
        /// shows 11 to 20.
        /// </summary>
        private void SelectPaging1PagingNo1(StringBuilder result)
        {
            if (_selectPaging1.PageCount > 10)
            {
                if (_selectPaging1.PageNo > 5)
                {
                    if (_selectPaging1.PageNo + 5 < _selectPaging1.PageCount)
                    {
                        _selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 4;
                        _selectPaging1PagingNo1EndNo = _selectPaging1PagingNo1BeginNo + 9;
                    }
                    else
                    {
                        _selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
                        _selectPaging1PagingNo1BeginNo = _selectPaging1PagingNo1EndNo - 9;
                    }
                }
                else
                {
                    _selectPaging1PagingNo1BeginNo = 1;
                    _selectPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                _selectPaging1PagingNo1BeginNo = 1;
                _selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
            }
            if (_selectPaging1.PageCount > 1)
            {
                result.Append("\r\n");
                result.Append("<div class=\"pager\">\r\n");
                // First and previous links appear only off page one and only with more than 10
                // pages; with 10 or fewer, every page number is already listed.
                if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno","1"));
                    result.Append("\">首页</a>");
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                // Numbers before the current page link back, the current page is a plain span, and
                // numbers after it link forward up to the end of the window.
                for (_selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo; _selectPaging1PagingNo1PL1No < _selectPaging1.PageNo; _selectPaging1PagingNo1PL1No++)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(_selectPaging1PagingNo1PL1No.ToString());
                    result.Append("</a>");
                }
                result.Append("<span class=\"current\">");
                result.Append(_selectPaging1.PageNo.ToString());
                result.Append("</span>");
                for (_selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1; _selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo; _selectPaging1PagingNo1PR1No++)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(_selectPaging1PagingNo1PR1No.ToString());
                    result.Append("</a>");
                }
                result.Append("\r\n");
                // Next and last links mirror first and previous: they appear only when not on the
                // last page and with more than 10 pages.
                if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a>");
                    result.Append("<a href=\"");
                    result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
        /// <summary>
        /// Keyword HTML-encoded for the no-results tip; it produces the same text as HtmlEncode1.
        /// </summary>
        private string HtmlEncode10(){
            StringBuilder strBld = new StringBuilder();
            strBld.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(strBld.ToString());
        }
        /// <summary>
        /// Builds the SQL filter text: passed topics with TopNumber at most 2000000000, plus one
        /// flag column for type "0" to "4", plus a title substring match for a non-blank keyword.
        /// Boolean literals come from FieldValue.Bool for the hailitieba database type. Type "1"
        /// with keyword " foo " gives the base filter, "and IsElite=" with the true literal, and
        /// "and Title like" with the string literal of %foo%.
        /// </summary>
        private string GetWhere(){
            LordaTor.DBUtility.ConnectionType connectionType = LordaTor.DBUtility.ConnectionPool.GetConnectionType("hailitieba");
            string where = "TopNumber<=2000000000 and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(connectionType,true);
            // Uses the effective type, so a type posted by the search form also filters. Any other
            // value, including an empty one, adds no flag condition.
            if (_requesttype == "0")
                where = where + " and IsRecommended=" + LordaTor.DBUtility.FieldValue.Bool(connectionType,true);
            else if (_requesttype == "1")
                where = where + " and IsElite=" + LordaTor.DBUtility.FieldValue.Bool(connectionType,true);
            else if (_requesttype == "2")
                where = where + " and ContainLinkUrl=" + LordaTor.DBUtility.FieldValue.Bool(connectionType,true);
            else if (_requesttype == "3")
                where = where + " and ContainImageUrl=" + LordaTor.DBUtility.FieldValue.Bool(connectionType,true);
            else if (_requesttype == "4")
                where = where + " and ContainMediaUrl=" + LordaTor.DBUtility.FieldValue.Bool(connectionType,true);
            if (!string.IsNullOrEmpty(_requestkeyword))
            {
                // The keyword is trimmed first, so one made only of spaces adds no condition.
                // FieldValue.Format is applied before the % wildcards are added, then
                // FieldValue.String wraps the whole pattern for the database type.
                string keyword = _requestkeyword.Trim();
                if (keyword != "")
                    where = where + " and Title like " + LordaTor.DBUtility.FieldValue.String(connectionType,("%" + LordaTor.DBUtility.FieldValue.Format(connectionType,keyword) + "%"));
            }
            return where;
        }
    }
}
