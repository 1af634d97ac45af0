/*
 * Returns one page of rows from a per-site Quote table, named "Quote" followed by the site ID
 * (site 7 reads Quote7), limited to rows flagged IsOther with each state flag matched exactly.
 * Every overload takes the same path: build a WHERE string, count the matching rows with it, build
 * and run a paging query over a fixed column list using that count, then rewrite the ImageUrl, Url
 * and WapUrl placeholders of each returned row in place through _server and _site. The overloads
 * differ in how channels are chosen (one channel with optional child channels, or an explicit ID
 * array), in whether IsPublished is filtered, and in whether keyword and creation-date terms are
 * appended.
 */
using System;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
	/// <summary>
	/// Quote
	/// </summary>
	public partial class Quote
	{
		#region 备用

		/// <summary>
		/// GetOtherPaging
		/// </summary>
		/// <param name="siteID"></param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="isReadChildChannel">是否读取子栏目</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否已审</param>
		/// <param name="isPassed">是否已通过</param>
		/// <param name="order"></param>
		/// <param name="pageSize"></param>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		public DataPaging GetOtherPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
		{
			// Load is called with the site ID before the connection for that site is taken, and
			// every overload that builds its own query keeps this order.
			Load(siteID);
			// A null or empty order falls back to TopNumber ascending, then the newest CreateDate
			// first, with descending ID as the last sort key.
			if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
			// The connection's Type is passed to every FieldValue and SqlString call below, so the
			// literals and the paging SQL are formatted for that database type.
			Connection conn = GetConnection(siteID);
			// Only rows flagged IsOther are ever returned, and every state flag is matched
			// exactly, so passing false means "only rows where the flag is false", not "any".
			// With isReadChildChannel the channel's child channels (_channel.GetChildIDs) match too.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(conn.Type, channelID)) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			// The count uses the same WHERE string as the page query, so the total in the result
			// covers exactly the rows that can be paged through.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int count = conn.SelectInt(sql);
			// The total is queried first because both the paging SQL builder and conn.SelectPaging
			// take it as an argument alongside pageSize and pageNo.
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
			DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
			// When SelectPaging returns null, no row is rewritten and null goes back to the
			// caller.
			if (paging != null)
			{
				// These buffers are reused across rows, but each one is assigned before it is read
				// in every iteration, so no value carries over from one row to the next.
				string otherUrl = null;
				// Each row's ImageUrl may hold a file-server placeholder of the form
				// "{$fileA-B}rest": A and B become the two integer arguments of _server.GetUrl,
				// and the remainder after the closing brace is appended unchanged. For example
				// "{$file3-7}/a/b.jpg" splits into "3-7" and "/a/b.jpg", then "3-7" splits into 3
				// and 7.
				string[] fileTemp = null;
				string[] temp = null;
				string[] siteTemp = null;
				// Rows are rewritten in place in paging.Value, so the caller receives resolved
				// addresses instead of the stored placeholders.
				for (int i = 0; i < paging.Value.Rows.Count; i++)
				{
					// ToString turns a DBNull cell into an empty string, so a null ImageUrl skips
					// the file-placeholder step below.
					otherUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(otherUrl))
					{
						// A non-empty ImageUrl is assumed to carry the placeholder; if it has no
						// brace part, fileTemp[1] or temp[1] is out of range, and a non-numeric A
						// or B makes int.Parse throw, so one malformed row fails the whole page.
						fileTemp = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						temp = fileTemp[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(temp[0]), int.Parse(temp[1])) + fileTemp[1];
					}
					// Url may hold a "{$siteN}rest" placeholder. For "{$site2}/news/1.html" the
					// split yields "2" and "/news/1.html", and the cell becomes _site.GetUrl(2) +
					// "/news/1.html".
					siteTemp = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					// Only a split into exactly two parts triggers the rewrite. A plain URL with
					// no placeholder splits into one part and stays as stored. "{$site2}" with
					// nothing after the brace also stays as stored, because RemoveEmptyEntries
					// drops the empty remainder.
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
					// WapUrl uses the same placeholder but resolves the site part through
					// _site.GetWapUrl instead of GetUrl.
					siteTemp = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
				}
			}
			return paging;
		}

		/// <summary>
		/// GetOtherPaging
		/// </summary>
		/// <param name="siteID"></param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="isReadChildChannel">是否读取子栏目</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否已审</param>
		/// <param name="isPassed">是否已通过</param>
		/// <param name="keyword">关键词</param>
		/// <param name="minCreateDate">创建时间开始</param>
		/// <param name="maxCreateDate">创建时间结束</param>
		/// <param name="order"></param>
		/// <param name="pageSize"></param>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		public DataPaging GetOtherPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
		{
			// With no keyword and both dates left at null this overload adds nothing,
			// so it defers to the plain overload.
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return GetOtherPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
			}
			// From here the query is built as in the plain overload, with keyword and date terms
			// appended to the same WHERE string.
			Load(siteID);
			if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
			Connection conn = GetConnection(siteID);
			// This base WHERE string is identical to the one in the overload without a keyword, so
			// a change to the state filters has to be made in both places to keep them consistent.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(conn.Type, channelID)) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			if (!string.IsNullOrEmpty(keyword))
			{
				// A comma in the keyword switches to multi-keyword mode. A keyword with no comma
				// takes the single-term branch below, which builds the same four-column OR group
				// for one word.
				if (keyword.IndexOf(',') > -1)
				{
					// RemoveEmptyEntries drops blanks, so "a,,b" yields two keywords and "a,"
					// yields one. A keyword made only of commas yields none, and then no keyword
					// term is added at all.
					string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					// With an empty array the opening parenthesis is never written, which keeps
					// the WHERE string balanced.
					if (keywords != null && keywords.Length > 0)
					{
						where += " and (";
						// The first Title term is written without a leading "or", so the group
						// opens as "(Title like ...". Every later term, including all the Author,
						// Tags and Summary terms, starts with " or ".
						for (int i = 0; i < keywords.Length; i++)
						{
							if (i == 0) where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
							else where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						// Terms are grouped by column, not by keyword. For "a,b" the order is
						// Title a, Title b, Author a, Author b, Tags a, Tags b, Summary a, Summary
						// b, all joined by or, so a row matches if any keyword appears in any of
						// the four columns.
						for (int i = 0; i < keywords.Length; i++)
						{
							where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						// Each keyword goes through FieldValue.Format, is wrapped in % wildcards,
						// then is passed to FieldValue.String, so each term is a substring match
						// anywhere in the column.
						for (int i = 0; i < keywords.Length; i++)
						{
							where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						// The group sits in parentheses because it is joined to the earlier
						// filters with "and". Without them the or terms would admit rows that fail
						// the IsOther, channel or flag conditions.
						for (int i = 0; i < keywords.Length; i++)
						{
							where += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						where += ")";
					}
				}
				else
				{
					where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
				}
			}
			// null stands for "no bound". When both are set, BETWEEN makes the range
			// inclusive at both ends; with only one set, just that side is limited.
			if (minCreateDate != null && maxCreateDate != null)
			{
				where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The count is taken after the keyword and date terms are appended, so the total
			// reflects the filtered set and not the whole channel.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int count = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
			DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
			// The row post-processing matches the first overload: the ImageUrl file placeholder is
			// resolved first, then the Url and WapUrl site placeholders.
			if (paging != null)
			{
				string otherUrl = null;
				string[] fileTemp = null;
				string[] temp = null;
				string[] siteTemp = null;
				for (int i = 0; i < paging.Value.Rows.Count; i++)
				{
					otherUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
					// An empty or DBNull ImageUrl is left as it is. Only a non-empty value is
					// parsed as a file placeholder.
					if (!string.IsNullOrEmpty(otherUrl))
					{
						fileTemp = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						temp = fileTemp[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(temp[0]), int.Parse(temp[1])) + fileTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						// The text before the brace must parse as an int. Otherwise int.Parse
						// throws for that row and no page is returned.
						paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
				}
			}
			return paging;
		}

		/// <summary>
		/// GetOtherPaging
		/// </summary>
		/// <param name="siteID"></param>
		/// <param name="channelIDs"></param>
		/// <param name="isDeleted"></param>
		/// <param name="isChecked"></param>
		/// <param name="isPassed"></param>
		/// <param name="order"></param>
		/// <param name="pageSize"></param>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
		{
			// This overload takes the channel list directly instead of one channel plus a
			// child-channel switch, so the caller decides exactly which channels are included.
			Load(siteID);
			if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
			Connection conn = GetConnection(siteID);
			// No IsPublished term is written here, so published and unpublished rows both match as
			// long as the other flags match.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			// The count again shares the WHERE string with the page query, so paging over the
			// array of channels stays consistent with the reported total.
			int count = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
			DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
			if (paging != null)
			{
				string otherUrl = null;
				string[] fileTemp = null;
				string[] temp = null;
				string[] siteTemp = null;
				// Rows are rewritten one at a time. An exception on any row ends the call, so none
				// of the rows already rewritten reach the caller.
				for (int i = 0; i < paging.Value.Rows.Count; i++)
				{
					otherUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(otherUrl))
					{
						fileTemp = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						temp = fileTemp[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(temp[0]), int.Parse(temp[1])) + fileTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
				}
			}
			return paging;
		}

		/// <summary>
		/// GetOtherPaging
		/// </summary>
		/// <param name="siteID"></param>
		/// <param name="channelIDs"></param>
		/// <param name="isDeleted"></param>
		/// <param name="isChecked"></param>
		/// <param name="isPassed"></param>
		/// <param name="keyword">关键词</param>
		/// <param name="minCreateDate">创建时间开始</param>
		/// <param name="maxCreateDate">创建时间结束</param>
		/// <param name="order"></param>
		/// <param name="pageSize"></param>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
			}
			// Keyword and date terms are appended to the channel-array filter, which again carries
			// no IsPublished term.
			Load(siteID);
			if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
			Connection conn = GetConnection(siteID);
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
			if (!string.IsNullOrEmpty(keyword))
			{
				if (keyword.IndexOf(',') > -1)
				{
					// Keyword handling matches the single-channel overload. Blanks are dropped and
					// one parenthesised OR group covers Title, Author, Tags and Summary for every
					// keyword.
					string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (keywords != null && keywords.Length > 0)
					{
						where += " and (";
						// In the single-keyword branch below, a keyword such as "news" gets one
						// like term with %news% on each of the four columns, all inside one
						// parenthesised group.
						for (int i = 0; i < keywords.Length; i++)
						{
							if (i == 0) where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
							else where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						for (int i = 0; i < keywords.Length; i++)
						{
							where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						for (int i = 0; i < keywords.Length; i++)
						{
							where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						for (int i = 0; i < keywords.Length; i++)
						{
							where += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
						}
						where += ")";
					}
				}
				else
				{
					where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
				}
			}
			// Same date rules: null means unbounded, and both bounds together give an
			// inclusive range.
			if (minCreateDate != null && maxCreateDate != null)
			{
				where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The total counts only rows that pass the channel, flag, keyword and date terms
			// together.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int count = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
			DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
			// Placeholder rewriting runs only on the rows of the returned page, not on every
			// matching row.
			if (paging != null)
			{
				string otherUrl = null;
				string[] fileTemp = null;
				string[] temp = null;
				string[] siteTemp = null;
				for (int i = 0; i < paging.Value.Rows.Count; i++)
				{
					otherUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(otherUrl))
					{
						fileTemp = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						temp = fileTemp[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(temp[0]), int.Parse(temp[1])) + fileTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
				}
			}
			return paging;
		}

		/// <summary>
		/// GetOtherPaging
		/// </summary>
		/// <param name="siteID"></param>
		/// <param name="channelIDs"></param>
		/// <param name="isDeleted"></param>
		/// <param name="isChecked"></param>
		/// <param name="isPassed"></param>
		/// <param name="isPublished"></param>
		/// <param name="order"></param>
		/// <param name="pageSize"></param>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
		{
			// This overload is the channel-array version with IsPublished added. Its flag filters
			// match the single-channel overload, but the channel IDs come straight from the
			// caller.
			Load(siteID);
			if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
			Connection conn = GetConnection(siteID);
			// The four state flags are matched exactly here, as in the other overloads. Passing
			// isPublished false returns only unpublished rows.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int count = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
			// The page number and size passed here, together with the count, decide which slice of
			// the ordered rows comes back.
			DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
			if (paging != null)
			{
				string otherUrl = null;
				string[] fileTemp = null;
				string[] temp = null;
				string[] siteTemp = null;
				// Each row on the page goes through the same three rewrites, ImageUrl, then Url,
				// then WapUrl.
				for (int i = 0; i < paging.Value.Rows.Count; i++)
				{
					otherUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(otherUrl))
					{
						fileTemp = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						temp = fileTemp[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(temp[0]), int.Parse(temp[1])) + fileTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
					siteTemp = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteTemp.Length == 2)
					{
						// A WapUrl without a "{$site" placeholder splits into one part and is
						// returned exactly as stored.
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteTemp[0])) + siteTemp[1];
					}
				}
			}
			// The result carries the page rows with their addresses already resolved, or null when
			// SelectPaging returned null.
			return paging;
		}
		#endregion
	}
}
