/*
 * Builds the admin HTML page that lists one board's topics into a reused StringBuilder. The page
 * offers keyword and topic-type search, moderation links on each topic, paging, and bulk delete. A
 * host fills the public QueryString and Form fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load. Load resolves the effective keyword and type and builds the
 * base URLs. It then runs, in order, the caching of server URLs in application state, the session
 * login check with its redirect, any requested moderation action, and finally the listing. Row
 * writers and title encoders share the current row index field, and data objects are disposed as
 * soon as they have been written.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web.admin
{
    /// <summary>
    /// Holds the request inputs as public fields and all render state as private fields, so one
    /// instance builds one page at a time. Dispose releases any paging data or board row still
    /// held.
    /// </summary>
    public class listtopic:IDisposable
    {
        /// <summary>
        /// Output buffer returned by both Generate methods. Load empties it first, so a second call
        /// on the same instance replaces the page rather than appending to it. The initial capacity
        /// only sizes the first allocation.
        /// </summary>
        public StringBuilder Result=new StringBuilder(21982);
        /// <summary>
        /// Raw query-string inputs, null when absent. A listing needs QueryStringboardid to parse
        /// as an int, since GetData and DataRow1 both call int.Parse on it. QueryStringpageno is
        /// parsed the same way when present.
        /// </summary>
        public string QueryString_action;
        public string QueryString_id;
        public string QueryStringboardid;
        public string QueryStringtype;
        public string QueryStringpageno;
        public string QueryStringkeyword;
        /// <summary>
        /// Posted values arrive as arrays because a form field can repeat. Formid carries the
        /// ticked topic checkboxes for bulk actions. Formkeyword and Formtype are read only when
        /// the matching query value is null.
        /// </summary>
        public string[] Formid;
        public string[] Formkeyword;
        public string[] Formtype;
        /// <summary>
        /// Effective keyword and type after Load has merged the query and form sources. They feed
        /// URL building, the search box, the no-results notice and the data query.
        /// </summary>
        private string _requestkeyword;
        private string _requesttype;
        /// <summary>
        /// Set by the constructor. The physical path locates application.config in Control1, and
        /// the directory path prefixes every URL built by GetBaseUrl.
        /// </summary>
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Chosen by the Generate method and read by GetUrl to switch between file names and
        /// handler links. The extension only matters in static mode.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        /// <summary>
        /// __actionUrl is the base URL ending in _action, so appending =name&amp;_id=N gives a
        /// moderation link for topic N. _Url is the same base without it and serves as the return
        /// address for login.
        /// </summary>
        private string __actionUrl;
        private string _Url;
        /// <summary>
        /// Current page of topics, alive only inside DataPaging1. The row index names the row that
        /// the row writers and the title encoders read.
        /// </summary>
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Each flag marks that one of three date formats has already been written for a cell, so
        /// later branches are skipped. The three date fields after it hold the parsed value for
        /// each branch of that cell.
        /// </summary>
        private bool _choose1IsBreak;
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private DateTime _dateFormat4;
        private DateTime _dateFormat5;
        private DateTime _dateFormat6;
        private bool _choose3IsBreak;
        private DateTime _dateFormat7;
        private DateTime _dateFormat8;
        private DateTime _dateFormat9;
        private bool _choose4IsBreak;
        private DateTime _dateFormat10;
        private DateTime _dateFormat11;
        private DateTime _dateFormat12;
        /// <summary>
        /// Board row read by DataRow1, held only while its reply count is written.
        /// </summary>
        private DataRow _dataRow1;
        /// <summary>
        /// Window of page numbers computed by DataPaging1PagingNo1, plus the two loop counters that
        /// walk left and right of the current page.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        /// <summary>
        /// Outcome of the moderation action run by Control3. A true result with a message shows a
        /// notice; a false result with a message shows a dialog. With no action both keep their
        /// defaults, so nothing is shown.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// Only stores the two paths; no request data is read until a Generate method runs.
        /// </summary>
        public listtopic(string physicalApplicationPath,string directoryPath)
        {
            _physicalApplicationPath=physicalApplicationPath;
            _directoryPath=directoryPath;
        }
        /// <summary>
        /// Runs the same cleanup as Dispose when the object is collected without being disposed.
        /// </summary>
        ~listtopic()
        {
            Dispose(false);
        }
        /// <summary>
        /// Both paths release the same objects, and the board row is released through its owning
        /// table. Setting each field to null after disposal turns a later call, including one from
        /// the finalizer, into a no-op.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if(_dataPaging1 !=null)
            {
                _dataPaging1.Dispose();
                _dataPaging1=null;
            }
            if(_dataRow1 !=null)
            {
                _dataRow1.Table.Dispose();
                _dataRow1=null;
            }
        }
        /// <summary>
        /// Suppressing finalization after cleanup stops the finalizer from running again over
        /// objects already released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Renders for a live request, so GetUrl produces listtopic.ashx links with query strings.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode=false;
            Load();
            return Result;
        }
        /// <summary>
        /// Renders with static-mode URLs and returns, through fileName, the name for the current
        /// parameters.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName,string extension)
        {
            _isStaticMode=true;
            _generateFileExtension=extension;
            Load();
            // Computed after Load, so the name reflects the keyword and type that Load resolved. A
            // null key keeps every current value: board 3, page 2 and extension .html give
            // listtopicboardid3pageno2.html.
            fileName=GetUrl(null,null);
            return Result;
        }
        /// <summary>
        /// Drives one page build. Inputs are resolved first because URL building, the login
        /// redirect and the data query all read them. _Url must exist before Control2, which uses
        /// it as the return address. Control3 runs before DataPaging1, so the listing shows the
        /// state after the action.
        /// </summary>
        private void Load()
        {
            // The query string wins over the form. Several posted values are joined with commas,
            // so keyword fields a and b become a,b.
            if(QueryStringkeyword!=null)
            {
                _requestkeyword=QueryStringkeyword;
            }
            else if(Formkeyword!=null)
            {
                _requestkeyword=string.Join(",",Formkeyword);
            }
            // A comma-joined type matches none of the values 0 to 4 in GetData, so it falls back
            // to the general topic list.
            if(QueryStringtype!=null)
            {
                _requesttype=QueryStringtype;
            }
            else if(Formtype!=null)
            {
                _requesttype=string.Join(",",Formtype);
            }
            // With any of boardid, pageno, keyword or type set, GetBaseUrl ends in '&', so
            // __actionUrl reads like listtopic.ashx?boardid=3&_action. With none set it is
            // listtopic.ashx?_action.
            _Url=GetBaseUrl(null);
            __actionUrl=GetBaseUrl("_action")+"_action";
            StringBuilder result=Result;
            // Clears output left by an earlier Load on the same instance.
            if(result.Length>0)
            {
                result.Remove(0,result.Length);
            }
            // Application settings first, then login, then the action. All three receive the
            // builder, but only Control3 appends anything, and that is a single newline.
            Control1(result);
            result.Append(@"
");
            Control2(result);
            result.Append(@"
");
            Control3(result);
            // Markup starts only after the three control steps, so a redirect from Control2
            // happens before any page content is written.
            result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
<style>
body{padding-left:0px;padding-right:0px;}
</style>
</head>
<body>
<table id=""header"">
<tr>
<td>
<form name=""searchtopic"" method=""post"" action=""?boardid=");
            // The search form posts back to the same board, so keyword and type arrive as form
            // fields and reach _requestkeyword and _requesttype through the fallback in Load.
            // Pageno is not carried, so a search starts on page 1.
            result.Append(HttpUtility.UrlEncode(QueryStringboardid));
            result.Append(@""">
<select name=""type"" onchange=""Go('?boardid=");
            // Changing the type navigates by script to the board with the chosen type, dropping
            // keyword and page. The board id is URL-encoded, then escaped for the JavaScript
            // string inside the attribute.
            result.Append(HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(QueryStringboardid)));
            result.Append(@"&type='+this.value)"">
<option value="""">全部主题</option>
");
            // Each type value gets a pair of opposite checks, so exactly one option is written per
            // value. It is marked selected only when it matches the query-string type; a
            // form-posted type does not preselect an option.
            if(QueryStringtype=="0") 
            {
result.Append(@"<option value=""0"" selected>推荐主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype!="0") 
            {
result.Append(@"<option value=""0"">推荐主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype=="1") 
            {
result.Append(@"<option value=""1"" selected>精品主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype!="1") 
            {
result.Append(@"<option value=""1"">精品主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype=="2") 
            {
result.Append(@"<option value=""2"" selected>链接主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype!="2") 
            {
result.Append(@"<option value=""2"">链接主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype=="3") 
            {
result.Append(@"<option value=""3"" selected>图片主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype!="3") 
            {
result.Append(@"<option value=""3"">图片主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype=="4") 
            {
result.Append(@"<option value=""4"" selected>音频视频主题</option>");
            }
            result.Append(@"
");
            if(QueryStringtype!="4") 
            {
result.Append(@"<option value=""4"">音频视频主题</option>");
            }
            result.Append(@"
</select>
<input type=""text"" name=""keyword"" value=""");
            // Echoes the effective keyword, HTML-encoded, so a results page keeps its search term
            // in the box.
            result.Append(HtmlEncode1());
            result.Append(@""" maxlength=""40""/><button type=""submit"">搜索主题</button>
</form>
</td>
</tr>
");
            // On search results only, adds a link back to the unfiltered list for the same board
            // and type, with the keyword left out.
            if(!string.IsNullOrEmpty(_requestkeyword))
            {
result.Append(@"<tr><td><a href=""?boardid=");
                result.Append(HttpUtility.UrlEncode(QueryStringboardid));
                result.Append(@"&type=");
                result.Append(HttpUtility.UrlEncode(_requesttype));
                result.Append(@""" target=""_self"">主题列表</a>&gt;&gt;搜索结果</td></tr>");
            }
            result.Append(@"</table>

");
            // Writes either the topic table, with its footer and pager, or a no-topics notice.
            DataPaging1(result);
            result.Append(@"

<div id=""message"">
");
            // A successful action that returned a message shows it inline in the page.
            if(_actionResult && !string.IsNullOrEmpty(_message)) 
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
            // A failed action that returned a message shows it through a ShowMessageDialog script
            // appended after the closing html tag.
            if(!_actionResult && !string.IsNullOrEmpty(_message)) 
            {
result.Append(@"
<script>ShowMessageDialog(""提示"",""");
                result.Append(_message);
result.Append(@""");</script>
");
            }
            result.Append(@"
");
        }
        /// <summary>
        /// Builds listtopic.ashx under the directory path with every non-empty current parameter,
        /// URL-encoded, in the order boardid, pageno, keyword, type. The one named by key is left
        /// out. For example, boardid 3 and keyword "a b" give
        /// listtopic.ashx?boardid=3&amp;keyword=a+b&amp;. Load calls it with null and "_action",
        /// neither of which names a parameter, so nothing is left out there.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url=_directoryPath+@"listtopic.ashx?";
            // isFirst decides whether the next parameter needs a leading '&'.
            bool isFirst=true;
            if((key!="boardid")&&(!string.IsNullOrEmpty(QueryStringboardid)))
            {
                isFirst=false;
                url+=@"boardid="+HttpUtility.UrlEncode(QueryStringboardid);
            }
            if((key!="pageno")&&(!string.IsNullOrEmpty(QueryStringpageno)))
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"pageno="+HttpUtility.UrlEncode(QueryStringpageno);
                }
                else
                {
                    url+=@"&pageno="+HttpUtility.UrlEncode(QueryStringpageno);
                }
            }
            if((key!="keyword")&&(!string.IsNullOrEmpty(_requestkeyword)))
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
                else
                {
                    url+=@"&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
            }
            if((key!="type")&&(!string.IsNullOrEmpty(_requesttype)))
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"type="+HttpUtility.UrlEncode(_requesttype);
                }
                else
                {
                    url+=@"&type="+HttpUtility.UrlEncode(_requesttype);
                }
            }
            // The trailing '&' lets a caller append the next parameter directly. With no
            // parameters the URL ends in '?', which also accepts a direct append.
            if(!isFirst)
            {
                url+=@"&";
            }
            return url;
        }
        /// <summary>
        /// Produces the link to the current listing with one parameter, named by key, replaced by
        /// value; the others keep their current values. The pager calls it with key pageno, and
        /// GenerateStaticPage calls it with no key.
        /// </summary>
        private string GetUrl(string key,string value)
        {
            string url;
            // Static mode joins each parameter name directly to its value with no separators, then
            // adds the file extension. Page 4 of board 3 gives listtopicboardid3pageno4 plus the
            // extension. Only keyword and type values are URL-encoded here.
            if(_isStaticMode)
            {
                url="listtopic";
                if(key==@"boardid")
                {
                    url+="boardid"+value;
                }
                else if(!string.IsNullOrEmpty(QueryStringboardid))
                {
                    url+="boardid"+QueryStringboardid;
                }
                if(key==@"pageno")
                {
                    url+="pageno"+value;
                }
                else if(!string.IsNullOrEmpty(QueryStringpageno))
                {
                    url+="pageno"+QueryStringpageno;
                }
                if(key==@"keyword")
                {
                    url+="keyword"+HttpUtility.UrlEncode(value);
                }
                else if(!string.IsNullOrEmpty(_requestkeyword))
                {
                    url+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
                }
                if(key==@"type")
                {
                    url+="type"+HttpUtility.UrlEncode(value);
                }
                else if(!string.IsNullOrEmpty(_requesttype))
                {
                    url+="type"+HttpUtility.UrlEncode(_requesttype);
                }
                url+=_generateFileExtension;
                return url;
            }
            // Live mode builds a query string relative to the current folder, without the
            // directory path GetBaseUrl uses and without a trailing '&'. A replacement value for
            // boardid or pageno is inserted as given. Keyword and type values, whether replacement
            // or current, are URL-encoded.
            url=@"listtopic.ashx?";
            bool isFirst=true;
            if(key==@"boardid")
            {
                isFirst=false;
                url+=@"boardid="+value;
            }
            else if(!string.IsNullOrEmpty(QueryStringboardid))
            {
                isFirst=false;
                url+=@"boardid="+HttpUtility.UrlEncode(QueryStringboardid);
            }
            // The pager passes page numbers as integer strings, so the replacement value here
            // needs no encoding.
            if(key==@"pageno")
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"pageno="+value;
                }
                else
                {
                    url+=@"&pageno="+value;
                }
            }
            else if(!string.IsNullOrEmpty(QueryStringpageno))
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"pageno="+HttpUtility.UrlEncode(QueryStringpageno);
                }
                else
                {
                    url+=@"&pageno="+HttpUtility.UrlEncode(QueryStringpageno);
                }
            }
            if(key==@"keyword")
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"keyword="+HttpUtility.UrlEncode(value);
                }
                else
                {
                    url+=@"&keyword="+HttpUtility.UrlEncode(value);
                }
            }
            else if(!string.IsNullOrEmpty(_requestkeyword))
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
                else
                {
                    url+=@"&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
            }
            if(key==@"type")
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"type="+HttpUtility.UrlEncode(value);
                }
                else
                {
                    url+=@"&type="+HttpUtility.UrlEncode(value);
                }
            }
            else if(!string.IsNullOrEmpty(_requesttype))
            {
                if(isFirst)
                {
                    isFirst=false;
                    url+=@"type="+HttpUtility.UrlEncode(_requesttype);
                }
                else
                {
                    url+=@"&type="+HttpUtility.UrlEncode(_requesttype);
                }
            }
            return url;
        }
        /// <summary>
        /// Fills application state with the URLs, keys and vectors the page needs. The guard key
        /// htiebaadminurl is written last, so every request repeats this work until one has
        /// finished it, and all later requests skip it.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if(CurrentContext.GetApplication("htiebaadminurl")==null)
            {
                // Derives the folder of the current request by dropping the query, then cutting
                // after the last '/'. A request ending in /admin/listtopic.ashx?boardid=3 leaves a
                // URL ending in /admin/.
                string url=HttpContext.Current.Request.Url.AbsoluteUri;
                if(url.IndexOf('?')>-1)
                {
                    url=url.Substring(0,url.IndexOf('?'));
                }
                url=url.Substring(0,url.LastIndexOf('/')+1);
                // application.config under the physical path supplies adminserver, userserver and
                // advertisementserver elements. The first element of each name is used, and each
                // attribute read requires that element and attribute to exist.
                XmlDocument configDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
                // Key and vector are cached only together with the server URL, while nextclienturl
                // is cached whenever it is missing.
                if(CurrentContext.GetApplication("adminservernextclienturl")==null)
                {
                    if(CurrentContext.GetApplication("adminserverurl")==null)
                    {
                        // An empty serverurl means the parent of this folder. A value starting
                        // with '/' is a path on the current scheme and host, and a value without
                        // :// is relative to the parent folder; anything else is used as is. With
                        // a folder ending in /a/admin/, /s/ becomes scheme, host and /s/, while s/
                        // becomes the folder plus ../s/.
                        string serverURL=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if(serverURL=="")
                        {
                            serverURL=url+"../";
                        }
                        else if(serverURL.Substring(0,1)=="/")
                        {
                            string host=url.Substring(url.IndexOf("://")+3);
                            serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;
                        }
                        else if(serverURL.IndexOf("://")<0)
                        {
                            serverURL=url+"../"+serverURL;
                        }
                        // The key and vector stored here are the AES parameters Control2 uses to
                        // read and rewrite the admin cookie payload.
                        HttpContext.Current.Application["adminserverurl"]=serverURL;
                        HttpContext.Current.Application["adminserverkey"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Same resolution and caching as for the admin server, applied to the user server
                // settings.
                if(CurrentContext.GetApplication("userservernextclienturl")==null)
                {
                    if(CurrentContext.GetApplication("userserverurl")==null)
                    {
                        string serverURL=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if(serverURL=="")
                        {
                            serverURL=url+"../";
                        }
                        else if(serverURL.Substring(0,1)=="/")
                        {
                            string host=url.Substring(url.IndexOf("://")+3);
                            serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;
                        }
                        else if(serverURL.IndexOf("://")<0)
                        {
                            serverURL=url+"../"+serverURL;
                        }
                        HttpContext.Current.Application["userserverurl"]=serverURL;
                        HttpContext.Current.Application["userserverkey"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // The advertisement server only needs a URL, resolved the same way as the others.
                if(CurrentContext.GetApplication("advertisementserverurl")==null)
                {
                    string serverURL=configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    if(serverURL=="")
                    {
                        serverURL=url+"../";
                    }
                    else if(serverURL.Substring(0,1)=="/")
                    {
                        string host=url.Substring(url.IndexOf("://")+3);
                        serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;
                    }
                    else if(serverURL.IndexOf("://")<0)
                    {
                        serverURL=url+"../"+serverURL;
                    }
                    HttpContext.Current.Application["advertisementserverurl"]=serverURL;
                }
                // The site root is taken as the parent of this admin folder unless it is already
                // set.
                if(CurrentContext.GetApplication("htiebaurl")==null)
                {
                    HttpContext.Current.Application["htiebaurl"]=url+"../";
                }
                // Written last, so it marks the whole block as done.
                HttpContext.Current.Application["htiebaadminurl"]=url;
            }
        }
        /// <summary>
        /// Makes sure the session knows the admin account. With no session id, it either restores
        /// one from the encrypted adminserveraccount cookie through the admin server's relogin
        /// call, or sends the browser to the admin login with a back URL to this page.
        /// Response.Redirect ends the request, so the rest of Load does not run after a redirect.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if(CurrentContext.GetSession("adminserveraccountid")==null)
            {
                if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
                {
                    try
                    {
                        // The decrypted cookie text is re-encrypted with the current time appended
                        // after a comma. It is then sent as data to login.ashx with action
                        // relogin.
                        string info=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
                        string data=Security.AESEncrypt(info+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
                        string accountId=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+data,10000,Encoding.UTF8);
                        // An empty reply is treated as a refused relogin.
                        if(accountId!="")
                        {
                            // The first comma field of a non-empty reply is parsed as the account
                            // id. A non-numeric field throws and ends up in the catch below.
                            HttpContext.Current.Session["adminserveraccountid"]=int.Parse(accountId.Split(',')[0]);
                            // The account name is the first non-empty comma field of the decrypted
                            // cookie, not of the server reply.
                            HttpContext.Current.Session["adminserveraccountname"]=info.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // Replaces the account cookie with one that carries no value, scoped
                            // to the application path and HTTP-only, before sending the browser to
                            // log in again.
                            HttpCookie accountCookie=new HttpCookie("adminserveraccount");
                            accountCookie.Path=HttpContext.Current.Request.ApplicationPath;
                            accountCookie.Expires=System.DateTime.Now.AddDays(1);
                            accountCookie.HttpOnly=true;
                            HttpContext.Current.Response.Cookies.Add(accountCookie);
                            // Trailing '?' and then '&' are trimmed from _Url, so
                            // listtopic.ashx?boardid=3& becomes listtopic.ashx?boardid=3 and a
                            // bare listtopic.ashx? becomes listtopic.ashx. The cached admin folder
                            // URL is prefixed, and the whole is URL-encoded as backurl.
                            string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                            HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
                        }
                    }
                    catch
                    {
                        HttpCookie accountCookie=new HttpCookie("adminserveraccount");
                        accountCookie.Path=HttpContext.Current.Request.ApplicationPath;
                        accountCookie.Expires=System.DateTime.Now.AddDays(1);
                        accountCookie.HttpOnly=true;
                        HttpContext.Current.Response.Cookies.Add(accountCookie);
                        string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                        HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
                    }
                }
                else
                {
                    string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
                    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
                }
            }
        }
        /// <summary>
        /// Runs the moderation action named by _action against a topic and records its outcome and
        /// message for Load. Single-topic actions parse _id with int.Parse, so a missing or
        /// non-numeric id throws. Pass, unpass and delete also accept the posted checkbox ids when
        /// _id is absent; the list form submits that way. An unknown action does nothing.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            // This newline is the only text the method writes; the actions only set fields.
            result.Append(@"
");
            if(QueryString_action!=null)
            {
                switch(QueryString_action)
                {
                    case "recommendtopic":
                    {
                        // Each case returns right after its call, so only one action runs per
                        // request.
                        _actionResult=LordaTor.TieBa.BLL.Action.RecommendTopic(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "cancelrecommendtopic":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.CancelRecommendTopic(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "elitetopic":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.EliteTopic(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "cancelelitetopic":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.CancelEliteTopic(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "settopicboardtopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.SetTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "canceltopicboardtopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.CancelTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "inctopicboardtopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.IncTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "dectopicboardtopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.DecTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "settopictopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.SetTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "canceltopictopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.CancelTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "inctopictopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.IncTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "dectopictopnumber":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.DecTopicTopNumber(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "opentopic":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.OpenTopic(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    case "closetopic":
                    {
                        _actionResult=LordaTor.TieBa.BLL.Action.CloseTopic(ref _message,int.Parse(QueryString_id));
                        return;
                    }
                    // With no _id, the posted id array is converted by Convert.ToInt and passed to
                    // the PassTopic overload that takes the converted value. Unpass and delete
                    // below do the same.
                    case "passtopic":
                    {
                        if(QueryString_id!=null)
                        {
                            _actionResult=LordaTor.TieBa.BLL.Action.PassTopic(ref _message,int.Parse(QueryString_id));
                        }
                        else
                        {
                            _actionResult=LordaTor.TieBa.BLL.Action.PassTopic(ref _message,Convert.ToInt(Formid));
                        }
                        return;
                    }
                    case "unpasstopic":
                    {
                        if(QueryString_id!=null)
                        {
                            _actionResult=LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,int.Parse(QueryString_id));
                        }
                        else
                        {
                            _actionResult=LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,Convert.ToInt(Formid));
                        }
                        return;
                    }
                    case "deletetopic":
                    {
                        if(QueryString_id!=null)
                        {
                            _actionResult=LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,int.Parse(QueryString_id));
                        }
                        else
                        {
                            _actionResult=LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,Convert.ToInt(Formid));
                        }
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the effective keyword HTML-encoded for the search box. A null keyword yields an
        /// empty string, since appending null to a StringBuilder adds nothing.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder Temp=new StringBuilder();
            Temp.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(Temp.ToString());
        }
        /// <summary>
        /// Loads one page of topics and renders either the table or, when the result is null or has
        /// no rows, a notice. Rows are written in pairs: the first by DataPaging1Rows1Row1, the
        /// second by DataPaging1Rows1Row2 with the alternate row class. The footer follows with
        /// totals, the board reply count and the pager. The paging object is disposed at the end
        /// whichever branch ran.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            _dataPaging1=GetData();
            _dataPaging1Order="BoardOrderNumber asc,ID desc";
            if(_dataPaging1!=null && _dataPaging1.RowsCount>0)
            {
result.Append(@"
<div class=""datagrid"">
<form name=""list"" method=""post"" action=""");
                // The list form posts to the delete action, and the ticked id checkboxes arrive as
                // Formid.
                result.Append(__actionUrl);
                result.Append(@"=deletetopic"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""40"">点击</th>
<th width=""40"">回复</th>
<th><input type=""checkbox"" onclick=""SelectAll(this,'id')""/><a>主题</a></th>
<th width=""70"">作者</th>
<th width=""60"">发表时间</th>
<th width=""60"">最后回复</th>
<th width=""40"">开放</th>
<th width=""50"">本吧置顶</th>
<th width=""90"">调节置顶顺序</th>
<th width=""40"">精品</th>
<th width=""50"">贴吧看点</th>
<th width=""40"">推荐</th>
<th width=""25"">删除</th>
<th width=""25"">访问</th>
</tr>
</thead>
<tbody>
");
                // Rows alternate between the two row writers. With 5 rows, indices 0, 2 and 4 use
                // the plain row and 1 and 3 the alternate one. The index is advanced only after
                // each call, because the writers and title encoders read the row through it.
                _dataPaging1Rows1RowIndex=0;
                while(_dataPaging1.Value.Rows.Count>_dataPaging1Rows1RowIndex)
                {
                    result.Append(@"
");
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                    result.Append(@"
");
                    // Guards the second row of a pair when the row count is odd.
                    if(_dataPaging1.Value.Rows.Count>_dataPaging1Rows1RowIndex)
                    {
                        DataPaging1Rows1Row2(result);
                        _dataPaging1Rows1RowIndex++;
                    }
                    result.Append(@"
");
                }
result.Append(@"
</tbody>
</table>
</form>
<div class=""footer"">
共有主题数<span class=""red"">");
                result.Append(_dataPaging1.RowsCount);
result.Append(@"</span>个,
");
                DataRow1(result);
                result.Append(@"
");
                DataPaging1PagingNo1(result);
result.Append(@"
<div class=""toolbar"">
<button type=""button"" onclick=""document.list.action='");
                // The toolbar button sets the form action to delete again before calling
                // FormActionConfirm.
                result.Append(__actionUrl);
                result.Append(@"=deletetopic';FormActionConfirm('删除');"">删除选中的主题</button>
</div>
</div>
</div>
");
                result.Append(@"
");
            }
            else
            {
result.Append(@"
<p class=""tip"">
");
                // The notice is built from pieces: a prefix that depends on whether a keyword was
                // given, an optional type word, then the word for topics. The type word follows
                // QueryStringtype, and type 0 adds none.
                if(string.IsNullOrEmpty(_requestkeyword))
                {
result.Append(@"本吧暂时还没有");
                }
                if(!string.IsNullOrEmpty(_requestkeyword))
                {
result.Append(@"在本吧中,没有找到“");
                    // The keyword is HTML-encoded here as well, through HtmlEncode6.
                    result.Append(HtmlEncode6());
result.Append(@"”相关的");
                }
                if(QueryStringtype=="1")
                {
result.Append(@"精品");
                }
                if(QueryStringtype=="2")
                {
result.Append(@"链接");
                }
                if(QueryStringtype=="3")
                {
result.Append(@"图片");
                }
                if(QueryStringtype=="4")
                {
result.Append(@"音频视频");
                }
result.Append(@"主题
</p>
");
            }
            // Releasing the page data here frees it as soon as it has been written; Dispose later
            // finds null and skips it.
            if(_dataPaging1!=null)
            {
                _dataPaging1.Dispose();
                _dataPaging1=null;
            }
        }
        /// <summary>
        /// Writes the row at the current index as a plain table row. It holds hit and reply counts,
        /// a checkbox with the topic id, a title that opens the replies by script, and the author.
        /// Creation and last-reply dates follow, then toggle cells whose links call the opposite
        /// action. The cell order must match the 14 header columns written in DataPaging1.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
result.Append(@"
<tr>
<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"]);
result.Append(@"</td>
<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]);
result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
// ListReply receives the id and a title encoded for JavaScript and HTML, while the link text uses
// the title with HTML encoding only.
result.Append(@"""/><a href=""#"" target=""_self"" onclick=""ListReply(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
            result.Append(@",'");
            result.Append(HtmlEncode2());
            result.Append(@"');return false;"">");
            result.Append(HtmlEncode3());
result.Append(@"</a></td>
<td>
");
            // A UserID of 0 writes the author name as plain text; a positive id links the name to
            // the user page one folder up.
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])==0)
            {
                result.Append(HttpUtility.HtmlEncode(System.Convert.ToString(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"])));
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])>0)
            {
result.Append(@"<a href=""../user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]);
result.Append(@""" target=""_blank"">");
                result.Append(HttpUtility.HtmlEncode(System.Convert.ToString(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"])));
result.Append(@"</a>");
            }
            result.Append(@"
</td>
<td>
");
            // The flag makes the three date branches behave like an if/else chain. On or after
            // GetToday the cell shows hour and minute; on or after GetYearStartDate, month and
            // day; otherwise year, month and day. Month and day are appended as integers, so 7
            // March shows as 3-7.
            _choose1IsBreak=false;
            result.Append(@"
");
            if(!_choose1IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday()) 
            {
                _choose1IsBreak=true;
                _dateFormat1=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if(_dateFormat1!=null) 
                {
                    result.Append(_dateFormat1.GetHour(2));
result.Append(@":");
                    result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append(@"
");
            if(!_choose1IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()) 
            {
                _choose1IsBreak=true;
                _dateFormat2=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if(_dateFormat2!=null) 
                {
                    result.Append(_dateFormat2.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat2.Value.Day);
                }
            }
            result.Append(@"
");
            if(!_choose1IsBreak)
            {
                _dateFormat3=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if(_dateFormat3!=null) 
                {
                    result.Append(_dateFormat3.Value.Year);
result.Append(@"-");
                    result.Append(_dateFormat3.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat3.Value.Day);
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
<td>
");
            // Same three-way choice, applied to the last reply date.
            _choose2IsBreak=false;
            result.Append(@"
");
            if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetToday()) 
            {
                _choose2IsBreak=true;
                _dateFormat4=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if(_dateFormat4!=null) 
                {
                    result.Append(_dateFormat4.GetHour(2));
result.Append(@":");
                    result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append(@"
");
            if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetYearStartDate()) 
            {
                _choose2IsBreak=true;
                _dateFormat5=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if(_dateFormat5!=null) 
                {
                    result.Append(_dateFormat5.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat5.Value.Day);
                }
            }
            result.Append(@"
");
            if(!_choose2IsBreak)
            {
                _dateFormat6=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if(_dateFormat6!=null) 
                {
                    result.Append(_dateFormat6.Value.Year);
result.Append(@"-");
                    result.Append(_dateFormat6.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat6.Value.Day);
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
");
            // Open state shows a check mark with a link to close, or a cross with a link to open.
            // Each link is __actionUrl plus =action&_id= and the topic id. Following it runs
            // Control3 and relists the page with the same filters.
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=closetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=opentopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            // A BoardTopNumber at most 2000000000 shows the set state with a cancel link. A second
            // cell then holds the number and two links: dectopicboardtopnumber for up and
            // inctopicboardtopnumber for down. A value equal to int.MaxValue shows the unset state
            // with an empty second cell, keeping the column count.
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])<=2000000000)
            {
result.Append(@"
<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=canceltopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>
<td>");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"]);
result.Append(@"&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=dectopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">上移</a>/<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=inctopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">下移</a></td>
");
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])==int.MaxValue)
            {
result.Append(@"
<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=settopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>
<td></td>
");
            }
            result.Append(@"
");
            // Elite and recommended follow the same check-or-cross pattern as the open state.
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"]))
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=cancelelitetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"]))
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=elitetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            // TopNumber uses the same two thresholds as BoardTopNumber but fills a single cell,
            // with no ordering links.
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopNumber"])<=2000000000)
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=canceltopictopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopNumber"])==int.MaxValue)
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=settopictopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=cancelrecommendtopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=recommendtopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
// Row delete asks for confirmation through UrlActionConfirm with the delete link. The last cell
// opens the reply list one folder up in a new window.
result.Append(@"
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
                result.Append(__actionUrl);
                result.Append(@"=deletetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@"')"">删除</a></td>
<td><a href=""../listreply.ashx?topicid=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""" target=""_blank"">网站</a></td>
</tr>
");
        }
        /// <summary>
        /// Title of the current row for a JavaScript string inside an onclick attribute. JavaScript
        /// escaping is applied first and HTML encoding last, because the browser decodes the
        /// attribute before running the script.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder Temp=new StringBuilder();
            Temp.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"]);
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(Temp.ToString()));
        }
        /// <summary>
        /// Title of the current row, HTML-encoded for the link text.
        /// </summary>
        private string HtmlEncode3()
        {
            StringBuilder Temp=new StringBuilder();
            Temp.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"]);
            return HttpUtility.HtmlEncode(Temp.ToString());
        }
        /// <summary>
        /// Same cells as DataPaging1Rows1Row1 for the second row of each pair. It adds the
        /// thread_alt class and uses its own choose flags, date fields and title encoders, so a
        /// change to one row writer has to be made in both.
        /// </summary>
        private void DataPaging1Rows1Row2(StringBuilder result)
        {
result.Append(@"
<tr class=""thread_alt"">
<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"]);
result.Append(@"</td>
<td>");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]);
result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@"""/><a href=""#"" target=""_self"" onclick=""ListReply(");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
            result.Append(@",'");
            result.Append(HtmlEncode4());
            result.Append(@"');return false;"">");
            result.Append(HtmlEncode5());
result.Append(@"</a></td>
<td>
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])==0)
            {
                result.Append(HttpUtility.HtmlEncode(System.Convert.ToString(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"])));
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])>0)
            {
result.Append(@"<a href=""../user.ashx?id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"]);
result.Append(@""" target=""_blank"">");
                result.Append(HttpUtility.HtmlEncode(System.Convert.ToString(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"])));
result.Append(@"</a>");
            }
            result.Append(@"
</td>
<td>
");
            // Creation date for the alternate row, chosen by the same today, this-year, older
            // rule.
            _choose3IsBreak=false;
            result.Append(@"
");
            if(!_choose3IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday()) 
            {
                _choose3IsBreak=true;
                _dateFormat7=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if(_dateFormat7!=null) 
                {
                    result.Append(_dateFormat7.GetHour(2));
result.Append(@":");
                    result.Append(_dateFormat7.GetMinute(2));
                }
            }
            result.Append(@"
");
            if(!_choose3IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()) 
            {
                _choose3IsBreak=true;
                _dateFormat8=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if(_dateFormat8!=null) 
                {
                    result.Append(_dateFormat8.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat8.Value.Day);
                }
            }
            result.Append(@"
");
            if(!_choose3IsBreak)
            {
                _dateFormat9=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
                if(_dateFormat9!=null) 
                {
                    result.Append(_dateFormat9.Value.Year);
result.Append(@"-");
                    result.Append(_dateFormat9.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat9.Value.Day);
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
<td>
");
            // Last reply date for the alternate row, chosen the same way.
            _choose4IsBreak=false;
            result.Append(@"
");
            if(!_choose4IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetToday()) 
            {
                _choose4IsBreak=true;
                _dateFormat10=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if(_dateFormat10!=null) 
                {
                    result.Append(_dateFormat10.GetHour(2));
result.Append(@":");
                    result.Append(_dateFormat10.GetMinute(2));
                }
            }
            result.Append(@"
");
            if(!_choose4IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetYearStartDate()) 
            {
                _choose4IsBreak=true;
                _dateFormat11=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if(_dateFormat11!=null) 
                {
                    result.Append(_dateFormat11.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat11.Value.Day);
                }
            }
            result.Append(@"
");
            if(!_choose4IsBreak)
            {
                _dateFormat12=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
                if(_dateFormat12!=null) 
                {
                    result.Append(_dateFormat12.Value.Year);
result.Append(@"-");
                    result.Append(_dateFormat12.Value.Month);
result.Append(@"-");
                    result.Append(_dateFormat12.Value.Day);
                }
            }
            result.Append(@"
");
            result.Append(@"
</td>
");
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=closetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"]))
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=opentopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])<=2000000000)
            {
result.Append(@"
<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=canceltopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>
<td>");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"]);
result.Append(@"&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=dectopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">上移</a>/<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=inctopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">下移</a></td>
");
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])==int.MaxValue)
            {
result.Append(@"
<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=settopicboardtopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>
<td></td>
");
            }
            result.Append(@"
");
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"]))
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=cancelelitetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"]))
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=elitetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopNumber"])<=2000000000)
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=canceltopictopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["TopNumber"])==int.MaxValue)
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=settopictopnumber&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {
result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=cancelrecommendtopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
            result.Append(@"
");
            if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsRecommended"]))
            {
result.Append(@"<td class=""no"">×&nbsp;<a href=""");
                result.Append(__actionUrl);
                result.Append(@"=recommendtopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""">修改</a></td>");
            }
result.Append(@"
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
                result.Append(__actionUrl);
                result.Append(@"=deletetopic&_id=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@"')"">删除</a></td>
<td><a href=""../listreply.ashx?topicid=");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"]);
result.Append(@""" target=""_blank"">网站</a></td>
</tr>
");
        }
        /// <summary>
        /// Same encoding as HtmlEncode2, used by the alternate row.
        /// </summary>
        private string HtmlEncode4()
        {
            StringBuilder Temp=new StringBuilder();
            Temp.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"]);
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(Temp.ToString()));
        }
        /// <summary>
        /// Same encoding as HtmlEncode3, used by the alternate row.
        /// </summary>
        private string HtmlEncode5()
        {
            StringBuilder Temp=new StringBuilder();
            Temp.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"]);
            return HttpUtility.HtmlEncode(Temp.ToString());
        }
        /// <summary>
        /// Adds the board's reply count to the footer, read from the board row for
        /// QueryStringboardid. A null row writes nothing. Otherwise the row's table is disposed
        /// right after writing, so Dispose finds nothing left.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1=Utility.GetBoard(int.Parse(QueryStringboardid));
            if(_dataRow1!=null)
            {
                result.Append(@"贴子数<span class=""red"">");
                result.Append(_dataRow1["ReplyCount"]);
result.Append(@"</span>篇");
                _dataRow1.Table.Dispose();
                _dataRow1=null;
            }
        }
        /// <summary>
        /// Computes a window of at most ten page numbers around the current page, then writes the
        /// pager only when there is more than one page. With 20 pages and page 8 the window is 4 to
        /// 13. With page 18 it shifts to 11 to 20, ending at the last page. With page 3 it is 1 to
        /// 10, and with 7 pages, 1 to 7.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            if(_dataPaging1.PageCount>10)
            {
                if(_dataPaging1.PageNo>5)
                {
                    if((_dataPaging1.PageNo+5)<_dataPaging1.PageCount)
                    {
                        _dataPaging1PagingNo1BeginNo=_dataPaging1.PageNo-4;
                        _dataPaging1PagingNo1EndNo=_dataPaging1PagingNo1BeginNo+9;
                    }
                    else
                    {
                        _dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
                        _dataPaging1PagingNo1BeginNo=_dataPaging1PagingNo1EndNo-9;
                    }
                }
                else
                {
                    _dataPaging1PagingNo1BeginNo=1;
                    _dataPaging1PagingNo1EndNo=10;
                }
            }
            else
            {
                _dataPaging1PagingNo1BeginNo=1;
                _dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
            }
            if(_dataPaging1.PageCount>1)
            {
result.Append(@"
<div class=""pager"">
");
                // First and previous links appear only with more than ten pages and not on page 1;
                // with ten or fewer, every page number is already in the window.
                if(_dataPaging1.PageNo!=1 && _dataPaging1.PageCount>10)
                {
result.Append(@"<a href=""");
                    result.Append(GetUrl("pageno","1"));
result.Append(@""">首页</a><a href=""");
                    result.Append(GetUrl("pageno",_dataPaging1.PrevPageNo.ToString()));
result.Append(@""">上一页</a>");
                }
                result.Append(@"
");
                // Numbers before the current page link back, the current one is a plain span, and
                // numbers after it up to the window end link forward. With window 4 to 13 and page
                // 8, that gives links 4 to 7, span 8 and links 9 to 13, each built by GetUrl with
                // only pageno replaced.
                _dataPaging1PagingNo1PL1No=_dataPaging1PagingNo1BeginNo;
                while(_dataPaging1PagingNo1PL1No<_dataPaging1.PageNo)
                {
result.Append(@"<a href=""");
                    result.Append(GetUrl("pageno",_dataPaging1PagingNo1PL1No.ToString()));
result.Append(@""">");
                    result.Append(_dataPaging1PagingNo1PL1No);
result.Append(@"</a>");
                    _dataPaging1PagingNo1PL1No++;
                }
result.Append(@"<span class=""current"">");
                result.Append(_dataPaging1.PageNo);
result.Append(@"</span>");
                _dataPaging1PagingNo1PR1No=_dataPaging1.PageNo+1;
                while(_dataPaging1PagingNo1PR1No<=_dataPaging1PagingNo1EndNo)
                {
result.Append(@"<a href=""");
                    result.Append(GetUrl("pageno",_dataPaging1PagingNo1PR1No.ToString()));
result.Append(@""">");
                    result.Append(_dataPaging1PagingNo1PR1No);
result.Append(@"</a>");
                    _dataPaging1PagingNo1PR1No++;
                }
                result.Append(@"
");
                // Next and last mirror the first and previous links under the same conditions.
                if(_dataPaging1.PageCount!=_dataPaging1.PageNo && _dataPaging1.PageCount>10)
                {
result.Append(@"<a href=""");
                    result.Append(GetUrl("pageno",_dataPaging1.NextPageNo.ToString()));
result.Append(@""">下一页</a><a href=""");
                    result.Append(GetUrl("pageno",_dataPaging1.PageCount.ToString()));
result.Append(@""">尾页</a>");
                }
result.Append(@"
</div>
");
            }
        }
        /// <summary>
        /// Keyword HTML-encoded for the no-results notice, the same way as HtmlEncode1.
        /// </summary>
        private string HtmlEncode6()
        {
            StringBuilder Temp=new StringBuilder();
            Temp.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(Temp.ToString());
        }
        /// <summary>
        /// Picks the query by the effective type. Type 0 calls GetRecommendedTopicPaging, 1
        /// GetEliteTopicPaging, 2 GetLinkTopicPaging, 3 GetImageTopicPaging and 4
        /// GetMediaTopicPaging; anything else, including null, calls GetTopicPaging. Each call
        /// passes the parsed board id, true, the trimmed keyword or null, the fixed value 10, and
        /// the page number, which defaults to 1 when absent.
        /// </summary>
        private DataPaging GetData()
        {
            if(_requesttype=="0")
            {
                return Utility.GetRecommendedTopicPaging(int.Parse(QueryStringboardid),true,(_requestkeyword==null ? null : _requestkeyword.Trim()),10,(QueryStringpageno==null ? 1 : int.Parse(QueryStringpageno)));
            }
            if(_requesttype=="1")
            {
                return Utility.GetEliteTopicPaging(int.Parse(QueryStringboardid),true,(_requestkeyword==null ? null : _requestkeyword.Trim()),10,(QueryStringpageno==null ? 1 : int.Parse(QueryStringpageno)));
            }
            if(_requesttype=="2")
            {
                return Utility.GetLinkTopicPaging(int.Parse(QueryStringboardid),true,(_requestkeyword==null ? null : _requestkeyword.Trim()),10,(QueryStringpageno==null ? 1 : int.Parse(QueryStringpageno)));
            }
            if(_requesttype=="3")
            {
                return Utility.GetImageTopicPaging(int.Parse(QueryStringboardid),true,(_requestkeyword==null ? null : _requestkeyword.Trim()),10,(QueryStringpageno==null ? 1 : int.Parse(QueryStringpageno)));
            }
            if(_requesttype=="4")
            {
                return Utility.GetMediaTopicPaging(int.Parse(QueryStringboardid),true,(_requestkeyword==null ? null : _requestkeyword.Trim()),10,(QueryStringpageno==null ? 1 : int.Parse(QueryStringpageno)));
            }
            return Utility.GetTopicPaging(int.Parse(QueryStringboardid),true,(_requestkeyword==null ? null : _requestkeyword.Trim()),10,(QueryStringpageno==null ? 1 : int.Parse(QueryStringpageno)));
        }
    }
}
