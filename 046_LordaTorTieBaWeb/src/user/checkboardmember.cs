/*
 * Renders a moderator control-panel page that lists pending board membership applications for the
 * boards the signed-in user may manage, lets the user approve or reject them, and shows one
 * application's text. The caller fills the public QueryString* and Formid fields, then calls
 * GenerateActivePage or GenerateStaticPage; both clear Result and run Load, which calls its steps
 * in a fixed order. Control1 caches server URLs in application state, Control2 makes sure a
 * session account exists and stores the manageable board ids in the session, and Control3 performs
 * any requested action. DataRow1, Control4, SelectPaging1 and SelectRow1 then append markup.
 * Control3, BeginSelectPaging1 and BeginSelectRow1 all read the session key
 * "enablemanageboardids", which Control2 writes.
 */
using LordaTor;
using LordaTor.TieBa.BLL;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using System;
using System.Text;
using System.Web.SessionState;
using System.Web;
using System.Xml;
using System.Data;

namespace LordaTor.TieBa.Web.user
{
    /// <summary>
    /// Each instance holds per-render state in fields (URLs, the current row index, the paging
    /// object and lookup rows), so one instance should render one request at a time; Dispose
    /// releases any data still held if a render stopped partway.
    /// </summary>
    public class checkboardmember : IDisposable
    {
        #region 变量
        /// <summary>
        /// Output buffer shared by every rendering step. Load empties it at the start, and the same
        /// StringBuilder instance is returned to the caller each time, so the caller must copy or
        /// write it out before the next render.
        /// </summary>
        public StringBuilder Result = new StringBuilder(14439);
        /// <summary>
        /// Selects the branch in Control3: deleteboardmember, passboardmember or unpassboardmember.
        /// Any other value, or null, performs no action.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// Board id kept in every generated URL, and parsed with int.Parse by the deleteboardmember
        /// action for its permission check.
        /// </summary>
        public string QueryStringboardid;
        /// <summary>
        /// Parsed only by the deleteboardmember action, as the member to remove.
        /// </summary>
        public string QueryString_userid;
        /// <summary>
        /// Single application id for pass or unpass. When it is null, those actions use the posted
        /// Formid values instead.
        /// </summary>
        public string QueryString_id;
        /// <summary>
        /// Raw sort request such as "UserID desc". BeginSelectPaging1 validates it, and GetBaseUrl
        /// and GetUrl copy it into links.
        /// </summary>
        public string QueryStringselectpaging1order;
        /// <summary>
        /// Requested page number, parsed with int.Parse. A negative value makes BeginSelectPaging1
        /// pick a page by Random.Next.
        /// </summary>
        public string QueryStringselectpaging1pageno;
        /// <summary>
        /// Id of the application whose content SelectRow1 shows. The matching list row also gets a
        /// green arrow marker.
        /// </summary>
        public string QueryStringid;
        /// <summary>
        /// Checked application ids posted from the list form's "id" checkboxes. Convert.ToInt turns
        /// them into integers for the batch pass and unpass actions.
        /// </summary>
        public string[] Formid;
        #endregion
        #region 构造函数
        /// <summary>
        /// Only stores its inputs and takes a pooled connection named "hailitieba". No page work
        /// happens until Load runs through one of the Generate methods.
        /// </summary>
        public checkboardmember(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
            _connectionhailitieba = ConnectionPool.GetConnection("hailitieba");
        }
        /// <summary>
        /// Dispose(bool) ignores its flag, so finalization releases the same data tables and paging
        /// object as an explicit Dispose.
        /// </summary>
        ~checkboardmember()
        {
            Dispose(false);
        }
        #endregion
        #region 释放资源方法
        /// <summary>
        /// A full render already disposes and nulls these fields as soon as each block is written.
        /// They are still set here only when rendering ended early, for example by an exception or
        /// a redirect. Nulling each one makes a second call do nothing, and the pooled connection
        /// is not touched.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_selectPaging1 != null)
            {
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            if (_dataRow2 != null)
            {
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
            if (_dataRow3 != null)
            {
                _dataRow3.Table.Dispose();
                _dataRow3 = null;
            }
            if (_selectRow1 != null)
            {
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
        }
        /// <summary>
        /// Suppresses finalization because everything the finalizer would release has just been
        /// released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region 公共方法
        /// <summary>
        /// Clearing the static flag makes GetUrl produce "checkboardmember.ashx?..." query links
        /// rather than file names.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }
        /// <summary>
        /// In static mode GetUrl joins parameter names and values with no separators. fileName is
        /// computed after Load from the current parameters, for example boardid "3", page "2" and
        /// extension ".html" give "checkboardmemberboardid3selectpaging1pageno2.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }
        #endregion
        #region 私有字段
        //物理虚拟目录
        private string _physicalApplicationPath;
        //虚拟目录路径
        private string _directoryPath;
        //是否静态模式状态
        private bool _isStaticMode;
        //指定静态文件的扩展名
        private string _generateFileExtension;
        //分页等相关链接末尾需要添加的url参数(和?结尾的baseUrl拼接在一起使用)
        private string _idUrl;
        /// <summary>
        /// Base URL ending in "_action", so markup can append "=passboardmember" or
        /// "=unpassboardmember" to form a complete action link.
        /// </summary>
        private string __actionUrl;
        //Action脚本地址
        private string _Url;
        //数据库对象cache.hailitieba
        private Connection _connectionhailitieba;
        //DataRow1
        private DataRow _dataRow1;
        //spSelectPaging1
        private DataPaging _selectPaging1;
        //spSelectPaging1的Order信息
        private string _selectPaging1Order;
        //spSelectPaging1中用于排序的字段名
        private string _selectPaging1OrderColumnName;
        //spSelectPaging1中用于判断升(降)序
        private bool _selectPaging1OrderIsAsc;
        //spSelectPaging1.Rows1的RowIndex
        private int _selectPaging1Rows1RowIndex;
        //DataRow2
        private DataRow _dataRow2;
        //选择SelectPaging1.Rows1.Row1选择器是否被break;
        private bool _choose1IsBreak;
        //DateFormat1
        private DateTime _dateFormat1;
        //DateFormat2
        private DateTime _dateFormat2;
        //DateFormat3
        private DateTime _dateFormat3;
        //DataRow3
        private DataRow _dataRow3;
        //选择SelectPaging1.Rows1.Row2选择器是否被break;
        private bool _choose2IsBreak;
        //DateFormat4
        private DateTime _dateFormat4;
        //DateFormat5
        private DateTime _dateFormat5;
        //DateFormat6
        private DateTime _dateFormat6;
        //spSelectPaging1的PagingNo1分页内的第一页的编号
        private int _selectPaging1PagingNo1BeginNo;
        //spSelectPaging1的PagingNo1分页内的最后一页的编号
        private int _selectPaging1PagingNo1EndNo;
        //spSelectPaging1的PagingNo1左边循环变量
        private int _selectPaging1PagingNo1PL1No;
        //spSelectPaging1的PagingNo1右边循环变量
        private int _selectPaging1PagingNo1PR1No;
        /// <summary>
        /// Row holding the Content column of the application chosen by QueryStringid. SelectRow1
        /// disposes it right after rendering.
        /// </summary>
        private DataRow _selectRow1;

        /// <summary>
        /// True only when a BLL action reported success. It decides whether _message is printed
        /// inline in the page or shown through a script dialog.
        /// </summary>
        private bool _actionResult;
        /// <summary>
        /// Filled by reference by the BLL action methods. It stays null when no action ran or a
        /// permission check skipped the call, and then no message is shown.
        /// </summary>
        private string _message;
        #endregion
        #region 加载Web服务器环境
        /// <summary>
        /// The order of steps matters. Control1 must run before Control2 because Control2's login
        /// redirect reads "userserverurl" and "htiebaurl" from application state. Control2 must run
        /// before Control3 and the queries because it stores the board-id list they filter on.
        /// Control3 runs before the list is queried, so applications just passed or rejected no
        /// longer appear.
        /// </summary>
        private void Load()
        {
            // With no key excluded, the URL carries every current parameter and ends in "?" or
            // "&". Control2 and Control4 trim that ending off to form back URLs.
            _Url = GetBaseUrl(null);
            // Nothing is excluded here because GetBaseUrl has no "_action" parameter. For example,
            // directory "/t/user/" and boardid 3 give
            // "/t/user/checkboardmember.ashx?boardid=3&_action".
            __actionUrl = GetBaseUrl("_action") + "_action";
            // Excluding the current id lets each row link append its own "=<ID>" without carrying
            // the previous selection twice.
            _idUrl = GetBaseUrl("id") + "id";




            // Clearing the buffer stops a second Generate call on the same instance from appending
            // a second page after the first.
            StringBuilder result = this.Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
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
<title>控制面板");
            // Adds "_" and the site name to the title only when a settings row exists.
            DataRow1(result);
            result.Append(@"</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""../images/logo.ico""/>
<link rel=""stylesheet"" href=""../admin/css/utility.css""/>
<link rel=""stylesheet"" href=""../admin/css/main.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
");
            Control4(result);
            result.Append(@"
<div class=""tab"">
<ul>
<li class=""first""></li>
<li><a href=""index.ashx"" target=""_self"">贴吧</a></li>
<li class=""divide"">|</li>
<li><a href=""checktopic.ashx"" target=""_self"">审核主题</a></li>
<li class=""divide"">|</li>
<li><a href=""checkreply.ashx"" target=""_self"">审核回复</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checkboardmember.ashx"" target=""_self"">审核会员申请</a></li>
</ul>
</div>

");
            SelectPaging1(result);
            result.Append(@"

");
            // The application content panel is rendered only when an id was requested.
            // BeginSelectRow1 then parses it with int.Parse.
            if (QueryStringid != null)
            {
                result.Append(@"
");
                SelectRow1(result);
                result.Append(@"
");
            }
            result.Append(@"
");
            result.Append(@"
<div id=""message"">
");

            // A successful action prints its message inside the page's message div.
            if (_actionResult && !String.IsNullOrEmpty(_message))
            {
                result.Append(@"
提示:");
                result.Append(_message);
                result.Append(@"
");
            }
            result.Append(@"
</div>
</body>
</html>
");
            // A failed action with a message is reported through a ShowMessageDialog script placed
            // after the closing html tag. _message is inserted unchanged between the JavaScript
            // string quotes.
            if (!_actionResult && !String.IsNullOrEmpty(_message))
            {
                result.Append(@"
<script>ShowMessageDialog(""提示"",""");
                result.Append(_message);
                result.Append(@""");</script>
");
            }

        }
        #endregion
        #region 生成GetBaseUrl函数
        /// <summary>
        /// Builds an absolute URL for this page (prefixed by _directoryPath) that carries the
        /// current boardid, sort order, page number and id, leaving out the parameter named by key
        /// so the caller can append a new value. Boardid and order are URL-encoded; page number and
        /// id are copied as they are. For example, key "id" with boardid "3" and id "7" gives
        /// "&lt;dir&gt;checkboardmember.ashx?boardid=3&amp;".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string baseUrl = _directoryPath + "checkboardmember.ashx?";
            // Tracks whether the URL still ends with "?", so the first parameter added gets no
            // leading "&".
            bool isQuestionMarkAtTheEndOfBaseUrl = true;
            if (key != "boardid" && !String.IsNullOrEmpty(QueryStringboardid))
            {
                isQuestionMarkAtTheEndOfBaseUrl = false;
                baseUrl += "boardid=" + HttpUtility.UrlEncode(QueryStringboardid) + "";
            }
            if (key != "selectpaging1order" && !String.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                if (isQuestionMarkAtTheEndOfBaseUrl)
                {
                    isQuestionMarkAtTheEndOfBaseUrl = false;
                    baseUrl += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order) + "";
                }
                else
                {
                    baseUrl += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order) + "";
                }
            }
            if (key != "selectpaging1pageno" && !String.IsNullOrEmpty(QueryStringselectpaging1pageno))
            {
                if (isQuestionMarkAtTheEndOfBaseUrl)
                {
                    isQuestionMarkAtTheEndOfBaseUrl = false;
                    baseUrl += "selectpaging1pageno=" + QueryStringselectpaging1pageno + "";
                }
                else
                {
                    baseUrl += "&selectpaging1pageno=" + QueryStringselectpaging1pageno + "";
                }
            }
            if (key != "id" && !String.IsNullOrEmpty(QueryStringid))
            {
                if (isQuestionMarkAtTheEndOfBaseUrl)
                {
                    isQuestionMarkAtTheEndOfBaseUrl = false;
                    baseUrl += "id=" + QueryStringid + "";
                }
                else
                {
                    baseUrl += "&id=" + QueryStringid + "";
                }
            }
            // After any parameter has been added the result ends with "&". With none it ends with
            // "?", so a caller can always append "name=value" directly.
            if (!isQuestionMarkAtTheEndOfBaseUrl)
            {
                baseUrl += "&";
            }
            return baseUrl;
        }
        #endregion
        #region 生成GetUrl函数
        /// <summary>
        /// Returns a link to this page with one parameter replaced or added. The key's value is
        /// used even when it is null or empty; the other parameters come from the current query
        /// fields, always in the order boardid, order, page number, id. Only the order value is
        /// URL-encoded. In active mode the URL is relative, without _directoryPath, and stays as
        /// "checkboardmember.ashx?" when nothing is added. For example, boardid "3" with key
        /// "selectpaging1pageno" and value "2" gives
        /// "checkboardmember.ashx?boardid=3&amp;selectpaging1pageno=2".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            // Static mode builds a file name by appending each name and value directly, then the
            // extension set in GenerateStaticPage.
            if (_isStaticMode)
            {
                string url = "checkboardmember";
                if (key == "boardid")
                {
                    url += "boardid" + value + "";
                }
                else if (!String.IsNullOrEmpty(QueryStringboardid))
                {
                    url += "boardid" + QueryStringboardid + "";
                }
                if (key == "selectpaging1order")
                {
                    url += "selectpaging1order" + HttpUtility.UrlEncode(value) + "";
                }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1order))
                {
                    url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order) + "";
                }
                if (key == "selectpaging1pageno")
                {
                    url += "selectpaging1pageno" + value + "";
                }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1pageno))
                {
                    url += "selectpaging1pageno" + QueryStringselectpaging1pageno + "";
                }
                if (key == "id")
                {
                    url += "id" + value + "";
                }
                else if (!String.IsNullOrEmpty(QueryStringid))
                {
                    url += "id" + QueryStringid + "";
                }
                url += _generateFileExtension;
                return url;
            }
            else
            {
                string url = "checkboardmember.ashx?";
                bool isQuestionMarkAtTheEndOfUrl = true;
                if (key == "boardid")
                {
                    isQuestionMarkAtTheEndOfUrl = false;
                    url += "boardid=" + value + "";
                }
                else if (!String.IsNullOrEmpty(QueryStringboardid))
                {
                    isQuestionMarkAtTheEndOfUrl = false;
                    url += "boardid=" + QueryStringboardid + "";
                }
                if (key == "selectpaging1order")
                {
                    if (isQuestionMarkAtTheEndOfUrl)
                    {
                        isQuestionMarkAtTheEndOfUrl = false;
                        url += "selectpaging1order=" + HttpUtility.UrlEncode(value) + "";
                    }
                    else
                    {
                        url += "&selectpaging1order=" + HttpUtility.UrlEncode(value) + "";
                    }
                }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1order))
                {
                    if (isQuestionMarkAtTheEndOfUrl)
                    {
                        isQuestionMarkAtTheEndOfUrl = false;
                        url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order) + "";
                    }
                    else
                    {
                        url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order) + "";
                    }
                }
                if (key == "selectpaging1pageno")
                {
                    if (isQuestionMarkAtTheEndOfUrl)
                    {
                        isQuestionMarkAtTheEndOfUrl = false;
                        url += "selectpaging1pageno=" + value + "";
                    }
                    else
                    {
                        url += "&selectpaging1pageno=" + value + "";
                    }
                }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1pageno))
                {
                    if (isQuestionMarkAtTheEndOfUrl)
                    {
                        isQuestionMarkAtTheEndOfUrl = false;
                        url += "selectpaging1pageno=" + QueryStringselectpaging1pageno + "";
                    }
                    else
                    {
                        url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno + "";
                    }
                }
                if (key == "id")
                {
                    if (isQuestionMarkAtTheEndOfUrl)
                    {
                        isQuestionMarkAtTheEndOfUrl = false;
                        url += "id=" + value + "";
                    }
                    else
                    {
                        url += "&id=" + value + "";
                    }
                }
                else if (!String.IsNullOrEmpty(QueryStringid))
                {
                    if (isQuestionMarkAtTheEndOfUrl)
                    {
                        isQuestionMarkAtTheEndOfUrl = false;
                        url += "id=" + QueryStringid + "";
                    }
                    else
                    {
                        url += "&id=" + QueryStringid + "";
                    }
                }
                return url;
            }
        }
        #endregion
        #region 生成Control1控制器
        /// <summary>
        /// Resolves the admin, user and advertisement server URLs from application.config and
        /// caches them in application state. "htiebaurl" is written last and is the guard, so the
        /// block runs until one request completes it. If reading the config throws, htiebaurl stays
        /// unset and the whole block is retried on the next request.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if (CurrentContext.GetApplication("htiebaurl") == null)
            {
                string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1)
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, url.LastIndexOf('/') + 1);
                XmlDocument xml = ConfigFile.Read(_physicalApplicationPath + "application.config");
                // nextclienturl is the outer guard. serverurl, key and vector are loaded only when
                // serverurl itself is also missing, so a stored serverurl is never overwritten
                // here.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminserverurl = xml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (adminserverurl == "")
                        {
                            adminserverurl = url + "../";
                        }
                        else if (adminserverurl[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            adminserverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + adminserverurl;
                        }
                        else if (adminserverurl.IndexOf("://") < 0)
                        {
                            adminserverurl = url + "../" + adminserverurl;
                        }
                        System.Web.HttpContext.Current.Application["adminserverurl"] = adminserverurl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Same resolution and guard pattern as the admin server, applied to the
                // "userserver" element. Control2 and Control4 depend on the "userserverurl" value
                // stored here.
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string userserverurl = xml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (userserverurl == "")
                        {
                            userserverurl = url + "../";
                        }
                        else if (userserverurl[0] == '/')
                        {
                            string host = url.Substring(url.IndexOf("://") + 3);
                            userserverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + userserverurl;
                        }
                        else if (userserverurl.IndexOf("://") < 0)
                        {
                            userserverurl = url + "../" + userserverurl;
                        }
                        System.Web.HttpContext.Current.Application["userserverurl"] = userserverurl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Only the URL is cached for the advertisement server, guarded by its own key.
                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string advertisementserverurl = xml.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if (advertisementserverurl == "")
                    {
                        advertisementserverurl = url + "../";
                    }
                    else if (advertisementserverurl[0] == '/')
                    {
                        string host = url.Substring(url.IndexOf("://") + 3);
                        advertisementserverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + advertisementserverurl;
                    }
                    else if (advertisementserverurl.IndexOf("://") < 0)
                    {
                        advertisementserverurl = url + "../" + advertisementserverurl;
                    }
                    System.Web.HttpContext.Current.Application["advertisementserverurl"] = advertisementserverurl;
                }
                // Stores the parent of the current directory as the site base, which back URLs
                // build on by adding "user/".
                System.Web.HttpContext.Current.Application["htiebaurl"] = url + "../";
            }
        }
        #endregion
        #region 生成Control2控制器
        /// <summary>
        /// Makes sure the session holds a user account id before anything else reads it. Without
        /// one, a stored "userserveraccount" cookie is used to log in again silently through the
        /// user server. If the cookie is missing, the login fails or any step throws, the browser
        /// is redirected to the login page with a back URL to this page. Finally the boards this
        /// account may manage are looked up and stored in the session.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("userserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("userserveraccount", "data") != null)
                {
                    XmlDocument xml = ConfigFile.Read(_physicalApplicationPath + "application.config");
                    string userserverkey = xml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    string userservervector = xml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    try
                    {
                        // The cookie's data value is decrypted with the userserver key and vector
                        // read directly from the config, not from application state. The decrypted
                        // text is then encrypted again together with the current time and sent as
                        // the relogin data.
                        string userserveraccount = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), userserverkey, userservervector);
                        string userserverdata = Security.AESEncrypt(userserveraccount + "," + System.DateTime.Now.ToString(), userserverkey, userservervector, true);
                        // The user server's answer decides the outcome. A non-empty reply is
                        // parsed as the account id, and the account name is the first
                        // comma-separated field of the decrypted cookie text. An empty reply falls
                        // through to the cookie reset and redirect.
                        string reloginResult = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + userserverdata, 10000, Encoding.UTF8);
                        if (reloginResult != "")
                        {
                            HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
                            HttpContext.Current.Session["userserveraccountname"] = userserveraccount.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // Replaces the stored cookie with one carrying no value, so the failed
                            // credentials are not sent again.
                            HttpCookie cookie = new HttpCookie("userserveraccount");
                            cookie.Path = HttpContext.Current.Request.ApplicationPath;
                            cookie.Expires = System.DateTime.Now.AddDays(1.0);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            // Drops the trailing "?" or "&" left by GetBaseUrl, for example
                            // "<dir>checkboardmember.ashx?boardid=3&" becomes
                            // "<dir>checkboardmember.ashx?boardid=3".
                            string pageUrl = _Url.TrimEnd(new Char[] { '?' }).TrimEnd(new Char[] { '&' });
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + pageUrl));
                        }
                    }
                    catch
                    {
                        HttpCookie cookie = new HttpCookie("userserveraccount");
                        cookie.Path = HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires = System.DateTime.Now.AddDays(1.0);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string pageUrl = _Url.TrimEnd(new Char[] { '?' }).TrimEnd(new Char[] { '&' });
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + pageUrl));
                    }
                }
                else
                {
                    string pageUrl = _Url.TrimEnd(new Char[] { '?' }).TrimEnd(new Char[] { '&' });
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + pageUrl));
                }
            }
            result.Append(@"
");
            // This cast relies on the session id having been set above, or on the redirects having
            // ended the request before this point.
            int[] enablemanageboardids = LordaTor.TieBa.BLL.Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
            // A null list means the account manages no board, so it is sent to the forum index.
            // Otherwise the list is saved for Control3 and the queries that follow.
            if (enablemanageboardids != null)
            {
                HttpContext.Current.Session["enablemanageboardids"] = enablemanageboardids;
            }
            else
            {
                HttpContext.Current.Response.Redirect("../index.ashx");
            }
        }
        #endregion
        #region 生成Control3控制器
        /// <summary>
        /// Each action checks permission against the session's board list before calling the BLL.
        /// If the check fails, nothing is called, and _actionResult stays false with no message.
        /// All ids are parsed with int.Parse, so non-numeric values throw.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append(@"
