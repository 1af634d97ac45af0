/*
 * Renders the HTML list page of opened boards into a reusable StringBuilder, either for a live
 * handler request or as a static file with a derived file name. A caller sets the page-number and
 * order query-string fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load,
 * which clears Result, runs Control1 (closed-site check and first-pass caching of server URLs from
 * application.config into application state), writes the page shell, and renders the board table
 * through DataPaging1. Row and pager helpers read the paging object and row index from fields, so
 * they only work while DataPaging1 is running.
 */
namespace LordaTor.TieBa.Web
{
    using System.Data;
    using System.Text;

    public class listboard : System.IDisposable
    {
        /// <summary>
        /// Raw page-number query value, set by the caller before generating; null means page 1, and
        /// a non-numeric value makes int.Parse in DataPaging1 throw.
        /// </summary>
        public string QueryStringpageno;
        /// <summary>
        /// Raw order query value such as "ID desc", set by the caller; it is passed unchanged to
        /// the paging query and URL-decoded only for choosing the header arrow.
        /// </summary>
        public string QueryStringorder;
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// Selects the link format in GetUrl: file-name style when true, handler query-string style
        /// when false.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        private string __actionUrl;
        /// <summary>
        /// Settings row, held only while DataRow1 runs and cleared afterwards.
        /// </summary>
        private DataRow _dataRow1;
        /// <summary>
        /// Current page of boards; the row and pager helpers read it, and DataPaging1 disposes and
        /// clears it once rendering is done.
        /// </summary>
        private DataPaging _dataPaging1;
        private string _dataPaging1Order;
        private string _dataPaging1OrderColumnName;
        private bool _dataPaging1OrderIsAsc;
        /// <summary>
        /// Shared cursor into the page's rows; DataPaging1 advances it, and the row renderers and
        /// HtmlEncode1/HtmlEncode2 read the row it points at.
        /// </summary>
        private int _dataPaging1Rows1RowIndex;
        /// <summary>
        /// Set once a date branch has matched, so only the first matching date format is written
        /// for a row.
        /// </summary>
        private bool _choose1IsBreak;
        private DateTime _dateFormat1;
        private DateTime _dateFormat2;
        private DateTime _dateFormat3;
        private bool _choose2IsBreak;
        private DateTime _dateFormat4;
        private DateTime _dateFormat5;
        private DateTime _dateFormat6;
        /// <summary>
        /// Inclusive range of page numbers listed in the pager, computed in DataPaging1PagingNo1.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        private string _backUrl;
        /// <summary>
        /// Single output buffer reused across calls; each generate call clears it and returns this
        /// same instance, so an earlier returned reference shows the newest output.
        /// </summary>
        public StringBuilder Result = new StringBuilder(6745);

        public listboard(string physicalApplicationPath, string directoryPath)
        {
            this._physicalApplicationPath = physicalApplicationPath;
            this._directoryPath = directoryPath;
        }

        /// <summary>
        /// Finalizer path; still releases the paging object if rendering threw before DataPaging1
        /// disposed it.
        /// </summary>
        ~listboard()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes the paging object only if it is still held; after a normal render DataPaging1
        /// has already cleared it, so this does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (this._dataPaging1 != null)
            {
                this._dataPaging1.Dispose();
                this._dataPaging1 = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }

        /// <summary>
        /// Renders with file-name style links and returns, through fileName, the name built from
        /// the current query fields, e.g. pageno "2" with extension ".html" gives
        /// "listboardpageno2.html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            this._isStaticMode = true;
            this._generateFileExtension = extension;
            this.Load();
            // Built after Load with no override key, so the name reflects QueryStringpageno and
            // QueryStringorder as they stand.
            fileName = this.GetUrl(null, null);
            return this.Result;
        }

