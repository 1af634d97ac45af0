/*
 * Builds the HTML for the new-account registration page in a reusable StringBuilder, either for a
 * live request or for saving as a static file. Load first runs Control1, which copies settings
 * from application.config into application state once per application. It then runs Control2,
 * which handles a posted "registeraccount" action by checking the session verification code and
 * calling the business layer, and records the outcome in _actionResult and _message. The markup is
 * appended last: the form appears only while registration has not succeeded, and the message row
 * reflects the outcome. The public Form and QueryString fields are read as already set before a
 * Generate call.
 */
using System;
using System.Web;
using System.Text;
using System.Xml;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.UserServer.BLL;
namespace LordaTor.UserServer.Web
{
public class registeraccount
{
    /// <summary>
    /// Load empties this same instance at the start of every render, so each Generate call returns
    /// one shared builder holding only the newest page; the capacity is only an initial size.
    /// </summary>
    public StringBuilder Result = new StringBuilder(3412);
    public string QueryString_action;
    public string QueryStringbackurl;
    /// <summary>
    /// The posted form values are arrays and are always joined with commas through Text.Join before
    /// use, so a repeated field name such as two "qq" entries reaches the business layer as one
    /// comma-separated string.
    /// </summary>
    public string[] Formverificationcode;
    public string[] Formaccountname;
    public string[] Formaccountpassword;
    public string[] Formaccountpassword2;
    public string[] Formintroduction;
    public string[] Formprotectcode;
    public string[] Formqq;
    public string[] Formsex;
    private string _physicalApplicationPath;
    private string _directoryPath;
    private bool _isStaticMode;
    private string _generateFileExtension;
    private string __actionUrl;
    /// <summary>
    /// Starts false, so the input form is rendered unless a registration in this instance
    /// succeeded; once true, only the message row is left inside the table.
    /// </summary>
    private bool _actionResult;
    private string _message;
    private bool _enableUploadPhoto;
    public registeraccount(string physicalApplicationPath, string directoryPath)
    {
        _physicalApplicationPath = physicalApplicationPath;
        _directoryPath = directoryPath;
    }
    /// <summary>
    /// Renders for a live request; _isStaticMode stays false, so any URL built through GetUrl uses
    /// the "registeraccount.ashx?" query form.
    /// </summary>
    public StringBuilder GenerateActivePage()
    {
        _isStaticMode = false;
        Load();
        return Result;
    }
    /// <summary>
    /// Renders the same page in static mode and names the output file through GetUrl(null, null);
    /// with extension ".html" and no backurl, fileName is "registeraccount.html".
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

        // With _directoryPath "/user/" and backurl "a b", this gives
        // "/user/registeraccount.ashx?backurl=a+b&_action"; the form appends "=registeraccount" so
        // the post carries the action Control2 looks for.
        __actionUrl = GetBaseUrl("_action") + "_action";
        StringBuilder result = Result;
        if (result.Length>0)
        {
            result.Remove(0, result.Length);
        }

