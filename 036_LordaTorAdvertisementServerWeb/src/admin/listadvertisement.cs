/*
 * Renders the administration page for advertisements as one HTML string: a keyword search box, a
 * sortable and paged grid of rows from the Advertisement table, a create form or an edit form for
 * one row, and a status message. A caller fills the public QueryString* and Form* fields from the
 * request and then calls GenerateActivePage or GenerateStaticPage, both of which run Load. Load
 * resolves the search keyword and precomputes link prefixes with GetBaseUrl. It then calls
 * Control1 to cache server URLs and keys in application state, Control2 to make sure an admin
 * account is in the session, and Control3 to run any requested add, update or delete before the
 * grid is queried. The grid and the edit form share instance state (the Result buffer, the current
 * paging result and row index, the selected row) and release their data objects as soon as they
 * finish rendering; Dispose releases anything left behind.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Xml;

using LordaTor;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.DBUtility;

namespace LordaTor.AdvertisementServer.Web.admin
{
    /// <summary>
    /// The pooled connection is taken in the constructor and used by both queries. Load clears
    /// Result at the start of every call, so one instance can generate repeatedly, but each call
    /// overwrites the text returned by the previous one.
    /// </summary>
    public class listadvertisement : IDisposable
    {
        /// <summary>
        /// Shared output buffer returned by both Generate methods; the initial capacity only
        /// presizes it, and Load empties it before writing, so the same builder object is reused
        /// across calls.
        /// </summary>
        public StringBuilder Result = new StringBuilder(19235);

        /// <summary>
        /// Selects the operation run by Control3: "addadvertisement", "updateadvertisement" or
        /// "deleteadvertisement"; null or any other value runs nothing and leaves _actionResult and
        /// _message untouched.
        /// </summary>
        public string QueryString_action;

        /// <summary>
        /// Id of the advertisement opened for editing. When set, SelectRow1 renders its edit form,
        /// the grid marks the matching row, update uses it as the target, and links built by
        /// GetBaseUrl and GetUrl carry it unless the id itself is being replaced. It is parsed with
        /// int.Parse, so a non-numeric value throws.
        /// </summary>
        public string QueryStringid;
        /// <summary>
        /// Id used only by the delete action; keeping it apart from QueryStringid lets a delete
        /// link carry the current edit selection without changing it.
        /// </summary>
        public string QueryString_id;
        /// <summary>
        /// Raw sort expression from the URL; BeginSelectPaging1 URL-decodes it and replaces it with
        /// "ID asc" unless IsOrderAllowed accepts it.
        /// </summary>
        public string QueryStringorder;

        /// <summary>
        /// Page number parsed by int.Parse in BeginSelectPaging1; a negative value makes it pick a
        /// random page, and any other value is passed to the paging query as it is.
        /// </summary>
        public string QueryStringpageno;
        /// <summary>
        /// A value that Convert.ToBool reads as true shows the custom-code create form instead of
        /// the regular one; null counts as regular.
        /// </summary>
        public string QueryStringiscustom;
        /// <summary>
        /// Search term from the URL; it wins over Formkeyword when both are present.
        /// </summary>
        public string QueryStringkeyword;

        /// <summary>
        /// Posted form values, one array element per field of that name; Control3 joins
        /// multi-valued fields with commas, except iscustom and expirationdate, of which only the
        /// first element is read.
        /// </summary>
        public string[] Formiscustom;
        public string[] Formcontent;
        public string[] Formcontentabstract;
        public string[] Formexpirationdate;
        public string[] Formimageurl;
        public string[] Formkeywords;
        public string[] Formlinkurl;
        public string[] Formmediaheight;
        public string[] Formmediaurl;
        public string[] Formmediawidth;
        public string[] Formtitle;
        /// <summary>
        /// Search term posted by the search box; several values are joined with commas into
        /// _requestkeyword.
        /// </summary>
        public string[] Formkeyword;

        /// <summary>
        /// Effective search term chosen in Load; null when neither source supplies one. It drives
        /// the WHERE filter, is carried in every generated link, and selects the search breadcrumb
        /// and the empty-result message.
        /// </summary>
        private string _requestkeyword;

		/// <summary>
		/// Passed to the business actions in Control3 and used by Control1 to locate
		/// application.config.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix put before "listadvertisement.ashx?" by GetBaseUrl, so the precomputed links and
		/// the login back URL include it, while links from GetUrl do not.
		/// </summary>
		private string _directoryPath;

		/// <summary>
		/// Taking the "hailiadvertisementserver" connection here means it exists before Control3
		/// and both select methods run.
		/// </summary>
		public listadvertisement(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailiadvertisementserver = ConnectionPool.GetConnection("hailiadvertisementserver");
		}

		/// <summary>
		/// Finalizer path; Dispose(false) releases the same objects as an explicit Dispose.
		/// </summary>
		~listadvertisement()
		{
			Dispose(false);
		}

		/// <summary>
		/// isDisposing is not consulted: both calls release a paging result or selected row still
		/// held, which happens only when rendering stopped before SelectPaging1 or SelectRow1
		/// released them itself. Setting the fields to null makes a later call find nothing to
		/// release.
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

        /// <summary>
        /// Releases leftovers and suppresses finalization, so the finalizer does not run Dispose a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Chooses the link format in GetUrl: file-like names for static output, or
        /// listadvertisement.ashx query strings for live pages. Each Generate method sets it before
        /// Load, so every link in one page uses one format.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        /// <summary>
        /// fileName is computed after Load because GetUrl needs _requestkeyword, which Load sets.
        /// With only QueryStringpageno "2" set and extension ".html", the name is
        /// "listadvertisementpageno2.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            _isStaticMode = true;
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// Link prefixes built once per Load by GetBaseUrl; _Url ends at "?" or "&amp;", the others
        /// end with a parameter name, so markup only appends "=" and a value.
        /// </summary>
        private string _iscustomUrl;
        private string __actionUrl;
        private string _idUrl;
        private string _Url;
		/// <summary>
		/// Order matters: the keyword must be resolved before the prefixes because GetBaseUrl
		/// includes it; _Url must exist before Control2 because its redirects use it; Control3 must
		/// run before SelectPaging1 so the grid already reflects a row just added, updated or
		/// deleted.
		/// </summary>
		private void Load()
        {
            if (QueryStringkeyword != null)
                _requestkeyword = QueryStringkeyword;
            else if (Formkeyword != null)
                _requestkeyword = string.Join(",", Formkeyword);
			
			// Example: with _directoryPath "admin/", QueryStringid "7" and QueryStringpageno "2",
			// _Url is "admin/listadvertisement.ashx?id=7&pageno=2&", and _idUrl drops the current
			// id to give "admin/listadvertisement.ashx?pageno=2&id".
			_Url = GetBaseUrl(null);
			_idUrl = GetBaseUrl("id") + "id";
			// GetBaseUrl never copies an _action parameter, so this prefix keeps id, order, page,
			// type and keyword; the update form posting to it therefore still names the row being
			// edited.
			__actionUrl = GetBaseUrl("_action") + "_action";
			_iscustomUrl = GetBaseUrl("iscustom") + "iscustom";
			
            StringBuilder result = Result;
            
            // Clearing the shared buffer lets a second Generate call on the same instance start
            // from empty output.
            if (result.Length > 0) result.Remove(0, result.Length);
            
            // Control1 and Control2 write nothing to result; they fill application and session
            // state, and Control2 may redirect.
            Control1(result);

            result.Append("\r\n");

            Control2(result);

            result.Append("\r\n");

            // Runs the requested action and records _actionResult and _message, which are written
            // only near the end of the page.
            Control3(result);

            result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>广告</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
<table id=""header"">
<tr><td><form name=""searchaccount"" method=""post"" action=""?""><input type=""text"" name=""keyword"" value=""");
// The keyword is HTML-encoded because it is placed inside the value attribute of the search box.
Result.Append(HtmlEncode1());
Result.Append(@""" maxlength=""10""/><button type=""submit"">搜索广告</button></form></td></tr>
");

			// The breadcrumb back to the full list appears only while a search is active.
			if (!string.IsNullOrEmpty(_requestkeyword)) result.Append("<tr><td><a href=\"?\" target=\"_self\">广告列表</a>>>搜索结果</td></tr>");
			result.Append(@"
</table>
<div class=""tab"">
<ul>
<li class=""first""></li>
<li class=""focus""><a href=""listadvertisement.ashx"" target=""_self"">广告</a></li>
<li class=""divide"">|</li>
<li><a href=""updatehtml.ashx"" target=""_self"">重新部署广告</a></li>
</ul>
</div>

");

			SelectPaging1(result);

			result.Append(@"

<hr/>

");
			// Without an id the create form is written here; with an id, SelectRow1 below writes
			// the edit form, or this same create form when no row matches.
			if (QueryStringid == null)
            {
			result.Append(@"
");
			// This test and the one below are complements, so exactly one create form is written:
			// the regular one by default, the custom-code one when iscustom reads as true.
			if (QueryStringiscustom == null || !Convert.ToBool(QueryStringiscustom))
			{
			result.Append(@"
<form name=""advertisement"" method=""post"" action=""?_action=addadvertisement&pageno=0"" onsubmit=""return CheckAdvertisement();"">
<table>
<tr>
<td>类型:</td>
<td>
<input type=""radio"" name=""iscustom"" value=""false"" checked=""checked""/><label>常规</label>
<input type=""radio"" name=""iscustom"" id=""iscustom"" value=""true"" onclick=""Go('");
// Clicking the other radio button navigates to the current URL with iscustom replaced, e.g.
// "...?pageno=2&iscustom=true", reloading the page with the other form.
Result.Append(_iscustomUrl);
Result.Append(@"=true');""/><label for=""iscustom"">自定义代码(可放百度、Google等广告代码)</label>
</td>
</tr>
<tr><td>标题:</td><td><input type=""text"" name=""title"" maxlength=""30"" class=""textbox""/></td></tr>
<tr><td>关键字:</td><td><input type=""text"" name=""keywords"" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td valign=""top"">广告内容简介:</td><td><textarea name=""contentabstract""></textarea></td></tr>
<tr><td valign=""top"">广告内容:</td><td><textarea name=""content""></textarea></td></tr>
<tr><td>广告地址:</td><td><input type=""text"" id=""linkurl"" name=""linkurl"" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectLinkFile('linkurl')"">选择</button></td></tr>
<tr><td>图片地址:</td><td><input type=""text"" id=""imageurl"" name=""imageurl"" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectImageFile('imageurl')"">选择</button></td></tr>
<tr><td>音频视频地址:</td><td><input type=""text"" id=""mediaurl"" name=""mediaurl"" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectMediaFile('mediaurl')"">选择</button></td></tr>
<tr><td>音频视频宽度:</td><td><input type=""text"" name=""mediawidth"" value=""984"" maxlength=""4"" class=""textbox""/></td></tr>
<tr><td>音频视频高度:</td><td><input type=""text"" name=""mediaheight"" value=""90"" maxlength=""4"" class=""textbox""/></td></tr>
<tr><td>到期时间:</td><td><input type=""text"" name=""expirationdate"" value=""");
// The expiration field defaults to the current server time as text; Control3 reads it back with
// DateTime.Parse.
Result.Append(System.DateTime.Now.ToString());
Result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");

            }
			result.Append(@"
");

			// Custom-code form: its action URL carries iscustom=true, it offers only title, code
			// and expiration, and its radio button leads back to the regular form.
			if (QueryStringiscustom != null && Convert.ToBool(QueryStringiscustom))
			{
            result.Append(@"
<form name=""advertisement"" method=""post"" action=""?_action=addadvertisement&iscustom=true&pageno=0"" onsubmit=""return CheckAdvertisement();"">
<table>
<tr>
<td>类型:</td>
<td>
<input type=""radio"" name=""iscustom"" id=""iscustom"" value=""false"" onclick=""Go('");
Result.Append(_iscustomUrl);
Result.Append(@"=false');""/><label for=""iscustom"">常规</label>
<input type=""radio"" name=""iscustom"" value=""true"" checked=""checked""/><label>自定义代码(可放百度、Google等广告代码)</label>
</td>
</tr>
<tr><td>标题:</td><td><input type=""text"" name=""title"" maxlength=""30"" class=""textbox""/></td></tr>
<tr><td valign=""top"">广告代码:</td><td><textarea name=""content""></textarea></td></tr>
<tr><td>到期时间:</td><td><input type=""text"" name=""expirationdate"" value=""");
Result.Append(System.DateTime.Now.ToString());
Result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");

            }
			result.Append(@"
");

			}
			result.Append(@"

");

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

			// A successful action shows its message inline in the message box; a failed one shows
			// it through a ShowMessageDialog script written after the closing html tag.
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
			result.Append(@"
");
            
        }

		/// <summary>
		/// Builds the live URL of this page with every current parameter except the one named by
		/// key, in the fixed order id, order, pageno, iscustom, keyword, and ends with "&amp;" when
		/// any parameter was added so the caller can append "name=value". Example: key "iscustom"
		/// with QueryStringorder "Title desc" and QueryStringiscustom "true" gives _directoryPath +
		/// "listadvertisement.ashx?order=Title+desc&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
            string currentUrl = _directoryPath + "listadvertisement.ashx?";

            bool isFirst = true;
            // isFirst decides whether the next parameter needs a leading "&"; each block below
            // clears it after writing.
            if (key != "id" && !string.IsNullOrEmpty(QueryStringid))
            {
                isFirst = false;
                currentUrl += "id=" + QueryStringid;
            }
            if (key != "order" && !string.IsNullOrEmpty(QueryStringorder))
            {
                if (isFirst)
                {
                    isFirst = false;
                    currentUrl += "order=" + HttpUtility.UrlEncode(QueryStringorder);
                }
                else currentUrl += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
            }
            if (key != "pageno" && !string.IsNullOrEmpty(QueryStringpageno))
            {
                if (isFirst)
                {
                    isFirst = false;
                    currentUrl += "pageno=" + QueryStringpageno;
                }
                else currentUrl += "&pageno=" + QueryStringpageno;
            }
            if (key != "iscustom" && !string.IsNullOrEmpty(QueryStringiscustom))
            {
                if (isFirst)
                {
                    isFirst = false;
                    // Apostrophes are replaced with %27 after encoding because _iscustomUrl is
                    // written inside the single-quoted argument of Go('...'), where a bare
                    // apostrophe would end the string.
                    currentUrl += "iscustom=" + HttpUtility.UrlEncode(QueryStringiscustom).Replace("'", "%27");
                }
                else currentUrl += "&iscustom=" + HttpUtility.UrlEncode(QueryStringiscustom).Replace("'", "%27");
            }
            if (key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
            {
                if (isFirst)
                {
                    isFirst = false;
                    currentUrl += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                }
                else currentUrl += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
            }
            // When isFirst is still true the URL ends in "?" instead, so a prefix such as
            // _iscustomUrl becomes "listadvertisement.ashx?iscustom" after Load appends the name.
            if (!isFirst) currentUrl += "&";

            return currentUrl;
		}

        /// <summary>
        /// Returns the link for this page with one parameter set to value and the others copied
        /// from the request; a null key reproduces the current request. Unlike GetBaseUrl it has no
        /// directory prefix. Live example: key "pageno", value "3", QueryStringorder "Title desc"
        /// gives "listadvertisement.ashx?order=Title+desc&amp;pageno=3".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            // Static mode joins parameter names and values with no separators and ends with
            // _generateFileExtension; the same example becomes
            // "listadvertisementorderTitle+descpageno3" followed by the extension.
            if (_isStaticMode)
            {
                string currentUrl = "listadvertisement";
                
                if (key == "id")
                    currentUrl += "id" + value;
                else if (!string.IsNullOrEmpty(QueryStringid))
                    currentUrl += "id" + QueryStringid;

                if (key == "order")
                    currentUrl += "order" + HttpUtility.UrlEncode(value);
                else if (!string.IsNullOrEmpty(QueryStringorder))
                    currentUrl += "order" + HttpUtility.UrlEncode(QueryStringorder);

                if (key == "pageno")
                    currentUrl += "pageno" + value;
                else if (!string.IsNullOrEmpty(QueryStringpageno))
                    currentUrl += "pageno" + QueryStringpageno;

                if (key == "iscustom")
                    currentUrl += "iscustom" + value;
                else if (!string.IsNullOrEmpty(QueryStringiscustom))
                    currentUrl += "iscustom" + QueryStringiscustom;

                if (key == "keyword")
                    currentUrl += "keyword" + HttpUtility.UrlEncode(value);
                else if (!string.IsNullOrEmpty(_requestkeyword))
                    currentUrl += "keyword" + HttpUtility.UrlEncode(_requestkeyword);

                currentUrl += _generateFileExtension;

                return currentUrl;
            }
            else
            {
                string currentUrl = "listadvertisement.ashx?";

                bool isFirst = true;
                if (key == "id")
                {
                    isFirst = false;
                    currentUrl += "id=" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringid))
                {
                    isFirst = false;
                    currentUrl += "id=" + QueryStringid;
                }

                if (key == "order")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "order=" + HttpUtility.UrlEncode(value);
                    }
                    else currentUrl += "&order=" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(QueryStringorder))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "order=" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                    else currentUrl += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
                }

                if (key == "pageno")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "pageno=" + value;
                    }
                    else currentUrl += "&pageno=" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringpageno))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "pageno=" + QueryStringpageno;
                    }
                    else currentUrl += "&pageno=" + QueryStringpageno;
                }

                if (key == "iscustom")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "iscustom=" + value;
                    }
                    else currentUrl += "&iscustom=" + value;
                }
                else if (!string.IsNullOrEmpty(QueryStringiscustom))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "iscustom=" + HttpUtility.UrlEncode(QueryStringiscustom).Replace("'", "%27");
                    }
                    else currentUrl += "&iscustom=" + HttpUtility.UrlEncode(QueryStringiscustom).Replace("'", "%27");
                }

                if (key == "keyword")
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "keyword=" + HttpUtility.UrlEncode(value);
                    }
                    else currentUrl += "&keyword=" + HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(_requestkeyword))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        currentUrl += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else currentUrl += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                }

                return currentUrl;
            }
        }
		
		/// <summary>
		/// Resolves server addresses and caches them in application state. The whole body runs
		/// whenever the "advertisementurl" application value is absent; inside, application.config
		/// is read, the admin and user server values are written only when their own keys are
		/// missing, and advertisementserverurl is written on every pass. Nothing is appended to
		/// result.
		/// </summary>
		private void Control1(StringBuilder result) {
			if (WebUtility.CurrentContext.GetApplication("advertisementurl") == null)
            {
                string currentUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                if (currentUrl.IndexOf('?') > -1) currentUrl = currentUrl.Substring(0, currentUrl.IndexOf('?'));
                currentUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/') + 1);

                XmlDocument applicationConfig = ConfigFile.Read(_physicalApplicationPath + "application.config");

                if (WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminServerUrl = applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        
                        if (adminServerUrl == "")
                            adminServerUrl = currentUrl + "../";
                        else if (adminServerUrl[0] == '/')
                        {
                            string Domain = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                            adminServerUrl = currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + Domain.Substring(0, Domain.IndexOf('/')) + adminServerUrl;
                        }
                        else if (adminServerUrl.IndexOf("://") < 0)
                            adminServerUrl = currentUrl + "../" + adminServerUrl;

                        // The key and vector stored here are what Control2 uses to decrypt and
                        // re-encrypt the login cookie, and the URL is where it sends relogin
                        // requests and login redirects.
                        HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
                        HttpContext.Current.Application["adminserverkey"] = applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"] = applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }

                    HttpContext.Current.Application["adminservernextclienturl"] = applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }

                if (WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        // Same resolution rules as the admin server above, applied to the
                        // userserver element.
                        string userServerUrl = applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        
                        if (userServerUrl == "")
                            userServerUrl = currentUrl + "../";
                        else if (userServerUrl[0] == '/')
                        {
                            string Domain = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                            userServerUrl = currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + Domain.Substring(0, Domain.IndexOf('/')) + userServerUrl;
                        }
                        else if (userServerUrl.IndexOf("://") < 0)
                            userServerUrl = currentUrl + "../" + userServerUrl;

                        HttpContext.Current.Application["userserverurl"] = userServerUrl;
                        HttpContext.Current.Application["userserverkey"] = applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"] = applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }

                    HttpContext.Current.Application["userservernextclienturl"] = applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }

                // Parent of the current directory; Control2 adds "admin/" to it to build the back
                // URL for the login page.
                HttpContext.Current.Application["advertisementserverurl"] = currentUrl + "../";
            }
		}
		
		/// <summary>
		/// Ensures an admin account is in the session before any action runs; if the session
		/// already has adminserveraccountid nothing happens. Otherwise a present adminserveraccount
		/// cookie is decrypted, stamped with the current time, re-encrypted and sent to the admin
		/// server's relogin action; a non-empty reply fills the session, while an empty reply or
		/// any exception clears the cookie and redirects to the login page. Without the cookie the
		/// redirect happens at once.
		/// </summary>
		private void Control2(StringBuilder result) {
			if (WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
					try
					{
                        string data = Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), WebUtility.CurrentContext.GetApplicationString("adminserverkey"), WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                        // Appending "," and the current time to the decrypted data means each
                        // relogin request carries freshly encrypted content rather than the cookie
                        // text itself.
                        string newData = Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), WebUtility.CurrentContext.GetApplicationString("adminserverkey"), WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);

						string reply = Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + newData, 10000, Encoding.UTF8);
						// An empty reply is treated as a refused relogin and handled in the else
						// branch.
						if (reply != string.Empty)
						{
							// Reply format is "id,name": "12,admin" stores 12 and "admin". The
							// name keeps everything after the first comma, so a name containing
							// commas survives; a non-numeric id makes int.Parse throw, which the
							// catch handles like a refused relogin.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reply.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"] = reply.Substring(reply.IndexOf(',') + 1);
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");

							// The replacement cookie is scoped to the last two host labels for DNS
							// names, e.g. host "a.b.c" gives ".b.c" so sibling subdomains see it;
							// a single-label host or an IP address gets an empty domain.
							string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1 ?
								"." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : 
								"";
							cookie.Path = "/";
							// The added cookie carries no value, replacing the login data the
							// browser holds under the same name and path.
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);

							HttpContext.Current.Response.Redirect(WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("advertisementserverurl") + "admin/" + _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'})));
						}
					}
                    catch
                    {
						// Same cookie clearing and redirect as the empty-reply branch, taken when
						// decryption, the request or the reply parsing throws.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");

						string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1 ?
							"." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : 
							"";
						cookie.Path = "/";
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);

						HttpContext.Current.Response.Redirect(WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("advertisementserverurl") + "admin/" + _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'})));
                    }
                }
                else HttpContext.Current.Response.Redirect(WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("advertisementserverurl") + "admin/" + _Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'})));
            }
		}

		/// <summary>
		/// Runs the requested action through the business layer, which reports success in
		/// _actionResult and text in _message (passed by ref). Multi-valued fields are
		/// comma-joined; DateTime.Parse, short.Parse and int.Parse are not guarded here, so
		/// malformed input throws out of Load.
		/// </summary>
		private void Control3(StringBuilder result) {
			result.Append(@"
");
						

			if (QueryString_action != null)
			{
                switch(QueryString_action)
                {
                    case "addadvertisement":
						// The first iscustom value chooses between the full overload with
						// abstract, keywords, links and media size, and the short overload with
						// only content, expiration and title that the custom-code form posts.
						if (!Convert.ToBool(Formiscustom[0]))
							_actionResult = LordaTor.AdvertisementServer.BLL.Action.AddAdvertisement(ref _message, _physicalApplicationPath, Text.Join(Formcontent, ","), Text.Join(Formcontentabstract, ","), DateTime.Parse(Formexpirationdate[0]), Text.Join(Formimageurl, ","), Text.Join(Formkeywords, ","), Text.Join(Formlinkurl, ","), short.Parse(Text.Join(Formmediaheight, ",")), Text.Join(Formmediaurl, ","), short.Parse(Text.Join(Formmediawidth, ",")), Text.Join(Formtitle, ","));
						else
							_actionResult = LordaTor.AdvertisementServer.BLL.Action.AddAdvertisement(ref _message, _physicalApplicationPath, Text.Join(Formcontent, ","), DateTime.Parse(Formexpirationdate[0]), Text.Join(Formtitle, ","));
                        break;
                    case "updateadvertisement":
						// The choice rests on whether the joined abstract is non-null; the custom
						// edit form written by SelectRow1 posts no contentabstract field. The row
						// id comes from QueryStringid, which the form's action URL carries.
						if (Text.Join(Formcontentabstract, ",") != null)
							_actionResult = LordaTor.AdvertisementServer.BLL.Action.UpdateAdvertisement(ref _message, _physicalApplicationPath, int.Parse(QueryStringid), Text.Join(Formcontent, ","), Text.Join(Formcontentabstract, ","), DateTime.Parse(Formexpirationdate[0]), Text.Join(Formimageurl, ","), Text.Join(Formkeywords, ","), Text.Join(Formlinkurl, ","), short.Parse(Text.Join(Formmediaheight, ",")), Text.Join(Formmediaurl, ","), short.Parse(Text.Join(Formmediawidth, ",")), Text.Join(Formtitle, ","));
						else
							_actionResult = LordaTor.AdvertisementServer.BLL.Action.UpdateAdvertisement(ref _message, _physicalApplicationPath, int.Parse(QueryStringid), Text.Join(Formcontent, ","), DateTime.Parse(Formexpirationdate[0]), Text.Join(Formtitle, ","));
						break;
                    case "deleteadvertisement":
						// Delete reads _id, which the grid's delete links set, so the row open for
						// editing through id is not the one deleted unless the two ids match.
						_actionResult = LordaTor.AdvertisementServer.BLL.Action.DeleteAdvertisement(ref _message, _physicalApplicationPath, int.Parse(QueryString_id));
						break;
                    default: break;
                }
			}

		}
		
		/// <summary>
		/// Page of grid rows from BeginSelectPaging1; SelectPaging1 disposes it and sets it to null
		/// after rendering.
		/// </summary>
		private DataPaging _selectPaging1;
		/// <summary>
		/// Sort expression after validation and FormatOrder, passed into the paging SQL.
		/// </summary>
		private string _selectPaging1Order;

		/// <summary>
		/// Lower-cased first sort column and its direction; the header links compare against these
		/// to show ▲ or ▼ and to choose the reverse order.
		/// </summary>
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		private Connection _connectionhailiadvertisementserver;

		/// <summary>
		/// Index of the row being rendered; shared by the row methods and by HtmlEncode2 and
		/// HtmlEncode3, which read the title of the same row.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		/// <summary>
		/// Each _chooseN flag turns the following tests into a first-match chain: once a branch
		/// writes, later branches in the same chain are skipped.
		/// </summary>
		private bool _choose1IsBreak;

		/// <summary>
		/// Holds the creation date parsed for the current row's date cell; fields 1 to 3 serve
		/// plain rows, 4 to 6 striped rows.
		/// </summary>
		private DateTime _dateFormat1;

		private DateTime _dateFormat2;

		private DateTime _dateFormat3;

		private bool _choose2IsBreak;

		private DateTime _dateFormat4;

		private DateTime _dateFormat5;

		private DateTime _dateFormat6;

		/// <summary>
		/// Range of page numbers shown by the pager, and the loop counters walking left and right
		/// of the current page.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		/// <summary>
		/// Row opened for editing by BeginSelectRow1; SelectRow1 disposes its table and clears it
		/// after rendering.
		/// </summary>
		private DataRow _selectRow1;

		private bool _choose3IsBreak;

		private bool _choose4IsBreak;

		/// <summary>
		/// Outcome of Control3; both keep their previous values when no action ran, which on a new
		/// instance means false and null, so no message is shown.
		/// </summary>
		private bool _actionResult;
		private string _message;
		
		/// <summary>
		/// StringBuilder.Append ignores a null string, so a missing keyword encodes to an empty
		/// value.
		/// </summary>
		private string HtmlEncode1() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		/// <summary>
		/// Writes the sortable grid and pager when the paging query returns a result, or a notice
		/// otherwise. Each header cycles through three states: unsorted links to "Column asc",
		/// ascending shows ▲ and links to "Column desc", descending shows ▼ and links to the bare
		/// column name, which BeginSelectPaging1 reads as ascending.
		/// </summary>
		private void SelectPaging1(StringBuilder result) {
			if (BeginSelectPaging1())
            {
			result.Append(@"
<div class=""datagrid"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th>");

                    // Column names are compared in lower case because
                    // _selectPaging1OrderColumnName was lowered; "title" matches an order of
                    // "Title desc" as well as "TITLE".
                    if (_selectPaging1OrderColumnName == "title" && _selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "Title desc"));

			result.Append(@""">标题▲</a>");

                    }

                    if (_selectPaging1OrderColumnName == "title" && !_selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "Title"));

			result.Append(@""">标题▼</a>");

                    }

                    if (_selectPaging1OrderColumnName != "title")
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "Title asc"));

			result.Append(@""">标题</a>");

                    }

			result.Append(@"</th>
<th width=""40"">");

                    if (_selectPaging1OrderColumnName == "imageurl" && _selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ImageUrl desc"));

			result.Append(@""">图片▲</a>");

                    }

                    if (_selectPaging1OrderColumnName == "imageurl" && !_selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ImageUrl"));

			result.Append(@""">图片▼</a>");

                    }

                    if (_selectPaging1OrderColumnName != "imageurl")
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ImageUrl asc"));

			result.Append(@""">图片</a>");

                    }

			result.Append(@"</th>
<th width=""65"">");

                    if (_selectPaging1OrderColumnName == "mediaurl" && _selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "MediaUrl desc"));

			result.Append(@""">音频视频▲</a>");

                    }

                    if (_selectPaging1OrderColumnName == "mediaurl" && !_selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "MediaUrl"));

			result.Append(@""">音频视频▼</a>");

                    }

                    if (_selectPaging1OrderColumnName != "mediaurl")
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "MediaUrl asc"));

			result.Append(@""">音频视频</a>");

                    }

			result.Append(@"</th>
<th width=""70"">");

                    // The creation-time column sorts by ID rather than by the creation date.
                    if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ID desc"));

			result.Append(@""">创建时间▲</a>");

                    }

                    if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ID"));

			result.Append(@""">创建时间▼</a>");

                    }

                    if (_selectPaging1OrderColumnName != "id")
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ID asc"));

			result.Append(@""">创建时间</a>");

                    }

			result.Append(@"</th>
<th width=""140"">");

                    if (_selectPaging1OrderColumnName == "expirationdate" && _selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ExpirationDate desc"));

			result.Append(@""">到期时间▲</a>");

                    }

                    if (_selectPaging1OrderColumnName == "expirationdate" && !_selectPaging1OrderIsAsc)
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ExpirationDate"));

			result.Append(@""">到期时间▼</a>");

                    }

                    if (_selectPaging1OrderColumnName != "expirationdate")
                    {

			result.Append(@"<a href=""");

			result.Append(GetUrl("order", "ExpirationDate asc"));

			result.Append(@""">到期时间</a>");

                    }

			result.Append(@"</th>
<th width=""40"">访问</th>
<th width=""40"">删除</th>
</tr>
</thead>
<tbody>
");

				// Each pass writes a plain row and, if one remains, a striped row, so with 5 rows
				// indices 0, 2 and 4 are plain and 1 and 3 are striped.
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

					// The pager is written inside the grid div, after the table.
					SelectPaging1PagingNo1(result);

			result.Append(@"
</div>
");

			result.Append(@"
");

                // Released as soon as the grid is written, so Dispose later finds nothing to
                // release.
                _selectPaging1.Dispose();
                _selectPaging1 = null;
            }
            else
            {
			// Reached when BeginSelectPaging1 got null back; the text differs for a plain listing
			// and for a search, where the keyword is echoed HTML-encoded.
			result.Append(@"
<p class=""tip"">
");

                    if (string.IsNullOrEmpty(_requestkeyword))
                    {
			result.Append(@"
暂时还没有广告
");
                    }

			result.Append(@"
");

                    if (!string.IsNullOrEmpty(_requestkeyword))
                    {
			result.Append(@"
没有找到“");

			result.Append(HtmlEncode4());

			result.Append(@"”相关的广告
");
                    }

			result.Append(@"
</p>
");

            }
		}
		
		/// <summary>
		/// Builds and runs the count and paging queries for the grid, five rows per page, filtered
		/// by GetWhere. Returns false only when db.SelectPaging returns null.
		/// </summary>
		private bool BeginSelectPaging1() {

            Connection db = _connectionhailiadvertisementserver;
			string tableName = "Advertisement";
			string columnNames = "Title,ImageUrl,MediaUrl,ID,ExpirationDate,createdate,linkurl";
			string where = GetWhere();
			_selectPaging1Order = "ID asc";
			// A sort that fails IsOrderAllowed falls back to "ID asc"; an empty decoded value is
			// kept, skipping both the check and the header parsing below.
			if (QueryStringorder != null)
			{
				_selectPaging1Order = QueryStringorder ;
				_selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
				if (!string.IsNullOrEmpty(_selectPaging1Order) && !IsOrderAllowed(_selectPaging1Order, columnNames))
					_selectPaging1Order = "ID asc";
			}

			if (!string.IsNullOrEmpty(_selectPaging1Order))
			{
				// Only the first clause sets the header state: "ExpirationDate desc,ID" gives
				// column "expirationdate" and IsAsc false, while "Title" alone counts as
				// ascending.
				string[] _selectPaging1Orders = _selectPaging1Order.Split(new char[] {','}, StringSplitOptions.None)[0].Split(new char[] {' '}, StringSplitOptions.None);
				_selectPaging1OrderColumnName = _selectPaging1Orders[0].ToLower();
				_selectPaging1OrderIsAsc = _selectPaging1Orders.Length == 1 || _selectPaging1Orders[1] == "asc";
			}
			_selectPaging1Order = SqlString.FormatOrder(db.Type, _selectPaging1Order);
			bool selectPaging1Distinct = false;
			int selectPaging1PageSize = 5;
			int selectPaging1PageNo = 1;
			if (QueryStringpageno != null)
			{
				selectPaging1PageNo = int.Parse(QueryStringpageno);
			}
			// The total is counted first because it is passed to both SqlString.SelectPaging and
			// db.SelectPaging.
			string selectPaging1SQLCount = SqlString.SelectValue(db.Type, tableName, "count(ID)", where, "", "");
			int selectPaging1RowCount = db.SelectInt(selectPaging1SQLCount);
			// A negative page picks a random page: 12 rows give 12 / 5 = 2 plus one for the
			// remainder, so 3 pages, and the page is drawn by Random.Next(1, 4); with one page or
			// none it is 1.
			if (selectPaging1PageNo < 0)
			{
				int selectPaging1PageCount = selectPaging1RowCount / selectPaging1PageSize;
				if (selectPaging1RowCount % selectPaging1PageSize > 0)
					selectPaging1PageCount++;
				if (selectPaging1PageCount > 1)
					selectPaging1PageNo = Random.Next(1, selectPaging1PageCount + 1);
				else
					selectPaging1PageNo = 1;
			}
			// Identity column handed to SqlString.SelectPaging together with the row count and
			// page; how it is used depends on db.Type.
			string selectPaging1AbsoluteIdentityColumnName = "ID";

			string selectPaging1SQL = SqlString.SelectPaging(db.Type, tableName, columnNames, where, _selectPaging1Order, selectPaging1Distinct, selectPaging1PageSize, selectPaging1PageNo, selectPaging1RowCount, selectPaging1AbsoluteIdentityColumnName);

			_selectPaging1 = db.SelectPaging(selectPaging1SQL, selectPaging1RowCount, selectPaging1PageNo, selectPaging1PageSize);
			return _selectPaging1 != null;

		}
		
		/// <summary>
		/// Accepts a sort expression only when every comma-separated clause is a listed column,
		/// optionally followed by asc or desc, compared without case. "Title desc, ID" passes;
		/// "Title desc desc", "Name" and "ID," (empty last clause) fail. Because columnNames is the
		/// grid's select list, createdate and linkurl are accepted too, although no header links to
		/// them.
		/// </summary>
		private static bool IsOrderAllowed(string order, string columnNames) {
			string[] allowed = columnNames.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string part in order.Split(new char[] {','}, StringSplitOptions.None))
			{
				string[] tokens = part.Trim().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length == 0 || tokens.Length > 2)
					return false;
				string column = tokens[0];
				if (Array.FindIndex(allowed, c => string.Equals(c.Trim(), column, StringComparison.OrdinalIgnoreCase)) < 0)
					return false;
				if (tokens.Length == 2 && !string.Equals(tokens[1], "asc", StringComparison.OrdinalIgnoreCase) && !string.Equals(tokens[1], "desc", StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Writes one plain grid row for the current index: an arrow when it is the row being
		/// edited, the title linking to _idUrl with its id, ✓ or ✗ for image and media, the
		/// creation date, the raw expiration date, a visit link and a delete link.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result) {
			result.Append(@"
<tr>
<td>");

            // QueryStringid is parsed again for every row; the arrow appears only on the row whose
            // ID equals it.
            if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
            {
			result.Append(@"<font color=""green"">▶</font>");

            }

			result.Append(@"</td>
<td class=""title""><a href=""");

			result.Append(_idUrl);

			result.Append(@"=");

			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());

			result.Append(@""">");

			result.Append(HtmlEncode2());

			result.Append(@"</a></td>
");

					// The two tests are complements, so exactly one cell is written for the image
					// column; the media column below works the same way.
					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
					{
						result.Append(@"<td class=""yes"">√</td>");
					}
					result.Append(@"
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString() == "")
					{
						result.Append(@"<td class=""no"">×</td>");
					}
					result.Append(@"
");


					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString() != "")
					{
						result.Append(@"<td class=""yes"">√</td>");
					}
					result.Append(@"
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString() == "")
					{
						result.Append(@"<td class=""no"">×</td>");
					}
					result.Append(@"
<td>
");

					// Creation date shown by age: today as hour and minute from GetHour(2) and
					// GetMinute(2), earlier this year as month-day such as "3-7", older as
					// year-month-day. The flag stops later branches once one matches.
					_choose1IsBreak = false;
					result.Append(@"
");

					// "CreateDate" is looked up although the select list says "createdate";
					// DataRow column names match without regard to case, as do "LinkUrl" and
					// "ImageUrl" below.
					if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
					{
						_choose1IsBreak = true;
						_dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
						if (_dateFormat1 != null)
						{
							result.Append(_dateFormat1.GetHour(2));
							result.Append(@":");
							result.Append(_dateFormat1.GetMinute(2));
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
							result.Append(_dateFormat2.Value.Month.ToString());

							result.Append(@"-");

							result.Append(_dateFormat2.Value.Day.ToString());

						}
					}
					result.Append(@"
");

					if (!_choose1IsBreak)
					{
						_dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
						if (_dateFormat3 != null)
						{
							result.Append(_dateFormat3.Value.Year.ToString());

							result.Append(@"-");

							result.Append(_dateFormat3.Value.Month.ToString());

							result.Append(@"-");

							result.Append(_dateFormat3.Value.Day.ToString());

						}
					}
					result.Append(@"
");

			result.Append(@"
</td>
<td>");

			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ExpirationDate"].ToString());

			result.Append(@"</td>
<td>
");

					// A row with a link URL visits it directly; otherwise the visit goes through
					// ../advertisement.ashx with the row id.
					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString() != "")
					{
						result.Append(@"<a href=""");

						result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString());

						result.Append(@""" target=""_blank"">访问</a>");

					}
					result.Append(@"
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString() == "")
					{
						result.Append(@"<a href=""../advertisement.ashx?id=");

						result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());

						result.Append(@""" target=""_blank"">访问</a>");

					}
					result.Append(@"
</td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");

			// Produces a confirmation call with a URL such as
			// "admin/listadvertisement.ashx?pageno=2&_action=deleteadvertisement&_id=9", keeping
			// the current page and selection.
			result.Append(__actionUrl);

			result.Append(@"=deleteadvertisement&_id=");

			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());

			result.Append(@"')"">删除</a></td>
</tr>
");

		}
		
		/// <summary>
		/// Reads the title of the row at the shared index, so it must be called while
		/// SelectPaging1Rows1Row1 is on that row.
		/// </summary>
		private string HtmlEncode2() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		/// <summary>
		/// Same as SelectPaging1Rows1Row1 except for the stripe class and its own _choose2IsBreak
		/// flag and date fields.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result) {
			result.Append(@"
<tr class=""stripe"">
<td>");

            if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
            {
			result.Append(@"<font color=""green"">▶</font>");

            }

			result.Append(@"</td>
<td class=""title""><a href=""");

			result.Append(_idUrl);

			result.Append(@"=");

			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());

			result.Append(@""">");

			result.Append(HtmlEncode3());

			result.Append(@"</a></td>
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
					{
						result.Append(@"<td class=""yes"">√</td>");
					}
					result.Append(@"
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ImageUrl"].ToString() == "")
					{
						result.Append(@"<td class=""no"">×</td>");
					}
					result.Append(@"
");


					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString() != "")
					{
						result.Append(@"<td class=""yes"">√</td>");
					}
					result.Append(@"
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["MediaUrl"].ToString() == "")
					{
						result.Append(@"<td class=""no"">×</td>");
					}
					result.Append(@"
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
							result.Append(_dateFormat4.GetHour(2));
							result.Append(@":");
							result.Append(_dateFormat4.GetMinute(2));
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
							result.Append(_dateFormat5.Value.Month.ToString());

							result.Append(@"-");

							result.Append(_dateFormat5.Value.Day.ToString());

						}
					}
					result.Append(@"
");

					if (!_choose2IsBreak)
					{
						_dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
						if (_dateFormat6 != null)
						{
							result.Append(_dateFormat6.Value.Year.ToString());

							result.Append(@"-");

							result.Append(_dateFormat6.Value.Month.ToString());

							result.Append(@"-");

							result.Append(_dateFormat6.Value.Day.ToString());

						}
					}
					result.Append(@"
");

			result.Append(@"
</td>
<td>");

			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ExpirationDate"].ToString());

			result.Append(@"</td>
<td>
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString() != "")
					{
						result.Append(@"<a href=""");

						result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString());

						result.Append(@""" target=""_blank"">访问</a>");

					}
					result.Append(@"
");

					if (_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString() == "")
					{
						result.Append(@"<a href=""../advertisement.ashx?id=");

						result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());

						result.Append(@""" target=""_blank"">访问</a>");

					}
					result.Append(@"
</td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");

			result.Append(__actionUrl);

			result.Append(@"=deleteadvertisement&_id=");

			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());

			result.Append(@"')"">删除</a></td>
</tr>
");

		}
		
		/// <summary>
		/// Counterpart of HtmlEncode2 for striped rows.
		/// </summary>
		private string HtmlEncode3() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		/// <summary>
		/// Chooses a window of at most ten page numbers around the current page, then writes the
		/// pager only when there is more than one page. With PageCount 20: PageNo 4 shows 1 to 10;
		/// PageNo 12 shows 7 to 16; PageNo 18 shows 11 to 20 because 18 + 4 is not below 20. With
		/// PageCount 7 all of 1 to 7 show.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result) {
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

					// First and previous links, like next and last below, appear only when there
					// are more than ten pages and the current page is not already at that end.
					if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
					{
						result.Append(@"<a href=""");

						result.Append(GetUrl("pageno", "1"));

						result.Append(@""">首页</a><a href=""");

						result.Append(GetUrl("pageno", _selectPaging1.PrevPageNo.ToString()));

						result.Append(@""">上一页</a>");

					}
					result.Append(@"
");

					_selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
					// Links before the current page start at the window start; the current page is
					// a span, not a link; links after it run to the window end.
					while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
					{
						result.Append(@"<a href=""");

						result.Append(GetUrl("pageno", _selectPaging1PagingNo1PL1No.ToString()));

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

						result.Append(GetUrl("pageno", _selectPaging1PagingNo1PR1No.ToString()));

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

						result.Append(GetUrl("pageno", _selectPaging1.NextPageNo.ToString()));

						result.Append(@""">下一页</a><a href=""");

						result.Append(GetUrl("pageno", _selectPaging1.PageCount.ToString()));

						result.Append(@""">尾页</a>");

					}
					result.Append(@"
</div>
");

			}
		}
		
		private string HtmlEncode4() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		/// <summary>
		/// Writes the edit form for the row named by QueryStringid, or a create form when no such
		/// row exists. Regular rows get every field plus previews; custom rows get title, code and
		/// expiration only. Both forms post to __actionUrl with "=updateadvertisement", which keeps
		/// id so Control3 knows the target.
		/// </summary>
		private void SelectRow1(StringBuilder result) {
			if (BeginSelectRow1())
            {
			result.Append(@"
");

					// The regular and custom blocks test complementary IsCustom values, so exactly
					// one edit form is written.
					if (!Convert.ToBool(_selectRow1["IsCustom"]))
					{
						result.Append(@"
<form name=""advertisement"" method=""post"" action=""");

						result.Append(__actionUrl);

						result.Append(@"=updateadvertisement"" onsubmit=""return CheckAdvertisement();"">
<table style=""float:left"">
<tr><td>类型:</td><td>常规</td></tr>
<tr><td>标题:</td><td><input type=""text"" name=""title"" value=""");

						result.Append(HtmlEncode5());

						result.Append(@""" maxlength=""30"" class=""textbox""/></td></tr>
<tr><td>关键字:</td><td><input type=""text"" name=""keywords"" value=""");

						result.Append(HtmlEncode6());

						result.Append(@""" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td valign=""top"">广告内容简介:</td><td><textarea name=""contentabstract"" >");

						result.Append(HtmlEncode7());

						result.Append(@"</textarea></td></tr>
<tr><td valign=""top"">广告内容:</td><td><textarea name=""content"" >");

						result.Append(HtmlEncode8());

						result.Append(@"</textarea></td></tr>
<tr><td>广告地址:</td><td><input type=""text"" id=""linkurl"" name=""linkurl"" value=""");

						result.Append(_selectRow1["LinkUrl"].ToString());

						result.Append(@""" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectLinkFile('linkurl')"">选择</button></td></tr>
<tr><td>图片地址:</td><td><input type=""text"" id=""imageurl"" name=""imageurl"" value=""");

						result.Append(_selectRow1["ImageUrl"].ToString());

						result.Append(@""" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectImageFile('imageurl')"">选择</button></td></tr>
<tr><td>音频视频地址:</td><td><input type=""text"" id=""mediaurl"" name=""mediaurl"" value=""");

						result.Append(_selectRow1["MediaUrl"].ToString());

						result.Append(@""" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectMediaFile('mediaurl')"">选择</button></td></tr>
<tr><td>音频视频宽度:</td><td><input type=""text"" name=""mediawidth"" value=""");

						result.Append(_selectRow1["MediaWidth"].ToString());

						result.Append(@""" maxlength=""4"" class=""textbox""/></td></tr>
<tr><td>音频视频高度:</td><td><input type=""text"" name=""mediaheight"" value=""");

						result.Append(_selectRow1["MediaHeight"].ToString());

						result.Append(@""" maxlength=""4"" class=""textbox""/></td></tr>
<tr><td>到期时间:</td><td><input type=""text"" name=""expirationdate"" value=""");

						result.Append(_selectRow1["ExpirationDate"].ToString());

						result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">保存修改</button>&nbsp;<a href=""?pageno=0"" target=""_self"">新建广告</a></td></tr>
</table>
</form>
<div style=""float:left"">
");

                    if (_selectRow1["ImageUrl"].ToString() != "")
                    {
						result.Append(@"
<br/><br/>
");

							_choose3IsBreak = false;
							result.Append(@"
");

							// Image paths starting with "upload/" are prefixed with "../" so they
							// resolve from the parent directory; other values are used as written.
							if (!_choose3IsBreak && _selectRow1["ImageUrl"].ToString().StartsWith("upload/"))
							{
								_choose3IsBreak = true;
								result.Append(@"
<img src=""../");

								result.Append(_selectRow1["ImageUrl"].ToString());

								result.Append(@"""/>
");

							}
							result.Append(@"
");

							if (!_choose3IsBreak)
							{
								result.Append(@"
<img src=""");

								result.Append(_selectRow1["ImageUrl"].ToString());

								result.Append(@"""/>
");

							}
							result.Append(@"
");

						result.Append(@"
");

                    }

						result.Append(@"
");

                    if (_selectRow1["MediaUrl"].ToString() != "")
                    {
						result.Append(@"
<br/><br/>
");

							_choose4IsBreak = false;
							result.Append(@"
");

							// Same path rule for the media preview, whose embed also takes the
							// stored width and height.
							if (!_choose4IsBreak && _selectRow1["MediaUrl"].ToString().StartsWith("upload/"))
							{
								_choose4IsBreak = true;
								result.Append(@"
<embed src=""../");

								result.Append(_selectRow1["MediaUrl"].ToString());

								result.Append(@""" width=""");

								result.Append(_selectRow1["MediaWidth"].ToString());

								result.Append(@""" height=""");

								result.Append(_selectRow1["MediaHeight"].ToString());

								result.Append(@""" allowfullscreen=""true"" allowscriptaccess=""always"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>
");

							}
							result.Append(@"
");

							if (!_choose4IsBreak)
							{
								result.Append(@"
<embed src=""");

								result.Append(_selectRow1["MediaUrl"].ToString());

								result.Append(@""" width=""");

								result.Append(_selectRow1["MediaWidth"].ToString());

								result.Append(@""" height=""");

								result.Append(_selectRow1["MediaHeight"].ToString());

								result.Append(@""" allowfullscreen=""true"" allowscriptaccess=""always"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>
");

							}
							result.Append(@"
");

						result.Append(@"
");

                    }

						result.Append(@"
</div>
");

					}
					result.Append(@"
");

			result.Append(@"
");


					if (Convert.ToBool(_selectRow1["IsCustom"]))
					{
						result.Append(@"
<form name=""advertisement"" method=""post"" action=""");

						result.Append(__actionUrl);

						result.Append(@"=updateadvertisement"" onsubmit=""return CheckAdvertisement();"">
<table>
<tr><td>类型:</td><td>自定义代码(可放百度、Google等广告代码)</td></tr>
<tr><td>标题:</td><td><input type=""text"" name=""title"" value=""");

						result.Append(HtmlEncode9());

						result.Append(@""" maxlength=""30"" class=""textbox""/></td></tr>
<tr><td valign=""top"">广告代码:</td><td><textarea name=""content"" >");

						result.Append(HtmlEncode10());

						result.Append(@"</textarea></td></tr>
<tr><td>到期时间:</td><td><input type=""text"" name=""expirationdate"" value=""");

						result.Append(_selectRow1["ExpirationDate"].ToString());

						result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">保存修改</button>&nbsp;<a href=""?iscustom=true&pageno=0"" target=""_self"">新建广告</a></td></tr>
</table>
</form>
");

					}
					result.Append(@"
");

			result.Append(@"
");

                // Table released right after rendering; Dispose later finds _selectRow1 null.
                _selectRow1.Table.Dispose();
                _selectRow1 = null;
            }
            else
            {
			// Fallback when the id matches no row: the same create forms Load writes, except that
			// the regular form's default media width is 700 instead of 984.
			result.Append(@"
");

				if (QueryStringiscustom == null || !Convert.ToBool(QueryStringiscustom))
				{
				result.Append(@"
<form name=""advertisement"" method=""post"" action=""?_action=addadvertisement&pageno=0"" onsubmit=""return CheckAdvertisement();"">
<table>
<tr>
<td>类型:</td>
<td>
<input type=""radio"" name=""iscustom"" value=""false"" checked=""checked""/><label>常规</label>
<input type=""radio"" name=""iscustom"" id=""iscustom"" value=""true"" onclick=""Go('");

				result.Append(_iscustomUrl);

				result.Append(@"=true');""/><label for=""iscustom"">自定义代码(可放百度、Google等广告代码)</label>
</td>
</tr>
<tr><td>标题:</td><td><input type=""text"" name=""title"" maxlength=""30"" class=""textbox""/></td></tr>
<tr><td>关键字:</td><td><input type=""text"" name=""keywords"" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td valign=""top"">广告内容简介:</td><td><textarea name=""contentabstract""></textarea></td></tr>
<tr><td valign=""top"">广告内容:</td><td><textarea name=""content""></textarea></td></tr>
<tr><td>广告地址:</td><td><input type=""text"" id=""linkurl"" name=""linkurl"" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectLinkFile('linkurl')"">选择</button></td></tr>
<tr><td>图片地址:</td><td><input type=""text"" id=""imageurl"" name=""imageurl"" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectImageFile('imageurl')"">选择</button></td></tr>
<tr><td>音频视频地址:</td><td><input type=""text"" id=""mediaurl"" name=""mediaurl"" maxlength=""255"" class=""textbox""/><button type=""button"" onclick=""SelectMediaFile('mediaurl')"">选择</button></td></tr>
<tr><td>音频视频宽度:</td><td><input type=""text"" name=""mediawidth"" value=""700"" maxlength=""4"" class=""textbox""/></td></tr>
<tr><td>音频视频高度:</td><td><input type=""text"" name=""mediaheight"" value=""90"" maxlength=""4"" class=""textbox""/></td></tr>
<tr><td>到期时间:</td><td><input type=""text"" name=""expirationdate"" value=""");

				result.Append(System.DateTime.Now.ToString());

				result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");

				}
				result.Append(@"
");

				if (QueryStringiscustom != null && Convert.ToBool(QueryStringiscustom))
				{
				result.Append(@"
<form name=""advertisement"" method=""post"" action=""?_action=addadvertisement&iscustom=true&pageno=0"" onsubmit=""return CheckAdvertisement();"">
<table>
<tr>
<td>类型:</td>
<td>
<input type=""radio"" name=""iscustom"" id=""iscustom"" value=""false"" onclick=""Go('");

				result.Append(_iscustomUrl);

				result.Append(@"=false');""/><label for=""iscustom"">常规</label>
<input type=""radio"" name=""iscustom"" value=""true"" checked=""checked""/><label>自定义代码(可放百度、Google等广告代码)</label>
</td>
</tr>
<tr><td>标题:</td><td><input type=""text"" name=""title"" maxlength=""30"" class=""textbox""/></td></tr>
<tr><td valign=""top"">广告代码:</td><td><textarea name=""content""></textarea></td></tr>
<tr><td>到期时间:</td><td><input type=""text"" name=""expirationdate"" value=""");

				result.Append(System.DateTime.Now.ToString());

				result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");

				}
				result.Append(@"
");

			result.Append(@"
");

            }
		}
		
		/// <summary>
		/// Loads the editable columns of one advertisement by id. The id goes through int.Parse and
		/// FieldValue.Int before entering the WHERE clause, so a non-numeric id throws instead of
		/// reaching the query. Returns false when db.SelectRow returns null.
		/// </summary>
		private bool BeginSelectRow1() {

            Connection db = _connectionhailiadvertisementserver;
				string tableName = "Advertisement";
				string columnNames = "iscustom,linkurl,imageurl,mediaurl,mediawidth,mediaheight,expirationdate,title,keywords,contentabstract,content";
				string where = "id=" + FieldValue.Int(db.Type, int.Parse(QueryStringid));
				string orderBy = "";
				string absoluteIdentityColumnName = "ID";

			string selectRow1SQL = SqlString.SelectRow(db.Type, tableName, columnNames, where, orderBy, absoluteIdentityColumnName);
			_selectRow1 = db.SelectRow(selectRow1SQL);
			return _selectRow1 != null;

		}
		
		/// <summary>
		/// HtmlEncode5 to HtmlEncode10 encode stored text before it goes into an attribute or a
		/// textarea, so quotes or markup in the data stay text inside that element.
		/// </summary>
		private string HtmlEncode5() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectRow1["Title"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		private string HtmlEncode6() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectRow1["Keywords"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		private string HtmlEncode7() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectRow1["ContentAbstract"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		private string HtmlEncode8() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectRow1["Content"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		private string HtmlEncode9() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectRow1["Title"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		private string HtmlEncode10() {
			StringBuilder hecontent = new StringBuilder();
			hecontent.Append(_selectRow1["Content"].ToString());
			return HttpUtility.HtmlEncode(hecontent.ToString());
		}
		
		/// <summary>
		/// Returns the search filter, or null for no filter; a keyword that is blank after trimming
		/// also gives null. Otherwise the trimmed term is passed through FieldValue.Format, wrapped
		/// in "%" on both sides, quoted by FieldValue.String and matched with LIKE against title,
		/// keywords, abstract and content. The same filter feeds the count and page queries, so
		/// paging counts only matching rows.
		/// </summary>
		private string GetWhere() {

            // The connection type is read from the pool by name rather than from the open
            // connection; both refer to "hailiadvertisementserver".
            ConnectionType ct = ConnectionPool.GetConnectionType("hailiadvertisementserver");
            string nextWhere = null;

            if (!string.IsNullOrEmpty(_requestkeyword))
            {
                string keyword = _requestkeyword.Trim();
                if (keyword != "")
                {
                    string keywordValue = FieldValue.String(ct, "%" + FieldValue.Format(ct, keyword) + "%");
                    nextWhere = "Title like " + keywordValue +
                        " or Keywords like " + keywordValue +
                        " or ContentAbstract like " + keywordValue +
                        " or Content like " + keywordValue;
                }
            }

			return nextWhere;
		}
	}
}
