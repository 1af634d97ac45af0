/*
 * Renders the admin page for creating a quote in a site channel and, when the request carries a
 * posted action, saves (and optionally publishes) the quote before any markup is built. The caller
 * sets the public QueryString* and Form* fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which fills the shared Result buffer. Load goes in a fixed
 * order: Control1 caches server URLs from application.config and syncs the site cookie; Control2
 * ensures the session holds an admin account; Control3 runs the action; the rest writes the HTML.
 * The head script comes from Control4 and its site and file-server data, and the channel link and
 * optional publish button come from channel lookups. Each data row is released as soon as it is
 * written, and Dispose frees any row still held if rendering stopped early.
 */
namespace LordaTor.CMS.Web.admin
{
    using System;
    using System.Text;
    using System.Xml;
    using System.Web;
    using System.Web.SessionState;
    using System.Data;
    using System.Security;
    using LordaTor;
    using LordaTor.WebUtility;
    using LordaTor.DBUtility;
    using LordaTor.IOUtility;
    using LordaTor.NetUtility;
    using LordaTor.CMS.BLL;
    using LordaTor.FileServer.BLL;
    using LordaTor.CMSQuote.BLL;
   
    /// <summary>
    /// Holds one request's inputs in public fields, which must be set before a Generate method is
    /// called. The private fields carry state between the rendering steps of Load.
    /// </summary>
    public class addquote : IDisposable
    {
        /// <summary>
        /// Site id as text. Load, GetBackUrl, Control3, DataRow3 and DataRow4 pass it to
        /// Int32.Parse, so it must hold a valid integer; a null or non-numeric value throws.
        /// </summary>
        public string QueryStringsiteid;
        /// <summary>
        /// Channel id as text. DataRow3 and DataRow4 always parse it, so it is required for every
        /// render, not only for posted actions.
        /// </summary>
        public string QueryStringchannelid;
        /// <summary>
        /// Used only by Control1 to update the site cookie; it is written after
        /// QueryStringchannelid, so it wins when both are present.
        /// </summary>
        public string QueryString_channelid;
        /// <summary>
        /// Chooses the branch in Control3; only "addquote" and "addandpublishquote" do anything,
        /// and any other value renders the empty form.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// Optional return address; GetBackUrl checks it before it is used as a link or redirect
        /// target.
        /// </summary>
        public string QueryStringbackurl;
        public string QueryStringid;
        /// <summary>
        /// Posted form values, one array per field. Control3 joins each with commas, so a repeated
        /// field name such as title=a&amp;title=b becomes "a,b".
        /// </summary>
        public string[] Formtitle;
        public string[] Formtitlestyle;
        /// <summary>
        /// For the three checkbox arrays, the flag passed on is whether Text.Join gave non-null, so
        /// it depends on whether a value was posted, not on what the value is.
        /// </summary>
        public string[] Formisimage;
        public string[] Formismedia;
        public string[] Formisother;
        public string[] Formurl;
        public string[] Formwapurl;
        /// <summary>
        /// Only element 0 is parsed in Control3, so when an action is posted this array must hold
        /// at least one element.
        /// </summary>
        public string[] Formupdatedate;
        public string[] Formsource;
        public string[] Formauthor;
        public string[] Formsummary;
        public string[] Formimageurl;
        public string[] Formtags;
    
