/*
 * Pages through image articles (IsImage true) of one site, filtered by channel or the channel's
 * child list, by the IsDeleted, IsChecked and IsPassed flags, and in two overloads also by
 * IsPublished, keyword text and creation date. Each overload assembles a SQL where string, counts
 * the matching rows, then fetches one page using that count. Load(siteID) is called before the
 * connection and the _channel, _site and _server lookups. Each returned row is then rewritten in
 * place, so Url, WapUrl and ImageUrl come back as full addresses rather than their stored forms.
 */
using System;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// 文章
    /// </summary>
    public partial class Article
    {
        /// <summary>
        /// Keyword and date variant without an IsPublished filter, so published and unpublished
        /// articles both match; the overload at the next method adds that flag.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // null stands for "no bound". With no keyword and neither bound set, the
            // call goes to the overload that takes no keyword or dates.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return this.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            // Runs before GetConnection and before any _channel, _site or _server lookup below.
            this.Load(siteID);
            // An empty or null order falls back to the default sort: lowest TopNumber first, then
            // newest CreateDate, then highest ID as the final tie-break.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // The connection's Type is passed to every FieldValue and SqlString call, so literals
            // and paging syntax are rendered for that database kind.
            Connection conn = this.GetConnection(siteID);
            string where = null;
            // With child reading on, the channel filter becomes an in-list of whatever IDs
            // GetChildIDs returns for this site and channel; otherwise it is a single equality on
            // channelID.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // All keyword terms are wrapped in one parenthesized group joined to the flag filters
            // with and, so a row must pass the flags and match at least one term.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-keyword mode. Pieces are not trimmed, so "red, car"
                // searches "red" and " car" with its leading space.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops empty pieces: "a,,b" gives two keywords, and ","
                    // alone gives none.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // With no pieces left (for example keyword ","), no text condition is added
                    // and only the channel, flag and date filters apply.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // The first Title term opens the group without "or"; every later term is
                        // prefixed with "or". For "a,b" the group reads: Title like %a% or Title
                        // like %b% or Author like %a% … up to the Content terms.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            if (k == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                            }
                        }
                        // Author, Tags and Content terms follow in three further loops, so every
                        // keyword is tried against every one of the four columns.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                        }
                        // The Content term matches the encoded form of angle brackets. For example
                        // "a<b" is searched as "a&lt;b", while Title, Author and Tags use the raw
                        // text.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // One between clause when both bounds are present, otherwise a single >= or <=
            // comparison for whichever bound is set.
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

            // The table name is "Article" plus the site ID (site 7 reads Article7). This count
            // query runs first because its result feeds both the paging SQL and the paging object.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int count = conn.SelectInt(sql);
            // The column list leaves out Content, so that column can be matched by the keyword
            // search but is not returned in the page.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
            // The total count from the first query is passed in together with pageNo and pageSize.
            DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
            // The loop below edits paging.Value rows in place, so callers receive the resolved
            // addresses in the same table.
            if (paging != null)
            {
                string file = null;
                string[] files = null;
                string[] server = null;
                string[] site = null;
                for (int k = 0; k < paging.Value.Rows.Count; k++)
                {
                    // An empty stored Url means the address is built from the site base URL and
                    // the row's CreateDate and ID. WapUrl is rebuilt in this branch too, whatever
                    // it held.
                    if (string.IsNullOrEmpty(paging.Value.Rows[k]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[k]["CreateDate"]);
                        // Date and time parts are written without zero padding. A time of 9:05:30
                        // becomes "9530", giving ".../3_9530_42.shtml" for ID 42.
                        paging.Value.Rows[k]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[k]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[k]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[k]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored Url of the form "{$site5}/a.shtml" splits into ["5",
                        // "/a.shtml"] and becomes site 5's base URL plus "/a.shtml".
                        site = paging.Value.Rows[k]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Anything that does not split into exactly two parts, such as a plain
                        // absolute address or a bare "{$site5}", is left unchanged.
                        if (site.Length == 2)
                        {
                            paging.Value.Rows[k]["Url"] = _site.GetUrl(int.Parse(site[0])) + site[1];
                        }
                        // WapUrl is resolved on its own with the same split, using the site's WAP
                        // base URL.
                        site = paging.Value.Rows[k]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (site.Length == 2)
                        {
                            paging.Value.Rows[k]["WapUrl"] = _site.GetWapUrl(int.Parse(site[0])) + site[1];
                        }
                    }
                    // ImageUrl is resolved for every row, whichever Url branch ran, and an empty
                    // ImageUrl stays empty.
                    file = paging.Value.Rows[k]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(file))
                    {
                        // A non-empty ImageUrl is expected as "{$file3-12}/p.jpg": the split gives
                        // ["3-12", "/p.jpg"].
                        files = file.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The first part is split on '-' into two numbers, here 3 and 12, which
                        // are passed to _server.GetUrl before "/p.jpg" is appended. int.Parse
                        // throws if either part is not numeric.
                        server = files[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[k]["ImageUrl"] = _server.GetUrl(int.Parse(server[0]), int.Parse(server[1])) + files[1];
                    }
                }
            }
            // Returned as produced by conn.SelectPaging, after any row rewrites.
            return paging;
        }

        /// <summary>
        /// Flag-only variant: no keyword or date filtering, but it adds an IsPublished equality to
        /// the shared IsImage, IsDeleted, IsChecked and IsPassed conditions.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Same order as the other overloads: Load first, then the order default, then the
            // connection.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            string where = null;
            // Channel filtering works as in the first overload, either an in-list from GetChildIDs
            // or equality on channelID.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // Count first, then page query, with the same per-site table name as above.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int count = conn.SelectInt(sql);
            // Same column list as the other overloads, so rows have an identical shape whichever
            // overload is called.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
            DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
            if (paging != null)
            {
                string file = null;
                string[] files = null;
                string[] server = null;
                string[] site = null;
                // Same per-row rewrite as the first overload: build or resolve Url and WapUrl,
                // then resolve ImageUrl.
                for (int k = 0; k < paging.Value.Rows.Count; k++)
                {
                    // Empty Url leads to a generated address from CreateDate and ID, with no zero
                    // padding on month, day or time parts.
                    if (string.IsNullOrEmpty(paging.Value.Rows[k]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[k]["CreateDate"]);
                        paging.Value.Rows[k]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[k]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[k]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[k]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // "{$siteN}rest" becomes the base URL of site N plus rest; other forms are
                        // kept as stored.
                        site = paging.Value.Rows[k]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (site.Length == 2)
                        {
                            paging.Value.Rows[k]["Url"] = _site.GetUrl(int.Parse(site[0])) + site[1];
                        }
                        site = paging.Value.Rows[k]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (site.Length == 2)
                        {
                            paging.Value.Rows[k]["WapUrl"] = _site.GetWapUrl(int.Parse(site[0])) + site[1];
                        }
                    }
                    // ImageUrl resolution is independent of the Url branch above.
                    file = paging.Value.Rows[k]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(file))
                    {
                        // Expects "{$fileA-B}path"; A and B are parsed as integers for
                        // _server.GetUrl, and path is appended.
                        files = file.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        server = files[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[k]["ImageUrl"] = _server.GetUrl(int.Parse(server[0]), int.Parse(server[1])) + files[1];
                    }
                }
            }
            // Rows come back with resolved addresses.
            return paging;
        }

        /// <summary>
        /// Full variant: the keyword and date filtering of the first overload plus the IsPublished
        /// filter of the second.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and no date bounds (null), the call goes to the
            // overload above that does no text or date filtering.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return this.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            // Load runs before the connection and the channel, site and server lookups, as in the
            // other overloads.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            string where = null;
            // Either the GetChildIDs in-list or a single channel equality, as in the first
            // overload.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            // Text conditions form one or-group joined to the flag filters with and.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma selects multi-keyword mode; pieces are kept untrimmed.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are discarded, so doubled or trailing commas add no empty "%%"
                    // pattern.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // If every piece was empty, the text group is skipped entirely.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // Only the very first Title term lacks the "or" prefix, which keeps the
                        // opening parenthesis followed directly by a condition.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            if (k == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                            }
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                        }
                        // Tags terms are appended after all Title and Author terms, so ordering
                        // inside the group is grouped by column rather than by keyword.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                        }
                        // Angle brackets in the Content term are written as &lt; and &gt; before
                        // matching, and only for Content.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Both bounds are inclusive, and a bound left at null adds no limit on
            // that side.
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

            // Count query against "Article" plus siteID, needed before the paging query.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int count = conn.SelectInt(sql);
            // Content is filtered on but not selected.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
            DataPaging paging = conn.SelectPaging(sql, count, pageNo, pageSize);
            if (paging != null)
            {
                string file = null;
                string[] files = null;
                string[] server = null;
                string[] site = null;
                // Each row of the page is rewritten in place, one at a time.
                for (int k = 0; k < paging.Value.Rows.Count; k++)
                {
                    // Empty Url: both Url and WapUrl are generated from CreateDate and ID.
                    if (string.IsNullOrEmpty(paging.Value.Rows[k]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[k]["CreateDate"]);
                        paging.Value.Rows[k]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[k]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[k]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[k]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A two-part split after removing "{$site" and "}" means a site
                        // placeholder; the number selects which site's base URL is prefixed.
                        site = paging.Value.Rows[k]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (site.Length == 2)
                        {
                            paging.Value.Rows[k]["Url"] = _site.GetUrl(int.Parse(site[0])) + site[1];
                        }
                        site = paging.Value.Rows[k]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (site.Length == 2)
                        {
                            paging.Value.Rows[k]["WapUrl"] = _site.GetWapUrl(int.Parse(site[0])) + site[1];
                        }
                    }
                    // ImageUrl is resolved through _server whenever it is non-empty.
                    file = paging.Value.Rows[k]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(file))
                    {
                        // Split yields the "A-B" server part and the path; both numbers come from
                        // the part before the closing brace.
                        files = file.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        server = files[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[k]["ImageUrl"] = _server.GetUrl(int.Parse(server[0]), int.Parse(server[1])) + files[1];
                    }
                }
            }
            // The page, with resolved Url, WapUrl and ImageUrl in each row.
            return paging;
        }
    }
}
