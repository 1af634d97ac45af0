/*
 * Reads one page of media quote records for a site through four GetMediaPaging overloads, which
 * differ only in the filters they add. Each builds a where clause over the per-site table named
 * Quote plus the site ID. That clause always requires IsMedia true and matches the given deleted,
 * checked and passed flags, and some overloads add published state, channel, keyword or
 * creation-date terms. Matching rows are counted first, and that count is fed into SelectPaging to
 * fetch the requested page with a fixed column list. Before returning, the ImageUrl, Url and
 * WapUrl placeholders in each row are rewritten in place using _server and _site.
 */
using System;
using LordaTor.DBUtility;
using LordaTor.CMS;
using LordaTor.CMS.DAL;
using LordaTor.FileServer;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
    {
        #region 读取分页列表
        /// <summary>
        /// 读取分页列表
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否审核通过</param>
        /// <param name="order">排序SQL</param>
        /// <param name="pageSize">每页多少</param>
        /// <param name="pageNo">第几页</param>
        /// <returns>DataPaging</returns>
        public DataPaging GetMediaPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Load runs for the site before the connection is taken and before _server or _site is
            // used further down; every overload keeps this order.
            Load(siteID);
            // A null or empty order falls back to ascending TopNumber, then newest CreateDate,
            // then highest ID. A non-empty order is placed into the SQL as given.
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            // conn.Type is passed to every FieldValue and SqlString call below, so booleans,
            // strings, dates and the paging syntax are rendered for the database behind this
            // site's connection.
            Connection conn = GetConnection(siteID);
            //
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                            + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                            + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                            + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            //
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count runs with exactly the same sqlWhere as the page query, so recordCount
            // describes the filtered set. It must exist before the page query because both
            // SelectPaging calls take it. For siteID 5, both queries target table Quote5.
            int recordCount = conn.SelectInt(sql);
            //
            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            // The page SQL selects 26 named columns, including the three link columns rewritten
            // below. conn.SelectPaging wraps the result with recordCount, pageNo and pageSize. Its
            // Value is then read as a table whose rows are indexed by column name.
            DataPaging paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 格式化内容
            // When SelectPaging yields null, the link rewrite is skipped and that null is returned
            // unchanged.
            if (paging != null && paging != null)
            {
                // The working variables are declared once outside the loop and overwritten for
                // each row, so no value carries meaning from one row to the next.
                string mediaUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] urlArray = null;
                // Rows are changed in place, so the DataPaging returned is the same object
                // SelectPaging built, with only ImageUrl, Url and WapUrl replaced.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    //完整文件地址
                    mediaUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    // A DBNull ImageUrl gives an empty string from ToString, so rows without a
                    // file are left untouched. Any other value is parsed as a file placeholder.
                    if (!string.IsNullOrEmpty(mediaUrl))
                    {
                        // Example: "{$file1-2}/up/a.mp4" splits on "{$file" and "}" into ["1-2",
                        // "/up/a.mp4"], with empty pieces dropped. If the path itself holds
                        // another "}", only the text up to it is kept: "{$file1-2}/a}b" gives
                        // ["1-2", "/a", "b"].
                        fileParts = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The token "1-2" splits on dashes into ["1", "2"]. Fewer than two
                        // numbers, or nothing after the closing brace, makes the indexing below
                        // throw IndexOutOfRangeException. A non-numeric part makes int.Parse throw
                        // FormatException, and the whole call fails.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // Continuing the example, the cell becomes _server.GetUrl(1, 2) +
                        // "/up/a.mp4". The two parsed numbers are passed in the order they appear
                        // in the token.
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    //主站地址
                    urlArray = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a value that splits into exactly two pieces is rewritten.
                    // "{$site3}/news/1.html" gives ["3", "/news/1.html"]. A plain path without the
                    // token, or "{$site3}" with nothing after it, gives one piece and stays as
                    // stored.
                    if (urlArray.Length == 2)
                    {
                        // The first piece must be numeric. A stored value such as "a}b", which has
                        // a brace but no site token, also splits into two pieces, and int.Parse
                        // then throws FormatException.
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                    //手机地址
                    urlArray = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // WapUrl uses the same two-piece rule and token as Url, but its prefix comes
                    // from _site.GetWapUrl instead of GetUrl.
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                }
            }
            #endregion
            // The caller gets whatever SelectPaging produced, either null or a page whose link
            // columns are already resolved.
            return paging;
        }
        #endregion

        #region 读取分页列表（关键词）
        /// <summary>
        /// 读取分页列表（关键词）
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否审核通过</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">录入时间起</param>
        /// <param name="maxCreateDate">录入时间止</param>
        /// <param name="order">排序SQL</param>
        /// <param name="pageSize">每页多少</param>
        /// <param name="pageNo">第几页</param>
        /// <returns>DataPaging</returns>
        public DataPaging GetMediaPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // The shortcut forwards the same flags, order and page values to the overload without
            // keyword or date parameters. That overload's where clause holds only the four flag
            // terms.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) return GetMediaPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            // From here the steps match the plain overload. Only the keyword and date terms
            // appended to sqlWhere differ.
            Load(siteID);
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            Connection conn = GetConnection(siteID);
            //
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                        + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                        + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                        + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // Keyword terms are ANDed onto the flag filter as one parenthesised OR group. A row
            // must meet all flags and contain at least one keyword in at least one of Title,
            // Author, Tags or Summary.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma anywhere switches to multi-keyword mode. A keyword without commas goes
                // to the else branch as a single search term.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so "a,,b" gives ["a", "b"]. A keyword made only of
                    // commas gives an empty array, and then no keyword term is added at all.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // The group opens here and closes only after all four loops. Its first
                        // term must therefore have no leading "or", and every later term must have
                        // one.
                        sqlWhere += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only the very first Title term lacks the " or " prefix. All later
                            // Title terms and every Author, Tags and Summary term start with it.
                            if (i == 0)
                            {
                                // Each keyword passes through FieldValue.Format, is wrapped in %
                                // wildcards, and is then rendered by FieldValue.String, so it
                                // matches as a substring anywhere in the column.
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        // Example: "a,b" yields, in order, Title a, Title b, Author a, Author b,
                        // Tags a, Tags b, Summary a, Summary b. That is eight terms joined by or,
                        // inside one pair of parentheses.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        sqlWhere += ")";
                    }
                }
                else
                {
                    // A single keyword builds the same four-column OR group with one term per
                    // column. It is formatted and wrapped exactly as in the comma case.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + ")";
                }
            }
            // With both dates set, the filter is CreateDate between the two values. SQL BETWEEN
            // includes both ends, so a max given as midnight excludes later times on that day.
            if (minCreateDate != null && maxCreateDate != null)
            {
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            //
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count uses the full where clause, including the keyword and date terms, so
            // recordCount and the page count reflect the search rather than all media rows.
            int recordCount = conn.SelectInt(sql);
            //
            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            // The same 26-column list and order are used as in the other overloads, so callers can
            // read rows from any overload the same way.
            DataPaging paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 格式化内容
            // Rewriting follows the same rules as the first overload. Placeholder parsing can
            // throw here too for a malformed ImageUrl or a non-numeric site token.
            if (paging != null)
            {
                string mediaUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] urlArray = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    //完整文件地址
                    mediaUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(mediaUrl))
                    {
                        fileParts = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    //主站地址
                    urlArray = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                    //手机地址
                    urlArray = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                }
            }
            #endregion
            return paging;
        }
        #endregion

        #region 读取分页列表
        /// <summary>
        /// 读取分页列表
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="isReadChildSite">是否读取子站点记录</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否审核通过</param>
        /// <param name="isPublished">是否已经生成了HTML文件</param>
        /// <param name="order">排序SQL</param>
        /// <param name="pageSize">每页多少</param>
        /// <param name="pageNo">第几页</param>
        /// <returns>DataPaging</returns>
        public DataPaging GetMediaPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // As in the first overload, Load precedes GetConnection and any use of _server or
            // _site.
            Load(siteID);
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            Connection conn = GetConnection(siteID);
            //
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                            + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                            + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                            + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                            + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            //
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // Here the filter also has an IsPublished term, so only rows whose published flag
            // equals isPublished are counted and paged. The count and the page query still share
            // one sqlWhere.
            int recordCount = conn.SelectInt(sql);
            //
            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            // recordCount, pageNo and pageSize go to SelectPaging in that order, matching the
            // other overloads.
            DataPaging paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 格式化内容
            // A null result skips the rewrite loop and is returned as is.
            if (paging != null)
            {
                string mediaUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] urlArray = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    //完整文件地址
                    mediaUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(mediaUrl))
                    {
                        fileParts = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    //主站地址
                    urlArray = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                    //手机地址
                    urlArray = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                }
            }
            #endregion
            // The page is returned with its link columns resolved, or null if SelectPaging gave
            // null.
            return paging;
        }
        #endregion

        #region 读取分页列表（关键词）
        /// <summary>
        /// 读取分页列表（关键词）
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="isReadChildSite">是否读取子站点记录</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否审核通过</param>
        /// <param name="isPublished">是否已经生成了HTML文件</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">录入时间起</param>
        /// <param name="maxCreateDate">录入时间止</param>
        /// <param name="order">排序SQL</param>
        /// <param name="pageSize">每页多少</param>
        /// <param name="pageNo">第几页</param>
        /// <returns>DataPaging</returns>
        public DataPaging GetMediaPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // The shortcut forwards isReadChildSite and isPublished along with the other flags,
            // order and page values to the overload that has no keyword or date parameters.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) return GetMediaPaging(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            Load(siteID);
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            // The where clause below combines the five flag terms of the previous overload with
            // the keyword and date terms of the second.
            Connection conn = GetConnection(siteID);
            //
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                        + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                        + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                        + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                        + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // As in the second overload, a comma switches to multi-keyword mode, and each
                // piece is tried against Title, Author, Tags and Summary.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        sqlWhere += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // This closes the OR group opened before the Title loop. Removing or
                        // moving it would leave unbalanced parentheses in both queries.
                        sqlWhere += ")";
                    }
                }
                else
                {
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                           + ")";
                }
            }
            if (minCreateDate != null && maxCreateDate != null)
            {
                // Both dates go through FieldValue.DateTime for this connection's type, and the
                // BETWEEN range includes both ends.
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            //
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count includes the IsPublished, keyword and date terms, so it matches the rows
            // the page query can return.
            int recordCount = conn.SelectInt(sql);
            //
            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            DataPaging paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 格式化内容
            if (paging != null)
            {
                string mediaUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] urlArray = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    //完整文件地址
                    mediaUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(mediaUrl))
                    {
                        // File placeholders parse as before: "{$file1-2}/up/a.mp4" becomes
                        // _server.GetUrl(1, 2) + "/up/a.mp4".
                        fileParts = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    //主站地址
                    urlArray = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                    //手机地址
                    urlArray = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // WapUrl gets its prefix from _site.GetWapUrl and is rewritten only on an
                    // exact two-piece split.
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                }
            }
            #endregion
            return paging;
        }
        #endregion

        #region 读取分页列表
        /// <summary>
        /// 读取分页列表
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelID">频道ID</param>
        /// <param name="isReadChildChannel">是否读取子频道记录</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否审核通过</param>
        /// <param name="order">排序SQL</param>
        /// <param name="pageSize">每页多少</param>
        /// <param name="pageNo">第几页</param>
        /// <returns>DataPaging</returns>
        public DataPaging GetMediaPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // This overload has no keyword or date terms. It narrows by channel in addition to the
            // four flag terms.
            Load(siteID);
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            Connection conn = GetConnection(siteID);
            //
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                            + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(conn.Type, channelID))
                            + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                            + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                            + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            //
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The counted sqlWhere holds a channel term. With isReadChildChannel it is ChannelID
            // in(...) over the IDs from _channel.GetChildIDs(siteID, channelID), rendered by
            // FieldValue.Ints. Otherwise it is ChannelID equal to channelID alone.
            int recordCount = conn.SelectInt(sql);
            //
            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            // The channel term is also part of the page query, so paging stays consistent with the
            // channel-filtered count.
            DataPaging paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 格式化内容
            // Rows are rewritten in place under the same rules as the other overloads.
            if (paging != null)
            {
                string mediaUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] urlArray = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    //完整文件地址
                    mediaUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(mediaUrl))
                    {
                        fileParts = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    //主站地址
                    urlArray = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                    //手机地址
                    urlArray = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlArray.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlArray[0])) + urlArray[1];
                    }
                }
            }
            #endregion
            // Callers get the same row shape as from every other overload, with resolved ImageUrl,
            // Url and WapUrl values.
            return paging;
        }
        #endregion
    }
}
