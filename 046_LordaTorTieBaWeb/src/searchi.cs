/*
 * Builds an HTML page that looks up an account whose name equals a search keyword and redirects to
 * that account's page if one exists, or else shows a notice that it has not been created yet. A
 * caller sets QueryStringkeyword or Formkeyword, then calls GenerateActivePage or
 * GenerateStaticPage. Load clears Result and runs the setup steps in a fixed order: the site-open
 * check, caching server URLs from application.config into application state, and restoring the
 * login from a cookie. It then appends the whole document. Each section reads the settings row
 * into its own field and sets that field to null when done.
 */
namespace LordaTor.TieBa.Web
{
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Xml;
    using LordaTor;
    using LordaTor.DBUtility;
    using LordaTor.IOUtility;
    using LordaTor.NetUtility;
    using LordaTor.TieBa.BLL;
    using LordaTor.WebUtility;

    /// <summary>
    /// One instance is bound to the paths and the pooled connection given at construction; repeated
    /// Generate calls reuse the same Result builder, which Load empties first.
    /// </summary>
    public class searchi : IDisposable
    {
        /// <summary>
        /// QueryStringkeyword takes precedence; Formkeyword values are joined with commas, so
        /// {"a","b"} becomes "a,b".
        /// </summary>
        public string QueryStringkeyword;
        public string[] Formkeyword;

        /// <summary>
        /// Raw keyword, used in URLs and in the not-found notice; _keyword holds its trimmed form
        /// for the lookup and the search box.
        /// </summary>
        private string _requestkeyword;

        private string _physicalApplicationPath;
        private string _directoryPath;

        /// <summary>
        /// Chooses file-name style (true) or query-string style (false) output in GetUrl.
        /// </summary>
        private bool _isStaticMode;

        private string _generateFileExtension;

        /// <summary>
        /// Base URL from GetBaseUrl, ending in '?' or '&amp;'; Control3 turns it into the back URL.
        /// </summary>
        private string _Url;

        private Connection _connectionhailiuserserver;

        private DataRow _dataRow1;

        private DataRow _dataRow2;
        /// <summary>
        /// Parameters DataRow2 sets before calling Control4; Type 1 to 4 picks the form action and
        /// the checked radio, and Mode 1 or 2 picks the radio set.
        /// </summary>
        private int _control4Mode;
        private int _control4Type;
        private string _control4Keyword;
        private int _control4BoardID;

        private DataRow _dataRow3;

        /// <summary>
        /// Account row found by the keyword; its DataTable is disposed either in SelectRow1 or in
        /// Dispose.
        /// </summary>
        private DataRow _selectRow1;

        private DataRow _dataRow4;

        /// <summary>
        /// Computed only while null, so all userbar links share the first value built by this
        /// instance.
        /// </summary>
        private string _backUrl;

        private string _keyword;

        /// <summary>
        /// Shared output buffer that every section appends to.
        /// </summary>
        public StringBuilder Result = new StringBuilder(1955);

        /// <summary>
        /// physicalApplicationPath locates application.config, and directoryPath prefixes the base
        /// URL; the connection is taken once and used for the account lookup.
        /// </summary>
        public searchi(string physicalApplicationPath, string directoryPath)
        {
            this._physicalApplicationPath = physicalApplicationPath;
            this._directoryPath = directoryPath;
            this._connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
        }

        /// <summary>
        /// Runs the same cleanup as explicit disposal, because Dispose(bool) ignores its flag.
        /// </summary>
        ~searchi()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes the table behind a pending account row; clearing the field makes a second call
        /// do nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (this._selectRow1 != null)
            {
                this._selectRow1.Table.Dispose();
                this._selectRow1 = null;
            }
        }

        /// <summary>
        /// Suppresses finalization after cleanup so the finalizer does not repeat it.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }

