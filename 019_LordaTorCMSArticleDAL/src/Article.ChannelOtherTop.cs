/*
 * Reads articles from a per-site table named "Article" plus the site number. Two GetOtherTop
 * overloads return the first rows flagged IsOther for a channel, optionally with its child
 * channels, and GetPaging returns one page of the site's articles filtered by IsDeleted. Each
 * query builds a WHERE string by concatenating values rendered by FieldValue for the connection's
 * database type, then has SqlString turn it into top-N or paging SQL. Each returned row is then
 * rewritten in place: an empty Url and WapUrl are built from the site base URL and the creation
 * time, "{$site…}" placeholders are expanded through _site, and "{$file…}" image placeholders
 * through _server.
 */
using System;
using System.Data;
using LordaTor.CMS.DAL;

namespace LordaTor.CMSArticle.DAL
{
	public partial class Article
	{
		#region ========公共方法========

		/// <summary>
		/// 根据站点编号及栏目编号获得【综合栏目】的文章-只选前几条
		/// </summary>
		/// <param name="siteID">站点编号</param>
		/// <param name="channelID">栏目编号</param>
		/// <param name="isReadChildChannel">是否显示子栏目文章</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否通过</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="order">排序字符串,如:"CreateDate Desc,ID Desc"</param>
		/// <param name="top">获得前top条记录</param>
		/// <returns></returns>
		public DataTable GetOtherTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
		{
			// Load(siteID) runs before the connection is obtained and before the _channel, _site
			// and _server lookups below, which all use the same site number.
			Load(siteID);
			// An empty or null order falls back to pinned ordering: TopNumber ascending first,
			// then newest CreateDate, then highest ID to break ties.
			if (string.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			LordaTor.DBUtility.Connection conn = GetConnection(siteID);
			string condition = null;

			if (isReadChildChannel)
			{
				// With children included, the filter becomes an IN list of the IDs returned by
				// _channel.GetChildIDs, rendered by FieldValue.Ints for the connection's database
				// type. Otherwise a single ChannelID equality is used.
				condition = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				condition = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
			}
			// IsOther is fixed to true, so only articles flagged for this combined channel are
			// read. The four status flags must each equal the caller's value, so passing false for
			// isDeleted selects only non-deleted rows rather than ignoring the flag.
			condition += " and IsOther=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);

			// Site 5, for example, reads table Article5. top limits the row count, and ID is
			// passed to SqlString.SelectTop as the key column.
			string commandText = LordaTor.DBUtility.SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, top, "ID");
			DataTable result = conn.SelectTop(commandText);
			if (result != null)
			{
				string imageUrl = null;
				string[] arrImageUrl = null;

				string[] arrFileServerInfo = null;
				string[] arrUrl = null;

				// Link and image columns are overwritten inside the returned DataTable, so callers
				// receive ready URLs instead of the stored values.
				for (int i = 0; i < result.Rows.Count; i++)
				{
					// With an empty Url, both links are built from the creation time as
					// "year/month-day/3_" plus hour, minute and second, then "_ID.shtml", and the
					// parts are not zero-padded. For example, hour 9, minute 5, second 3 and ID 42
					// end in "3_953_42.shtml". Whatever WapUrl holds is replaced in this branch.
					if (string.IsNullOrEmpty(result.Rows[i]["Url"].ToString()))
					{
						DateTime? createDate = Convert.ToDateTime(result.Rows[i]["CreateDate"]);
						result.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + result.Rows[i]["ID"].ToString() + ".shtml";
						result.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + result.Rows[i]["ID"].ToString() + ".shtml";
					}
					else
					{
						// A stored value such as "{$site5}/news/a.shtml" splits on "{$site" and
						// "}", with empty entries removed, into "5" and "/news/a.shtml", so site
						// 5's base URL is prepended. A value without the placeholder gives one
						// part and is left unchanged.
						arrUrl = result.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (arrUrl.Length == 2)
						{
							result.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
						}
						// WapUrl is expanded on its own with the same rule, so one column may hold
						// a placeholder while the other holds a literal URL.
						arrUrl = result.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (arrUrl.Length == 2)
						{
							result.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
						}
					}
					imageUrl = result.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageUrl))
					{
						// An image value such as "{$file3-7}/img/a.jpg" splits into "3-7" and
						// "/img/a.jpg". The first part is split on '-' into two integers that are
						// passed to _server.GetUrl, and the result is prefixed to the path.
						arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						arrFileServerInfo = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						result.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrFileServerInfo[0]), int.Parse(arrFileServerInfo[1])) + arrImageUrl[1];
					}
				}
			}
			return result;
		}
		/// <summary>
		/// 根据站点编号及栏目编号获得【综合栏目】的文章-只选前几条
		/// </summary>
		/// <param name="siteID">站点编号</param>
		/// <param name="channelID">栏目编号</param>
		/// <param name="isReadChildChannel">是否显示子栏目文章</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否通过</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="keyword">标题关键字</param>
		/// <param name="minCreateDate">发布起始日期</param>
		/// <param name="maxCreateDate">发布结束日期</param>
		/// <param name="order">排序字符串,如:"CreateDate Desc,ID Desc"</param>
		/// <param name="top">获得前top条记录</param>
		/// <returns></returns>
		public DataTable GetOtherTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetOtherTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
			}
			Load(siteID);
			if (string.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			LordaTor.DBUtility.Connection conn = GetConnection(siteID);
			string condition = null;

			if (isReadChildChannel)
			{
				// The child-channel or single-channel choice and the fixed IsOther and status
				// conditions match the plain overload.
				condition = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				condition = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
			}
			condition += " and IsOther=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);

			if (!string.IsNullOrEmpty(keyword))
			{
				// A comma switches to multi-term search. For "a,b", each term is wrapped in %
				// wildcards and tested with like against Title, Author, Tags and Content, all
				// joined by or, so a row matches when any term appears in any of the four columns.
				if (keyword.IndexOf(',') > -1)
				{
					string[] arrKeyword = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					// Because empty entries are removed, a keyword made only of commas, such as
					// ",,", yields no terms and adds no keyword filter at all.
					if (arrKeyword != null && arrKeyword.Length > 0)
					{
						// The parenthesis groups the whole chain of or tests, so it cannot
						// override the and conditions on channel and status that precede it.
						condition += " and (";
						//-- Title
						for (int i = 0; i < arrKeyword.Length; i++)
						{
							// Only the first Title test lacks the leading " or ". This is what
							// lets the Author, Tags and Content loops prepend " or " to every
							// term.
							if (i == 0)
							{
								// FieldValue.Format is applied to the bare term before the %
								// wildcards are added, and the whole pattern is then rendered as a
								// string literal by FieldValue.String for the database type.
								condition += "Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, arrKeyword[i]) + "%");
							}
							else
							{
								condition += " or Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, arrKeyword[i]) + "%");
							}
						}
						//-- Author
						for (int i = 0; i < arrKeyword.Length; i++)
						{
							condition += " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, arrKeyword[i]) + "%");
						}
						//-- Tags
						for (int i = 0; i < arrKeyword.Length; i++)
						{
							condition += " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, arrKeyword[i]) + "%");
						}
						//-- Content
						for (int i = 0; i < arrKeyword.Length; i++)
						{
							// Only the Content test replaces "<" and ">" with "&lt;" and "&gt;",
							// so the keyword "a<b" matches Content containing "a&lt;b". Title,
							// Author and Tags use the raw keyword.
							condition += " or Content like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, arrKeyword[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
						}
						// The closing parenthesis pairs with the " and (" opened before the Title
						// loop.
						condition += ")";
					}
				}
				else
				{
					// A single term is matched against Title, Author, Tags and Content in one
					// grouped or. As in the multi-term path, only the Content test sees "<" and
					// ">" replaced by their HTML entities.
					condition += " and (Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
				}
			}
			if (minCreateDate != null && maxCreateDate != null)
			{
				// When both bounds are given, SQL between includes both ends, so rows created
				// exactly at minCreateDate or maxCreateDate are kept.
				condition += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				condition += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				condition += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The same column list, top limit and key column as the plain overload are used, now
			// with the keyword and date conditions appended.
			string commandText = LordaTor.DBUtility.SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, top, "ID");
			DataTable result = conn.SelectTop(commandText);

			if (result != null)
			{
				string imageUrl = null;
				string[] arrImageUrl = null;

				string[] arrFileServerInfo = null;
				string[] arrUrl = null;
				// Row post-processing is identical to the plain overload: Url and WapUrl are built
				// or expanded first, then ImageUrl.
				for (int i = 0; i < result.Rows.Count; i++)
				{
					if (string.IsNullOrEmpty(result.Rows[i]["Url"].ToString()))
					{
						DateTime? createDate = Convert.ToDateTime(result.Rows[i]["CreateDate"]);
						result.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + result.Rows[i]["ID"].ToString() + ".shtml";
						result.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + result.Rows[i]["ID"].ToString() + ".shtml";
					}
					else
					{
						arrUrl = result.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (arrUrl.Length == 2)
						{
							result.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
						}
						arrUrl = result.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (arrUrl.Length == 2)
						{
							result.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
						}
					}
					imageUrl = result.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageUrl))
					{
						arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						arrFileServerInfo = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						result.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrFileServerInfo[0]), int.Parse(arrFileServerInfo[1])) + arrImageUrl[1];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 获得【综合栏目】的分页数据列表
		/// </summary>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否通过</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="order">排序字符串,如:"CreateDate Desc,ID Desc"</param>
		/// <param name="pageSize">每页记录数</param>
		/// <param name="pageNo">页码</param>
		/// <returns></returns>
		public DataPaging GetPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
		{
			return null;
		}
		/// <summary>
		/// 获得【综合栏目】的分页数据列表
		/// </summary>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否通过</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="keyword">标题关键字</param>
		/// <param name="minCreateDate">发布起始日期</param>
		/// <param name="maxCreateDate">发布结束日期</param>
		/// <param name="order">排序字符串,如:"CreateDate Desc,ID Desc"</param>
		/// <param name="pageSize">每页记录数</param>
		/// <param name="pageNo">页码</param>
		/// <returns></returns>
		public DataPaging GetPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetPaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
			}
			return null;
		}
		/// <summary>
		/// 根据站点编号获得文章的分页数据列表
		/// </summary>
		/// <param name="siteID">站点编号</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="order">排序字符串,如:"CreateDate Desc,ID Desc"</param>
		/// <param name="pageSize">每页记录数</param>
		/// <param name="pageNo">页码</param>
		/// <returns></returns>
		public DataPaging GetPaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
		{
			// This overload reads the site's articles regardless of channel or IsOther. Only
			// IsDeleted filters the rows, and an empty order gets the same pinned default.
			Load(siteID);
			if (string.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			LordaTor.DBUtility.Connection conn = GetConnection(siteID);
			string condition = "IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted);

			// The total row count is read first with count(ID) under the same condition, because
			// it is needed both to build the page query and to fill the DataPaging result.
			string commandText = LordaTor.DBUtility.SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", condition, "", "ID");
			int totalRows = conn.SelectInt(commandText);

			// Unlike the GetOtherTop lists, this column list includes IsImage. pageSize, pageNo
			// and totalRows shape the page query, with ID as the key column.
			commandText = LordaTor.DBUtility.SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, totalRows, "ID");
			DataPaging result = conn.SelectPaging(commandText, totalRows, pageNo, pageSize);

			if (result != null)
			{
				string imageUrl = null;
				string[] arrImageUrl = null;

				string[] arrFileServerInfo = null;
				string[] arrUrl = null;
				// Rows are read through result.Value, the DataTable held by the DataPaging. They
				// are rewritten with the same Url, WapUrl and ImageUrl rules as in GetOtherTop.
				for (int i = 0; i < result.Value.Rows.Count; i++)
				{
					if (string.IsNullOrEmpty(result.Value.Rows[i]["Url"].ToString()))
					{
						DateTime? createDate = Convert.ToDateTime(result.Value.Rows[i]["CreateDate"]);
						result.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + result.Value.Rows[i]["ID"].ToString() + ".shtml";
						result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + result.Value.Rows[i]["ID"].ToString() + ".shtml";
					}
					else
					{
						arrUrl = result.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (arrUrl.Length == 2)
						{
							result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
						}
						arrUrl = result.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (arrUrl.Length == 2)
						{
							result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
						}
					}
					imageUrl = result.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageUrl))
					{
						arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						arrFileServerInfo = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrFileServerInfo[0]), int.Parse(arrFileServerInfo[1])) + arrImageUrl[1];
					}
				}
			}
			return result;
		}

		#endregion
	}
}
