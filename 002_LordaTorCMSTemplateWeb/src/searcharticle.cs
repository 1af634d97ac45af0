/*
 * Builds an HTML search-results page for one site as text in Result. A caller sets the QueryString
 * and Form fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load, which
 * merges the request values into _requestkeyword and _requestpageno, empties Result and passes it
 * to DataRow1. DataRow1 writes the page shell from the site row, calling DataTable1 for the
 * channel menu and DataPaging1 for the article list and pager, and the pager builds its links
 * through GetUrl. Row indexes and data objects are instance fields read by the small HtmlEncode
 * helpers, so these methods depend on being called in this nested order within one generation
 * pass.
 */
using System;
using System.Text;
using LordaTor.CMS;
using LordaTor;

namespace LordaTor.CMSTemplate.Web
{
    /// <summary>
    /// 站内文章搜索页:按关键字分页列出全站文章(模板页 searcharticle.esp 编译所得类)
    /// </summary>
    public class searcharticle : IDisposable
    {
        /// <summary>
        /// Output buffer for every generation. Load empties this same object rather than replacing
        /// it, so a reference returned by an earlier call will show the next generation's content.
        /// </summary>
        public StringBuilder Result = new StringBuilder(7298);
        /// <summary>
        /// Raw query-string values, set by the caller before generating. Every data call parses
        /// QueryStringsiteid with int.Parse, so it must hold an integer: null throws
        /// ArgumentNullException and other text throws FormatException. DataPaging1 also parses
        /// QueryStringpageno as the requested page, and GetUrl reads it in static mode when a base
        /// file name is set.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringpageno;
        public string QueryStringkeyword;
        /// <summary>
        /// Posted form values. When not null, each one overrides the matching query-string value in
        /// Load, and multiple entries are joined with commas.
        /// </summary>
        public string[] Formkeyword;
        public string[] Formpageno;
        
        /// <summary>
        /// Effective keyword and page number after Load has merged query-string and form input.
        /// They are null when neither source was set, and GetUrl carries them into generated links.
        /// </summary>
        private string _requestkeyword;
        private string _requestpageno;
        
        /// <summary>
        /// Path prefixes written directly before relative asset names such as images/logo.ico and
        /// css/utility.css, so each must end with its own separator.
        /// </summary>
        private string _sitePath;
        private string _applicationPath;
        /// <summary>
        /// Chooses which URL format GetUrl produces; each Generate method sets it before calling
        /// Load.
        /// </summary>
        private bool _isStaticMode;
        
        /// <summary>
        /// Static-mode naming. Without a base file name, GetUrl spells siteid, keyword and pageno
        /// into the name; with one, only the page number is appended.
        /// </summary>
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        
        public searcharticle(string sitePath, string applicationPath)
        {
            _sitePath = sitePath;
            _applicationPath = applicationPath;
        }
        
        /// <summary>
        /// Runs the same cleanup as Dispose when the object was never disposed; Dispose()
        /// suppresses this finalizer afterwards.
        /// </summary>
        ~searcharticle()
        {
            Dispose(false);
        }
        
        /// <summary>
        /// Data holders for one generation. DataRow1 and DataTable1 dispose and null their fields
        /// after writing, so Dispose finds those two set only if a pass stopped partway.
        /// </summary>
        private System.Data.DataRow _dataRow1;
        private System.Data.DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Index of the current channel row, read by DataTable1Rows1Row1 and HtmlEncode5 instead of
        /// being passed as a parameter.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        /// <summary>
        /// Public, unlike the other data fields; holds the search result object whose PageNo,
        /// PageCount, RowsCount and Value rows drive the listing and the pager.
        /// </summary>
        public DataPaging _dataPaging1;
        private string _dataPaging1Order;
        /// <summary>
        /// Bounds of the numbered page window computed by DataPaging1PagingNo1, plus the loop
        /// counters for the links left (PL1) and right (PR1) of the current page.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Converted creation date of the article row being written.
        /// </summary>
        private DateTime _dateFormat1;
        