        /// <summary>
        /// fileName comes from GetUrl after Load has set _requestkeyword; for example, keyword
        /// "abc" with extension ".htm" gives "searchikeywordabc.htm".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            this._isStaticMode = true;
            this._generateFileExtension = extension;
            Load();
            fileName = this.GetUrl(null, null);
            return this.Result;
        }

        /// <summary>
        /// Control1 must run before Control2, because Control2 reads the userserver url, key and
        /// vector that Control1 caches in application state.
        /// </summary>
        private void Load()
        {
            if (this.QueryStringkeyword != null)
            {
                this._requestkeyword = this.QueryStringkeyword;
            }
            else if (this.Formkeyword != null)
            {
                this._requestkeyword = string.Join(",", this.Formkeyword);
            }

            // Computed after _requestkeyword is set so the keyword appears in the base URL.
            this._Url = this.GetBaseUrl(null);

            StringBuilder result = this.Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            this.Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            result.Append("\r\n");
            // The single-argument Response.Redirect ends the response, so a missing keyword, or
            // one like "  " that trims to empty, stops page generation here.
            if (this._requestkeyword == null)
            {
                HttpContext.Current.Response.Redirect("index.ashx");
            }
            else
            {
                this._keyword = this._requestkeyword.Trim();
                if (this._keyword == "")
                {
                    HttpContext.Current.Response.Redirect("index.ashx");
                }
            }
            result.Append("\r\n");
            this.DataRow2(result);
        }

        /// <summary>
        /// Always returns a URL ending in '?' or '&amp;' so another parameter can follow; passing
        /// key "keyword" leaves the current keyword out. Example: directoryPath "/t/" and keyword
        /// "a b" give "/t/searchi.ashx?keyword=a+b&amp;".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = this._directoryPath + "searchi.ashx?";
            if (key != "keyword" && !string.IsNullOrEmpty(this._requestkeyword))
            {
                url += "keyword=" + HttpUtility.UrlEncode(this._requestkeyword) + "&";
            }
            return url;
        }

        /// <summary>
        /// In static mode this yields a file name such as "searchi" + "keyword" + encoded value +
        /// extension, with a given keyword value taking the place of the request keyword. In active
        /// mode it yields a relative searchi.ashx query string.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            if (this._isStaticMode)
            {
                url = "searchi";
                if (key == "keyword")
                {
                    url += "keyword" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(this._requestkeyword))
                {
                    url += "keyword" + HttpUtility.UrlEncode(this._requestkeyword);
                }
                url += this._generateFileExtension;
            }
            else
            {
                url = "searchi.ashx?";
                if (key == "keyword")
                {
                    url += "keyword=" + HttpUtility.UrlEncode(value);
                }
                if (!string.IsNullOrEmpty(this._requestkeyword))
                {
                    url += "keyword=" + HttpUtility.UrlEncode(this._requestkeyword);
                }
            }
            return url;
        }

        /// <summary>
        /// After the site-open check, this fills application state from application.config on first
        /// use. Because "htiebaurl" is written last and guards the whole block, later requests skip
        /// reading the file. Inside the block, each nextclienturl has its own guard, so it can be
        /// refilled without touching an existing serverurl.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            this.DataRow1(result);
result.Append("\r\n");
 

