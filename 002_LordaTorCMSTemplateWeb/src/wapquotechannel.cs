/*
 * Renders one WAP channel page, with its channel menu, location trail and a paged list of quotes,
 * as HTML into the Result buffer. The caller sets the request fields and then calls
 * GenerateActivePage or GenerateStaticPage. Load settles the page number and clears the buffer.
 * DataRow1 then writes the document in order, calling the header, menu, tree, paging and footer
 * helpers where their markup belongs. The helpers share data fields and row cursors, which the
 * HtmlEncode methods read. GetUrl builds page links either as query strings or as file names,
 * depending on the mode.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using LordaTor.CMS;

namespace LordaTor.CMSTemplate.Web
{
    /// <summary>
    /// WAP引用频道页:频道树、频道位置、引用分页列表(模板页 wapquotechannel.esp 编译所得类)
    /// </summary>
    public class wapquotechannel : IDisposable
    {
        /// <summary>
        /// Output buffer returned by both Generate methods. The same instance is cleared and
        /// refilled on each call, so a caller holding the returned builder sees it change if the
        /// page is generated again.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder (8537);
        /// <summary>
        /// The caller fills these request values in before generating. Every data fetch passes
        /// siteid and channelid to int.Parse, so both must be present and numeric or generation
        /// throws. pageno may be null, which means page 1.
        /// </summary>
        public string QueryStringsiteid;
        public string QueryStringchannelid;
        public string QueryStringpageno;
        /// <summary>
        /// Posted page-number values. When set, they replace the query-string page number in
        /// _requestpageno, joined with commas if there is more than one.
        /// </summary>
        public string[] Formpageno;

        /// <summary>
        /// Effective page number, used only by GetUrl when it carries the current page into links.
        /// The rendering itself reads QueryStringpageno.
        /// </summary>
        private string _requestpageno;
        private string _sitePath;
        private string _applicationPath;

        /// <summary>
        /// Set by the Generate method on each call. GetUrl and the jump form script read it to
        /// choose between file-name links and query-string links.
        /// </summary>
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;

        /// <summary>
        /// Data held while a render method runs. Render methods dispose these and clear them when
        /// they finish, so a value still set at Dispose time means rendering stopped early.
        /// </summary>
        private DataRow _dataRow1;
        private DataRow _dataRow2;
        private DataRow _dataRow3;
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Row cursors are kept as fields rather than locals because the HtmlEncode helpers read
        /// the current row through them.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        /// <summary>
        /// Indent loop counters for the channel tree. Each counts from 1 up to the row's Depth.
        /// </summary>
        private double _for1;
        private double _for2;
        public DataPaging _dataPaging1;
        private string _dataPaging1Order;
        private DataRow _dataRow4;
        private DataTable _dataTable2;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;
        /// <summary>
        /// The window of page numbers chosen by DataPaging1PagingNo1, followed by the cursors that
        /// walk left and right of the current page.
        /// </summary>
        private int _dataPaging1PagingNo1BeginNo;
        private int _dataPaging1PagingNo1EndNo;
        private int _dataPaging1PagingNo1PL1No;
        private int _dataPaging1PagingNo1PR1No;
        private int _dataPaging1Rows1RowIndex;
        private LordaTor.DateTime _dateFormat1;
        private DataRow _dataRow5;

        /// <summary>
        /// sitePath prefixes the icon link. applicationPath prefixes the stylesheet, the default
        /// logo and the search form action. Both are joined to relative paths as given, so each
        /// needs its trailing slash.
        /// </summary>
        public wapquotechannel (string sitePath , string applicationPath)
        {
            _sitePath = sitePath;
            _applicationPath = applicationPath;
        }

        ~wapquotechannel ()
        {
            Dispose (false);
        }

        /// <summary>
        /// Disposes the table behind every data field that is still set, then clears the field. The
        /// isDisposing flag is not consulted, so the finalizer and an explicit call do the same
        /// work.
        /// </summary>
        protected virtual void Dispose (bool isDisposing)
        {
            if (_dataRow1 != null)
            {
                _dataRow1.Table.Dispose ();
                _dataRow1 = null;
            }

            if (_dataRow2 != null)
            {
                _dataRow2.Table.Dispose ();
                _dataRow2 = null;
            }

            if (_dataRow3 != null)
            {
                _dataRow3.Table.Dispose ();
                _dataRow3 = null;
            }

            if (_dataTable1 != null)
            {
                _dataTable1.Dispose ();
                _dataTable1 = null;
            }

            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose ();
                _dataPaging1 = null;
            }

            if (_dataRow4 != null)
            {
                _dataRow4.Table.Dispose ();
                _dataRow4 = null;
            }

            if (_dataTable2 != null)
            {
                _dataTable2.Dispose ();
                _dataTable2 = null;
            }

            if (_dataRow5 != null)
            {
                _dataRow5.Table.Dispose ();
                _dataRow5 = null;
            }
        }

        public void Dispose ()
        {
            this.Dispose (true);
            System.GC.SuppressFinalize (this);
        }

        /// <summary>
        /// Renders with query-string links. Returns Result, which is empty when the channel lookup
        /// finds nothing.
        /// </summary>
        public StringBuilder GenerateActivePage ()
        {
            _isStaticMode = false;
            Load ();
            return Result;
        }

        /// <summary>
        /// Renders for file output. fileName comes from GetUrl(null, null) after Load, so it uses
        /// the same site, channel and page values as the page's own links. Without a base name,
        /// siteid 1, channelid 5, page 2 and extension .shtml give
        /// wapquotechannelsiteid1channelid5pageno2.shtml.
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
                _generateBaseFileName = "wapquotechannel";
            }
            _generateFileExtension = extension;
            Load ();
            fileName = GetUrl (null, null);
            return Result;
        }

        private void Load ()
        {
            // A posted pageno wins over the query string because it is assigned second.
            if (QueryStringpageno != null)
            {
                _requestpageno = QueryStringpageno;
            }
            if (Formpageno != null)
            {
                _requestpageno = string.Join (",", Formpageno);
            }
            // Result is a reused field, so without this clearing a second generation would append
            // a second copy of the page.
            StringBuilder result = Result;
            if (result.Length > 0)
            {
                result.Remove (0, result.Length);
            }
            // All markup comes from DataRow1. If the channel is not found, nothing is written.
            DataRow1 (result);
        }

        /// <summary>
        /// Builds a link to this page with one parameter replaced. key names the parameter and
        /// value gives its new value; a null value drops the parameter, and a null key keeps all
        /// current values. The other parameters come from the request fields.
        /// </summary>
        private string GetUrl (string key, string value)
        {
            // With a base name, static mode encodes only the page number. For example, base news/
            // with pageno 3 gives news/indexpageno3 plus the extension. Pageno 1 leaves news/, so
            // the link targets the directory.
            if (_isStaticMode)
            {
                string url = _generateBaseFileName;
                if (_hasBaseFileName)
                {
                    if (key == "pageno")
                    {
                        if (value != null && value != "1")
                        {
                            // An empty or slash-ending base would produce a name starting with
                            // pageno, so index is inserted first.
                            if (_generateBaseFileName == "" || _generateBaseFileName [_generateBaseFileName.Length - 1] == '/')
                            {
                                url += "index";
                            }
                            url += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty (QueryStringpageno) && QueryStringpageno != "1")
                    {
                        // When a different key is replaced, the current page is kept. Here it is
                        // read from QueryStringpageno rather than _requestpageno.
                        if (_generateBaseFileName == "" || _generateBaseFileName [_generateBaseFileName.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += "pageno" + QueryStringpageno;
                    }

                    // A null key produces a complete file name with extension, as
                    // GenerateStaticPage needs for fileName.
                    if (key == null)
                    {
                        if (url == "" || url [url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += _generateFileExtension;
                    }
                    else
                    {
                        // A null value is used for the jump form action. The name stops before the
                        // extension so the form script can append the page number and extension
                        // itself.
                        if (value == null)
                        {
                            if (url == "" || url [url.Length - 1] == '/')
                            {
                                url += "index";
                            }
                        }
                        else
                        {
                            // An empty name means page 1 of an empty base, so the link points at
                            // the current directory. A slash-ending name is left as a directory
                            // link without an extension.
                            if (url == "")
                            {
                                url = "."; 
                            }
                            else if (url [url.Length - 1] != '/')
                            {
                                url += _generateFileExtension;
                            }
                        }
                    }
                }
                else
                {
                    // Without a base name, every non-empty request value is appended as its name
                    // plus its value, so each combination of parameters maps to its own file.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            url += "siteid" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty (QueryStringsiteid))
                    {
                        url += "siteid" + QueryStringsiteid;
                    }

                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            url += "channelid" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty (QueryStringchannelid))
                    {
                        url += "channelid" + QueryStringchannelid;
                    }

                    if (key == "pageno")
                    {
                        if (value != null && value != "1")
                        {
                            url += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty (_requestpageno) && _requestpageno != "1")
                    {
                        url += "pageno" + _requestpageno;
                    }

                    // The extension is left off only when a key is being removed, which is the
                    // jump form case.
                    if (key == null || value != null)
                    {
                        url += _generateFileExtension;
                    }
                }
                return url;
            }
            else
            {
                // Active mode builds a query string, and first tracks whether an ampersand is
                // needed. Only null is tested here, so empty values are still written. For
                // example, key pageno with a null value, siteid 1 and channelid 5 gives
                // ?siteid=1&channelid=5.
                string arg = "?";
                bool first = true;

                if (key == "siteid")
                {
                    if (value != null)
                    {
                        first = false;
                        arg += "siteid=" + value;
                    }
                }
                else if (QueryStringsiteid != null)
                {
                    first = false;
                    arg += "siteid=" + QueryStringsiteid;
                }

                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (first)
                        {
                            first = false;
                            arg += "channelid=" + value;
                        }
                        else
                        {
                            arg += "&channelid=" + value;
                        }
                    }
                }
                else if (QueryStringchannelid != null)
                {
                    if (first)
                    {
                        first = false;
                        arg += "channelid=" + QueryStringchannelid;
                    }
                    else
                    {
                        arg += "&channelid=" + QueryStringchannelid;
                    }
                }

                if (key == "pageno")
                {
                    if (value != null)
                    {
                        if (first)
                        {
                            first = false;
                            arg += "pageno=" + value;
                        }
                        else
                        {
                            arg += "&pageno=" + value;
                        }
                    }
                }
                else if (_requestpageno != null)
                {
                    if (first)
                    {
                        first = false;
                        arg += "pageno=" + _requestpageno;
                    }
                    else
                    {
                        arg += "&pageno=" + _requestpageno;
                    }
                }

                // If no parameter applies, the result is just ?.
                return arg;
            }
        }

        /// <summary>
        /// Fetches the channel and writes the whole document around it in page order, calling the
        /// other render methods at their positions. The channel row must stay loaded to the end
        /// because the title, meta tags, banner and summary all read it.
        /// </summary>
        private void DataRow1 (StringBuilder result)
        {
            _dataRow1 = Data.GetChannel (int.Parse (QueryStringsiteid) , int.Parse (QueryStringchannelid));
            if (_dataRow1 != null)
            {
                result.Append ("\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">\r\n<html>\r\n<head>\r\n<title>");
                result.Append (HtmlEncode1 ());
                result.Append ("</title>\r\n<meta name=\"keywords\" content=\"");
                result.Append (HtmlEncode2 ());
                result.Append ("\"/>\r\n<meta name=\"description\" content=\"");
                result.Append (HtmlEncode3 ());
                result.Append ("\"/>\r\n<link rel=\"shortcut icon\" href=\"");
                result.Append (_sitePath);
                result.Append ("images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"");
                result.Append (_applicationPath);
                result.Append ("css/utility.css\"/>\r\n</head>\r\n<body class=\"upbody\">\r\n<table width=\"100%\" border=\"0\" class=\"maintab\">\r\n\r\n<tr>\r\n<td colspan=\"2\">\r\n<table id=\"header\">\r\n<tr>\r\n<td>");
                DataRow2 (result);
                result.Append ("</td>\r\n<td align=\"right\">\r\n<form method=\"post\" action=\"");
                result.Append (_applicationPath);
                result.Append ("wapsearchquote.ashx?siteid=");
                result.Append (QueryStringsiteid);
                result.Append ("\">\r\n<input type=\"text\" name=\"keyword\" size=\"14\"/><button type=\"submit\">搜索</button>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td class=\"maintd\" valign=\"top\">\r\n\r\n<table align=\"left\" border=\"0\" class=\"menu\">\r\n");
                DataRow3 (result);
                result.Append ("\r\n");
                DataTable1 (result);
                result.Append ("\r\n<tr><td class=\"other\"></td></tr>\r\n<tr><td class=\"sbutton\"></td></tr>\r\n<tr><td class=\"bottoma\"></td></tr>\r\n<tr><td class=\"bottomb\"></td></tr>    \t\r\n</table>\r\n<br/><br/><br/>\r\n\r\n</td>\r\n<td class=\"maintd2\" valign=\"top\">\r\n\r\n");
                // The banner is written only when the channel has an image.
                if (_dataRow1 ["ImageUrl"].ToString () != "")
                {
                    result.Append ("<p class=\"banner\"><a href=\"");
                    result.Append (_dataRow1 ["WapUrl"].ToString ());
                    result.Append ("\"><img src=\"");
                    result.Append (_dataRow1 ["ImageUrl"].ToString ());
                    result.Append ("\"/></a></p>");
                }
                result.Append ("\r\n \r\n");
                if (_dataRow1 ["Summary"].ToString () != "")
                {
                    result.Append ("<h1 class=\"summary\">");
                    result.Append (_dataRow1 ["Summary"].ToString ());
                    result.Append ("</h1>");
                }
                result.Append ("\r\n\r\n");
                DataPaging1 (result);
                result.Append ("\r\n\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td></td>\r\n<td>\r\n<hr/>\r\n");
                DataRow5 (result);
                result.Append ("\r\n</td>\r\n</tr>\r\n\r\n</table>\r\n</body>\r\n</html>\r\n");

                // Released here after rendering. Dispose only sees it if rendering threw first.
                _dataRow1.Table.Dispose ();
                _dataRow1 = null;
            }
        }

        /// <summary>
        /// Builds the page title: a page-number prefix when the query page is above 1, then
        /// SeoTitle, or FullName when SeoTitle is empty. The two tests are complementary, so
        /// exactly one name is appended. The whole result is HTML-encoded, and a non-numeric pageno
        /// makes int.Parse throw.
        /// </summary>
        private string HtmlEncode1 ()
        {
            StringBuilder sb = new StringBuilder ();
            if (QueryStringpageno != null && int.Parse (QueryStringpageno) > 1)
            {
                sb.Append ("第");
                sb.Append (QueryStringpageno);
                sb.Append ("页 - ");
            }
            if (_dataRow1 ["SeoTitle"].ToString () != "")
            {
                sb.Append (_dataRow1 ["SeoTitle"].ToString ());
            }
            if (_dataRow1 ["SeoTitle"].ToString () == "")
            {
                sb.Append (_dataRow1 ["FullName"].ToString ());
            }
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        /// <summary>
        /// Keywords meta value: SeoKeywords, falling back to Tags when that is empty.
        /// </summary>
        private string HtmlEncode2 ()
        {
            StringBuilder sb = new StringBuilder ();
            if (_dataRow1 ["SeoKeywords"].ToString () != "")
            {
                sb.Append (_dataRow1 ["SeoKeywords"].ToString ());
            }
            if (_dataRow1 ["SeoKeywords"].ToString () == "")
            {
                sb.Append (_dataRow1 ["Tags"].ToString ());
            }
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private string HtmlEncode3 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataRow1 ["SeoDescription"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        /// <summary>
        /// Header logo linking to the site's WAP address. The two complementary tests pick either
        /// the site image or the default logo under applicationPath.
        /// </summary>
        private void DataRow2 (StringBuilder result)
        {
            _dataRow2 = Data.GetSite (int.Parse (QueryStringsiteid));
            if (_dataRow2 != null)
            {
                result.Append ("<a href=\"");
                result.Append (_dataRow2 ["WapUrl"].ToString ());
                result.Append ("\">");
                if (_dataRow2 ["ImageUrl"].ToString () == "")
                {
                    result.Append ("<img src=\"");
                    result.Append (_applicationPath);
                    result.Append ("images/logo.gif\"/>");
                }
                if (_dataRow2 ["ImageUrl"].ToString () != "")
                {
                    result.Append ("<img src=\"");
                    result.Append (_dataRow2 ["ImageUrl"].ToString ());
                    result.Append ("\"/>");
                }
                result.Append ("</a>");

                _dataRow2.Table.Dispose ();
                _dataRow2 = null;
            }
        }

        /// <summary>
        /// Adds the menu's home entry from a fresh site lookup. DataRow2, DataRow4 and DataRow5
        /// each fetch the site again on their own.
        /// </summary>
        private void DataRow3 (StringBuilder result)
        {
            _dataRow3 = Data.GetSite (int.Parse (QueryStringsiteid));
            if (_dataRow3 != null)
            {
                result.Append ("<tr><td class=\"button\"><a href=\"");
                result.Append (_dataRow3 ["WapUrl"].ToString ());
                result.Append ("\">&nbsp;&nbsp;首页</a></td></tr>");

                _dataRow3.Table.Dispose ();
                _dataRow3 = null;
            }
        }

        /// <summary>
        /// Fetches the channel tree around the current channel and writes one menu row per entry.
        /// The table is disposed whether or not it had rows.
        /// </summary>
        private void DataTable1 (StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = Data.GetChannelTree (3, int.Parse (QueryStringsiteid), 0, int.Parse (QueryStringchannelid) , true);
            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
            {
                result.Append ("\r\n");
                for (_dataTable1Rows1RowIndex = 0; _dataTable1.Rows.Count > _dataTable1Rows1RowIndex; _dataTable1Rows1RowIndex ++)
                {
                    DataTable1Rows1Row1 (result);
                }
                result.Append ("\r\n");
            }
            if (_dataTable1 != null)
            {
                _dataTable1.Dispose ();
                _dataTable1 = null;
            }
        }

        /// <summary>
        /// The row ID is compared with the requested channelid to add the selected class. Depth 1
        /// rows become top-level buttons. Deeper rows become sub-buttons indented by four
        /// non-breaking spaces per level, so depth 3 gets twelve. Rows with depth below 1 produce
        /// only line breaks.
        /// </summary>
        private void DataTable1Rows1Row1 (StringBuilder result)
        {
            result.Append ("\r\n");
            if (System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["ID"]) == int.Parse (QueryStringchannelid))
            {
                result.Append ("\r\n");
                if (System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["Depth"]) == 1)
                {
                    result.Append ("\r\n<tr><td class=\"button buttonselected\"><a href=\"");
                    result.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["WapUrl"].ToString ());
                    result.Append ("\">&nbsp;&nbsp;");
                    result.Append (HtmlEncode4 ());
                    result.Append ("</a></td></tr>\r\n");
                }
                result.Append ("\r\n");
                if (System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["Depth"]) > 1)
                {
                    result.Append ("\r\n<tr><td class=\"subbutton buttonselected\"><a href=\"");
                    result.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["WapUrl"].ToString ());
                    result.Append ("\">");
                    for (_for1 = 1; _for1 <= System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["Depth"]); _for1 ++)
                    {
                        result.Append ("&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                    result.Append (HtmlEncode5 ());
                    result.Append ("</a></td></tr>\r\n");
                }
                result.Append ("\r\n");
            }
            result.Append ("\r\n");
            if (System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["ID"]) != int.Parse (QueryStringchannelid))
            {
                result.Append ("\r\n");
                if (System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["Depth"]) == 1)
                {
                    result.Append ("\r\n<tr><td class=\"button\"><a href=\"");
                    result.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["WapUrl"].ToString ());
                    result.Append ("\">&nbsp;&nbsp;");
                    result.Append (HtmlEncode6 ());
                    result.Append ("</a></td></tr>\r\n");
                }
                result.Append ("\r\n");
                if (System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["Depth"]) > 1)
                {
                    result.Append ("\r\n<tr><td class=\"subbutton\"><a href=\"");
                    result.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["WapUrl"].ToString ());
                    result.Append ("\">");
                    for (_for2 = 1; _for2 <= System.Convert.ToInt32 (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["Depth"]); _for2 ++)
                    {
                        result.Append ("&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                    result.Append (HtmlEncode7 ());
                    result.Append ("</a></td></tr>\r\n");
                }
                result.Append ("\r\n");
            }
            result.Append ("\r\n");
        }

        /// <summary>
        /// HtmlEncode4 to HtmlEncode7 all encode FullName of the tree row at
        /// _dataTable1Rows1RowIndex, so they are valid only inside the DataTable1 loop.
        /// </summary>
        private string HtmlEncode4 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["FullName"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private string HtmlEncode5 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["FullName"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private string HtmlEncode6 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["FullName"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private string HtmlEncode7 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataTable1.Rows[_dataTable1Rows1RowIndex] ["FullName"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        /// <summary>
        /// Requests 20 quotes per page for the page in QueryStringpageno, defaulting to 1. The
        /// location bar, page links and rows are written only when the result has rows; otherwise
        /// this section stays empty.
        /// </summary>
        private void DataPaging1 (StringBuilder result)
        {
            _dataPaging1 = Data.GetQuotePaging (int.Parse (QueryStringsiteid), int.Parse (QueryStringchannelid) , false , (string) null , 20 , QueryStringpageno == null ? 1 : int.Parse (QueryStringpageno));
            _dataPaging1Order = "";
            if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
            {
                result.Append ("\r\n<table class=\"bar\">\r\n<tr>\r\n<td>\r\n<span class=\"location\">\r\n");
                DataRow4 (result);
                DataTable2 (result);
                result.Append ("\r\n</span>\r\n");
                DataPaging1PagingNo1 (result);
                result.Append ("\r\n</td>\r\n</tr>\r\n</table>\r\n");
                for (_dataPaging1Rows1RowIndex = 0; _dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex; _dataPaging1Rows1RowIndex ++)
                {
                    DataPaging1Rows1Row1 (result);
                }
                result.Append ("\r\n");
            }
            if (_dataPaging1 != null)
            {
                _dataPaging1.Dispose ();
            }
        }

        /// <summary>
        /// Start of the location trail: a link to the site's WAP home.
        /// </summary>
        private void DataRow4 (StringBuilder result)
        {
            _dataRow4 = Data.GetSite (int.Parse (QueryStringsiteid));
            if (_dataRow4 != null)
            {
                result.Append ("<a href=\"");
                result.Append (_dataRow4 ["WapUrl"].ToString ());
                result.Append ("\">首页</a>");

                _dataRow4.Table.Dispose ();
                _dataRow4 = null;
            }
        }

        /// <summary>
        /// Writes the trail of ancestor channels, with every row but the last as a link and the
        /// last as plain text.
        /// </summary>
        private void DataTable2 (StringBuilder result)
        {
            _dataTable2Order = "";
            _dataTable2 = Data.GetChannelLocation (int.Parse (QueryStringsiteid) , int.Parse (QueryStringchannelid));
            if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
            {
                for (_dataTable2Rows1RowIndex = 0; _dataTable2.Rows.Count > _dataTable2Rows1RowIndex; _dataTable2Rows1RowIndex ++)
                {
                    // linkEnd stops the inner loop one row before the end, so the outer loop body
                    // runs once. With 3 rows, linkEnd is 2: rows 0 and 1 become links, row 2 is
                    // written plain, then the index reaches 3 and the outer loop exits. With 1
                    // row, linkEnd is 0 and only the plain name is written.
                    int linkEnd = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);
                    if (linkEnd > _dataTable2.Rows.Count)
                    {
                        linkEnd = _dataTable2.Rows.Count;
                    }
                    for (; _dataTable2Rows1RowIndex < linkEnd; _dataTable2Rows1RowIndex ++)
                    {
                        DataTable2Rows1Row1 (result);
                    }
                    DataTable2Rows1Row2 (result);
                }
            }
            if (_dataTable2 != null)
            {
                _dataTable2.Dispose ();
                _dataTable2 = null;
            }
        }

        /// <summary>
        /// Each link is preceded by an encoded &gt; separator, which follows the home link from
        /// DataRow4.
        /// </summary>
        private void DataTable2Rows1Row1 (StringBuilder result)
        {
            result.Append (" &gt; <a href=\"");
            result.Append (_dataTable2.Rows[_dataTable2Rows1RowIndex] ["WapUrl"].ToString ());
            result.Append ("\">");
            result.Append (HtmlEncode8 ());
            result.Append ("</a>");
        }

        private string HtmlEncode8 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataTable2.Rows[_dataTable2Rows1RowIndex] ["FullName"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private void DataTable2Rows1Row2 (StringBuilder result)
        {
            result.Append (" &gt; ");
            result.Append (HtmlEncode9 ());
        }

        /// <summary>
        /// Reads the row left under the cursor after the inner loop, which is the last row.
        /// </summary>
        private string HtmlEncode9 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataTable2.Rows[_dataTable2Rows1RowIndex] ["FullName"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        /// <summary>
        /// Chooses a ten-page window, then writes the page links. With more than 10 pages, the
        /// window starts 4 before the current page, clamped to 1 to 10 near the start and to the
        /// last ten near the end. For example, with 20 pages, page 8 shows 4 to 13 and page 17
        /// shows 11 to 20.
        /// </summary>
        private void DataPaging1PagingNo1 (StringBuilder result)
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
                // With 10 pages or fewer, all pages are shown.
                _dataPaging1PagingNo1BeginNo = 1;
                _dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
            }
            // A single page gets no navigation at all.
            if (_dataPaging1.PageCount > 1)
            {
                result.Append ("\r\n<span>\r\n翻页:\r\n");
                // The first and previous links, the next and last links, and the jump form all
                // appear only when there are more than 10 pages.
                if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
                {
                    result.Append ("<a href=\"");
                    result.Append (GetUrl ("pageno", "1"));
                    result.Append ("\">首页</a>&nbsp;<a href=\"");
                    result.Append (GetUrl ("pageno", _dataPaging1.PrevPageNo.ToString ()));
                    result.Append ("\">上一页</a>&nbsp;");
                }
                result.Append ("\r\n");
                // Pages before the current one are links, the current page is plain text, and
                // pages after it up to the window end are links.
                for (_dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo; _dataPaging1PagingNo1PL1No < _dataPaging1.PageNo; _dataPaging1PagingNo1PL1No ++)
                {
                    result.Append ("<a href=\"");
                    result.Append (GetUrl ("pageno" , _dataPaging1PagingNo1PL1No.ToString ()));
                    result.Append ("\">");
                    result.Append (_dataPaging1PagingNo1PL1No.ToString ());
                    result.Append ("</a>&nbsp;");
                }
                result.Append (_dataPaging1.PageNo.ToString ());
                result.Append ("&nbsp;");
                for (_dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1; _dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo; _dataPaging1PagingNo1PR1No ++)
                {
                    result.Append ("<a href=\"");
                    result.Append (GetUrl ("pageno", _dataPaging1PagingNo1PR1No.ToString ()));
                    result.Append ("\">");
                    result.Append (_dataPaging1PagingNo1PR1No.ToString ());
                    result.Append ("</a>&nbsp;");
                }
                result.Append ("\r\n");
                if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
                {
                    result.Append ("<a href=\"");
                    result.Append (GetUrl ("pageno", _dataPaging1.NextPageNo.ToString ()));
                    result.Append ("\">下一页</a>&nbsp;<a href=\"");
                    result.Append (GetUrl ("pageno" , _dataPaging1.PageCount.ToString ()));
                    result.Append ("\">尾页</a>&nbsp;");
                }
                result.Append ("\r\n");
                // The jump form's script checks that the typed number lies between 1 and PageCount
                // and differs from the current page, otherwise it cancels submission. It then
                // appends the page to the action built by GetUrl with a null value.
                if (_dataPaging1.PageCount > 10)
                {
                    result.Append ("<form id=\"");
                    result.Append ("pageno");
                    result.Append ("\" action=\"");
                    result.Append (GetUrl ("pageno" , null));
                    result.Append ("\" method=\"post\" onsubmit=\"if(document.getElementById('");
                    result.Append ("pageno");
                    result.Append ("').");
                    result.Append ("pageno");
                    result.Append (".value>0&&document.getElementById('");
                    result.Append ("pageno");
                    result.Append ("').");
                    result.Append ("pageno");
                    result.Append (".value<=");
                    result.Append (_dataPaging1.PageCount.ToString ());
                    result.Append ("&&document.getElementById('");
                    result.Append ("pageno");
                    result.Append ("').");
                    result.Append ("pageno");
                    result.Append (".value!=");
                    result.Append (_dataPaging1.PageNo.ToString ());
                    result.Append ("){");
                    // In static mode, page 1 uses the bare action and higher pages add the pageno
                    // suffix, matching GetUrl's naming. The extension is appended here as a fixed
                    // string.
                    if (_isStaticMode)
                    {
                        result.Append ("if(document.getElementById('");
                        result.Append ("pageno");
                        result.Append ("').");
                        result.Append ("pageno");
                        result.Append (".value>1){document.getElementById('");
                        result.Append ("pageno");
                        result.Append ("').action+='pageno'+document.getElementById('");
                        result.Append ("pageno");
                        result.Append ("').");
                        result.Append ("pageno");
                        result.Append (".value;}document.getElementById('");
                        result.Append ("pageno");
                        result.Append ("').action+='.shtml';");
                    }
                    else
                    {
                        // Active mode appends the page as one more query parameter after the
                        // action's query string.
                        result.Append ("document.getElementById('");
                        result.Append ("pageno");
                        result.Append ("').action+='&pageno='+document.getElementById('");
                        result.Append ("pageno");
                        result.Append ("').");
                        result.Append ("pageno");
                        result.Append (".value;");
                    }
                    result.Append ("}else{return false;}\"><input name=\"");
                    result.Append ("pageno");
                    result.Append ("\" type=\"text\" value=\"");
                    result.Append (_dataPaging1.PageCount.ToString ());
                    result.Append ("\" size=\"5\"/><button type=\"submit\">跳页</button></form>");
                }
                result.Append ("\r\n</span>\r\n");
            }
        }

        /// <summary>
        /// Writes one table per quote: a thumbnail cell only when ImageUrl is set, the encoded
        /// title link, the creation date, and the encoded summary when it is not empty.
        /// </summary>
        private void DataPaging1Rows1Row1 (StringBuilder result)
        {
            result.Append ("\r\n<table class=\"row\" width=\"100%\" border=\"0\" cellpadding=\"4\" cellspacing=\"0\">\r\n<tr>\r\n");
            if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["ImageUrl"].ToString () != "")
            {
                result.Append ("<td width=\"10\"><a href=\"");
                result.Append (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["WapUrl"].ToString ());
                result.Append ("\" target=\"_blank\"><img src=\"");
                result.Append (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["ImageUrl"].ToString ());
                result.Append ("\"/></a></td>");
            }
            result.Append ("\r\n<td>\r\n<a href=\"");
            result.Append (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["WapUrl"].ToString ());
            result.Append ("\" target=\"_blank\">");
            result.Append (HtmlEncode10 ());
            result.Append ("</a><font class=\"datetime\"><nobr>");
            // CreateDate goes through LordaTor.DateTime.ConvertTimeZone with the fixed +08:00
            // offset string before formatting. When the call returns null, no date is written.
            _dateFormat1 = LordaTor.DateTime.ConvertTimeZone (Convert.ToDateTime (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["CreateDate"]) , "+08:00" , "");
            if (_dateFormat1 != null)
            {
                result.Append (_dateFormat1.Value.Year.ToString ());
                result.Append ("-");
                result.Append (_dateFormat1.GetMonth (2));
                result.Append ("-");
                result.Append (_dateFormat1.GetDay (2));
            }
            result.Append ("</nobr></font>\r\n");
            if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["Summary"].ToString () != "")
            {
                result.Append ("<p>");
                result.Append (HtmlEncode11 ());
                result.Append ("</p>");
            }
            result.Append ("\r\n</td>\r\n</tr>\r\n</table>\r\n");
        }

        /// <summary>
        /// HtmlEncode10 and HtmlEncode11 read the quote at _dataPaging1Rows1RowIndex, so they
        /// depend on the loop in DataPaging1.
        /// </summary>
        private string HtmlEncode10 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["Title"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private string HtmlEncode11 ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.Append (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex] ["Summary"].ToString ());
            return HttpUtility.HtmlEncode (sb.ToString ());
        }

        private void DataRow5 (StringBuilder result)
        {
            _dataRow5 = Data.GetSite (int.Parse (QueryStringsiteid));
            if (_dataRow5 != null)
            {
                result.Append ("\r\n<table border=\"0\" width=\"100%\">\r\n<tr>\r\n<td valign=top>\r\n<p class=\"tplain\">\r\n");
                result.Append (_dataRow5 ["CopyRight"].ToString ());
                result.Append ("\r\n");
                if (_dataRow5 ["ICP"].ToString () != "")
                {
                    result.Append ("&nbsp;&nbsp;<a href=\"http://www.miibeian.gov.cn/\" target=\"_blank\">");
                    result.Append (_dataRow5 ["ICP"].ToString ());
                    result.Append ("</a>");
                }
                result.Append ("\r\n</p>\r\n</td>\r\n<td align=\"right\">");
                result.Append (_dataRow5 ["TrackingCodes"].ToString ());
                result.Append ("</td>\r\n</tr>\r\n</table>\r\n");

                _dataRow5.Table.Dispose ();
                _dataRow5 = null;
            }
        }
    }
}