");
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "deleteboardmember":
                        // Deletion is allowed only when the requested board id is in the
                        // manageable list.
                        if (Array.IndexOf((int[])CurrentContext.GetSession("enablemanageboardids"), int.Parse(QueryStringboardid)) > -1)
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.DeleteBoardMember(ref _message, int.Parse(QueryStringboardid), int.Parse(QueryString_userid));
                        }
                        break;
                    case "passboardmember":
                        if (QueryString_id != null)
                        {
                            // A single pass or unpass runs only if the application belongs to a
                            // board the user may manage, as decided by ExistEnableManageMemberID.
                            if (Utility.ExistEnableManageMemberID(int.Parse(QueryString_id), (int[])CurrentContext.GetSession("enablemanageboardids")))
                            {
                                _actionResult = LordaTor.TieBa.BLL.Action.PassBoardMember(ref _message, int.Parse(QueryString_id));
                            }
                        }
                        else
                        {
                            // Without a single id, the posted ids are first filtered down to those
                            // in manageable boards, and only the remaining ids are passed to the
                            // BLL.
                            _actionResult = LordaTor.TieBa.BLL.Action.PassBoardMember(ref _message, Utility.GetEnableManageMemberIDs(Convert.ToInt(Formid), (int[])CurrentContext.GetSession("enablemanageboardids")));
                        }
                        break;
                    case "unpassboardmember":
                        if (QueryString_id != null)
                        {
                            if (Utility.ExistEnableManageMemberID(int.Parse(QueryString_id), (int[])CurrentContext.GetSession("enablemanageboardids")))
                            {
                                _actionResult = LordaTor.TieBa.BLL.Action.UnPassBoardMember(ref _message, int.Parse(QueryString_id));
                            }
                        }
                        else
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.UnPassBoardMember(ref _message, Utility.GetEnableManageMemberIDs(Convert.ToInt(Formid), (int[])CurrentContext.GetSession("enablemanageboardids")));
                        }
                        break;
                }
            }
        }
        #endregion
        #region 生成DataRow1
        /// <summary>
        /// Looks up the site settings row. When the row exists, "_" and the HTML-encoded SiteName
        /// are appended to the page title; when it is null, the title is left as it is. The field
        /// is cleared right after use.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = Utility.GetSetting();
            if (_dataRow1 != null)
            {

                result.Append("_");
                result.Append(HtmlEncode1());


                _dataRow1 = null;
            }
        }
        private string HtmlEncode1()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataRow1["SiteName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }
        #endregion
        #region 生成Control4控制器
        /// <summary>
        /// Writes the account bar: account name, forum home, password change and logout. The
        /// password and logout links pass this page's full address as an encoded back URL, built by
        /// UrlEncode1 and UrlEncode2.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append(@"<div id=""accountbar"">
<a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"updateaccount.ashx?backurl="" target=""_top""><b>");
            result.Append(CurrentContext.GetSessionString("userserveraccountname"));
            result.Append(@"</b></a>|<a href=""../index.ashx"" target=""_blank"">贴吧首页</a>|<a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"updateaccountpassword.ashx?backurl=");
            result.Append(UrlEncode1());
            result.Append(@""" target=""_top"">修改密码</a>|<a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"login.ashx?_action=exit&backurl=");
            result.Append(UrlEncode2());
            result.Append(@""" target=""_top"">退出</a>
</div>");
        }
        /// <summary>
        /// Returns the URL-encoded address htiebaurl + "user/" + the current page URL without its
        /// trailing "?" or "&amp;". UrlEncode2 builds the same value for the logout link.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder result = new StringBuilder();
            result.Append(CurrentContext.GetApplicationString("htiebaurl"));
            result.Append("user/");
            result.Append(_Url.TrimEnd(new Char[] { '?' }).TrimEnd(new Char[] { '&' }));
            return HttpUtility.UrlEncode(result.ToString());
        }
        private string UrlEncode2()
        {
            StringBuilder result = new StringBuilder();
            result.Append(CurrentContext.GetApplicationString("htiebaurl"));
            result.Append("user/");
            result.Append(_Url.TrimEnd(new Char[] { '?' }).TrimEnd(new Char[] { '&' }));
            return HttpUtility.UrlEncode(result.ToString());
        }
        #endregion
        #region 生成SelectPaging1spiHTML
        /// <summary>
        /// Writes the pending-application table, the pager and the batch action buttons. When no
        /// paging object was returned, a "nothing pending" tip is written instead. For each
        /// sortable column, exactly one of three branches writes the header link: ascending links
        /// to descending with ▲, descending links to the bare column name (which sorts ascending)
        /// with ▼, and unsorted links to "&lt;column&gt; asc".
        /// </summary>
        private void SelectPaging1(StringBuilder result)
        {
            if (BeginSelectPaging1())
            {
                result.Append(@"
<div class=""datagrid"">
<form name=""list"" method=""post"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th width=""100""><input type=""checkbox"" onclick=""SelectAll(this,'id')""/><a>查看</a></th>
<th>");
                // Column names are compared in lower case because BeginSelectPaging1 lower-cases
                // the parsed column.
                if (_selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"BoardID desc"));
                    result.Append(@""">想加入的贴吧▲</a>");
                }
                if (_selectPaging1OrderColumnName == "boardid" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"BoardID"));
                    result.Append(@""">贴吧名称▼</a>");
                }
                if (_selectPaging1OrderColumnName != "boardid")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"BoardID asc"));
                    result.Append(@""">贴吧名称</a>");
                }
                result.Append(@"</th>
<th width=""160"">");
                if (_selectPaging1OrderColumnName == "userid" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"UserID desc"));
                    result.Append(@""">申请者▲</a>");
                }
                if (_selectPaging1OrderColumnName == "userid" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"UserID"));
                    result.Append(@""">申请者▼</a>");
                }
                if (_selectPaging1OrderColumnName != "userid")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"UserID asc"));
                    result.Append(@""">申请者</a>");
                }
                result.Append(@"</th>
<th width=""70"">");
                if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"ID desc"));
                    result.Append(@""">申请时间▲</a>");
                }
                if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"ID"));
                    result.Append(@""">申请时间▼</a>");
                }
                if (_selectPaging1OrderColumnName != "id")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", @"ID asc"));
                    result.Append(@""">申请时间</a>");
                }
                result.Append(@"</th>
<th width=""100"">审核</th>
</tr>
</thead>
<tbody>
");
                // Rows are written in pairs, plain then alternate style, and both methods read the
                // shared row index. For example, 3 rows are written as Row1 with index 0, Row2
                // with index 1, then Row1 with index 2.
                _selectPaging1Rows1RowIndex = 0;
                while (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
                {
                    result.Append(@"
");
                    SelectPaging1Rows1Row1(result);
                    _selectPaging1Rows1RowIndex++;
                    result.Append(@"
");
                    if (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
                    {
                        SelectPaging1Rows1Row2(result);
                        _selectPaging1Rows1RowIndex++;
                    }
                    result.Append(@"
");
                }
                result.Append(@"
</tbody>
</table>
</form>
");
                SelectPaging1PagingNo1(result);
                result.Append(@"
<div class=""toolbar"">
<button type=""button"" onclick=""document.list.action='");
                // Each button points the list form at __actionUrl plus the action name, for
                // example "...?boardid=3&_action=passboardmember". The form then posts the checked
                // "id" boxes.
                result.Append(__actionUrl);
                result.Append(@"=passboardmember';FormActionConfirm('审核(通过)');"">选中申请审核通过</button>
<button type=""button"" onclick=""document.list.action='");
                result.Append(__actionUrl);
                result.Append(@"=unpassboardmember';FormActionConfirm('审核(不通过)');"">选中申请审核不通过</button>
</div>
</div>
");

                result.Append(@"
");
                // Released as soon as the table and pager are written, so Dispose has nothing left
                // to do after a complete render.
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            else
            {
                result.Append(@"<p class=""tip"">暂时没有待审核的会员申请</p>");
            }

        }
        /// <summary>
        /// Counts and then fetches one page of unpassed applications in manageable boards, 10 rows
        /// per page. The count runs first because the paging SQL and the page-count calculation
        /// both need recordCount.
        /// </summary>
        private bool BeginSelectPaging1()
        {
            Connection connection = _connectionhailitieba;
            string tableName = "BoardMember";
            string columnNames = "BoardID,UserID,ID,username,createdate";
            string filterExpression = "IsPassed=" + FieldValue.Bool(connection.Type, false) + " and  BoardID in(" + FieldValue.Ints(connection.Type, (int[])CurrentContext.GetSession("enablemanageboardids")) + ")";
            _selectPaging1Order = "ID asc";
            string[] orders;
            if (QueryStringselectpaging1order != null)
            {
                _selectPaging1Order = QueryStringselectpaging1order.ToString();
                _selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
                // The decoded order must be one of BoardID, UserID or ID, optionally followed by a
                // space and asc or desc, ignoring case, or the empty string. Anything else falls
                // back to "ID asc", so only these patterns reach FormatOrder.
                if (!System.Text.RegularExpressions.Regex.IsMatch(_selectPaging1Order ?? "", @"^((BoardID|UserID|ID)( (asc|desc))?)?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    _selectPaging1Order = "ID asc";
                }
            }
            if (!String.IsNullOrEmpty(_selectPaging1Order))
            {
                // Only the first clause is read, and it is split on the space. The sort counts as
                // ascending when there is no direction word or the word equals "asc" exactly, so
                // "ID ASC" passes the check above but is shown with the descending arrow.
                orders = _selectPaging1Order.Split(new Char[] { ',' })[0].Split(new Char[] { ' ' });
                _selectPaging1OrderColumnName = orders[0].ToLower();
                _selectPaging1OrderIsAsc = orders.Length == 1 || orders[1] == "asc";
            }
            _selectPaging1Order = SqlString.FormatOrder(connection.Type, _selectPaging1Order);
            bool distinct = false;
            int pageSize = 10;
            int pageNo = 1;
            if (QueryStringselectpaging1pageno != null)
            {
                pageNo = int.Parse(QueryStringselectpaging1pageno.ToString());
            }
            string countSqlString = SqlString.SelectValue(connection.Type, tableName, "count(ID)", filterExpression, "", "");
            int recordCount = connection.SelectInt(countSqlString);
            // A negative page number picks a page at random. For example, 23 records give 23 / 10
            // = 2 plus 1 for the remainder, so 3 pages, and Random.Next gets the bounds 1 and 4.
            // With one page or fewer, page 1 is used.
            if (pageNo < 0)
            {
                int pageCount = recordCount / pageSize;
                if (recordCount % pageSize > 0)
                {
                    pageCount += 1;
                }
                if (pageCount > 1)
                {
                    pageNo = Random.Next(1, pageCount + 1);
                }
                else
                {
                    pageNo = 1;
                }
            }
            string keyColumnName = "ID";
            string sql = SqlString.SelectPaging(connection.Type, tableName, columnNames, filterExpression, _selectPaging1Order, distinct, pageSize, pageNo, recordCount, keyColumnName);
            _selectPaging1 = connection.SelectPaging(sql, recordCount, pageNo, pageSize);
            return _selectPaging1 != null;
        }
        /// <summary>
        /// Writes one plain-style row: the selection marker, a checkbox and a content link, the
        /// board, the applicant, the date, and single pass and unpass links. _choose1IsBreak makes
        /// the first matching date branch win, like a switch.
        /// </summary>
        private void SelectPaging1Rows1Row1(StringBuilder result)
        {
            result.Append(@"
<tr>
<td>");
            // Marks the row whose ID matches the requested id. QueryStringid is parsed with
            // int.Parse for each row.
            if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
            {
                result.Append("<font color=\"green\">▶</font>");
            }
            result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"""/><a href=""");
            // Produces links such as "...?boardid=3&id=42", which keep the current filters and
            // replace the selected id.
            result.Append(_idUrl);
            result.Append("=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@""">申请感言</a></td>
<td>");
            DataRow2(result);
            result.Append(@"</td>
<td><a href=""../user.ashx?id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserName"].ToString()));
            result.Append(@"</a></td>
<td>
");
            _choose1IsBreak = false;
            result.Append(@"
");
            // Entries from today show hour:minute. Entries from earlier this year show month-day,
            // and older ones show year-month-day. Month and day come from int ToString, so they
            // have no leading zero.
            if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose1IsBreak = true;
                _dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat1 != null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append(@"
");
            if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose1IsBreak = true;
                _dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat2 != null)
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                }
            }
            result.Append(@"
");
            if (!_choose1IsBreak)
            {
                _dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat3 != null)
                {
                    result.Append(_dateFormat3.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat3.Value.Day.ToString());
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
<td>
<a href=""#"" onclick=""UrlActionConfirm('审核(通过)','");
            // Each link calls UrlActionConfirm with "<actionUrl>=passboardmember&_id=<ID>". The
            // _id value becomes QueryString_id and selects the single-item branch in Control3.
            result.Append(__actionUrl);
            result.Append("=passboardmember&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">通过</a> / <a href=""#"" onclick=""UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append("=unpassboardmember&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">不通过</a>
</td>
</tr>
");

        }
        /// <summary>
        /// Looks up the board named by the current row's BoardID and writes a link to its topic
        /// list. If the lookup returns null, the cell stays empty. The row's table is disposed
        /// right after use.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
            if (_dataRow2 != null)
            {

                result.Append("<a href=\"../listtopic.ashx?boardid=");
                result.Append(_dataRow2["ID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HtmlEncode2());
                result.Append("</a>");

                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }

        }
        private string HtmlEncode2()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataRow2["BoardName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }
        /// <summary>
        /// Same output as SelectPaging1Rows1Row1 except for the "thread_alt" row class. It keeps
        /// its own date and break fields, so the two row kinds never share formatting state.
        /// </summary>
        private void SelectPaging1Rows1Row2(StringBuilder result)
        {
            result.Append(@"
<tr class=""thread_alt"">
<td>");
            if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
            {
                result.Append("<font color=\"green\">▶</font>");
            }
            result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"""/><a href=""");
            result.Append(_idUrl);
            result.Append("=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@""">申请感言</a></td>
<td>");
            DataRow3(result);
            result.Append(@"</td>
<td><a href=""../user.ashx?id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserName"].ToString()));
            result.Append(@"</a></td>
<td>
");
            _choose2IsBreak = false;
            result.Append(@"
");
            if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose2IsBreak = true;
                _dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat4 != null)
                {
                    result.Append(_dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append(@"
");
            if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
            {
                _choose2IsBreak = true;
                _dateFormat5 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat5 != null)
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat5.Value.Day.ToString());
                }
            }
            result.Append(@"
");
            if (!_choose2IsBreak)
            {
                _dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat6 != null)
                {
                    result.Append(_dateFormat6.Value.Year.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat6.Value.Day.ToString());
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
<td>
<a href=""#"" onclick=""UrlActionConfirm('审核(通过)','");
            result.Append(__actionUrl);
            result.Append("=passboardmember&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">通过</a> / <a href=""#"" onclick=""UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append("=unpassboardmember&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">不通过</a>
</td>
</tr>
");

        }

        /// <summary>
        /// Board lookup for alternate rows, identical to DataRow2 but using _dataRow3 so that
        /// Dispose can release either one.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
            if (_dataRow3 != null)
            {

                result.Append("<a href=\"../listtopic.ashx?boardid=");
                result.Append(_dataRow3["ID"].ToString());
                result.Append("\" target=\"_blank\">");
                result.Append(HtmlEncode3());
                result.Append("</a>");

                _dataRow3.Table.Dispose();
                _dataRow3 = null;
            }

        }
        private string HtmlEncode3()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataRow3["BoardName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }
        /// <summary>
        /// Chooses a window of at most 10 page numbers around the current page. For example, with
        /// 20 pages: page 8 gives 4 to 13; page 17 gives 11 to 20, because 17 + 5 is not below 20;
        /// page 3 gives 1 to 10. With 10 pages or fewer, all pages are listed.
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
            // A single page writes no pager at all.
            if (_selectPaging1.PageCount > 1)
            {
                result.Append(@"
<div class=""pager"">
");
                // First and previous links appear only when the window cannot show every page and
                // the current page is not the first. Next and last follow the same rule at the
                // other end.
                if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1pageno", "1"));
                    result.Append(@""">首页</a><a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PrevPageNo.ToString()));
                    result.Append(@""">上一页</a>");
                }
                result.Append(@"
");
                // Numbers before the current page are links, the current page is a plain span, and
                // the numbers after it run up to the window end.
                _selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
                while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PL1No.ToString()));
                    result.Append(@""">");
                    result.Append(_selectPaging1PagingNo1PL1No.ToString());
                    result.Append(@"</a>");
                    _selectPaging1PagingNo1PL1No++;
                }
                result.Append(@"<span class=""current"">");
                result.Append(_selectPaging1.PageNo.ToString());
                result.Append(@"</span>");
                _selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1;
                while (_selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PR1No.ToString()));
                    result.Append(@""">");
                    result.Append(_selectPaging1PagingNo1PR1No.ToString());
                    result.Append(@"</a>");
                    _selectPaging1PagingNo1PR1No++;
                }
                result.Append(@"
");
                if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1.NextPageNo.ToString()));
                    result.Append(@""">下一页</a><a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PageCount.ToString()));
                    result.Append(@""">尾页</a>");
                }
                result.Append(@"
</div>
");
            }

        }

        /// <summary>
        /// Shows the selected application's HTML-encoded content under the list. The content
        /// appears only if BeginSelectRow1 finds the application still pending in a manageable
        /// board; otherwise nothing is written.
        /// </summary>
        private void SelectRow1(StringBuilder result)
        {
            if (BeginSelectRow1())
            {
                result.Append(@"
<div style=""clear:both""><hr/></div>
<div class=""replycontent"">
<cc>");
                result.Append(HtmlEncode4());
                result.Append(@"</cc>
</div>
");
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
        }
        private bool BeginSelectRow1()
        {
            Connection connection = _connectionhailitieba;
            string tableName = "BoardMember";
            string columnNames = "content";
            // The filter repeats the list's conditions (not passed, board in the session list), so
            // an id from another board or an already reviewed application returns no row.
            string filterExpression = "ID=" + FieldValue.Int(connection.Type, int.Parse(QueryStringid)) + " and IsPassed=" + FieldValue.Bool(connection.Type, false) + " and  BoardID in(" + FieldValue.Ints(connection.Type, (int[])CurrentContext.GetSession("enablemanageboardids")) + ")";
            string orderExpression = "";
            string keyColumnName = "ID";
            string sql = SqlString.SelectRow(connection.Type, tableName, columnNames, filterExpression, orderExpression, keyColumnName);
            _selectRow1 = connection.SelectRow(sql);
            return _selectRow1 != null;
        }
        private string HtmlEncode4()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_selectRow1["Content"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }
        #endregion

    }
}