if (CurrentContext.GetApplication("htiebaurl") == null)
{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if (url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
	XmlDocument xml = ConfigFile.Read(_physicalApplicationPath + "application.config");
	if (CurrentContext.GetApplication("adminservernextclienturl") == null)
	{
		if (CurrentContext.GetApplication("adminserverurl") == null)
		{
							string adminServerUrl = xml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
							if (adminServerUrl == "")
							{
								adminServerUrl = url;
							}
							else if (adminServerUrl[0] == '/')
							{
								string host = url.Substring(url.IndexOf("://") + 3);
								adminServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + adminServerUrl;
							}
							else if (adminServerUrl.IndexOf("://") < 0)
							{
								adminServerUrl = url + adminServerUrl;
							}
			HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
			// Key and vector are stored next to the URL; Control2 uses the userserver pair to
			// AES-decrypt and re-encrypt the account cookie.
			HttpContext.Current.Application["adminserverkey"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
			HttpContext.Current.Application["adminservervector"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
		}
		HttpContext.Current.Application["adminservernextclienturl"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
	}
	if (CurrentContext.GetApplication("userservernextclienturl") == null)
	{
		if (CurrentContext.GetApplication("userserverurl") == null)
		{
							string userServerUrl = xml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
							if (userServerUrl == "")
							{
								userServerUrl = url;
							}
							else if (userServerUrl[0] == '/')
							{
								string host = url.Substring(url.IndexOf("://") + 3);
								userServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + userServerUrl;
							}
							else if (userServerUrl.IndexOf("://") < 0)
							{
								userServerUrl = url + userServerUrl;
							}
			HttpContext.Current.Application["userserverurl"] = userServerUrl;
			HttpContext.Current.Application["userserverkey"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
			HttpContext.Current.Application["userservervector"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
		}
		HttpContext.Current.Application["userservernextclienturl"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
	}
	// Resolved the same way as the other server URLs, but no key or vector is stored.
	if (CurrentContext.GetApplication("advertisementserverurl") == null)
	{
					string advertisementServerUrl = xml.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (advertisementServerUrl == "")
					{
						advertisementServerUrl = url;
					}
					else if (advertisementServerUrl[0] == '/')
					{
						string host = url.Substring(url.IndexOf("://") + 3);
						advertisementServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + advertisementServerUrl;
					}
					else if (advertisementServerUrl.IndexOf("://") < 0)
					{
						advertisementServerUrl = url + advertisementServerUrl;
					}
		HttpContext.Current.Application["advertisementserverurl"] = advertisementServerUrl;
	}
	// Written last because its presence is the guard that skips this whole setup block.
	HttpContext.Current.Application["htiebaurl"] = url;
}
        }

        /// <summary>
        /// When IsOpened is false, the encoded CloseReason is appended and the response is ended,
        /// so no page is built.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
this._dataRow1 = Utility.GetSetting();
if (this._dataRow1 != null)
{
result.Append("\r\n");
if (!LordaTor.Convert.ToBool(this._dataRow1["IsOpened"]))
{
result.Append("\r\n<p>\r\n");
// Encoding happens before line breaks become "<br/>" so the inserted tags are not escaped.
result.Append(HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
HttpContext.Current.Response.End();
result.Append("\r\n</p>\r\n");
}
result.Append("\r\n");
this._dataRow1 = null;
}
        }

        /// <summary>
        /// Restores a login from the cookie when the session has no account id. The decrypted
        /// cookie text is re-encrypted with the current time and sent to the user server's relogin
        /// endpoint with a 10000 ms timeout. A non-empty reply is the account id. An empty reply,
        /// or any exception from decryption, the request or parsing, replaces the cookie with an
        /// empty one.
        /// </summary>
        private void Control2(StringBuilder result)
        {
 

if (CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount", "data") != null)
{
	try
	{
				string userName = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount", "data"), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"));
				// Payload is "<cookie text>,<current time>", encrypted with the same key and
				// vector.
				string reloginData = Security.AESEncrypt(userName + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("userserverkey"), CurrentContext.GetApplicationString("userservervector"), true);
		string id;
				id = Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
		if (id != "")
		{
			// int.Parse throws on a non-numeric reply, which the catch below handles by resetting
			// the cookie.
			HttpContext.Current.Session["userserveraccountid"] = int.Parse(id);
						// The first comma-separated field becomes the display name; for example,
						// "alice,x" gives "alice".
						HttpContext.Current.Session["userserveraccountname"] = userName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
		}
		else
		{
				// An empty cookie on the application path replaces the browser's copy, so the
				// relogin is not retried from the old data.
				HttpCookie cookie = new HttpCookie("userserveraccount");
				cookie.Path = HttpContext.Current.Request.ApplicationPath;
				cookie.Expires = System.DateTime.Now.AddDays(1);
				cookie.HttpOnly = true;
				HttpContext.Current.Response.Cookies.Add(cookie);
		}
	}
	catch
	{
				HttpCookie cookie = new HttpCookie("userserveraccount");
				cookie.Path = HttpContext.Current.Request.ApplicationPath;
				cookie.Expires = System.DateTime.Now.AddDays(1);
				cookie.HttpOnly = true;
				HttpContext.Current.Response.Cookies.Add(cookie);
	}
}
result.Append("\r\n");
 

// Control3 shows the board-management link only while this session value is non-null; it is
// cleared for visitors with no account id.
if (CurrentContext.GetSession("userserveraccountid") != null)
{
			// The cast matches the int stored by Control2.
			int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
	HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
}
else
{
	HttpContext.Current.Session["enablemanageboardids"] = null;
}
        }

        /// <summary>
        /// Appends the document in order: head with the encoded site name, userbar, search header,
        /// lookup result and footer, all only when the settings row is non-null.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
this._dataRow2 = Utility.GetSetting();
if (this._dataRow2 != null)
{
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>进入i贴吧_");
result.Append(this.HtmlEncode1());
result.Append("</title>\r\n<meta name=\"keywords\" content=\"进入i贴吧_");
result.Append(this.HtmlEncode2());
result.Append("\"/>\r\n<meta name=\"description\" content=\"进入i贴吧_");
result.Append(this.HtmlEncode3());
result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
this.Control3(result);
result.Append("\r\n");
// With Mode 1 and Type 2, Control4 writes searchi.ashx as the form action, shows three radios and
// checks the second, with the trimmed keyword pre-filled.
this._control4Keyword = this._keyword;
this._control4Mode = 1;
this._control4Type = 2;
this.Control4(result);
result.Append("\r\n");
this.SelectRow1(result);
result.Append("\r\n");
this.Control5(result);
result.Append("\r\n</body>\r\n</html>\r\n");
this._dataRow2 = null;
}
        }

        /// <summary>
        /// Encoded site name for the title element.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._dataRow2["SiteName"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Encoded site name for the keywords meta tag.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._dataRow2["SiteName"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Encoded site name for the description meta tag.
        /// </summary>
        private string HtmlEncode3()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._dataRow2["SiteName"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
        }

        private void Control3(StringBuilder result)
        {
if (this._backUrl == null)
{
this._backUrl = HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
}
result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
 

// Anonymous visitors get register and login links on the user server.
if (CurrentContext.GetSession("userserveraccountid") == null)
{
result.Append("\r\n<li><a href=\"");
result.Append(CurrentContext.GetApplicationString("userserverurl"));
result.Append("registeraccount.ashx?backurl=");
result.Append(this._backUrl);
result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
result.Append(CurrentContext.GetApplicationString("userserverurl"));
result.Append("login.ashx?backurl=");
result.Append(this._backUrl);
result.Append("\" target=\"_self\">登录</a></li>\r\n");
}
result.Append("\r\n");
 

// Logged-in visitors get account, personal page, optional board-management, password and logout
// links.
if (CurrentContext.GetSession("userserveraccountid") != null)
{
result.Append("\r\n<li class=\"username\"><a href=\"");
result.Append(CurrentContext.GetApplicationString("userserverurl"));
result.Append("updateaccount.ashx?backurl=");
result.Append(this._backUrl);
result.Append("\" target=\"_self\"><strong>");
result.Append(CurrentContext.GetSessionString("userserveraccountname"));
result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
result.Append(CurrentContext.GetSessionString("userserveraccountid"));
result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
 

if (CurrentContext.GetSession("enablemanageboardids") != null)
{
result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
}
result.Append("<li class=\"split\">|</li><li><a href=\"");
result.Append(CurrentContext.GetApplicationString("userserverurl"));
result.Append("updateaccountpassword.ashx?backurl=");
result.Append(this._backUrl);
result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
result.Append(CurrentContext.GetApplicationString("userserverurl"));
result.Append("login.ashx?_action=exit&backurl=");
result.Append(this._backUrl);
result.Append("\" target=\"_self\">退出</a></li>\r\n");
}
result.Append("\r\n</ul>\r\n</div>");
        }

        /// <summary>
        /// The four type checks are independent, so for types 1 to 4 exactly one action is written
        /// between the line breaks appended after each check. The radio buttons change
        /// document.search.action on the client.
        /// </summary>
        private void Control4(StringBuilder result)
        {
result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
this.DataRow3(result);
result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"\r\n");
if (this._control4Type == 1)
{
result.Append("searchboard.ashx");
}
result.Append("\r\n");
if (this._control4Type == 2)
{
result.Append("searchi.ashx");
}
result.Append("\r\n");
if (this._control4Type == 3)
{
result.Append("searchallreply.ashx");
}
result.Append("\r\n");
if (this._control4Type == 4)
{
result.Append("searchreply.ashx?boardid=");
result.Append(this._control4BoardID.ToString());
}
result.Append("\r\n\">\r\n<input name=\"keyword\" value=\"");
result.Append(this.HtmlEncode5());
result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n");
 

// Mode 1 renders three radios; Mode 2 repeats them and adds a fourth carrying _control4BoardID in
// its action.
if (this._control4Mode == 1)
{
result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
if (this._control4Type == 1)
{
result.Append("checked");
}
result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
if (this._control4Type == 2)
{
result.Append("checked");
}
result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
if (this._control4Type == 3)
{
result.Append("checked");
}
result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
}
result.Append("\r\n");
 

if (this._control4Mode == 2)
{
result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
if (this._control4Type == 1)
{
result.Append("checked");
}
result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
if (this._control4Type == 2)
{
result.Append("checked");
}
result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
if (this._control4Type == 3)
{
result.Append("checked");
}
result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=");
result.Append(this._control4BoardID.ToString());
result.Append("';\" ");
if (this._control4Type == 4)
{
result.Append("checked");
}
result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
}
result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
        }

        /// <summary>
        /// Writes the encoded site name as the logo's alt text, or nothing when the settings row is
        /// null.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
this._dataRow3 = Utility.GetSetting();
if (this._dataRow3 != null)
{
result.Append(this.HtmlEncode4());
this._dataRow3 = null;
}
        }

        private string HtmlEncode4()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._dataRow3["SiteName"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Trimmed keyword, encoded for the input's value attribute.
        /// </summary>
        private string HtmlEncode5()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._control4Keyword);
return HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// If an account matches, the visitor is redirected to user.ashx with its ID. Because
        /// Redirect ends the response, the following disposal lines do not run there, and the row's
        /// table is left to Dispose. Otherwise the notice is shown.
        /// </summary>
        private void SelectRow1(StringBuilder result)
        {
if (this.BeginSelectRow1())
{
result.Append("\r\n");
HttpContext.Current.Response.Redirect("user.ashx?id=" + System.Convert.ToInt32(this._selectRow1["ID"]));
result.Append("\r\n");
result.Append("\r\n");
this._selectRow1.Table.Dispose();
this._selectRow1 = null;
return;
}
else
{
result.Append("\r\n<div class=\"tip2\">\r\n<h2><span class=\"red\">");
result.Append(this.HtmlEncode6());
result.Append("</span>i贴吧尚未建立</h2>\r\n</div>\r\n");
}
        }

        /// <summary>
        /// Builds the query with SqlString.SelectRow for the connection's database type against
        /// Account, with the condition AccountName equal to the trimmed keyword formatted by
        /// FieldValue.String; it returns true when a row came back.
        /// </summary>
        private bool BeginSelectRow1()
        {
string commandText = SqlString.SelectRow(this._connectionhailiuserserver.Type, "Account", "id", "AccountName=" + FieldValue.String(this._connectionhailiuserserver.Type, this._keyword), "", "ID");
this._selectRow1 = this._connectionhailiuserserver.SelectRow(commandText);
return this._selectRow1 != null;
        }

        /// <summary>
        /// Untrimmed request keyword, encoded for the notice.
        /// </summary>
        private string HtmlEncode6()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._requestkeyword);
return HttpUtility.HtmlEncode(sb.ToString());
        }

        private void Control5(StringBuilder result)
        {
this.DataRow4(result);
        }

        private void DataRow4(StringBuilder result)
        {
this._dataRow4 = Utility.GetSetting();
if (this._dataRow4 != null)
{
result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
result.Append(this._dataRow4["Copyright"].ToString());
result.Append("&nbsp;\r\n");
if (this._dataRow4["ICP"].ToString() != "")
{
result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
result.Append(this.HtmlEncode7());
result.Append("</a>&nbsp;");
}
result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
result.Append(this._dataRow4["TrackingCodes"].ToString());
result.Append("</p>\r\n</div>\r\n");
this._dataRow4 = null;
}
        }

        private string HtmlEncode7()
        {
            StringBuilder sb = new StringBuilder();
sb.Append(this._dataRow4["ICP"].ToString());
return HttpUtility.HtmlEncode(sb.ToString());
        }
    }
}
