/*
 * Builds paged lists of image and media rows from a per-site table named "Quote" plus the site ID,
 * so site 3 reads Quote3. Each querying method calls Load(siteID), checks the requested sort with
 * IsSortExpression or falls back to a fixed TopNumber, CreateDate and ID order, and then builds a
 * where clause from status flags plus, in the longer overloads, comma-separated keywords and a
 * CreateDate range. That one where clause feeds a count query, and the count is then passed to the
 * paging query and to the page fetch. Before a page is returned, "{$siteN}" prefixes in Url and
 * WapUrl are expanded through _site, and a non-empty ImageUrl "{$fileA-B}" prefix is expanded
 * through _server. The two media overloads that take no site ID return null.
 */
using System;
namespace LordaTor.CMSQuote.DAL
{
    using LordaTor.CMS.DAL;
    using LordaTor.DBUtility;
    using LordaTor.FileServer.DAL;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 图片新闻管理类
    /// </summary>
    public partial class Quote
    {
        /// <summary>
        /// 取得图片新闻列表(管理)
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="channelIDs">频道标识组</param>
        /// <param name="isDeleted">已删除</param>
        /// <param name="isChecked">已审核</param>
        /// <param name="isPassed">已通过</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">添加日期下限</param>
        /// <param name="maxCreateDate">添加日期上限</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, 
            bool isDeleted, bool isChecked, bool isPassed, string keyword, 
            DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // When no keyword and neither date bound is given, the list comes from the shorter
            // overload that has no keyword or date parameters. null means "no bound",
            // so a caller cannot filter on that exact date. Note that this overload never filters
            // on IsPublished, in either branch.
            if ((string.IsNullOrEmpty(keyword) && (minCreateDate == null)) && (maxCreateDate == null))
            {
                return this.GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            // Load(siteID) comes before GetConnection and before the row loop that reads _site and
            // _server. Every querying method in this class keeps that order.
            Load(siteID);
            // IsNullOrEmpty is tested first because IsSortExpression splits the string and would
            // throw on null. Any order that fails the check is discarded whole, not trimmed. For
            // example, "Title asc,ID desc" is kept, but "Title asc;x" drops back to the default.
            if (string.IsNullOrEmpty(order) || !IsSortExpression(order))
            {
                // Rows with a lower TopNumber come first, then newer CreateDate values. ID desc
                // breaks ties between rows that share a CreateDate, so the order of rows is fixed
                // from one page to the next.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // connection.Type goes into every FieldValue and SqlString call below, so each literal
            // and each statement is built for the database behind this site's connection.
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // Every term is joined with "and", so a row must be an image, sit in one of the given
            // channels and match all three flags exactly. Passing false for isDeleted, for
            // example, limits the list to rows whose IsDeleted is false.
            string strSqlWhere = "IsImage=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, true) + 
                " and ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(connection.Type, channelIDs) + 
                ") and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isDeleted) + 
                " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isChecked) + 
                " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isPassed);
            // A null or empty keyword adds no text term, and only the date terms below are
            // appended.
            if (!string.IsNullOrEmpty(keyword))
            {
                // Any comma switches to list mode, where each piece is searched on its own. Spaces
                // are not separators, so "red car" is searched as one phrase.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops empty pieces: "a,,b," gives ["a","b"], and ","
                    // alone gives an empty array. Pieces are not trimmed, so "a, b" searches for "
                    // b" with its leading space.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // When the input holds only commas the array is empty, no keyword clause is
                    // added, and the list is filtered by flags and dates alone.
                    if ((keywords != null) && (keywords.Length > 0))
                    {
                        // The opening parenthesis groups all the "or" terms into one condition.
                        // Without it, "and" would bind tighter than "or", and a text match could
                        // bring in rows that fail the flag and channel filters.
                        strSqlWhere = strSqlWhere + " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only the first Title term omits the leading " or ", so the text
                            // right after "(" is a valid condition.
                            if (i == 0)
                            {
                                // Each keyword passes through FieldValue.Format, is wrapped in %
                                // on both sides so LIKE matches it anywhere in the column, and is
                                // then made into a literal by FieldValue.String.
                                strSqlWhere = strSqlWhere + "Title like " + 
                                    LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                                    LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                strSqlWhere = strSqlWhere + " or Title like " + 
                                    LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                                    LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                        }
                        // The terms are grouped by column: every Title term, then every Author,
                        // Tags and Summary term. For "a,b" the group reads Title a or Title b or
                        // Author a or Author b, and so on through Summary, eight terms in all. A
                        // row matches if any of the four columns contains any keyword.
                        for (int j = 0; j < keywords.Length; j++)
                        {
                            strSqlWhere = strSqlWhere + " or Author like " + 
                                LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                                LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[j]) + "%");
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            strSqlWhere = strSqlWhere + " or Tags like " + 
                                LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                                LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[k]) + "%");
                        }
                        for (int m = 0; m < keywords.Length; m++)
                        {
                            strSqlWhere = strSqlWhere + " or Summary like " + 
                                LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                                LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[m]) + "%");
                        }
                        // This closes the group opened above. The parenthesis is added only when
                        // at least one keyword term was written.
                        strSqlWhere = strSqlWhere + ")";
                    }
                }
                else
                {
                    // A single keyword gives exactly four terms, one each for Title, Author, Tags
                    // and Summary, in the same format and the same parenthesised group as the list
                    // case.
                    strSqlWhere = strSqlWhere + " and (Title like " + 
                        LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + 
                        " or Author like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + 
                        " or Tags like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + 
                        " or Summary like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + ")";
                }
            }
            // SQL between includes both ends, so rows whose CreateDate equals either bound are
            // part of the result.
            if ((minCreateDate != null) && (maxCreateDate != null))
            {
                strSqlWhere = strSqlWhere + " and CreateDate between " + 
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, minCreateDate) + 
                    " and " + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strSqlWhere = strSqlWhere + " and CreateDate>=" + 
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strSqlWhere = strSqlWhere + " and CreateDate<=" + 
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            // The count uses the same strSqlWhere as the page query, so the total matches the rows
            // that paging walks through. The table name comes from the site ID, so site 12 reads
            // Quote12.
            string sql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, 
                "Quote" + siteID, "count(ID)", strSqlWhere, "", "ID");

            // The count is run before the page query is built, because both SelectPaging calls
            // below take selectItemCount as an argument.
            int selectItemCount = connection.SelectInt(sql);
            // The loop below reads Url, WapUrl and ImageUrl by name, so those three must stay in
            // this column list. The order string is placed here only after IsSortExpression has
            // accepted it, or the default has replaced it.
            sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, "Quote" + 
                siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", 
                strSqlWhere, order, false, pageSize, pageNo, selectItemCount, "ID");
            
            // This call takes pageNo before pageSize, while SqlString.SelectPaging above takes
            // pageSize before pageNo. Keep the two orders apart when editing.
            LordaTor.DataPaging paging = connection.SelectPaging(sql, selectItemCount, pageNo, pageSize);
            // A null result skips the rewrite and is returned as is.
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Rows are rewritten in place, so the caller receives the expanded addresses
                // rather than the stored placeholders.
                for (int n = 0; n < paging.Value.Rows.Count; n++)
                {
                    // Splitting on "{$site" and "}" with empty entries removed turns
                    // "{$site5}/news/1.html" into ["5","/news/1.html"], which becomes
                    // _site.GetUrl(5) + "/news/1.html".
                    siteParts = paging.Value.Rows[n]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Exactly two parts are required. A plain address gives one part and is left
                    // alone, and so is "{$site5}" with nothing after it, which also gives only
                    // ["5"].
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // WapUrl uses the same "{$siteN}" prefix but is resolved with _site.GetWapUrl
                    // instead of GetUrl.
                    siteParts = paging.Value.Rows[n]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // A database null becomes an empty string through ToString, so rows with no
                    // image skip the rewrite.
                    imageUrl = paging.Value.Rows[n]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // For "{$file3-7}/img/a.jpg" the split gives ["3-7","/img/a.jpg"].
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // "3-7" splits into ["3","7"], which becomes _server.GetUrl(3, 7) +
                        // "/img/a.jpg". Unlike Url, there is no length check here, so a non-empty
                        // value lacking that prefix or the text after "}" throws in int.Parse or
                        // at the index.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[n]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // The page is returned with the total count given to SelectPaging, not the number of
            // rows on this page.
            return paging;
        }

        /// <summary>
        /// 取得图片新闻列表(管理)
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="channelIDs">频道标识组</param>
        /// <param name="isDeleted">已删除</param>
        /// <param name="isChecked">已审核</param>
        /// <param name="isPassed">已通过</param>
        /// <param name="isPublished">已发布</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, bool isDeleted, 
            bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // This overload filters on all four status flags and adds no keyword or date terms.
            Load(siteID);
            // A missing or rejected sort falls back to the same default as the other list methods,
            // so a blank sort gives the same order everywhere.
            if (string.IsNullOrEmpty(order) || !IsSortExpression(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // Each site has its own connection, taken after Load(siteID) has run for that site.
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // This is the full image filter: IsImage true, a channel list and four exact flag
            // matches, with IsPublished included.
            string strSqlWhere = "IsImage=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, true) +
                " and ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(connection.Type, channelIDs) + 
                ") and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isDeleted) + 
                " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isChecked) + 
                " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isPassed) + 
                " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isPublished);
            // The count statement is built from the same where text that the page statement uses
            // below.
            string sql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, 
                "Quote" + siteID, "count(ID)", strSqlWhere, "", "ID");

            // The number of matching rows is read first, because the page statement and the page
            // fetch both take it.
            int selectItemCount = connection.SelectInt(sql);
            // The columns and paging arguments are the same as in the keyword overload, so both
            // overloads return rows of the same shape.
            sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, "Quote" +
                siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
                strSqlWhere, order, false, pageSize, pageNo, selectItemCount, "ID");

            // Here pageNo again comes before pageSize, the reverse of the builder call just above.
            LordaTor.DataPaging paging = connection.SelectPaging(sql, selectItemCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Each row's addresses are expanded in the same order as in the first overload:
                // Url, then WapUrl, then ImageUrl.
                for (int n = 0; n < paging.Value.Rows.Count; n++)
                {
                    // A value with no "{$site" prefix splits into one part and is kept as stored.
                    siteParts = paging.Value.Rows[n]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // The WapUrl site ID is parsed separately, so Url and WapUrl may point at
                    // different sites.
                    siteParts = paging.Value.Rows[n]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // An empty or null ImageUrl is left untouched.
                    imageUrl = paging.Value.Rows[n]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // The first part is the "A-B" pair of IDs, and the second is the path that
                        // is appended after the server address.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The first ID is passed as the first argument to _server.GetUrl and the
                        // second ID as the second.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[n]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return paging;
        }

        /// <summary>
        /// 取得图片新闻列表(管理)
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="channelIDs">频道标识组</param>
        /// <param name="isDeleted">已删除</param>
        /// <param name="isChecked">已审核</param>
        /// <param name="isPassed">已通过</param>
        /// <param name="isPublished">已发布</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">添加日期下限</param>
        /// <param name="maxCreateDate">添加日期上限</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if ((string.IsNullOrEmpty(keyword) && (minCreateDate == null)) && (maxCreateDate == null))
            {
                return this.GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            // Load must run for this site before the connection is taken and before the URL
            // lookups in the loop.
            Load(siteID);
            // The sort is validated or replaced before it reaches the page statement.
            if (string.IsNullOrEmpty(order) || !IsSortExpression(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // This starts from the same flag filter as the overload without keywords, IsPublished
            // included. Keyword and date terms are then appended with "and".
            string strSqlWhere = "IsImage=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, true) + 
                " and ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(connection.Type, channelIDs) + 
                ") and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isDeleted) + 
                " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isChecked) + 
                " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isPassed) + 
                " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma means the text holds several keywords, each searched on its own.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so leading, trailing or doubled commas add no
                    // terms.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // If nothing is left after the split, no parenthesised group is opened and the
                    // text filter is skipped.
                    if ((keywords != null) && (keywords.Length > 0))
                    {
                        // The group keeps every "or" term inside one condition that is joined by
                        // "and" to the flags.
                        strSqlWhere = strSqlWhere + " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                // The first term has no "or" before it. Each later term adds one.
                                strSqlWhere = strSqlWhere + "Title like " + 
                                    LordaTor.DBUtility.FieldValue.String(connection.Type, "%" +
                                    LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                strSqlWhere = strSqlWhere + " or Title like " + 
                                    LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                                    LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                        }
                        // Author, Tags and Summary terms follow every Title term, so each keyword
                        // is tested against all four columns.
                        for (int j = 0; j < keywords.Length; j++)
                        {
                            strSqlWhere = strSqlWhere + " or Author like " + 
                                LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                                LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[j]) + "%");
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            strSqlWhere = strSqlWhere + " or Tags like " + 
                                LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                                LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[k]) + "%");
                        }
                        for (int m = 0; m < keywords.Length; m++)
                        {
                            strSqlWhere = strSqlWhere + " or Summary like " + 
                                LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                                LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[m]) + "%");
                        }
                        // The closing parenthesis matches the one opened before the Title loop.
                        strSqlWhere = strSqlWhere + ")";
                    }
                }
                else
                {
                    // One keyword produces the four-column group directly, with no loop.
                    strSqlWhere = strSqlWhere + " and (Title like " + 
                        LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + 
                        LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + 
                        LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Summary like " + 
                        LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + 
                        LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + ")";
                }
            }
            // Dates are inclusive at both ends. null on either side means that side
            // is unbounded.
            if ((minCreateDate != null) && (maxCreateDate != null))
            {
                strSqlWhere = strSqlWhere + " and CreateDate between " + 
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, minCreateDate) + " and " + 
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strSqlWhere = strSqlWhere + " and CreateDate>=" + 
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strSqlWhere = strSqlWhere + " and CreateDate<=" +
                    LordaTor.DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            // The count and the page statement read the same site table with the same where text.
            string sql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, "Quote" +
                siteID, "count(ID)", strSqlWhere, "", "ID");

            int selectItemCount = connection.SelectInt(sql);
            // The column list is split into concatenated pieces here but is the same list the
            // other image queries use, and the loop below depends on its Url, WapUrl and ImageUrl
            // columns.
            sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, "Quote" + siteID, 
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate," +
                "Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished," +
                "NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", 
                strSqlWhere, order, false, pageSize, pageNo, selectItemCount, "ID");

            // The SelectPaging result carries both the page rows and the total count from above.
            LordaTor.DataPaging paging = connection.SelectPaging(sql, selectItemCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Placeholder expansion for this page runs the same way as in the two image
                // overloads above.
                for (int n = 0; n < paging.Value.Rows.Count; n++)
                {
                    // For example, "{$site2}/a.html" splits into ["2","/a.html"] and becomes
                    // _site.GetUrl(2) + "/a.html".
                    siteParts = paging.Value.Rows[n]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // WapUrl follows the same rule through _site.GetWapUrl.
                    siteParts = paging.Value.Rows[n]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    imageUrl = paging.Value.Rows[n]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // A non-empty ImageUrl must start with "{$fileA-B}" and have text after
                        // the "}", or the parsing below throws.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[n]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // This returns the page with the rows already rewritten, or null if SelectPaging
            // returned null.
            return paging;
        }

        /// <summary>
        /// 取得多媒体新闻列表(管理),暂时不实现
        /// </summary>
        /// <param name="isDeleted">已删除</param>
        /// <param name="isChecked">已审核</param>
        /// <param name="isPassed">已通过</param>
        /// <param name="isPublished">已发布</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetMediaPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // This always returns null, so callers must handle a null list.
            return null;
        }

        /// <summary>
        /// 取得多媒体新闻列表(管理),暂时不实现
        /// </summary>
        /// <param name="isDeleted">已删除</param>
        /// <param name="isChecked">已审核</param>
        /// <param name="isPassed">已通过</param>
        /// <param name="isPublished">已发布</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">添加日期下限</param>
        /// <param name="maxCreateDate">添加日期上限</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetMediaPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // Both branches end in null, because the overload this one calls also returns null.
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == null) && (maxCreateDate == null))
            {
                return this.GetMediaPaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            return null;
        }

        /// <summary>
        /// 取得多媒体新闻列表(管理)
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="isDeleted">已删除</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetMediaPaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            // Load runs first for this site, as in the image list methods.
            Load(siteID);
            // The sort check and its default are the same as in the image lists.
            if (string.IsNullOrEmpty(order) || !IsSortExpression(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // Only IsMedia and IsDeleted are filtered. No channel, IsChecked, IsPassed or
            // IsPublished terms are added, so media rows from every channel and in every review
            // state are listed.
            string strSqlWhere = "IsMedia=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isDeleted);
            // The count uses the same two-term where clause as the page query.
            string sql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, "Quote" + siteID, "count(ID)", strSqlWhere, "", "ID");
            // The count comes before the page statement, which needs it.
            int selectItemCount = connection.SelectInt(sql);
            // This uses the same column list as the image queries, so media rows come back in the
            // same shape.
            sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strSqlWhere, order, false, pageSize, pageNo, selectItemCount, "ID");
            // pageNo comes before pageSize in this call, unlike in the builder call above.
            LordaTor.DataPaging paging = connection.SelectPaging(sql, selectItemCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Unlike the image lists, this loop expands ImageUrl before Url and WapUrl. The
                // three columns are handled independently, so the order does not change the
                // result.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // ImageUrl holds the "{$fileA-B}rest" file placeholder. An empty
                    // value is left as is.
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // For "{$file1-4}/m/v.jpg" the split gives ["1","4"] after the second
                        // split, and the result is _server.GetUrl(1, 4) + "/m/v.jpg".
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    // Url is rewritten only when the split yields exactly two parts, a site ID and
                    // the rest.
                    siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // The WapUrl site ID goes to _site.GetWapUrl, which gives the mobile address.
                    siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            return paging;
        }
        /// <summary>
        /// 取得多媒体新闻列表(管理)
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="isDeleted">已删除</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">添加日期下限</param>
        /// <param name="maxCreateDate">添加日期上限</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageNo">页码</param>
        /// <returns>返回列表</returns>
        public DataPaging GetMediaPaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if ((string.IsNullOrEmpty(keyword) && (minCreateDate == null)) && (maxCreateDate == null))
            {
                return this.GetMediaPaging(siteID, isDeleted, order, pageSize, pageNo);
            }
            // Load runs before the connection is taken, as in the other overloads.
            Load(siteID);
            // The caller's sort is kept only when it is a list of column names, each with an
            // optional asc or desc.
            if (string.IsNullOrEmpty(order) || !IsSortExpression(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // The connection and its Type decide how each literal below is written.
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // The base filter here is only IsMedia true and a matching IsDeleted. The keyword
            // block that starts on this same line then appends its terms.
            string strSqlWhere = "IsMedia=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, isDeleted); if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to splitting the keyword into several terms.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are removed, so "x,,y" searches for x and y only.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if ((keywords != null) && (keywords.Length > 0))
                    {
                        // This opens a group so that the "or" terms do not escape the "and" of the
                        // media filter.
                        strSqlWhere = strSqlWhere + " and (";
                        // The Title terms come first, and only the first of them omits the leading
                        // " or ".
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                strSqlWhere = strSqlWhere + "Title like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                strSqlWhere = strSqlWhere + " or Title like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                        }
                        // Each keyword is tested against Author after Title.
                        for (int j = 0; j < keywords.Length; j++)
                        {
                            strSqlWhere = strSqlWhere + " or Author like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[j]) + "%");
                        }
                        // Tags are tested next, once for each keyword.
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            strSqlWhere = strSqlWhere + " or Tags like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[k]) + "%");
                        }
                        // Summary terms finish the group. Any one match among all the terms
                        // qualifies a row.
                        for (int m = 0; m < keywords.Length; m++)
                        {
                            strSqlWhere = strSqlWhere + " or Summary like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keywords[m]) + "%");
                        }
                        // The group is closed only when at least one keyword survived the split.
                        strSqlWhere = strSqlWhere + ")";
                    }
                }
                else
                {
                    // A keyword without commas gives one term for each of the four columns,
                    // grouped in parentheses.
                    strSqlWhere = strSqlWhere + " and (Title like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Summary like " + LordaTor.DBUtility.FieldValue.String(connection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + ")";
                }
            }
            // The date range is inclusive. null means unbounded on that side.
            if ((minCreateDate != null) && (maxCreateDate != null))
            {
                strSqlWhere = strSqlWhere + " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strSqlWhere = strSqlWhere + " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strSqlWhere = strSqlWhere + " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            // The count is taken with the full where clause, keyword and date terms included.
            string sql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, "Quote" + siteID, "count(ID)", strSqlWhere, "", "ID");
            // This is the total number of matches across all pages.
            int selectItemCount = connection.SelectInt(sql);
            // The page statement gets the validated order, the page size, the page number and the
            // total count.
            sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strSqlWhere, order, false, pageSize, pageNo, selectItemCount, "ID");
            // This is the page fetch, where pageNo comes before pageSize.
            LordaTor.DataPaging paging = connection.SelectPaging(sql, selectItemCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Each row on the page is rewritten in place before the page is returned.
                for (int n = 0; n < paging.Value.Rows.Count; n++)
                {
                    // Rewrites the file placeholder in ImageUrl first, then the site placeholders
                    // in Url and WapUrl.
                    imageUrl = paging.Value.Rows[n]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // The prefix must look like "{$fileA-B}" followed by a path, and the two
                        // IDs and the path are taken apart here.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // A missing second ID, as in "{$file3}/x", leaves one element, and
                        // indexing the second one throws.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[n]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    // A Url that does not split into exactly two parts is left as stored.
                    siteParts = paging.Value.Rows[n]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // The WapUrl site ID is parsed on its own and resolved with GetWapUrl.
                    siteParts = paging.Value.Rows[n]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[n]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            return paging;
        }

        /// <summary>
        /// 判断排序是否为"列名 [asc|desc]"组成的列表
        /// </summary>
        /// <param name="order">排序</param>
        /// <returns>是否有效</returns>
        private static bool IsSortExpression(string order)
        {
            // Every comma-separated item must pass. An empty item, as in a trailing comma such as
            // "ID,", fails the pattern and rejects the whole string.
            foreach (string item in order.Split(','))
            {
                // Each item must be a name that starts with a letter or underscore and contains
                // only letters, digits or underscores, optionally followed by whitespace and asc
                // or desc, with any case allowed. The names are not checked against the table's
                // columns.
                if (!Regex.IsMatch(item, @"^\s*[A-Za-z_][A-Za-z0-9_]*(\s+(asc|desc))?\s*$", RegexOptions.IgnoreCase))
                {
                    // A single failing item rejects the whole order, so the caller then uses its
                    // default.
                    return false;
                }
            }
            // Reaching here means every item matched. A string with no comma is checked as a
            // single item.
            return true;
        }
    }
}
