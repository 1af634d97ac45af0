/*
 * Builds the profile-edit page for the signed-in account from that account's database row, and
 * applies posted profile or photo changes first. Load runs Control1, which caches
 * application.config settings in application state once. Control2 makes sure the session holds the
 * account id, restoring it from an encrypted cookie through ReLogin or redirecting to the login
 * page. Control3 then handles the "updateaccount" and "deleteaccountphoto" actions. SelectRow1
 * reads the row and renders the form. This order is required because Control3 and BeginSelectRow1
 * cast the session id to int, and because the form should show the row after any update. The
 * fetched row's table is owned by the instance and disposed after rendering or in Dispose.
 */
using System;
using System.Web;
using System.Text;
using System.Xml;
using System.Data;
using System.IO;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.UserServer.BLL;
namespace LordaTor.UserServer.Web
{
    using DateTime = System.DateTime;
/// <summary>
/// Disposable because it can hold a fetched DataRow whose table has to be released when rendering
/// does not reach its own cleanup.
/// </summary>
public class updateaccount: IDisposable
{
    public StringBuilder Result = new StringBuilder(3151);
    public string QueryString_action;
    public string QueryStringbackurl;
    public string[] Formintroduction;
    public string[] Formqq;
    public string[] Formsex;
    private string _physicalApplicationPath;
    private string _directoryPath;
    private bool _isStaticMode;
    private string _generateFileExtension;
    private string __actionUrl;
    /// <summary>
    /// The page address without an action, for example "/user/updateaccount.ashx?" or
    /// "/user/updateaccount.ashx?backurl=x&amp;"; Control2 trims it into the return address given
    /// to the login page.
    /// </summary>
    private string _Url;
    /// <summary>
    /// Taken from ConnectionPool under the name "hailiuserserver" when the instance is built, and
    /// used by BeginSelectRow1.
    /// </summary>
    private LordaTor.DBUtility.Connection _connectionhailiuserserver;
    /// <summary>
    /// Set by BeginSelectRow1 and cleared once the form is rendered; it is non-null in Dispose only
    /// if rendering stopped partway.
    /// </summary>
    private DataRow _selectRow1=null;
    private bool _actionResult;
    private string _message;
    public updateaccount(string physicalApplicationPath, string directoryPath)
    {
        _physicalApplicationPath = physicalApplicationPath;
        _directoryPath = directoryPath;
        _connectionhailiuserserver=ConnectionPool.GetConnection("hailiuserserver");
    }
    /// <summary>
    /// Finalizer path; it does the same table cleanup as Dispose(true), because this class has no
    /// other resources to tell apart.
    /// </summary>
    ~updateaccount()
    {
        Dispose(false);
    }
    /// <summary>
    /// Clearing the field after disposing the table makes a second call, from Dispose and then from
    /// the finalizer, do nothing.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {        
        if (_selectRow1 != null)
        {
            _selectRow1.Table.Dispose();
            _selectRow1 = null;
        }

    }
    /// <summary>
    /// Suppressing finalization after the explicit cleanup keeps the finalizer from running it
    /// again.
    /// </summary>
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
    /// In static mode, GetUrl fuses the parameter into the file name, so "updateaccount" plus
    /// ".html" names the file when there is no backurl.
    /// </summary>
    public StringBuilder GenerateStaticPage(out string fileName, string extension)
    {
        _isStaticMode = true;
        _generateFileExtension = extension;
        Load();
        fileName = GetUrl(null,null);
        return Result;
    }
    private void Load()
    {

        // Both URLs must be ready before Control2, which may redirect using _Url, and before
        // SelectRow1, which builds action links from __actionUrl.
        _Url=GetBaseUrl(null);
        __actionUrl = this.GetBaseUrl("_action") + "_action";
        StringBuilder result = Result;
        if (result.Length>0)
        {
            result.Remove(0, result.Length);
        }

        // Control1 caches the keys and flags that Control2 and Control3 read; Control2 must fill
        // the session id before Control3 and SelectRow1 cast it to int.
        Control1(result);
result.Append(@"
");

        Control2(result);
result.Append(@"
");

        Control3(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>用户通行证</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n<script src=\"js/upload.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"header\">\r\n用户资料修改");
        if (QueryStringbackurl != null)
        {
            result.Append("&nbsp;<a href=\"");
            result.Append(GetBackUrlHref(QueryStringbackurl));
            result.Append("\">返回</a>");
        }

result.Append(@"
</div>
<div class=""container"">
");

        // If no row matches the session id, SelectRow1 writes nothing and the container stays
        // empty.
        SelectRow1(result);
result.Append(@"
</div>
</body>
</html>");
    }
    /// <summary>
    /// Any absolute URI whose scheme is neither http nor https becomes "#"; relative or unparsable
    /// strings are attribute-encoded and kept, untrimmed.
    /// </summary>
    private static string GetBackUrlHref(string url)
    {
        Uri uri;
        if (Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
        {
            return "#";
        }
        return HttpUtility.HtmlAttributeEncode(url);
    }
    /// <summary>
    /// For any key other than "backurl", the current backurl is kept and followed by "&amp;" so one
    /// more parameter can be appended.
    /// </summary>
    private string GetBaseUrl(string key)
    {
        string baseUrl = this._directoryPath + "updateaccount.ashx?";
        if (key != "backurl" && !string.IsNullOrEmpty(QueryStringbackurl))
        {
            baseUrl += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl) + "&";
        }
        return baseUrl;
    }
    /// <summary>
    /// The static branch joins the parameter into a file name without "=" and appends the
    /// extension; the live branch writes a query string.
    /// </summary>
    private string GetUrl(string key, string value)
    {
        string url;
        if (this._isStaticMode)
        {
            url = "updateaccount";
            if (key == "backurl")
            {
                url += "backurl" + HttpUtility.UrlEncode(value);
            }
            else
            {
                if (!string.IsNullOrEmpty(QueryStringbackurl))
                {
                    url += "backurl" + HttpUtility.UrlEncode(QueryStringbackurl);
                }
            }
            url += _generateFileExtension;
        }
        else
        {
            url = "updateaccount.ashx?";
            if (key == "backurl")
            {
                url += "backurl=" + HttpUtility.UrlEncode(value);
            }
            else
            {
                if (!string.IsNullOrEmpty(QueryStringbackurl))
                {
                    url += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
                }
            }
        }
        return url;
    }
    /// <summary>
    /// This is the same one-time config caching as on the registration page, guarded by
    /// "userserverfirstclienturl", so whichever page is hit first fills application state for both.
    /// </summary>
    private void Control1(StringBuilder result)
    {
        if (CurrentContext.GetApplication("userserverfirstclienturl") == null)
        {
            string currentLocalAbsoluteUrl = HttpContext.Current.Request.Url.AbsoluteUri;
            if (currentLocalAbsoluteUrl.IndexOf('?') > -1)
            {
                currentLocalAbsoluteUrl = currentLocalAbsoluteUrl.Substring(0, currentLocalAbsoluteUrl.IndexOf('?'));
            }
            currentLocalAbsoluteUrl = currentLocalAbsoluteUrl.Substring(0, currentLocalAbsoluteUrl.LastIndexOf('/') + 1);
            System.Xml.XmlDocument queryNodeApplicationConfig=ConfigFile.Read(this._physicalApplicationPath + "application.config");
            if (CurrentContext.GetApplication("adminservernextclienturl") == null)
            {
                // An empty serverurl means this directory. A leading '/' keeps only scheme and
                // host. A value without "://" is relative to this directory, and a full URL is
                // kept.
                if (CurrentContext.GetApplication("adminserverurl") == null)
                {

                    //检查服务器地址
                    string url = queryNodeApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                    if (url == "")
                    {
                        url = currentLocalAbsoluteUrl;
                    }
                    else if (url[0] == '/')
                    {
                        string joinString = currentLocalAbsoluteUrl.Substring(currentLocalAbsoluteUrl.IndexOf("://") + 3);
                        url = currentLocalAbsoluteUrl.Substring(0, currentLocalAbsoluteUrl.IndexOf("://") + 3) + joinString.Substring(0, joinString.IndexOf('/')) + url;
                    }
                    else
                    {
                        if (url.IndexOf("://") < 0)
                        {
                            url = currentLocalAbsoluteUrl + url;
                        }
                    }
                    HttpContext.Current.Application["adminserverurl"] = url;

                    HttpContext.Current.Application["adminserverkey"]=queryNodeApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["adminservervector"]=queryNodeApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                }
                HttpContext.Current.Application["adminservernextclienturl"] = queryNodeApplicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
            }
            if (CurrentContext.GetApplication("userserverurl") == null)
            {
                HttpContext.Current.Application["userserverurl"] = currentLocalAbsoluteUrl;
                HttpContext.Current.Application["userserverkey"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                HttpContext.Current.Application["userservervector"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
            }
            HttpContext.Current.Application["userserverfirstclienturl"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;
            HttpContext.Current.Application["userserveraccountkey"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
            HttpContext.Current.Application["userserveraccountvector"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;
            HttpContext.Current.Application["userserverischeckaccountregister"] = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
            HttpContext.Current.Application["userserverischeckaccountupdate"] = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
            HttpContext.Current.Application["userserverenableuploadphoto"] = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
        }

    }
    /// <summary>
    /// Does nothing when the session already holds an account id. Otherwise it tries the
    /// "userserveraccount" cookie, and with no cookie it sends the user to login.ashx with this
    /// page as the return address.
    /// </summary>
    private void Control2(StringBuilder result)
    {
        if (CurrentContext.GetSession("userserveraccountid") == null)
        {
            if (CurrentContext.GetCookie("userserveraccount", "data") != null)
            {
                string message;
                message=null;
                int accountID;
                accountID=0;
                // The cookie's "data" value is AES-decrypted with the user server key and vector,
                // then split on commas with empty parts dropped; "alice,XYZ" yields the account
                // name "alice" and the login code "XYZ".
                string[] accountData = (LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"))).Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                if (accountData == null || accountData.Length < 2)
                {
                    HttpContext.Current.Response.Cookies.Remove("userserveraccount");
                    string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries); ;
                    HttpCookie userserveraccount = new HttpCookie("userserveraccount");
                    userserveraccount.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                    userserveraccount.Path = "/";
                    userserveraccount.Expires = DateTime.Now.AddDays(1d);
                    userserveraccount.HttpOnly = true;
                    HttpContext.Current.Response.Cookies.Add(userserveraccount);
                    
                    // Trailing '?' and then '&' are removed: "/user/updateaccount.ashx?" becomes
                    // "/user/updateaccount.ashx", and "...?backurl=x&" becomes "...?backurl=x".
                    // The result is then made absolute with userserverurl and URL-encoded.
                    string topString=_Url.TrimEnd(new char[]{'?'});
                    string topString1=topString.TrimEnd(new char[]{'&'});
                    
                    // Response.Redirect with only a URL ends the response, so the lines after it
                    // are not reached in this case.
                    HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + topString1));

                    //取用户名和密码直接重新登录
                }
                string accountname = accountData[0];
                string loginCode = accountData[1];
                // A successful ReLogin fills accountID, which is stored in the session with the
                // name so later requests skip the cookie check.
                if (LordaTor.UserServer.BLL.Action.ReLogin(ref message, ref accountID, accountname, loginCode))
                {
                    HttpContext.Current.Session["userserveraccountid"] = accountID;
                    HttpContext.Current.Session["userserveraccountname"] = accountname;
                }
                else
                {
                    // A failed ReLogin also overwrites the cookie with an empty one and returns to
                    // login with this page as the target.
                    HttpContext.Current.Response.Cookies.Remove("userserveraccount");
                    string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries); ;
                    HttpCookie userserveraccount = new HttpCookie("userserveraccount");
                    userserveraccount.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
                    userserveraccount.Path = "/";
                    userserveraccount.Expires = DateTime.Now.AddDays(1d);
                    userserveraccount.HttpOnly = true;
                    HttpContext.Current.Response.Cookies.Add(userserveraccount);
                    
                    string topString=_Url.TrimEnd(new char[]{'?'});
                    string topString1=topString.TrimEnd(new char[]{'&'});
                    
                    HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + topString1));
                    return;
                }
            }
            else
            {

                // With no session and no cookie, the user goes straight to login.
                string topString=_Url.TrimEnd(new char[]{'?'});
                string topString1=topString.TrimEnd(new char[]{'&'});
                
                HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + topString1));
            }

        }

    }
    /// <summary>
    /// Unknown or missing actions do nothing. The two known actions set _actionResult and _message,
    /// which SelectRow1 shows in the message row after reloading the row.
    /// </summary>
    private void Control3(StringBuilder result)
    {

result.Append(@"
");
        if (QueryString_action =="updateaccount"){
            // The first uploaded file stream, or null when none was posted, goes to UpdateAccount
            // along with the cached update-check flag and the session account id.
            _actionResult = LordaTor.UserServer.BLL.Action.UpdateAccount(ref _message, this._physicalApplicationPath, (bool)CurrentContext.GetApplication("userserverischeckaccountupdate"), (int)CurrentContext.GetSession("userserveraccountid"), Text.Join(Formintroduction,"," ),(HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null), Text.Join(Formqq,"," ), Text.Join(Formsex,"," ));
        }else  if (QueryString_action =="deleteaccountphoto"){
            _actionResult = LordaTor.UserServer.BLL.Action.DeleteAccountPhoto(ref _message, this._physicalApplicationPath, (int)CurrentContext.GetSession("userserveraccountid"));
        }

    }
    /// <summary>
    /// Renders the form only when BeginSelectRow1 finds the account row. The row's table is
    /// disposed at the end of rendering, so Dispose then has nothing left to release.
    /// </summary>
    private void SelectRow1(StringBuilder result)
    {
        if (BeginSelectRow1()){

result.Append("\r\n<form name=\"updateaccount\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
            result.Append(this.__actionUrl);
result.Append("=updateaccount\" onsubmit=\"return CheckExtension('photo')\">\r\n<table>\r\n<tr><td width=\"70\">账　号:</td><td>");
            result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
result.Append("</td><td></td></tr>\r\n<tr>\r\n<td>性　别:</td>\r\n<td>\r\n");
            // Only the stored values "男" and "女" produce the radio pair with that option checked;
            // any other value writes no sex radios at all.
            if (_selectRow1["Sex"].ToString()=="男"){
result.Append("\r\n<input type=\"radio\" name=\"sex\" id=\"sex1\" value=\"男\" checked=\"checked\"/><label for=\"sex1\">男</label>\r\n<input type=\"radio\" name=\"sex\" id=\"sex2\" value=\"女\"/><label for=\"sex2\">女</label>\r\n");
            }

result.Append("\r\n");
            if (_selectRow1["Sex"].ToString()=="女"){
result.Append("\r\n<input type=\"radio\" name=\"sex\" id=\"sex1\" value=\"男\"/><label for=\"sex1\">男</label>\r\n<input type=\"radio\" name=\"sex\" id=\"sex2\" value=\"女\" checked=\"checked\"/><label for=\"sex2\">女</label>\r\n");
            }

result.Append("\r\n</td>\r\n<td></td>\r\n</tr>\r\n");
            // The photo flag comes from application state cached by Control1, not from a fresh
            // read of the config file.
            if (bool.Parse(CurrentContext.GetApplication("userserverenableuploadphoto").ToString())){

result.Append("\r\n");
                // An empty PhotoPath shows the placeholder image. Otherwise the stored photo is
                // shown with the current time as a query string, so the browser refetches it after
                // a change, plus a link that posts "deleteaccountphoto".
                if (_selectRow1["PhotoPath"].ToString()==""){
result.Append("<tr><td>头　像:</td><td><img src=\"images/photo.gif\"/></td><td></td></tr>");}

result.Append("\r\n");
                if (_selectRow1["PhotoPath"].ToString()!=""){
result.Append("<tr><td>头　像:</td><td><img src=\"");
                    result.Append(HttpUtility.HtmlAttributeEncode(_selectRow1["PhotoPath"].ToString()));
result.Append("?");
                    result.Append(DateTime.Now.ToString());
result.Append("\"/>&nbsp;&nbsp;<br/><a href=\"");
                    result.Append(this.__actionUrl);
result.Append("=deleteaccountphoto\">删除头像</a></td><td></td></tr>");}

result.Append("\r\n<tr><td>更换头像:</td><td><input type=\"file\" id=\"photo\" name=\"photo\" size=\"25\"/></td><td></td></tr>\r\n");
            }

result.Append("\r\n<tr><td>QQ:</td><td><input name=\"qq\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_selectRow1["QQ"].ToString()));
result.Append("\" type=\"text\" maxlength=\"10\" class=\"textbox\"/></td><td>请填写真实QQ号(QQ号码需要核实)</td></tr>\r\n<tr>\r\n<td valign=\"top\">个人简介:</td>\r\n<td>\r\n<textarea name=\"introduction\">");
            result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
result.Append("</textarea>\r\n");
            // Not yet processed shows a pending-review note, and processed but not passed shows a
            // rejection note; processed and passed shows neither.
            if (!Convert.ToBool(_selectRow1["IsUpdateProcessed"])){
result.Append("<br/>个人资料更新待审核");}

result.Append("\r\n");
            if (Convert.ToBool(_selectRow1["IsUpdateProcessed"])&&!Convert.ToBool(_selectRow1["IsUpdatePassed"])){
result.Append("<br/>个人资料更新审核未通过,请查看合法性,然后重新编辑");}

result.Append("\r\n</td>\r\n<td></td>\r\n</tr>\r\n<tr><td></td><td colspan=\"2\"><button type=\"submit\">保存修改</button></td></tr>\r\n<tr>\r\n<td></td>\r\n<td id=\"message\" colspan=\"2\">\r\n");
            if (_actionResult==true&&!string.IsNullOrEmpty(_message)){
result.Append("\r\n提示:"+  _message +"\r\n");}

result.Append("\r\n");
            if (_actionResult==false&&!string.IsNullOrEmpty(_message)){
result.Append("\r\n<div class=\"error\">提示:"+  _message +"</div>\r\n");}

result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n");

            // The table is released as soon as rendering is done, and clearing the field leaves
            // Dispose nothing to do.
            _selectRow1.Table.Dispose();
            _selectRow1=null;

        }

    }
    /// <summary>
    /// Selects one row of the Account table by ID, using the session id formatted through
    /// FieldValue.Int for the connection's database type; it returns true only when a row was
    /// found.
    /// </summary>
    private bool BeginSelectRow1()
    {
        LordaTor.DBUtility.Connection database=this._connectionhailiuserserver;
        string tableName = "Account";
        string fieldExpress= "accountname,qq,introduction,sex,photopath,isupdateprocessed,isupdatepassed";
        string whereExpress="ID=" + FieldValue.Int(database.Type,(int)CurrentContext.GetSession("userserveraccountid"));
        string orderExpress= "";
        string primaryFieldName="ID";
        string sqlSelectRow = SqlString.SelectRow(database.Type, tableName, fieldExpress, whereExpress, orderExpress, primaryFieldName);
        _selectRow1 = database.SelectRow(sqlSelectRow);
        return (!(_selectRow1 == null));
    }
}
}
