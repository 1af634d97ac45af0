/*
 * Pages through articles flagged IsOther in a per-site Article table, limited to the given
 * channels and review flags. Each overload builds one where clause, counts the matching rows with
 * it, and then fetches a single page using the same clause and ordering. The returned page's rows
 * are then rewritten in place. Empty Url and WapUrl values get a generated .shtml path, {$site…}
 * placeholders become the site's base URLs, and {$file…} image values become server URLs. The
 * keyword and date overload can hand off to the plain overload, and the third overload adds an
 * IsPublished condition.
 */
using System;
using System.Data.SqlClient;
using LordaTor.DBUtility;
namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// 数据访问类:Article
    /// </summary>
    public partial class Article
    {
        #region ExGetMethod 扩展的获取方法
        /// <summary>
        /// 分页获取其它数据
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Load runs before GetConnection and before the row loop reads _site and _server, so
            // it must stay the first call.
            Load(siteID);
            // A null or empty order falls back to lower TopNumber first, then newest CreateDate,
            // with ID descending breaking ties between rows created at the same moment.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // FieldValue renders the boolean and integer-list literals for the connection's Type,
            // so the same clause suits each database kind. The channelIDs become the contents of
            // the in(...) list.
            string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // The table name carries the site ID as a suffix, so site 5 reads Article5. The count
            // uses exactly the same where clause as the page query, which keeps the total and the
            // page consistent.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int sum = conn.SelectInt(sql);

            // The count from the previous query goes into both the paging SQL and SelectPaging, so
            // the two queries must run in this order.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, sum, "ID");
            DataPaging page = conn.SelectPaging(sql, sum, pageNo, pageSize);
            // A null page is returned unchanged, without any row rewriting.
            if (page != null)
            {
                string fileUrl = null;
                string[] fileUrls = null;
                string[] fileIDs = null;
                string[] values = null;
                for (int i = 0; i < page.Value.Rows.Count; i++)
                {
                    // An empty Url triggers a generated address built from the site base URL, the
                    // creation time and the row ID. WapUrl is overwritten in this branch even if
                    // it already held a value.
                    if (string.IsNullOrEmpty(page.Value.Rows[i]["Url"].ToString()))
                    {
                        System.DateTime createDate = System.Convert.ToDateTime(page.Value.Rows[i]["CreateDate"]);
                        // Date and time parts are appended without zero padding. A creation time
                        // of 9:05:03 gives the segment 3_953_ followed by the ID, and month 7, day
                        // 4 gives 7-4.
                        page.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Year + "/" + createDate.Month + "-" + createDate.Day + "/3_" + createDate.Hour + createDate.Minute + createDate.Second + "_" + page.Value.Rows[i]["ID"] + ".shtml";
                        page.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Year + "/" + createDate.Month + "-" + createDate.Day + "/3_" + createDate.Hour + createDate.Minute + createDate.Second + "_" + page.Value.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        string url = page.Value.Rows[i]["Url"].ToString();
                        // A stored value such as {$site7}/a.shtml splits into "7" and "/a.shtml",
                        // and the base URL of site 7 replaces the placeholder. A value that does
                        // not split into exactly two pieces stays as stored, while a non-numeric
                        // first piece makes int.Parse throw.
                        values = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length == 2)
                        {
                            page.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(values[0])) + values[1];
                        }

                        // WapUrl is resolved the same way, using the WAP base URL, and
                        // independently of whether Url matched.
                        string wapUrl = page.Value.Rows[i]["WapUrl"].ToString();
                        values = wapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length == 2)
                        {
                            page.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(values[0])) + values[1];
                        }
                    }

                    // ImageUrl is resolved for every row, whichever Url branch ran.
                    fileUrl = page.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        // The value is expected in the form {$file3-12}/a.jpg, which splits into
                        // "3-12" and "/a.jpg", then into "3" and "12", giving _server.GetUrl(3,
                        // 12) + "/a.jpg". A non-empty value in any other form makes the indexing
                        // or int.Parse throw.
                        fileUrls = fileUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = fileUrls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        page.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + fileUrls[1];
                    }
                }
            }
            // The rewritten values live only in the returned rows, and this method issues no
            // update.
            return page;
        }

        /// <summary>
        /// 分页获取其它数据
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // Only the keyword and both dates are checked here. When all three are unset, the call
            // falls through to the plain overload and no search or date filter is added.
            // null means "no bound", so a caller can never filter on that exact date.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }

            // From here on, the setup repeats the plain overload: Load, the default order, the
            // connection and the base flag clause.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-keyword mode. Pieces left empty by doubled or trailing
                // commas are dropped, and each remaining term is tried against Title, Author, Tags
                // and Content, all joined by or inside one parenthesised group.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // A keyword made only of commas, such as ",,", leaves no terms, and then no
                    // search group is appended at all.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only the first Title term opens the group without a leading or. For
                            // "a,b" the shape is (Title like %a% or Title like %b% or Author like
                            // %a% … or Content like %b%), with literal rendering left to
                            // FieldValue.String.
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        // All terms share one or group, so a row matches when any term appears in
                        // any of the four columns.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // Only for Content are < and > replaced by &lt; and &gt; before matching.
                        // A term with angle brackets is therefore compared against their entity
                        // form in Content, while the other columns see the raw characters.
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

            // The between range is inclusive at both ends, matching the >= and <= used by the
            // one-sided branches.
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
            // The count is taken after every condition has been appended, so the total reflects
            // the keyword and date filters as well.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int sum = conn.SelectInt(sql);

            // The column list and paging inputs match the plain overload, and only the where
            // clause differs.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, sum, "ID");
            DataPaging page = conn.SelectPaging(sql, sum, pageNo, pageSize);
            if (page != null)
            {
                string fileUrl = null;
                string[] fileUrls = null;
                string[] fileIDs = null;
                string[] values = null;
                for (int i = 0; i < page.Value.Rows.Count; i++)
                {
                    // The row rewriting repeats the plain overload step for step. Any change to
                    // the URL or image formats has to be made in all three overloads to keep their
                    // output alike.
                    if (string.IsNullOrEmpty(page.Value.Rows[i]["Url"].ToString()))
                    {
                        System.DateTime createDate = System.Convert.ToDateTime(page.Value.Rows[i]["CreateDate"]);
                        page.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Year + "/" + createDate.Month + "-" + createDate.Day + "/3_" + createDate.Hour + createDate.Minute + createDate.Second + "_" + page.Value.Rows[i]["ID"] + ".shtml";
                        page.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Year + "/" + createDate.Month + "-" + createDate.Day + "/3_" + createDate.Hour + createDate.Minute + createDate.Second + "_" + page.Value.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        string url = page.Value.Rows[i]["Url"].ToString();
                        values = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length == 2)
                        {
                            page.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(values[0])) + values[1];
                        }

                        string wapUrl = page.Value.Rows[i]["WapUrl"].ToString();
                        values = wapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length == 2)
                        {
                            page.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(values[0])) + values[1];
                        }
                    }

                    fileUrl = page.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        fileUrls = fileUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = fileUrls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        page.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + fileUrls[1];
                    }
                }
            }
            return page;
        }

        /// <summary>
        /// 分页获取其它数据
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Setup order matches the other overloads: Load first, then the default order, then
            // the connection.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // This is the plain overload's clause plus an IsPublished equality. Passing false
            // therefore returns only unpublished rows rather than ignoring the flag.
            string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            // As in the other overloads, this count feeds both paging calls below.
            int sum = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, sum, "ID");
            DataPaging page = conn.SelectPaging(sql, sum, pageNo, pageSize);
            if (page != null)
            {
                string fileUrl = null;
                string[] fileUrls = null;
                string[] fileIDs = null;
                string[] values = null;
                for (int i = 0; i < page.Value.Rows.Count; i++)
                {
                    // URL generation, placeholder resolution and image resolution follow the same
                    // rules and examples as the first overload.
                    if (string.IsNullOrEmpty(page.Value.Rows[i]["Url"].ToString()))
                    {
                        System.DateTime createDate = System.Convert.ToDateTime(page.Value.Rows[i]["CreateDate"]);
                        page.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Year + "/" + createDate.Month + "-" + createDate.Day + "/3_" + createDate.Hour + createDate.Minute + createDate.Second + "_" + page.Value.Rows[i]["ID"] + ".shtml";
                        page.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Year + "/" + createDate.Month + "-" + createDate.Day + "/3_" + createDate.Hour + createDate.Minute + createDate.Second + "_" + page.Value.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        string url = page.Value.Rows[i]["Url"].ToString();
                        values = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length == 2)
                        {
                            page.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(values[0])) + values[1];
                        }

                        string wapUrl = page.Value.Rows[i]["WapUrl"].ToString();
                        values = wapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length == 2)
                        {
                            page.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(values[0])) + values[1];
                        }
                    }

                    fileUrl = page.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        fileUrls = fileUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = fileUrls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        page.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + fileUrls[1];
                    }
                }
            }
            // Returns the same page object whose rows were rewritten above, or null when
            // SelectPaging gave null.
            return page;
        }
        #endregion
    }
}
