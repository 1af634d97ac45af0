/*
 * Builds paged article lists for one site by filtering on channel and on the deleted, checked,
 * passed and published flags, then rewrites the link and image columns of each returned row. Each
 * overload loads the site, builds a WHERE clause, counts the matching rows and then fetches one
 * page with that count, always from the per-site table "Article"+siteID. After the fetch, rows
 * with no Url get Url and WapUrl built from their creation time and ID. Stored Url, WapUrl and
 * ImageUrl values with a site or file placeholder are expanded through the static _site and
 * _server helpers. The keyword-and-date overload falls back to the plain channel overload when it
 * has no extra filter.
 */
using LordaTor;
using LordaTor.CMS.DAL;
using LordaTor.DBUtility;
using LordaTor.FileServer.DAL;
using System;
namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        /// <summary>
        /// Filters a single channel, or that channel's child IDs from _channel.GetChildIDs, and
        /// matches all four status flags exactly; pageNo and pageSize pass straight to the paging
        /// SQL builder and to SelectPaging.
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Every overload calls Load(siteID) before it opens the connection or uses the site
            // and channel helpers.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                // The default order puts lower TopNumber first, then newer CreateDate, and breaks
                // ties on higher ID. A caller-supplied order string is used as given.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // The connection's Type is passed to every FieldValue and SqlString call, so literals
            // and paging syntax follow that database.
            LordaTor.DBUtility.Connection connection = this.GetConnection(siteID);
            string where = null;
            // With isReadChildChannel the clause becomes "ChannelID in(...)" over the IDs from
            // GetChildIDs. Otherwise it is a plain equality on channelID.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(connection.Type, Article._channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            }
            where = string.Concat(new string[]
			{
				where,
				" and IsDeleted=",
				FieldValue.Bool(connection.Type, isDeleted),
				" and IsChecked=",
				FieldValue.Bool(connection.Type, isChecked),
				" and IsPassed=",
				FieldValue.Bool(connection.Type, isPassed),
				" and IsPublished=",
				FieldValue.Bool(connection.Type, isPublished)
			});
            // The count uses the same WHERE as the page query, so totalCount matches the rows that
            // paging can reach.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int totalCount = connection.SelectInt(sql);
            // The column list leaves out Content, so rows never carry the article body even though
            // the keyword overload searches it. Sorting is by the order string, with ID also
            // passed as the key column.
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalCount, "ID");
            // SelectPaging gets the same totalCount, pageNo and pageSize that were used to build
            // the SQL.
            DataPaging result = connection.SelectPaging(sql, totalCount, pageNo, pageSize);
            // A null result is returned unchanged without any URL rewriting.
            if (null != result)
            {
                string strImageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The rewriting edits the returned DataTable in place, row by row, so callers see
                // resolved URLs rather than stored ones.
                for (int i = 0; i < result.Value.Rows.Count; i++)
                {
                    // Only an empty Url triggers generation. A stored Url, even one without a
                    // placeholder, goes to the else branch instead.
                    if (string.IsNullOrEmpty(result.Value.Rows[i]["Url"].ToString()))
                    {
                        // The generated path uses Year, then Month-Day, then Hour, Minute and
                        // Second joined with no padding. For example, hour 8, minute 7, second 9
                        // and ID 42 give ".../3_879_42.shtml" under the site's base URL.
                        DateTime dateTime = Convert.ToDateTime(result.Value.Rows[i]["CreateDate"]);
                        result.Value.Rows[i]["Url"] = string.Concat(new object[]
						{
							Article._site.GetUrl(siteID),
							dateTime.Value.Year,
							"/",
							dateTime.Value.Month,
							"-",
							dateTime.Value.Day,
							"/3_",
							dateTime.Value.Hour,
							dateTime.Value.Minute,
							dateTime.Value.Second,
							"_",
							result.Value.Rows[i]["ID"].ToString(),
							".shtml"
						});
                        // WapUrl uses the same path built from CreateDate and ID, but on the base
                        // from GetWapUrl. An empty Url therefore always overwrites WapUrl too,
                        // whatever WapUrl held.
                        result.Value.Rows[i]["WapUrl"] = string.Concat(new object[]
						{
							Article._site.GetWapUrl(siteID),
							dateTime.Value.Year,
							"/",
							dateTime.Value.Month,
							"-",
							dateTime.Value.Day,
							"/3_",
							dateTime.Value.Hour,
							dateTime.Value.Minute,
							dateTime.Value.Second,
							"_",
							result.Value.Rows[i]["ID"].ToString(),
							".shtml"
						});
                    }
                    else
                    {
                        // Splitting "{$site5}/a.shtml" on "{$site" and "}" with empty entries
                        // removed gives ["5", "/a.shtml"]. That becomes GetUrl(5) + "/a.shtml".
                        siteParts = result.Value.Rows[i]["Url"].ToString().Split(new string[]
						{
							"{$site",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        // Only an exact two-piece split is rewritten. A Url with no placeholder,
                        // or with text before it, keeps its stored value.
                        if (siteParts.Length == 2)
                        {
                            result.Value.Rows[i]["Url"] = Article._site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = result.Value.Rows[i]["WapUrl"].ToString().Split(new string[]
						{
							"{$site",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            result.Value.Rows[i]["WapUrl"] = Article._site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    // ImageUrl is handled for every row, whatever happened to Url.
                    strImageUrl = result.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(strImageUrl))
                    {
                        // A value such as "{$file3-7}/p.jpg" splits into ["3-7", "/p.jpg"]. The
                        // first piece carries two hyphen-separated numbers.
                        fileParts = strImageUrl.Split(new string[]
						{
							"{$file",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        // "3-7" becomes ["3", "7"]. Both are parsed as ints and passed to
                        // _server.GetUrl in that order.
                        siteServerIDs = fileParts[0].Split(new char[]
						{
							'-'
						}, StringSplitOptions.RemoveEmptyEntries);
                        // The server base URL from the two IDs is prefixed to the remaining path.
                        // A non-empty ImageUrl is assumed to follow this placeholder form.
                        result.Value.Rows[i]["ImageUrl"] = Article._server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // When result is not null, each of its rows has had its URL columns rewritten as
            // described above.
            return result;
        }
        /// <summary>
        /// Same as the overload above, with an optional keyword and creation-date range.
        /// null means a date bound is unset.
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and both dates unset, this hands off to the first overload. If even
            // one filter is present, it builds the whole query itself.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return this.GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            // From here to the flags clause the steps match the first overload, so a change to the
            // base filters has to be made in both.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection connection = this.GetConnection(siteID);
            string where = null;
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(connection.Type, Article._channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            }
            where = string.Concat(new string[]
			{
				where,
				" and IsDeleted=",
				FieldValue.Bool(connection.Type, isDeleted),
				" and IsChecked=",
				FieldValue.Bool(connection.Type, isChecked),
				" and IsPassed=",
				FieldValue.Bool(connection.Type, isPassed),
				" and IsPublished=",
				FieldValue.Bool(connection.Type, isPublished)
			});
            // The keyword clause is ANDed onto the status filters inside one pair of parentheses.
            // This keeps its ORs from escaping the flag conditions.
            if (!string.IsNullOrEmpty(keyword))
            {
                // Commas split the keyword into several terms, with empty pieces dropped. A
                // keyword with no comma takes the single-term branch below.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[]
					{
						','
					}, StringSplitOptions.RemoveEmptyEntries);
                    // Splitting a keyword made only of commas, such as ",,", gives an empty keywords.
                    // In that case no keyword condition is added.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // For "a,b" the group becomes Title like %a% or Title like %b%, then the
                        // Author, Tags and Content terms, each listed per keyword in the same
                        // order. Any column matching any term admits the row.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where = where + "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where = where + " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where = where + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where = where + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        // For Content only, each term has "<" and ">" replaced by "&lt;" and
                        // "&gt;" before the match. It is therefore compared in its entity-encoded
                        // form, while Title, Author and Tags use the raw term.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where = where + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where = string.Concat(new string[]
					{
						where,
						" and (Title like ",
						FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%"),
						" or Author like ",
						FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%"),
						" or Tags like ",
						FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%"),
						" or Content like ",
						FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%"),
						")"
					});
                }
            }
            // With both bounds set, BETWEEN includes both endpoints. With one bound, the check is
            // >= for the minimum or <= for the maximum, and with neither no date condition is
            // added.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where = string.Concat(new string[]
				{
					where,
					" and CreateDate between ",
					FieldValue.DateTime(connection.Type, minCreateDate),
					" and ",
					FieldValue.DateTime(connection.Type, maxCreateDate)
				});
            }
            else
            {
                // This branch runs only when the maximum is unset, so a lone minimum gives an
                // open-ended lower bound.
                if (minCreateDate != null)
                {
                    where = where + " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
                }
                else
                {
                    if (maxCreateDate != null)
                    {
                        where = where + " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
                    }
                }
            }
            // Count and page queries share the extended WHERE, so totalCount reflects the keyword
            // and date filters.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int totalCount = connection.SelectInt(sql);
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalCount, "ID");
            DataPaging result = connection.SelectPaging(sql, totalCount, pageNo, pageSize);
            if (null != result)
            {
                string strImageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // This post-processing is the same as in the first overload, with j as the row
                // index. Any change to the URL format must be repeated in all three loops.
                for (int j = 0; j < result.Value.Rows.Count; j++)
                {
                    // Rows with an empty Url get Url and WapUrl generated from CreateDate and ID.
                    // Other rows have any "{$site...}" prefix expanded.
                    if (string.IsNullOrEmpty(result.Value.Rows[j]["Url"].ToString()))
                    {
                        DateTime dateTime = Convert.ToDateTime(result.Value.Rows[j]["CreateDate"]);
                        result.Value.Rows[j]["Url"] = string.Concat(new object[]
						{
							Article._site.GetUrl(siteID),
							dateTime.Value.Year,
							"/",
							dateTime.Value.Month,
							"-",
							dateTime.Value.Day,
							"/3_",
							dateTime.Value.Hour,
							dateTime.Value.Minute,
							dateTime.Value.Second,
							"_",
							result.Value.Rows[j]["ID"].ToString(),
							".shtml"
						});
                        result.Value.Rows[j]["WapUrl"] = string.Concat(new object[]
						{
							Article._site.GetWapUrl(siteID),
							dateTime.Value.Year,
							"/",
							dateTime.Value.Month,
							"-",
							dateTime.Value.Day,
							"/3_",
							dateTime.Value.Hour,
							dateTime.Value.Minute,
							dateTime.Value.Second,
							"_",
							result.Value.Rows[j]["ID"].ToString(),
							".shtml"
						});
                    }
                    else
                    {
                        // The same two-piece rule applies. A stored value that does not split into
                        // exactly a site ID and a remainder is left alone.
                        siteParts = result.Value.Rows[j]["Url"].ToString().Split(new string[]
						{
							"{$site",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            result.Value.Rows[j]["Url"] = Article._site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = result.Value.Rows[j]["WapUrl"].ToString().Split(new string[]
						{
							"{$site",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            result.Value.Rows[j]["WapUrl"] = Article._site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    // A non-empty ImageUrl is expanded through _server.GetUrl, using the two IDs
                    // taken from its "{$file...}" prefix.
                    strImageUrl = result.Value.Rows[j]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(strImageUrl))
                    {
                        fileParts = strImageUrl.Split(new string[]
						{
							"{$file",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[]
						{
							'-'
						}, StringSplitOptions.RemoveEmptyEntries);
                        result.Value.Rows[j]["ImageUrl"] = Article._server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Takes an explicit channel list with no child expansion and filters on deleted, checked
        /// and passed only. IsPublished is not constrained here, so published and unpublished rows
        /// are both returned.
        /// </summary>
        public DataPaging GetPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection connection = this.GetConnection(siteID);
            // The channelIDs array is formatted by FieldValue.Ints into the IN list, and the three
            // flags are ANDed after it.
            string where = "ChannelID in(" + FieldValue.Ints(connection.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int totalCount = connection.SelectInt(sql);
            // The same column list and paging call are used as in the other overloads, so rows
            // have an identical shape.
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalCount, "ID");
            DataPaging result = connection.SelectPaging(sql, totalCount, pageNo, pageSize);
            if (null != result)
            {
                string strImageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The row rewriting repeats the other two overloads: URLs are generated for empty
                // Url, site placeholders are expanded otherwise, and file placeholders in ImageUrl
                // are expanded.
                for (int i = 0; i < result.Value.Rows.Count; i++)
                {
                    // Rows with an empty Url take their WapUrl from the same generated path, based
                    // on GetWapUrl(siteID).
                    if (string.IsNullOrEmpty(result.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime dateTime = Convert.ToDateTime(result.Value.Rows[i]["CreateDate"]);
                        result.Value.Rows[i]["Url"] = string.Concat(new object[]
						{
							Article._site.GetUrl(siteID),
							dateTime.Value.Year,
							"/",
							dateTime.Value.Month,
							"-",
							dateTime.Value.Day,
							"/3_",
							dateTime.Value.Hour,
							dateTime.Value.Minute,
							dateTime.Value.Second,
							"_",
							result.Value.Rows[i]["ID"].ToString(),
							".shtml"
						});
                        result.Value.Rows[i]["WapUrl"] = string.Concat(new object[]
						{
							Article._site.GetWapUrl(siteID),
							dateTime.Value.Year,
							"/",
							dateTime.Value.Month,
							"-",
							dateTime.Value.Day,
							"/3_",
							dateTime.Value.Hour,
							dateTime.Value.Minute,
							dateTime.Value.Second,
							"_",
							result.Value.Rows[i]["ID"].ToString(),
							".shtml"
						});
                    }
                    else
                    {
                        // Url and WapUrl are split separately, so one can be expanded while the
                        // other keeps its stored text.
                        siteParts = result.Value.Rows[i]["Url"].ToString().Split(new string[]
						{
							"{$site",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            result.Value.Rows[i]["Url"] = Article._site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = result.Value.Rows[i]["WapUrl"].ToString().Split(new string[]
						{
							"{$site",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            result.Value.Rows[i]["WapUrl"] = Article._site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    // ImageUrl rewriting does not depend on the Url branch taken above.
                    strImageUrl = result.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(strImageUrl))
                    {
                        fileParts = strImageUrl.Split(new string[]
						{
							"{$file",
							"}"
						}, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[]
						{
							'-'
						}, StringSplitOptions.RemoveEmptyEntries);
                        result.Value.Rows[i]["ImageUrl"] = Article._server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // The DataPaging comes back with totals from the count query and rows edited in place,
            // or null if SelectPaging returned null.
            return result;
        }
    }
}
