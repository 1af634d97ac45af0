/*
 * Returns one page of media articles (rows with IsMedia true) from the per-site table "Article"
 * plus the site ID. Rows are filtered by a channel list and the deleted, checked and passed flags,
 * and optionally by the published flag, a keyword and a creation-date range. Each query method
 * calls Load for the site and then opens a connection. It builds a WHERE string, runs a count(ID)
 * query, and uses that count to build and run the paging query. It then rewrites Url, WapUrl and
 * ImageUrl in the returned rows into full addresses through _site and _server. The keyword and
 * date overloads hand off to an overload without those arguments when no keyword and neither date
 * is given.
 */
using System;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// Article数据访问类
    /// </summary>
    public partial class Article
    {
        #region 查询记录集 GetMediaPaging GetOtherPaging

        #region GetMediaPaging
        /// <summary>
        /// 获得记录集
        /// </summary>
        /// <param name="isDeleted">是否删除: True-是;False-否</param>
        /// <param name="isChecked">是否审核: True-是;False-否</param>
        /// <param name="isPassed">是否已通过: True-是;False-否</param>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and neither date, the call goes to the eight-argument overload that
            // takes order directly and has no isPublished argument. A keyword of "," is not empty,
            // so it does not take this path, even though it later adds no keyword clause.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);

            // Load runs for the site before the connection is opened and before _site and _server
            // are used to rewrite URLs.
            Load(siteID);

            // A null or empty order falls back to the default sort: lower TopNumber first, then
            // newest CreateDate, with ID descending as the tie-breaker.
            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            // The connection's Type is passed to every FieldValue and SqlString call, so literals
            // and paging syntax follow that connection's database kind.
            LordaTor.DBUtility.Connection helper = GetConnection(siteID);
            // The base filter always requires IsMedia true and lists every channel ID inside one
            // in(...), so channelIDs is expected to hold at least one value. The flags are matched
            // exactly, so false means only rows with that flag unset.
            string where = "IsMedia=" + FieldValue.Bool(helper.Type, true) + " and ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(helper.Type, channelIDs) + ")" + " and IsDeleted=" + FieldValue.Bool(helper.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(helper.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(helper.Type, isPassed);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A keyword containing a comma is treated as a list of terms. Any other keyword is
                // used whole as a single term.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so "a,,b" gives the two terms "a" and "b". A
                    // keyword of only commas gives an empty array, and then no keyword clause is
                    // added at all.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // The first Title condition opens the parenthesis without "or", so every
                        // later condition can start with " or ". For terms a and b the group reads
                        // roughly (Title like %a% or Title like %b% or Author like %a% … or
                        // Content like %b%).
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                                where += "Title like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                            else
                                where += " or Title like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                        }
                        // Author, Tags and Content conditions for all terms follow inside the same
                        // parenthesis. A row matches if any term appears in any of the four
                        // columns.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                        }
                        // Content terms have < and > replaced with &lt; and &gt; before matching.
                        // A term typed with those characters is therefore compared in its encoded
                        // form, while Title, Author and Tags use the raw term.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword) + "%") + " or Author like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword) + "%") + " or Tags like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword) + "%") + " or Content like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Both bounds give a between clause, and SQL between includes both ends. A single
            // bound gives >= or <= only. With no bound, no date condition is added.
            if (minCreateDate != null && maxCreateDate != null)
                where += " and CreateDate between " + FieldValue.DateTime(helper.Type, minCreateDate) + " and " + FieldValue.DateTime(helper.Type, maxCreateDate);
            else if (minCreateDate != null)
                where += " and CreateDate>=" + FieldValue.DateTime(helper.Type, minCreateDate);
            else if (maxCreateDate != null)
                where += " and CreateDate<=" + FieldValue.DateTime(helper.Type, maxCreateDate);

            // The count uses the full WHERE clause, including the keyword and date parts. That
            // total is needed before the page query because SelectPaging takes the record count as
            // an argument.
            string sqlString = SqlString.SelectValue(helper.Type, "Article" + siteID, "count(ID)", where, "", "ID");

            int records = helper.SelectInt(sqlString);

            // Only the listed columns are read, and Content is not among them, even though it can
            // be searched. The page number, page size and total count are all passed in, and ID is
            // given as the key column.
            sqlString = SqlString.SelectPaging(helper.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, records, "ID");

            // The same count and page values go to SelectPaging so the DataPaging result carries
            // the total along with the page rows.
            DataPaging paging = helper.SelectPaging(sqlString, records, pageNo, pageSize);

            // URL rewriting only happens when a page was returned. A null paging is passed back
            // unchanged.
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                DateTime date;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // Rows with an empty Url get both Url and WapUrl built from the creation time
                    // and ID. Any stored WapUrl is replaced in this case.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        date = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        // The path is the site URL followed by year, then "/", month, "-", day,
                        // then "/3_", hour, minute, second, "_", ID and ".shtml". The numbers are
                        // joined with no zero padding. For example, hour 9, minute 7 and second 2
                        // become "972".
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + date.Value.Year + "/" + date.Value.Month + "-" + date.Value.Day + "/3_" + date.Value.Hour + date.Value.Minute + date.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + date.Value.Year + "/" + date.Value.Month + "-" + date.Value.Day + "/3_" + date.Value.Hour + date.Value.Minute + date.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored Url such as "{$site2}/a/b.shtml" splits on "{$site" and "}"
                        // into "2" and "/a/b.shtml". The result is then _site.GetUrl(2) followed
                        // by "/a/b.shtml".
                        siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only an exact two-part split is rewritten. A Url without the
                        // placeholder, or one with an extra "}" in the path, is left as stored.
                        if (siteParts.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        // WapUrl is parsed in the same way, but each part is checked on its own.
                        // So one of the two addresses can be rewritten while the other is not.
                        siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    // An empty ImageUrl is left empty. A non-empty one is expected in the form
                    // "{$file<site>-<server>}<path>".
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // For "{$file3-7}/img/a.jpg", fileParts becomes "3-7" and "/img/a.jpg".
                        // Unlike Url, there is no length check, so a non-empty value without this
                        // form fails with an index or parse exception.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The first number goes to _server.GetUrl as its first argument and the
                        // second as its second. For the example this gives _server.GetUrl(3, 7)
                        // followed by "/img/a.jpg".
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return paging;
        }

        /// <summary>
        /// 获得记录集
        /// </summary>
        /// <param name="isDeleted">是否删除: True-是;False-否</param>
        /// <param name="isChecked">是否审核: True-是;False-否</param>
        /// <param name="isPassed">是否已通过: True-是;False-否</param>
        /// <param name="isPublished">是否已发布: True-是;False-否</param>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // This overload has no keyword or date filter. The keyword overload that takes
            // isPublished falls back to it.
            Load(siteID);

            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            LordaTor.DBUtility.Connection helper = GetConnection(siteID);
            // The WHERE clause matches the keyword overloads' base filter, plus an exact match on
            // IsPublished.
            string where = "IsMedia=" + FieldValue.Bool(helper.Type, true) + " and ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(helper.Type, channelIDs) + ")" + " and IsDeleted=" + FieldValue.Bool(helper.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(helper.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(helper.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(helper.Type, isPublished);
            // The count query runs before the page query so the paging SQL and the DataPaging
            // result both get the total number of matching rows.
            string sqlString = SqlString.SelectValue(helper.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int records = helper.SelectInt(sqlString);
            sqlString = SqlString.SelectPaging(helper.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, records, "ID");
            DataPaging paging = helper.SelectPaging(sqlString, records, pageNo, pageSize);
            // The rewriting below repeats the keyword overload's rules. An empty Url is built from
            // CreateDate and ID, a "{$siteN}" Url or WapUrl is expanded only on an exact two-part
            // split, and ImageUrl must follow the "{$fileS-V}" form.
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                DateTime date;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        date = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + date.Value.Year + "/" + date.Value.Month + "-" + date.Value.Day + "/3_" + date.Value.Hour + date.Value.Minute + date.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + date.Value.Year + "/" + date.Value.Month + "-" + date.Value.Day + "/3_" + date.Value.Hour + date.Value.Minute + date.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return paging;
        }

        /// <summary>
        /// 获得记录集
        /// </summary>
        /// <param name="isDeleted">是否删除: True-是;False-否</param>
        /// <param name="isChecked">是否审核: True-是;False-否</param>
        /// <param name="isPassed">是否已通过: True-是;False-否</param>
        /// <param name="isPublished">是否已发布: True-是;False-否</param>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // If no keyword and no dates are given, the call is passed to the isPublished overload
            // above, so the result matches a direct call to it.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);

            Load(siteID);

            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            LordaTor.DBUtility.Connection helper = GetConnection(siteID);
            // This base filter is the same as the one in the first keyword overload, with an added
            // exact match on IsPublished.
            string where = "IsMedia=" + FieldValue.Bool(helper.Type, true) + " and ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(helper.Type, channelIDs) + ")" + " and IsDeleted=" + FieldValue.Bool(helper.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(helper.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(helper.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(helper.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma means a list of terms, as in the first overload. A term with surrounding
                // spaces keeps them, because the pieces are not trimmed.
                if (keyword.IndexOf(',') > -1)
                {
                    // Pieces are split on commas and empty ones are removed. If every piece is
                    // empty, the "and (" group is never opened.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // Title conditions come first so the first one can open the group without
                        // a leading "or". Author, Tags and Content conditions then follow for
                        // every term.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                                where += "Title like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                            else
                                where += " or Title like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i]) + "%");
                        }
                        // Only Content terms are encoded with &lt; and &gt;.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword) + "%") + " or Author like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword) + "%") + " or Tags like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword) + "%") + " or Content like " + FieldValue.String(helper.Type, "%" + FieldValue.Format(helper.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // When both date bounds are given, between includes both of them. A single bound
            // becomes a one-sided comparison.
            if (minCreateDate != null && maxCreateDate != null)
                where += " and CreateDate between " + FieldValue.DateTime(helper.Type, minCreateDate) + " and " + FieldValue.DateTime(helper.Type, maxCreateDate);
            else if (minCreateDate != null)
                where += " and CreateDate>=" + FieldValue.DateTime(helper.Type, minCreateDate);
            else if (maxCreateDate != null)
                where += " and CreateDate<=" + FieldValue.DateTime(helper.Type, maxCreateDate);

            // The count runs against the same WHERE string used for the page, so the total and the
            // page rows always describe the same filter.
            string sqlString = SqlString.SelectValue(helper.Type, "Article" + siteID, "count(ID)", where, "", "ID");

            int records = helper.SelectInt(sqlString);

            sqlString = SqlString.SelectPaging(helper.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, records, "ID");

            // The total from the count is passed both into the paging SQL and into SelectPaging.
            DataPaging paging = helper.SelectPaging(sqlString, records, pageNo, pageSize);

            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                DateTime date;
                // Each row on the page is rewritten in place in paging.Value, so callers receive
                // expanded addresses rather than the stored placeholders.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        date = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + date.Value.Year + "/" + date.Value.Month + "-" + date.Value.Day + "/3_" + date.Value.Hour + date.Value.Minute + date.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + date.Value.Year + "/" + date.Value.Month + "-" + date.Value.Day + "/3_" + date.Value.Hour + date.Value.Minute + date.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored Url or WapUrl whose split does not give exactly two parts is
                        // returned as stored.
                        siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // ImageUrl must split into a "site-server" pair and a path. A missing part
                        // makes the indexing or int.Parse below throw.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return paging;
        }
        #endregion

        #region GetOtherPaging

        /// <summary>
        /// 获得记录集
        /// </summary>
        /// <param name="isDeleted">是否删除: True-是;False-否</param>
        /// <param name="isChecked">是否审核: True-是;False-否</param>
        /// <param name="isPassed">是否已通过: True-是;False-否</param>
        public DataPaging GetOtherPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            return null;
        }

        /// <summary>
        /// 获得记录集
        /// </summary>
        /// <param name="isDeleted">是否删除: True-是;False-否</param>
        /// <param name="isChecked">是否审核: True-是;False-否</param>
        /// <param name="isPassed">是否已通过: True-是;False-否</param>
        public DataPaging GetOtherPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and no dates, the call goes to the seven-argument GetOtherPaging
            // overload with the same flags, order, page size and page number.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetOtherPaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);

            return null;
        }

        #endregion

        #endregion
    }
}
