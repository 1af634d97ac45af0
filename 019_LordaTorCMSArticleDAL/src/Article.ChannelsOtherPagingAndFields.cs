/*
 * Pages one site's Article table for rows flagged IsOther inside a given set of channels, filtered
 * by status flags, optional comma-separated keywords and an optional creation-date window. A count
 * query runs first, and its total feeds the paging query, so both use the same condition string.
 * Each returned row is then rewritten in place. Missing Url and WapUrl values are generated from
 * the creation time and ID, "{$site…}" tokens become site base URLs, and "{$file…}" image tokens
 * become file-server URLs. The static helpers declared at the end are shared by every overload of
 * the partial class.
 */
using System;
using System.Collections.Generic;
using LordaTor.DBUtility;
using LordaTor.CMSArticle.DAL.Model;
using LordaTor.CMS;

namespace LordaTor.CMSArticle.DAL
{
	/// <summary>
	/// 文章
	/// </summary>
	public partial class Article
	{
		public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
		{
			// With no keyword and neither date bound there is nothing extra to filter on, so the
			// call goes to the overload that lacks those parameters.
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
			}

            Load(siteID);

            if (string.IsNullOrEmpty(order))
            {
                // The default order puts lower TopNumber values first, then newer CreateDate, and
                // ID desc settles remaining ties so every row keeps a fixed position across pages.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

			Connection connection = GetConnection(siteID);

			// Every literal is produced by FieldValue with connection.Type, so the condition text
			// is built for the connection in use; keyword and date terms are appended to this base
			// with " and ".
			string sql = "IsOther=" + FieldValue.Bool(connection.Type, true) + " and ChannelID in(" + FieldValue.Ints(connection.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);

			if (!string.IsNullOrEmpty(keyword))
			{
				// A comma switches to multi-keyword mode. Empty pieces are dropped, so "a,,b"
				// yields two keywords, while a keyword made only of commas yields none and adds no
				// keyword condition at all.
				if (keyword.IndexOf(',') > -1)
				{
					string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (keywords != null && keywords.Length > 0)
					{
						// One parenthesised or-group holds all Title terms, then Author, Tags and
						// Content terms. For keywords a and b that is eight like terms, and only
						// the first Title term has no leading " or ".
						sql += " and (";

						for (int i = 0; i < keywords.Length; i++)
						{
							if (i == 0)
							{
								// The keyword passes through FieldValue.Format before the %
								// wildcards are placed around it, so the wildcards themselves
								// never go through Format; FieldValue.String then turns the whole
								// pattern into a literal.
								sql += "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
							}
							else
							{
								sql += " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
							}
						}

						for (int i = 0; i < keywords.Length; i++)
						{
							sql += " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
						}

						for (int i = 0; i < keywords.Length; i++)
						{
							sql += " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
						}

						for (int i = 0; i < keywords.Length; i++)
						{
							// For Content, < and > in the keyword are replaced by &lt; and &gt;
							// before matching, so a search for "a<b" looks for "a&lt;b".
							sql += " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
						}

						sql += ")";
					}
				}
				else
				{
					sql += " and (Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
				}
			}

			// Two bounds form one between clause, which includes both ends; a single bound becomes
			// an open-ended >= or <= comparison.
			if (minCreateDate != null && maxCreateDate != null)
			{
				sql += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				sql += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				sql += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
			}

			string selectSql = SqlString.SelectValue(
				connection.Type,
				"Article" + siteID,
				"count(ID)",
				sql,
				string.Empty,
				"ID");

			// The count must come first because both SqlString.SelectPaging and
			// connection.SelectPaging take recordCount.
			int recordCount = connection.SelectInt(selectSql);

			selectSql = SqlString.SelectPaging(
				connection.Type,
				"Article" + siteID,
				"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
				sql,
				order,
				false,
				pageSize,
				pageNo,
				recordCount,
				"ID");

			DataPaging paging = connection.SelectPaging(
				selectSql,
				recordCount,
				pageNo,
				pageSize);

            if (paging != null)
            {
                string imageUrl = null;
                string[] imageUrlArray = null;
                string[] imageUrlData = null;
                string[] siteIDArrays = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // A row with no stored Url gets one from the site base URL, the creation time
                    // and the ID. Time parts are not zero-padded, so month 3, day 7 gives "3-7"
                    // and 9:05:04 gives "954". WapUrl is overwritten the same way from the WAP
                    // base URL.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
						paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored "{$site12}/x.shtml" splits on "{$site" and "}" into "12" and
                        // "/x.shtml" and becomes site 12's base URL plus the path. A value that
                        // does not give exactly two pieces, such as a plain path, stays as stored.
                        siteIDArrays = paging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"}, StringSplitOptions.RemoveEmptyEntries);
                        if (siteIDArrays.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteIDArrays[0])) + siteIDArrays[1];
                        }

                        siteIDArrays = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteIDArrays.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteIDArrays[0])) + siteIDArrays[1];
                        }
                    }

                    // ImageUrl is read as "{$file3-8}/p.jpg": "3-8" is split on '-' into 3 and 8
                    // for _server.GetUrl, and "/p.jpg" is appended. No piece count is checked, so
                    // a non-empty value in another form throws from int.Parse or the array index.
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        imageUrlArray = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        imageUrlData = imageUrlArray[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(imageUrlData[0]), int.Parse(imageUrlData[1])) + imageUrlArray[1];
                    }
                }
            }

			return paging;
		}

        /// <summary>
        /// These static fields are shared by every Article instance for every site in the process;
        /// _dataIndex is a two-level map of Model.Article objects keyed by int at each level.
        /// </summary>
        private static object _dataLock = new object();
        private static Dictionary<int, Dictionary<int, Model.Article>> _dataIndex = new Dictionary<int, Dictionary<int, Model.Article>>();
		/// <summary>
		/// _site supplies site and WAP base URLs for Url rewriting, _channel expands a channel into
		/// child channel IDs, and _server resolves file-server base URLs for ImageUrl.
		/// </summary>
		private static CMS.DAL.Site _site = new CMS.DAL.Site();
		private static CMS.DAL.Channel _channel = new CMS.DAL.Channel();
		private static FileServer.DAL.Server _server = new FileServer.DAL.Server();
    }
}
