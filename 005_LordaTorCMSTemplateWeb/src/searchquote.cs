/*
 * Renders the HTML page for a site's quote search, either as a live response or as a static file
 * with a generated name. Callers fill the public QueryString and Form fields, then call
 * GenerateActivePage or GenerateStaticPage. Both go through Load, which merges the request values,
 * clears Result and runs DataRow1. DataRow1 writes the page shell and calls the other render
 * methods in document order, each appending to the one StringBuilder passed down. Rows, tables and
 * the paging object sit in fields while a section renders, so helpers read the current row through
 * shared index fields, and GetUrl builds every link from the same request state.
 */
using System;
using System.Data;
using LordaTor;
using LordaTor.CMS;
using System.Web;
using System.Text;

namespace LordaTor.CMSTemplate.Web
{
/// <summary>
/// Rendering state lives in fields, so calls on one instance must not overlap, and the public
/// inputs must be set before either Generate method runs.
/// </summary>
public class searchquote : IDisposable
{
/* 网页设置 */

public StringBuilder Result                                        = new StringBuilder(7323);
/// <summary>
/// Raw request values set by the caller. QueryStringsiteid must parse as an int, because every data
/// call passes it through int.Parse, which throws on null or non-numeric text.
/// </summary>
public string QueryStringsiteid;
public string QueryStringpageno;
public string QueryStringkeyword;
/// <summary>
/// Posted values; when present they override the query string, and several values are joined with
/// commas.
/// </summary>
public string[] Formkeyword;
public string[] Formpageno;
/// <summary>
/// Effective keyword and page number after the merge in Load; GetUrl and the render methods read
/// these.
/// </summary>
private string _requestkeyword;
private string _requestpageno;
private string _sitePath;
private string _applicationPath;
/// <summary>
/// Set by GenerateStaticPage and read only by GetUrl to choose the link format.
/// </summary>
private bool _isStaticMode;
private bool _hasBaseFileName;
private string _generateBaseFileName;
private string _generateFileExtension;

/* 数据区 */

private DataRow _dataRow1;
private DataRow _dataRow2;
private DataTable _dataTable1;
private string _dataTable1Order;
/// <summary>
/// Row index shared between the menu loop and the helpers it calls, which read the current row
/// through it.
/// </summary>
private int _dataTable1Rows1RowIndex;
public DataPaging _dataPaging1;
private string _dataPaging1Order;
/// <summary>
/// Bounds of the page number window and counters for the left and right page links, all filled by
/// DataPaging1PagingNo1.
/// </summary>
private int _dataPaging1PagingNo1BeginNo;
private int _dataPaging1PagingNo1EndNo;
private int _dataPaging1PagingNo1PL1No;
private int _dataPaging1PagingNo1PR1No;
private int _dataPaging1Rows1RowIndex;
private DateTime _dateFormat1;


public searchquote (string sitePath, string applicationPath)
{
    _sitePath = sitePath;
    _applicationPath = applicationPath;
}

/// <summary>
/// Dispose(false) does not look at its flag, so the finalizer also disposes any tables and paging
/// object still held.
/// </summary>
~searchquote ()
{
	Dispose(false);
}

/// <summary>
/// Releases each held data object and nulls its field, so a second call finds nothing left to
/// release. For the rows, their owning Table is what gets disposed.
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

/// <summary>
/// Active mode makes GetUrl emit query strings for the pager links.
/// </summary>
public StringBuilder GenerateActivePage()
{
    _isStaticMode = false;
    Load();
    return Result;
}


/// <summary>
/// fileName is the static name of the current page, computed by GetUrl(null, null) after rendering.
/// A null baseFileName selects flat naming that writes every parameter into the name; otherwise
/// only baseFileName and the page number are used.
/// </summary>
public StringBuilder GenerateStaticPage(out string fileName
, string baseFileName
, string extension)
{
    _isStaticMode = true;

    if (baseFileName == null)
    {
        _hasBaseFileName = false;
        _generateBaseFileName = "searchquote";
    }
    else
    {
        _hasBaseFileName = true;
        _generateBaseFileName = baseFileName;
    }

    _generateFileExtension = extension;

    Load();
    fileName = GetUrl(null, null);
    return Result;
}


/// <summary>
/// The form values are checked after the query string, so a posted keyword or page number wins.
/// Example: query keyword a with form keyword values b and c gives b,c.
/// </summary>
private void Load()
{
    if (QueryStringkeyword != null)
    {
        _requestkeyword = QueryStringkeyword;
    }
    if (Formkeyword != null)
    {
        _requestkeyword = String.Join(",", Formkeyword);
    }
    if (QueryStringpageno != null)
    {
        _requestpageno = QueryStringpageno;
    }
    if (Formpageno != null)
    {
        _requestpageno = String.Join(",", Formpageno);
    }
    // Emptied rather than replaced, so the returned builder stays the same object each time.
    StringBuilder result = Result;
    if (result.Length > 0)
    {
        result.Remove(0, result.Length);
    }
    DataRow1(result);
}


/// <summary>
/// Builds a link that keeps the current request state but sets key to value. A null value leaves
/// that parameter out, and a null key gives the link for the current page itself.
/// </summary>
private string GetUrl(string key, string value)
{
    string url;

    if (_isStaticMode)
    {
        url = _generateBaseFileName;

        if (_hasBaseFileName)
        {

            // Named base: only the page number enters the name, and page 1 keeps the bare name.
            // Example: base news/, page 3, extension .htm gives news/indexpageno3.htm, while page
            // 1 gives news/index.htm.
            if (key == "pageno")
            {
                if (value != null && value != "1")
                {
                    if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length-1] == '/')
                        url += "index";
                    url += "pageno" + value;
                }
            }
            else if (!String.IsNullOrEmpty(QueryStringpageno)  && QueryStringpageno != "1")
            {
                if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length-1] == '/')
                    url += "index";
                url += "pageno" + QueryStringpageno;
            }