        // Control1 must run before Control2, because Control2 casts the application value
        // "userserverischeckaccountregister" to bool and reads the account key and vector that
        // Control1 stores; both must run before the markup, which reads _actionResult and
        // _message.
        Control1(result);
result.Append(@"
");

        Control2(result);
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>用户通行证</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n<script src=\"js/upload.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"header\">\r\n新用户注册");
        // The back link appears only when a backurl came with the request; GetBackUrlHref turns
        // any non-http(s) absolute address into "#".
        if (QueryStringbackurl != null)
        {
            result.Append("&nbsp;<a href=\"");
            result.Append(GetBackUrlHref(QueryStringbackurl));
            result.Append("\">返回</a>");
        }

result.Append(@"
</div>
<div class=""container"">
<form name=""registeraccount"" method=""post"" enctype=""multipart/form-data"" action=""");
        result.Append(__actionUrl);
result.Append("=registeraccount\" onsubmit=\"return CheckExtension('photo')\">\r\n<table>\r\n");
        // After a failed post, the text inputs are pre-filled with the submitted values,
        // attribute-encoded so quotes in them cannot end the value attribute.
        if (false==_actionResult)
        {
result.Append("\r\n<tr><td width=\"80\">账　号:</td><td><input name=\"accountname\" maxlength=\"10\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(Text.Join(Formaccountname,"," )));
result.Append("\" class=\"textbox\"/></td><td>不超过10个字符(汉字,数字,字母和下划线)</td></tr>\r\n<tr><td>密　码:</td><td><input type=\"password\" name=\"accountpassword\" maxlength=\"14\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(Text.Join(Formaccountpassword,"," )));
result.Append("\" class=\"textbox\"/></td><td>密码长度6～14位</td></tr>\r\n<tr><td>确认密码:</td><td><input type=\"password\" name=\"accountpassword2\" maxlength=\"14\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(Text.Join(Formaccountpassword2,"," )));
result.Append("\" class=\"textbox\"/></td><td></td></tr>\r\n<tr><td>密码保护码:</td><td><input type=\"password\" name=\"protectcode\" maxlength=\"14\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(Text.Join(Formprotectcode,"," )));
result.Append("\" class=\"textbox\"/></td><td>长度6～14位,当密码遗失时凭此领取</td></tr>\r\n<tr><td>性　别:</td><td><input type=\"radio\" id=\"sex1\" name=\"sex\" value=\"男\" checked=\"checked\"><label for=\"sex1\">男</label><input type=\"radio\" id=\"sex2\" name=\"sex\" value=\"女\"><label for=\"sex2\">女</label></td><td></td></tr>\r\n");
        result.Append("\r\n");

            // The config file is read on every render here, not taken from application state;
            // bool.Parse throws unless the attribute is "true" or "false", ignoring case and
            // surrounding spaces.
            System.Xml.XmlDocument queryNodeApplicationConfig=ConfigFile.Read(this._physicalApplicationPath + "application.config");
        _enableUploadPhoto = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);

        result.Append("\r\n");
        // The photo file input appears only when enableuploadphoto is true; Control2 forwards the
        // first uploaded file, if any, whichever input it came from.
        if (true==_enableUploadPhoto){
result.Append("<tr><td>头像:</td><td><input type=\"file\" id=\"photo\" name=\"photo\" size=\"25\"/></td><td></td></tr>");}

result.Append("\r\n<tr><td>QQ:</td><td><input name=\"qq\" maxlength=\"10\" value=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(Text.Join(Formqq,"," )));
result.Append("\" class=\"textbox\"/></td><td>请填写真实QQ号</td></tr>\r\n<tr><td valign=\"top\">个人简介:</td><td><textarea name=\"introduction\">");
            // If joining the introduction gives null, the textarea shows the default "暂无";
            // otherwise it shows the posted text, HTML-encoded.
            if (Text.Join(Formintroduction,"," )==null){
result.Append("暂无");}
if (Text.Join(Formintroduction,"," )!=null){
            result.Append(HttpUtility.HtmlEncode(Text.Join(Formintroduction,"," )));}
// The image handler supplies the code that Control2 compares against the session value
// "userserverregisteraccountverificationcode".
result.Append("</textarea></td><td></td></tr>\r\n<tr><td>验证码:</td><td><input name=\"verificationcode\" size=\"10\" maxlength=\"5\"/><img src=\"registeraccountverificationcode.ashx\"/></td><td></td></tr>\r\n<tr><td></td><td colspan=\"2\"><button type=\"submit\">注册</button>&nbsp;&nbsp;&nbsp;&nbsp;点击\"注册\"表示您同意并遵守<a href=\"protocal.html\" target=\"_blank\">用户协议</a></td></tr>\r\n");
        }

result.Append("\r\n<tr>\r\n<td></td>\r\n<td id=\"message\" colspan=\"2\">\r\n");
        // A success shows a plain notice and a failure shows the same text inside an error div; an
        // empty or null _message renders neither, leaving the cell blank.
        if (true==_actionResult&&!string.IsNullOrEmpty(_message)){
result.Append("\r\n提示:"+  _message +"\r\n");}

result.Append("\r\n");
        if (false==_actionResult&&!string.IsNullOrEmpty(_message)){
result.Append("\r\n<div class=\"error\">提示:"+  _message +"</div>\r\n");}

result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n</body>\r\n</html>");
    }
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
    /// Any key other than "backurl" keeps the current backurl and ends with "&amp;", so the caller
    /// can append one more parameter; key "backurl" leaves it out to avoid a duplicate.
    /// </summary>
    private string GetBaseUrl(string key)
    {
        string baseUrl = this._directoryPath + "registeraccount.ashx?";
        if (key != "backurl" && !string.IsNullOrEmpty(QueryStringbackurl))
        {
            baseUrl += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl) + "&";
        }
        return baseUrl;
    }
    /// <summary>
    /// In static mode the parameter is fused into the file name without "=" and the extension is
    /// appended; in live mode it becomes a normal query string. The value of an explicit "backurl"
    /// key overrides the current backurl.
    /// </summary>
    private string GetUrl(string key, string value)
    {
        string url;
        if (this._isStaticMode)
        {
            url = "registeraccount";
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
            url = "registeraccount.ashx?";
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
            // Each admin group is filled only if it is still missing, so values already present in
            // application state are kept.
            if (CurrentContext.GetApplication("adminservernextclienturl") == null)
            {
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
            // This is the key that guards the whole block, so once it is stored later requests
            // skip Control1.
            HttpContext.Current.Application["userserverfirstclienturl"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["firstclienturl"].Value;
            HttpContext.Current.Application["userserveraccountkey"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["accountkey"].Value;
            HttpContext.Current.Application["userserveraccountvector"]=queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["accountvector"].Value;
            HttpContext.Current.Application["userserverischeckaccountregister"] = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountregister"].Value);
            HttpContext.Current.Application["userserverischeckaccountupdate"] = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["ischeckaccountupdate"].Value);
            HttpContext.Current.Application["userserverenableuploadphoto"] = bool.Parse(queryNodeApplicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["enableuploadphoto"].Value);
        }

    }
    /// <summary>
    /// Acts only when the query action is "registeraccount". An empty code or one that differs from
    /// the session value sets _message and leaves _actionResult false; only a matching code reaches
    /// RegisterAccount.
    /// </summary>
    private void Control2(StringBuilder result)
    {

result.Append(@"
");
        if (QueryString_action =="registeraccount"){
            if (string.IsNullOrEmpty(Text.Join(Formverificationcode,"," )))
            {
                _message = "验证码不能为空";
            }
            else
            {
                if (CurrentContext.GetSessionString("userserverregisteraccountverificationcode") != Text.Join(Formverificationcode,"," ))
                {
                    _message = "验证码错误";
                }
                else
                {
                    // Passes the first uploaded file's stream, or null when nothing was uploaded,
                    // plus the account key and vector cached by Control1; the result decides
                    // whether the form is shown again.
                    _actionResult = LordaTor.UserServer.BLL.Action.RegisterAccount(ref _message, this._physicalApplicationPath, (bool)CurrentContext.GetApplication("userserverischeckaccountregister"), Text.Join(Formaccountname,"," ), Text.Join(Formaccountpassword,"," ), Text.Join(Formaccountpassword2,"," ), CurrentContext.GetApplicationString("userserveraccountkey"), CurrentContext.GetApplicationString("userserveraccountvector"), Text.Join(Formintroduction,"," ), (HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null), Text.Join(Formprotectcode,"," ), Text.Join(Formqq,"," ), Text.Join(Formsex,"," ));
                }
            }
            // The stored code is cleared after every attempt, whatever the result, so each
            // displayed code can be checked only once and a retry needs a fresh image.
            HttpContext.Current.Session["userserverregisteraccountverificationcode"] = null;
        }

    }
}
}