        private void Load()
        {
            // GetBaseUrl with "_action" keeps both current query values; DataPaging1 then appends
            // "=deleteboard", e.g. directory "/tieba/" and pageno "2" give
            // "/tieba/listboard.ashx?pageno=2&_action=deleteboard".
            this.__actionUrl = this.GetBaseUrl("_action") + "_action";
            StringBuilder result = this.Result;
            // Clearing the shared buffer keeps output from an earlier call out of this render.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            // Control1 runs before any page markup, so the closed-site check in DataRow1 happens
            // first.
            this.Control1(result);
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>贴吧目录</title>\r\n<meta name=\"keywords\" content=\"贴吧目录\"/>\r\n<meta name=\"description\" content=\"贴吧目录\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n</head>\r\n<body>\r\n");
            this.DataPaging1(result);
            result.Append("\r\n</body>\r\n</html>");
        }

        /// <summary>
        /// Builds a handler URL under _directoryPath carrying the current pageno and order,
        /// skipping whichever one equals key, and ends with "&amp;" when at least one value was
        /// added so the caller can append another parameter; with no values it ends at "?".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string baseUrl = this._directoryPath + "listboard.ashx?";
            bool lostQuestionMark = true;
            // lostQuestionMark stays true until a parameter follows the "?", deciding whether the
            // next one needs a leading "&".
            if ((key != "pageno") && !string.IsNullOrEmpty(this.QueryStringpageno))
            {
                lostQuestionMark = false;
                baseUrl = baseUrl + "pageno=" + this.QueryStringpageno;
            }
            if ((key != "order") && !string.IsNullOrEmpty(this.QueryStringorder))
            {
                if (lostQuestionMark)
                {
                    lostQuestionMark = false;
                    baseUrl = baseUrl + "order=" + System.Web.HttpUtility.UrlEncode(this.QueryStringorder);
                }
                else
                {
                    baseUrl = baseUrl + "&order=" + System.Web.HttpUtility.UrlEncode(this.QueryStringorder);
                }
            }
            if (!lostQuestionMark)
            {
                baseUrl = baseUrl + "&";
            }
            return baseUrl;
        }

        /// <summary>
        /// Builds a link that keeps the current query values but replaces the one named by key with
        /// value. In static mode, with pageno "3" and no order, GetUrl("order", "ID desc") gives
        /// "listboardpageno3orderID+desc" plus the extension; in handler mode it gives
        /// "listboard.ashx?pageno=3&amp;order=ID+desc".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            if (this._isStaticMode)
            {
                // Static names join parameter names and values with no separators, and the order
                // value is URL-encoded.
                url = "listboard";
                if (key == "pageno")
                {
                    url = url + "pageno" + value;
                }
                else if (!string.IsNullOrEmpty(this.QueryStringpageno))
                {
                    url = url + "pageno" + this.QueryStringpageno;
                }
                if (key == "order")
                {
                    url = url + "order" + System.Web.HttpUtility.UrlEncode(value);
                }
                else if (!string.IsNullOrEmpty(this.QueryStringorder))
                {
                    url = url + "order" + System.Web.HttpUtility.UrlEncode(this.QueryStringorder);
                }
                return (url + this._generateFileExtension);
            }
            // Handler links are relative to the current directory, unlike GetBaseUrl, which
            // prefixes _directoryPath.
            url = "listboard.ashx?";
            bool lostQuestionMark = true;
            if (key == "pageno")
            {
                lostQuestionMark = false;
                url = url + "pageno=" + value;
            }
            else if (!string.IsNullOrEmpty(this.QueryStringpageno))
            {
                lostQuestionMark = false;
                url = url + "pageno=" + this.QueryStringpageno;
            }
            if (key == "order")
            {
                if (lostQuestionMark)
                {
                    lostQuestionMark = false;
                    url = url + "order=" + System.Web.HttpUtility.UrlEncode(value);
                }
                else
                {
                    url = url + "&order=" + System.Web.HttpUtility.UrlEncode(value);
                }
                // An overriding order is always last, so the method can return without checking
                // QueryStringorder.
                return url;
            }
            if (!string.IsNullOrEmpty(this.QueryStringorder))
            {
                if (lostQuestionMark)
                {
                    lostQuestionMark = false;
                    url = url + "order=" + System.Web.HttpUtility.UrlEncode(this.QueryStringorder);
                }
                else
                {
                    url = url + "&order=" + System.Web.HttpUtility.UrlEncode(this.QueryStringorder);
                }
            }
            return url;
        }

        /// <summary>
        /// Checks whether the site is closed, then, as long as "htiebaurl" is missing from
        /// application state, derives this handler's directory URL and caches the admin, user and
        /// advertisement server settings. "htiebaurl" is written last, so every request repeats
        /// this block until one pass completes.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            result.Append("\r\n");
            this.DataRow1(result);
            result.Append("\r\n");
            if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
            {
                string currentUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if (currentUrl.IndexOf('?') > -1)
                {
                    currentUrl = currentUrl.Substring(0, currentUrl.IndexOf('?'));
                }
                currentUrl = currentUrl.Substring(0, currentUrl.LastIndexOf('/') + 1);
                System.Xml.XmlDocument config = LordaTor.IOUtility.ConfigFile.Read(this._physicalApplicationPath + "application.config");
                // The next-client URL is cached whenever it is missing, but serverurl, key and
                // vector are read only when "adminserverurl" is also missing.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminServerUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        adminServerUrl = this.ResolveServerUrl(currentUrl, adminServerUrl);
                        System.Web.HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Same two-level caching as the admin server, using the userserver element.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string userServerUrl = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        userServerUrl = this.ResolveServerUrl(currentUrl, userServerUrl);
                        System.Web.HttpContext.Current.Application["userserverurl"] = userServerUrl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                // Only a resolved URL is cached for the advertisement server.
                if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
                {
                    string advertisementServerUrl = config.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
                    advertisementServerUrl = this.ResolveServerUrl(currentUrl, advertisementServerUrl);
                    System.Web.HttpContext.Current.Application["advertisementserverurl"] = advertisementServerUrl;
                }
                System.Web.HttpContext.Current.Application["htiebaurl"] = currentUrl;
            }
        }

        private string ResolveServerUrl(string currentUrl, string serverUrl)
        {
            if (serverUrl == "")
            {
                return currentUrl;
            }
            if (serverUrl[0] == '/')
            {
                // Takes the part after the scheme and keeps it up to the first '/', which assumes
                // currentUrl has a path slash after the host, as Control1's trimmed URL does.
                string hostAndPath = currentUrl.Substring(currentUrl.IndexOf("://") + 3);
                return currentUrl.Substring(0, currentUrl.IndexOf("://") + 3) + hostAndPath.Substring(0, hostAndPath.IndexOf('/')) + serverUrl;
            }
            if (serverUrl.IndexOf("://") < 0)
            {
                return currentUrl + serverUrl;
            }
            return serverUrl;
        }

        /// <summary>
        /// Reads the settings row, and when IsOpened is false writes the HTML-encoded CloseReason
        /// with line breaks turned into "&lt;br/&gt;" and ends the response.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            this._dataRow1 = LordaTor.TieBa.BLL.Utility.GetSetting();
            if (this._dataRow1 != null)
            {
                result.Append("\r\n");
                if (!Convert.ToBool(this._dataRow1["IsOpened"]))
                {
                    result.Append("\r\n<p>\r\n");
                    result.Append(System.Web.HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;"));
                    // HttpResponse.End stops the request at this point.
                    System.Web.HttpContext.Current.Response.End();
                    result.Append("\r\n</p>\r\n");
                }
                result.Append("\r\n");
                this._dataRow1 = null;
            }
        }

        /// <summary>
        /// Fetches one page of opened boards for the requested order and page, then renders either
        /// the table with sortable header, rows and pager or, when there are no rows, a tip
        /// paragraph. The paging object is disposed at the end in both cases.
        /// </summary>
        private void DataPaging1(StringBuilder result)
        {
            this._dataPaging1 = LordaTor.TieBa.BLL.Utility.GetOpenedBoardPaging(this.QueryStringorder, 10, (this.QueryStringpageno == null) ? 1 : int.Parse(this.QueryStringpageno));
            // Default used when no order is given, so the header shows the ascending arrow.
            this._dataPaging1Order = "ID asc";
            if (this.QueryStringorder != null)
            {
                this._dataPaging1Order = this.QueryStringorder.ToString();
                this._dataPaging1Order = System.Web.HttpUtility.UrlDecode(this._dataPaging1Order);
            }
            if (!string.IsNullOrEmpty(this._dataPaging1Order))
            {
                // Only the first sort clause is read, split on spaces: "ID desc,Name asc" gives
                // column "id" and descending, while "ID" alone counts as ascending. Any direction
                // other than lowercase "asc" is treated as descending.
                string[] strArray = this._dataPaging1Order.Split(new char[] { ',' })[0].Split(new char[] { ' ' });
                this._dataPaging1OrderColumnName = strArray[0].ToLower();
                this._dataPaging1OrderIsAsc = (strArray.Length == 1) || (strArray[1] == "asc");
            }
            if ((this._dataPaging1 != null) && (this._dataPaging1.RowsCount > 0))
            {
                result.Append("\r\n<div class=\"datagrid\">\r\n<form method=\"post\" action=\"");
                result.Append(this.__actionUrl);
                result.Append("=deleteboard\">\r\n<table cellspacing=\"0\" width=\"100%\">\r\n<thead>\r\n<tr>\r\n<th width=\"40\">主题</th>\r\n<th width=\"40\">贴子</th>\r\n<th>贴吧名称</th>\r\n<th width=\"70\">");
                // The three conditions are mutually exclusive: ascending by id shows ▲ and links
                // to "ID desc", descending by id shows ▼ and links to "ID", any other column shows
                // no arrow and links to "ID asc".
                if ((this._dataPaging1OrderColumnName == "id") && this._dataPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("order", "ID desc"));
                    result.Append("\">创建时间▲</a>");
                }
                if ((this._dataPaging1OrderColumnName == "id") && !this._dataPaging1OrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("order", "ID"));
                    result.Append("\">创建时间▼</a>");
                }
                if (this._dataPaging1OrderColumnName != "id")
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("order", "ID asc"));
                    result.Append("\">创建时间</a>");
                }
                result.Append("</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                this._dataPaging1Rows1RowIndex = 0;
                // Renders two rows per pass, the second with the alternate class, so rows stripe;
                // with an odd count the last pass writes only the plain row. The index is advanced
                // after each render because the renderers read the row at the current index.
                while (this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
                {
                    result.Append("\r\n");
                    this.DataPaging1Rows1Row1(result);
                    this._dataPaging1Rows1RowIndex++;
                    result.Append("\r\n");
                    if (this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
                    {
                        this.DataPaging1Rows1Row2(result);
                        this._dataPaging1Rows1RowIndex++;
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n");
                this.DataPaging1PagingNo1(result);
                result.Append("\r\n</div>\r\n");
                result.Append("\r\n");
            }
            else
            {
                result.Append("<p class=\"tip\">暂时还没有贴吧</p>");
            }
            if (this._dataPaging1 != null)
            {
                this._dataPaging1.Dispose();
                this._dataPaging1 = null;
            }
        }

        /// <summary>
        /// Writes one plain table row: topic and reply counts, a link to listtopic.ashx for the
        /// board ID with the HTML-encoded name, and the creation date.
        /// </summary>
        private void DataPaging1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n<tr>\r\n<td>");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["TopicCount"].ToString());
            result.Append("</td>\r\n<td>");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\"><a href=\"listtopic.ashx?boardid=");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(this.HtmlEncode1());
            result.Append("</a></td>\r\n<td>\r\n");
            this._choose1IsBreak = false;
            result.Append("\r\n");
            // Boards created today show hour and minute; those created since the year start show
            // month-day without padding, e.g. "3-7"; older ones show year-month-day. The flag
            // stops a later branch from also writing, since a date from today also falls after the
            // year start.
            if (!this._choose1IsBreak && (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday()))
            {
                this._choose1IsBreak = true;
                this._dateFormat1 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
                if (this._dateFormat1 != null)
                {
                    result.Append(this._dateFormat1.GetHour(2));
                    result.Append(":");
                    result.Append(this._dateFormat1.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!this._choose1IsBreak && (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate()))
            {
                this._choose1IsBreak = true;
                this._dateFormat2 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
                if (this._dateFormat2 != null)
                {
                    result.Append(this._dateFormat2.Value.Month.ToString());
                    result.Append("-");
                    result.Append(this._dateFormat2.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!this._choose1IsBreak)
            {
                this._dateFormat3 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
                if (this._dateFormat3 != null)
                {
                    result.Append(this._dateFormat3.Value.Year.ToString());
                    result.Append("-");
                    result.Append(this._dateFormat3.Value.Month.ToString());
                    result.Append("-");
                    result.Append(this._dateFormat3.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</td>\r\n</tr>\r\n");
        }

        /// <summary>
        /// HTML-encodes the BoardName of the row at the shared index.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Same as DataPaging1Rows1Row1 but with the thread_alt class and its own flag and date
        /// fields.
        /// </summary>
        private void DataPaging1Rows1Row2(StringBuilder result)
        {
            result.Append("\r\n<tr class=\"thread_alt\">\r\n<td>");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["TopicCount"].ToString());
            result.Append("</td>\r\n<td>");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
            result.Append("</td>\r\n<td class=\"title\"><a href=\"listtopic.ashx?boardid=");
            result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
            result.Append("\" target=\"_blank\">");
            result.Append(this.HtmlEncode2());
            result.Append("</a></td>\r\n<td>\r\n");
            this._choose2IsBreak = false;
            result.Append("\r\n");
            // Same three-way date choice as the plain row: today shows hour and minute, this year
            // shows month-day, otherwise year-month-day.
            if (!this._choose2IsBreak && (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday()))
            {
                this._choose2IsBreak = true;
                this._dateFormat4 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
                if (this._dateFormat4 != null)
                {
                    result.Append(this._dateFormat4.GetHour(2));
                    result.Append(":");
                    result.Append(this._dateFormat4.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if (!this._choose2IsBreak && (Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate()))
            {
                this._choose2IsBreak = true;
                this._dateFormat5 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
                if (this._dateFormat5 != null)
                {
                    result.Append(this._dateFormat5.Value.Month.ToString());
                    result.Append("-");
                    result.Append(this._dateFormat5.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if (!this._choose2IsBreak)
            {
                this._dateFormat6 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["CreateDate"]);
                if (this._dateFormat6 != null)
                {
                    result.Append(this._dateFormat6.Value.Year.ToString());
                    result.Append("-");
                    result.Append(this._dateFormat6.Value.Month.ToString());
                    result.Append("-");
                    result.Append(this._dateFormat6.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</td>\r\n</tr>\r\n");
        }

        /// <summary>
        /// Same as HtmlEncode1.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["BoardName"].ToString());
            return System.Web.HttpUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Computes a window of at most ten page links and writes the pager only when there is more
        /// than one page. Past ten pages the window follows the current page: with 20 pages, page 3
        /// gives 1–10, page 8 gives 4–13, and page 15 or 17 gives 11–20 because PageNo + 5 is no
        /// longer below 20.
        /// </summary>
        private void DataPaging1PagingNo1(StringBuilder result)
        {
            if (this._dataPaging1.PageCount > 10)
            {
                if (this._dataPaging1.PageNo > 5)
                {
                    if ((this._dataPaging1.PageNo + 5) < this._dataPaging1.PageCount)
                    {
                        this._dataPaging1PagingNo1BeginNo = this._dataPaging1.PageNo - 4;
                        this._dataPaging1PagingNo1EndNo = this._dataPaging1PagingNo1BeginNo + 9;
                    }
                    else
                    {
                        this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
                        this._dataPaging1PagingNo1BeginNo = this._dataPaging1PagingNo1EndNo - 9;
                    }
                }
                else
                {
                    this._dataPaging1PagingNo1BeginNo = 1;
                    this._dataPaging1PagingNo1EndNo = 10;
                }
            }
            else
            {
                this._dataPaging1PagingNo1BeginNo = 1;
                this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
            }
            if (this._dataPaging1.PageCount > 1)
            {
                result.Append("\r\n<div class=\"pager\">\r\n");
                // First and previous links appear only past page 1, and only when there are more
                // than ten pages.
                if ((this._dataPaging1.PageNo != 1) && (this._dataPaging1.PageCount > 10))
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", "1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                this._dataPaging1PagingNo1PL1No = this._dataPaging1PagingNo1BeginNo;
                // Pages from the window start up to the one before the current page become links;
                // the current page is written as a span, then links run from the next page to the
                // window end.
                while (this._dataPaging1PagingNo1PL1No < this._dataPaging1.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1PagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(this._dataPaging1PagingNo1PL1No.ToString());
                    result.Append("</a>");
                    this._dataPaging1PagingNo1PL1No++;
                }
                result.Append("<span class=\"current\">");
                result.Append(this._dataPaging1.PageNo.ToString());
                result.Append("</span>");
                this._dataPaging1PagingNo1PR1No = this._dataPaging1.PageNo + 1;
                while (this._dataPaging1PagingNo1PR1No <= this._dataPaging1PagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1PagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(this._dataPaging1PagingNo1PR1No.ToString());
                    result.Append("</a>");
                    this._dataPaging1PagingNo1PR1No++;
                }
                result.Append("\r\n");
                // Next and last links appear only before the final page, and only when there are
                // more than ten pages.
                if ((this._dataPaging1.PageCount != this._dataPaging1.PageNo) && (this._dataPaging1.PageCount > 10))
                {
                    result.Append("<a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(this.GetUrl("pageno", this._dataPaging1.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
    }
}