        /// <summary>
        /// Output buffer reused across calls; Load empties it first. The initial capacity only sets
        /// how much space is reserved up front.
        /// </summary>
        public StringBuilder Result = new StringBuilder(4278);

        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        /// <summary>
        /// Page URL with every current query parameter, ending in "_action", so appending
        /// "=addquote" completes the parameter. Example: directory "/admin/", siteid 3, channelid 7
        /// gives "/admin/addquote.ashx?siteid=3&amp;channelid=7&amp;_action".
        /// </summary>
        private string __actionUrl;
        private string _Url;
        /// <summary>
        /// Site id parsed in Load just before Control4; DataRow1, DataRow2 and DataTable1 read it.
        /// </summary>
        private int _control4SiteID;
        /// <summary>
        /// The rows and the table are kept in fields rather than locals so Dispose can still free
        /// their tables if an exception interrupts rendering; each render method sets its field to
        /// null after use.
        /// </summary>
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Index of the row that DataTable1Rows1Row1 is writing; DataTable1 advances it.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        private DataRow _dataRow3;
        private DataRow _dataRow4;
        /// <summary>
        /// Set by Control3. Load uses it to choose between an inline message and a dialog script,
        /// and _message is filled through the ref parameter of the business-layer calls.
        /// </summary>
        private bool _actionResult;
        private string _message;
        /// <summary>
        /// Upload defaults read from config in Control4, written as JavaScript variables and read
        /// by the cover-image button's SelectImagePath call.
        /// </summary>
        private int _defaultMaxImageWidth;
        private int _defaultMaxImageHeight;
        private int _defaultWatermarkMode;

        /// <summary>
        /// directoryPath prefixes the URLs built by GetBaseUrl. physicalApplicationPath locates
        /// application.config, and applicationPath is appended when Control1 derives server URLs.
        /// </summary>
        public addquote(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            _applicationPath = applicationPath;
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        ~addquote()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs the same cleanup from Dispose and from the finalizer. It disposes the DataTable
        /// that owns each row still held. In normal rendering every field is already null, so this
        /// only finds something after an exception.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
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
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
            if (_dataRow3 != null)
            {
                _dataRow3.Table.Dispose();
                _dataRow3 = null;
            }
            if (_dataRow4 != null)
            {
                _dataRow4.Table.Dispose();
                _dataRow4 = null;
            }
        }
    