            if (key == null)
            {
                if (url == "" || url[url.Length-1] == '/')
                    url += "index";
                url += _generateFileExtension;
            }
            else if (value == null)
            {
                // With a key but a null value the extension is left off, which leaves a stem for
                // the caller to extend.
                if (url == "" || url[url.Length-1] == '/')
                    url += "index";
            }
            else if (url == "")
            {
                // An empty name with a given value becomes the current directory.
                url = ".";
            }
            else if (url[url.Length-1] != '/')
            {
                url += _generateFileExtension;
            }
        }
        else 
        {

        // Flat naming from the default base: siteid, keyword and page number are each written as a
        // name followed by its value. Example: siteid 3, keyword a b, page 2 and extension .html
        // give searchquotesiteid3keyworda+bpageno2.html.
        if (key == "siteid")
        {
            if (value != null)
            {
                url += "siteid" + value;
            }
        }
        else if (!String.IsNullOrEmpty(QueryStringsiteid))
        {
            url += "siteid" + QueryStringsiteid;
        }

        if (key == "keyword")
        {
            if (value != null)
            {
                url += "keyword" + HttpUtility.UrlEncode(value);
            }
        }
        else if (!String.IsNullOrEmpty(_requestkeyword))
        {
            url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
        }

        if (key == "pageno")
        {
            if (value != null && value != "1")
            {
                url += "pageno" + value;
            }
        }
        else if (!String.IsNullOrEmpty(_requestpageno) && _requestpageno != "1")
        {
            url += "pageno" + _requestpageno;
        }

        // The extension is withheld only when a key is given with a null value.
        if (key == null || value != null)
        {
            url += _generateFileExtension;
        }

        }
    }
    else
    {
        // Active mode builds a query string that starts with ?, and first tracks whether an &
        // separator is needed. Example: siteid 3, keyword a b and a link to page 2 give
        // ?siteid=3&keyword=a+b&pageno=2. Unlike static mode, page 1 is written out explicitly.
        string concat = "?";
        bool first = true;
        if (key == "siteid")
        {
            if (value != null)
            {
                first = false;
                concat += "siteid=" + value;
            }
        }
        else if (QueryStringsiteid != null)
        {
            first = false;
            concat += "siteid=" + QueryStringsiteid;
        }
        if (key == "keyword")
        {
            if (value != null)
            {
                if (first)
                {
                    first = false;
                    concat += "keyword=" + HttpUtility.UrlEncode(value);
                }
                else
                {
                    concat += "&keyword=" + HttpUtility.UrlEncode(value);
                }
            }
        }
        else if (_requestkeyword != null)
        {
            if (first)
            {
                first = false;
                concat += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
            }
            else
            {
                concat += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
            }
        }
        if (key == "pageno")
        {
            if (value != null)
            {
                if (first)
                {
                    first = false;
                    concat += "pageno=" + value;
                }
                else
                {
                    concat += "&pageno=" + value;
                }
            }
        }
        else if (_requestpageno != null)
        {
            if (first)
            {
                first = false;
                concat += "pageno=" + _requestpageno;
            }
            else
            {
                concat += "&pageno=" + _requestpageno;
            }
        }

        url = concat;
    }

    return url;
}

