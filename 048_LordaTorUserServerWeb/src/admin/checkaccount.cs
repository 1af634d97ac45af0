/*
 * Renders the admin page for reviewing new account registrations: a paged table of accounts not
 * yet passed, an optional detail panel for one account, and a message area. Load runs Control1
 * (config into application state), Control2 (admin login) and Control3 (the requested action)
 * before any query, so an action such as passing an account takes effect before the list is read.
 * Query-string and form values come from the public fields, which must be filled before
 * GenerateActivePage or GenerateStaticPage. GetBaseUrl and GetUrl rebuild links from those fields,
 * carrying the current id, sort order and page number. The paged result and the detail row are
 * kept in fields and released after rendering, or in Dispose.
 */
using System;

namespace LordaTor.UserServer.Web.admin
{
    using System.Text;
    using System.Web;
    using System.Xml;
    using Data = LordaTor.DBUtility;
    using LordaTor.WebUtility;
    using LordaTor.NetUtility;
    using LordaTor.IOUtility;
    using LordaTor.UserServer.BLL;

    public class checkaccount : IDisposable
    {
        //querystring field declare
        public string QueryString_action = null;
        /// <summary>
        /// Account whose detail panel is shown and whose list row is marked; QueryString_id below
        /// is instead the target of an action.
        /// </summary>
        public string QueryStringid = null;
        public string QueryString_id = null;
        public string QueryStringselectpaging1order = null;
        public string QueryStringselectpaging1pageno = null;
        //form field declare
        public string[] Formaccountname = null;
        public string[] Formintroduction = null;
        public string[] Formqq = null;
        public string[] Formsex = null;
        /// <summary>
        /// Values of the checked "id" boxes in the list; pass and unpass actions use them for a
        /// batch when no _id is given.
        /// </summary>
        public string[] Formid = null;
        //private field declare
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chooses between the file-name form and the query-string form in GetUrl.
        /// </summary>
        private bool _isStaticMode = false;
        private string _generateFileExtension;
        //url field declare
        private string __actionUrl;
        /// <summary>
        /// Base URLs that end in "id" and "_action", so the markup only appends "=" and a value.
        /// </summary>
        private string _idUrl;
        private string _Url;
        //connection field declare
        private Data.Connection _connectionhailiuserserver;
        //datapaging field declare
        private DataPaging _selectPaging1;
        //order field declare
        private string _selectPaging1Order;
        /// <summary>
        /// Lower-cased first column of the sort order; the column headers compare against it to
        /// choose their arrow.
        /// </summary>
        private string _selectPaging1OrderColumnName;
        private bool _selectPaging1OrderIsAsc;
        //foreach field declare
        private int _selectPaging1Rows1RowIndex;
        //if field declare
        private bool _choose1IsBreak;
        //dt field declare
        private LordaTor.DateTime _dateFormat1;
        private LordaTor.DateTime _dateFormat2;
        private LordaTor.DateTime _dateFormat3;
        //if field declare
        private bool _choose2IsBreak;
        //dt field declare
        private LordaTor.DateTime _dateFormat4;
        private LordaTor.DateTime _dateFormat5;
        private LordaTor.DateTime _dateFormat6;
        //loop field declare
        private int _selectPaging1PagingNo1BeginNo;
        /// <summary>
        /// Window of page links for the pager, plus the two counters used while writing links
        /// before and after the current page.
        /// </summary>
        private int _selectPaging1PagingNo1EndNo;
        private int _selectPaging1PagingNo1PL1No;
        private int _selectPaging1PagingNo1PR1No;
        //row field declare
        private System.Data.DataRow _selectRow1;
        //tip field declare
        private bool _actionResult;
        /// <summary>
        /// Text set by the action; on success it is printed in the message div, on failure it is
        /// passed to a dialog script.
        /// </summary>
        private string _message;
        //result field declare
        public StringBuilder Result = new StringBuilder(7933);

        public checkaccount(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
            // The connection is taken from the pool at construction and used by both queries.
            _connectionhailiuserserver = Data.ConnectionPool.GetConnection("hailiuserserver");
        }

        ~checkaccount()
        {
            Dispose(false);
        }

