/*
 * Renders the admin board-list page as HTML and first runs any board action named in the query
 * string. The caller sets the public QueryString and Form fields, then calls GenerateActivePage or
 * GenerateStaticPage. Both run Load, which clears the shared Result buffer and appends, in order:
 * URL setup (Control1), the login check (Control2), the action (Control3), the account bar, header
 * and tabs, the sortable table with its pager, the create form and the action message. Row helpers
 * read the current row from the shared _dataPaging1 and _dataPaging1Rows1RowIndex fields, so they
 * only work inside DataPaging1's loop.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using System.Text;
using System.IO;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Xml.XPath;
using LordaTor.TieBa.BLL;
using Action=LordaTor.TieBa.BLL.Action;

namespace LordaTor.TieBa.Web.admin
{
    /// <summary>
    /// Holds one request's inputs and rendering state. It is disposable because a DataPaging object
    /// may still be held if rendering stops before DataPaging1 releases it.
    /// </summary>
    public class index:IDisposable
    {
        /// <summary>
        /// Output buffer shared by every render step. Load clears it before writing, so calling a
        /// Generate method again on the same instance replaces the earlier page instead of
        /// appending to it. The StringBuilder returned by both Generate methods is this same
        /// object.
        /// </summary>
        public StringBuilder Result=new StringBuilder(19225);
        /// <summary>
        /// Raw query values set by the caller before generation. QueryString_action picks the case
        /// in Control3, QueryString_id names the board for most actions, and pageno, order and
        /// keyword feed paging, sorting and the links built by GetBaseUrl and GetUrl. A null value
        /// means the parameter was not given.
        /// </summary>
        public string QueryString_action;
        public string QueryString_id;
        public string QueryStringpageno;
        public string QueryStringorder;
        public string QueryStringkeyword;
        /// <summary>
        /// Posted form values, possibly several per name. Formboardname is joined with commas for
        /// addboard. Formid goes to pass and unpass when the query has no _id. Formkeyword is
        /// joined with commas when the query has no keyword.
        /// </summary>
        public string[] Formboardname;
        public string[] Formid;
        public string[] Formkeyword;
        /// <summary>
        /// Effective search keyword chosen in Load; the query keyword wins over the posted one. It
        /// stays null when neither is given, which DataPaging1 and the URL builders treat as no
        /// search.
        /// </summary>
        private string _requestkeyword;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chooses the link style in GetUrl: true yields flat file names for a saved page, false
        /// yields index.ashx query strings. Each Generate method sets it before calling Load.
        /// </summary>
        private bool _isStaticMode;
        /// <summary>
        /// Suffix appended to every static link and to the static file name, such as .htm. It is
        /// only consulted when _isStaticMode is true.
        /// </summary>
        private string _generateFileExtension;
        /// <summary>
        /// Prefix for action links, ending in _action so that rows can append =name&amp;_id=id.
        /// Because it comes from GetBaseUrl, it keeps the current page, order and keyword in every
        /// action link.
        /// </summary>
        private string __actionUrl;
        /// <summary>
        /// Link to the current page from GetBaseUrl(null). It is trimmed of a trailing ? or &amp;
        /// and sent as the return address to the login, password-change and exit pages.
        /// </summary>
        private string _Url;
        /// <summary>
        /// Board query result for this request; it is created and released inside DataPaging1, and
        /// released again by Dispose if still set. _dataPaging1Order holds the order text used only
        /// to choose the arrows on the column headers.
        /// </summary>
        private DataPaging _dataPaging1;private string _dataPaging1Order;
        /// <summary>
        /// Lowercased first column of the order text and whether it sorts ascending. Each header
        /// cell compares these to choose between a ▲ link, a ▼ link or a plain link.
        /// </summary>
        private string _dataPaging1OrderColumnName;
        private bool _dataPaging1OrderIsAsc;
        /// <summary>
        /// Index of the row that the row helpers and HtmlEncode2 to HtmlEncode11 read. They take no
        /// row argument, so this field must point at a valid row while they run.
        /// </summary>
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Set once a date branch in DataPaging1Rows1Row1 has printed, so later branches are
        /// skipped and only one date format appears per row. _choose2IsBreak does the same for
        /// DataPaging1Rows1Row2.
        /// </summary>
        private bool _choose1IsBreak;
        /// <summary>
        /// Parsed CreateDate values kept for the chosen date format of the first row style;
        /// _dateFormat4 to _dateFormat6 serve the alternate row style.
        /// </summary>
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private DateTime _dateFormat4;
        private DateTime _dateFormat5;
        private DateTime _dateFormat6;
        
        /// <summary>
        /// Page window for the pager. BeginNo and EndNo bound the numbered links, while PL1No and
        /// PR1No are the loop counters for the links left and right of the current page.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        /// <summary>
        /// Outcome of the action run by Control3 and the message it returned through its ref
        /// argument. Load shows a successful message inline and a failed one in a script dialog.
        /// Nothing is shown when no action ran, because _message then stays null.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// Stores the physical application path, where application.config is read from, and the
        /// directory prefix that GetBaseUrl puts before index.ashx.
        /// </summary>
        public index(string physicalApplicationPath,string directoryPath)
        {
            _physicalApplicationPath=physicalApplicationPath;
            _directoryPath=directoryPath;
        }
        /// <summary>
        /// Finalizer path: releases the paging object if Dispose was never called. isDisposing is
        /// not consulted, so both paths do the same work.
        /// </summary>
        ~index()
        {
            Dispose(false);
        }
        protected virtual void Dispose(bool isDisposing)
        {
            // Nulling the field after disposal makes a second call, from the finalizer or a
            // repeated Dispose, skip the object.
            if(_dataPaging1!=null)
            {
                _dataPaging1.Dispose();
                _dataPaging1=null;
            }
        }
        public void Dispose()
        {
            // SuppressFinalize stops the finalizer from repeating the release once it has been
            // done here.
            Dispose(true);GC.SuppressFinalize(this);
        }
        public StringBuilder GenerateActivePage()
        {
            // Dynamic mode: links built by GetUrl point at index.ashx with query parameters.
            _isStaticMode=false;
            Load();
            return Result;
        }
        public StringBuilder GenerateStaticPage(out string fileName,string extension)
        {
            // Static mode: the extension is stored before Load so every pager and sort link
            // rendered by GetUrl ends with it. The output file name is built the same way from the
            // current parameters; for example, page 3 with extension .htm gives indexpageno3.htm.
            _isStaticMode=true;
            _generateFileExtension=extension;
            Load();
            // GetUrl(null,null) keeps every current parameter, so the file name matches the page
            // just rendered.
            fileName=GetUrl(null,null);
            return Result;
        }
        private void Load()
        {
            // A query keyword takes precedence. Posted values are used only when it is missing,
            // and several posted keyword fields are joined by commas, so a and b give a,b.
            if(QueryStringkeyword!=null)
            {
                
                _requestkeyword=QueryStringkeyword;
                
                
            }
            else if(Formkeyword!=null)
            {
                
                _requestkeyword=string.Join(",",Formkeyword);
                
                
            }
            // _Url and __actionUrl are built before Control2, because its login redirect uses _Url
            // as the return address, and before any rows, because every action link starts with
            // __actionUrl. GetBaseUrl never excludes the key _action, so __actionUrl is the full
            // base URL with _action appended; with pageno 2 it ends in
            // index.ashx?pageno=2&_action.
            _Url=GetBaseUrl(null);
            __actionUrl=GetBaseUrl("_action")+"_action";
            StringBuilder result=Result;
            // Clears output left by a previous call so the buffer holds a single page.
            if(result.Length>0)
            {
                result.Remove(0,result.Length);
            }
            
            // Control1 fills the application-level server URLs used by the later steps. Control2
            // makes sure an admin session exists or redirects to login. Control3 runs the
            // requested action before the list is queried, so the table already reflects the
            // change.
            Control1(result);
            result.Append("\r\n");
            
            Control2(result);
            result.Append("\r\n");
            
            Control3(result);
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>星河贴吧 1.5</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
            
            Control4(result);
            result.Append("\r\n<table id=\"header\">\r\n<tr>\r\n<td><form name=\"searchboard\" method=\"post\" action=\"index.ashx\"><input type=\"text\" name=\"keyword\" value=\"");
            // The keyword is HTML-encoded because it sits inside a quoted value attribute; a null
            // or empty keyword leaves the box empty.
            result.Append(HtmlEncode1());
            result.Append("\" maxlength=\"30\"/><button type=\"submit\">搜索贴吧</button></form></td>\r\n</tr>\r\n");
            
            // The breadcrumb back to the full list appears only during a search.
            if (!string.IsNullOrEmpty(_requestkeyword))
            {
                result.Append("<tr><td colspan=\"2\"><a href=\"index.ashx\" target=\"_self\">贴吧列表</a>&gt;&gt;搜索结果</td></tr>");
            }
            result.Append("\r\n</table>\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li class=\"focus\"><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listalltopic.ashx\" target=\"_self\">贴吧看点</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboard.ashx\" target=\"_self\">审核贴吧创建</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\" target=\"_self\">审核会员申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmanager.ashx\" target=\"_self\">审核吧主申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listboard.ashx\" target=\"_self\">权限设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
            
            // The setting.ashx link is shown only when the session account id equals 10001. The
            // unboxing cast expects Control2 to have stored an int under adminserveraccountid.
            if( ((int)CurrentContext.GetSession("adminserveraccountid")==10001))
            {
                result.Append("\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
            }
            result.Append("\r\n</ul>\r\n</div>\r\n\r\n");
            
            // Renders the table or the empty-result notice; the create form that follows posts the
            // addboard action with pageno=0.
            DataPaging1(result);
            result.Append("\r\n\r\n<hr/>\r\n\r\n<form name=\"addboard\" method=\"post\" action=\"index.ashx?_action=addboard&pageno=0\" onsubmit=\"return CheckAddBoard();\">\r\n<table>\r\n<tr><td>贴吧名称:</td><td><input type=\"text\" name=\"boardname\" maxlength=\"30\" class=\"textbox\"/></td><td><button type=\"submit\">创建</button></td></tr>\r\n</table>\r\n</form>\r\n\r\n<div id=\"message\">\r\n");
            
            // A successful action that returned a message prints the message inside the message
            // div.
            if(  _actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append("\r\n提示:");
                result.Append(_message);
                result.Append("\r\n");
            }
            result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
            
            // A failed action that returned a message is reported by a script appended after the
            // closing html tag; the script calls ShowMessageDialog with the message as its second
            // argument.
            if(  !_actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
                result.Append(_message);
                result.Append("\");</script>\r\n");
            }
        }
        /// <summary>
        /// Builds the current index.ashx link with every known parameter except key, ending in ? or
        /// &amp; so a caller can append name=value directly. Example: with directory admin/, pageno
        /// 3 and order ID desc, key order gives admin/index.ashx?pageno=3&amp; and key null gives
        /// admin/index.ashx?pageno=3&amp;order=ID+desc&amp;.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url=_directoryPath+"index.ashx?";
            bool noArg=true;
            // The first parameter appended decides whether later ones need a leading &; noArg
            // tracks that.
            if(key!="pageno"&&!string.IsNullOrEmpty(QueryStringpageno))
            {
                noArg=false;
                url+="pageno="+QueryStringpageno;
            }
            // Order and keyword are URL-encoded because they may hold spaces or commas, so ID desc
            // becomes ID+desc; pageno is copied as given.
            if(key!="order"&&!string.IsNullOrEmpty(QueryStringorder))
            {
                if(noArg)
                {
                    noArg=false;
                    url+="order="+HttpUtility.UrlEncode(QueryStringorder);
                }
                else
                {
                    url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
                }
            }
            if(key!="keyword"&&!string.IsNullOrEmpty(_requestkeyword))
            {
                if(noArg)
                {
                    noArg=false;
                    url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
                else
                {
                    url+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
            }
            // A trailing & is added only after a parameter; with none, the URL ends at ?, which
            // callers trim when they need a clean address.
            if(!noArg)
            {
                url+="&";
            }
            return url;
        }
        /// <summary>
        /// Builds a link that replaces one parameter with value and keeps the others from the
        /// current request. key selects which parameter gets the new value; any other key, or null,
        /// keeps all current values.
        /// </summary>
        private string GetUrl(string key,string value)
        {
            // The static form joins each name and value with no separators, then adds the stored
            // extension. For example, key order with value TopicCount desc on page 2 gives
            // indexpageno2orderTopicCount+desc plus the extension. An empty value for the chosen
            // key still adds its name.
            if(_isStaticMode)
            {
                string url="index";
                if(key=="pageno")
                {
                    url+="pageno"+value;
                }
                else if(!string.IsNullOrEmpty(QueryStringpageno))
                {
                    url+="pageno"+QueryStringpageno;
                }
                if(key=="order")
                {
                    url+="order"+HttpUtility.UrlEncode(value);;
                }
                else if(!string.IsNullOrEmpty(QueryStringorder))
                {
                    url+="order"+HttpUtility.UrlEncode(QueryStringorder);
                }
                if(key=="keyword")
                {
                    url+="keyword"+HttpUtility.UrlEncode(value);
                }
                else if(!string.IsNullOrEmpty(_requestkeyword))
                {
                    url+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
                }
                url+=_generateFileExtension;
                return url;
            }
            else
            {
                // The dynamic form is index.ashx relative to the current directory, without the
                // directory prefix that GetBaseUrl adds and with no trailing separator. Example:
                // key pageno, value 4 and order ID desc give index.ashx?pageno=4&order=ID+desc;
                // with no parameters at all the result is index.ashx?.
                string url="index.ashx?";
                bool noArg=true;
                // The new value is written even when it is empty, so an empty pageno yields
                // pageno= in the link.
                if(key=="pageno")
                {
                    noArg=false;
                    url+="pageno="+value;
                }
                else if(!string.IsNullOrEmpty(QueryStringpageno))
                {
                    noArg=false;
                    url+="pageno="+QueryStringpageno;
                }
                if(key=="order")
                {
                    if(noArg)
                    {
                        noArg=false;
                        url+="order="+HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url+="&order="+HttpUtility.UrlEncode(value);
                    }
                }
                else if(!string.IsNullOrEmpty(QueryStringorder))
                {
                    if(noArg)
                    {
                        noArg=false;
                        url+="order="+HttpUtility.UrlEncode(QueryStringorder);
                    }
                    else
                    {
                        url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
                    }
                }
                if(key=="keyword")
                {
                    if(noArg)
                    {
                        noArg=false;
                        url+="keyword="+HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url+="&keyword="+HttpUtility.UrlEncode(value);
                    }
                }
                else if(!string.IsNullOrEmpty(_requestkeyword))
                {
                    if(noArg)
                    {
                        noArg=false;
                        url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                    {
                        url+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
                return url;
            }
        }
        /// <summary>
        /// Resolves and caches, in application state, the base URLs of the admin, user and
        /// advertisement servers, of the front site and of this admin directory. Reads go through
        /// CurrentContext.GetApplication, writes go straight to HttpContext.Current.Application.
        /// The whole block runs only while htiebaadminurl is missing, and that key is written last.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if(object.ReferenceEquals(CurrentContext.GetApplication("htiebaadminurl"),null))
            {
                // Request directory: the absolute URI is cut at any query string and then just
                // after the last slash, so a request for /app/admin/index.ashx?pageno=2 yields an
                // address ending in /app/admin/.
                string path=HttpContext.Current.Request.Url.AbsoluteUri;
                if(path.IndexOf('?')>-1)
                {
                    path=path.Substring(0,path.IndexOf('?'));
                }
                path=path.Substring(0,path.LastIndexOf('/')+1);
                // application.config is read from the physical root once per pass through this
                // block. Each server element is expected to exist with its attributes, since
                // Item(0) and the attribute lookups are used directly.
                XmlDocument document=ConfigFile.Read(_physicalApplicationPath+"application.config");
                // Each server's entries are set only when missing, so values already in
                // application state are kept. nextclienturl is set whenever it is absent, even if
                // the server URL already exists.
                if(object.ReferenceEquals(CurrentContext.GetApplication("adminservernextclienturl"),null))
                {
                    if(object.ReferenceEquals(CurrentContext.GetApplication("adminserverurl"),null))
                    {
                        // Resolution of serverurl: an empty value means the parent of this admin
                        // directory; a value starting with / is joined to the scheme and host of
                        // the request; a value without :// is taken relative to the parent
                        // directory; anything else is used as given. With request directory
                        // /app/admin/, an empty value gives /app/admin/../ and srv/ gives
                        // /app/admin/../srv/.
                        string serverUrl=document.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if(serverUrl=="")
                        {
                            serverUrl=path+"../";
                        }
                        else if(serverUrl[0]=='/')
                        {
                            // host is everything after ://, and its part up to the first / is the
                            // host name with any port, so a leading-slash value replaces the whole
                            // path.
                            string host=path.Substring(path.IndexOf("://")+3);
                            serverUrl=path.Substring(0,path.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
                        }
                        else if(serverUrl.IndexOf("://")<0)
                        {
                            serverUrl=path+"../"+serverUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"]=serverUrl;
                        // The key and vector attributes are kept next to the URL; Control2 passes
                        // them to Security.AESDecrypt and Security.AESEncrypt for the login
                        // cookie.
                        HttpContext.Current.Application["adminserverkey"]=document.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"]=document.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"]=document.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if(object.ReferenceEquals(CurrentContext.GetApplication("userservernextclienturl"),null))
                {
                    if(object.ReferenceEquals(CurrentContext.GetApplication("userserverurl"),null))
                    {
                        // The user server's URL is resolved by the same three rules, and its key
                        // and vector are stored under userserver names.
                        string serverUrl=document.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if(serverUrl=="")
                        {
                            serverUrl=path+"../";
                        }
                        else if(serverUrl[0]=='/')
                        {
                            string host=path.Substring(path.IndexOf("://")+3);
                            serverUrl=path.Substring(0,path.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
                        }
                        else if(serverUrl.IndexOf("://")<0)
                        {
                            serverUrl=path+"../"+serverUrl;
                        }
                        HttpContext.Current.Application["userserverurl"]=serverUrl;
                        HttpContext.Current.Application["userserverkey"]=document.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"]=document.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"]=document.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // The advertisement server has only a URL, resolved by the same rules; Control4
                // links to its admin page.
                if(object.ReferenceEquals(CurrentContext.GetApplication("advertisementserverurl"),null))
                {
                    string serverUrl=document.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if(serverUrl=="")
                    {
                        serverUrl=path+"../";
                    }
                    else if(serverUrl[0]=='/')
                    {
                        string host=path.Substring(path.IndexOf("://")+3);
                        serverUrl=path.Substring(0,path.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
                    }
                    else if(serverUrl.IndexOf("://")<0)
                    {
                        serverUrl=path+"../"+serverUrl;
                    }
                    HttpContext.Current.Application["advertisementserverurl"]=serverUrl;
                }
                // The front site defaults to the parent of the admin directory unless it is
                // already set.
                if(object.ReferenceEquals(CurrentContext.GetApplication("htiebaurl"),null))
                {
                    HttpContext.Current.Application["htiebaurl"]=path+"../";
                }
                // Written last, so this key marks the whole setup as done and later requests skip
                // the block.
                HttpContext.Current.Application["htiebaadminurl"]=path;
            }
        }
        
        /// <summary>
        /// Ensures an admin account is in the session. If none is there, a stored
        /// adminserveraccount cookie is decrypted and sent to the admin server's relogin action. If
        /// there is no cookie, or the relogin fails, the browser is redirected to the login page
        /// with this page as backurl.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if(object.ReferenceEquals(CurrentContext.GetSession("adminserveraccountid"),null))
            {
                if(!object.ReferenceEquals(CurrentContext.GetCookie("adminserveraccount","data"),null))
                {
                    try
                    {
                        // The decrypted data is re-encrypted with the current time appended after
                        // a comma and sent as the data parameter of relogin; Http.Request is given
                        // 10000 and UTF-8 along with the URL. Any exception here, including a
                        // cookie that fails to decrypt, falls to the catch block.
                        string data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
                        string cryptData=Security.AESEncrypt(data+","+System.DateTime.Now,CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
                        string ack=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+cryptData,10000,Encoding.UTF8);
                        // A non-empty reply counts as success. Its first comma field is parsed as
                        // the account id, and the account name is the first non-empty comma field
                        // of the decrypted cookie data; for a reply of 12,x the session id becomes
                        // 12.
                        if(ack!="")
                        {
                            HttpContext.Current.Session["adminserveraccountid"]=int.Parse(ack.Split(',')[0]);
                            HttpContext.Current.Session["adminserveraccountname"]=data.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // An empty reply sends back a fresh adminserveraccount cookie carrying
                            // no data, marked HttpOnly, scoped to the application path and
                            // expiring in one day, then redirects to login. The catch block below
                            // does the same.
                            HttpCookie cookie=new HttpCookie("adminserveraccount");
                            cookie.Path=HttpContext.Current.Request.ApplicationPath;
                            cookie.Expires=System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly=true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            // backurl is the admin directory plus _Url with a trailing ? and &
                            // trimmed, URL-encoded as one value, so the login page can return here
                            // with the same page, order and keyword.
                            string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
                        }
                    }
                    catch
                    {
                        // Errors in decryption, in the request or in parsing lead to the same
                        // cookie reset and redirect as an empty reply.
                        HttpCookie cookie=new HttpCookie("adminserveraccount");
                        cookie.Path=HttpContext.Current.Request.ApplicationPath;
                        cookie.Expires=System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly=true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
                    }
                }
                else
                {
                    // No session and no cookie: go straight to login. For _Url
                    // admin/index.ashx?pageno=2& the return address ends in
                    // admin/index.ashx?pageno=2, and for admin/index.ashx? it ends in
                    // admin/index.ashx.
                    string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
                }
            }
        }
        
        /// <summary>
        /// Runs the action named by QueryString_action through the Action class. It records the
        /// success flag in _actionResult and the returned text in _message through the ref
        /// argument. Nothing runs when the parameter is missing or names an unknown action.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");
            
            
            if(QueryString_action!=null)
            {
                // Most cases parse QueryString_id with int.Parse, which throws when the id is
                // missing or not an integer.
                switch(QueryString_action)
                {
                    case "addboard":
                        
                        
                        
                        // The creator name comes from the session filled by Control2; several
                        // posted boardname fields are joined with commas.
                        _actionResult=Action.AddBoard(ref _message,CurrentContext.GetSessionString("adminserveraccountname"),Text.Join(Formboardname,","));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboard":
                        
                        
                        
                        _actionResult=Action.OpenBoard(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboard":
                        
                        
                        
                        _actionResult=Action.CloseBoard(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "passboard":
                        
                        
                        // A single board is handled when _id is in the query; otherwise the posted
                        // id list is converted by Convert.ToInt and passed as a whole.
                        if(QueryString_id!=null)
                        {
                            
                            
                            
                            
                            _actionResult=Action.PassBoard(ref _message,int.Parse(QueryString_id));
                            
                            
                            
                            
                        }
                        else
                        {
                            
                            
                            
                            _actionResult=Action.PassBoard(ref _message,Convert.ToInt(Formid));
                            
                            
                            
                            
                        }
                        
                        
                        
                        break;
                    
                    case "unpassboard":
                        
                        
                        // Same choice between one queried id and the posted id list as in
                        // passboard.
                        if(QueryString_id!=null)
                        {
                            
                            
                            
                            
                            _actionResult=Action.UnPassBoard(ref _message,int.Parse(QueryString_id));
                            
                            
                            
                            
                        }
                        else
                        {
                            
                            
                            
                            _actionResult=Action.UnPassBoard(ref _message,Convert.ToInt(Formid));
                            
                            
                            
                            
                        }
                        
                        
                        
                        break;
                    
                    case "openboardchecktopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardCheckTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardchecktopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardCheckTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardcheckreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardCheckReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardcheckreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardCheckReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardapplymanager":
                        
                        
                        
                        _actionResult=Action.OpenBoardApplyManager(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardapplymanager":
                        
                        
                        
                        _actionResult=Action.CloseBoardApplyManager(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardguestaddtopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardGuestAddTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardguestaddtopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardGuestAddTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardguestaddreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardGuestAddReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardguestaddreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardGuestAddReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardguestuploadfile":
                        
                        
                        
                        _actionResult=Action.OpenBoardGuestUploadFile(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardguestuploadfile":
                        
                        
                        
                        _actionResult=Action.CloseBoardGuestUploadFile(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardguestviewmember":
                        
                        
                        
                        _actionResult=Action.OpenBoardGuestViewMember(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardguestviewmember":
                        
                        
                        
                        _actionResult=Action.CloseBoardGuestViewMember(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardguestviewtopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardGuestViewTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardguestviewtopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardGuestViewTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardguestviewreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardGuestViewReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardguestviewreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardGuestViewReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboarduseraddtopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardUserAddTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboarduseraddtopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardUserAddTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboarduseraddreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardUserAddReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboarduseraddreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardUserAddReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboarduseruploadfile":
                        
                        
                        
                        _actionResult=Action.OpenBoardUserUploadFile(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboarduseruploadfile":
                        
                        
                        
                        _actionResult=Action.CloseBoardUserUploadFile(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboarduserviewmember":
                        
                        
                        
                        _actionResult=Action.OpenBoardUserViewMember(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboarduserviewmember":
                        
                        
                        
                        _actionResult=Action.CloseBoardUserViewMember(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboarduserviewtopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardUserViewTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboarduserviewtopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardUserViewTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboarduserviewreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardUserViewReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboarduserviewreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardUserViewReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardmemberaddtopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardMemberAddTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardmemberaddtopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardMemberAddTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardmemberaddreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardMemberAddReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardmemberaddreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardMemberAddReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardmemberuploadfile":
                        
                        
                        
                        _actionResult=Action.OpenBoardMemberUploadFile(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardmemberuploadfile":
                        
                        
                        
                        _actionResult=Action.CloseBoardMemberUploadFile(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardmemberviewmember":
                        
                        
                        
                        _actionResult=Action.OpenBoardMemberViewMember(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardmemberviewmember":
                        
                        
                        
                        _actionResult=Action.CloseBoardMemberViewMember(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardmemberviewtopic":
                        
                        
                        
                        _actionResult=Action.OpenBoardMemberViewTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardmemberviewtopic":
                        
                        
                        
                        _actionResult=Action.CloseBoardMemberViewTopic(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "openboardmemberviewreply":
                        
                        
                        
                        _actionResult=Action.OpenBoardMemberViewReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "closeboardmemberviewreply":
                        
                        
                        
                        _actionResult=Action.CloseBoardMemberViewReply(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "recommendboard":
                        
                        
                        
                        _actionResult=Action.RecommendBoard(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "cancelrecommendboard":
                        
                        
                        
                        _actionResult=Action.CancelRecommendBoard(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    case "deleteboard":
                        
                        
                        
                        _actionResult=Action.DeleteBoard(ref _message,int.Parse(QueryString_id));
                        
                        
                        
                        
                        
                        break;
                    
                    // Unknown names leave _actionResult false and _message unchanged, so no notice
                    // is rendered.
                    default:
                        
                        
                        break;
                }
                
                
            }
        }
        
        /// <summary>
        /// Writes the account bar: the session account name, links that open the advertisement,
        /// administrator and user lists in a dialog from the cached server URLs, and password and
        /// exit links whose backurl returns here.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append("<div id=\"accountbar\">\r\n<b>");
            result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
            result.Append("</b>|<a href=\"../index.ashx\" target=\"_blank\">贴吧首页</a>|<a href=\"#\" onclick=\"ShowUrlDialog('广告','");
            result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
            result.Append("admin/listadvertisement.ashx');\">广告</a>");
            // Same cast and id test as the setting.ashx link in Load; only that account sees the
            // administrator list.
            if( ((int)CurrentContext.GetSession("adminserveraccountid")==10001))
            {
                result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('管理员','");
                result.Append(CurrentContext.GetApplicationString("adminserverurl"));
                result.Append("admin/listaccount.ashx');\">管理员</a>");
            }
            result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('用户','");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append("admin/listaccount.ashx');\">用户</a>|<a href=\"");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append("updateaccountpassword.ashx?backurl=");
            // UrlEncode1 and UrlEncode2 build the same encoded return address; the exit link goes
            // to login.ashx with _action=exit.
            result.Append(UrlEncode1());
            result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
            result.Append(CurrentContext.GetApplicationString("adminserverurl"));
            result.Append("login.ashx?_action=exit&backurl=");
            result.Append(UrlEncode2());
            result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=\"http://www.xinghe.example\" target=\"_blank\">星河工作室</a>\r\n</div>");
        }
        /// <summary>
        /// Admin directory URL plus the current page link without its trailing ? or &amp;,
        /// URL-encoded as a single query value.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder url=new StringBuilder();url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
            url.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
            return HttpUtility.UrlEncode(url.ToString());
        }
        private string UrlEncode2()
        {
            StringBuilder url=new StringBuilder();url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
            url.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
            return HttpUtility.UrlEncode(url.ToString());
        }
        
        /// <summary>
        /// Keyword for the search box value attribute; HtmlEncode12 produces the same text for the
        /// no-match notice.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder html=new StringBuilder();html.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(html.ToString());
        }
        /// <summary>
        /// Queries one page of boards and derives the sort state for the header arrows. It then
        /// writes the table with alternating row styles and the pager, or a no-boards or no-match
        /// notice. The paging object is released before returning.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            // Utility.GetBoardPaging receives true, the trimmed keyword or null, the checked order
            // text or ID asc, 10, and the page number. The page number defaults to 1 and otherwise
            // goes through int.Parse, so a non-numeric pageno throws.
            _dataPaging1=Utility.GetBoardPaging(true ,_requestkeyword==null?null:_requestkeyword.Trim(),QueryStringorder==null?"ID asc":GetDataPaging1Order(QueryStringorder),10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
            // The arrow state comes from the raw, URL-decoded order parameter, not from the text
            // GetDataPaging1Order returned, and falls back to ID asc when no order is given.
            _dataPaging1Order="ID asc";
            
            
            
            if (QueryStringorder != null)
            {
                // UrlDecode turns a plus or percent escapes back into plain text, so ID+desc reads
                // as ID desc before parsing.
                _dataPaging1Order = QueryStringorder.ToString();
                _dataPaging1Order = System.Web.HttpUtility.UrlDecode(_dataPaging1Order);
            }
            
            
            
            
            
            
            
            
            
            
            
            
            
            
            
            
            // Only the first comma item counts. Its first word, lowercased, is the column, and the
            // sort is ascending when there is no second word or the second word is exactly asc. So
            // ReplyCount desc,ID gives replycount descending, TopicCount alone gives topiccount
            // ascending, and ID ASC counts as descending because the comparison is case-sensitive.
            if (!string.IsNullOrEmpty(_dataPaging1Order))
            {
                string temp = _dataPaging1Order.Split(new char[] { ',' })[0];
                string[] orderArray = temp.Split(new char[] { ' ' });
                _dataPaging1OrderColumnName = orderArray[0].ToLower();
                _dataPaging1OrderIsAsc = orderArray.Length == 1 || orderArray[1] == "asc";
            }
            
            
            
            
            // A null result or zero rows goes to the notice branch below.
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                // The list form posts to the deleteboard action URL, whose prefix keeps the
                // current page, order and keyword.
                result.Append("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\" action=\"");
                result.Append(__actionUrl);
                result.Append("=deleteboard\">\r\n<table cellspacing=\"0\" width=\"100%\">\r\n<thead>\r\n<tr>\r\n<th width=\"40\">");
                // Each sortable header prints exactly one of three links. On the column sorted
                // ascending, a ▲ link switches to desc. On the column sorted descending, a ▼ link
                // switches to the bare column name, which parses as ascending. Elsewhere, a plain
                // label sorts asc. Every column below repeats this pattern, always through GetUrl,
                // which keeps the page and keyword.
                if (_dataPaging1OrderColumnName == "topiccount" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","TopicCount desc"));
                result.Append("\">主题▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "topiccount" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","TopicCount"));
                result.Append("\">主题▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "topiccount"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","TopicCount asc"));
                result.Append("\">主题</a>"); };result.Append("</th>\r\n<th width=\"40\">");
                if (_dataPaging1OrderColumnName == "replycount" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","ReplyCount desc"));
                result.Append("\">贴子▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "replycount" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","ReplyCount"));
                result.Append("\">贴子▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "replycount"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","ReplyCount asc"));
                result.Append("\">贴子</a>"); };result.Append("</th>\r\n<th>");
                if (_dataPaging1OrderColumnName == "boardname" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","BoardName desc"));
                result.Append("\">贴吧名称▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "boardname" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","BoardName"));
                result.Append("\">贴吧名称▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "boardname"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","BoardName asc"));
                result.Append("\">贴吧名称</a>"); };result.Append("</th>\r\n<th width=\"65\">");
                // The header above the date cells sorts by ID, not by CreateDate.
                if (_dataPaging1OrderColumnName == "id" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","ID desc"));
                result.Append("\">创建时间▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "id" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","ID"));
                result.Append("\">创建时间▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "id"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","ID asc"));
                result.Append("\">创建时间</a>"); };result.Append("</th>\r\n<th width=\"50\">");
                if (_dataPaging1OrderColumnName == "isopened" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsOpened desc"));
                result.Append("\">开放▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "isopened" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsOpened"));
                result.Append("\">开放▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "isopened"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","IsOpened asc"));
                result.Append("\">开放</a>"); };result.Append("</th>\r\n<th width=\"60\">");
                if (_dataPaging1OrderColumnName == "enableapplymanager" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","EnableApplyManager desc"));
                result.Append("\">申请吧主▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "enableapplymanager" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","EnableApplyManager"));
                result.Append("\">申请吧主▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "enableapplymanager"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","EnableApplyManager asc"));
                result.Append("\">申请吧主</a>"); };result.Append("</th>\r\n<th width=\"60\">");
                if (_dataPaging1OrderColumnName == "ischecktopic" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsCheckTopic desc"));
                result.Append("\">新贴审核▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "ischecktopic" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsCheckTopic"));
                result.Append("\">新贴审核▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "ischecktopic"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","IsCheckTopic asc"));
                result.Append("\">新贴审核</a>"); };result.Append("</th>\r\n<th width=\"60\">");
                if (_dataPaging1OrderColumnName == "ischeckreply" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsCheckReply desc"));
                result.Append("\">回复审核▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "ischeckreply" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsCheckReply"));
                result.Append("\">回复审核▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "ischeckreply"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","IsCheckReply asc"));
                result.Append("\">回复审核</a>"); };result.Append("</th>\r\n<th width=\"50\">");
                if (_dataPaging1OrderColumnName == "isrecommended" && _dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsRecommended desc"));
                result.Append("\">推荐▲</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName == "isrecommended" && !_dataPaging1OrderIsAsc) { result.Append("<a href=\"");
                result.Append(GetUrl("order","IsRecommended"));
                result.Append("\">推荐▼</a>"); }result.Append("");
                if (_dataPaging1OrderColumnName != "isrecommended"){ result.Append("<a href=\"");
                result.Append(GetUrl("order","IsRecommended asc"));
                result.Append("\">推荐</a>"); };result.Append("</th>\r\n<th width=\"40\">设置</th>\r\n<th width=\"40\">管理</th>\r\n<th width=\"40\">管理</th>\r\n<th width=\"40\">删除</th>\r\n<th width=\"40\">访问</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                // Rows are written in pairs: the first of each pair through DataPaging1Rows1Row1,
                // and the second, when present, through DataPaging1Rows1Row2 with the thread_alt
                // class. With 5 rows, indexes 0, 2 and 4 use the plain style and 1 and 3 the
                // alternate one. The index is advanced here, not in the helpers.
                _dataPaging1Rows1RowIndex=0;
                while(_dataPaging1.Value.Rows.Count>_dataPaging1Rows1RowIndex)
                {
                    result.Append("\r\n");
                    
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                    result.Append("\r\n");
                    
                    // The bound is checked again after the first row, so an odd row count ends
                    // without calling the alternate helper past the last row.
                    if(_dataPaging1.Value.Rows.Count>_dataPaging1Rows1RowIndex)
                    {
                        DataPaging1Rows1Row2(result);
                        _dataPaging1Rows1RowIndex++;
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n");
                
                // The pager is written inside the datagrid div after the form, and only in the
                // branch that has rows.
                DataPaging1PagingNo1(result);
                result.Append("\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("\r\n<p class=\"tip\">\r\n");
                
                // An empty list without a search says there are no boards yet; during a search,
                // the HTML-encoded keyword goes into a no-match message instead.
                if(string.IsNullOrEmpty(_requestkeyword))
                {result.Append("\r\n暂时还没有贴吧\r\n");
                }
                result.Append("\r\n");
                
                if(!string.IsNullOrEmpty(_requestkeyword))
                {result.Append("\r\n没有找到“");
                    result.Append(HtmlEncode12());
                    result.Append("”相关的贴吧\r\n");
                }
                result.Append("\r\n</p>\r\n");
            }
            // Released here once the table is written; Dispose only finds the object still set
            // when rendering stopped earlier.
            if(_dataPaging1!=null)
            {
                _dataPaging1.Dispose();
                _dataPaging1=null;
            }
            
            
            
            
            
            
            
            
        }
        /// <summary>
        /// Checks a client order string against the nine sortable columns before it reaches the
        /// board query. Each comma item must be one column name in any letter case, optionally
        /// followed by asc or desc. Any failure replaces the whole string with ID asc; a valid
        /// string is returned unchanged, so isopened DESC, id passes, while Name asc becomes ID
        /// asc.
        /// </summary>
        private string GetDataPaging1Order(string order)
        {
            // A blank or whitespace-only string is returned unchanged and reaches GetBoardPaging
            // as given.
            if(order.Trim().Length==0)
            {
                return order;
            }
            string[] columns=new string[]{"TopicCount","ReplyCount","BoardName","ID","IsOpened","EnableApplyManager","IsCheckTopic","IsCheckReply","IsRecommended"};
            foreach(string item in order.Split(new char[]{','}))
            {
                string[] parts=item.Trim().Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
                // An empty item, such as the one after a trailing comma in ID asc, has no parts
                // and rejects the whole string; so does an item with three or more words, such as
                // ID asc x.
                if(parts.Length<1||parts.Length>2)
                {
                    return "ID asc";
                }
                bool known=false;
                foreach(string column in columns)
                {
                    if(string.Equals(parts[0],column,StringComparison.OrdinalIgnoreCase))
                    {
                        known=true;
                        break;
                    }
                }
                // The column is matched ignoring case; a second word other than asc or desc, in
                // any case, also rejects the string.
                if(!known||(parts.Length==2&&!string.Equals(parts[1],"asc",StringComparison.OrdinalIgnoreCase)&&!string.Equals(parts[1],"desc",StringComparison.OrdinalIgnoreCase)))
                {
                    return "ID asc";
                }
            }
            return order;
        }
        /// <summary>
        /// Writes one plain-style table row for the row at _dataPaging1Rows1RowIndex: the counts,
        /// the board name, the creation date, a toggle cell for each of five flags, and links for
        /// managers, members, files, deletion and the public board page. DataPaging1Rows1Row2
        /// writes the same cells with the thread_alt row class.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<tr>\r\n<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicCount"].ToString());
            result.Append("</td>\r\n<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\">\r\n");
            // The name becomes a ListTopic link only when ReplyCount is above zero. ListTopic
            // receives the id and the name escaped for a JavaScript string and then HTML-encoded
            // for the attribute.
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"])>0)
            {
                result.Append("<a href=\"#\" onclick=\"ListTopic(");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(",'");
                result.Append(HtmlEncode2());
                result.Append("');return false;\">");
                result.Append(HtmlEncode3());
                result.Append("</a>");
            }
            result.Append("\r\n");
            
            // When ReplyCount is zero, the name is printed HTML-encoded without a link.
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"])==0)
            {result.Append(HtmlEncode4());
                
                
            }
            result.Append("\r\n</td>\r\n<td>\r\n");
            // The flag is reset per row so only one date format is chosen. When CreateDate is at
            // or after DateTime.GetToday(), the cell shows GetHour(2) and GetMinute(2). When it is
            // at or after DateTime.GetYearStartDate(), it shows month-day. Otherwise it shows
            // year-month-day. The last two forms print numbers without padding.
            _choose1IsBreak=false;
            result.Append("\r\n");
            
            // Order matters: the GetToday test runs first, so a date that passes both tests takes
            // the hour-minute form.
            if(!_choose1IsBreak&&Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
            {
                _choose1IsBreak=true;
                _dateFormat1=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                
                if(_dateFormat1!=null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat1.GetMinute(2));
                    
                    
                }
            }
            result.Append("\r\n");
            
            if(!_choose1IsBreak&&Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
            {
                _choose1IsBreak=true;
                _dateFormat2=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                
                if(_dateFormat2!=null)
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat2.Value.Day.ToString());
                    
                    
                    
                    
                }
            }
            result.Append("\r\n");
            
            if(!_choose1IsBreak)
            {
                // Reached only when neither earlier test matched; prints year, month and day
                // separated by hyphens.
                _dateFormat3=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                
                if(_dateFormat3!=null)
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
            
            // Each flag cell shows a check with a link to the close or cancel action when the flag
            // is true, and a cross with the open or recommend action when it is false. The two
            // tests are exact opposites, so each flag yields one cell. Links are __actionUrl
            // followed by =action&_id= and the row ID.
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableApplyManager"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboardapplymanager&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableApplyManager"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboardapplymanager&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckTopic"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboardchecktopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckTopic"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboardchecktopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckReply"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboardcheckreply&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckReply"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboardcheckreply&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=cancelrecommendboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=recommendboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            // The deletion link asks for confirmation through UrlActionConfirm before following
            // the deleteboard URL; the site link opens this board's topic list in a new window.
            result.Append("\r\n<td><a href=\"#\" target=\"_self\" onclick=\"SetManager(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");
            result.Append(HtmlEncode5());
            result.Append("');return false;\">吧主</a></td>\r\n<td><a href=\"#\" target=\"_self\" onclick=\"SetMember(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");
            result.Append(HtmlEncode6());
            result.Append("');return false;\">会员</a></td>\r\n<td><a href=\"#\" target=\"_self\" onclick=\"ListBoardFile(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(");return false;\">文件</a></td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");
            result.Append(__actionUrl);
            result.Append("=deleteboard&_id=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">删除</a></td>\r\n<td><a href=\"../listtopic.ashx?boardid=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">网站</a></td>\r\n</tr>\r\n");
        }
        /// <summary>
        /// Board name for a single-quoted JavaScript argument inside an onclick attribute.
        /// JavaScriptStringEncode escapes quotes and backslashes first, then HtmlEncode protects
        /// the attribute. The browser decodes the HTML layer before running the script, so this
        /// order must stay. HtmlEncode5, 6, 7, 10 and 11 do the same.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(html.ToString()));
        }
        /// <summary>
        /// Plain HTML-encoded board name for link text; HtmlEncode4, 8 and 9 give the same text for
        /// plain output.
        /// </summary>
        private string HtmlEncode3()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        private string HtmlEncode4()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        private string HtmlEncode5()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(html.ToString()));
        }
        private string HtmlEncode6()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(html.ToString()));
        }
        /// <summary>
        /// Alternate-style twin of DataPaging1Rows1Row1, called for every second row. It uses
        /// _choose2IsBreak and its own date fields but otherwise writes identical cells, so any
        /// change to one row layout needs a matching change here.
        /// </summary>
        private void DataPaging1Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<tr class=\"thread_alt\">\r\n<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopicCount"].ToString());
            result.Append("</td>\r\n<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\">\r\n");
            if (System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"])>0)
            {
                result.Append("<a href=\"#\" onclick=\"ListTopic(");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append(",'");
                result.Append(HtmlEncode7());
                result.Append("');return false;\">");
                result.Append(HtmlEncode8());
                result.Append("</a>");
            }
            result.Append("\r\n");
            
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"])==0)
            {result.Append(HtmlEncode9());
                
                
            }
            result.Append("\r\n</td>\r\n<td>\r\n");
            _choose2IsBreak=false;
            result.Append("\r\n");
            
            // Same three-way date choice as the first row style, tested in the same order.
            if(!_choose2IsBreak&&Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
            {
                _choose2IsBreak=true;
                _dateFormat4=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                
                if(_dateFormat4!=null)
                {
                    result.Append(_dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(_dateFormat4.GetMinute(2));
                    
                    
                }
            }
            result.Append("\r\n");
            
            if(!_choose2IsBreak&&Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
            {
                _choose2IsBreak=true;
                _dateFormat5=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                
                if(_dateFormat5!=null)
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(_dateFormat5.Value.Day.ToString());
                    
                    
                    
                    
                }
            }
            result.Append("\r\n");
            
            if(!_choose2IsBreak)
            {
                _dateFormat6=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                
                if(_dateFormat6!=null)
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
            
            // Same toggle cells and action names as the first row style, so both styles offer the
            // same actions.
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableApplyManager"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboardapplymanager&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableApplyManager"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboardapplymanager&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckTopic"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboardchecktopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckTopic"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboardchecktopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckReply"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=closeboardcheckreply&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsCheckReply"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=openboardcheckreply&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=cancelrecommendboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n");
            
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {result.Append("<td class=\"no\">×&nbsp;<a href=\"");
                result.Append(__actionUrl);
                result.Append("=recommendboard&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
                result.Append("\">修改</a></td>");
            }
            result.Append("\r\n<td><a href=\"#\" target=\"_self\" onclick=\"SetManager(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");
            result.Append(HtmlEncode10());
            result.Append("');return false;\">吧主</a></td>\r\n<td><a href=\"#\" target=\"_self\" onclick=\"SetMember(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(",'");
            result.Append(HtmlEncode11());
            result.Append("');return false;\">会员</a></td>\r\n<td><a href=\"#\" target=\"_self\" onclick=\"ListBoardFile(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append(");return false;\">文件</a></td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");
            result.Append(__actionUrl);
            result.Append("=deleteboard&_id=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("')\">删除</a></td>\r\n<td><a href=\"../listtopic.ashx?boardid=");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">网站</a></td>\r\n</tr>\r\n");
        }
        /// <summary>
        /// Same JavaScript-then-HTML encoding as HtmlEncode2, for the ListTopic argument of
        /// alternate rows.
        /// </summary>
        private string HtmlEncode7()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(html.ToString()));
        }
        private string HtmlEncode8()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        private string HtmlEncode9()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(html.ToString());
        }
        private string HtmlEncode10()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(html.ToString()));
        }
        private string HtmlEncode11()
        {
            StringBuilder html=new StringBuilder();html.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(html.ToString()));
        }
        /// <summary>
        /// Writes the pager for the current result: a window of at most ten numbered links around
        /// the current page, plus first, previous, next and last links only when there are more
        /// than ten pages. Nothing is written when there is a single page.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            if (_dataPaging1.PageCount > 10)
            {
                //数量足够，
                if (_dataPaging1.PageNo > 5)
                {
                    //当前页较大
                    if (_dataPaging1.PageNo + 5 < _dataPaging1.PageCount)
                    {
                        //当前页并没有靠近结尾(前10后还有)
                        _dataPaging1PagingNo1BeginNo = _dataPaging1.PageNo - 4;//在5到总页数-5之间
                        // Example: with 20 pages on page 8, links run from 4 to 13, with page 8
                        // fifth in the window.
                        _dataPaging1PagingNo1EndNo = _dataPaging1PagingNo1BeginNo + 9;//在10到总页数之间
                    }
                    else
                    {
                        //当前页接近总页数
                        _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
                        // Near the end, the window is pinned to the last ten pages: with 20 pages
                        // on page 17, links run from 11 to 20.
                        _dataPaging1PagingNo1BeginNo = _dataPaging1PagingNo1EndNo - 9;
                    }
                }
                else
                {
                    //当前页较小
                    _dataPaging1PagingNo1BeginNo = 1;
                    // Pages 1 to 5 of a long list always show links 1 to 10.
                    _dataPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                _dataPaging1PagingNo1BeginNo = 1;
                // Ten pages or fewer show all of them, so 6 pages give links 1 to 6.
                _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
            }
            
            
            
            
            if (_dataPaging1.PageCount > 1)
            {
                result.Append("\r\n<div class=\"pager\">\r\n");
                
                // First and previous appear only away from page 1 and only with more than ten
                // pages; shorter lists rely on the numbered links alone. PrevPageNo and NextPageNo
                // come from the paging object.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno","1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging1.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                
                _dataPaging1PagingNo1PL1No=_dataPaging1PagingNo1BeginNo;
                // Links left of the current page run from BeginNo up to PageNo minus one; the
                // current page itself is a span.
                while(_dataPaging1PagingNo1PL1No<_dataPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(_dataPaging1PagingNo1PL1No.ToString());
                    result.Append("</a>");
                    _dataPaging1PagingNo1PL1No++;
                }
                result.Append("<span class=\"current\">");
                result.Append(_dataPaging1.PageNo.ToString());
                result.Append("</span>");
                // Right-hand links start at the page after the current one and stop at EndNo; when
                // the current page equals EndNo, this loop writes nothing.
                _dataPaging1PagingNo1PR1No=_dataPaging1.PageNo+1;
                while(_dataPaging1PagingNo1PR1No<=_dataPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(_dataPaging1PagingNo1PR1No.ToString());
                    result.Append("</a>");
                    _dataPaging1PagingNo1PR1No++;
                }
                result.Append("\r\n");
                
                // Next and last appear only when not on the last page and only with more than ten
                // pages.
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
        /// <summary>
        /// Keyword HTML-encoded for the no-match notice.
        /// </summary>
        private string HtmlEncode12()
        {
            StringBuilder html=new StringBuilder();html.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(html.ToString());
        }
    }
}
