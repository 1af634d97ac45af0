/*
 * Builds paged lists of media entries from a per-site Quote table through five GetMediaPaging
 * overloads. The overloads differ in how channels are chosen (one channel, optionally with its
 * children from _channel.GetChildIDs, or an explicit ID array) and in whether keyword,
 * creation-date and publish-state filters apply. Each overload calls Load(siteID) and takes the
 * site's Connection, then builds a WHERE clause whose literals FieldValue renders for that
 * connection's database type. It runs a count query and passes that count into the paging query.
 * It then rewrites ImageUrl, Url and WapUrl in each returned row, turning stored file-server and
 * site tokens into addresses from _server and _site.
 */
using System;

using LordaTor.DBUtility;

using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
    {
        #region 获取新闻分页列表

        /// <summary>
        /// Pages media entries of one channel (with isReadChildChannel, of its child channels too),
        /// optionally narrowed by comma-separated keywords and a creation-date range. The publish
        /// state is not part of this filter.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            // Load(siteID) is called before any connection is taken or any clause is built for the
            // site.
            Load(siteID);

            // A null or empty order falls back to TopNumber ascending, so smaller TopNumber values
            // list first. Ties go to the newer CreateDate, then the higher ID, which keeps page
            // boundaries stable when rows share both TopNumber and CreateDate.
            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            // conn.Type is passed to every FieldValue and SqlString call below, so the same clause
            // text is rendered for whichever database backs this site.
            Connection conn = GetConnection(siteID);

            // Only media entries are listed. The channel (with isReadChildChannel, any channel from
            // _channel.GetChildIDs) and the deleted, checked and passed flags must all match
            // exactly, and each value is rendered by FieldValue for the connection's database type.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(conn.Type, channelID)) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            // Keyword text containing a comma is treated as a list of terms; otherwise the whole
            // string, spaces included, is one search term.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {//多关键字
                    // RemoveEmptyEntries drops blanks, so "video,,clip," gives ["video", "clip"].
                    // A string of only commas gives an empty array, and the guard below then adds
                    // no keyword clause at all.
                    String[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // For ["a", "b"] the group reads: and (Title like %a% or Title like %b% or
                        // Author like %a% or Author like %b% or Tags like … or Summary like …).
                        // Every term is OR-ed, so a row matching any one term in any one of the
                        // four columns passes.
                        sqlWhere += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // The first Title term is written without a leading "or" because it
                            // directly follows the opening parenthesis.
                            if (i == 0)
                            {
                                // FieldValue.Format is applied to the term alone; the % wildcards
                                // are added outside it, and FieldValue.String then renders the
                                // whole pattern as a literal.
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        // The Author, Tags and Summary loops each prefix " or " because the Title
                        // loop has already placed at least one term inside the group.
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
                        // The closing parenthesis keeps the OR group as one operand of the
                        // surrounding AND chain, so the channel and state conditions still apply
                        // to every match.
                        sqlWhere += ")";
                    }
                }
                else
                {//单关键字
                    // Single-term form of the same search: the keyword is matched as a substring
                    // of Title, Author, Tags or Summary, and any one column matching is enough.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }

            if (minCreateDate != null && maxCreateDate != null)
            {
                // Under SQL between both ends are inclusive, so rows created exactly at
                // minCreateDate or at maxCreateDate are included.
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

            // The table name carries the site number, so site 5 is read from table Quote5. The
            // count uses the same sqlWhere as the page query, and must run first because its
            // result is passed into both SqlString.SelectPaging and conn.SelectPaging.
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            int recordCount = conn.SelectInt(sql);

            // The row rewrite below reads ImageUrl, Url and WapUrl by name, so these three must
            // stay in this column list, or the row indexers throw.
            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);

            // A null result is returned as is, with no row rewritten.
            if (dataPaging != null)
            {
                string mediaUrl = null;
                string[] urlArr = null;
                string[] serverArr = null;
                string[] siteArr = null;
                // Rows are rewritten in place, so callers receive resolved addresses rather than
                // stored tokens; nothing here writes the changed values back to the table.
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    // ToString turns a database null in the cell into an empty string, which the
                    // check below then skips.
                    mediaUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!String.IsNullOrEmpty(mediaUrl))
                    {
                        // ImageUrl holds a file-server token followed by a path. For
                        // "{$file3-7}/a.mp4", splitting on "{$file" and "}" gives ["3-7",
                        // "/a.mp4"]. Splitting "3-7" on '-' then gives the two integers passed to
                        // _server.GetUrl. Any non-empty value not in this shape throws here, or at
                        // int.Parse, and aborts the whole page.
                        urlArr = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        serverArr = urlArr[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(serverArr[0]), int.Parse(serverArr[1])) + urlArr[1];
                    }
                    // Url is rewritten only when splitting on "{$site" and "}" leaves exactly two
                    // pieces. For "{$site2}/news/1.html" that gives ["2", "/news/1.html"], and the
                    // result is _site.GetUrl(2) + "/news/1.html". A plain "/news/1.html" gives one
                    // piece and is kept as stored.
                    siteArr = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // "{$site2}" with nothing after it also gives one piece and stays unresolved.
                    // "{$siteX}/a" gives two pieces, so "X" reaches int.Parse and throws.
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                    // WapUrl follows the same two-piece rule but resolves the site number through
                    // _site.GetWapUrl instead of GetUrl.
                    siteArr = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                }
            }

            return dataPaging;
        }

        /// <summary>
        /// Pages media entries of one channel (with isReadChildChannel, of its child channels too),
        /// filtered only by the state flags, including the publish state. No keyword or date filter
        /// is applied.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Load(siteID);

            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // Unlike the keyword overload above, this clause also requires IsPublished to equal
            // isPublished, so passing false lists only unpublished entries.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(conn.Type, channelID)) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // With no text or date filter, the count covers only the channel and state conditions
            // built just above.
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            int recordCount = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);

            if (dataPaging != null)
            {
                string mediaUrl = null;
                string[] urlArr = null;
                string[] serverArr = null;
                string[] siteArr = null;
                // The row rewrite matches the first overload's: ImageUrl is resolved without a
                // guard, while Url and WapUrl are resolved only when their token splits into two
                // pieces.
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    mediaUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!String.IsNullOrEmpty(mediaUrl))
                    {
                        // A value such as "{$file3-7}" with no path after the token splits into
                        // one piece, so reading urlArr[1] throws IndexOutOfRangeException.
                        urlArr = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        serverArr = urlArr[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(serverArr[0]), int.Parse(serverArr[1])) + urlArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                }
            }

            return dataPaging;
        }

        /// <summary>
        /// Full filter set: the channel rule and the state flags including IsPublished, as in the
        /// overload above, plus the keyword and creation-date filters of the first overload.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                // The hand-off passes isPublished through, so the overload it calls applies the
                // same publish filter this one does.
                return GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            Load(siteID);

            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // The IsPublished condition joins the state checks before any keyword group is
            // appended, and the group is parenthesised, so the keyword ORs cannot widen the
            // publish filter.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(conn.Type, channelID)) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {//多关键字
                    // "news" and "news," take different branches, but the list branch splits the
                    // latter to ["news"] and produces the same four-column test with one term.
                    String[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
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
                        sqlWhere += ")";
                    }
                }
                else
                {//单关键字
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }

            if (minCreateDate != null && maxCreateDate != null)
            {
                // Each bound is rendered by FieldValue.DateTime for conn.Type before being placed
                // into the between clause.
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

            // The count and page queries share the same sqlWhere text; if only one of them
            // changed, recordCount would disagree with the rows being paged.
            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            int recordCount = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);

            if (dataPaging != null)
            {
                string mediaUrl = null;
                string[] urlArr = null;
                string[] serverArr = null;
                string[] siteArr = null;
                // Rows are resolved one at a time. If any row throws, the rows before it are
                // already rewritten, the rest are untouched, and the exception leaves the method,
                // so no page is returned.
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    mediaUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!String.IsNullOrEmpty(mediaUrl))
                    {
                        urlArr = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        serverArr = urlArr[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(serverArr[0]), int.Parse(serverArr[1])) + urlArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                }
            }
            return dataPaging;
        }

        /// <summary>
        /// Channels are given directly: a row qualifies only if its ChannelID is in channelIDs. No
        /// child-channel expansion is done, _channel is not consulted, and there is no IsPublished
        /// condition.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Load(siteID);

            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // FieldValue.Ints renders the array for the in(...) list. For channelIDs {4, 9}, rows
            // in channel 4 or 9 qualify, but a row in a child of channel 4 does not unless that
            // child's ID is also listed.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) +
                ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count is taken over the listed channels and the three state flags only.
            int recordCount = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);

            if (dataPaging != null)
            {
                string mediaUrl = null;
                string[] urlArr = null;
                string[] serverArr = null;
                string[] siteArr = null;
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    mediaUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    // An empty or null ImageUrl is left as is; any other value must carry a
                    // "{$file" token with a server pair and a path, as in the first overload.
                    if (!String.IsNullOrEmpty(mediaUrl))
                    {
                        urlArr = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        serverArr = urlArr[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(serverArr[0]), int.Parse(serverArr[1])) + urlArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                }
            }

            return dataPaging;
        }

        /// <summary>
        /// Array-of-channels counterpart of the first overload: keyword and date filters over the
        /// listed channels, without a publish-state filter.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (String.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                // Hands off to the overload above with the same channel array, flags, order and
                // paging values.
                return GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            Load(siteID);

            if (String.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // Same channel-array and state conditions as the overload above; the keyword and date
            // conditions are appended after them with "and".
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) +
                ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {//多关键字
                    // Terms are not trimmed: "a, b" gives ["a", " b"], so the second pattern only
                    // matches text where a space comes before the b.
                    String[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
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
                        sqlWhere += ")";
                    }
                }
                else
                {//单关键字
                    // The single keyword is formatted and wrapped once per column, giving four
                    // patterns that are OR-ed inside one parenthesised group.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }

            if (minCreateDate != null && maxCreateDate != null)
            {
                // Both bounds are inclusive, matching the date handling of the other keyword
                // overloads.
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

            string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");
            // recordCount reflects the keyword and date filters as well as the channel and state
            // conditions, because all of them are in sqlWhere.
            int recordCount = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, recordCount, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);

            if (dataPaging != null)
            {
                string mediaUrl = null;
                string[] urlArr = null;
                string[] serverArr = null;
                string[] siteArr = null;
                // Example row: ImageUrl "{$file3-7}/clip.mp4" becomes _server.GetUrl(3, 7) +
                // "/clip.mp4". Url "{$site2}/v/1.html" becomes _site.GetUrl(2) + "/v/1.html". An
                // empty WapUrl splits to no pieces and stays empty.
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    mediaUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!String.IsNullOrEmpty(mediaUrl))
                    {
                        urlArr = mediaUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        serverArr = urlArr[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(serverArr[0]), int.Parse(serverArr[1])) + urlArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                    siteArr = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteArr.Length == 2)
                    {//解析站点标记
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteArr[0])) + siteArr[1];
                    }
                }
            }

            // The result is null exactly when conn.SelectPaging returned null; otherwise its rows
            // hold the resolved addresses.
            return dataPaging;
        }
        #endregion
    }
}
