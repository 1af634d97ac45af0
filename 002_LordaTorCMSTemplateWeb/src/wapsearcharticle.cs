/*
 * Builds a mobile search-results HTML page for one site into a StringBuilder, for either a live
 * request or a static file. The caller fills the public query-string and form fields and then
 * calls GenerateActivePage or GenerateStaticPage. Each of these sets the mode, and then Load
 * merges the request values and clears Result. DataRow1 then writes the page, calling DataTable1
 * for the channel menu and DataPaging1 for the result list and pager. GetUrl builds the page links
 * from that shared request state, as a query string in live mode or as a file name in static mode.
 * Data objects sit in fields during rendering so the per-row helpers can read them by index, and
 * each is disposed when its section ends.
 */
using System;
using System.Text;
using LordaTor.CMS;
using LordaTor;

namespace LordaTor.CMSTemplate.Web
{
    public class wapsearcharticle : IDisposable
    {
        /// <summary>
        /// Holds the whole page. Load empties it before each render, so one instance can render
        /// more than once and callers get back this same builder each time.
        /// </summary>
        public StringBuilder Result = new StringBuilder(7298);
        /// <summary>
        /// Set by the caller before rendering. The site id must parse as an integer, because
        /// DataRow1, DataTable1 and DataPaging1 pass it to int.Parse, which throws on null or
        /// non-numeric text.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringpageno;
        public string QueryStringkeyword;
        /// <summary>
        /// When set, the form arrays override the matching query-string values in Load. Several
        /// values are joined with commas, so {"a","b"} becomes "a,b".
        /// </summary>
        public string[] Formkeyword;
        public string[] Formpageno;
        
        /// <summary>
        /// Merged request values from Load. The keyword decides whether results or a prompt is
        /// shown, and both values feed the links GetUrl builds.
        /// </summary>
        private string _requestkeyword;
        private string _requestpageno;
        
        private string _sitePath;
        private string _applicationPath;
        /// <summary>
        /// Chosen by whichever Generate method is called. GetUrl reads it to choose between
        /// query-string links and file-name links.
        /// </summary>
        private bool _isStaticMode;
        
        /// <summary>
        /// Static-mode naming. With a caller-supplied base name, only the page number goes into
        /// file names. Without one, the default base gets siteid, keyword and pageno appended.
        /// </summary>
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;
        
        /// <summary>
        /// Both paths are joined directly to relative names such as "images/logo.ico" and
        /// "css/utility.css", so each needs a trailing '/' to form a separate path segment.
        /// </summary>
        public wapsearcharticle(string sitePath, string applicationPath)
        {
            _sitePath = sitePath;
            _applicationPath = applicationPath;
        }
        
        ~wapsearcharticle()
        {
            Dispose(false);
        }
        
        /// <summary>
        /// The current site row and its menu table, plus the row index that the per-row helpers
        /// read instead of taking a parameter.
        /// </summary>
        private System.Data.DataRow _dataRow1;
        private System.Data.DataTable _dataTable1;
        private string _dataTable1Order;
        private int _dataTable1Rows1RowIndex;
        /// <summary>
        /// The search result page. Its Value table holds the rows, and PageNo, PageCount,
        /// PrevPageNo and NextPageNo drive the pager.
        /// </summary>
        public DataPaging _dataPaging1;
        private string _dataPaging1Order;
        /// <summary>
        /// Bounds of the numbered page links and the loop counters PL1No and PR1No used while
        /// writing them.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        private int _dataPaging1Rows1RowIndex;
        private DateTime _dateFormat1;
        
        /// <summary>
        /// Releases each data object still held in a field. The render methods null the row and
        /// menu fields when they finish, so this covers a render that stopped early. isDisposing is
        /// not checked, so the finalizer path does the same work.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
			if (_dataRow1 != null)
            {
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
            GC.SuppressFinalize(this);
        }
        
        public StringBuilder GenerateActivePage()
        {
            // The mode must be set before Load, because rendering calls GetUrl for the pager
            // links.
            _isStaticMode = false;
            Load();
            return Result;
        }
        
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            // A null base name selects the default name "wapsearcharticle" and the per-parameter
            // naming in GetUrl.
            if (baseFileName == null)
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "wapsearcharticle";
            }
            else
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            _generateFileExtension = extension;
            
