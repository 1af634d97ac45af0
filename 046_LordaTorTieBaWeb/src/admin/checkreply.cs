using LordaTor;
using LordaTor.DBUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace LordaTor.TieBa.Web.admin
{
    public class checkreply : IDisposable
    {
        public StringBuilder Result = new StringBuilder(12272);

        public string QueryString_action;
        public string QueryString_id;

        public string QueryStringselectpaging1order;
        public string QueryStringselectpaging1pageno;

        public string[] Formid;

        private string _physicalApplicationPath;
        private string _directoryPath;

        private bool _isStaticMode;
        private string _generateFileExtension;

        private string __actionUrl;
        private string _Url;
        private Connection _connectionhailitieba;
        private DataPaging _selectPaging1;
        private string _selectPaging1Order;
        private int _selectPaging1PagingNo1BeginNo;
        private int _selectPaging1PagingNo1EndNo;
        private int _selectPaging1PagingNo1PL1No;
        private int _selectPaging1PagingNo1PR1No;
        private string _selectPaging1OrderColumnName;
        private bool _selectPaging1OrderIsAsc;
        private int _selectPaging1Rows1RowIndex;
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private bool _choose1IsBreak;
        private bool _choose2IsBreak;
        private bool _choose3IsBreak;
        private DateTime? _dateFormat1;
        private int _selectPaging1PagingNo2BeginNo;
        private int _selectPaging1PagingNo2EndNo;
        private int _selectPaging1PagingNo2PL1No;
        private int _selectPaging1PagingNo2PR1No;
        private bool _actionResult;
        private string _message;

        public checkreply(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
            _connectionhailitieba = ConnectionPool.GetConnection("hailitieba");
        }

        ~checkreply()
        {
            Dispose(false);
        }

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
            _Url = GetBaseUrl(null);
            __actionUrl = GetBaseUrl("_action") + "_action";

            StringBuilder result = Result;

            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }

            Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>示例贴吧 1.5</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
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
<li><a href=""listalltopic.ashx"" target=""_self"">贴吧看点</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboard.ashx"" target=""_self"">审核贴吧创建</a></li>
<li class=""divide"">|</li>
<li><a href=""checktopic.ashx"" target=""_self"">审核主题</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checkreply.ashx"" target=""_self"">审核回复</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboardmember.ashx"" target=""_self"">审核会员申请</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboardmanager.ashx"" target=""_self"">审核吧主申请</a></li>
<li class=""divide"">|</li>
<li><a href=""listboard.ashx"" target=""_self"">权限设置</a></li>
<li class=""divide"">|</li>
");
            if ((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001)
            {
                result.Append(@"
<li><a href=""setting.ashx"" target=""_self"">基本设置</a></li>
<li class=""divide"">|</li>
");
            }
            result.Append(@"
</ul>
</div>

");
            SelectPaging1(result);
            result.Append(@"

<div id=""message"">
");
            if (_actionResult && !string.IsNullOrEmpty(_message))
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
            if (!_actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append(@"
<script>ShowMessageDialog(""提示"",""");
                result.Append(_message);
                result.Append(@""");</script>
");
            }
        }

        private string GetBaseUrl(string key)
        {
            string url = _directoryPath + "checkreply.ashx?";
            bool isFirst = true;
            if (key != "selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                isFirst = false;
                url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
            }
            if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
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
            if (!isFirst)
            {
                url += "&";
            }
            return url;
        }

        private string GetUrl(string key, string value)
        {
            string url;
            if (_isStaticMode)
            {
                url = "checkreply";
                if (key == "selectpaging1order")
                {
                    url += "selectpaging1order" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
                {
                    url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
                }
                if (key == "selectpaging1pageno")
                {
                    url += "selectpaging1pageno" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
                {
                    url += "selectpaging1pageno" + QueryStringselectpaging1pageno;
                }
                url += _generateFileExtension;
                return url;
            }
            url = "checkreply.ashx?";
            bool isFirst = true;
            if (key == "selectpaging1order")
            {
                isFirst = false;
                url += "selectpaging1order=" + HttpUtility.UrlEncode(value);
            }
            else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
            {
                isFirst = false;
                url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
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
            else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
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
            return url;
        }

        private void Control1(StringBuilder result)
        {
            if (CurrentContext.GetApplication("htiebaadminurl") == null)
            {
                string thisFileFullName = HttpContext.Current.Request.Url.AbsoluteUri;
                if (thisFileFullName.IndexOf('?') > -1)
                {
                    thisFileFullName = thisFileFullName.Substring(0, thisFileFullName.IndexOf('?'));
                }
                string thisfilePath = thisFileFullName.Substring(0, thisFileFullName.LastIndexOf('/') + 1);

                System.Xml.XmlDocument xmlDocument = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");

                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = thisfilePath + "../";
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPath = thisFileFullName.Substring(thisFileFullName.IndexOf("://") + 3);
                            serverUrl = thisFileFullName.Substring(0, thisFileFullName.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf("://") < 0)
                        {
                            serverUrl = thisfilePath + "../" + serverUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
                }

                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverUrl = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = thisfilePath + "../";
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPath = thisFileFullName.Substring(thisFileFullName.IndexOf("://") + 3);
                            serverUrl = thisFileFullName.Substring(0, thisFileFullName.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf("://") < 0)
                        {
                            serverUrl = thisfilePath + "../" + serverUrl;
                        }
                        HttpContext.Current.Application["userserverurl"] = serverUrl;
                        HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["nextclienturl"].Value;
                }

                if (CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string serverUrl = xmlDocument.GetElementsByTagName("advertisementserver")[0].Attributes["serverurl"].Value;
                    if (serverUrl == "")
                    {
                        serverUrl = thisfilePath + "../";
                    }
                    else if (serverUrl[0] == '/')
                    {
                        string hostPath = thisFileFullName.Substring(thisFileFullName.IndexOf("://") + 3);
                        serverUrl = thisFileFullName.Substring(0, thisFileFullName.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + serverUrl;
                    }
                    else if (serverUrl.IndexOf("://") < 0)
                    {
                        serverUrl = thisfilePath + "../" + serverUrl;
                    }
                    HttpContext.Current.Application["advertisementserverurl"] = serverUrl;
                }

                if (CurrentContext.GetApplication("htiebaurl") == null)
                {
                    HttpContext.Current.Application["htiebaurl"] = thisfilePath + "../";
                }
                HttpContext.Current.Application["htiebaadminurl"] = thisfilePath;
            }
        }

        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        string accountInfo = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string data = Security.AESEncrypt(accountInfo + "," + System.DateTime.Now, CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        string reloginResult = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
                        if (reloginResult != "")
                        {
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(',')[0]);
                            HttpContext.Current.Session["adminserveraccountname"] = accountInfo.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                            cookie.Path = HttpContext.Current.Request.ApplicationPath;
                            cookie.Expires = System.DateTime.Now.AddDays(1.0);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            string url = _Url.TrimEnd('?').TrimEnd('&');
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + url));
                        }
                    }
                    catch
                    {
                        System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                        cookie.Path = HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires = System.DateTime.Now.AddDays(1.0);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string url = _Url.TrimEnd('?').TrimEnd('&');
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + url));
                    }
                }
                else
                {
                    string url = _Url.TrimEnd('?').TrimEnd('&');
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + url));
                }
            }
        }

        private void Control3(StringBuilder result)
        {
            result.Append(@"
");
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "passreply":
                    {
                        if (QueryString_id != null)
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.PassReply(ref _message, int.Parse(QueryString_id));
                        }
                        else
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.PassReply(ref _message, Convert.ToInt(Formid));
                        }
                    }
                    break;
                    case "unpassreply":
                    {
                        if (QueryString_id != null)
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.UnPassReply(ref _message, int.Parse(QueryString_id));
                        }
                        else
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.UnPassReply(ref _message, Convert.ToInt(Formid));
                        }
                    }
                    break;
                    case "openreply":
                    {
                        _actionResult = LordaTor.TieBa.BLL.Action.OpenReply(ref _message, int.Parse(QueryString_id));
                    }
                    break;
                    case "closereply":
                    {
                        _actionResult = LordaTor.TieBa.BLL.Action.CloseReply(ref _message, int.Parse(QueryString_id));
                    }
                    break;
                    case "deletereply":
                    {
                        if (QueryString_id != null)
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.DeleteReply(ref _message, int.Parse(QueryString_id));
                        }
                        else
                        {
                            _actionResult = LordaTor.TieBa.BLL.Action.DeleteReply(ref _message, Convert.ToInt(Formid));
                        }
                    }
                    break;
                }
            }
        }

        private void Control4(StringBuilder result)
        {
            result.Append(@"<div id=""accountbar"">
<b>");
            result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
            result.Append(@"</b>|<a href=""../index.ashx"" target=""_blank"">贴吧首页</a>|<a href=""#"" onclick=""ShowUrlDialog('广告','");
            result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
            result.Append(@"admin/listadvertisement.ashx');"">广告</a>");
            if ((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001)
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
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=""http://www.vendor.example"" target=""_blank"">示例软件</a>
</div>");
        }

        private string UrlEncode1()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
            sb.Append(_Url.TrimEnd('?').TrimEnd('&'));
            return HttpUtility.UrlEncode(sb.ToString());
        }

        private string UrlEncode2()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
            sb.Append(_Url.TrimEnd('?').TrimEnd('&'));
            return HttpUtility.UrlEncode(sb.ToString());
        }

        private void SelectPaging1(StringBuilder result)
        {
            if (BeginSelectPaging1())
            {
                result.Append(@"
<div class=""replylist"">
<form name=""list"" method=""post"">
<div class=""footer"">
<ul>
<li>共有<span class=""replynum"">");
                result.Append(_selectPaging1.RowsCount.ToString());
                result.Append(@"</span>篇贴子</li>
");
                SelectPaging1PagingNo1(result);
                result.Append(@"
</ul>
<div style=""float:right"">
");
                if (_selectPaging1OrderColumnName == "author" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "Author desc"));
                    result.Append(@""">按作者排序▲</a>");
                }
                if (_selectPaging1OrderColumnName == "author" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "Author"));
                    result.Append(@""">按作者排序▼</a>");
                }
                if (_selectPaging1OrderColumnName != "author")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "Author asc"));
                    result.Append(@""">按作者排序</a>");
                }
                result.Append(@"&nbsp;
");
                if (_selectPaging1OrderColumnName == "topicid" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "TopicID desc"));
                    result.Append(@""">按主题排序▲</a>");
                }
                if (_selectPaging1OrderColumnName == "topicid" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "TopicID"));
                    result.Append(@""">按主题排序▼</a>");
                }
                if (_selectPaging1OrderColumnName != "topicid")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "TopicID asc"));
                    result.Append(@""">按主题排序</a>");
                }
                result.Append(@"&nbsp;
");
                if (_selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "BoardID desc"));
                    result.Append(@""">按贴吧排序▲</a>");
                }
                if (_selectPaging1OrderColumnName == "boardid" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "BoardID"));
                    result.Append(@""">按贴吧排序▼</a>");
                }
                if (_selectPaging1OrderColumnName != "boardid")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "BoardID asc"));
                    result.Append(@""">按贴吧排序</a>");
                }
                result.Append(@"&nbsp;
");
                if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "ID desc"));
                    result.Append(@""">按回复时间排序▲</a>");
                }
                if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "ID"));
                    result.Append(@""">按回复时间排序▼</a>");
                }
                if (_selectPaging1OrderColumnName != "id")
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1order", "ID asc"));
                    result.Append(@""">按回复时间排序</a>");
                }
                result.Append(@"&nbsp;
</div>
</div>
");
                _selectPaging1Rows1RowIndex = 0;
                while (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
                {
                    SelectPaging1Rows1Row1(result);
                    _selectPaging1Rows1RowIndex++;
                }
                result.Append(@"
<div class=""footer"">
<ul>
<li>共有<span class=""replynum"">");
                result.Append(_selectPaging1.RowsCount.ToString());
                result.Append(@"</span>篇贴子</li>
");
                SelectPaging1PagingNo2(result);
                result.Append(@"
</ul>
<div class=""toolbar"">
<input type=""checkbox"" id=""ids"" onclick=""SelectAll(this,'id')""/><label for=""ids"">批量选贴</label>&nbsp;&nbsp;
<button type=""button"" onClick=""document.list.action='");
                result.Append(__actionUrl);
                result.Append(@"=passreply';FormActionConfirm('审核(通过)');"">选中贴子审核通过</button>
<button type=""button"" onClick=""document.list.action='");
                result.Append(__actionUrl);
                result.Append(@"=unpassreply';FormActionConfirm('审核(不通过)');"">选中贴子审核不通过</button>
</div>
</div>
</form>
</div>
");
                result.Append(@"
");
                _selectPaging1.Dispose();
                _selectPaging1 = null;
                return;
            }
            result.Append(@"<p class=""tip"">暂时没有待审核的回复</p>");
        }

        private static bool IsAllowedOrder(string order)
        {
            if (string.IsNullOrEmpty(order))
            {
                return true;
            }
            foreach (string part in order.Split(','))
            {
                string[] tokens = part.Trim().Split(' ');
                string column = tokens[0].ToLower();
                if (column != "author" && column != "topicid" && column != "boardid" && column != "id")
                {
                    return false;
                }
                if (tokens.Length > 2 || (tokens.Length == 2 && tokens[1].ToLower() != "asc" && tokens[1].ToLower() != "desc"))
                {
                    return false;
                }
            }
            return true;
        }

        private bool BeginSelectPaging1()
        {
            Connection conn = _connectionhailitieba;
            string table = "reply";
            string columns = "Author,TopicID,BoardID,ID,floor,userid,imageurl,mediaurl,linkurl,content,createdate";
            string condition = "IsPassed=" + FieldValue.Bool(conn.Type, false) + " and Floor>1";
            _selectPaging1Order = "ID asc";
            if (QueryStringselectpaging1order != null)
            {
                _selectPaging1Order = QueryStringselectpaging1order.ToString();
                _selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
                if (!IsAllowedOrder(_selectPaging1Order))
                {
                    _selectPaging1Order = "ID asc";
                }
            }
            if (!string.IsNullOrEmpty(_selectPaging1Order))
            {
                string[] _order = _selectPaging1Order.Split(',')[0].Split(' ');
                _selectPaging1OrderColumnName = _order[0].ToLower();
                _selectPaging1OrderIsAsc = (_order.Length == 1 || _order[1] == "asc");
            }
            _selectPaging1Order = SqlString.FormatOrder(conn.Type, _selectPaging1Order);
            bool isDistinct = false;
            int pageSize = 5;
            int pageNo = 1;
            if (QueryStringselectpaging1pageno != null)
            {
                pageNo = int.Parse(QueryStringselectpaging1pageno.ToString());
            }
            string rowsSql = SqlString.SelectValue(conn.Type, table, "count(ID)", condition, "", "");
            int rowsCount = conn.SelectInt(rowsSql);
            if (pageNo < 0)
            {
                int pageCount = rowsCount / pageSize;
                if (rowsCount % pageSize > 0)
                {
                    pageCount++;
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
            string pagingRelateColumn = "ID";
            string pagingSql = SqlString.SelectPaging(conn.Type, table, columns, condition, _selectPaging1Order, isDistinct, pageSize, pageNo, rowsCount, pagingRelateColumn);
            _selectPaging1 = conn.SelectPaging(pagingSql, rowsCount, pageNo, pageSize);
            return (_selectPaging1 != null);
        }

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
                result.Append(@"
<li class=""pager"">
");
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
                result.Append(@"<span class=""tP"">");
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
</li>
");
            }
        }

        private void SelectPaging1Rows1Row1(StringBuilder result)
        {
            result.Append(@"
<div class=""reply"">
<table>
<tbody>
<tr>
");
            if (System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"]) > 0)
            {
                result.Append(@"
<td class=""author"" valign=""top"" nowrap=""nowrap"">
<input type=""checkbox"" name=""id"" id=""");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(@""" value=""");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(@"""/><label for=""");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(@""">选中贴子</label><br/><br/>
<ul>
<li class=""photo"">
<a href=""../user.ashx?id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append(@""" target=""_blank""><img src=""");
                result.Append(CurrentContext.GetApplicationString("userserverurl"));
                result.Append(@"getaccountphoto.ashx?id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append(@"""/></a>
</li>
<li class=""name""><a href=""../user.ashx?id=");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
                result.Append(@""" target=""_blank"">");
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append(@"</a></li>
</ul>
</td>
");

            }

            result.Append(@"
");
            if (System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"]) == 0)
            {
                result.Append(@"
<td class=""guest"" valign=""top"" nowrap=""nowrap"">
<input type=""checkbox"" name=""id"" id=""");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(@""" value=""");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(@"""/><label for=""");
                result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(@""">选中贴子</label><br/><br/>
");
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
                result.Append(@"
</td>
");

            }

            result.Append(@"
<td valign=""top"" title=""");
            DataRow1(result);
            DataRow2(result);
            result.Append(@""">
<div class=""content"">
<a name=""");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"""></a>
<p class=""floor"">");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Floor"].ToString());
            result.Append(@"楼</p>
");
            if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
            {
                result.Append(@"
");
                _choose1IsBreak = false;
                result.Append(@"
");
                if (!_choose1IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString().StartsWith("upload/"))
                {
                    _choose1IsBreak = true;
                    result.Append(@"<img src=""../");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString()));
                    result.Append(@"""/>");
                }
                result.Append(@"
");
                if (!_choose1IsBreak)
                {
                    result.Append(@"<img src=""");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString()));
                    result.Append(@"""/>");
                }
                result.Append(@"
");
                result.Append(@"
<br/>
");

            }

            result.Append(@"
");
            if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString() != "")
            {
                result.Append(@"
");
                _choose2IsBreak = false;
                result.Append(@"
");
                if (!_choose2IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString().StartsWith("upload/"))
                {
                    _choose2IsBreak = true;
                    result.Append(@"<embed src=""../");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString()));
                    result.Append(@""" autostart=""false"" wmode=""opaque"" allowfullscreen=""true"" allowscriptaccess=""always"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>");
                }
                result.Append(@"
");
                if (!_choose2IsBreak)
                {
                    result.Append(@"<embed src=""");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString()));
                    result.Append(@""" autostart=""false"" wmode=""opaque"" allowfullscreen=""true"" allowscriptaccess=""never"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>");
                }
                result.Append(@"
");
                result.Append(@"
<br/>
");

            }

            result.Append(@"
");
            if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString() != "")
            {
                result.Append(@"
");
                _choose3IsBreak = false;
                result.Append(@"
");
                if (!_choose3IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString().StartsWith("upload/"))
                {
                    _choose3IsBreak = true;
                    result.Append(@"<a href=""../");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString()));
                    result.Append(@""" target=""_blank"">");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString()));
                    result.Append(@"</a>");
                }
                result.Append(@"
");
                if (!_choose3IsBreak)
                {
                    result.Append(@"<a href=""");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString()));
                    result.Append(@""" target=""_blank"">");
                    result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString()));
                    result.Append(@"</a>");
                }
                result.Append(@"
");
                result.Append(@"
<br/>
");

            }

            result.Append(@"
");
            if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Content"].ToString() != "")
            {
                result.Append(@"
<div>");
                result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Content"].ToString()).Replace("\r\n", "<br/>").Replace(" ", "&nbsp;"));
                result.Append(@"</div>
<br/>
");

            }

            result.Append(@"
</div>
</td>
</tr>
<tr>
<td colspan=""2"" class=""info"">
<ul>
<li>");
            _dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
            if (_dateFormat1 != null)
            {
                result.Append(((DateTime)_dateFormat1).Value.Year.ToString());
                result.Append("-");
                result.Append(((DateTime)_dateFormat1).Value.Month.ToString());
                result.Append("-");
                result.Append(((DateTime)_dateFormat1).Value.Day.ToString());
                result.Append(" ");
                result.Append(_dateFormat1.GetHour(2));
                result.Append(":");
                result.Append(_dateFormat1.GetMinute(2));
            }
            result.Append(@"</li>
<li><a href=""#"" onClick=""UrlActionConfirm('审核(通过)','");
            result.Append(__actionUrl);
            result.Append(@"=passreply&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">通过</a> / <a href=""#"" onClick=""UrlActionConfirm('审核(不通过)','");
            result.Append(__actionUrl);
            result.Append(@"=unpassreply&_id=");
            result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(@"')"">不通过</a></li>
</ul>
</td>
</tr>
</tbody>
</table>
</div>
<div class=""replysplit""><div class=""splitline""></div></div>
");

        }

        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
            if (_dataRow1 != null)
            {
                result.Append(@"所属贴吧:");
                result.Append(HtmlEncode1());
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }

        }

        private string HtmlEncode1()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow1["BoardName"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }

        private void DataRow2(StringBuilder result)
        {
            _dataRow2 = LordaTor.TieBa.BLL.Utility.GetTopic(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopicID"]));
            if (_dataRow2 != null)
            {
                result.Append(@",所属主题:");
                result.Append(HtmlEncode2());
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }

        }

        private string HtmlEncode2()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_dataRow2["Title"].ToString());
            return HttpUtility.HtmlEncode(sb.ToString());
        }

        private void SelectPaging1PagingNo2(StringBuilder result)
        {
            if (_selectPaging1.PageCount > 10)
            {
                if (_selectPaging1.PageNo > 5)
                {
                    if (_selectPaging1.PageNo + 5 < _selectPaging1.PageCount)
                    {
                        _selectPaging1PagingNo2BeginNo = _selectPaging1.PageNo - 4;
                        _selectPaging1PagingNo2EndNo = _selectPaging1PagingNo2BeginNo + 9;
                    }
                    else
                    {
                        _selectPaging1PagingNo2EndNo = _selectPaging1.PageCount;
                        _selectPaging1PagingNo2BeginNo = _selectPaging1PagingNo2EndNo - 9;
                    }
                }
                else
                {
                    _selectPaging1PagingNo2BeginNo = 1;
                    _selectPaging1PagingNo2EndNo = 10;
                }
            }
            else
            {
                _selectPaging1PagingNo2BeginNo = 1;
                _selectPaging1PagingNo2EndNo = _selectPaging1.PageCount;
            }
            if (_selectPaging1.PageCount > 1)
            {
                result.Append(@"
<li class=""pager"">
");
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
                _selectPaging1PagingNo2PL1No = _selectPaging1PagingNo2BeginNo;
                while (_selectPaging1PagingNo2PL1No < _selectPaging1.PageNo)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo2PL1No.ToString()));
                    result.Append(@""">");
                    result.Append(_selectPaging1PagingNo2PL1No.ToString());
                    result.Append(@"</a>");
                    _selectPaging1PagingNo2PL1No++;
                }
                result.Append(@"<span class=""tP"">");
                result.Append(_selectPaging1.PageNo.ToString());
                result.Append(@"</span>");
                _selectPaging1PagingNo2PR1No = _selectPaging1.PageNo + 1;
                while (_selectPaging1PagingNo2PR1No <= _selectPaging1PagingNo2EndNo)
                {
                    result.Append(@"<a href=""");
                    result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo2PR1No.ToString()));
                    result.Append(@""">");
                    result.Append(_selectPaging1PagingNo2PR1No.ToString());
                    result.Append(@"</a>");
                    _selectPaging1PagingNo2PR1No++;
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
</li>
");
            }
        }

    }
}
