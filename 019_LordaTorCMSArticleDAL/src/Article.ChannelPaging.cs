/*
 * Pages through a site's per-site article table, filtered either site-wide by workflow flags or by
 * channel (optionally with its child channels), with optional keyword and creation-date filters.
 * Each method calls Load(siteID), picks a default order, builds a WHERE string with the FieldValue
 * helpers for the connection's database type, runs a count query, and then runs a paged select
 * whose SQL is built using that count. The returned rows are rewritten in place: an empty Url gets
 * generated Url and WapUrl values built from the creation time and ID, "{$siteN}" placeholders
 * become a site's base URL, and "{$fileA-B}" image placeholders become a server URL. The keyword
 * overloads hand off to the plain overloads when no keyword and no date is given.
 */
using System;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
namespace LordaTor.CMSArticle.DAL
{
	public partial class Article
	{
        /// <summary>
        /// Site-wide search over the table "Article" + siteID, filtering on all four flags
        /// IsDeleted, IsChecked, IsPassed and IsPublished. pageNo and pageSize go unchanged to both
        /// SqlString.SelectPaging and conn.SelectPaging, so their numbering follows those helpers.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {           
            // With no keyword and neither date bound, the search adds nothing, so the call goes to
            // the plain site overload and skips the keyword and date clause building below.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetPaging(siteID, isReadChildSite, isDeleted, isChecked,isPassed, isPublished, order, pageSize, pageNo);
            }
            // Load runs before any other call, so the _site and _server lookups in the row loop
            // come after it.
            Load(siteID);
            // An empty or null order falls back to pinned ordering: lowest TopNumber first, then
            // newest CreateDate, with ID descending breaking ties.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = GetConnection(siteID);
            // Each flag is formatted through FieldValue.Bool for conn.Type, so the literal matches
            // how that database stores booleans.
            string where = "IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-word mode. "a,b" becomes one parenthesised group:
                // Title like %a% or Title like %b% or Author like %a% … through Content, so a row
                // matches if any word appears in any of the four columns.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // RemoveEmptyEntries means a keyword of only commas, such as ",", yields no
                    // words, and then no keyword clause is added at all.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // The first Title term has no leading "or" because it directly follows the
                        // opening parenthesis. Every later term, across all four loops, starts
                        // with " or ".
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // Only the Content pattern has < and > turned into &lt; and &gt;, so a
                        // word with angle brackets matches Content text that holds those entities.
                        // Title, Author and Tags are matched with the raw word.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Both bounds give an SQL BETWEEN, which includes both ends. A single bound gives >=
            // or <=. A bound that is null is left out.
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
            // The total row count is queried first with the same WHERE string, because both the
            // paged SQL and SelectPaging take rowCount as input.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int rowCount = conn.SelectInt(sql);
            // The column list is fixed and leaves out Content, so the rows carry Summary but not
            // the full body.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, rowCount, "ID");
            DataPaging paging = conn.SelectPaging(sql, rowCount, pageNo, pageSize);
            // A null result from SelectPaging is returned as is, without the URL rewriting.
            if (paging!=null)
            {
                string imagevar = null;
                string[] imagevals = null;
                string[] ids = null;
                string[] var = null;
                DateTime? createdate;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // A row with an empty Url gets both Url and WapUrl generated. WapUrl is
                    // overwritten here even if it had its own value.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        createdate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        // The path is "{year}/{month}-{day}/3_{hour}{minute}{second}_{ID}.shtml"
                        // appended to the site's base URL. The parts are not zero-padded, so
                        // 09:05:03 with ID 42 gives "3_953_42.shtml".
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createdate.Value.Year + "/" + createdate.Value.Month + "-" + createdate.Value.Day + "/3_" + createdate.Value.Hour + createdate.Value.Minute + createdate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createdate.Value.Year + "/" + createdate.Value.Month + "-" + createdate.Value.Day + "/3_" + createdate.Value.Hour + createdate.Value.Minute + createdate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // Splitting on "{$site" and "}" with empty entries dropped turns
                        // "{$site3}/news/a.shtml" into ["3", "/news/a.shtml"], so the site ID is
                        // var[0] and the rest is var[1].
                        var = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only an exact two-part result is rewritten. A Url without the
                        // placeholder splits into one part and is kept unchanged.
                        if (var.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(var[0])) + var[1];
                        }
                        // WapUrl is parsed on its own, so it may name a different site than Url.
                        // Each value is rewritten only when it splits into two parts.
                        var = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (var.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(var[0])) + var[1];
                        }
                    }
                    // ImageUrl is rewritten only when it is not empty. An empty value is left as
                    // it is.
                    imagevar = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imagevar))
                    {
                        // "{$file2-5}/img/a.jpg" splits into ["2-5", "/img/a.jpg"]. The code
                        // indexes imagevals[1] without checking, so any non-empty value must have
                        // this shape or indexing throws.
                        imagevals = imagevar.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // "2-5" splits on '-' into ["2", "5"], and both are parsed as ints and
                        // passed to _server.GetUrl, whose result is prefixed to the path part.
                        ids = imagevals[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ids[0]), int.Parse(ids[1])) + imagevals[1];
                    }
                }
            }
            return paging;
        }
        /// <summary>
        /// Plain channel paging with no keyword or date. It filters on IsDeleted, IsChecked and
        /// IsPassed but, unlike the site-wide search, has no IsPublished condition.
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = GetConnection(siteID);
            string where = null;
            // With isReadChildChannel set, the filter is an IN list of the IDs returned by
            // _channel.GetChildIDs for this channel. Otherwise it is an exact ChannelID match.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // As in the site search, the count runs first on the same WHERE string so the paged
            // query can be built with the total.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int rowCount = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, rowCount, "ID");
            DataPaging paging = conn.SelectPaging(sql, rowCount, pageNo, pageSize);
            if (paging != null)
            {
                string imagevar = null;
                string[] imagevals = null;
                string[] ids = null;
                string[] var = null;
                DateTime? createdate;
                // Same per-row rewriting as the site search: generated URLs for an empty Url,
                // "{$siteN}" expansion otherwise, and "{$fileA-B}" expansion for ImageUrl.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        createdate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createdate.Value.Year + "/" + createdate.Value.Month + "-" + createdate.Value.Day + "/3_" + createdate.Value.Hour + createdate.Value.Minute + createdate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createdate.Value.Year + "/" + createdate.Value.Month + "-" + createdate.Value.Day + "/3_" + createdate.Value.Hour + createdate.Value.Minute + createdate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        var = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (var.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(var[0])) + var[1];
                        }
                        var = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (var.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(var[0])) + var[1];
                        }
                    }
                    imagevar = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imagevar))
                    {
                        imagevals = imagevar.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        ids = imagevals[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ids[0]), int.Parse(ids[1])) + imagevals[1];
                    }
                }

            }
            return paging;
        }
        /// <summary>
        /// Channel search that adds keyword and creation-date filters to the channel and flag
        /// conditions of the plain channel overload. Like that overload, it has no IsPublished
        /// condition.
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and no date bound, the call goes to the plain channel overload,
            // which builds the same channel and flag filter.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = GetConnection(siteID);
            string where = null;
            // The channel condition is built first, so every later clause is appended with a
            // leading " and ".
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // Matching rules are the same as in the site overload: comma-separated words are OR-ed
            // across four columns, and only Content gets the &lt;/&gt; encoding.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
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
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }            
            // The date filter adds BETWEEN when both bounds are set, or a single >= or <=
            // comparison when only one is set.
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
            // The count and the paged select both target "Article" + siteID, so the siteID passed
            // here names the table that is queried.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int rowCount = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, rowCount, "ID");
            DataPaging paging = conn.SelectPaging(sql, rowCount, pageNo, pageSize);
            if (paging != null)
            {
                string imagevar = null;
                string[] imagevals = null;
                string[] ids = null;
                string[] var = null;
                DateTime? createdate;
                // The rewriting works on the returned DataTable rows only. Nothing is written back
                // to the database.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        createdate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createdate.Value.Year + "/" + createdate.Value.Month + "-" + createdate.Value.Day + "/3_" + createdate.Value.Hour + createdate.Value.Minute + createdate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createdate.Value.Year + "/" + createdate.Value.Month + "-" + createdate.Value.Day + "/3_" + createdate.Value.Hour + createdate.Value.Minute + createdate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // The "{$siteN}" expansion here follows the same rules as in the other
                        // overloads: only a two-part split is replaced.
                        var = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (var.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(var[0])) + var[1];
                        }
                        var = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (var.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(var[0])) + var[1];
                        }
                    }
                    imagevar = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imagevar))
                    {
                        // The image placeholder must have the form "{$fileA-B}path". Any other
                        // non-empty value fails on the array indexing or on int.Parse.
                        imagevals = imagevar.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        ids = imagevals[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ids[0]), int.Parse(ids[1])) + imagevals[1];
                    }
                }

            }
            // The paging object carries the rewritten rows, or null when SelectPaging returned
            // null.
            return paging;
        }
	}
}
