/*
 * Renders a complete HTML article page into the shared Result builder. It serves two cases: a live
 * request, where links are query strings, and static generation, where links are file names. A
 * caller sets the public QueryString and Form fields, then calls GenerateActivePage or
 * GenerateStaticPage. Load clears Result, runs the channel check, then the article renderer, whose
 * helpers write the header, channel menu, location bar, paged content, previous/next links and
 * footer in page order. The helpers share fields (the article row, the loop row indexes, the
 * index-channel flag and the channel depth), so they depend on this call order. siteid, channelid
 * and id are read with int.Parse, so a missing or non-numeric value makes rendering throw.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Web;
using LordaTor;
using LordaTor.CMS;

namespace LordaTor.CMSTemplate.Web
{
/// <summary>
/// 文章内容页:频道树、频道位置、文章内容分页、上一篇与下一篇、频道文章列表(模板页 article.esp 编译所得类)
/// </summary>
public class article: IDisposable
{
	/// <summary>
	/// Raw siteid from the request. Every data lookup parses it with int.Parse, and it is also
	/// copied as is into the search form's action URL.
	/// </summary>
	public string QueryStringsiteid;

	/// <summary>
	/// Raw channelid. It selects the channel for the menu, location trail and banner, and marks
	/// which menu row is the current one.
	/// </summary>
	public string QueryStringchannelid;

	/// <summary>
	/// Raw article id. It selects the article, its previous and next neighbours, and the
	/// highlighted entry in the channel's article list.
	/// </summary>
	public string QueryStringid;

	/// <summary>
	/// Page number from the query string. It feeds the "第N页" title prefix and, in static mode with
	/// a base file name, the page suffix of generated names.
	/// </summary>
	public string QueryStringpageno;

	/// <summary>
	/// Posted pageno values. When present they replace the query-string value in _requestpageno,
	/// joined with commas.
	/// </summary>
	public string[] Formpageno;

	/// <summary>
	/// Output buffer returned by both Generate methods. Load empties it before rendering, so
	/// rendering twice on one instance overwrites the earlier page rather than appending to it.
	/// </summary>
	public StringBuilder Result = new StringBuilder(9084);

	/// <summary>
	/// Effective page number: the query value, replaced by the posted value when there is one. It
	/// is null when neither is given, which BeginStringPaging1 treats as page 1.
	/// </summary>
	private string _requestpageno;

	/// <summary>
	/// Prefix for the favicon link, which is its only use.
	/// </summary>
	private string _sitePath;

	/// <summary>
	/// Prefix for the stylesheet, the fallback logo image and the search handler URL.
	/// </summary>
	private string _applicationPath;

	/// <summary>
	/// True while generating a static file. It switches GetUrl between file names and query
	/// strings, and switches the jump-to-page script between its two forms.
	/// </summary>
	private bool _isStaticMode;

	/// <summary>
	/// Set when the caller supplied a base file name. GetUrl then builds only the base plus a page
	/// suffix and drops the siteid, channelid and id parts.
	/// </summary>
	private bool _hasBaseFileName;

	/// <summary>
	/// Stem of static file names: the caller's base, or "article" when none was given.
	/// </summary>
	private string _generateBaseFileName;

	/// <summary>
	/// Extension that GetUrl appends as given in static mode.
	/// </summary>
	private string _generateFileExtension;

	/// <summary>
	/// True when the current channel's Url ends with "index.shtml"; it keeps its initial true when
	/// the channel is not found. When true, the channel is highlighted in the menu and the page
	/// shows the title, the info line and the previous/next links. When false, the channel's
	/// articles are listed in the menu and the title moves into the location trail.
	/// </summary>
	private bool _isEndsWithIndex = true;

	/// <summary>
	/// Depth of the current channel row. The menu loop sets it just before DataTable2 runs, so that
	/// article entries indent one level deeper than their channel.
	/// </summary>
	private int _currentChannelDepth = 1;

	/// <summary>
	/// Stores the two path prefixes only; no data is read until a Generate method runs.
	/// </summary>
	public article(string sitePath, string applicationPath)
	{
		_sitePath = sitePath;
		_applicationPath = applicationPath;
	}

	/// <summary>
	/// Finalizer path: releases any tables still held when Dispose was never called.
	/// </summary>
	~article()
	{
		Dispose(false);
	}

	/// <summary>
	/// Disposes the table behind every row or table field that is still set. Each render helper
	/// disposes and nulls its own field when it finishes normally, so this finds work only when
	/// rendering stopped part-way, for example after int.Parse threw.
	/// </summary>
	protected virtual void Dispose(bool isDisposing)
	{
		if(_dataRow1 != null)
		{
			_dataRow1.Table.Dispose();
			_dataRow1 = null;
		}
		if(_dataRow2 != null)
		{
			_dataRow2.Table.Dispose();
			_dataRow2 = null;
		}
		if(_dataRow3 != null)
		{
			_dataRow3.Table.Dispose();
			_dataRow3 = null;
		}
		if(_dataRow4 != null)
		{
			_dataRow4.Table.Dispose();
			_dataRow4 = null;
		}
		if(_dataTable1 != null)
		{
			_dataTable1.Dispose();
			_dataTable1 = null;
		}
		if(_dataTable2 != null)
		{
			_dataTable2.Dispose();
			_dataTable2 = null;
		}
		if(_dataRow5 != null)
		{
			_dataRow5.Table.Dispose();
			_dataRow5 = null;
		}
		if(_dataRow6 != null)
		{
			_dataRow6.Table.Dispose();
			_dataRow6 = null;
		}
		if(_dataTable3 != null)
		{
			_dataTable3.Dispose();
			_dataTable3 = null;
		}
		if(_dataRow7 != null)
		{
			_dataRow7.Table.Dispose();
			_dataRow7 = null;
		}
		if(_dataRow8 != null)
		{
			_dataRow8.Table.Dispose();
			_dataRow8 = null;
		}
		if(_dataRow9 != null)
		{
			_dataRow9.Table.Dispose();
			_dataRow9 = null;
		}
	}

	/// <summary>
	/// Releases held tables, then tells the runtime not to run the finalizer, which would repeat
	/// the same work.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Renders for a live request, so every link is built as a query string from the current
	/// request values.
	/// </summary>
	public StringBuilder GenerateActivePage()
	{
		_isStaticMode = false;
		Load();
		return Result;
	}

	/// <summary>
	/// Renders for static output and returns the file name through GetUrl(null, null), which is
	/// called after Load because it reads _requestpageno. Example: base "news/" with no page number
	/// gives "news/index" plus the extension. Example: base null, siteid 1, channelid 5, id 42 and
	/// page 2 give "articlesiteid1channelid5id42pageno2" plus the extension.
	/// </summary>
	public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
	{
		_isStaticMode = true;
		if(baseFileName != null)
		{
			_hasBaseFileName = true;
			_generateBaseFileName = baseFileName;
		}
		else
		{
			_hasBaseFileName = false;
			_generateBaseFileName = "article";
		}
		_generateFileExtension = extension;
		Load();
		fileName = GetUrl(null, null);
		return Result;
	}

	/// <summary>
	/// Resolves the page number, clears Result, then renders. The channel lookup must come before
	/// the article renderer because it sets _isEndsWithIndex, which the menu and content sections
	/// read. A posted array such as ["2","3"] becomes "2,3", which int.Parse in BeginStringPaging1
	/// rejects with a FormatException.
	/// </summary>
	private void Load()
	{
		if(QueryStringpageno != null)
		{
			_requestpageno = QueryStringpageno;
		}
		if(Formpageno != null)
		{
			_requestpageno = string.Join(",", Formpageno);
		}
		StringBuilder result = Result;
		if(result.Length > 0)
		{
			result.Remove(0, result.Length);
		}
		result.Append("\r\n");
		DataRow1(result);
		result.Append("\r\n");
		DataRow2(result);
	}

	/// <summary>
	/// Builds a link to this page with one parameter replaced. key names the parameter and value
	/// its new value, where null drops it; a null key asks for the page's own URL. In active mode
	/// the result looks like "?siteid=1&amp;channelid=5&amp;id=42&amp;pageno=3" and keeps every
	/// other non-null request value. In static mode the result is a file name, built as the
	/// branches below describe.
	/// </summary>
	private string GetUrl(string key, string value)
	{
		if(_isStaticMode)
		{
			StringBuilder result = new StringBuilder(_generateBaseFileName);
			// With a base file name only a page suffix is added. Page 1 gets no suffix, so it maps
			// to the base file itself.
			if(_hasBaseFileName)
			{
				if(key == "pageno")
				{
					// Example: base "news/" with value "3" gives "news/indexpageno3" here, and the
					// extension is added below. Value "1" adds nothing, so the link stays "news/",
					// a directory.
					if((value != null) && (value != "1"))
					{
						// A base that is empty or ends in '/' names a directory, so "index"
						// supplies a file stem before the suffix.
						if((_generateBaseFileName == "") || (_generateBaseFileName[_generateBaseFileName.Length - 1] == '/'))
						{
							result.Append("index");
						}
						result.Append("pageno");
						result.Append(value);
					}
				}
				else if((! string.IsNullOrEmpty(QueryStringpageno)) && (QueryStringpageno != "1"))
				{
					// For any other key the current page number carries over, taken here from
					// QueryStringpageno rather than _requestpageno.
					if((_generateBaseFileName == "") || (_generateBaseFileName[_generateBaseFileName.Length - 1] == '/'))
					{
						result.Append("index");
					}
					result.Append("pageno");
					result.Append(QueryStringpageno);
				}
				// Own file name: a directory result becomes index plus the extension, so "news/"
				// turns into "news/index" plus the extension.
				if(key == null)
				{
					if((result.Length == 0) || (result[result.Length - 1] == '/'))
					{
						result.Append("index");
					}
					result.Append(_generateFileExtension);
				}
				else if(value == null)
				{
					// A key with a null value gets no extension, which lets the jump script append
					// pageno and ".shtml" itself. A directory base still gains "index".
					if((result.Length == 0) || (result[result.Length - 1] == '/'))
					{
						result.Append("index");
					}
				}
				else if(result.Length == 0)
				{
					// An empty base at page 1 leaves nothing to link to, so "." points at the
					// current directory.
					result.Append(".");
				}
				else if(result[result.Length - 1] != '/')
				{
					// A result ending in '/' stays a directory link; anything else gets the
					// extension.
					result.Append(_generateFileExtension);
				}
			}
			else
			{
				// Without a base file name, each parameter is appended as its name followed by its
				// value, in the fixed order siteid, channelid, id, pageno; empty values are
				// skipped. Example: siteid 1, channelid 5 and id 42 give
				// "articlesiteid1channelid5id42".
				if(key == "siteid")
				{
					if(value != null)
					{
						result.Append("siteid");
						result.Append(value);
					}
				}
				else if(! string.IsNullOrEmpty(QueryStringsiteid))
				{
					result.Append("siteid");
					result.Append(QueryStringsiteid);
				}
				if(key == "channelid")
				{
					if(value != null)
					{
						result.Append("channelid");
						result.Append(value);
					}
				}
				else if(! string.IsNullOrEmpty(QueryStringchannelid))
				{
					result.Append("channelid");
					result.Append(QueryStringchannelid);
				}
				if(key == "id")
				{
					if(value != null)
					{
						result.Append("id");
						result.Append(value);
					}
				}
				else if(! string.IsNullOrEmpty(QueryStringid))
				{
					result.Append("id");
					result.Append(QueryStringid);
				}
				// A missing page number or page 1 adds no suffix, so the first page shares the
				// name of the unpaged file.
				if(key == "pageno")
				{
					if((value != null) && (value != "1"))
					{
						result.Append("pageno");
						result.Append(value);
					}
				}
				else if((! string.IsNullOrEmpty(_requestpageno)) && (_requestpageno != "1"))
				{
					result.Append("pageno");
					result.Append(_requestpageno);
				}
				// The extension is added for the own-name case and for real values. A null value
				// leaves the name open for the jump script.
				if((key == null) || (value != null))
				{
					result.Append(_generateFileExtension);
				}
			}
			return result.ToString();
		}
		else
		{
			// Active mode: isFirst chooses between a leading parameter and an '&'-joined one.
			// Unlike static mode, a request value is kept whenever it is non-null, even when it is
			// empty, and page 1 is written out as "pageno=1".
			StringBuilder result = new StringBuilder("?");
			bool isFirst = true;
			if(key == "siteid")
			{
				if(value != null)
				{
					isFirst = false;
					result.Append("siteid=");
					result.Append(value);
				}
			}
			else if(QueryStringsiteid != null)
			{
				isFirst = false;
				result.Append("siteid=");
				result.Append(QueryStringsiteid);
			}
			if(key == "channelid")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						result.Append("channelid=");
						result.Append(value);
					}
					else
					{
						result.Append("&channelid=");
						result.Append(value);
					}
				}
			}
			else if(QueryStringchannelid != null)
			{
				if(isFirst)
				{
					isFirst = false;
					result.Append("channelid=");
					result.Append(QueryStringchannelid);
				}
				else
				{
					result.Append("&channelid=");
					result.Append(QueryStringchannelid);
				}
			}
			if(key == "id")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						result.Append("id=");
						result.Append(value);
					}
					else
					{
						result.Append("&id=");
						result.Append(value);
					}
				}
			}
			else if(QueryStringid != null)
			{
				if(isFirst)
				{
					isFirst = false;
					result.Append("id=");
					result.Append(QueryStringid);
				}
				else
				{
					result.Append("&id=");
					result.Append(QueryStringid);
				}
			}
			if(key == "pageno")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						result.Append("pageno=");
						result.Append(value);
					}
					else
					{
						result.Append("&pageno=");
						result.Append(value);
					}
				}
			}
			else if(_requestpageno != null)
			{
				if(isFirst)
				{
					isFirst = false;
					result.Append("pageno=");
					result.Append(_requestpageno);
				}
				else
				{
					result.Append("&pageno=");
					result.Append(_requestpageno);
				}
			}
			return result.ToString();
		}
	}

	private DataRow _dataRow1;

	/// <summary>
	/// Looks up the current channel only to set _isEndsWithIndex. It writes nothing but line breaks
	/// and releases the row at once.
	/// </summary>
	private void DataRow1(StringBuilder result)
	{
_dataRow1 = Data.GetChannel(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid));
if(_dataRow1 != null)
{
result.Append("\r\n");
_isEndsWithIndex = _dataRow1["Url"].ToString().EndsWith("index.shtml");
result.Append("\r\n");
_dataRow1.Table.Dispose();
_dataRow1 = null;
}
	}

	private DataRow _dataRow2;

	/// <summary>
	/// Top-level renderer. When the article is not found, nothing beyond the leading line breaks is
	/// written. _dataRow2 stays set for the whole page because the title, meta and content helpers
	/// read it, and it is released only after the footer.
	/// </summary>
	private void DataRow2(StringBuilder result)
	{
_dataRow2 = Data.GetArticle(int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
if(_dataRow2 != null)
{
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
DataRow3(result);
result.Append("</td>\r\n<td align=\"right\">\r\n<form method=\"post\" action=\"");
result.Append(_applicationPath);
result.Append("searcharticle.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append("\">\r\n<input type=\"text\" name=\"keyword\" size=\"14\"/><button type=\"submit\">搜索</button>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td class=\"maintd\" valign=\"top\">\r\n\r\n<table align=\"left\" border=\"0\" class=\"menu\">\r\n");
// The fixed home entry comes first in the menu table, followed by the channel tree rows.
DataRow4(result);
result.Append("\r\n");
DataTable1(result);
result.Append("\r\n<tr><td class=\"other\"></td></tr>\r\n<tr><td class=\"sbutton\"></td></tr>\r\n<tr><td class=\"bottoma\"></td></tr>\r\n<tr><td class=\"bottomb\"></td></tr>    \t\r\n</table>\r\n<br/><br/><br/>\r\n\r\n</td>\r\n<td class=\"maintd2\" valign=\"top\">\r\n\r\n");
DataRow5(result);
result.Append("\r\n\r\n");
StringPaging1(result);
result.Append("\r\n\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td></td>\r\n<td>\r\n<hr/>\r\n");
DataRow9(result);
result.Append("\r\n</td>\r\n</tr>\r\n\r\n</table>\r\n</body>\r\n</html>\r\n");
_dataRow2.Table.Dispose();
_dataRow2 = null;
}
	}

	/// <summary>
	/// Builds the page title. Pages above 1 get a "第N页 - " prefix, followed by SeoTitle or, when
	/// that is empty, Title, all HTML-encoded. Example: page 3 of an article titled "A&amp;B" with
	/// no SeoTitle gives "第3页 - A&amp;amp;B". The prefix follows QueryStringpageno only, so a
	/// posted page number leaves the title unchanged.
	/// </summary>
	private string HtmlEncode1()
	{
StringBuilder bufTitle = new StringBuilder();
			if(QueryStringpageno != null && int.Parse(QueryStringpageno) > 1)
			{
bufTitle.Append("第");
bufTitle.Append(QueryStringpageno);
bufTitle.Append("页 - ");
			}
			if(_dataRow2["SeoTitle"].ToString() != "")
			{
bufTitle.Append(_dataRow2["SeoTitle"].ToString());
			}
			if(_dataRow2["SeoTitle"].ToString() == "")
			{
bufTitle.Append(_dataRow2["Title"].ToString());
			}
return HttpUtility.HtmlEncode(bufTitle.ToString());
	}

	/// <summary>
	/// Keywords meta: SeoKeywords, falling back to Tags when SeoKeywords is empty, encoded for use
	/// inside the attribute.
	/// </summary>
	private string HtmlEncode2()
	{
StringBuilder bufKeywords = new StringBuilder();
			if(_dataRow2["SeoKeywords"].ToString() != "")
			{
bufKeywords.Append(_dataRow2["SeoKeywords"].ToString());
			}
			if(_dataRow2["SeoKeywords"].ToString() == "")
			{
bufKeywords.Append(_dataRow2["Tags"].ToString());
			}
return HttpUtility.HtmlEncode(bufKeywords.ToString());
	}

	/// <summary>
	/// Description meta: SeoDescription, falling back to the article Summary when SeoDescription is
	/// empty.
	/// </summary>
	private string HtmlEncode3()
	{
StringBuilder bufDescription = new StringBuilder();
			if(_dataRow2["SeoDescription"].ToString() != "")
			{
bufDescription.Append(_dataRow2["SeoDescription"].ToString());
			}
			if(_dataRow2["SeoDescription"].ToString() == "")
			{
bufDescription.Append(_dataRow2["Summary"].ToString());
			}
return HttpUtility.HtmlEncode(bufDescription.ToString());
	}

	private DataRow _dataRow3;

	/// <summary>
	/// Header logo linking to the site Url. It uses the site's ImageUrl or, when that is empty,
	/// images/logo.gif under the application path. The two checks cover both cases, so exactly one
	/// img element is written.
	/// </summary>
	private void DataRow3(StringBuilder result)
	{
_dataRow3 = Data.GetSite(int.Parse(QueryStringsiteid));
if(_dataRow3 != null)
{
result.Append("<a href=\"");
result.Append(_dataRow3["Url"].ToString());
result.Append("\">");
if(_dataRow3["ImageUrl"].ToString() == "")
{
result.Append("<img src=\"");
result.Append(_applicationPath);
result.Append("images/logo.gif\"/>");
}
if(_dataRow3["ImageUrl"].ToString() != "")
{
result.Append("<img src=\"");
result.Append(_dataRow3["ImageUrl"].ToString());
result.Append("\"/>");
}
result.Append("</a>");
_dataRow3.Table.Dispose();
_dataRow3 = null;
}
	}

	private DataRow _dataRow4;

	/// <summary>
	/// Fixed first menu entry linking to the site home page.
	/// </summary>
	private void DataRow4(StringBuilder result)
	{
_dataRow4 = Data.GetSite(int.Parse(QueryStringsiteid));
if(_dataRow4 != null)
{
result.Append("<tr><td class=\"button\"><a href=\"");
result.Append(_dataRow4["Url"].ToString());
result.Append("\">&nbsp;&nbsp;首页</a></td></tr>");
_dataRow4.Table.Dispose();
_dataRow4 = null;
}
	}

	private DataTable _dataTable1;
	private string _dataTable1Order;

	/// <summary>
	/// Renders the channel menu by fetching the channel tree for the site and current channel, then
	/// passing each row to DataTable1Rows1Row1. The row index is a field because the HtmlEncode
	/// helpers read the same row. The table is released whether or not it had any rows.
	/// </summary>
	private void DataTable1(StringBuilder result)
	{
_dataTable1Order = "";
_dataTable1 = Data.GetChannelTree(3, int.Parse(QueryStringsiteid), 0, int.Parse(QueryStringchannelid), true);
if((_dataTable1 != null) && (_dataTable1.Rows.Count > 0))
{
result.Append("\r\n");
_dataTable1Rows1RowIndex = 0;
while(_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
{
DataTable1Rows1Row1(result);
_dataTable1Rows1RowIndex++;
}
result.Append("\r\n");
}
if(_dataTable1 != null)
{
_dataTable1.Dispose();
_dataTable1 = null;
}
	}

	private int _dataTable1Rows1RowIndex;

	private double _for1;

	private double _for2;

	/// <summary>
	/// Renders one menu row. The current channel is highlighted when _isEndsWithIndex is true;
	/// otherwise it is plain and followed by the channel's article list. Other channels are always
	/// plain. A depth-1 row gets a button with two spaces, while deeper rows get a subbutton
	/// indented by four &amp;nbsp; per level, so depth 3 gets twelve. A row with depth below 1
	/// writes no link.
	/// </summary>
	private void DataTable1Rows1Row1(StringBuilder result)
	{
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]) == int.Parse(QueryStringchannelid))
{
result.Append("\r\n\r\n");
if(_isEndsWithIndex)
{
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]) == 1)
{
result.Append("\r\n<tr><td class=\"button buttonselected\"><a href=\"");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
result.Append("\">&nbsp;&nbsp;");
result.Append(HtmlEncode4());
result.Append("</a></td></tr>\r\n");
}
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]) > 1)
{
result.Append("\r\n<tr><td class=\"subbutton buttonselected\"><a href=\"");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
result.Append("\">");
for(_for1 = 1; _for1 <= System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]); _for1++)
{
result.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
}
result.Append(HtmlEncode5());
result.Append("</a></td></tr>\r\n");
}
result.Append("\r\n");
}
result.Append("\r\n\r\n");
if(_isEndsWithIndex == false)
{
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]) == 1)
{
result.Append("\r\n<tr><td class=\"button\"><a href=\"");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
result.Append("\">&nbsp;&nbsp;");
result.Append(HtmlEncode6());
result.Append("</a></td></tr>\r\n");
}
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]) > 1)
{
result.Append("\r\n<tr><td class=\"subbutton\"><a href=\"");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
result.Append("\">");
for(_for2 = 1; _for2 <= System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]); _for2++)
{
result.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
}
result.Append(HtmlEncode7());
result.Append("</a></td></tr>\r\n");
}
result.Append("\r\n\r\n");
// Set just before DataTable2 so that its entries indent to this depth plus one.
_currentChannelDepth = System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]);
result.Append("\r\n\r\n");
DataTable2(result);
result.Append("\r\n\r\n");
}
result.Append("\r\n\r\n");
}
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]) != int.Parse(QueryStringchannelid))
{
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]) == 1)
{
result.Append("\r\n<tr><td class=\"button\"><a href=\"");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
result.Append("\">&nbsp;&nbsp;");
result.Append(HtmlEncode10());
result.Append("</a></td></tr>\r\n");
}
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]) > 1)
{
result.Append("\r\n<tr><td class=\"subbutton\"><a href=\"");
result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
result.Append("\">");
for(_for5 = 1; _for5 <= System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Depth"]); _for5++)
{
result.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
}
result.Append(HtmlEncode11());
result.Append("</a></td></tr>\r\n");
}
result.Append("\r\n");
}
result.Append("\r\n\r\n");
	}

	/// <summary>
	/// Encoded FullName of the menu row at the current index. HtmlEncode5, 6, 7, 10 and 11 do the
	/// same for the other menu branches.
	/// </summary>
	private string HtmlEncode4()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private string HtmlEncode5()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private string HtmlEncode6()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private string HtmlEncode7()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private DataTable _dataTable2;
	private string _dataTable2Order;

	/// <summary>
	/// Lists the current channel's articles inside the menu. Rows are read through
	/// _dataTable2Rows1RowIndex in the same way as the channel loop, and the table is released
	/// afterwards.
	/// </summary>
	private void DataTable2(StringBuilder result)
	{
_dataTable2Order = "";
_dataTable2 = Data.GetArticleTop(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), false, null, 0);
if((_dataTable2 != null) && (_dataTable2.Rows.Count > 0))
{
result.Append("\r\n");
_dataTable2Rows1RowIndex = 0;
while(_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
{
DataTable2Rows1Row1(result);
_dataTable2Rows1RowIndex++;
}
result.Append("\r\n");
}
if(_dataTable2 != null)
{
_dataTable2.Dispose();
_dataTable2 = null;
}
	}

	private int _dataTable2Rows1RowIndex;

	private double _for3;

	private double _for4;

	private double _for5;

	/// <summary>
	/// Renders one article entry. The article being viewed (ID equal to id) gets the buttonselected
	/// class. Indentation is _currentChannelDepth + 1 groups of four &amp;nbsp;, so channel depth 2
	/// gives three groups.
	/// </summary>
	private void DataTable2Rows1Row1(StringBuilder result)
	{
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]) == int.Parse(QueryStringid))
{
result.Append("<tr><td class=\"subbutton buttonselected\"><a href=\"");
result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Url"].ToString());
result.Append("\">");
for(_for3 = 1; _for3 <= _currentChannelDepth + 1; _for3++)
{
result.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
}
result.Append(HtmlEncode8());
result.Append("</a></td></tr>");
}
result.Append("\r\n");
if(System.Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]) != int.Parse(QueryStringid))
{
result.Append("<tr><td class=\"subbutton\"><a href=\"");
result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Url"].ToString());
result.Append("\">");
for(_for4 = 1; _for4 <= _currentChannelDepth + 1; _for4++)
{
result.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
}
result.Append(HtmlEncode9());
result.Append("</a></td></tr>");
}
result.Append("\r\n");
	}

	/// <summary>
	/// Encoded Title of the current article row; HtmlEncode9 does the same for the unselected
	/// branch.
	/// </summary>
	private string HtmlEncode8()
	{
StringBuilder sbTitle1 = new StringBuilder();
			sbTitle1.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());

return HttpUtility.HtmlEncode(sbTitle1.ToString());
	}

	private string HtmlEncode9()
	{
StringBuilder sbTitle1 = new StringBuilder();
			sbTitle1.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());

return HttpUtility.HtmlEncode(sbTitle1.ToString());
	}

	private string HtmlEncode10()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private string HtmlEncode11()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private DataRow _dataRow5;

	/// <summary>
	/// Channel banner above the content, written only when the channel has an ImageUrl.
	/// </summary>
	private void DataRow5(StringBuilder result)
	{
_dataRow5 = Data.GetChannel(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid));
if(_dataRow5 != null)
{
result.Append("\r\n");
if(_dataRow5["ImageUrl"].ToString() != "")
{
result.Append("<p class=\"banner\"><a href=\"");
result.Append(_dataRow5["Url"].ToString());
result.Append("\"><img src=\"");
result.Append(_dataRow5["ImageUrl"].ToString());
result.Append("\"/></a></p>");
}
result.Append("\r\n");
_dataRow5.Table.Dispose();
_dataRow5 = null;
}
	}

	public StringPaging _stringPaging1;

	/// <summary>
	/// Renders the content area, or nothing when BeginStringPaging1 returns no paging result.
	/// Otherwise it writes the location trail (home, the channel links, and the title for non-index
	/// channels), the page bar, the info line, the current slice of content and, for index
	/// channels, the previous/next links. BeginStringPaging1 must run first because every later
	/// step reads _stringPaging1.
	/// </summary>
	private void StringPaging1(StringBuilder result)
	{
if(BeginStringPaging1())
{
result.Append("\r\n<table class=\"bar\">\r\n<tr>\r\n<td>\r\n<span class=\"location\">\r\n");
DataRow6(result);
DataTable3(result);
if(_isEndsWithIndex == false)
{
result.Append(" &gt; ");
result.Append(_dataRow2["Title"].ToString());
}
result.Append("\r\n</span>\r\n");
StringPaging1PagingNo1(result);
result.Append("\r\n");
if(_isEndsWithIndex)
{
result.Append("\r\n<span class=\"info\">\r\n");
// Info line: publish date, source and author. The author is left out when it equals the source, so
// the same name is not shown twice.
if(_dataRow2["CreateDate"].ToString() != "")
{
result.Append("发布时间:");
// The date passes through ConvertTimeZone with "+08:00" and is written as year-month-day joined by
// hyphens; nothing is written when the result is null.
_dateFormat1 = DateTime.ConvertTimeZone(Convert.ToDateTime(_dataRow2["CreateDate"]), "+08:00", "");
if((_dateFormat1 != null))
{
result.Append(_dateFormat1.Value.Year.ToString());
result.Append("-");
result.Append(_dateFormat1.GetMonth(2));
result.Append("-");
result.Append(_dateFormat1.GetDay(2));
}
result.Append("&nbsp;&nbsp;");
}
result.Append("\r\n");
if(_dataRow2["Source"].ToString() != "")
{
result.Append("来源:");
result.Append(_dataRow2["Source"].ToString());
result.Append("&nbsp;&nbsp;");
}
result.Append("\r\n");
if((_dataRow2["Author"].ToString() != "") && (_dataRow2["Author"].ToString() != _dataRow2["Source"].ToString()))
{
result.Append("作者:");
result.Append(_dataRow2["Author"].ToString());
}
result.Append("\r\n</span>\r\n");
}
result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n<div class=\"content\">\r\n");
if(_isEndsWithIndex)
{
result.Append("<center><h3>");
result.Append(_dataRow2["Title"].ToString());
result.Append("</h3></center>");
}
result.Append("\r\n");
// Only the selected page's slice of Content is written, exactly as stored.
result.Append(_stringPaging1.Value);
result.Append("\r\n");
if(_isEndsWithIndex)
{
// The <p> opened here is closed by DataRow8, so its end tag appears only when a next article
// exists.
result.Append("\r\n<p>\r\n");
DataRow7(result);
result.Append("\r\n");
DataRow8(result);
result.Append("\r\n");
}
result.Append("\r\n</div>\r\n");
}
	}

	private DataRow _dataRow6;

	/// <summary>
	/// First item of the location trail, linking to the site home page.
	/// </summary>
	private void DataRow6(StringBuilder result)
	{
_dataRow6 = Data.GetSite(int.Parse(QueryStringsiteid));
if(_dataRow6 != null)
{
result.Append("<a href=\"");
result.Append(_dataRow6["Url"].ToString());
result.Append("\">首页</a>");
_dataRow6.Table.Dispose();
_dataRow6 = null;
}
	}

	private DataTable _dataTable3;
	private string _dataTable3Order;

	/// <summary>
	/// Appends one "&amp;gt;"-prefixed link per row of the channel location, in the order the table
	/// returns them.
	/// </summary>
	private void DataTable3(StringBuilder result)
	{
_dataTable3Order = "";
_dataTable3 = Data.GetChannelLocation(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid));
if((_dataTable3 != null) && (_dataTable3.Rows.Count > 0))
{
_dataTable3Rows1RowIndex = 0;
while(_dataTable3.Rows.Count > _dataTable3Rows1RowIndex)
{
DataTable3Rows1Row1(result);
_dataTable3Rows1RowIndex++;
}
}
if(_dataTable3 != null)
{
_dataTable3.Dispose();
_dataTable3 = null;
}
	}

	private int _dataTable3Rows1RowIndex;

	private void DataTable3Rows1Row1(StringBuilder result)
	{
result.Append(" &gt; <a href=\"");
result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Url"].ToString());
result.Append("\">");
result.Append(HtmlEncode12());
result.Append("</a>");
	}

	/// <summary>
	/// Encoded FullName of the location row at the current index.
	/// </summary>
	private string HtmlEncode12()
	{
StringBuilder sbChannelName1 = new StringBuilder();
			sbChannelName1.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["FullName"].ToString());

return HttpUtility.HtmlEncode(sbChannelName1.ToString());
	}

	private int _stringPaging1PagingNo1BeginNo;

	private int _stringPaging1PagingNo1EndNo;

	private int _stringPaging1PagingNo1PL1No;

	private int _stringPaging1PagingNo1PR1No;

	/// <summary>
	/// Picks up to ten page numbers around the current page. With more than ten pages: pages up to
	/// 5 show 1–10; otherwise the window is PageNo−4 to PageNo+5 when PageNo + 5 &lt; PageCount, or
	/// else the last ten pages. Example with 20 pages: page 8 gives 4–13 and page 15 gives 11–20.
	/// With ten or fewer pages all are shown, and a single page shows no bar at all.
	/// </summary>
	private void StringPaging1PagingNo1(StringBuilder result)
	{
if(_stringPaging1.PageCount > 10)
{
if(_stringPaging1.PageNo > 5)
{
if(_stringPaging1.PageNo + 5 < _stringPaging1.PageCount)
{
_stringPaging1PagingNo1BeginNo = _stringPaging1.PageNo - 4;
_stringPaging1PagingNo1EndNo = _stringPaging1PagingNo1BeginNo + 9;
}
else
{
_stringPaging1PagingNo1EndNo = _stringPaging1.PageCount;
_stringPaging1PagingNo1BeginNo = _stringPaging1PagingNo1EndNo - 9;
}
}
else
{
_stringPaging1PagingNo1BeginNo = 1;
_stringPaging1PagingNo1EndNo = 10;
}
}
else
{
_stringPaging1PagingNo1BeginNo = 1;
_stringPaging1PagingNo1EndNo = _stringPaging1.PageCount;
}
if(_stringPaging1.PageCount > 1)
{
result.Append("\r\n<span>\r\n翻页:\r\n");
// First and previous links appear only on long lists and not on page 1; the next and last links
// below mirror this rule.
if((_stringPaging1.PageNo != 1) && (_stringPaging1.PageCount > 10))
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", "1"));
result.Append("\">首页</a>&nbsp;<a href=\"");
result.Append(GetUrl("pageno", _stringPaging1.PrevPageNo.ToString()));
result.Append("\">上一页</a>&nbsp;");
}
result.Append("\r\n");
_stringPaging1PagingNo1PL1No = _stringPaging1PagingNo1BeginNo;
// Pages before the current one are links, the current page is plain text, and later pages up to
// EndNo are links.
while(_stringPaging1PagingNo1PL1No < _stringPaging1.PageNo)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _stringPaging1PagingNo1PL1No.ToString()));
result.Append("\">");
result.Append(_stringPaging1PagingNo1PL1No.ToString());
result.Append("</a>&nbsp;");
_stringPaging1PagingNo1PL1No++;
}
result.Append(_stringPaging1.PageNo.ToString());
result.Append("&nbsp;");
_stringPaging1PagingNo1PR1No = _stringPaging1.PageNo + 1;
while(_stringPaging1PagingNo1PR1No <= _stringPaging1PagingNo1EndNo)
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _stringPaging1PagingNo1PR1No.ToString()));
result.Append("\">");
result.Append(_stringPaging1PagingNo1PR1No.ToString());
result.Append("</a>&nbsp;");
_stringPaging1PagingNo1PR1No++;
}
result.Append("\r\n");
if((_stringPaging1.PageCount != _stringPaging1.PageNo) && (_stringPaging1.PageCount > 10))
{
result.Append("<a href=\"");
result.Append(GetUrl("pageno", _stringPaging1.NextPageNo.ToString()));
result.Append("\">下一页</a>&nbsp;<a href=\"");
result.Append(GetUrl("pageno", _stringPaging1.PageCount.ToString()));
result.Append("\">尾页</a>&nbsp;");
}
result.Append("\r\n");
// Jump form, shown only for more than ten pages. Its action is this page without a page number.
// The onsubmit script accepts only values from 1 to PageCount other than the current page, then
// appends the number: "pageno"+n plus ".shtml" in static mode (the number only when n > 1), or
// "&pageno="+n in active mode. Any other value cancels the submit.
if(_stringPaging1.PageCount > 10)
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
result.Append(_stringPaging1.PageCount.ToString());
result.Append("&&document.getElementById('");
result.Append("pageno");
result.Append("').");
result.Append("pageno");
result.Append(".value!=");
result.Append(_stringPaging1.PageNo.ToString());
result.Append("){");
if(_isStaticMode)
{
result.Append("if(document.getElementById('");
result.Append("pageno");
result.Append("').");
result.Append("pageno");
result.Append(".value>1){document.getElementById('");
result.Append("pageno");
result.Append("').action+='pageno'+document.getElementById('");
result.Append("pageno");
result.Append("').");
result.Append("pageno");
result.Append(".value;}document.getElementById('");
result.Append("pageno");
result.Append("').action+='.shtml';");
}
else
{
result.Append("document.getElementById('");
result.Append("pageno");
result.Append("').action+='&pageno='+document.getElementById('");
result.Append("pageno");
result.Append("').");
result.Append("pageno");
result.Append(".value;");
}
result.Append("}else{return false;}\"><input name=\"");
result.Append("pageno");
result.Append("\" type=\"text\" value=\"");
result.Append(_stringPaging1.PageCount.ToString());
result.Append("\" size=\"5\"/><button type=\"submit\">跳页</button></form>");
}
result.Append("\r\n</span>\r\n");
}
	}

	/// <summary>
	/// Splits the article Content into pages and selects one. Content containing
	/// "&lt;eqml:pagebreak&gt;&lt;/eqml:pagebreak&gt;" is split at each marker; otherwise the
	/// Text.Paging overload that takes the size 2000 is used. The selected page is _requestpageno,
	/// defaulting to 1. Returns whether a paging result came back.
	/// </summary>
	private bool BeginStringPaging1()
	{
int pageSize = 2000;
int pageNo = 1;
if(_requestpageno != null)
{
pageNo = int.Parse(_requestpageno.ToString());
}
StringBuilder value1 = new StringBuilder();
			value1.Append(_dataRow2["Content"].ToString());

			string value = value1.ToString();
			if(Text.Contains(value, "<eqml:pagebreak></eqml:pagebreak>"))
			{
_stringPaging1 = Text.Paging(value, "<eqml:pagebreak></eqml:pagebreak>", pageNo);
			}
			else
			{
_stringPaging1 = Text.Paging(value, pageSize, pageNo);
			}
return (_stringPaging1 != null);
	}

	private DateTime _dateFormat1;

	private DataRow _dataRow7;

	/// <summary>
	/// Previous-article link with its title written as stored; nothing is written when there is no
	/// previous article.
	/// </summary>
	private void DataRow7(StringBuilder result)
	{
_dataRow7 = Data.GetPrevArticle(int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
if(_dataRow7 != null)
{
result.Append("\r\n上一篇：<a href=\"");
result.Append(_dataRow7["Url"].ToString());
result.Append("\">");
result.Append(_dataRow7["Title"].ToString());
result.Append("</a>\r\n");
_dataRow7.Table.Dispose();
_dataRow7 = null;
}
	}

	private DataRow _dataRow8;

	/// <summary>
	/// Next-article link. It also closes the paragraph opened just before DataRow7.
	/// </summary>
	private void DataRow8(StringBuilder result)
	{
_dataRow8 = Data.GetNextArticle(int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
if(_dataRow8 != null)
{
result.Append("\r\n<br/>\r\n下一篇：<a href=\"");
result.Append(_dataRow8["Url"].ToString());
result.Append("\">");
result.Append(_dataRow8["Title"].ToString());
result.Append("</a>\r\n</p>\r\n");
_dataRow8.Table.Dispose();
_dataRow8 = null;
}
	}

	private DataRow _dataRow9;

	private void DataRow9(StringBuilder result)
	{
_dataRow9 = Data.GetSite(int.Parse(QueryStringsiteid));
if(_dataRow9 != null)
{
result.Append("\r\n<table border=\"0\" width=\"100%\">\r\n<tr>\r\n<td valign=top>\r\n<p class=\"tplain\">\r\n");
result.Append(_dataRow9["CopyRight"].ToString());
result.Append("\r\n");
if(_dataRow9["ICP"].ToString() != "")
{
result.Append("&nbsp;&nbsp;<a href=\"http://www.miibeian.gov.cn/\" target=\"_blank\">");
result.Append(_dataRow9["ICP"].ToString());
result.Append("</a>");
}
result.Append("\r\n</p>\r\n</td>\r\n<td align=\"right\">");
result.Append(_dataRow9["TrackingCodes"].ToString());
result.Append("</td>\r\n</tr>\r\n</table>\r\n");
_dataRow9.Table.Dispose();
_dataRow9 = null;
}
	}
}
}