        /// <summary>
        /// Frees the paged data and the detail row's table in case rendering stopped before they
        /// were released.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_selectPaging1 != null)
            {
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            if (_selectRow1 != null)
            {
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// The file name is built after Load from the current id, order and page, for example
        /// "checkaccountid5" plus the extension.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }

        private void Load()
        {
            // _Url keeps all current parameters; the two URLs below drop their own key so a link
            // can set a new value for it.
            _Url = GetBaseUrl(null);
            _idUrl = GetBaseUrl("id") + "id";
            __actionUrl = GetBaseUrl("_action") + "_action";
            StringBuilder result = Result;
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
<title>新用户注册审核</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script src=""../js/utility.js""></script>
</head>
<body>
<div class=""tab"">
<ul>
<li class=""first""></li>
<li><a href=""listaccount.ashx"" target=""_self"">用户账号</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checkaccount.ashx"" target=""_self"">新用户注册审核</a></li>
<li class=""divide"">|</li>
<li><a href=""checkaccountupdate.ashx"" target=""_self"">用户个人资料修改审核</a></li>
</ul>
</div>

");
            SelectPaging1(result);
            result.Append(@"

");
            // The detail panel is rendered only when an id is given.
            if (QueryStringid != null)
            {
                result.Append(@"
");
                SelectRow1(result);
                result.Append(@"
");
            }
            result.Append(@"

<div id=""message"">
");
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
            // A failed action reports its message through a dialog script after the closing html
            // tag rather than in the message div.
            if (!_actionResult && !String.IsNullOrEmpty(_message))
            {
                result.Append(@"
<script>ShowMessageDialog(""提示"",""");
                result.Append(_message);
                result.Append(@""");</script>
");
            }
        }

        /// <summary>
        /// Builds "checkaccount.ashx?" after the directory path and adds each current parameter
        /// except the one named by key, in the order id, order, page number. Only the sort order is
        /// URL-encoded. A '&amp;' is added at the end if anything was added. Example: id 5, page 2,
        /// key "id" gives "checkaccount.ashx?selectpaging1pageno=2&amp;".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = _directoryPath + "checkaccount.ashx?";
            bool isFirst = true;
            if (key != "id" && !String.IsNullOrEmpty(QueryStringid))
            {
                isFirst = false;
                url += "id=" + QueryStringid;
            }
            if (key != "selectpaging1order" && !String.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
                else
                {
                    url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
            }
            if (key != "selectpaging1pageno" && !String.IsNullOrEmpty(QueryStringselectpaging1pageno))
            {
                if (isFirst)
                {
                    isFirst = false;
                    url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
                else
                {
                    url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
                }
            }
            if (!isFirst) { url += "&"; }
            return url;
        }

        /// <summary>
        /// Returns the current URL with key replaced by value. In static mode names and values are
        /// joined with no separators into a file name: id 5 with page "3" gives
        /// "checkaccountid5selectpaging1pageno3" plus the extension. Otherwise it gives
        /// "checkaccount.ashx?id=5&amp;selectpaging1pageno=3". Unlike GetBaseUrl, there is no
        /// directory prefix and no trailing '&amp;'.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            if (_isStaticMode)
            {
                url = "checkaccount";
                if (key == "id") { url += "id" + value; }
                else if (!String.IsNullOrEmpty(QueryStringid)) { url += "id" + QueryStringid; }
                if (key == "selectpaging1order") { url += "selectpaging1order" + HttpUtility.UrlEncode(value); }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1order)) { url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order); }
                if (key == "selectpaging1pageno") { url += "selectpaging1pageno" + value; }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1pageno)) { url += "selectpaging1pageno" + QueryStringselectpaging1pageno; }
                url += _generateFileExtension;
            }
            else
            {
                url = "checkaccount.ashx?";
                bool isFirst = true;
                if (key == "id")
                {
                    isFirst = false;
                    url += "id=" + value;
                }
                else if (!String.IsNullOrEmpty(QueryStringid))
                {
                    isFirst = false;
                    url += "id=" + QueryStringid;
                }
                if (key == "selectpaging1order")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "selectpaging1order=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&selectpaging1order=" + HttpUtility.UrlEncode(value);
                    }
                }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1order))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                    }
                    else
                    {
                        url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                    }
                }
                if (key == "selectpaging1pageno")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "selectpaging1pageno=" + value;
                    }
                    else
                    {
                        url += "&selectpaging1pageno=" + value;
                    }
                }
                else if (!String.IsNullOrEmpty(QueryStringselectpaging1pageno))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
                    }
                    else
                    {
                        url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
                    }
                }
            }
            return url;
        }

