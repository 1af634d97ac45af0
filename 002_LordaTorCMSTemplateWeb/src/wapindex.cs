/*
 * Builds one site's WAP home page as HTML in Result: a header with logo and search form, a channel
 * menu, one block per channel listing its articles or quotes, and a footer. Load clears Result and
 * calls DataRow1, which writes the whole page and calls the list methods in page order; each list
 * method fetches a DataTable through Data, walks it with a row-index field that its row renderer
 * and HtmlEncode helper read, and then disposes it. DataTable3 and DataTable4 read the current row
 * of _dataTable2, so they only work inside DataTable2's loop. In static mode GetUrl also derives
 * the output filename. QueryStringsiteid and QueryStringpageno must be set before either Generate
 * method is called.
 */
namespace LordaTor.CMSTemplate.Web
{
	using System;
	using System.Data;
	using System.Text;
	using System.Web;
	using LordaTor.CMS;

	/// <summary>

	/// WAP首页:站点信息、频道菜单、各频道最新文章与引用(模板页 wapindex.esp 编译所得类)

	/// </summary>

	public class wapindex : System.IDisposable
	{
		/// <summary>
		/// Must hold an integer: every Data call and HtmlEncode-free site lookup passes it through
		/// int.Parse, which throws on null or non-numeric text. It is also written into the search
		/// form action and into static filenames.
		/// </summary>
		public string QueryStringsiteid;
		/// <summary>
		/// Must also parse as an integer, because HtmlEncode1 calls int.Parse on it while rendering
		/// the title. Null, empty and "1" are all left out of static filenames, so page 1 shares
		/// the unnumbered name.
		/// </summary>
		public string QueryStringpageno;

		/// <summary>
		/// _sitePath prefixes the favicon link; _applicationPath prefixes the stylesheet, the image
		/// files and the search handler.
		/// </summary>
		private string _sitePath;
		private string _applicationPath;
		private bool _isStaticMode;
		/// <summary>
		/// True only when GenerateStaticPage received a base name. It switches GetUrl from
		/// query-based naming to base-name naming.
		/// </summary>
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;

		/// <summary>
		/// Reused across calls; Load empties it first, so a second Generate call does not append to
		/// the first page.
		/// </summary>
		public StringBuilder Result = new StringBuilder(4838);
		/// <summary>
		/// Each data field holds a value only while its section is rendering; the section disposes
		/// and nulls it afterwards. If rendering throws, Dispose releases whatever is left.
		/// </summary>
		private DataRow _dataRow1;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// The row-index fields take the place of loop parameters: the row renderers and HtmlEncode
		/// helpers read the current row through them.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;
		private DataTable _dataTable3;
		private string _dataTable3Order;
		private int _dataTable3Rows1RowIndex;
		private DataTable _dataTable4;
		private string _dataTable4Order;
		private int _dataTable4Rows1RowIndex;

