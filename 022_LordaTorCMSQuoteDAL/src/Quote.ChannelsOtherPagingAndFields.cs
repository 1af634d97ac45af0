/*
 * Builds a filtered, paged query over the per-site quote table for rows flagged as "other" in a
 * set of channels, and runs it on the site's connection. The WHERE clause is assembled as a string
 * from status flags, an optional keyword search and a creation-date condition. A count query runs
 * first, and its total drives the paging query. The returned rows are then rewritten in place:
 * "{$file…}" and "{$site…}" markers in ImageUrl, Url and WapUrl become real URLs through the
 * shared static file-server and site helpers.
 */
using System;
using System.Collections.Generic;
using LordaTor.FileServer.DAL;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.CMSQuote.DAL.Model;

namespace LordaTor.CMSQuote.DAL
{
	public partial class Quote
	{
		private static object _dataLock = new object();
		private static Dictionary<int, Dictionary<int, Model.Quote>> _dataIndex = new Dictionary<int, Dictionary<int, Model.Quote>>();
		/// <summary>
		/// Static helpers shared by all instances; they turn site and file markers stored in rows
		/// into real URLs.
		/// </summary>
		private static Site _site = new Site();
		private static Channel _channel = new Channel();
		private static Server _server = new Server();

		/// <summary>
		/// 搜索其它信息数据分页
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelIDs">频道ID集合</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否通过</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="keyword">关键字,如果为空,则忽略该条件</param>
		/// <param name="minCreateDate">最小创建日期,如果为null,则忽略该条件</param>
		/// <param name="maxCreateDate">最大创建日期,如果为null,则忽略该条件</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">每页显示记录数</param>
		/// <param name="pageNo">第几页</param>
		/// <returns></returns>
		public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
				return this.GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
			this.Load(siteID);
			// The default order puts the lowest TopNumber first, then the newest CreateDate, with
			// ties broken by the higher ID.
			if (string.IsNullOrEmpty(order))
				order = "TopNumber asc,CreateDate desc,ID desc";
			Connection conn = this.GetConnection(siteID);
			// Rows must have IsOther true, belong to one of the given channels, and match all four
			// status flags exactly; each literal is formatted for the connection's database type.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) +
				" and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ")" +
				" and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
				" and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			if (!string.IsNullOrEmpty(keyword))
			{
				// A comma makes the keyword a list, and a row matches if any word appears in any
				// of the four columns; for "a,b" the clause is (Title like '%a%' or Title like
				// '%b%' or Author like '%a%' or … Summary like '%b%').
				if (keyword.IndexOf(',') > -1)
				{
					string[] words = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					// Empty entries are dropped, so "a,,b" gives two words; a keyword made only of
					// commas, such as ",,", gives no words, and no keyword clause is added at all.
					if (words != null && words.Length > 0)
					{
						where += " and (";
						for (int i = 0; i < words.Length; i++)
						{
							if (i == 0)
								where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, words[i]) + "%");
							else
								where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, words[i]) + "%");
						}
						// The terms are grouped by column rather than by word; since every term is
						// OR-ed inside one pair of parentheses, the order does not change which
						// rows match.
						for (int i = 0; i < words.Length; i++)
							where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, words[i]) + "%");
						for (int i = 0; i < words.Length; i++)
							where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, words[i]) + "%");
						for (int i = 0; i < words.Length; i++)
							where += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, words[i]) + "%");
						where += ")";
					}
				}
				else
					where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
			}
			// Both dates set gives an inclusive between range; null on either side
			// means that side is open.
			if (minCreateDate != null && maxCreateDate != null)
				where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			else if (minCreateDate != null)
				where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			else if (maxCreateDate != null)
				where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			// The table name is per site, so siteID 5 queries Quote5; the total count is needed
			// before paging so the paging SQL and result know how many pages exist.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int recordCount = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, recordCount, "ID");
			DataPaging paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
			// A null result is returned unchanged, with no URL rewriting.
			if (paging != null)
			{
				string otherUrl = null;
				string[] otherUrls = null;
				string[] fileUrls = null;
				string[] siteUrls = null;
				// Each row's URL columns are rewritten in place, so callers receive resolved URLs
				// instead of the stored markers.
				for (int i = 0; i < paging.Value.Rows.Count; i++)
				{
					otherUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
					// An empty ImageUrl is left as it is.
					if (!string.IsNullOrEmpty(otherUrl))
					{
						// ImageUrl is split on the "{$file" and "}" markers, so "{$file3-7}/a.jpg"
						// gives "3-7" and "/a.jpg". The value must contain both a dash-separated
						// pair of numbers and a trailing part, or the indexing or int.Parse below
						// throws.
						otherUrls = otherUrl.Split(new string[2] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						fileUrls = otherUrls[0].Split(new char[1] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileUrls[0]), int.Parse(fileUrls[1])) + otherUrls[1];
					}
					// "{$site2}/news/1.html" splits into "2" and "/news/1.html" and becomes
					// _site.GetUrl(2) + "/news/1.html"; a value that splits into any other number
					// of parts, such as a plain URL with no marker, is left unchanged.
					siteUrls = paging.Value.Rows[i]["Url"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteUrls.Length == 2)
						paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteUrls[0])) + siteUrls[1];
					// The same rule applies to WapUrl, but it resolves through the site's WAP URL
					// instead.
					siteUrls = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteUrls.Length == 2)
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteUrls[0])) + siteUrls[1];
				}
			}
			return paging;
		}
	}
}