//Control1 method  - Begin

        private void Control1(StringBuilder result)
        {
            //if
            //验证用户服务器录入信息
            if (CurrentContext.GetApplication("userserverfirstclienturl") == null)
            {
                string path = HttpContext.Current.Request.Url.AbsoluteUri;
                if (path.IndexOf('?') > -1) { path = path.Substring(0, path.IndexOf('?')); }
                path = path.Substring(0, path.LastIndexOf('/') + 1);
                XmlDocument doc = ConfigFile.Read(_physicalApplicationPath + "application.config");
                //if
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    // The admin server URL follows the same rules as elsewhere: empty means the
                    // parent directory, a leading '/' means a path on this host, and text without
                    // "://" is taken relative to the parent.
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = path + "../";
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string host = path.Substring(path.IndexOf("://") + 3);
                            serverUrl = path.Substring(0, path.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf("://") < 0)
                        {
                            serverUrl = path + "../" + serverUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        HttpContext.Current.Application["adminserverkey"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userserverurl") == null)
                {
                    HttpContext.Current.Application["userserverurl"] = path + "../";
                    HttpContext.Current.Application["userserverkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["userservervector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }
                HttpContext.Current.Application["userserverfirstclienturl"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;
                HttpContext.Current.Application["userserveraccountkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
                HttpContext.Current.Application["userserveraccountvector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;
                // Boolean.Parse accepts only "true" or "false" (any case), so other text in these
                // attributes throws here.
                HttpContext.Current.Application["userserverischeckaccountregister"] = Boolean.Parse(doc.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
                HttpContext.Current.Application["userserverischeckaccountupdate"] = Boolean.Parse(doc.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
                HttpContext.Current.Application["userserverenableuploadphoto"] = Boolean.Parse(doc.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
            }

        }

//Control1 method  - End

//Control2 method  - Begin

        private void Control2(StringBuilder result)
        {
            //if
            //对登录状态进行处理
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                //if
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        string accountData = Security.AESDecrypt(
                            CurrentContext.GetCookie("adminserveraccount", "data"),
                            CurrentContext.GetApplicationString("adminserverkey"),
                            CurrentContext.GetApplicationString("adminservervector"));
                        string reloginData = Security.AESEncrypt(
                            accountData + "," + System.DateTime.Now.ToString(),
                            CurrentContext.GetApplicationString("adminserverkey"),
                            CurrentContext.GetApplicationString("adminservervector"),
                            true
                            );
                        string reloginReply = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
                        if (reloginReply != "")
                        {
                            // Only the first comma-separated field of the reply is parsed as the
                            // account id, for example "12,x" gives 12.
                            HttpContext.Current.Session["adminserveraccountid"] = Int32.Parse(reloginReply.Split(',')[0]);
                            HttpContext.Current.Session["adminserveraccountname"] = accountData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // Removes any cookie of that name already queued on the response, then
                            // queues an empty replacement with the same name.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            // For a DNS host name of two or more labels the cookie domain is the
                            // last two labels, so "a.b.c" gives ".b.c"; for IP addresses or
                            // single-label hosts it is empty.
                            cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                            cookie.Path = "/";
                            cookie.Expires = System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            string tmpStr = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                            // The back URL is the user server root, "admin/" and this page URL
                            // without its trailing '?' or '&'.
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + tmpStr));
                        }
                    }
                    catch
                    {
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string tmpStr = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + tmpStr));
                    }
                }
                else
                {
                    string tmpStr = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + tmpStr));
                }
            }

        }

//Control2 method  - End