		public wapindex(string sitePath, string applicationPath)
		{
			_sitePath = sitePath;
			_applicationPath = applicationPath;
		}
		~wapindex()
		{
			Dispose(false);
		}
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataRow1 != null)
			{
				// A DataRow has no Dispose of its own, so the table that owns it is disposed
				// instead.
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
			if (_dataTable2 != null)
			{
				_dataTable2.Dispose();
				_dataTable2 = null;
			}
			if (_dataTable3 != null)
			{
				_dataTable3.Dispose();
				_dataTable3 = null;
			}
			if (_dataTable4 != null)
			{
				_dataTable4.Dispose();
				_dataTable4 = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}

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
				// Without a base name, the filename is built as this prefix plus the query values,
				// for example wapindexsiteid5pageno3 plus the extension.
				_generateBaseFileName = "wapindex";
			}
			_generateFileExtension = extension;
			Load();
			// Computed after Load from the current query values; GetUrl(null, null) produces a
			// complete filename that includes the extension.
			fileName = GetUrl(null, null);
			return Result;
		}

		private void Load()
		{
			StringBuilder result = Result;
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// The whole page is written inside DataRow1, so an unknown site leaves Result empty.
			DataRow1(result);
		}

		/// <summary>
		/// With key null it describes the current page; with a key it replaces that query value.
		/// Static mode with base "news/", pageno "2", key null gives news/indexpageno2 plus the
		/// extension. With pageno "1" it gives news/index plus the extension. Active mode returns a
		/// query string such as ?siteid=5&amp;pageno=2.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if (_isStaticMode)
			{
				string result = _generateBaseFileName;
				if (_hasBaseFileName)
				{
					// An explicit pageno argument overrides QueryStringpageno; other keys keep the
					// current page number.
					if (key == "pageno")
					{
						if (value != null && value != "1")
						{
							// An empty base or a directory base gets "index" before the page
							// suffix, so the name does not begin with "pageno".
							if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
							{
								result += "index";
							}
							result = result + "pageno" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1")
					{
						if (_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
						{
							result += "index";
						}
						result = result + "pageno" + QueryStringpageno;
					}
					// Only a complete name gets the extension; a trailing slash is turned into an
					// index file first.
					if (key == null)
					{
						if (result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
						result += _generateFileExtension;
					}
					else if (value == null)
					{
						if (result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
					}
					else if (result == "")
					{
						result = ".";
					}
					else if (result[result.Length - 1] != '/')
					{
						result += _generateFileExtension;
					}
				}
				else
				{
					if (key == "siteid")
					{
						if (value != null)
						{
							result = result + "siteid" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringsiteid))
					{
						result = result + "siteid" + QueryStringsiteid;
					}
					if (key == "pageno")
					{
						if (value != null && value != "1")
						{
							result = result + "pageno" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1")
					{
						result = result + "pageno" + QueryStringpageno;
					}
					// With a key but no value, the extension is withheld here as well.
					if (key == null || value != null)
					{
						result += _generateFileExtension;
					}
				}
				return result;
			}
			string result2 = "?";
			// Stays true until the first parameter is written; it decides whether the next
			// parameter needs a leading "&". If neither value is present, the result is just "?".
			bool flag = true;
			if (key == "siteid")
			{
				if (value != null)
				{
					flag = false;
					result2 = result2 + "siteid=" + value;
				}
			}
			else if (QueryStringsiteid != null)
			{
				flag = false;
				result2 = result2 + "siteid=" + QueryStringsiteid;
			}
			if (key == "pageno")
			{
				if (value != null)
				{
					if (flag)
					{
						flag = false;
						result2 = result2 + "pageno=" + value;
					}
					else
					{
						result2 = result2 + "&pageno=" + value;
					}
				}
			}
			else if (QueryStringpageno != null)
			{
				if (flag)
				{
					flag = false;
					result2 = result2 + "pageno=" + QueryStringpageno;
				}
				else
				{
					result2 = result2 + "&pageno=" + QueryStringpageno;
				}
			}
			return result2;
		}

		private void DataRow1(StringBuilder result)
		{
			// A null result skips all output. A non-numeric site id throws before any output is
			// written.
			_dataRow1 = Data.GetSite(int.Parse(QueryStringsiteid));
			if (_dataRow1 != null)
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
				result.Append("css/utility.css\"/>\r\n</head>\r\n<body class=\"upbody\">\r\n<table width=\"100%\" border=\"0\" class=\"maintab\">\r\n\r\n<tr>\r\n<td colspan=\"2\">\r\n<table id=\"header\">\r\n<tr>\r\n<td><a href=\"");
				result.Append(_dataRow1["WapUrl"].ToString());
				result.Append("\">");
				// These two tests are complementary: the default logo is used when the site has no
				// ImageUrl, otherwise the site's own image.
				if (_dataRow1["ImageUrl"].ToString() == "")
				{
					result.Append("<img src=\"");
					result.Append(_applicationPath);
					result.Append("images/logo.gif\"/>");
				}
				if (_dataRow1["ImageUrl"].ToString() != "")
				{
					result.Append("<img src=\"");
					result.Append(_dataRow1["ImageUrl"].ToString());
					result.Append("\"/>");
				}
				result.Append("</a></td>\r\n<td align=\"right\">\r\n<form method=\"post\" action=\"");
				result.Append(_applicationPath);
				result.Append("wapsearcharticle.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\">\r\n<input type=\"text\" name=\"keyword\" size=\"14\"/><button type=\"submit\">搜索</button>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n</td>\r\n</tr>\r\n\r\n<tr>\r\n<td class=\"maintd\" valign=\"top\">\r\n\r\n<table align=\"left\" border=\"0\" class=\"menu\">\r\n<tr><td class=\"button buttonselected\"><a href=\"");
				result.Append(_dataRow1["WapUrl"].ToString());
				result.Append("\">&nbsp;&nbsp;首页</a></td></tr>\r\n");
				// The channel menu rows go inside the menu table that was opened just above, after
				// the fixed home-page entry.
				DataTable1(result);
				result.Append("\r\n<tr><td class=\"other\"></td></tr>\r\n<tr><td class=\"sbutton\"></td></tr>\r\n<tr><td class=\"bottoma\"></td></tr>\r\n<tr><td class=\"bottomb\"></td></tr>    \t\r\n</table>\r\n<br/><br/><br/>\r\n\r\n</td>\r\n<td class=\"maintd2\" valign=\"top\">\r\n\r\n");
				if (_dataRow1["Summary"].ToString() != "")
				{
					result.Append("<h1 class=\"summary\">");
					result.Append(_dataRow1["Summary"].ToString());
					result.Append("</h1>");
				}
				result.Append("\r\n\r\n");
				// The per-channel content blocks fill the main right-hand cell.
				DataTable2(result);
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
				result.Append("</td>\r\n</tr>\r\n</table>\r\n</td>\r\n</tr>\r\n\r\n</table>\r\n");
				result.Append(_dataRow1["TrackingCodes"].ToString());
				result.Append("\r\n</body>\r\n</html>\r\n");
				// The site row is released here, so Dispose finds nothing left to free after a
				// normal run.
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}

		/// <summary>
		/// Example: pageno "3" produces a page label holding 3, followed by SeoTitle or, when
		/// SeoTitle is empty, FullName, all HTML-encoded. Page 1 gets no label.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			if (int.Parse(QueryStringpageno) > 1)
			{
				sb.Append("第");
				sb.Append(QueryStringpageno);
				sb.Append("页 - ");
			}
			if (_dataRow1["SeoTitle"].ToString() != "")
			{
				sb.Append(_dataRow1["SeoTitle"].ToString());
			}
			if (_dataRow1["SeoTitle"].ToString() == "")
			{
				sb.Append(_dataRow1["FullName"].ToString());
			}
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		/// <summary>
		/// Falls back to the Tags column when SeoKeywords is empty.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			if (_dataRow1["SeoKeywords"].ToString() != "")
			{
				sb.Append(_dataRow1["SeoKeywords"].ToString());
			}
			if (_dataRow1["SeoKeywords"].ToString() == "")
			{
				sb.Append(_dataRow1["Tags"].ToString());
			}
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode3()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow1["SeoDescription"].ToString());
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			// The menu query differs from the DataTable2 query only in its third argument, true
			// here and false there.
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
		/// Writes one menu row: a link to the channel's WapUrl with the encoded FullName as its
		/// text.
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr><td class=\"button\"><a href=\"");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["WapUrl"].ToString());
			result.Append("\">&nbsp;&nbsp;");
			result.Append(HtmlEncode4());
			result.Append("</a></td></tr>\r\n");
		}

		private string HtmlEncode4()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order = "";
			_dataTable2 = Data.GetChannelTop(int.Parse(QueryStringsiteid), 0, false, 0);
			if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable2Rows1RowIndex = 0;
				while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
				{
					DataTable2Rows1Row1(result);
					_dataTable2Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			if (_dataTable2 != null)
			{
				_dataTable2.Dispose();
				_dataTable2 = null;
			}
		}

		/// <summary>
		/// Writes one channel block. The inner table body is filled only for Type 3 (DataTable3) or
		/// Type 2 (DataTable4); any other type leaves the block with an empty list.
		/// </summary>
		private void DataTable2Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<table border=\"0\" width=\"100%\">\r\n<tbody>\r\n<tr><td class=\"bar\">");
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["FullName"].ToString());
			result.Append("</td></tr>\r\n<tr>\r\n<td valign=\"top\">\r\n<table class=\"rshift\" border=\"0\">\r\n<tbody>\r\n");
			if (Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Type"]) == 3)
			{
				result.Append("\r\n");
				DataTable3(result);
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if (Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Type"]) == 2)
			{
				result.Append("\r\n");
				DataTable4(result);
				result.Append("\r\n");
			}
			result.Append("\r\n</tbody>\r\n</table>\r\n<p class=\"tplain\"></p>\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
		}

		private void DataTable3(StringBuilder result)
		{
			_dataTable3Order = "";
			// Takes the channel ID from the current _dataTable2 row, so this call is only valid
			// while DataTable2's loop is on that row.
			_dataTable3 = Data.GetArticleTop(int.Parse(QueryStringsiteid), Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]), false, null, 8);
			if (_dataTable3 != null && _dataTable3.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable3Rows1RowIndex = 0;
				while (_dataTable3.Rows.Count > _dataTable3Rows1RowIndex)
				{
					DataTable3Rows1Row1(result);
					_dataTable3Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			if (_dataTable3 != null)
			{
				_dataTable3.Dispose();
				_dataTable3 = null;
			}
		}

		/// <summary>
		/// Each article row links twice to the same WapUrl, once on the checkmark image and once on
		/// the encoded Title.
		/// </summary>
		private void DataTable3Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td width=\"25\"><a href=\"");
			result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["WapUrl"].ToString());
			result.Append("\" target=\"_blank\"><img src=\"");
			result.Append(_applicationPath);
			result.Append("images/checkmark.png\"></a></td>\r\n<td class=\"buyitems\" width=\"600\"><a href=\"");
			result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["WapUrl"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode5());
			result.Append("</a></td>\r\n</tr>\r\n");
		}

		private string HtmlEncode5()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		private void DataTable4(StringBuilder result)
		{
			_dataTable4Order = "";
			// Same pattern as DataTable3, but it lists quotes through GetQuoteTop for the current
			// channel row.
			_dataTable4 = Data.GetQuoteTop(int.Parse(QueryStringsiteid), Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]), false, null, 8);
			if (_dataTable4 != null && _dataTable4.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable4Rows1RowIndex = 0;
				while (_dataTable4.Rows.Count > _dataTable4Rows1RowIndex)
				{
					DataTable4Rows1Row1(result);
					_dataTable4Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			// Disposed even when the table has no rows, so each channel's query is released before
			// the next channel renders.
			if (_dataTable4 != null)
			{
				_dataTable4.Dispose();
				_dataTable4 = null;
			}
		}

		private void DataTable4Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td width=\"25\"><a href=\"");
			result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["WapUrl"].ToString());
			result.Append("\" target=\"_blank\"><img src=\"");
			result.Append(_applicationPath);
			result.Append("images/checkmark.png\"></a></td>\r\n<td class=\"buyitems\" width=\"600\"><a href=\"");
			result.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["WapUrl"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode6());
			result.Append("</a></td>\r\n</tr>\r\n");
		}

		private string HtmlEncode6()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataTable4.Rows[_dataTable4Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

	}
}
