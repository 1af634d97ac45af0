/*
 * Renders the CMS admin page for editing or reviewing one quote record into the shared Result
 * builder, and handles its save and save-and-publish posts. The caller fills the public
 * query-string and form fields, then calls GenerateActivePage or GenerateStaticPage, which both
 * run Load. Load clears Result and then runs, in order: application and cookie setup, the login
 * check, the posted action, the head script block, and the quote body. The private row and table
 * fields carry the current database row from a rendering method into its nested helpers, and each
 * method disposes its own table once it has finished.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.IO;
using System.Xml;
using System.Web.Security;
using System.Web.SessionState;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.CMS.BLL;
using LordaTor.CMSArticle.BLL;
using LordaTor.CMSQuote.BLL;
using LordaTor.FileServer.BLL;

namespace LordaTor.CMS.Web.admin
{
    /// <summary>
    /// Result is cleared at the start of each Load, so a second generation on the same instance
    /// replaces the earlier output instead of appending to it.
    /// </summary>
    public class updatequote
        : IDisposable
    {
        /// <summary>
        /// Raw query-string values that the caller sets before generating a page. siteid and id go
        /// through int.Parse wherever they are used, so a null or non-numeric value throws at that
        /// point. channelid and backurl are URL-encoded when copied into links.
        /// </summary>
        public string QueryStringsiteid = null;
        public string QueryStringchannelid = null;
        /// <summary>
        /// Feeds only the site cookie in Control1. There it overrides channelid, because it is
        /// assigned second.
        /// </summary>
        public string QueryString_channelid = null;
        /// <summary>
        /// Selects the posted action handled by Control3. Only the values updatequote and
        /// updateandpublishquote lead to any work.
        /// </summary>
        public string QueryString_action = null;
        public string QueryStringid = null;
        public string QueryStringbackurl = null;
        /// <summary>
        /// Posted form values, one array per field name. Control3 joins each array with commas, so
        /// a repeated field arrives as one comma-separated string. Only the first updatedate entry
        /// is parsed.
        /// </summary>
        public string[] Formtitle = null;
        public string[] Formtitlestyle = null;
        /// <summary>
        /// These three checkbox arrays become booleans that are true whenever LordaTor.Text.Join
        /// returns a non-null value for them.
        /// </summary>
        public string[] Formisimage = null;
        public string[] Formismedia = null;
        public string[] Formisother = null;
        public string[] Formurl = null;
        public string[] Formwapurl = null;
        public string[] Formupdatedate = null;
        public string[] Formsource = null;
        public string[] Formauthor = null;
        public string[] Formsummary = null;
        public string[] Formimageurl = null;
        public string[] Formtags = null;
        /// <summary>
        /// Paths supplied by the constructor. applicationPath is appended to the admin URL to form
        /// server URLs, physicalApplicationPath locates application.config, and directoryPath
        /// prefixes the handler URL in GetBaseUrl.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Static-generation settings written by GenerateStaticPage and read only by GetUrl.
        /// </summary>
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        /// <summary>
        /// Handler URL ending in "&amp;_action" or "?_action". The form markup appends
        /// "=updatequote" or "=updateandpublishquote" to complete the query pair.
        /// </summary>
        private string __actionUrl;
        private string _Url;
        /// <summary>
        /// Site ID parsed in Load before Control4 runs. DataRow1, DataRow2 and DataTable1 all read
        /// it.
        /// </summary>
        private int _control4SiteID;
        /// <summary>
        /// Rows and the table currently being rendered. Each is set by the method of the same name,
        /// read by its nested helpers, then disposed and cleared. A non-null value after rendering
        /// means that method stopped before reaching its cleanup.
        /// </summary>
        private DataRow _dataRow1 = null;
        private DataRow _dataRow2 = null;
        private DataTable _dataTable1 = null;
        private string _dataTable1Order;
        /// <summary>
        /// Shared loop cursor: DataTable1 advances it and DataTable1Rows1Row1 reads the row at that
        /// index.
        /// </summary>
        private int _dataTable1Rows1RowIndex = 0;
        private DataRow _dataRow3 = null;
        private DataRow _dataRow4 = null;
        private DataRow _dataRow5 = null;
        private DataRow _dataRow6 = null;
        /// <summary>
        /// Output buffer returned by both Generate methods. It is the same instance on every call,
        /// so the caller must consume or copy its contents before the next Load clears it.
        /// </summary>
        public StringBuilder Result = new StringBuilder(10297);
        /// <summary>
        /// Outcome of the last BLL call in Control3, with _message holding its text. Load uses the
        /// pair to choose between the inline message block and the dialog script.
        /// </summary>
        private bool _actionResult = false;
        private string _message;
        /// <summary>
        /// Upload defaults from application.config. Control4 fills them before DataRow1 writes them
        /// into page script.
        /// </summary>
        private int _defaultMaxImageWidth;
        private int _defaultMaxImageHeight;
        private int _defaultWatermarkMode;
        /// <summary>
        /// Stores the paths only; no request state is read until Load runs.
        /// </summary>
        public updatequote(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            this._applicationPath = applicationPath;
            this._physicalApplicationPath = physicalApplicationPath;
            this._directoryPath = directoryPath;
        }
        /// <summary>
        /// Finalizer path: releases any tables still held, through the same routine that Dispose
        /// uses.
        /// </summary>
        ~updatequote()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// For each row still held, disposes its owning table and clears the field, whatever
        /// isDisposing is. The rendering methods clear these fields themselves, so this only
        /// matters when rendering stopped part-way, for example on an exception.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (this._dataRow1 != null)
            {
                this._dataRow1.Table.Dispose();
                this._dataRow1 = null;
            }
            if (this._dataRow2 != null)
            {
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
            if (this._dataTable1 != null)
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
            if (this._dataRow3 != null)
            {
                this._dataRow3.Table.Dispose();
                this._dataRow3 = null;
            }
            if (this._dataRow4 != null)
            {
                this._dataRow4.Table.Dispose();
                this._dataRow4 = null;
            }
            if (this._dataRow5 != null)
            {
                this._dataRow5.Table.Dispose();
                this._dataRow5 = null;
            }
            if (this._dataRow6 != null)
            {
                this._dataRow6.Table.Dispose();
                this._dataRow6 = null;
            }
        }
        /// <summary>
        /// Releases held tables now and removes the instance from the finalization queue, so the
        /// finalizer does not repeat the work.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Renders for a live request, so GetUrl builds query-string links rather than file names.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }
        /// <summary>
        /// Renders the page and reports the output file name. With a null baseFileName the name is
        /// built from "updatequote" plus the query values: siteid 3, id 7 and extension ".html"
        /// give "updatequotesiteid3id7.html". With a given base, the name comes from the base and
        /// the extension alone.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            this._isStaticMode = true;
            if (baseFileName != null)
            {
                this._hasBaseFileName = true;
                this._generateBaseFileName = baseFileName;
            }
            else
            {
                this._hasBaseFileName = false;
                this._generateBaseFileName = "updatequote";
            }
            this._generateFileExtension = extension;
            this.Load();
            fileName = this.GetUrl(null, null);
            return this.Result;
        }
        private void Load()
        {
            // Both URLs are derived from the query values before any rendering. GetBaseUrl omits
            // the key it is given and ends with "&" once any parameter was added. So with
            // directoryPath "admin/", siteid 3 and id 7, the action URL becomes
            // "admin/updatequote.ashx?siteid=3&id=7&_action".
            this._Url = this.GetBaseUrl(null);
            this.__actionUrl = this.GetBaseUrl("_action") + "_action";
            // Emptied so that a repeated Load on this instance starts from a blank page.
            StringBuilder result = this.Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            // Order matters. Control1 stores the admin server URL, key and vector that Control2
            // reads for the relogin. Control2 ends the response for a visitor without a session
            // before Control3 can act on any post.
            this.Control1(result);
            result.Append(
"\r\n"
);
            this.Control2(result);
            result.Append(
"\r\n"
);
            // Control3 runs before the DOCTYPE is appended. On success it redirects, or writes its
            // own reply and ends the response.
            this.Control3(result);
            result.Append(
"\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<link rel=\"stylesheet\" href=\"js/ueditor/themes/default/ueditor.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n<script src=\"js/edit.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_config.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_all.js\"></script>\r\n"
);
            // Parsed here because Control4's helpers read _control4SiteID. A missing or
            // non-numeric siteid throws at this point.
            this._control4SiteID = int.Parse(this.QueryStringsiteid);
            this.Control4(result);
            result.Append(
"\r\n</head>\r\n<body>\r\n"
);
            // DataRow3 writes the whole body. If the quote is not found, only the message block
            // appears between the body tags.
            this.DataRow3(result);
            result.Append(
"\r\n<div id=\"message\">\r\n"
);
            // When the last action reported success and left a message, the message appears inside
            // the #message div, with each CRLF turned into a <br/> tag.
            if ((this._actionResult)
                 && (!(string.IsNullOrEmpty(this._message))))
            {
                result.Append(
"\r\n提示:"
);
                result.Append(this._message.Replace("\r\n", "<br/>"));
                result.Append(
"\r\n"
);
            }
            result.Append(
"\r\n</div>\r\n</body>\r\n</html>\r\n"
);
            // A failed action's message is shown instead through a ShowMessageDialog call,
            // appended after the closing html tag.
            if ((!(this._actionResult))
                 && (!(string.IsNullOrEmpty(this._message))))
            {
                result.Append(
"\r\n<script>ShowMessageDialog(\"提示\",\""
);
                result.Append(this._message.Replace("\r\n", "<br/>"));
                result.Append(
"\");</script>\r\n"
);
            }
        }
        /// <summary>
        /// Builds the handler URL from every non-null query value except key, in the fixed order
        /// siteid, channelid, id, backurl. channelid and backurl are URL-encoded; siteid and id are
        /// copied as they are. A trailing "&amp;" is added only after at least one parameter, so
        /// with none the URL ends in "?" and the caller's appended text still forms a valid first
        /// pair.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = ((this._directoryPath + "updatequote.ashx") + "?");
            bool url_first = true;
            if ((!(key == "siteid")) && (this.QueryStringsiteid != null))
            {
                url_first = false;
                url = (url + ("siteid=" + this.QueryStringsiteid));
            }
            if ((!(key == "channelid")) && (this.QueryStringchannelid != null))
            {
                if (url_first)
                {
                    url_first = false;
                    url = (url + ("channelid=" 
                                + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                }
                else
                {
                    url = (url + ("&channelid=" 
                                + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                }
            }
            if ((!(key == "id")) && (this.QueryStringid != null))
            {
                if (url_first)
                {
                    url_first = false;
                    url = (url + ("id=" + this.QueryStringid));
                }
                else
                {
                    url = (url + ("&id=" + this.QueryStringid));
                }
            }
            if ((!(key == "backurl")) && (this.QueryStringbackurl != null))
            {
                if (url_first)
                {
                    url_first = false;
                    url = (url + ("backurl=" 
                                + HttpUtility.UrlEncode(this.QueryStringbackurl)));
                }
                else
                {
                    url = (url + ("&backurl=" 
                                + HttpUtility.UrlEncode(this.QueryStringbackurl)));
                }
            }
            if (!url_first)
            {
                url = (url + "&");
            }
            return url;
        }
        /// <summary>
        /// Returns a link or file name in which key's value is replaced by value. In active mode
        /// the result is a query string starting with "?", and a null value drops that key. For
        /// siteid 3, channelid "a b", key "id" and value "9" it gives
        /// "?siteid=3&amp;channelid=a+b&amp;id=9".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            if (this._isStaticMode)
            {
                string url = this._generateBaseFileName;
                // With a base name, the query values are ignored. With no key, an empty base or
                // one ending in '/' gets "index", then the extension, so "quotes/" becomes
                // "quotes/index.html".
                if (this._hasBaseFileName)
                {
                    if (key == null)
                    {
                        if ((url == "") || (url[url.Length - 1] == '/'))
                        {
                            url = (url + "index");
                        }
                        url = (url + this._generateFileExtension);
                    }
                    else
                    {
                        // With a key but no value, the extension is left off. With a value, an
                        // empty base becomes "." and a base not ending in '/' gets the extension.
                        if (value == null)
                        {
                            if ((url == "") || (url[url.Length - 1] == '/'))
                            {
                                url = (url + "index");
                            }
                        }
                        else
                        {
                            if (url == "")
                            {
                                url = ".";
                            }
                            else
                            {
                                if (url[url.Length - 1] != '/')
                                {
                                    url = (url + this._generateFileExtension);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a base name, each present query value is appended as its name
                    // followed directly by its value, with no separator. key's value is replaced
                    // by value, or dropped when value is null. Empty query values are skipped
                    // here, unlike active mode, which keeps any non-null value.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            url = (url +
                                (("siteid" + value)));
                        }
                    }
                    else
                    {
                        if (!(string.IsNullOrEmpty(this.QueryStringsiteid)))
                        {
                            url = (url +
                                (("siteid" + this.QueryStringsiteid)));
                        }
                    }
                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            url = (url +
                                (("channelid" 
                                            + HttpUtility.UrlEncode(value))));
                        }
                    }
                    else
                    {
                        if (!(string.IsNullOrEmpty(this.QueryStringchannelid)))
                        {
                            url = (url +
                                (("channelid" 
                                            + HttpUtility.UrlEncode(this.QueryStringchannelid))));
                        }
                    }
                    if (key == "id")
                    {
                        if (value != null)
                        {
                            url = (url +
                                (("id" + value)));
                        }
                    }
                    else
                    {
                        if (!(string.IsNullOrEmpty(this.QueryStringid)))
                        {
                            url = (url +
                                (("id" + this.QueryStringid)));
                        }
                    }
                    if (key == "backurl")
                    {
                        if (value != null)
                        {
                            url = (url +
                                (("backurl" 
                                            + HttpUtility.UrlEncode(value))));
                        }
                    }
                    else
                    {
                        if (!(string.IsNullOrEmpty(this.QueryStringbackurl)))
                        {
                            url = (url +
                                (("backurl" 
                                            + HttpUtility.UrlEncode(this.QueryStringbackurl))));
                        }
                    }
                    // The extension is added for the page's own name, or when a replacement value
                    // was given. A key with a null value leaves the name without an extension.
                    if ((key == null)
                                || (value != null))
                    {
                        url = (url + this._generateFileExtension);
                    }
                }
                return url;
            }
            else
            {
                // url_first decides whether the next pair needs a leading "&". With no values at
                // all, the result is just "?".
                string url = "?";
                bool url_first = true;
                if (key == "siteid")
                {
                    if (value != null)
                    {
                        url_first = false;
                        url = (url + ("siteid=" + value));
                    }
                }
                else
                {
                    if (this.QueryStringsiteid != null)
                    {
                        url_first = false;
                        url = (url + ("siteid=" + this.QueryStringsiteid));
                    }
                }
                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (url_first)
                        {
                            url_first = false;
                            url = (url + ("channelid=" 
                                        + HttpUtility.UrlEncode(value)));
                        }
                        else
                        {
                            url = (url + ("&channelid=" 
                                        + HttpUtility.UrlEncode(value)));
                        }
                    }
                }
                else
                {
                    if (this.QueryStringchannelid != null)
                    {
                        if (url_first)
                        {
                            url_first = false;
                            url = (url + ("channelid=" 
                                        + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                        }
                        else
                        {
                            url = (url + ("&channelid=" 
                                        + HttpUtility.UrlEncode(this.QueryStringchannelid)));
                        }
                    }
                }
                if (key == "id")
                {
                    if (value != null)
                    {
                        if (url_first)
                        {
                            url_first = false;
                            url = (url + ("id=" + value));
                        }
                        else
                        {
                            url = (url + ("&id=" + value));
                        }
                    }
                }
                else
                {
                    if (this.QueryStringid != null)
                    {
                        if (url_first)
                        {
                            url_first = false;
                            url = (url + ("id=" + this.QueryStringid));
                        }
                        else
                        {
                            url = (url + ("&id=" + this.QueryStringid));
                        }
                    }
                }
                if (key == "backurl")
                {
                    if (value != null)
                    {
                        if (url_first)
                        {
                            url_first = false;
                            url = (url + ("backurl=" 
                                        + HttpUtility.UrlEncode(value)));
                        }
                        else
                        {
                            url = (url + ("&backurl=" 
                                        + HttpUtility.UrlEncode(value)));
                        }
                    }
                }
                else
                {
                    if (this.QueryStringbackurl != null)
                    {
                        if (url_first)
                        {
                            url_first = false;
                            url = (url + ("backurl=" 
                                        + HttpUtility.UrlEncode(this.QueryStringbackurl)));
                        }
                        else
                        {
                            url = (url + ("&backurl=" 
                                        + HttpUtility.UrlEncode(this.QueryStringbackurl)));
                        }
                    }
                }
                return url;
            }
        }
        /// <summary>
        /// Sets up application-wide URLs and keeps the site cookie in step with the requested site
        /// and channel.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            // The block runs on each request until cmsadminurl is stored, and it stores that last.
            // A request that throws part-way therefore leaves it unset, and the next request
            // repeats the setup.
            if ((LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null))
            {
                string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if ((url.IndexOf('?') > -1))
                {
                    url = url.Substring(0, url.IndexOf('?'));
                }
                url = url.Substring(0, (url.LastIndexOf('/') + 1));
                XmlDocument doc = LordaTor.IOUtility.ConfigFile.Read((this._physicalApplicationPath + "application.config" ));
                // URL, key and vector are stored together only when the URL is absent, while
                // nextclienturl is stored whenever it is absent. The adminserver element and each
                // attribute read here must exist in application.config.
                if ((LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null))
                {
                    if ((LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null))
                    {
                        string server_url = doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if ((server_url == ""))
                        {
                            server_url = (url + this._applicationPath);
                        }
                        else
                        {
                            if ((server_url[0] == '/'))
                            {
                                string host = url.Substring((url.IndexOf("://") + 3));
                                server_url = (url.Substring(0, (url.IndexOf("://") + 3)) 
                                            + (host.Substring(0, host.IndexOf('/')) + server_url));
                            }
                            else
                            {
                                if ((server_url.IndexOf(":") < 0))
                                {
                                    server_url = (url + (this._applicationPath + server_url));
                                }
                            }
                        }
                        System.Web.HttpContext.Current.Application["adminserverurl"] = server_url;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // The userserver element is resolved by the same rules into the user-server
                // entries.
                if ((LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null))
                {
                    if ((LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null))
                    {
                        string server_url = doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if ((server_url == ""))
                        {
                            server_url = (url + this._applicationPath);
                        }
                        else
                        {
                            if ((server_url[0] == '/'))
                            {
                                string host = url.Substring((url.IndexOf("://") + 3));
                                server_url = (url.Substring(0, (url.IndexOf("://") + 3)) 
                                            + (host.Substring(0, host.IndexOf('/')) + server_url));
                            }
                            else
                            {
                                if ((server_url.IndexOf(":") < 0))
                                {
                                    server_url = (url + (this._applicationPath + server_url));
                                }
                            }
                        }
                        System.Web.HttpContext.Current.Application["userserverurl"] = server_url;
                        System.Web.HttpContext.Current.Application["userserverkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // cmsurl is the admin URL plus applicationPath, set only if it is not already
                // present.
                if ((LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null))
                {
                    System.Web.HttpContext.Current.Application["cmsurl"] = (url + this._applicationPath);
                }
                System.Web.HttpContext.Current.Application["cmsadminurl"] = url;
            }
            result.Append(
"\r\n"
);
            // The site cookie keeps the current site under "id" and, keyed by each site ID, that
            // site's channel. It is rewritten only when the request differs from either value.
            if ((this.QueryStringsiteid != null))
            {
                if ((this.QueryStringsiteid 
                                != LordaTor.WebUtility.CurrentContext.GetCookie("site", "id"))
                             || ((this.QueryStringchannelid != null)
                             && (this.QueryStringchannelid 
                                != LordaTor.WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid)))
                             || ((this.QueryString_channelid != null)
                             && (this.QueryString_channelid 
                                != LordaTor.WebUtility.CurrentContext.GetCookie("site", this.QueryStringsiteid))))
                {
                    System.Web.HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
                    if ((cookie == null))
                    {
                        cookie = new System.Web.HttpCookie("site");
                    }
                    // Scoped to the application path and given a 100-day expiry each time it is
                    // written.
                    cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                    cookie.Expires = System.DateTime.Now.AddDays(100);
                    if ((LordaTor.WebUtility.CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid))
                    {
                        cookie["id"] = this.QueryStringsiteid;
                    }
                    if ((this.QueryStringchannelid != null))
                    {
                        cookie[this.QueryStringsiteid] = this.QueryStringchannelid;
                    }
                    // Assigned after channelid, so when both are present _channelid is the value
                    // kept for this site.
                    if ((this.QueryString_channelid != null))
                    {
                        cookie[this.QueryStringsiteid] = this.QueryString_channelid;
                    }
                    System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
        }
        /// <summary>
        /// Ensures the session holds an admin account. Without one, it tries a relogin using the
        /// account cookie. If the cookie is missing, or the relogin is rejected or fails, a script
        /// sends the top window to the admin server's login page and the response ends. That script
        /// goes straight to the response, not into Result.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if ((LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null))
            {
                if ((LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null))
                {
                    try
                    {
                        // Decrypts the cookie payload with the application's admin key and vector
                        // and appends a comma plus the current time. It then re-encrypts the
                        // result and sends it to the admin server's relogin action, with 10000 as
                        // the timeout argument.
                        string data = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                        string reloginData = LordaTor.Security.AESEncrypt((data + ("," + System.DateTime.Now.ToString())), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
                        string reply;
                        reply = LordaTor.NetUtility.Http.Request((LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + ("login.ashx?_action=relogin&data=" + reloginData)), 10000, Encoding.UTF8);
                        // A non-empty reply is split on commas: the first part is parsed as the
                        // account ID and the second is stored as the full name, so "42,Name" gives
                        // ID 42. A reply with fewer than two parts, or a non-numeric first part,
                        // throws and is handled by the catch below.
                        if ((reply != ""))
                        {
                            System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reply.Split(new char[]
                                    {
                                        ','}, StringSplitOptions.RemoveEmptyEntries)[0]);
                            System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = reply.Split(new char[]
                                    {
                                        ','}, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // An empty reply removes the cookie from the outgoing response and
                            // sends an empty replacement. It then redirects to login, with the CMS
                            // admin index as the return address.
                            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] urlArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]
                                    {
                                        '.'}, StringSplitOptions.RemoveEmptyEntries);
                            System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                            // The replacement cookie is empty and is scoped to the last two host
                            // labels, so "a.b.example.com" gives ".example.com". The domain is
                            // left empty when the host has one label or is an IP address.
                            cookie.Domain = ((System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns)
                                         && (urlArray.Length > 1)) ? ("." + (urlArray[(urlArray.Length - 2)] + ("." + urlArray[(urlArray.Length - 1)]))) : "";
                            cookie.Path = "/";
                            cookie.Expires = System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                            System.Web.HttpContext.Current.Response.Write(("<script>top.location='" 
                                            + (LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") 
                                            + ("login.ashx?backurl=" 
                                            + (HttpUtility.UrlEncode((LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html")) + "\';</script>")))));
                            System.Web.HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Any exception during decryption, the request or parsing takes the same
                        // path as an empty reply.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] urlArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]
                                {
                                    '.'}, StringSplitOptions.RemoveEmptyEntries);
                        System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                        cookie.Domain = ((System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns)
                                     && (urlArray.Length > 1)) ? ("." + (urlArray[(urlArray.Length - 2)] + ("." + urlArray[(urlArray.Length - 1)]))) : "";
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                        System.Web.HttpContext.Current.Response.Write(("<script>top.location='" 
                                        + (LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") 
                                        + ("login.ashx?backurl=" 
                                        + (HttpUtility.UrlEncode((LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html")) + "\';</script>")))));
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // No session and no cookie: go straight to login without touching any cookie.
                    System.Web.HttpContext.Current.Response.Write(("<script>top.location='" 
                                    + (LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") 
                                    + ("login.ashx?backurl=" 
                                    + (HttpUtility.UrlEncode((LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html")) + "\';</script>")))));
                    System.Web.HttpContext.Current.Response.End();
                }
            }
        }
        /// <summary>
        /// Runs the posted action, if there is one. Both actions save every form field through
        /// UpdateQuote, under the session account. Success leaves the page by redirect or by a
        /// short confirmation. Failure or refusal falls through, so Load renders the page with the
        /// message.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append(
"\r\n"
);
            if ((this.QueryString_action != null))
            {
                switch (this.QueryString_action)
                {
                    case "updatequote":
                        // Saving is refused unless the account is 10001, is a manager of the site,
                        // or passes CMSQuote Exists for this id within the channels where it
                        // holds permission 2. A refusal breaks out silently: the page renders with
                        // no message.
                        if (((!((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) == 10001)
                                     && (!(LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))))))
                                     && (!(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(this.QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")), int.Parse(this.QueryStringsiteid), ((byte)(2))), int.Parse(this.QueryStringid), false, true, true)))))
                        {
                            break;
                        }
                        // Form arrays are joined with commas, and the checkbox flags become true
                        // when their joined value is non-null. Formupdatedate must hold at least
                        // one entry, because only its first value is parsed.
                        this._actionResult = LordaTor.CMSQuote.BLL.Action.UpdateQuote(ref this._message, int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid), LordaTor.Text.Join(this.Formtitle, ","), LordaTor.Text.Join(this.Formtitlestyle, ","), (!(LordaTor.Text.Join(this.Formisimage, ",") == null)), (!(LordaTor.Text.Join(this.Formismedia, ",") == null)), (!(LordaTor.Text.Join(this.Formisother, ",") == null)), LordaTor.Text.Join(this.Formurl, ","), LordaTor.Text.Join(this.Formwapurl, ","), ((LordaTor.DateTime)(LordaTor.DateTime.Parse(this.Formupdatedate[0]))), LordaTor.Text.Join(this.Formsource, ","), LordaTor.Text.Join(this.Formauthor, ","), LordaTor.Text.Join(this.Formsummary, ","), LordaTor.Text.Join(this.Formimageurl, ","), LordaTor.Text.Join(this.Formtags, ","), ((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))), LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountfullname"));
                        if ((!(this._actionResult)))
                        {
                            break;
                        }
                        // If the returned message contains the character 审, the message is shown
                        // in green and the browser moves to the back URL after 1500 ms. Otherwise
                        // the browser is redirected at once.
                        if ((this._message.IndexOf('审') > -1))
                        {
                            System.Web.HttpContext.Current.Response.Write(("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:" 
                                            + (this._message + "</div>")));
                            // Encoded twice because the URL sits in a single-quoted string inside
                            // the double-quoted code string that setTimeout evaluates. It is
                            // therefore unescaped once by each parse.
                            System.Web.HttpContext.Current.Response.Write(("<script>setTimeout(\"window.location=\'" 
                                            + (HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(this.GetBackUrl())) + "\'\",1500);</script>")));
                            System.Web.HttpContext.Current.Response.End();
                            return;
                        }
                        System.Web.HttpContext.Current.Response.Redirect(this.GetBackUrl());
                        return;
                    // Allowed for account 10001, for a site manager, or when CMSQuote Exists
                    // passes with both the permission-2 and the permission-4 channel lists. The
                    // quote is saved first and published only if saving succeeded. PublishQuote's
                    // result and message then replace those of UpdateQuote.
                    case "updateandpublishquote":
                        if ((((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) == 10001)
                                     || (LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))))
                                     || ((LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(this.QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")), int.Parse(this.QueryStringsiteid), ((byte)(2))), int.Parse(this.QueryStringid), false, true, true))
                                     && (LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(this.QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")), int.Parse(this.QueryStringsiteid), ((byte)(4))), int.Parse(this.QueryStringid), false, true, true))))
                        {
                            this._actionResult = LordaTor.CMSQuote.BLL.Action.UpdateQuote(ref this._message, int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid), LordaTor.Text.Join(this.Formtitle, ","), LordaTor.Text.Join(this.Formtitlestyle, ","), (!(LordaTor.Text.Join(this.Formisimage, ",") == null)), (!(LordaTor.Text.Join(this.Formismedia, ",") == null)), (!(LordaTor.Text.Join(this.Formisother, ",") == null)), LordaTor.Text.Join(this.Formurl, ","), LordaTor.Text.Join(this.Formwapurl, ","), ((LordaTor.DateTime)(LordaTor.DateTime.Parse(this.Formupdatedate[0]))), LordaTor.Text.Join(this.Formsource, ","), LordaTor.Text.Join(this.Formauthor, ","), LordaTor.Text.Join(this.Formsummary, ","), LordaTor.Text.Join(this.Formimageurl, ","), LordaTor.Text.Join(this.Formtags, ","), ((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))), LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountfullname"));
                            if ((this._actionResult))
                            {
                                this._actionResult = LordaTor.CMS.BLL.Action.PublishQuote(ref this._message, int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid));
                                if ((this._actionResult))
                                {
                                    if ((this._message.IndexOf('审') > -1))
                                    {
                                        System.Web.HttpContext.Current.Response.Write(("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:" 
                                                        + (this._message + "</div>")));
                                        System.Web.HttpContext.Current.Response.Write(("<script>setTimeout(\"window.location=\'" 
                                                        + (HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(this.GetBackUrl())) + "\'\",1500);</script>")));
                                        System.Web.HttpContext.Current.Response.End();
                                        return;
                                    }
                                    System.Web.HttpContext.Current.Response.Redirect(this.GetBackUrl());
                                    return;
                                }
                            }
                        }
                        // A refusal or failure of either step reaches here, and the page renders
                        // normally.
                        break;
                }
            }
        }
        /// <summary>
        /// Reads the upload defaults and emits the site script block. application.config must hold
        /// an upload element whose three attributes parse as integers, or int.Parse throws.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append(
"\r\n"
);
            XmlDocument doc = LordaTor.IOUtility.ConfigFile.Read((this._physicalApplicationPath + "application.config" ));
            this._defaultMaxImageWidth = int.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
            this._defaultMaxImageHeight = int.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
            this._defaultWatermarkMode = int.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
            result.Append(
"\r\n"
);
            this.DataRow1(result);
            result.Append(
"\r\n"
);
        }
        /// <summary>
        /// Emits a script block of page variables, only when the site row exists. DataRow2 and
        /// DataTable1 run inside it because DataRow2 reads HtmlServerID from _dataRow1, which is
        /// disposed only after both have finished.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            this._dataRow1 = LordaTor.CMS.BLL.Utility.GetSimpleSite(this._control4SiteID);
            if ((this._dataRow1 != null))
            {
                result.Append(
"\r\n<script>\r\nvar SiteID="
);
                result.Append(this._dataRow1["ID"].ToString());
                result.Append(
";\r\nvar ImageServerID="
);
                result.Append(this._dataRow1["ImageServerID"].ToString());
                result.Append(
";\r\nvar MediaServerID="
);
                result.Append(this._dataRow1["MediaServerID"].ToString());
                result.Append(
";\r\nvar OtherServerID="
);
                result.Append(this._dataRow1["OtherServerID"].ToString());
                result.Append(
";\r\nvar DefaultMaxImageWidth="
);
                result.Append(this._defaultMaxImageWidth);
                result.Append(
";\r\nvar DefaultMaxImageHeight="
);
                result.Append(this._defaultMaxImageHeight);
                result.Append(
";\r\nvar DefaultWatermarkMode="
);
                result.Append(this._defaultWatermarkMode);
                result.Append(
";\r\n"
);
                this.DataRow2(result);
                result.Append(
"\r\nvar ServerIDs=[\r\n"
);
                this.DataTable1(result);
                result.Append(
"\r\n]\r\n</script>\r\n"
);
                this._dataRow1.Table.Dispose();
                this._dataRow1 = null;
            }
        }
        private void DataRow2(StringBuilder result)
        {
            // The site's HTML server row supplies SiteUrl, the prefix used by Mode 2 entries in
            // ServerIDs.
            this._dataRow2 = LordaTor.FileServer.BLL.Utility.GetServer(this._control4SiteID, System.Convert.ToInt32(this._dataRow1["HtmlServerID"]));
            if ((this._dataRow2 != null))
            {
                result.Append(
"\r\nvar SiteUrl=\""
);
                result.Append(this._dataRow2["Url"].ToString());
                result.Append(
"\";\r\n"
);
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
        }
        /// <summary>
        /// Fills the ServerIDs array from GetServerTop for this site, called with 0 as its second
        /// argument. The table is disposed whether or not it had rows.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            this._dataTable1Order = "";
            this._dataTable1 = LordaTor.FileServer.BLL.Utility.GetServerTop(this._control4SiteID, 0);
            if (((this._dataTable1 != null)
                     && (this._dataTable1.Rows.Count > 0)))
            {
                result.Append(
"\r\n"
);
                // The index lives in a field rather than a local because DataTable1Rows1Row1 reads
                // the current row through it.
                this._dataTable1Rows1RowIndex = 0;
                while ((this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex))
                {
                    this.DataTable1Rows1Row1(result);
                    this._dataTable1Rows1RowIndex = (this._dataTable1Rows1RowIndex + 1);
                }
                result.Append(
"\r\n"
);
            }
            if ((this._dataTable1 != null))
            {
                this._dataTable1.Dispose();
                this._dataTable1 = null;
            }
        }
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append(
"\r\n"
);
            if (((System.Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) != 1)
                         && (System.Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) != 2)))
            {
                result.Append(
"\r\n"
);
                // The two Mode tests are complementary, so each kept row yields exactly one entry,
                // each followed by a comma.
                if ((System.Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Mode"]) == 2))
                {
                    result.Append(
"["
);
                    result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
                    result.Append(
",SiteUrl+\'"
);
                    result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["RootPath"].ToString());
                    result.Append(
"\'],"
);
                }
                result.Append(
"\r\n"
);
                if ((System.Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Mode"]) != 2))
                {
                    result.Append(
"["
);
                    result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
                    result.Append(
",\'"
);
                    result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Url"].ToString());
                    result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["RootPath"].ToString());
                    result.Append(
"\'],"
);
                }
                result.Append(
"\r\n"
);
            }
            result.Append(
"\r\n"
);
        }
        /// <summary>
        /// Renders the body for the quote named by siteid and id; nothing is written if the row is
        /// not found. IsChecked then selects one of two views: an editable form when true, a
        /// read-only review layout when false.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            this._dataRow3 = LordaTor.CMSQuote.BLL.Utility.GetEditQuote(int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid));
            if ((this._dataRow3 != null))
            {
                result.Append(
"\r\n"
);
                // An account that is not 10001, is not a site manager and lacks permission 1 on
                // the quote's channel gets a refusal text in Result, and the response ends.
                if ((((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) != 10001)
                             && (!(LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))))
                             && (!(LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(this._dataRow3["ChannelID"]), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")), ((byte)(1)))))))
                {
                    result.Append(
"\r\n没有权限\r\n"
);
                    System.Web.HttpContext.Current.Response.End();
                    result.Append(
"\r\n"
);
                }
                result.Append(
"\r\n\r\n"
);
                // Editable view. The form posts to the action URL with updatequote, once
                // CheckQuote in the browser returns true.
                if ((LordaTor.Convert.ToBool(this._dataRow3["IsChecked"])))
                {
                    result.Append(
"\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>编辑引用</h2></td>\r\n<td align=\"right\"><label>所在频道:</label>"
);
                    this.DataRow4(result);
                    result.Append(
"</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n"
);
                    // The rejection reason is shown only when it is non-empty, and it is
                    // HTML-encoded.
                    if ((this._dataRow3["NoPassedReason"].ToString() != ""))
                    {
                        result.Append(
"<div class=\"backdraftedreason\"><label>退稿原因:</label><span>"
);
                        result.Append(this.HtmlEncode2());
                        result.Append(
"</span></div>"
);
                    }
                    result.Append(
"\r\n<form name=\"quote\" method=\"post\" action=\""
);
                    result.Append(this.__actionUrl);
                    result.Append(
"=updatequote\" onsubmit=\"return CheckQuote();\" style=\"float:left\">\r\n<table class=\"edit\">\r\n<tr>\r\n<td width=\"80\">标题:</td>\r\n<td><input name=\"title\" maxlength=\"50\" value=\""
);
                    result.Append(this.HtmlEncode3());
                    result.Append(
"\" class=\"title\"/></td>\r\n<td width=\"160\" align=\"center\">"
);
                    // Each flag checkbox is written by two complementary tests, so exactly one
                    // input per flag appears, checked or not.
                    if ((LordaTor.Convert.ToBool(this._dataRow3["IsImage"])))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\" checked=\"checked\"/>"
);
                    }
                    if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsImage"]))))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\"/>"
);
                    }
                    result.Append(
"<label for=\"isimage\">图片</label>"
);
                    if ((LordaTor.Convert.ToBool(this._dataRow3["IsMedia"])))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\" checked=\"checked\"/>"
);
                    }
                    if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsMedia"]))))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\"/>"
);
                    }
                    result.Append(
"<label for=\"ismedia\">音视频</label>"
);
                    if ((LordaTor.Convert.ToBool(this._dataRow3["IsOther"])))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\" checked=\"checked\"/>"
);
                    }
                    if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsOther"]))))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\"/>"
);
                    }
                    result.Append(
"<label for=\"isother\">附件</label></td>\r\n</tr>\r\n<tr><td>地址:</td><td colspan=\"2\"><input name=\"url\" maxlength=\"255\" value=\""
);
                    result.Append(this.HtmlEncode4());
                    result.Append(
"\" class=\"title\"/></td></tr>\r\n<tr><td>WAP地址:</td><td colspan=\"2\"><input name=\"wapurl\" maxlength=\"255\" value=\""
);
                    result.Append(this.HtmlEncode5());
                    result.Append(
"\" class=\"title\"/></td></tr>\r\n<tr>\r\n<td>更新时间:</td>\r\n<td><input name=\"updatedate\" maxlength=\"50\" value=\""
);
                    // The update-time box is filled with the server's current time in its default
                    // format, not with a stored value. Control3 parses whatever is posted back.
                    result.Append(System.DateTime.Now.ToString());
                    result.Append(
"\" class=\"textbox\"/></td>\r\n<td rowspan=\"6\">\r\n<div id=\"imageurlcontainer\">\r\n"
);
                    // The cover preview appears only when ImageUrl is set, but it links to the
                    // row's RealImageUrl.
                    if ((this._dataRow3["ImageUrl"].ToString() != ""))
                    {
                        result.Append(
"<a href=\""
);
                        result.Append(this._dataRow3["RealImageUrl"].ToString());
                        result.Append(
"\" target=\"_blank\"/><img src=\""
);
                        result.Append(this._dataRow3["RealImageUrl"].ToString());
                        result.Append(
"\" class=\"smallimage\"/></a><br/><a href=\"#\" onclick=\"SelectImagePath($(\'imageurl\'),DefaultMaxImageWidth,DefaultMaxImageHeight,1,true);return false;\">定位到图片</a>/<a href=\"#\" onclick=\"ClearImagePath($(\'imageurl\'));return false;\">清空图片</a>"
);
                    }
                    result.Append(
"\r\n</div>\r\n</td>\r\n</tr>\r\n<tr><td>来源:</td><td><input name=\"source\" maxlength=\"50\" value=\""
);
                    result.Append(this.HtmlEncode6());
                    result.Append(
"\" class=\"textbox\"/></td></tr>\r\n<tr><td>作者:</td><td><input name=\"author\" maxlength=\"50\" value=\""
);
                    result.Append(this.HtmlEncode7());
                    result.Append(
"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">摘要:</td><td><textarea name=\"summary\" class=\"summary\">"
);
                    result.Append(this.HtmlEncode8());
                    result.Append(
"</textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\""
);
                    result.Append(this.HtmlEncode9());
                    result.Append(
"\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($(\'imageurl\'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\""
);
                    result.Append(this.HtmlEncode10());
                    result.Append(
"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td></td>\r\n<td>"
);
                    // The save button and its extras need account 10001, site manager rights, or
                    // permission 2 on the quote's channel. Without them, only the back link is
                    // shown.
                    if ((((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) == 10001)
                                || (LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))))
                                || (LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(this._dataRow3["ChannelID"]), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")), ((byte)(2)))))
                    {
                        result.Append(
"<button type=\"submit\">保存修改</button>"
);
                        // The publish and new-quote links are offered only for a quote that is not
                        // deleted, is checked and has passed.
                        if ((((!(LordaTor.Convert.ToBool(this._dataRow3["IsDeleted"])))
                                    && (LordaTor.Convert.ToBool(this._dataRow3["IsChecked"])))
                                    && (LordaTor.Convert.ToBool(this._dataRow3["IsPassed"]))))
                        {
                            // DataRow5 may add the save-and-publish button ahead of the new-quote
                            // link.
                            this.DataRow5(result);
                            result.Append(
"&nbsp;&nbsp;<a href=\"addquote.ashx?siteid="
);
                            result.Append(this.QueryStringsiteid);
                            result.Append(
"&channelid="
);
                            result.Append(this._dataRow3["ChannelID"].ToString());
                            result.Append(
"&backurl="
);
                            // The current backurl is passed on URL-encoded, so the new-quote page
                            // receives the same return address.
                            result.Append(this.UrlEncode1());
                            result.Append(
"\" target=\"_self\">新建引用</a>"
);
                        }
                        result.Append(
"&nbsp;&nbsp;"
);
                    }
                    result.Append(
"<a href=\""
);
                    // GetBackUrl filters backurl before it becomes the link, and the result is
                    // attribute-encoded for the href.
                    result.Append(HttpUtility.HtmlAttributeEncode(this.GetBackUrl()));
                    result.Append(
"\" target=\"_self\">返回列表</a></td>\r\n<td></td>\r\n</tr>\r\n</table>\r\n</form>\r\n"
);
                }
                result.Append(
"\r\n\r\n"
);
                // Review view for an unchecked quote. It shows the same fields, all read-only or
                // disabled, with no form element and no submit button.
                if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsChecked"]))))
                {
                    result.Append(
"\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>审核引用</h2></td>\r\n<td align=\"right\"><label>所在频道:</label>"
);
                    this.DataRow6(result);
                    result.Append(
"</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n"
);
                    if ((this._dataRow3["NoPassedReason"].ToString() != ""))
                    {
                        result.Append(
"<div class=\"backdraftedreason\"><label>退稿原因:</label><span>"
);
                        result.Append(this.HtmlEncode12());
                        result.Append(
"</span></div>"
);
                    }
                    result.Append(
"\r\n<table class=\"edit\">\r\n<tr>\r\n<td width=\"80\">标题:</td>\r\n<td><input name=\"title\" maxlength=\"50\" value=\""
);
                    result.Append(this.HtmlEncode13());
                    result.Append(
"\" readonly=\"readonly\" class=\"title\"/></td>\r\n<td width=\"160\" align=\"center\">"
);
                    if ((LordaTor.Convert.ToBool(this._dataRow3["IsImage"])))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\" checked=\"checked\" disabled=\"disabled\"/>"
);
                    }
                    if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsImage"]))))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\" disabled=\"disabled\"/>"
);
                    }
                    result.Append(
"<label for=\"isimage\">图片</label>"
);
                    if ((LordaTor.Convert.ToBool(this._dataRow3["IsMedia"])))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\" checked=\"checked\" disabled=\"disabled\"/>"
);
                    }
                    if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsMedia"]))))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\" disabled=\"disabled\"/>"
);
                    }
                    result.Append(
"<label for=\"ismedia\">音视频</label>"
);
                    if ((LordaTor.Convert.ToBool(this._dataRow3["IsOther"])))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\" checked=\"checked\" disabled=\"disabled\"/>"
);
                    }
                    if ((!(LordaTor.Convert.ToBool(this._dataRow3["IsOther"]))))
                    {
                        result.Append(
"<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\" disabled=\"disabled\"/>"
);
                    }
                    result.Append(
"<label for=\"isother\">附件</label></td>\r\n</tr>\r\n<tr><td>地址:</td><td colspan=\"2\"><input name=\"url\" maxlength=\"255\" value=\""
);
                    result.Append(this.HtmlEncode14());
                    result.Append(
"\" readonly=\"readonly\" class=\"title\"/></td></tr>\r\n<tr><td>WAP地址:</td><td colspan=\"2\"><input name=\"wapurl\" maxlength=\"255\" value=\""
);
                    result.Append(this.HtmlEncode15());
                    result.Append(
"\" readonly=\"readonly\" class=\"title\"/></td></tr>\r\n<tr>\r\n<td>更新时间:</td>\r\n<td><input name=\"updatedate\" maxlength=\"50\" value=\""
);
                    result.Append(System.DateTime.Now.ToString());
                    result.Append(
"\" readonly=\"readonly\" class=\"textbox\"/></td>\r\n<td rowspan=\"6\">\r\n<div id=\"imageurlcontainer\">\r\n"
);
                    // Here both image URLs get "?" plus the current time, so each render requests
                    // a URL the browser has not seen before.
                    if ((this._dataRow3["ImageUrl"].ToString() != ""))
                    {
                        result.Append(
"<a href=\""
);
                        result.Append(this._dataRow3["RealImageUrl"].ToString());
                        result.Append(
"?"
);
                        result.Append(System.DateTime.Now.ToString());
                        result.Append(
"\" target=\"_blank\"><img src=\""
);
                        result.Append(this._dataRow3["RealImageUrl"].ToString());
                        result.Append(
"?"
);
                        result.Append(System.DateTime.Now.ToString());
                        result.Append(
"\" class=\"smallimage\"/></a><br/><a href=\"#\" onclick=\"SelectImagePath($(\'imageurl\'),DefaultMaxImageWidth,DefaultMaxImageHeight,1,true);return false;\">定位到图片</a>"
);
                    }
                    result.Append(
"\r\n</div>\r\n</td>\r\n</tr>\r\n<tr><td>来源:</td><td><input name=\"source\" maxlength=\"50\" value=\""
);
                    result.Append(this.HtmlEncode16());
                    result.Append(
"\" readonly=\"readonly\" class=\"textbox\"/></td></tr>\r\n<tr><td>作者:</td><td><input name=\"author\" maxlength=\"50\" value=\""
);
                    result.Append(this.HtmlEncode17());
                    result.Append(
"\" readonly=\"readonly\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">摘要:</td><td><textarea name=\"summary\" readonly=\"readonly\" class=\"summary\">"
);
                    result.Append(this.HtmlEncode18());
                    result.Append(
"</textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\""
);
                    result.Append(this.HtmlEncode19());
                    result.Append(
"\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" disabled=\"disabled\" onclick=\"SelectImagePath($(\'imageurl\'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\""
);
                    result.Append(this.HtmlEncode20());
                    result.Append(
"\" readonly=\"readonly\" class=\"textbox\"/></td></tr>\r\n</table>\r\n"
);
                }
                result.Append(
"\r\n\r\n"
);
                // The quote row is released only after both views, since every helper above reads
                // _dataRow3.
                this._dataRow3.Table.Dispose();
                this._dataRow3 = null;
            }
        }
        private void DataRow4(StringBuilder result)
        {
            // Fetches the quote's channel to write a link to its article list, labelled with the
            // channel's encoded FullName.
            this._dataRow4 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(this._dataRow3["ChannelID"]));
            if ((this._dataRow4 != null))
            {
                result.Append(
"<a href=\"listarticle.ashx?siteid="
);
                result.Append(this.QueryStringsiteid);
                result.Append(
"&channelid="
);
                result.Append(this._dataRow4["ID"].ToString());
                result.Append(
"\" target=\"_self\">"
);
                result.Append(this.HtmlEncode1());
                result.Append(
"</a>"
);
                this._dataRow4.Table.Dispose();
                this._dataRow4 = null;
            }
        }
        /// <summary>
        /// Each HtmlEncode helper reads one column from the row field it uses. It must therefore
        /// run while that field is still set, before its owner disposes the table.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow4["FullName"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode2()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["NoPassedReason"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode3()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Title"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode4()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Url"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode5()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["WapUrl"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode6()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Source"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode7()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Author"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode8()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Summary"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode9()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["ImageUrl"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode10()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Tags"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        /// <summary>
        /// Adds the save-and-publish button only when the channel's IsCheck is false and the
        /// account is 10001, a site manager, or holds permission 4 on that channel. The button
        /// rewrites the form action to updateandpublishquote just before submitting.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            this._dataRow5 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(this._dataRow3["ChannelID"]));
            if ((this._dataRow5 != null))
            {
                if ((!(LordaTor.Convert.ToBool(this._dataRow5["IsCheck"]))))
                {
                    if ((((int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) == 10001)
                                || (LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))))
                                || (LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(this._dataRow5["ID"]), (int)(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")), ((byte)(4)))))
                    {
                        result.Append(
"<button type=\"submit\" onclick=\"document.quote.action=\'"
);
                        result.Append(this.__actionUrl);
                        result.Append(
"=updateandpublishquote\'\">保存并发布</button>"
);
                    }
                }
                this._dataRow5.Table.Dispose();
                this._dataRow5 = null;
            }
        }
        /// <summary>
        /// Encodes backurl for use as a query value. A null backurl appends nothing to the builder,
        /// so an empty string is encoded.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this.QueryStringbackurl);
            return HttpUtility.UrlEncode(builder.ToString());
        }
        /// <summary>
        /// Returns backurl when it is empty, relative, or an absolute http or https URL on the
        /// request's host. Anything else is replaced by the site's article list.
        /// </summary>
        private string GetBackUrl()
        {
            string url = this.QueryStringbackurl;
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            string trimmed = url.Trim();
            // Values starting with two slashes or backslashes, in any mix, go straight to the
            // fallback.
            if (!(trimmed.StartsWith("//") || trimmed.StartsWith("\\\\") || trimmed.StartsWith("/\\") || trimmed.StartsWith("\\/")))
            {
                // A value with no colon, or whose first colon comes after the first '/', '?' or
                // '#', has no scheme and is returned unchanged; in "list.ashx?t=1:2" the colon
                // follows '?'. Otherwise the value must parse as absolute, with an http or https
                // scheme and a host equal to the request host, ignoring case. "javascript:x" fails
                // the scheme test.
                int colon = trimmed.IndexOf(':');
                int end = trimmed.IndexOfAny(new char[] { '/', '?', '#' });
                if ((colon < 0) || ((end > -1) && (colon > end)))
                {
                    return url;
                }
                Uri uri;
                if (Uri.TryCreate(trimmed, UriKind.Absolute, out uri)
                    && ((uri.Scheme == Uri.UriSchemeHttp) || (uri.Scheme == Uri.UriSchemeHttps))
                    && string.Equals(uri.Host, System.Web.HttpContext.Current.Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return url;
                }
            }
            // The fallback is built from siteid alone.
            return ("listarticle.ashx?siteid=" + this.QueryStringsiteid);
        }
        /// <summary>
        /// Same channel lookup as DataRow4, used for the review heading, where the channel name is
        /// encoded text without a link.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            this._dataRow6 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(this._dataRow3["ChannelID"]));
            if ((this._dataRow6 != null))
            {
                result.Append(this.HtmlEncode11());
                this._dataRow6.Table.Dispose();
                this._dataRow6 = null;
            }
        }
        private string HtmlEncode11()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow6["FullName"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode12()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["NoPassedReason"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode13()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Title"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode14()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Url"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode15()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["WapUrl"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode16()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Source"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode17()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Author"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode18()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Summary"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode19()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["ImageUrl"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
        private string HtmlEncode20()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._dataRow3["Tags"].ToString());
            return HttpUtility.HtmlEncode(builder.ToString());
        }
    }
}
