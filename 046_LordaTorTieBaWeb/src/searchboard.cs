/*
 * Builds the HTML of a board-search page into a shared StringBuilder, either for a live request or
 * as a static file whose name encodes the query. Load reads the keyword, clears Result, caches
 * server URLs in application state, restores a login from a cookie, and then renders. Blank input
 * redirects to the index, and an exact board match redirects to that board's topic list; otherwise
 * the page shows a create-board tip and a paged list of related boards. Fields such as _dataRow2,
 * _dataPaging1 and the row index are shared between the writers and their encoding helpers, so
 * each helper only works while its caller holds the row.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
public class searchboard:IDisposable{
    /// <summary>
    /// Holds the whole page; Load empties it on each call, so one instance can render more than
    /// once.
    /// </summary>
    public StringBuilder Result=new StringBuilder(5031);
    /// <summary>
    /// Raw page-number text from the query string; it is copied into every generated link and
    /// parsed by DataPaging1, defaulting to page 1 when null.
    /// </summary>
    public string QueryStringpageno;
    /// <summary>
    /// When not null, takes precedence over Formkeyword in Load.
    /// </summary>
    public string QueryStringkeyword;
    /// <summary>
    /// Several posted values are joined with commas into one keyword.
    /// </summary>
    public string[] Formkeyword;
    /// <summary>
    /// Untrimmed keyword, used in links and in the displayed text, while _keyword holds the trimmed
    /// form used for lookups.
    /// </summary>
    string _requestkeyword;
    string _physicalApplicationPath;
    string _directoryPath;
    bool _isStaticMode;
    string _generateFileExtension;
    /// <summary>
    /// Base URL of this page, computed once in Load and used by Control3 to build the back link.
    /// </summary>
    string _Url;
    System.Data.DataRow _dataRow1;
    System.Data.DataRow _dataRow2;
    /// <summary>
    /// _control4Mode, _control4Type, _control4Keyword and _control4BoardID are inputs that Control4
    /// reads; callers must set them before calling it.
    /// </summary>
    int _control4Mode;
    int _control4Type;
    string _control4Keyword;
    int _control4BoardID;
    System.Data.DataRow _dataRow3;
    System.Data.DataRow _dataRow4;
    DataPaging _dataPaging1;
    string _dataPaging1Order;
    /// <summary>
    /// Index of the row being written, shared by DataPaging1, DataPaging1Rows1Row1 and HtmlEncode7.
    /// </summary>
    int _dataPaging1Rows1RowIndex;
    int _dataPaging1PagingNo1BeginNo;
    int _dataPaging1PagingNo1EndNo;
    int _dataPaging1PagingNo1PL1No;
    int _dataPaging1PagingNo1PR1No;
    System.Data.DataRow _dataRow5;
    /// <summary>
    /// Built lazily by Control3 and then reused for every login or account link on the page.
    /// </summary>
    string _backUrl;
    string _keyword;
    public searchboard(string physicalApplicationPath,string directoryPath){
        _physicalApplicationPath=physicalApplicationPath;
        _directoryPath=directoryPath;
    }
    ~searchboard(){
        this.Dispose(false);
    }
    /// <summary>
    /// Releases the board table and the paging object if rendering stopped before they were
    /// released, for example when a redirect ended the request in DataRow4.
    /// </summary>
    protected virtual void Dispose(bool isDisposing){
        if(_dataRow4!=null){
            _dataRow4.Table.Dispose();
            _dataRow4=null;
        }
        if(_dataPaging1!=null){
            _dataPaging1.Dispose();
            _dataPaging1=null;
        }
    }
    public void Dispose(){
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    public StringBuilder GenerateActivePage(){
        _isStaticMode=false;
        this.Load();
        return Result;
    }
    /// <summary>
    /// Load must run first because it sets _requestkeyword, which GetUrl puts into the file name.
    /// </summary>
    public StringBuilder GenerateStaticPage(out string fileName,string extension){
        _isStaticMode=true;
        _generateFileExtension=extension;
        this.Load();
        fileName=GetUrl(null,null);
        return Result;
    }
    /// <summary>
    /// Steps run in a fixed order: Control1 stores the user server URL, key and vector in
    /// application state, and Control2 reads them to decrypt the login cookie.
    /// </summary>
    void Load(){
        // A query-string keyword wins; with neither present, _requestkeyword stays null and the
        // request is redirected below.
        if(QueryStringkeyword!=null){
            _requestkeyword=QueryStringkeyword;
        }
        else if(Formkeyword!=null){
            _requestkeyword=string.Join(",",Formkeyword);
        }
        _Url=GetBaseUrl(null);
        StringBuilder result=Result;
        if(result.Length>0){
            result.Remove(0,result.Length);
        }
        this.Control1(result);
        result.Append(@"
");
        this.Control2(result);
        result.Append(@"
");
        result.Append(@"
");
        // Response.Redirect ends the response, so nothing further is rendered for a missing or
        // blank keyword.
        if(_requestkeyword==null){
            HttpContext.Current.Response.Redirect("index.ashx");
        }
        else{
            _keyword=_requestkeyword.Trim();
            if(_keyword==""){
                HttpContext.Current.Response.Redirect("index.ashx");
            }
        }
        result.Append(@"
");
        this.DataRow2(result);
    }
    /// <summary>
    /// Rebuilds this page's URL, leaving out the parameter named by key and ending with "&amp;"
    /// when any parameter was added, so a caller can append another. Example: pageno "2" and
    /// keyword "a b" give the directory path plus "searchboard.ashx?pageno=2&amp;keyword=a+b&amp;";
    /// with no parameters only the "?" follows.
    /// </summary>
    string GetBaseUrl(string key){
        string result=_directoryPath+"searchboard.ashx?";
        bool isFirst=true;
        if(key!="pageno"&&!string.IsNullOrEmpty(QueryStringpageno)){
            isFirst=false;
            result+="pageno="+QueryStringpageno;
        }
        if(key!="keyword"&&!string.IsNullOrEmpty(_requestkeyword)){
            if(isFirst){
                isFirst=false;
                result+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
            }
            else{
                result+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
            }
        }
        if(! isFirst){
            result+="&";
        }
        return result;
    }
    /// <summary>
    /// Returns a link to this page with key set to value and the other parameter taken from the
    /// current request. In static mode the parameters are joined into a file name, for example key
    /// "pageno", value "3" and keyword "x" give "searchboardpageno3keywordx" plus the extension;
    /// otherwise a relative query string such as "searchboard.ashx?pageno=3&amp;keyword=x" is
    /// returned.
    /// </summary>
    string GetUrl(string key,string value){
        if(_isStaticMode){
            string url="searchboard";
            if(key=="pageno"){
                url+="pageno"+value;
            }
            else if(!string.IsNullOrEmpty(QueryStringpageno)){
                url+="pageno"+QueryStringpageno;
            }
            if(key=="keyword"){
                url+="keyword"+HttpUtility.UrlEncode(value);
            }
            else if(!string.IsNullOrEmpty(_requestkeyword)){
                url+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
            }
            url+=_generateFileExtension;
            return url;
        }
        else{
            string result="searchboard.ashx?";
            bool isFirst=true;
            if(key=="pageno"){
                isFirst=false;
                result+="pageno="+value;
            }
            else if(!string.IsNullOrEmpty(QueryStringpageno)){
                isFirst=false;
                result+="pageno="+QueryStringpageno;
            }
            if(key=="keyword"){
                if(isFirst){
                    isFirst=false;
                    result+="keyword="+HttpUtility.UrlEncode(value);
                }
                else{
                    result+="&keyword="+HttpUtility.UrlEncode(value);
                }
            }
            else if(!string.IsNullOrEmpty(_requestkeyword)){
                if(isFirst){
                    isFirst=false;
                    result+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
                else{
                    result+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Writes the site-closed check, then caches server URLs in application state, but only while
    /// "htiebaurl" is still unset, so the configuration file is read on the first request only.
    /// </summary>
    void Control1(StringBuilder result){
        result.Append(@"
");
        this.DataRow1(result);
        result.Append(@"
");
        if(CurrentContext.GetApplication("htiebaurl")==null){
            // The application base is the request URL with its query removed and then cut after
            // the last "/", leaving the scheme, host and directory.
            string htiebaurl=HttpContext.Current.Request.Url.AbsoluteUri;
            if(htiebaurl.IndexOf('?')>-1){
                htiebaurl=htiebaurl.Substring(0,htiebaurl.IndexOf('?'));
            }
            htiebaurl=htiebaurl.Substring(0,htiebaurl.LastIndexOf('/')+1);
            XmlDocument xmlDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
            if(CurrentContext.GetApplication("adminservernextclienturl")==null){
                if(CurrentContext.GetApplication("adminserverurl")==null){
                    // Each serverurl is resolved the same way: empty means the application base
                    // itself, a leading "/" is joined to the scheme and host of the base, a value
                    // without "://" is taken as relative to the base, and any other value is used
                    // as is.
                    string serverURL=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                    if(serverURL==""){
                        serverURL=htiebaurl;
                    }
                    else if(serverURL[0]=='/'){
                        string host=htiebaurl.Substring(htiebaurl.IndexOf("://")+3);
                        serverURL=htiebaurl.Substring(0,htiebaurl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;
                    }
                    else if(serverURL.IndexOf("://")<0){
                        serverURL=htiebaurl+serverURL;
                    }
                    HttpContext.Current.Application["adminserverurl"]=serverURL;
                    HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                }
                // The next-client URL is cached on its own key, so it is read even when the server
                // URL, key and vector are already in application state.
                HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
            }
            if(CurrentContext.GetApplication("userservernextclienturl")==null){
                if(CurrentContext.GetApplication("userserverurl")==null){
                    string serverURL=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                    if(serverURL==""){
                        serverURL=htiebaurl;
                    }
                    else if(serverURL[0]=='/'){
                        string host=htiebaurl.Substring(htiebaurl.IndexOf("://")+3);
                        serverURL=htiebaurl.Substring(0,htiebaurl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;
                    }
                    else if(serverURL.IndexOf("://")<0){
                        serverURL=htiebaurl+serverURL;
                    }
                    HttpContext.Current.Application["userserverurl"]=serverURL;
                    HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }
                HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
            }
            if(CurrentContext.GetApplication("advertisementserverurl")==null){
                string serverURL=xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                if(serverURL==""){
                    serverURL=htiebaurl;
                }
                else if(serverURL[0]=='/'){
                    string host=htiebaurl.Substring(htiebaurl.IndexOf("://")+3);
                    serverURL=htiebaurl.Substring(0,htiebaurl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;
                }
                else if(serverURL.IndexOf("://")<0){
                    serverURL=htiebaurl+serverURL;
                }
                HttpContext.Current.Application["advertisementserverurl"]=serverURL;
            }
            // Stored last, because its presence is the flag that skips this whole block on later
            // requests.
            HttpContext.Current.Application["htiebaurl"]=htiebaurl;
        }
    }
    /// <summary>
    /// If the settings row says the site is closed, writes the close reason, HTML-encoded with line
    /// breaks turned into &lt;br/&gt; and spaces into &amp;nbsp;, and then Response.End stops the
    /// request.
    /// </summary>
    void DataRow1(StringBuilder result){
        _dataRow1=Utility.GetSetting();
        if(_dataRow1!=null){
            result.Append(@"
");
            if(!Convert.ToBool(_dataRow1["IsOpened"])) {
                result.Append(@"
<p>
");
                result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace(" ","&nbsp;"));
                HttpContext.Current.Response.End();
                result.Append(@"
</p>
");
            }
            result.Append(@"
");
            _dataRow1=null;
        }
    }
    void Control2(StringBuilder result){
        // Restores a login from the cookie only when the session has no account id; the cookie
        // data is decrypted with the user server key and vector that Control1 cached.
        if(CurrentContext.GetSession("userserveraccountid")==null&&CurrentContext.GetCookie("userserveraccount","data")!=null){
            try{
                string accountData=Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"));
                // Re-encrypts the account data with the current time appended and sends it to the
                // user server's relogin action; the server's reply decides the outcome.
                string data=Security.AESEncrypt(accountData+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"),true);
                string reloginResult=LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("userserverurl")+"login.ashx?_action=relogin&data="+data,10000,Encoding.UTF8);
                // A non-empty reply is parsed as the account id, and the first comma-separated
                // field of the decrypted cookie becomes the account name.
                if(reloginResult!=""){
                    HttpContext.Current.Session["userserveraccountid"]=int.Parse(reloginResult);
                    HttpContext.Current.Session["userserveraccountname"]=accountData.Split(new char[]{
                        ','
                    },StringSplitOptions.RemoveEmptyEntries)[0];
                }
                else{
                    // On an empty reply, and also on any exception below, the cookie is replaced
                    // with an empty one, so later requests do not retry with the old data.
                    HttpCookie cookie=new HttpCookie("userserveraccount");
                    cookie.Path=HttpContext.Current.Request.ApplicationPath;
                    cookie.Expires=System.DateTime.Now.AddDays(1d);
                    cookie.HttpOnly=true;
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
            catch{
                HttpCookie cookie=new HttpCookie("userserveraccount");
                cookie.Path=HttpContext.Current.Request.ApplicationPath;
                cookie.Expires=System.DateTime.Now.AddDays(1d);
                cookie.HttpOnly=true;
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
        }
        result.Append(@"
");
        // Control3 checks this session value to decide whether to show the board-management link;
        // it is recomputed on each request and cleared when no user is logged in.
        if(CurrentContext.GetSession("userserveraccountid")!=null){
            int[] enableManageBoardIDs=Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
            HttpContext.Current.Session["enablemanageboardids"]=enableManageBoardIDs;
            return;
        }
        HttpContext.Current.Session["enablemanageboardids"]=null;
    }
    /// <summary>
    /// Renders the full document from the settings row; the title and meta tags use the encoded
    /// site name, followed by the user bar, the search header, the result and the footer.
    /// </summary>
    void DataRow2(StringBuilder result){
        _dataRow2=Utility.GetSetting();
        if(_dataRow2!=null){
            result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>进入贴吧_");
            result.Append(HtmlEncode1());
            result.Append(@"</title>
<meta name=""keywords"" content=""进入贴吧_");
            result.Append(HtmlEncode2());
            result.Append(@"""/>
<meta name=""description"" content=""进入贴吧_");
            result.Append(HtmlEncode3());
            result.Append(@"""/>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script type=""text/javascript"" src=""js/utility.js""></script>
<script type=""text/javascript"" src=""js/main.js""></script>
</head>
<body>
");
            this.Control3(result);
            result.Append(@"
");
            // Header settings for this page: search mode 1, which shows three radio choices, with
            // type 1 preselected so the form posts to searchboard.ashx.
            _control4Keyword=_keyword;
            _control4Mode=1;
            _control4Type=1;
            this.Control4(result);
            result.Append(@"
");
            this.DataRow4(result);
            result.Append(@"
");
            this.Control5(result);
            result.Append(@"
</body>
</html>
");
            _dataRow2=null;
        }
    }
    string HtmlEncode1(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_dataRow2["SiteName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    string HtmlEncode2(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_dataRow2["SiteName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    string HtmlEncode3(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_dataRow2["SiteName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    /// <summary>
    /// Writes the user bar: register and login links for anonymous visitors, or account, profile,
    /// password and exit links for a logged-in user. Each link carries _backUrl, the URL-encoded
    /// absolute address of this page.
    /// </summary>
    void Control3(StringBuilder result){
        if(_backUrl==null){
            // Trailing "?" and then "&" are trimmed from the base URL, so a URL with no parameters
            // loses its "?", and one with parameters loses the trailing "&" that GetBaseUrl adds.
            _backUrl=HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl")+_Url.TrimEnd(new char[]{
                '?'
            }).TrimEnd(new char[]{
                '&'
            }));
        }
        result.Append(@"
<div id=""userbar"">
<ul class=""userbar_nav"">
");
        if(CurrentContext.GetSession("userserveraccountid")==null) {
            result.Append(@"
<li><a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"registeraccount.ashx?backurl=");
            result.Append(_backUrl);
            result.Append(@""" target=""_self"">注册</a></li><li class=""split"">|</li><li><a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"login.ashx?backurl=");
            result.Append(_backUrl);
            result.Append(@""" target=""_self"">登录</a></li>
");
        }
        result.Append(@"
");
        if(CurrentContext.GetSession("userserveraccountid")!=null) {
            result.Append(@"
<li class=""username""><a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"updateaccount.ashx?backurl=");
            result.Append(_backUrl);
            result.Append(@""" target=""_self""><strong>");
            result.Append(CurrentContext.GetSessionString("userserveraccountname"));
            result.Append(@"</strong></a></li><li class=""split"">|</li><li><a href=""user.ashx?id=");
            result.Append(CurrentContext.GetSessionString("userserveraccountid"));
            result.Append(@""" target=""_blank"">我的i贴吧</a></li>");
            if(CurrentContext.GetSession("enablemanageboardids")!=null) {
                result.Append(@"<li class=""split"">|</li><li><a href=""user/index.ashx"" target=""_blank"">管理贴吧</a></li>");
            }
            result.Append(@"<li class=""split"">|</li><li><a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"updateaccountpassword.ashx?backurl=");
            result.Append(_backUrl);
            result.Append(@""" target=""_self"">修改密码</a></li><li class=""split"">|</li><li><a href=""");
            result.Append(CurrentContext.GetApplicationString("userserverurl"));
            result.Append(@"login.ashx?_action=exit&backurl=");
            result.Append(_backUrl);
            result.Append(@""" target=""_self"">退出</a></li>
");
        }
        result.Append(@"
</ul>
</div>");
    }
    /// <summary>
    /// Writes the logo and search form. _control4Type chooses the form action (1 to 4), and
    /// _control4Mode chooses the radio set: mode 1 has three choices, while mode 2 adds a fourth
    /// scoped to _control4BoardID.
    /// </summary>
    void Control4(StringBuilder result){
        result.Append(@"<table id=""header"" border=""0"" cellpadding=""0"" cellspacing=""0"">
<tr>
<td class=""logo""><a href=""index.ashx"" target=""_self""><img src=""images/logo.gif"" alt=""");
        this.DataRow3(result);
        result.Append(@"""/></a></td>
<td class=""search"">
<form name=""search"" method=""post"" action=""
");
        if(_control4Type==1) {
            result.Append(@"searchboard.ashx");
        }
        result.Append(@"
");
        if(_control4Type==2) {
            result.Append(@"searchi.ashx");
        }
        result.Append(@"
");
        if(_control4Type==3) {
            result.Append(@"searchallreply.ashx");
        }
        result.Append(@"
");
        if(_control4Type==4) {
            result.Append(@"searchreply.ashx?boardid=");
            result.Append(_control4BoardID);
        }
        result.Append(@"
"">
<input name=""keyword"" value=""");
        // Prefills the search box with the HTML-encoded keyword, so the search that was made stays
        // visible.
        result.Append(HtmlEncode5());
        result.Append(@""" tabindex=""1"" autocomplete=""off"" maxlength=""256"" size=""42"" class=""keyword""/><button type=""submit"">搜索一下</button>
<p>
");
        if(_control4Mode==1) {
            result.Append(@"
<input type=""radio"" id=""t1"" name=""t"" onclick=""document.search.action='searchboard.ashx';"" ");
            if(_control4Type==1) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t1"">进入贴吧</label>
<input type=""radio"" id=""t2"" name=""t"" onclick=""document.search.action='searchi.ashx';"" ");
            if(_control4Type==2) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t2"">进入i贴吧</label>
<input type=""radio"" id=""t3"" name=""t"" onclick=""document.search.action='searchallreply.ashx';"" ");
            if(_control4Type==3) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t3"">贴子搜索</label>
");
        }
        result.Append(@"
");
        if(_control4Mode==2) {
            result.Append(@"
<input type=""radio"" id=""t1"" name=""t"" onclick=""document.search.action='searchboard.ashx';"" ");
            if(_control4Type==1) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t1"">进入贴吧</label>
<input type=""radio"" id=""t2"" name=""t"" onclick=""document.search.action='searchi.ashx';"" ");
            if(_control4Type==2) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t2"">进入i贴吧</label>
<input type=""radio"" id=""t3"" name=""t"" onclick=""document.search.action='searchallreply.ashx';"" ");
            if(_control4Type==3) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t3"">贴子搜索</label>
<input type=""radio"" id=""t4"" name=""t"" onclick=""document.search.action='searchreply.ashx?boardid=");
            result.Append(_control4BoardID);
            result.Append(@"';"" ");
            if(_control4Type==4) {
                result.Append(@"checked");
            }
            result.Append(@"/><label for=""t4"">本吧贴子搜索</label>
");
        }
        result.Append(@"
</p>
</form>
</td>
</tr>
</table>");
    }
    /// <summary>
    /// Fills the logo's alt text with the encoded site name, taken from a fresh settings row that
    /// is released right after use.
    /// </summary>
    void DataRow3(StringBuilder result){
        _dataRow3=Utility.GetSetting();
        if(_dataRow3!=null){
            result.Append(HtmlEncode4());
            _dataRow3=null;
        }
    }
    string HtmlEncode4(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_dataRow3["SiteName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    string HtmlEncode5(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_control4Keyword);
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    /// <summary>
    /// Looks up a board by the trimmed keyword; a match redirects to that board's topic list, so
    /// the rest of this branch only runs if the redirect returns.
    /// </summary>
    void DataRow4(StringBuilder result){
        _dataRow4=Utility.GetBoard(_keyword);
        if(_dataRow4!=null){
            result.Append(@"
");
            HttpContext.Current.Response.Redirect("listtopic.ashx?boardid="+_dataRow4["ID"].ToString());
            result.Append(@"
");
            result.Append(@"
");
            _dataRow4.Table.Dispose();
            _dataRow4=null;
        }
        else{
            // With no match, says the board does not exist yet, links to addboard.ashx with the
            // keyword, and lists similar boards below.
            result.Append(@"
<div class=""tip2"">
<h2><span class=""red"">");
            result.Append(HtmlEncode6());
            result.Append(@"</span> 吧尚未建立</h2>
<ul><li>您可以<a href=""addboard.ashx?keyword=");
            result.Append(UrlEncode1());
            result.Append(@""">创建此贴吧</a>,并与今后来到这里的朋友分享交流</li></ul>
");
            this.DataPaging1(result);
            result.Append(@"
");
        }
    }
    /// <summary>
    /// Uses the untrimmed request keyword, as typed, for display; UrlEncode1 does the same for the
    /// create-board link.
    /// </summary>
    string HtmlEncode6(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_requestkeyword);
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    string UrlEncode1(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_requestkeyword);
        return HttpUtility.UrlEncode(builder.ToString());
    }
    /// <summary>
    /// Fetches one page of opened boards matching the keyword, 10 per page, on the page given by
    /// QueryStringpageno.
    /// </summary>
    void DataPaging1(StringBuilder result){
        _dataPaging1=Utility.GetOpenedBoardPaging(_keyword,null,10,(QueryStringpageno==null)?(1):(int.Parse(QueryStringpageno)));
        _dataPaging1Order="ID asc";
        // The related-boards section appears only when at least one board matches; the paging
        // object is disposed and cleared in every case.
        if(_dataPaging1!=null&&_dataPaging1.RowsCount>0){
            result.Append(@"
<div class=""datalist"">
<table width=""100%"" border=""0"" cellpadding=""0"" cellspacing=""0"">
<tr><td align=""left"">相关贴吧:</td></tr>
</table>
");
            _dataPaging1Rows1RowIndex=0;
            // Moves the shared row index across the current page's rows, so DataPaging1Rows1Row1
            // and HtmlEncode7 read the same row.
            while (_dataPaging1.Value.Rows.Count>_dataPaging1Rows1RowIndex){
                this.DataPaging1Rows1Row1(result);
                _dataPaging1Rows1RowIndex++;
            }
            result.Append(@"
");
            this.DataPaging1PagingNo1(result);
            result.Append(@"
</div>
");
        }
        if(_dataPaging1!=null){
            _dataPaging1.Dispose();
            _dataPaging1=null;
        }
    }
    /// <summary>
    /// Writes one related board as a link to its topic list, which opens in a new window, using the
    /// encoded board name as the link text.
    /// </summary>
    void DataPaging1Rows1Row1(StringBuilder result){
        result.Append(@"
<table border=""0"" cellpadding=""0"" cellspacing=""0"">
<tr><td><span class=""title""><a href=""listtopic.ashx?boardid=");
        result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
        result.Append(@""" target=""_blank"">");
        result.Append(HtmlEncode7());
        result.Append(@"</a></span></td></tr>
</table>
");
    }
    string HtmlEncode7(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }
    /// <summary>
    /// Works out a window of at most 10 page numbers around the current page. For example, with 20
    /// pages, page 8 gives pages 4 to 13, page 18 gives 11 to 20, and page 3 gives 1 to 10; with 7
    /// pages the window is 1 to 7.
    /// </summary>
    void DataPaging1PagingNo1(StringBuilder result){
        if(_dataPaging1.PageCount>10){
            if(_dataPaging1.PageNo>5){
                if(_dataPaging1.PageNo+5<_dataPaging1.PageCount){
                    _dataPaging1PagingNo1BeginNo=_dataPaging1.PageNo-4;
                    _dataPaging1PagingNo1EndNo=_dataPaging1PagingNo1BeginNo+9;
                }
                else{
                    _dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
                    _dataPaging1PagingNo1BeginNo=_dataPaging1PagingNo1EndNo-9;
                }
            }
            else{
                _dataPaging1PagingNo1BeginNo=1;
                _dataPaging1PagingNo1EndNo=10;
            }
        }
        else{
            _dataPaging1PagingNo1BeginNo=1;
            _dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
        }
        // The pager is shown only when there is more than one page, and the first/previous and
        // next/last links appear only when there are more than 10 pages.
        if(_dataPaging1.PageCount>1){
            result.Append(@"
<div class=""pager"">
");
            if(_dataPaging1.PageNo!=1 && (_dataPaging1.PageCount>10)){
                result.Append(@"<a href=""");
                result.Append(GetUrl("pageno","1"));
                result.Append(@"""><font>首页</font></a>&nbsp;<a href=""");
                result.Append(GetUrl("pageno",_dataPaging1.PrevPageNo.ToString()));
                result.Append(@"""><font>上一页</font></a>&nbsp;");
            }
            result.Append(@"
");
            _dataPaging1PagingNo1PL1No=_dataPaging1PagingNo1BeginNo;
            // Pages before the current one become links, the current page is written as plain
            // text, and the pages after it up to EndNo become links.
            while (_dataPaging1PagingNo1PL1No<_dataPaging1.PageNo){
                result.Append(@"<a href=""");
                result.Append(GetUrl("pageno",_dataPaging1PagingNo1PL1No.ToString()));
                result.Append(@""">[");
                result.Append(_dataPaging1PagingNo1PL1No.ToString());
                result.Append(@"]</a>&nbsp;");
                _dataPaging1PagingNo1PL1No++;
            }
            result.Append(_dataPaging1.PageNo.ToString());
            result.Append(" ");
            _dataPaging1PagingNo1PR1No=_dataPaging1.PageNo+1;
            while (_dataPaging1PagingNo1PR1No<=_dataPaging1PagingNo1EndNo){
                result.Append(@"<a href=""");
                result.Append(GetUrl("pageno",_dataPaging1PagingNo1PR1No.ToString()));
                result.Append(@""">[");
                result.Append(_dataPaging1PagingNo1PR1No.ToString());
                result.Append(@"]</a>&nbsp;");
                _dataPaging1PagingNo1PR1No++;
            }
            result.Append(@"
");
            if(_dataPaging1.PageCount!=_dataPaging1.PageNo && (_dataPaging1.PageCount>10)){
                result.Append(@"&nbsp;<a href=""");
                result.Append(GetUrl("pageno",_dataPaging1.NextPageNo.ToString()));
                result.Append(@"""><font>下一页</font></a>&nbsp;<a href=""");
                result.Append(GetUrl("pageno",_dataPaging1.PageCount.ToString()));
                result.Append(@"""><font>尾页</font></a>");
            }
            result.Append(@"
</div>
");
        }
    }
    void Control5(StringBuilder result){
        this.DataRow5(result);
    }
    void DataRow5(StringBuilder result){
        _dataRow5=Utility.GetSetting();
        if(_dataRow5!=null){
            result.Append(@"
<div id=""footer"">
<p>
");
            result.Append(_dataRow5["Copyright"].ToString());
            result.Append(@"&nbsp;
");
            if(_dataRow5["ICP"].ToString()!="") {
                result.Append(@"<a href=""http://www.miibeian.gov.cn"" target=""_blank"" class=""icp"">");
                result.Append(HtmlEncode8());
                result.Append(@"</a>&nbsp;");
            }
            result.Append(@"
<a href=""about.ashx"" target=""_self"">关于我们</a>
</p>
<p>");
            result.Append(_dataRow5["TrackingCodes"].ToString());
            result.Append(@"</p>
</div>
");
            _dataRow5=null;
        }
    }
    string HtmlEncode8(){
        StringBuilder builder=new StringBuilder();
        builder.Append(_dataRow5["ICP"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }
}}