/// <summary>
/// Writes the whole page around the site row. If GetSite returns null, nothing is appended and
/// Result stays empty. The row is released at the end, so everything that reads _dataRow1,
/// DataPaging1 included, must run before that.
/// </summary>
private void DataRow1(StringBuilder result)
{
    _dataRow1 = Data.GetSite(int.Parse(QueryStringsiteid));
    if (_dataRow1 != null)
    {
        // The title, keywords and description all combine the keyword with the site's FullName
        // through HtmlEncode1 to HtmlEncode3.
        result.Append("\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">\r\n<html>\r\n<head>\r\n<title>");
        result.Append(HtmlEncode1());
        result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
        result.Append(HtmlEncode2());
        result.Append("\"/>\r\n<meta name=\"description\" content=\"");
        result.Append(HtmlEncode3());
        result.Append("\"/>\r\n<link rel=\"shortcut icon\" href=\"");
        result.Append(_sitePath);
        result.Append("images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"");
        result.Append(_applicationPath);
        result.Append("css/utility.css\"/>\r\n</head>\r\n<body class=\"upbody\">\r\n<table width=\"100%\" border=\"0\" class=\"maintab\">\r\n\r\n<tr>\r\n<td colspan=\"2\">\r\n<table id=\"header\">\r\n<tr>\r\n<td>");
        DataRow2(result);
        // The search form posts to the handler with siteid in its action, so the keyword arrives
        // through Formkeyword while siteid stays in the query string.
        result.Append("</td>\r\n<td align=\"right\">\r\n<form method=\"post\" action=\"");
        result.Append(_applicationPath);
        result.Append("searchquote.ashx?siteid=");
        result.Append(QueryStringsiteid);
        result.Append("\">\r\n<input type=\"text\" name=\"keyword\" value=\"");
        result.Append(HtmlEncode4());
        result.Append("\" size=\"14\"/><button type=\"submit\">搜索</button>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td class=\"maintd\" valign=\"top\">\r\n\r\n<table align=\"left\" border=\"0\" class=\"menu\">\r\n<tr><td class=\"button\"><a href=\"");
        result.Append(_dataRow1["Url"].ToString());
        result.Append("\">&nbsp;&nbsp;首页</a></td></tr>\r\n");
        DataTable1(result);
        result.Append("\r\n<tr><td class=\"other\"></td></tr>\r\n<tr><td class=\"sbutton\"></td></tr>\r\n<tr><td class=\"bottoma\"></td></tr>\r\n<tr><td class=\"bottomb\"></td></tr>    \t\r\n</table>\r\n<br/><br/><br/>\r\n\r\n</td>\r\n<td class=\"maintd2\" valign=\"top\">\r\n\r\n");
        // The banner appears only when the site has an ImageUrl.
        if (_dataRow1["ImageUrl"].ToString() != "")
        {
            result.Append("<p class=\"banner\"><a href=\"");
            result.Append(_dataRow1["Url"].ToString());
            result.Append("\"><img src=\"");
            result.Append(_dataRow1["ImageUrl"].ToString());
            result.Append("\"/></a></p>");
        }
        result.Append("\r\n\r\n");
        // With no keyword a prompt is shown and no search runs. This test and the next are exact
        // opposites, so only one of the two branches renders.
        if (String.IsNullOrEmpty(_requestkeyword))
        {
            result.Append("\r\n<table class=\"bar\">\r\n<tr>\r\n<td>\r\n<span class=\"location\"><a href=\"");
            result.Append(_dataRow1["Url"].ToString());
            result.Append("\">首页</a> &gt; 搜索结果</span>\r\n</td>\r\n</tr>\r\n</table>\r\n<div class=\"content\">\r\n请输入要搜索的关键词\r\n</div>\r\n");
        }
        result.Append("\r\n");
        if (!String.IsNullOrEmpty(_requestkeyword))
        {
            result.Append("\r\n");
            DataPaging1(result);
            result.Append("\r\n");
        }
        result.Append("\r\n\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td></td>\r\n<td>\r\n<hr/>\r\n<table border=\"0\" width=\"100%\">\r\n<tr>\r\n<td valign=top>\r\n<p class=\"tplain\">\r\n");
        result.Append(_dataRow1["CopyRight"].ToString());
        result.Append("\r\n");
        if (_dataRow1["ICP"].ToString() != "")
        {
            result.Append("&nbsp;&nbsp;<a href=\"http://www.miibeian.gov.cn/\" target=\"_blank\">");
            result.Append(_dataRow1["ICP"].ToString());
            result.Append("</a>");
        }
        result.Append("\r\n</p>\r\n</td>\r\n<td align=\"right\">");
        result.Append(_dataRow1["TrackingCodes"].ToString());
        result.Append("</td>\r\n</tr>\r\n</table>\r\n</td>\r\n</tr>\r\n\r\n</table>\r\n</body>\r\n</html>\r\n");
        _dataRow1.Table.Dispose();
        _dataRow1 = null;
    }
}

/// <summary>
/// The joined text is encoded as a whole, and a null keyword appends nothing. Example: keyword
/// a&lt;b with FullName Site gives a&amp;lt;b - Site.
/// </summary>
private string HtmlEncode1()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_requestkeyword);
    sb.Append(" - ");
    sb.Append(_dataRow1["FullName"].ToString());

    return HttpUtility.HtmlEncode(sb.ToString());
}
/// <summary>
/// Same as HtmlEncode1 but with a comma separator; HtmlEncode3 produces identical text for the
/// description.
/// </summary>
private string HtmlEncode2()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_requestkeyword);
    sb.Append(",");
    sb.Append(_dataRow1["FullName"].ToString());

    return HttpUtility.HtmlEncode(sb.ToString());
}
private string HtmlEncode3()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_requestkeyword);
    sb.Append(",");
    sb.Append(_dataRow1["FullName"].ToString());

    return HttpUtility.HtmlEncode(sb.ToString());
}
/// <summary>
/// Fetches the site again for the header logo. The two ImageUrl tests are complementary, so exactly
/// one img is written: the default logo under the application path, or the site's own image.
/// </summary>
private void DataRow2(StringBuilder result)
{
    _dataRow2 = Data.GetSite(int.Parse(QueryStringsiteid));
    if (_dataRow2 != null)
    {
        result.Append("<a href=\"");
        result.Append(_dataRow2["Url"].ToString());
        result.Append("\">");
        if (_dataRow2["ImageUrl"].ToString() == "")
        {
            result.Append("<img src=\"");
            result.Append(_applicationPath);
            result.Append("images/logo.gif\"/>");
        }
        if (_dataRow2["ImageUrl"].ToString() != "")
        {
            result.Append("<img src=\"");
            result.Append(_dataRow2["ImageUrl"].ToString());
            result.Append("\"/>");
        }
        result.Append("</a>");
        _dataRow2.Table.Dispose();
        _dataRow2 = null;
    }
}