        /// <summary>
        /// Cleanup is complete here, so the finalizer is suppressed to avoid a second pass.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dynamic mode makes GetUrl produce query-string links instead of file names.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// Renders the page and also returns the file name to save it under. Example: baseFileName
        /// null, extension ".html", siteid 3, channelid 7 gives "addquotesiteid3channelid7.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            if (baseFileName != null)
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
                _hasBaseFileName = false;
                // With no base name, GetUrl builds the file name from this prefix plus the
                // parameter names and values.
                _generateBaseFileName = "addquote";
            }
            _generateFileExtension = extension;
            Load();
            // Computed after Load, from the same query fields that rendering used.
            fileName = GetUrl(null,null);
            return Result;
        }
    
        private void Load()
        {
            _Url = GetBaseUrl(null);
            __actionUrl = GetBaseUrl("_action") + "_action";
       
            StringBuilder result;
            result = Result;
            // Clearing the buffer keeps a second Generate call from appending to the previous
            // page.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            // Order matters: Control1 caches the admin server URL, key and vector in Application
            // state that Control2 reads. Control2 must set the session account before Control3 and
            // DataRow4 cast it to int.
            Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            Control3(result);
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<link rel=\"stylesheet\" href=\"js/ueditor/themes/default/ueditor.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n<script src=\"js/edit.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_config.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_all.js\"></script>\r\n");
            // Parsed here so Control4's lookups have it; a missing or non-numeric siteid throws
            // before any data is read.
            _control4SiteID = Int32.Parse(QueryStringsiteid);
            Control4(result);
            result.Append("\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>新建引用</h2></td>\r\n<td align=\"right\"><label>所在频道:</label>");
            DataRow3(result);
            result.Append("</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"quote\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
            // Appending "=addquote" to the action URL makes the form post back to this page with
            // _action=addquote.
            result.Append(__actionUrl);
            result.Append("=addquote\" onsubmit=\"return CheckQuote();\" style=\"float:left\">\r\n<table class=\"edit\">\r\n<tr>\r\n<td width=\"80\">标题:</td>\r\n<td><input name=\"title\" maxlength=\"50\" value=\"\" class=\"title\"/></td>\r\n<td width=\"160\" align=\"center\"><input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\"/><label for=\"isimage\">图片</label><input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\"/><label for=\"ismedia\">音视频</label><input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\"/><label for=\"isother\">附件</label></td>\r\n</tr>\r\n<tr><td>引用地址:</td><td colspan=\"2\"><input name=\"url\" maxlength=\"255\" value=\"\" class=\"title\"/></td></tr>\r\n<tr><td>WAP引用地址:</td><td colspan=\"2\"><input name=\"wapurl\" maxlength=\"255\" value=\"\" class=\"title\"/></td></tr>\r\n<tr><td>更新时间:</td><td><input name=\"updatedate\" maxlength=\"50\" value=\"");
            // Pre-filled with the server's current time in the default culture format; the posted
            // value is parsed back with LordaTor.DateTime.Parse in Control3.
            result.Append(System.DateTime.Now.ToString());
            result.Append("\" class=\"textbox\"/></td><td rowspan=\"6\"><div id=\"imageurlcontainer\"></div></td></tr>\r\n<tr><td>来源:</td><td><input name=\"source\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td>作者:</td><td><input name=\"author\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">摘要:</td><td><textarea name=\"summary\" class=\"summary\"></textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">创建</button>");
            // May add a second submit button that switches the form to add-and-publish.
            DataRow4(result);
            result.Append("&nbsp;&nbsp;<a href=\"");
            // The back URL is attribute-encoded because it can come from the query string.
            result.Append(HttpUtility.HtmlAttributeEncode(GetBackUrl()));
            result.Append("\" target=\"_self\">返回列表</a></td><td></td></tr>\r\n</table>\r\n</form>\r\n<div id=\"message\">\r\n");
            // Line breaks in the message become <br/> here and in the dialog below. A successful
            // action normally redirects or ends the response in Control3 before reaching this
            // point.
            if (_actionResult && !String.IsNullOrEmpty(_message))
            {
                result.Append("\r\n提示:");
                result.Append(_message.Replace("\r\n","<br/>"));
                result.Append("\r\n");
            }
            result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
            // A failed action reports its message in a dialog script placed after the closing html
            // tag.
            if (!_actionResult && !String.IsNullOrEmpty(_message))
            {
                result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
                result.Append(_message.Replace("\r\n","<br/>"));
                result.Append("\");</script>\r\n");
            }
        }
        /// <summary>
        /// With no backurl it builds the channel's list page URL; re-formatting the parsed ids
        /// turns "007" into "7", and invalid ids throw. A supplied value must parse as a relative
        /// or absolute URI, and an absolute one must use http or https. Otherwise it returns "", so
        /// "javascript:x" yields an empty link.
        /// </summary>
        private string GetBackUrl()
        {
            string url = QueryStringbackurl;
            if (String.IsNullOrEmpty(url))
            {
                return "listquote.ashx?siteid=" + int.Parse(QueryStringsiteid).ToString() + "&channelid=" + int.Parse(QueryStringchannelid).ToString();
            }
            Uri uri;
            if (!Uri.TryCreate(url.Trim(), UriKind.RelativeOrAbsolute, out uri))
            {
                return "";
            }
            if (uri.IsAbsoluteUri && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return "";
            }
            return url;
        }

        /// <summary>
        /// Rebuilds this page's URL with the current query parameters except the one named by key,
        /// so the caller can append a new value. backurl and id are URL-encoded, while siteid and
        /// channelid are added as they are.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string baseUrl = _directoryPath + "addquote.ashx?";
            bool isFirst = true;
            if (key != "siteid" && QueryStringsiteid != null)
            {
                isFirst = false;
                baseUrl = baseUrl + "siteid=" + QueryStringsiteid;
            }
            if (key != "channelid" && QueryStringchannelid != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    baseUrl = baseUrl + "channelid=" + QueryStringchannelid;
                }
                else
                {
                    baseUrl = baseUrl + "&channelid=" + QueryStringchannelid;
                }
            }
            if (key != "backurl" && QueryStringbackurl != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    baseUrl = baseUrl + "backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl);
                }
                else
                {
                    baseUrl = baseUrl + "&backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl);
                }
            }
            if (key != "id" && QueryStringid != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    baseUrl = baseUrl + "id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
                }
                else
                {
                    baseUrl = baseUrl + "&id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
                }
            }
            // A trailing "&" is added only when a parameter was written; with none the URL ends in
            // "?". Either way the caller can append "name=value" directly.
            if (!isFirst)
            {
                baseUrl += "&";
            }
            return baseUrl;
        }
  
        /// <summary>
        /// Produces a link to this page with parameter key replaced by value, or dropped when value
        /// is null; key null keeps all parameters. Dynamic example: siteid 3, channelid 7, key
        /// "channelid", value "9" gives "?siteid=3&amp;channelid=9".
        /// </summary>
        private string GetUrl(string key,string value)
        {
            if (_isStaticMode)
            {
                string url = _generateBaseFileName;
                // With an explicit base name, parameters are not encoded into the name. Key null
                // gives the complete file name, with "index" added to an empty or slash-ending
                // base, so "quotes/" with ".html" becomes "quotes/index.html".
                if (_hasBaseFileName)
                {
                    if (key == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                    }
                    else if (url == "")
                    {
                        url = ".";
                    }
                    else if (url[url.Length - 1] != '/')
                    {
                        url += _generateFileExtension;
                    }
                }
                else
                {
                    // Without a base name, each parameter is appended as its name followed
                    // directly by its value, with no separators; the parameter named by key takes
                    // the given value, or is left out when that value is null.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            url = url + "siteid" + value;
                        }
                    }
                    else if (!String.IsNullOrEmpty(QueryStringsiteid))
                    {
                        url = url + "siteid" + QueryStringsiteid;
                    }
                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            url = url + "channelid" + value;
                        }
                    }
                    else if (!String.IsNullOrEmpty(QueryStringchannelid))
                    {
                        url = url + "channelid" + QueryStringchannelid;
                    }
                    if (key == "backurl")
                    {
                        if (value != null)
                        {
                            url = url + "backurl" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!String.IsNullOrEmpty(QueryStringbackurl))
                    {
                        url = url + "backurl" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl);
                    }
                    if (key == "id")
                    {
                        if (value != null)
                        {
                            url = url + "id" + value;
                        }
                    }
                    else if (!String.IsNullOrEmpty(QueryStringid))
                    {
                        url = url + "id" + QueryStringid;
                    }
                    // The extension is added for the full name, and for a replaced value, but not
                    // when a parameter is only being dropped.
                    if (key == null || value != null)
                    {
                        url += _generateFileExtension;
                    }
                }
                return url;
            }
            else
            {
                // Dynamic mode starts at "?" and, like GetBaseUrl, joins parameters with "&" only
                // after the first.
                string url = "?";
                bool isFirst = true;
                if (key == "siteid")
                {
                    if (value != null)
                    {
                        isFirst = false;
                        url = url + "siteid=" + value;
                    }
                }
                else if (QueryStringsiteid != null)
                {
                    isFirst = false;
                    url = url + "siteid=" + QueryStringsiteid;
                }
                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url = url + "channelid=" + value;
                        }
                        else
                        {
                            url = url + "&channelid=" + value;
                        }
                    }
                }
                else if (QueryStringchannelid != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url = url + "channelid=" + QueryStringchannelid;
                    }
                    else
                    {
                        url = url + "&channelid=" + QueryStringchannelid;
                    }
                }
                if (key == "backurl")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url = url + "backurl=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url = url + "&backurl=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (QueryStringbackurl != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url = url + "backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl);
                    }
                    else
                    {
                        url = url + "&backurl=" + System.Web.HttpUtility.UrlEncode(QueryStringbackurl);
                    }
                }
                if (key == "id")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            url = url + "id=" + value;
                        }
                        else
                        {
                            url = url + "&id=" + value;
                        }
                    }
                }
                else if (QueryStringid != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        url = url + "id=" + QueryStringid;
                    }
                    else
                    {
                        url = url + "&id=" + QueryStringid;
                    }
                }
                return url;
            }
        }
      

        /// <summary>
        /// On the first request of the application, it derives this page's directory URL and reads
        /// application.config to cache the admin and user server URLs, key, vector and next-client
        /// URLs, plus the cms URLs. It then updates the site cookie when the request names a
        /// different site or channel.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if (CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string sUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                if (sUrl.IndexOf('?') > -1)
                {
                    // Drops the query string so the slash search below cannot match inside it.
                    sUrl = sUrl.Substring(0, sUrl.IndexOf('?'));
                }
                sUrl = sUrl.Substring(0, sUrl.LastIndexOf('/') + 1);
                XmlDocument xmlDoc = ConfigFile.Read(_physicalApplicationPath + "application.config");
                // The URL, key and vector are written only when the server URL is not cached yet,
                // but the next-client URL is filled whenever it is missing.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
                        // An empty serverurl means the application root under this directory. A
                        // leading "/" is resolved against this host, and a value with no colon is
                        // taken as relative to the application root. Anything else is used as an
                        // absolute URL.
                        if (serverUrl == "")
                        {
                            serverUrl = sUrl + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string host = sUrl.Substring(sUrl.IndexOf("://") + 3);
                            serverUrl = sUrl.Substring(0, sUrl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = sUrl + _applicationPath + serverUrl;
                        }
                        HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
                }
      
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverUrl = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = sUrl + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string host = sUrl.Substring(sUrl.IndexOf("://") + 3);
                            serverUrl = sUrl.Substring(0, sUrl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = sUrl + _applicationPath + serverUrl;
                        }
                        HttpContext.Current.Application["userserverurl"] = serverUrl;
                        HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"] = xmlDoc.GetElementsByTagName("userserver")[0].Attributes["nextclienturl"].Value;
                }
         
                if (CurrentContext.GetApplication("cmsurl") == null)
                {
                    HttpContext.Current.Application["cmsurl"] = sUrl + _applicationPath;
                }
                // Written last because it is the flag checked above; once set, application.config
                // is not read here again for the life of the application.
                HttpContext.Current.Application["cmsadminurl"] = sUrl;
            }
            result.Append("\r\n");
            if ((QueryStringsiteid != null))
            {
                // The cookie is rewritten only when the site differs from the stored "id" or a
                // given channel differs from the value stored under this site's id.
                if (((QueryStringsiteid!=CurrentContext.GetCookie("site", "id") || ((QueryStringchannelid != null) && (QueryStringchannelid!=CurrentContext.GetCookie("site", QueryStringsiteid)))) || ((QueryString_channelid != null) && (QueryString_channelid!=CurrentContext.GetCookie("site", QueryStringsiteid)))))
                {
                    // Starts from the request's cookie so channel entries saved for other sites
                    // are kept.
                    HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
                    if (cookie == null)
                    {
                        cookie = new HttpCookie("site");
                    }
                    cookie.Path = HttpContext.Current.Request.ApplicationPath;
                    // The 100-day expiry is renewed each time the cookie changes.
                    cookie.Expires = System.DateTime.Now.AddDays(100.0);
                    if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
                    {
                        cookie["id"] = QueryStringsiteid;
                    }
                    if (QueryStringchannelid != null)
                    {
                        cookie[QueryStringsiteid] = QueryStringchannelid;
                    }
                    if (QueryString_channelid != null)
                    {
                        cookie[QueryStringsiteid] = QueryString_channelid;
                    }
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
        }

        /// <summary>
        /// Ensures the session holds an admin account id. With a saved account cookie, it decrypts
        /// it, re-encrypts it with the current time appended and asks the admin server to log in
        /// again, with a 10-second timeout. An empty reply or any exception clears the cookie and
        /// sends the top window to the login page. With no cookie it redirects straight away.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        string accountData = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string data = LordaTor.Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        string reloginResult;
                        reloginResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, System.Text.Encoding.UTF8);
                        if (reloginResult != "")
                        {
                            // The reply must be "id,fullname"; if the id is not an integer or the
                            // name field is missing, the resulting exception is handled by the
                            // catch path, which logs out.
                            HttpContext.Current.Session["adminserveraccountid"] = Int32.Parse(reloginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // Removing from Response.Cookies does not clear the browser copy, so
                            // an empty cookie of the same name replaces it. For a DNS host the
                            // domain is the last two labels, so "admin.example.org" gives
                            // ".example.org"; IP addresses and single-label hosts get no domain.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] domainSplit = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
                            if ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (domainSplit.Length > 1))
                            {
                                adminserveraccountCookie.Domain = "." + domainSplit[domainSplit.Length - 2] + "." + domainSplit[domainSplit.Length - 1];
                            }
                            else
                            {
                                adminserveraccountCookie.Domain = "";
                            }
                            adminserveraccountCookie.Path = "/";
                            adminserveraccountCookie.Expires = System.DateTime.Now.AddDays(1.0);
                            adminserveraccountCookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
                            HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            // Ending the response stops page generation, so no markup from Load is
                            // sent after the redirect script.
                            HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] domainSplit = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
                        if ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (domainSplit.Length > 1))
                        {
                            adminserveraccountCookie.Domain = "." + domainSplit[domainSplit.Length - 2] + "." + domainSplit[domainSplit.Length - 1];
                        }
                        else
                        {
                            adminserveraccountCookie.Domain = "";
                        }
                        adminserveraccountCookie.Path = "/";
                        adminserveraccountCookie.Expires = System.DateTime.Now.AddDays(1.0);
                        adminserveraccountCookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
                        HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // No session and no saved cookie: go straight to the login page, which returns
                    // to the admin index afterwards.
                    HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    HttpContext.Current.Response.End();
                }
            }
     
        }

        /// <summary>
        /// Runs the posted action before the form is rendered. Account 10001, a site manager, or a
        /// holder of channel permission code 2 may add; add-and-publish needs codes 2 and 4
        /// together. If the check fails, nothing is saved and the form renders with no message.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "addquote":
                        // The cast relies on Control2 having stored an int account id; without one
                        // the response has already ended.
                        if (((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")) || LordaTor.CMS.BLL.Utility.ExistsPermissions(Int32.Parse(QueryStringsiteid),Int32.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)2)))
                        {
                            // Create date is the current time, and the update date comes only from
                            // the first posted value. On success _message holds the business
                            // layer's text, which chooses how the page leaves below.
                            _actionResult = LordaTor.CMSQuote.BLL.Action.AddQuote(ref _message,Int32.Parse(QueryStringsiteid),Int32.Parse(QueryStringchannelid),Text.Join(Formtitle,","),Text.Join(Formtitlestyle,","),Text.Join(Formisimage,",")!=null,Text.Join(Formismedia,",")!=null,Text.Join(Formisother,",")!=null,Text.Join(Formurl,","),Text.Join(Formwapurl,","),LordaTor.DateTime.GetNow(),LordaTor.DateTime.Parse(Formupdatedate[0]),Text.Join(Formsource,","),Text.Join(Formauthor,","),Text.Join(Formsummary,","),Text.Join(Formimageurl,","),Text.Join(Formtags,","),(int)CurrentContext.GetSession("adminserveraccountid"),CurrentContext.GetSessionString("adminserveraccountfullname"));
                            if ((_actionResult))
                            {
                                // A message containing the character '审' is shown for 1.5 seconds
                                // before the script navigates to the back URL; any other success
                                // redirects at once.
                                if (_message.IndexOf('审') > -1)
                                {
                                    HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:" + _message + "</div>");
                                    // JavaScriptStringEncode keeps the back URL from breaking out
                                    // of the quoted script string.
                                    HttpContext.Current.Response.Write("<script>setTimeout(function(){window.location='" + HttpUtility.JavaScriptStringEncode(GetBackUrl()) + "';},1500);</script>");
                                    HttpContext.Current.Response.End();
                                }
                                else
                                {
                                    HttpContext.Current.Response.Redirect(GetBackUrl());
                                }
                            }
                        }
                        break;
                    case "addandpublishquote":
                        if (((int)CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) || (LordaTor.CMS.BLL.Utility.ExistsPermissions(Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), (byte)2) && LordaTor.CMS.BLL.Utility.ExistsPermissions(Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), (byte)4))))
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.AddQuote(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringchannelid), Text.Join(Formtitle, ","), Text.Join(Formtitlestyle, ","), Text.Join(Formisimage, ",") != null, Text.Join(Formismedia, ",") != null, Text.Join(Formisother, ",") != null, Text.Join(Formurl, ","), Text.Join(Formwapurl, ","), LordaTor.DateTime.GetNow(), LordaTor.DateTime.Parse(Formupdatedate[0]), Text.Join(Formsource, ","), Text.Join(Formauthor, ","), Text.Join(Formsummary, ","), Text.Join(Formimageurl, ","), Text.Join(Formtags, ","), (int)CurrentContext.GetSession("adminserveraccountid"), CurrentContext.GetSessionString("adminserveraccountfullname"));
                            if ((_actionResult))
                            {
                                // The new quote's id is taken as the newest quote of this account,
                                // the first row ordered by "CreateDate desc,ID desc". The publish
                                // result replaces both _actionResult and _message, so a publish
                                // failure is shown as a failure dialog even though the add
                                // succeeded.
                                _actionResult = LordaTor.CMS.BLL.Action.PublishQuote(ref _message, Int32.Parse(QueryStringsiteid), System.Convert.ToInt32(LordaTor.CMSQuote.BLL.Utility.GetQuoteTop(Int32.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid"), false, true, true, "CreateDate desc,ID desc", 1).Rows[0]["ID"]));
                                if ((_actionResult))
                                {
                                    if (_message.IndexOf('审') > -1)
                                    {
                                        HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:" + _message + "</div>");
                                        HttpContext.Current.Response.Write("<script>setTimeout(function(){window.location='" + HttpUtility.JavaScriptStringEncode(GetBackUrl()) + "';},1500);</script>");
                                        HttpContext.Current.Response.End();
                                    }
                                    else
                                    {
                                        HttpContext.Current.Response.Redirect(GetBackUrl());
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the upload defaults from application.config on every render, unlike Control1's
        /// cached values; a missing attribute or non-numeric value throws. It then writes the head
        /// script through DataRow1.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append("\r\n");
            XmlDocument xmlDoc = ConfigFile.Read(_physicalApplicationPath + "application.config");
            _defaultMaxImageWidth = Int32.Parse(xmlDoc.GetElementsByTagName("upload")[0].Attributes["defaultmaximagewidth"].Value);
            _defaultMaxImageHeight = Int32.Parse(xmlDoc.GetElementsByTagName("upload")[0].Attributes["defaultmaximageheight"].Value);
            _defaultWatermarkMode = Int32.Parse(xmlDoc.GetElementsByTagName("upload")[0].Attributes["defaultwatermarkmode"].Value);
            result.Append("\r\n");
            DataRow1(result);
            result.Append("\r\n");
        }
 
        /// <summary>
        /// Writes the site and server ids and the upload defaults as JavaScript variables. Numbers
        /// are written unquoted, so the ids must be numeric. If the site is not found no script is
        /// written, and the image button's DefaultMaxImageWidth reference is undefined.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = LordaTor.CMS.BLL.Utility.GetSimpleSite(_control4SiteID);
            if (_dataRow1 != null)
            {
                result.Append("\r\n<script>\r\nvar SiteID=");
                result.Append(_dataRow1["ID"].ToString());
                result.Append(";\r\nvar ImageServerID=");
                result.Append(_dataRow1["ImageServerID"].ToString());
                result.Append(";\r\nvar MediaServerID=");
                result.Append(_dataRow1["MediaServerID"].ToString());
                result.Append(";\r\nvar OtherServerID=");
                result.Append(_dataRow1["OtherServerID"].ToString());
                result.Append(";\r\nvar DefaultMaxImageWidth=");
                result.Append(_defaultMaxImageWidth);
                result.Append(";\r\nvar DefaultMaxImageHeight=");
                result.Append(_defaultMaxImageHeight);
                result.Append(";\r\nvar DefaultWatermarkMode=");
                result.Append(_defaultWatermarkMode);
                result.Append(";\r\n");
                // Must run before _dataRow1 is disposed below, because DataRow2 reads its
                // HtmlServerID.
                DataRow2(result);
                result.Append("\r\nvar ServerIDs=[\r\n");
                DataTable1(result);
                result.Append("\r\n]\r\n</script>\r\n");
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }

        /// <summary>
        /// Sets SiteUrl from the site's HTML server. If that server is not found SiteUrl is never
        /// declared, yet mode-2 entries in ServerIDs still reference it.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
            _dataRow2 =LordaTor.FileServer.BLL.Utility.GetServer(_control4SiteID,System.Convert.ToInt32(_dataRow1["HtmlServerID"]));
            if (_dataRow2 != null)
            {
                result.Append("\r\nvar SiteUrl=\"");
                result.Append(_dataRow2["Url"].ToString());
                result.Append("\";\r\n");
                _dataRow2.Table.Dispose();
                _dataRow2 = null;
            }
        }
  
        /// <summary>
        /// Lists the site's servers and writes one array entry per row through DataTable1Rows1Row1.
        /// The table is disposed whether or not it had rows.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = LordaTor.FileServer.BLL.Utility.GetServerTop(_control4SiteID,0);
            if (((_dataTable1 != null) && (_dataTable1.Rows.Count > 0)))
            {
                result.Append("\r\n");
                _dataTable1Rows1RowIndex = 0;
                while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
                {
                    DataTable1Rows1Row1(result);
                    _dataTable1Rows1RowIndex++;
                }
                result.Append("\r\n");
            }
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
        }

        /// <summary>
        /// Rows of Type 1 or 2 are skipped. Other rows write [ID, address] with a trailing comma.
        /// For Mode 2 the address is SiteUrl plus RootPath, joined in the browser, so ID 5 with
        /// RootPath "upload/" gives "[5,SiteUrl+'upload/'],". Any other mode writes the row's Url
        /// plus RootPath as a literal; the two conditions exclude each other, so each kept row
        /// yields exactly one entry.
        /// </summary>
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            if (System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=1 && System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"])!=2)
            {
                result.Append("\r\n");
                if (System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])==2)
                {
                    result.Append("[");
                    result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
                    result.Append(",SiteUrl+'");
                    result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
                    result.Append("'],");
                }
                result.Append("\r\n");
                if (System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"])!=2)
                {
                    result.Append("[");
                    result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
                    result.Append(",'");
                    result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
                    result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
                    result.Append("'],");
                }
                result.Append("\r\n");
            }
            result.Append("\r\n");
        }

        /// <summary>
        /// Links the channel name to its article list; the name is HTML-encoded. If the channel is
        /// not found, the label is left without a link.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 =LordaTor.CMS.BLL.Utility.GetSimpleChannel(Int32.Parse(QueryStringsiteid),Int32.Parse(QueryStringchannelid));
            if (_dataRow3 != null)
            {
                result.Append("<a href=\"listarticle.ashx?siteid=");
                result.Append(QueryStringsiteid);
                result.Append("&channelid=");
                result.Append(_dataRow3["ID"].ToString());
                result.Append("\" target=\"_self\">");
                result.Append(HtmlEncode1());
                result.Append("</a>");
                _dataRow3.Table.Dispose();
                _dataRow3 = null;
            }
        }

    
        private string HtmlEncode1()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(_dataRow3["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Fetches the channel again and adds the add-and-publish button only when its IsCheck flag
        /// is false and the account is 10001, a site manager, or holds permission code 4 on that
        /// channel. The button rewrites the form action to "=addandpublishquote" before it submits.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 =LordaTor.CMS.BLL.Utility.GetSimpleChannel(Int32.Parse(QueryStringsiteid),Int32.Parse(QueryStringchannelid));
            if (_dataRow4 != null)
            {
                if (!LordaTor.Convert.ToBool(_dataRow4["IsCheck"]))
                {
                    if (((int)CurrentContext.GetSession("adminserveraccountid")==10001 || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")) || LordaTor.CMS.BLL.Utility.ExistsPermissions(Int32.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataRow4["ID"]),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)4)))
                    {
                        result.Append("<button type=\"submit\" onclick=\"document.quote.action='");
                        result.Append(__actionUrl);
                        result.Append("=addandpublishquote'\">创建并发布</button>");
                    }
                }
                _dataRow4.Table.Dispose();
                _dataRow4 = null;
            }
        }
    }
}