//Control3 method  - Begin

        private void Control3(StringBuilder result)
        {
            result.Append(@"
");
            // Dispatches on _action; a value that matches no case does nothing and leaves _message
            // empty.
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "addaccount":
                        // Multi-valued form fields are joined with commas. The first uploaded file
                        // is read, so the form must post one.
                        _actionResult = Action.AddAccount(ref _message,
                         _physicalApplicationPath, Text.Join(Formaccountname, ","),
                         CurrentContext.GetApplicationString("userserveraccountkey"),
                         CurrentContext.GetApplicationString("userserveraccountvector"), Text.Join(Formintroduction, ","),
                         HttpContext.Current.Request.Files[0].InputStream, Text.Join(Formqq, ","), Text.Join(Formsex, ","));
                        break;
                    case "updateaccount":
                        // Unlike most actions, this one and deleteaccountphoto take the account
                        // from the "id" parameter rather than "_id".
                        _actionResult = Action.UpdateAccount(ref _message,
                         _physicalApplicationPath, Int32.Parse(QueryStringid),
                         Text.Join(Formintroduction, ","), HttpContext.Current.Request.Files[0].InputStream, Text.Join(Formqq, ","),
                         Text.Join(Formsex, ","));
                        break;
                    case "openaccount":
                        _actionResult = Action.OpenAccount(ref _message,
                         Int32.Parse(QueryString_id));
                        break;
                    case "closeaccount":
                        _actionResult = Action.CloseAccount(ref _message,
                         Int32.Parse(QueryString_id));
                        break;
                    case "passaccount":
                        // A single account comes from "_id"; without it the checked ids from the
                        // form are used as a batch. The same rule holds for the next three
                        // actions.
                        if (QueryString_id == null)
                        {
                            _actionResult = Action.PassAccount(ref _message,
                             Convert.ToInt(Formid));
                        }
                        else
                        {
                            _actionResult = Action.PassAccount(ref _message,
                             Int32.Parse(QueryString_id));
                        }
                        break;
                    case "unpassaccount":
                        if (QueryString_id == null)
                        {
                            _actionResult = Action.UnPassAccount(ref _message,
                             Convert.ToInt(Formid));
                        }
                        else
                        {
                            _actionResult = Action.UnPassAccount(ref _message,
                             Int32.Parse(QueryString_id));
                        }
                        break;
                    case "passaccountupdate":
                        if (QueryString_id == null)
                        {
                            _actionResult = Action.PassAccountUpdate(ref _message,
                             _physicalApplicationPath, Convert.ToInt(Formid));
                        }
                        else
                        {
                            _actionResult = Action.PassAccountUpdate(ref _message,
                             _physicalApplicationPath, Int32.Parse(QueryString_id));
                        }
                        break;
                    case "unpassaccountupdate":
                        if (QueryString_id == null)
                        {
                            _actionResult = Action.UnPassAccountUpdate(ref _message,
                             Convert.ToInt(Formid));
                        }
                        else
                        {
                            _actionResult = Action.UnPassAccountUpdate(ref _message,
                             Int32.Parse(QueryString_id));
                        }
                        break;
                    case "resetaccountpassword":
                        // Int32.Parse throws when "_id" is missing or not numeric, and so does
                        // every case that parses it.
                        _actionResult = Action.ResetAccountPassword(ref _message,
                         Int32.Parse(QueryString_id),
                         CurrentContext.GetApplicationString("userserveraccountkey"),
                         CurrentContext.GetApplicationString("userserveraccountvector"));
                        break;
                    case "deleteaccount":
                        _actionResult = Action.DeleteAccount(ref _message,
                         _physicalApplicationPath, Int32.Parse(QueryString_id));
                        break;
                    case "deleteaccountphoto":
                        _actionResult = Action.DeleteAccountPhoto(ref _message,
                         _physicalApplicationPath, Int32.Parse(QueryStringid));
                        break;
                }
            }
        }

//Control3 method  - End