            Load();
            // The file name is built after Load so it reflects the merged request values. A null
            // key overrides no parameter, so the extension is appended.
            fileName = GetUrl(null, null);
            return Result;
        }
        
        private void Load()
        {
            // Form values are read after query-string values, so they win when both are present.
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
            
            // The existing builder is cleared in place rather than replaced, so a reference kept
            // from an earlier call shows the new page.
            StringBuilder result = Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            
            DataRow1(result);
        }
        
        /// <summary>
        /// Builds a link that keeps the current request values except the one named by key, which
        /// is replaced by value. A null value drops that parameter. A null key keeps everything
        /// and, in static mode, yields the page's own file name.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string URL;
            
            if (_isStaticMode)
            {
                URL = _generateBaseFileName;
                if (_hasBaseFileName)
                {
                    // Only the page number is encoded here. An empty or '/'-ending base gets
                    // "index" so the name is not a bare directory. For example, base "search/"
                    // with GetUrl("pageno","3") and extension ".html" gives
                    // "search/indexpageno3.html".
                    if (key == "pageno")
                    {
                        // Page "1" and a null or empty page add nothing, so page 1 shares the base
                        // name.
                        if (value != null && value != "1")
                        {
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
                    
                    if (key == null)
                    {
                        // A null key means the page's own name, which always gets the extension.
                        // For example, base "search/" on page 1 gives "search/index.html".
                        if (URL == "" || URL[URL.Length - 1] == '/')
                        {
                            URL += "index";
                        }
                        URL += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        // A key with a null value gets "index" if needed but no extension. The
                        // jump form's action is built this way.
                        if (URL == "" || URL[URL.Length - 1] == '/')
                        {
                            URL += "index";
                        }
                    }
                    else
                    {
                        // If the value added nothing, the base is left alone. An empty base
                        // becomes ".", and a '/'-ending base stays a directory link: base
                        // "search/" with page "1" gives "search/". Otherwise the extension is
                        // added.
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
                    // Without a base name, each parameter is appended as its name followed by its
                    // value, in the fixed order siteid, keyword, pageno, with the keyword
                    // URL-encoded. For example, siteid "3", keyword "news", GetUrl("pageno","2")
                    // and extension ".html" give "wapsearcharticlesiteid3keywordnewspageno2.html".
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
                    
                    // The extension is left off only when a key is given with a null value.
                    if (key == null || value != null)
                    {
                        URL += _generateFileExtension;
                    }
                }
            }
            else
            {
                // Live mode builds a relative query string starting with "?", and firstQueryString
                // decides between no separator and "&". For example, siteid "3", keyword "a b" and
                // GetUrl("pageno","2") give "?siteid=3&keyword=a+b&pageno=2". Unlike static mode,
                // a current value is kept even when empty, and page "1" is written out.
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
                
                // A null value drops pageno entirely. The jump form relies on this, and its script
                // appends "&pageno=" itself.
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
        /// Writes the whole page for the site found by id. If GetSite returns null, nothing is
        /// appended and Result stays empty. Site fields go into the markup as stored, while keyword
        /// text passes through the HtmlEncode helpers.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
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
                result.Append(_dataRow1["WapUrl"].ToString());
				result.Append("\">");
                // The two ImageUrl checks are exclusive, and an empty value falls back to the
                // application's default logo.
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
                // The input is named keyword and posts to the handler, with siteid in the action's
                // query string. Load picks up a posted keyword from Formkeyword.
                result.Append("<form method=\"post\" action=\"");
                result.Append(this._applicationPath);
                result.Append("wapsearcharticle.ashx?siteid=");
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
                result.Append(_dataRow1["WapUrl"].ToString());
                result.Append("\">&nbsp;&nbsp;首页</a></td></tr>\r\n");
                // Channel rows are appended inside the menu table, after the home link.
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
                // The banner is written only for a site with its own image.
                if (_dataRow1["ImageUrl"].ToString() != "")
                {
                    result.Append("<p class=\"banner\"><a href=\"");
                    result.Append(_dataRow1["WapUrl"].ToString());
                    result.Append("\"><img src=\"");
                    result.Append(_dataRow1["ImageUrl"].ToString());
					result.Append("\"/></a></p>");
                }
                result.Append("\r\n");
                result.Append("\r\n");
                // Exactly one of the two blocks runs. A null or empty keyword shows the prompt,
                // and anything else runs the search.
                if (string.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("\r\n");
                    result.Append("<table class=\"bar\">\r\n");
                    result.Append("<tr>\r\n");
                    result.Append("<td>\r\n");
                    result.Append("<span class=\"location\"><a href=\"");
                    result.Append(_dataRow1["WapUrl"].ToString());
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
                // The ICP link is added only when the row has a value.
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
                // The row's table is released and the field cleared once the page is written, so
                // Dispose has nothing left to do for it.
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }
		
		/// <summary>
		/// Page title text "keyword - FullName", HTML-encoded as a whole. For example, keyword
		/// "news" and site "My Site" give "news - My Site". A null keyword appends nothing, giving
		/// " - My Site".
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
		/// Keywords meta content "keyword,FullName", encoded as a whole. HtmlEncode3 builds the
		/// same text for the description.
		/// </summary>
		private string HtmlEncode2()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            result.Append(",");
            result.Append(_dataRow1["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		private string HtmlEncode3()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            result.Append(",");
            result.Append(_dataRow1["FullName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
		/// <summary>
		/// Refills the search box with the current keyword. HtmlEncode turns quotes into entities,
		/// so the text stays inside the value attribute.
		/// </summary>
		private string HtmlEncode4()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
		
        /// <summary>
        /// Writes one menu entry per channel row returned by Data.GetChannelTop for the site. A
        /// null or empty table writes nothing. The table stays in the field only while
        /// DataTable1Rows1Row1 reads it by _dataTable1Rows1RowIndex.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = Data.GetChannelTop(int.Parse(QueryStringsiteid), 0, true, 0);
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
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
        /// Reads the row at the index set by DataTable1's loop. WapUrl goes in unencoded and
        /// FullName goes through HtmlEncode5.
        /// </summary>
        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            result.Append("<tr><td class=\"button\"><a href=\"");
            result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["WapUrl"].ToString());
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
        /// The page number comes only from QueryStringpageno: 1 when absent, int.Parse otherwise. A
        /// pageno posted only as a form value does not change the page shown, which is why the jump
        /// form's script appends it to the action's query string.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            _dataPaging1 = Data.GetArticlePaging(int.Parse(QueryStringsiteid), false, _requestkeyword, (string) null, 20, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
            _dataPaging1Order = "";
            // With rows, this writes the location bar, the pager and one block per row. With no
            // rows or a null result, it writes the bar and a not-found message with the encoded
            // keyword.
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                result.Append("\r\n");
                result.Append("<table class=\"bar\">\r\n");
                result.Append("<tr>\r\n");
                result.Append("<td>\r\n");
                result.Append("<span class=\"location\"><a href=\"");
                result.Append(_dataRow1["WapUrl"].ToString());
				result.Append("\">首页</a> &gt; 搜索结果</span>\r\n");
                DataPaging1PagingNo1(result);
                result.Append("\r\n");
                result.Append("</td>\r\n");
                result.Append("</tr>\r\n");
                result.Append("</table>\r\n");
                _dataPaging1Rows1RowIndex = 0;
                // Value is the table for the requested page, read row by row through
                // _dataPaging1Rows1RowIndex.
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
                result.Append(_dataRow1["WapUrl"].ToString());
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
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose();
            }
        }
        
        /// <summary>
        /// Picks a window of at most ten page numbers around the current page and then writes links
        /// for it. The pager appears only with two or more pages. With 30 pages, page 12 gives 8 to
        /// 17 and page 3 gives 1 to 10. Page 27 gives 21 to 30, because 27 + 5 is not below 30.
        /// With ten or fewer pages, the window is 1 to PageCount.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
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
                // The first and previous links, like the next and last links and the jump form,
                // appear only with more than ten pages.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", "1"));
                    result.Append("\">首页</a>&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>&nbsp;");
				}
                result.Append("\r\n");
                // Numbers before the current page are links, the current page is plain text, and
                // numbers after it up to EndNo are links again.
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
                // These links are left off on the last page.
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a>&nbsp;<a href=\"");
                    result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>&nbsp;");
                }
                result.Append("\r\n");
                // The form's id and its input's name are both "pageno", so the script reaches the
                // input as a property of the form. The script goes on only for a value above 0, at
                // most PageCount, and different from the current page. It appends "&pageno=" and the
                // number to the action, as the page links have it.
                // The box starts out filled with PageCount.
                if (_dataPaging1.PageCount > 10)
                {
                    result.Append("<form id=\"");
                    result.Append("pageno");
                    result.Append("\" action=\"");
                    // In live mode this gives the current link without pageno, for example
                    // "?siteid=3&keyword=news", to which the script adds the chosen page.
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
        /// Writes one result block for the row at _dataPaging1Rows1RowIndex. It includes a
        /// thumbnail cell when ImageUrl is set, the encoded title linked to WapUrl, the creation
        /// date, and the encoded summary when it is not empty.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");
            result.Append("<table class=\"row\" width=\"100%\" border=\"0\" cellpadding=\"4\" cellspacing=\"0\">\r\n");
            result.Append("<tr>\r\n");
            if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
            {
                result.Append("<td width=\"10\"><a href=\"");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["WapUrl"].ToString());
                result.Append("\" target=\"_blank\"><img src=\"");
                result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString());
				result.Append("\"/></a></td>");
            }
            result.Append("\r\n");
            result.Append("<td>\r\n");
            result.Append("<a href=\"");
            result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["WapUrl"].ToString());
			result.Append("\" target=\"_blank\">");
            result.Append(HtmlEncode6());
            result.Append("</a><font class=\"datetime\"><nobr>");
            // CreateDate goes through Convert.ToDateTime and then DateTime.ConvertTimeZone with
            // "+08:00" and "". A non-null result is written as year-month-day, with month and day
            // from GetMonth(2) and GetDay(2).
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
		/// Title and summary are HTML-encoded, while WapUrl and ImageUrl from the same row go into
		/// the markup as stored.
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
		/// Keyword for the not-found message, encoded the same way as the search box value in
		/// HtmlEncode4.
		/// </summary>
		private string HtmlEncode8()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_requestkeyword);
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
    }
}