        /// <summary>
        /// Releases the site row's table, the channel table and the paging object when they are
        /// still held. isDisposing is not read, so the finalizer path does the same work.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
			if (_dataRow1 != null)
            {
                // A DataRow is not disposable itself, so its owning Table is disposed instead.
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
			if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose();
                _dataPaging1 = null;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after cleanup stops the finalizer from running
            // Dispose(false) a second time.
            GC.SuppressFinalize(this);
        }
        
        public StringBuilder GenerateActivePage()
        {
            // Active mode makes GetUrl emit query strings starting with ? instead of file names.
            _isStaticMode = false;
            Load();
            return Result;
        }
        
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            // A null base name falls back to the fixed name searcharticle and switches GetUrl to
            // the format that spells out siteid, keyword and pageno.
            if (baseFileName == null)
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "searcharticle";
            }
            else
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            _generateFileExtension = extension;
            
            Load();
            // fileName is derived after Load, so it reflects the merged keyword and page. Example
            // with no base name, siteid 3, keyword x, pageno 2 and extension .html:
            // searcharticlesiteid3keywordxpageno2.html.
            fileName = GetUrl(null, null);
            return Result;
        }
        
        private void Load()
        {
            // Form values are applied after query-string values, so a posted keyword or page
            // number wins. Example: query keyword a with form keyword [b, c] gives b,c.
            if (QueryStringkeyword != null)
            {
                _requestkeyword = QueryStringkeyword;
            }
            if (Formkeyword != null)
            {
                _requestkeyword = string.Join(",", Formkeyword);
            }
            if (QueryStringpageno != null)
            {
                _requestpageno = QueryStringpageno;
            }
            if (Formpageno != null)
            {
                _requestpageno = string.Join(",", Formpageno);
            }
            
            // Result is emptied rather than reallocated, so the same instance can generate more
            // than once.
            StringBuilder result = Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            
            DataRow1(result);
        }
        
        /// <summary>
        /// Builds a link to this page with one parameter replaced. key names siteid, keyword or
        /// pageno and value is its new value; the other parameters keep their current request
        /// values. A null key means the current page itself. A non-null key with a null value
        /// leaves that parameter out, which the jump form relies on to append its own page number.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string URL;
            
            if (_isStaticMode)
            {
                URL = _generateBaseFileName;
                // With a caller-supplied base name, only the page number is encoded, and page 1
                // maps to the base name itself. Example: base news/, key pageno, value 3 and
                // extension .htm give news/indexpageno3.htm. Value 1 gives news/ with no
                // extension, because a name ending in / is left as a directory.
                if (_hasBaseFileName)
                {
                    if (key == "pageno")
                    {
                        if (value != null && value != "1")
                        {
                            // index is inserted when the base is empty or ends in /, so the page
                            // suffix never stands as a bare name.
                            if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
                            {
                                URL += "index";
                            }
                            URL += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1")
                    {
                        if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
                        {
                            URL += "index";
                        }
                        URL += "pageno" + QueryStringpageno;
                    }
                    
                    // There are three endings. A null key yields a full file name with extension.
                    // A null value yields a name without extension, for the jump form. Otherwise
                    // an empty name becomes . and only names not ending in / get the extension.
                    if (key == null)
                    {
                        if (URL == "" || URL[URL.Length - 1] == '/')
                        {
                            URL += "index";
                        }
                        URL += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        if (URL == "" || URL[URL.Length - 1] == '/')
                        {
                            URL += "index";
                        }
                    }
                    else
                    {
                        if (URL == "")
                        {
                            URL = ".";
                        }
                        else
                        {
                            if (URL[URL.Length - 1] != '/')
                            {
                                URL += _generateFileExtension;
                            }
                        }
                    }
                }
                else
                {
                    // Without a base name, each present parameter is appended as its name plus its
                    // value with no separators, and the keyword is URL-encoded. Page 1 is omitted,
                    // so page 1 and no page produce the same name.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            URL += "siteid" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringsiteid))
                    {
                        URL += "siteid" + QueryStringsiteid;
                    }
                    
                    if (key == "keyword")
                    {
                        if (value != null)
                        {
                            URL += "keyword" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(_requestkeyword))
                    {
                        URL += "keyword" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
                    }
                    
                    if (key == "pageno")
                    {
                        if (value != null && value != "1")
                        {
                            URL += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(_requestpageno) && _requestpageno != "1")
                    {
                        URL += "pageno" + _requestpageno;
                    }
                    
                    // The extension is skipped only when a key is given with a null value, which
                    // leaves a prefix for the jump form.
                    if (key == null || value != null)
                    {
                        URL += _generateFileExtension;
                    }
                }
            }
            else
            {
                // Active mode builds a query string, and firstQueryString decides between a bare
                // name and an & separator. Example: siteid 3, keyword a b, key pageno and value 2
                // give ?siteid=3&keyword=a+b&pageno=2. Parameters are kept whenever they are not
                // null, even when empty, and unlike static mode page 1 stays in the link.
                URL = "?";
                bool firstQueryString = true;
                if (key == "siteid")
                {
                    if (value != null)
                    {
                        firstQueryString = false;
                        URL += "siteid=" + value;
                    }
                }
                else if (QueryStringsiteid != null)
                {
                    firstQueryString = false;
                    URL += "siteid=" + QueryStringsiteid;
                }
                
                if (key == "keyword")
                {
                    if (value != null)
                    {
                        if (firstQueryString)
                        {
                            firstQueryString = false;
                            URL += "keyword=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            URL += "&keyword=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if (_requestkeyword != null)
                {
                    if (firstQueryString)
                    {
                        firstQueryString = false;
                        URL += "keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                    {
                        URL += "&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
                
                // With a null value the page parameter is dropped entirely; the jump form then
                // appends &pageno=n in the browser.
                if (key == "pageno")
                {
                    if (value != null)
                    {
                        if (firstQueryString)
                        {
                            firstQueryString = false;
                            URL += "pageno=" + value;
                        }
                        else
                        {
                            URL += "&pageno=" + value;
                        }
                    }
                }
                else if (_requestpageno != null)
                {
                    if (firstQueryString)
                    {
                        firstQueryString = false;
                        URL += "pageno=" + _requestpageno;
                    }
                    else
                    {
                        URL += "&pageno=" + _requestpageno;
                    }
                }
            }
            
            return URL;
        }
        
        /// <summary>
        /// Loads the site row and writes the whole document. When GetSite returns null, nothing is
        /// appended and Result stays empty. The row's fields feed the title, logo, menu links,
        /// banner and footer.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            // Every section below reads _dataRow1, so it must be loaded before DataTable1 or
            // DataPaging1 run.
            _dataRow1 = Data.GetSite(int.Parse(QueryStringsiteid));
            if (_dataRow1 != null)
            {
                result.Append("\r\n");
                result.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">\r\n");
                result.Append("<html>\r\n");
                result.Append("<head>\r\n");
                result.Append("<title>");
                result.Append(HtmlEncode1());
				result.Append("</title>\r\n");
                result.Append("<meta name=\"keywords\" content=\"");
                result.Append(HtmlEncode2());
				result.Append("\"/>\r\n");
                result.Append("<meta name=\"description\" content=\"");
                result.Append(HtmlEncode3());
				result.Append("\"/>\r\n");
                result.Append("<link rel=\"shortcut icon\" href=\"");
                result.Append(this._sitePath);
				result.Append("images/logo.ico\"/>\r\n");
                result.Append("<link rel=\"stylesheet\" href=\"");
                result.Append(this._applicationPath);
				result.Append("css/utility.css\"/>\r\n");
                result.Append("</head>\r\n");
                result.Append("<body class=\"upbody\">\r\n");
                result.Append("<table width=\"100%\" border=\"0\" class=\"maintab\">\r\n");
                result.Append("\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td colspan=\"2\">\r\n");
                result.Append("<table id=\"header\">\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td><a href=\"");
                result.Append(_dataRow1["Url"].ToString());
				result.Append("\">");
                // The two checks are exclusive. An empty ImageUrl shows the default logo from the
                // application path; any other value shows the site's own image.
                if (_dataRow1["ImageUrl"].ToString() == "")
                {
                    result.Append("<img src=\"");
                    result.Append(this._applicationPath);
					result.Append("images/logo.gif\"/>");
                }
                if (_dataRow1["ImageUrl"].ToString() != "")
                {
                    result.Append("<img src=\"");
                    result.Append(_dataRow1["ImageUrl"].ToString());
					result.Append("\"/>");
                }
                result.Append("</a></td>\r\n");
                result.Append("<td align=\"right\">\r\n");
                // The search box posts a field named keyword to searcharticle.ashx, with siteid
                // kept in the action's query string. HtmlEncode4 refills the box with the current
                // keyword.
                result.Append("<form method=\"post\" action=\"");
                result.Append(this._applicationPath);
                result.Append("searcharticle.ashx?siteid=");
                result.Append(this.QueryStringsiteid);
				result.Append("\">\r\n");
                result.Append("<input type=\"text\" name=\"keyword\" value=\"");
                result.Append(HtmlEncode4());
                result.Append("\" size=\"14\"/><button type=\"submit\">搜索</button>\r\n");
                result.Append("</form>\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("</table>\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td class=\"maintd\" valign=\"top\">\r\n");
                result.Append("\r\n");
                result.Append("<table align=\"center\" border=\"0\" class=\"menu\">\r\n");
				result.Append("<tr><td class=\"button\"><a href=\"");
                result.Append(_dataRow1["Url"].ToString());
                result.Append("\">&nbsp;&nbsp;首页</a></td></tr>\r\n");
                // The channel rows go inside the menu table, after the home link and before the
                // closing decoration rows.
                DataTable1(result);
                result.Append("\r\n");
                result.Append("<tr><td class=\"other\"></td></tr>\r\n");
                result.Append("<tr><td class=\"sbutton\"></td></tr>\r\n");
                result.Append("<tr><td class=\"bottoma\"></td></tr>\r\n");
                result.Append("<tr><td class=\"bottomb\"></td></tr>    	\r\n");
                result.Append("</table>\r\n");
                result.Append("<br/><br/><br/>\r\n");
                result.Append("\r\n");
                result.Append("</td>\r\n");
                result.Append("<td class=\"maintd2\" valign=\"top\">\r\n");
                result.Append("\r\n");
                if (_dataRow1["ImageUrl"].ToString() != "")
                {
                    result.Append("<p class=\"banner\"><a href=\"");
                    result.Append(_dataRow1["Url"].ToString());
                    result.Append("\"><img src=\"");
                    result.Append(_dataRow1["ImageUrl"].ToString());
					result.Append("\"/></a></p>");
                }
                result.Append("\r\n");
                result.Append("\r\n");
                // Exactly one of these two branches runs. A null or empty keyword shows a prompt
                // with no search; any other keyword runs the article search.
                if (string.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("\r\n");
                    result.Append("<table class=\"bar\">\r\n");
                    result.Append("<tr>\r\n");
                    result.Append("<td>\r\n");
                    result.Append("<span class=\"location\"><a href=\"");
                    result.Append(_dataRow1["Url"].ToString());
					result.Append("\">首页</a> &gt; 搜索结果</span>\r\n");
                    result.Append("</td>\r\n");
                    result.Append("</tr>\r\n");
                    result.Append("</table>\r\n");
                    result.Append("<div class=\"content\">\r\n");
                    result.Append("请输入要搜索的关键词\r\n");
                    result.Append("</div>\r\n");
                }
                result.Append("\r\n");
                if (!string.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("\r\n");
                    DataPaging1(result);
                    result.Append("\r\n");
                }
                result.Append("\r\n");
                result.Append("\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td></td>\r\n");
                result.Append("<td>\r\n");
                result.Append("<hr/>\r\n");
                result.Append("<table border=\"0\" width=\"100%\">\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td valign=top>\r\n");
                result.Append("<p class=\"tplain\">\r\n");
                result.Append(_dataRow1["CopyRight"].ToString());   
                result.Append("\r\n");
                if (_dataRow1["ICP"].ToString() != "")
                {
                    result.Append("&nbsp;&nbsp;<a href=\"http://www.miibeian.gov.cn/\" target=\"_blank\">");
                    result.Append(_dataRow1["ICP"].ToString());
                    result.Append("</a>");
                }
                result.Append("\r\n");
                result.Append("</p>\r\n");
                result.Append("</td>\r\n");
                result.Append("<td align=\"right\">");
                result.Append(_dataRow1["TrackingCodes"].ToString());
				result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("</table>\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("\r\n");
                result.Append("</table>\r\n");
                result.Append("</body>\r\n");
                result.Append("</html>\r\n");
                // Disposing and nulling here leaves nothing of the site row for Dispose after a
                // completed pass.
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }
		
		/// <summary>
		/// Title text is the keyword, a spaced dash, then the site's FullName, HTML-encoded
		/// together. Example: keyword cms and FullName Demo give cms - Demo. A null keyword appends
		/// nothing, leaving - Demo.
		/// </summary>
		private string HtmlEncode1()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            result.Append(" - ");
            result.Append(_dataRow1["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		/// <summary>
		/// Keywords meta content is the keyword and FullName joined by a comma, for example
		/// cms,Demo.
		/// </summary>
		private string HtmlEncode2()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            result.Append(",");
            result.Append(_dataRow1["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		/// <summary>
		/// Builds the same text as HtmlEncode2, here for the description meta tag.
		/// </summary>
		private string HtmlEncode3()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            result.Append(",");
            result.Append(_dataRow1["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		/// <summary>
		/// Encodes the keyword for the value attribute of the search box; HtmlEncode turns a double
		/// quote into &amp;quot;.
		/// </summary>
		private string HtmlEncode4()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
        /// <summary>
        /// Fetches the site's top channels and writes one menu row per channel; a null or empty
        /// table writes nothing. The table is disposed and the field nulled in either case.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = Data.GetChannelTop(int.Parse(QueryStringsiteid), 0, true, 0);
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append("\r\n");
                _dataTable1Rows1RowIndex = 0;
                // The loop advances the shared index field because DataTable1Rows1Row1 and
                // HtmlEncode5 read the current row through it.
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
        /// Writes one menu row that links the channel's Url, with its FullName encoded by
        /// HtmlEncode5.
        /// </summary>
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            result.Append("<tr><td class=\"button\"><a href=\"");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
			result.Append("\">&nbsp;&nbsp;");
            result.Append(HtmlEncode5());
            result.Append("</a></td></tr>\r\n");
        }
		
		private string HtmlEncode5()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
        
        /// <summary>
        /// Runs the keyword search for the site and writes either the location bar, pager and
        /// result rows, or a not-found message. Only QueryStringpageno is read for the page: it is
        /// parsed as an integer, and null means page 1.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            _dataPaging1 = Data.GetArticlePaging(int.Parse(QueryStringsiteid), false, _requestkeyword, (string) null, 20, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging1Order = "";
            // A RowsCount above zero selects the listing. Zero, or a null paging object, falls to
            // the not-found branch, which echoes the keyword through HtmlEncode8.
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                result.Append("\r\n");
                result.Append("<table class=\"bar\">\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td>\r\n");
                result.Append("<span class=\"location\"><a href=\"");
                result.Append(_dataRow1["Url"].ToString());
				result.Append("\">首页</a> &gt; 搜索结果</span>\r\n");
                DataPaging1PagingNo1(result);
                result.Append("\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("</table>\r\n");
                _dataPaging1Rows1RowIndex = 0;
                // Rows come from _dataPaging1.Value and are indexed by the shared row index, which
                // DataPaging1Rows1Row1, HtmlEncode6 and HtmlEncode7 also use.
                while (_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
                {
                    DataPaging1Rows1Row1(result);
                    _dataPaging1Rows1RowIndex++;
                }
                result.Append("\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("\r\n");
                result.Append("<table class=\"bar\">\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td>\r\n");
                result.Append("<span class=\"location\"><a href=\"");
                result.Append(_dataRow1["Url"].ToString());
				result.Append("\">首页</a> &gt; 搜索结果</span>\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("</table>\r\n");
                result.Append("<div class=\"content\">\r\n");
                result.Append("没有找到与“<font color=\"#c60a00\">");
                result.Append(HtmlEncode8());
				result.Append("</font>”相关的文章\r\n");
                result.Append("</div>\r\n");
            }
            // Disposed only after the pager and all rows are written, since both read from it
            // until here.
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose();
            }
        }
        
        /// <summary>
        /// Computes a window of at most ten page numbers around the current page, then writes the
        /// pager only when there is more than one page.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            // With more than ten pages the window is ten wide. PageCount 30 with PageNo 12 gives 8
            // to 17. PageNo 27 gives 21 to 30, because 27 + 5 is not below 30. PageNo 3 gives 1 to
            // 10. With ten or fewer pages the window runs from 1 to PageCount.
            if (_dataPaging1.PageCount > 10)
            {
                if (_dataPaging1.PageNo > 5)
                {
                    if (_dataPaging1.PageNo + 5 < _dataPaging1.PageCount)
                    {
                        _dataPaging1PagingNo1BeginNo = _dataPaging1.PageNo - 4;
                        _dataPaging1PagingNo1EndNo = _dataPaging1PagingNo1BeginNo + 9;
                    }
                    else
                    {
                        _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
                        _dataPaging1PagingNo1BeginNo = _dataPaging1PagingNo1EndNo - 9;
                    }
                }
                else
                {
                    _dataPaging1PagingNo1BeginNo = 1;
                    _dataPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                _dataPaging1PagingNo1BeginNo = 1;
                _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
            }
            if (_dataPaging1.PageCount > 1)
            {
                result.Append("\r\n");
                result.Append("<span>\r\n");
                result.Append("翻页:\r\n");
                // First and previous links appear only when there are more than ten pages and the
                // current page is not 1; smaller sets rely on the numbered links alone.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", "1"));
                    result.Append("\">首页</a>&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>&nbsp;");
				}
                result.Append("\r\n");
                // Pages before the current one are links, the current page is plain text, and
                // pages after it up to the window end are links again. Example: window 8 to 17 on
                // page 12 links 8 to 11 and 13 to 17.
                _dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
                while (_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1PagingNo1PL1No.ToString()));
					result.Append("\">");
                    result.Append(_dataPaging1PagingNo1PL1No.ToString());
					result.Append("</a>&nbsp;");
                    _dataPaging1PagingNo1PL1No++;
                } 
                result.Append(_dataPaging1.PageNo.ToString());
				result.Append("&nbsp;");
                _dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
                while (_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1PagingNo1PR1No.ToString()));
					result.Append("\">");
                    result.Append(_dataPaging1PagingNo1PR1No.ToString());
					result.Append("</a>&nbsp;");
                    _dataPaging1PagingNo1PR1No++;
                } 
                result.Append("\r\n");
                // Next and last links mirror the first and previous rule: they need more than ten
                // pages and a current page other than the last.
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a>&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>&nbsp;");
                }
                result.Append("\r\n");
                // The jump form appears only with more than ten pages. Its id and its input name
                // are both pageno. The onsubmit check accepts a value above 0, up to PageCount and
                // different from the current page, and appends &pageno=value to the action that
                // GetUrl built with a null value. Any other value returns false, which cancels the
                // post. The box starts filled with PageCount.
                if (_dataPaging1.PageCount > 10)
                {
                    result.Append("<form id=\"");
                    result.Append("pageno");
                    result.Append("\" action=\"");
                    result.Append(GetUrl("pageno", null));
                    result.Append("\" method=\"post\" onsubmit=\"if(document.getElementById('");
                    result.Append("pageno");
                    result.Append("').");
                    result.Append("pageno");
                    result.Append(".value>0&&document.getElementById('");
                    result.Append("pageno");
                    result.Append("').");
                    result.Append("pageno");
                    result.Append(".value<=");
                    result.Append(_dataPaging1.PageCount.ToString());
					result.Append("&&document.getElementById('");
                    result.Append("pageno");
                    result.Append("').");
                    result.Append("pageno");
                    result.Append(".value!=");
                    result.Append(_dataPaging1.PageNo.ToString());
					result.Append("){document.getElementById('");
                    result.Append("pageno");
                    result.Append("').action+='&pageno='+document.getElementById('");
                    result.Append("pageno");
                    result.Append("').");
                    result.Append("pageno");
                    result.Append(".value;}else{return false;}\"><input name=\"");
                    result.Append("pageno");
                    result.Append("\" type=\"text\" value=\"");
                    result.Append(_dataPaging1.PageCount.ToString());
					result.Append("\" size=\"5\"/><button type=\"submit\">跳页</button></form>");
                }
                result.Append("\r\n");
                result.Append("</span>\r\n");
            }
        }
        
        /// <summary>
        /// Writes one result row: a thumbnail cell only when ImageUrl is non-empty, then the
        /// encoded title linked to Url in a new window, the creation date, and an encoded summary
        /// paragraph only when Summary is non-empty.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            result.Append("<table class=\"row\" width=\"100%\" border=\"0\" cellpadding=\"4\" cellspacing=\"0\">\r\n");
            result.Append("<tr>\r\n");
            if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
            {
                result.Append("<td width=\"10\"><a href=\"");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Url"].ToString());
                result.Append("\" target=\"_blank\"><img src=\"");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString());
				result.Append("\"/></a></td>");
            }
            result.Append("\r\n");
            result.Append("<td>\r\n");
            result.Append("<a href=\"");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Url"].ToString());
			result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode6());
            result.Append("</a><font class=\"datetime\"><nobr>");
            // CreateDate goes through Convert.ToDateTime and then ConvertTimeZone with the +08:00
            // argument. The date is written as year-month-day only when the result is not null.
            _dateFormat1 = DateTime.ConvertTimeZone(Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]), "+08:00", "");
            if (_dateFormat1 != (DateTime)null)
            {
                result.Append(_dateFormat1.Value.Year.ToString());
                result.Append("-");
                result.Append(_dateFormat1.GetMonth(2));
                result.Append("-");
                result.Append(_dateFormat1.GetDay(2));
            }
            result.Append("</nobr></font>\r\n");
            if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Summary"].ToString() != "")
            {
                result.Append("<p>");
                result.Append(HtmlEncode7());
				result.Append("</p>");
            }
            result.Append("\r\n");
            result.Append("</td>\r\n");
            result.Append("</tr>\r\n");
            result.Append("</table>\r\n");
        }
		
		/// <summary>
		/// Title and Summary are HTML-encoded, while the row's Url and ImageUrl are written as
		/// stored.
		/// </summary>
		private string HtmlEncode6()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		private string HtmlEncode7()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Summary"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		/// <summary>
		/// Encodes the keyword shown in the not-found message. This branch runs only for a
		/// non-empty keyword, so the message always contains text.
		/// </summary>
		private string HtmlEncode8()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
    }
}