//SelectPaging1 method - Begin

        private void SelectPaging1(StringBuilder result)
        {
            // A table is rendered only when BeginSelectPaging1 returned a result; otherwise the
            // empty-list tip is shown.
            if (BeginSelectPaging1())
            {
                result.Append(@"
<div class=""datagrid"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th>");
                // Each header uses three exclusive tests. When the column is sorted ascending it
                // shows ▲ and links to descending. When sorted descending it shows ▼ and links to
                // the bare column name, which sorts ascending. Any other header links to
                // ascending. Example: order "Sex desc" makes the sex header show ▼ and link to
                // "Sex".
                if (_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "AccountName desc"));
                    result.Append(@""">账号▲</a>");
                }
                if (_selectPaging1OrderColumnName == "accountname" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "AccountName"));
                    result.Append(@""">账号▼</a>");
                }
                if (_selectPaging1OrderColumnName != "accountname")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "AccountName asc"));
                    result.Append(@""">账号</a>");
                }
                result.Append(@"</th>
<th width=""40"">");
                if (_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "Sex desc"));
                    result.Append(@""">性别▲</a>");
                }
                if (_selectPaging1OrderColumnName == "sex" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "Sex"));
                    result.Append(@""">性别▼</a>");
                }
                if (_selectPaging1OrderColumnName != "sex")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "Sex asc"));
                    result.Append(@""">性别</a>");
                }
                result.Append(@"</th>
<th width=""80"">");
                if (_selectPaging1OrderColumnName == "qq" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "QQ desc"));
                    result.Append(@""">QQ▲</a>");
                }
                if (_selectPaging1OrderColumnName == "qq" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "QQ"));
                    result.Append(@""">QQ▼</a>");
                }
                if (_selectPaging1OrderColumnName != "qq")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "QQ asc"));
                    result.Append(@""">QQ</a>");
                }
                result.Append(@"</th>
<th width=""70"">");
                if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "ID desc"));
                    result.Append(@""">注册时间▲</a>");
                }
                if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "ID"));
                    result.Append(@""">注册时间▼</a>");
                }
                if (_selectPaging1OrderColumnName != "id")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "ID asc"));
                    result.Append(@""">注册时间</a>");
                }
                result.Append(@"</th>
<th width=""100"">审核</th>
</tr>
</thead>
<tbody>
");
                // Each pass writes up to two rows, one plain and one striped. Five rows are
                // written as (0,1), (2,3), (4).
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
<tbody>
</table>
");
                SelectPaging1PagingNo1(result);
                result.Append(@"
</div>
");
                result.Append(@"
");
                // The paged data is released as soon as the table and pager are written.
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            else
            {
                result.Append(@"<p class=""tip"">暂时还没有待审核的新用户</p>");
            }
        }

        /// <summary>
        /// Accepts only an optional direction after one of four columns. "QQ desc" and "ID" pass.
        /// "name desc" fails, and so does "Sex  asc", whose double space makes three parts. The
        /// column is compared lower-cased but the direction is not, so "ID DESC" fails. An empty or
        /// null order passes.
        /// </summary>
        private static bool IsAllowedSelectPaging1Order(string order)
        {
            if (String.IsNullOrEmpty(order)) { return true; }
            string[] parts = order.Split(new char[] { ' ' });
            if (parts.Length > 2) { return false; }
            string column = parts[0].ToLower();
            if (column != "accountname" && column != "sex" && column != "qq" && column != "id") { return false; }
            return parts.Length == 1 || parts[1] == "asc" || parts[1] == "desc";
        }

        private bool BeginSelectPaging1()
        {
            Data.Connection connectionhailiuserserver = _connectionhailiuserserver;
            string selectPaging1FromTable = @"Account";
            string selectPaging1ColumnName = @"AccountName,Sex,QQ,ID,createdate";
            // Only accounts whose IsPassed is false are listed; the literal for false is formatted
            // for the connection's database type.
            string selectPaging1Criteria = @"IsPassed=" + Data.FieldValue.Bool(connectionhailiuserserver.Type, false) + @"";
            _selectPaging1Order = @"ID asc";
            if (QueryStringselectpaging1order != null)
            {
                _selectPaging1Order = QueryStringselectpaging1order;
                _selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
                // The order is URL-decoded before the check; anything the check refuses falls back
                // to "ID asc".
                if (!IsAllowedSelectPaging1Order(_selectPaging1Order)) { _selectPaging1Order = @"ID asc"; }
            }
            // An empty order passes the check and skips this block. The column name then stays
            // unset and no header shows an arrow.
            if (!String.IsNullOrEmpty(_selectPaging1Order))
            {
                string[] order = _selectPaging1Order.Split(new char[] { ',' })[0].Split(new char[] { ' ' });
                _selectPaging1OrderColumnName = order[0].ToLower();
                _selectPaging1OrderIsAsc = order.Length == 1 || order[1] == "asc";
            }
            _selectPaging1Order = Data.SqlString.FormatOrder(connectionhailiuserserver.Type, _selectPaging1Order);
            bool selectPaging1Distinct = false;
            // Five accounts per page; a non-numeric page number makes Int32.Parse throw.
            int selectPaging1PageSize = 5;
            int selectPaging1PageNo = 1;
            if (QueryStringselectpaging1pageno != null)
            {
                selectPaging1PageNo = Int32.Parse(QueryStringselectpaging1pageno);
            }
            string selectPaging1CountSql = Data.SqlString.SelectValue(connectionhailiuserserver.Type, selectPaging1FromTable, @"count(ID)", selectPaging1Criteria, @"", @"");
            int selectPaging1CountValue = connectionhailiuserserver.SelectInt(selectPaging1CountSql);
            // A negative page number picks a random page. Twelve rows give 12 / 5 = 2 and a
            // remainder, so three pages and a call to Random.Next(1, 4). Page 0 is not negative
            // and passes through unchanged.
            if (selectPaging1PageNo < 0)
            {
                int pageCount = selectPaging1CountValue / selectPaging1PageSize;
                if (selectPaging1CountValue % selectPaging1PageSize > 0) { pageCount++; }
                if (pageCount > 1)
                {
                    selectPaging1PageNo = Random.Next(1, pageCount + 1);
                }
                else
                {
                    selectPaging1PageNo = 1;
                }
            }
            string selectPaging1PKColumnName = String.Empty;
            selectPaging1PKColumnName = @"ID";
            string selectPaging1Sql = Data.SqlString.SelectPaging(connectionhailiuserserver.Type, selectPaging1FromTable, selectPaging1ColumnName, selectPaging1Criteria, _selectPaging1Order, selectPaging1Distinct, selectPaging1PageSize, selectPaging1PageNo, selectPaging1CountValue, selectPaging1PKColumnName);
            _selectPaging1 = connectionhailiuserserver.SelectPaging(selectPaging1Sql, selectPaging1CountValue, selectPaging1PageNo, selectPaging1PageSize);
            return _selectPaging1 != null;
        }

        private void SelectPaging1Rows1Row1(StringBuilder result)
        {
            result.Append(@"
<tr>
<td>");
            // Marks the row whose ID equals the "id" parameter; that parameter is parsed again for
            // every row.
            if (QueryStringid != null && Int32.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
            {
                result.Append(@"<font color=""green"">▶</font>");
            }
            result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"""/><a href=""");
            result.Append(_idUrl);
            result.Append(@"=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@""">");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
            result.Append(@"</a></td>
<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString()));
            result.Append(@"</td>
<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["QQ"].ToString()));
            result.Append(@"</td>
<td>
");
            // Only the first matching branch writes a date. Accounts created today show hour and
            // minute; accounts created earlier this year show month-day; older accounts show
            // year-month-day, without zero padding.
            _choose1IsBreak = false;
            result.Append(@"
");
            if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
            {
                _choose1IsBreak = true;
                _dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat1 != null)
                {
                    result.Append((_dateFormat1).GetHour(2));
                    result.Append(@":");
                    result.Append((_dateFormat1).GetMinute(2));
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
                    result.Append((_dateFormat2).Value.Month.ToString());
                    result.Append(@"-");
                    result.Append((_dateFormat2).Value.Day.ToString());
                }
            }
            result.Append(@"
");
            if (!_choose1IsBreak)
            {
                _dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat3 != null)
                {
                    result.Append((_dateFormat3).Value.Year.ToString());
                    result.Append(@"-");
                    result.Append((_dateFormat3).Value.Month.ToString());
                    result.Append(@"-");
                    result.Append((_dateFormat3).Value.Day.ToString());
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
<td><a href=""#"" onclick=""UrlActionConfirm('审核(通过)','");
            // The action URL keeps the current id, order and page, so the list stays in place
            // after the action. The link runs through UrlActionConfirm.
            result.Append(__actionUrl);
            result.Append(@"=passaccount&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">通过</a> / <a href=""#"" onclick=""UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append(@"=unpassaccount&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">不通过</a></td>
</tr>
");
        }

        /// <summary>
        /// Same row as SelectPaging1Rows1Row1, with the "stripe" class and its own flag and date
        /// fields.
        /// </summary>
        private void SelectPaging1Rows1Row2(StringBuilder result)
        {
            result.Append(@"
<tr class=""stripe"">
<td>");
            if (QueryStringid != null && Int32.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
            {
                result.Append(@"<font color=""green"">▶</font>");
            }
            result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"""/><a href=""");
            result.Append(_idUrl);
            result.Append(@"=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@""">");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
            result.Append(@"</a></td>
<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString()));
            result.Append(@"</td>
<td>");
            result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["QQ"].ToString()));
            result.Append(@"</td>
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
                    result.Append((_dateFormat4).GetHour(2));
                    result.Append(@":");
                    result.Append((_dateFormat4).GetMinute(2));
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
                    result.Append((_dateFormat5).Value.Month.ToString());
                    result.Append(@"-");
                    result.Append((_dateFormat5).Value.Day.ToString());
                }
            }
            result.Append(@"
");
            if (!_choose2IsBreak)
            {
                _dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
                if (_dateFormat6 != null)
                {
                    result.Append((_dateFormat6).Value.Year.ToString());
                    result.Append(@"-");
                    result.Append((_dateFormat6).Value.Month.ToString());
                    result.Append(@"-");
                    result.Append((_dateFormat6).Value.Day.ToString());
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
<td><a href=""#"" onclick=""UrlActionConfirm('审核(通过)','");
            result.Append(__actionUrl);
            result.Append(@"=passaccount&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">通过</a> / <a href=""#"" onclick=""UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append(@"=unpassaccount&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">不通过</a></td>
</tr>
");
        }

        /// <summary>
        /// More than ten pages show a ten-link window. Pages 1 to 6 show links 1 to 10. Otherwise
        /// the window is centred as page-5 to page+4 while page+4 is below the page count, and is
        /// the last ten pages after that. Example with 20 pages: page 8 shows 3 to 12, and page 18
        /// shows 11 to 20. Ten pages or fewer show all of them.
        /// </summary>
        private void SelectPaging1PagingNo1(StringBuilder result)
        {
            if (_selectPaging1.PageCount > 10)
            {
                if (_selectPaging1.PageNo > 6)
                {
                    if (_selectPaging1.PageNo + 4 < _selectPaging1.PageCount)
                    {
                        _selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 5;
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
                result.Append(@"
<div class=""pager"">
");
                // First and previous links, like next and last below, appear only when there are
                // more than ten pages and the current page is not at that end.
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
                // Links before the current page, the current page as a span, then links up to the
                // window end.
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

//SelectPaging1 method - End

//SelectRow1 method - Begin

        private void SelectRow1(StringBuilder result)
        {
            if (BeginSelectRow1())
            {
                result.Append(@"
<table style=""float:left"">
<tr><td>账号:</td><td><input type=""text"" name=""accountname"" value=""");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
                result.Append(@""" class=""textbox"" disabled/></td></tr>
<tr><td>性别:</td><td>");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["Sex"].ToString()));
                result.Append(@"</td></tr>
");
                // An empty PhotoPath shows the default image; otherwise the stored path is used
                // with the current time appended, so the image URL changes on every render.
                if (_selectRow1["PhotoPath"].ToString() == "")
                {
                    result.Append(@"
<tr><td>头　像:</td><td><img src=""../images/photo.gif""/></td></tr>
");
                }
                result.Append(@"
");
                if (_selectRow1["PhotoPath"].ToString() != "")
                {
                    result.Append(@"
<tr><td>头　像:</td><td><img src=""../");
                    result.Append(HttpUtility.HtmlEncode(_selectRow1["PhotoPath"].ToString()));
                    result.Append(@"?random=");
                    result.Append(System.DateTime.Now.ToString());
                    result.Append(@"""/></td></tr>
");
                }
                result.Append(@"
<tr><td>QQ:</td><td><input type=""text"" name=""qq"" value=""");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["QQ"].ToString()));
                result.Append(@""" maxlength=""12"" class=""textbox"" disabled/></td></tr>
<tr><td>个人简介:</td><td><textarea name=""introduction"" disabled>");
                result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
                result.Append(@"</textarea></td></tr>
</table>
");
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
        }
        private bool BeginSelectRow1()
        {
            Data.Connection connectionhailiuserserver = _connectionhailiuserserver;
            string selectTable = @"Account";
            string selectColumn = @"accountname,sex,qq,introduction,photopath";
            // The account must match the id and still be unpassed, so a passed account shows no
            // detail panel.
            string selectCriteria = @"ID=" + Data.FieldValue.Int(connectionhailiuserserver.Type, Int32.Parse(QueryStringid)) + @" and IsPassed=" + Data.FieldValue.Bool(connectionhailiuserserver.Type, false);
            string selectOrder = @"";
            string selectKeyColumnName = @"ID";
            string selectSql = Data.SqlString.SelectRow(connectionhailiuserserver.Type, selectTable, selectColumn, selectCriteria, selectOrder, selectKeyColumnName);
            _selectRow1 = connectionhailiuserserver.SelectRow(selectSql);
            return _selectRow1 != null;
        }

//SelectRow1 method - End

    }
}