/// <summary>
/// Encoded keyword for the search box value, so the box shows the current search.
/// </summary>
private string HtmlEncode4()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_requestkeyword);

    return HttpUtility.HtmlEncode(sb.ToString());
}
/// <summary>
/// Writes one menu entry per row returned by GetChannelTop, then disposes the table. The index must
/// be set before each DataTable1Rows1Row1 call, because that helper and HtmlEncode5 read the row
/// through it. An empty table writes nothing but is still disposed.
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
private void DataTable1Rows1Row1(StringBuilder result)
{
    result.Append("\r\n<tr><td class=\"button\"><a href=\"");
    result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
    result.Append("\">&nbsp;&nbsp;");
    result.Append(HtmlEncode5());
    result.Append("</a></td></tr>\r\n");
}

private string HtmlEncode5()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

    return HttpUtility.HtmlEncode(sb.ToString());
}

/// <summary>
/// Requests one page of quotes matching the keyword, 20 per page. The page number comes from
/// QueryStringpageno and defaults to 1 when it is null; int.Parse throws on non-numeric text.
/// </summary>
private void DataPaging1(StringBuilder result)
{
    _dataPaging1 = Data.GetQuotePaging(int.Parse(QueryStringsiteid), false, _requestkeyword, null, 20, QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
    _dataPaging1Order = "";
    // With results, this writes a location bar holding the pager, then one block per row.
    // Otherwise it writes a not-found message that echoes the encoded keyword.
    if (_dataPaging1 != null && _dataPaging1.RowsCount > 0)
    {
        result.Append("\r\n<table class=\"bar\">\r\n<tr>\r\n<td>\r\n<span class=\"location\"><a href=\"");
        result.Append(_dataRow1["Url"].ToString());
        result.Append("\">首页</a> &gt; 搜索结果</span>\r\n");
        DataPaging1PagingNo1(result);
        result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n");
        _dataPaging1Rows1RowIndex = 0;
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
        result.Append("\r\n<table class=\"bar\">\r\n<tr>\r\n<td>\r\n<span class=\"location\"><a href=\"");
        result.Append(_dataRow1["Url"].ToString());
        result.Append("\">首页</a> &gt; 搜索结果</span>\r\n</td>\r\n</tr>\r\n</table>\r\n<div class=\"content\">\r\n没有找到与“<font color=\"#c60a00\">");
        result.Append(HtmlEncode8());
        result.Append("</font>”相关的文章\r\n</div>\r\n");
    }
    if (_dataPaging1 != null)
    {
        _dataPaging1.Dispose();
    }
}
/// <summary>
/// Picks a window of at most ten page numbers around the current page. Examples with PageCount 30:
/// PageNo 3 gives 1 to 10; PageNo 12 gives 8 to 17, since 17 is below 30; PageNo 28 gives 21 to 30,
/// since 33 is not. With PageCount 7 the window is 1 to 7.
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
    // A result with a single page gets no pager at all.
    if (_dataPaging1.PageCount > 1)
    {
        result.Append("\r\n<span>\r\n翻页:\r\n");
        // The first and previous links appear only past page 1, and only when there are more than
        // ten pages.
        if (_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
        {
            result.Append("<a href=\"");
            result.Append(GetUrl("pageno", "1"));
            result.Append("\">首页</a>&nbsp;<a href=\"");
            result.Append(GetUrl("pageno", _dataPaging1.PrevPageNo.ToString()));
            result.Append("\">上一页</a>&nbsp;");
        }
        result.Append("\r\n");
        // Pages before the current one are links, the current page is plain text, and pages after
        // it up to EndNo are links again.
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
        // The next and last links mirror the first and previous ones: not on the last page, and
        // only past ten pages.
        if (_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
        {
            result.Append("<a href=\"");
            result.Append(GetUrl("pageno", _dataPaging1.NextPageNo.ToString()));
            result.Append("\">下一页</a>&nbsp;<a href=\"");
            result.Append(GetUrl("pageno", _dataPaging1.PageCount.ToString()));
            result.Append("\">尾页</a>&nbsp;");
        }
        result.Append("\r\n");
        if (_dataPaging1.PageCount > 10)
        {
            // The form action is GetUrl("pageno", null), so the script can append "&pageno=" plus
            // the number, as the page links have it. Entries outside 1 to PageCount, or equal to the
            // current page, cancel the submit. The box starts filled with the last page number.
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
        result.Append("\r\n</span>\r\n");
    }
}
/// <summary>
/// Renders the row at _dataPaging1Rows1RowIndex as a small table. It holds a thumbnail cell only
/// when ImageUrl is set, the encoded title linked to Url in a new window, the creation date, and a
/// summary paragraph only when Summary is not empty.
/// </summary>
private void DataPaging1Rows1Row1(StringBuilder result)
{
    result.Append("\r\n<table class=\"row\" width=\"100%\" border=\"0\" cellpadding=\"4\" cellspacing=\"0\">\r\n<tr>\r\n");
    if (_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString() != "")
    {
        result.Append("<td width=\"10\"><a href=\"");
        result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Url"].ToString());
        result.Append("\" target=\"_blank\"><img src=\"");
        result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ImageUrl"].ToString());
        result.Append("\"/></a></td>");
    }
    result.Append("\r\n<td>\r\n<a href=\"");
    result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Url"].ToString());
    result.Append("\" target=\"_blank\">");
    result.Append(HtmlEncode6());
    result.Append("</a><font class=\"datetime\"><nobr>");
    // CreateDate goes through ConvertTimeZone with the +08:00 argument, then prints as
    // year-month-day using GetMonth(2) and GetDay(2).
    _dateFormat1 = DateTime.ConvertTimeZone(Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]), "+08:00", "");
    if (_dateFormat1 != null)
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
    result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n");
}

/// <summary>
/// Like the other encoders, this reads the current paging row through the shared index, so it is
/// valid only while the row loop runs.
/// </summary>
private string HtmlEncode6()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());

    return HttpUtility.HtmlEncode(sb.ToString());
}
private string HtmlEncode7()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Summary"].ToString());

    return HttpUtility.HtmlEncode(sb.ToString());
}

/// <summary>
/// Keyword echoed in the not-found message, encoded like every other piece of request or database
/// text placed in the HTML.
/// </summary>
private string HtmlEncode8()
{
    StringBuilder sb = new StringBuilder();

    sb.Append(_requestkeyword);

    return HttpUtility.HtmlEncode(sb.ToString());
}
} // end
} // end
