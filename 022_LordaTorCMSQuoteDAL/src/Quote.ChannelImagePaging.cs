/*
 * Returns one page of image entries (IsImage true) from one site's Quote table, filtered by
 * channel and by the IsDeleted, IsChecked and IsPassed flags, and in some overloads also by
 * IsPublished, a keyword and a creation date range. Each overload calls Load(siteID), gets a
 * Connection from GetConnection, builds a where clause, counts the matches with a count(ID) query,
 * then has SqlString.SelectPaging build one page and runs it with that count. Rows in the returned
 * DataPaging are then rewritten in place: {$siteN} placeholders in Url and WapUrl and {$fileA-B}
 * placeholders in ImageUrl become real addresses from the shared _site and _server members. The
 * two keyword overloads begin with a check that can hand the call to the matching overload without
 * keyword or dates.
 */
using System;
using LordaTor.DBUtility;
namespace LordaTor.CMSQuote.DAL
{
	public partial class Quote
	{
        /// <summary>
        /// Filters image entries by one channel, or by the IDs that _channel.GetChildIDs returns
        /// for it, plus the deleted, checked and passed flags. pageSize and pageNo go unchanged to
        /// both SqlString.SelectPaging and conn.SelectPaging, and the result is null when
        /// conn.SelectPaging returns null.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Load runs before GetConnection and before _channel, _site and _server are used
            // below, so keep it as the first step.
            this.Load(siteID);
            // An empty or null order falls back to the default sort: smallest TopNumber first,
            // then newest CreateDate, then highest ID as the final tie breaker.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            string where = null;
            // With isReadChildChannel the channel test becomes an in-list of the IDs from
            // _channel.GetChildIDs; otherwise it is a single equality test on channelID.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where = where + " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            string sql;
            // Counts matching rows in the per-site table, whose name is "Quote" plus the site ID,
            // so site 7 reads table Quote7.
            sql = SqlString.SelectValue(conn.Type, ("Quote" + siteID), "count(ID)", where, "", "ID");
            // The total is computed before the page query because SelectPaging and
            // conn.SelectPaging both take it as an argument.
            int totalRecords = conn.SelectInt(sql);
            // Builds the page query with the same where clause as the count. The column list must
            // keep Url, WapUrl and ImageUrl, since the loop below reads and rewrites them by name.
            sql = SqlString.SelectPaging(conn.Type, ("Quote" + siteID), "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalRecords, "ID");
            DataPaging dp = conn.SelectPaging(sql, totalRecords, pageNo, pageSize);
            // The placeholder rewrite only runs on a non-null result. Rows are changed in the
            // returned table itself, not in a copy.
            if (dp != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl2 = null;
                string[] arrUrl = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    // Splitting on "{$site" and "}" with empty entries removed turns
                    // "{$site3}/a/b.html" into ["3", "/a/b.html"].
                    arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a two-piece split is rewritten. A plain address gives one piece, and
                    // "{$site3}" with nothing after it also gives one, so either stays as stored.
                    if (arrUrl.Length == 2)
                    {
                        // With the example above this stores _site.GetUrl(3) + "/a/b.html".
                        // int.Parse throws if the piece before "}" is not a number.
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    // WapUrl follows the same placeholder rule as Url, but takes its base address
                    // from _site.GetWapUrl.
                    arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    // An empty ImageUrl is left as it is; any other value is rewritten below.
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // A stored value such as "{$file2-5}/img/x.jpg" splits into ["2-5",
                        // "/img/x.jpg"]. Non-empty values must have this form, because both pieces
                        // are indexed directly.
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The first piece splits on '-' into two numbers, so "2-5" gives ["2",
                        // "5"].
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The example becomes _server.GetUrl(2, 5) + "/img/x.jpg". A non-numeric
                        // part makes int.Parse throw, and that ends the whole call.
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// Same as the overload above, with a keyword search and a creation date range added.
        /// null on either bound means that bound is not set.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                // Hands the call to the first overload, passing the same flags, order and paging
                // arguments and dropping the keyword and dates.
                return this.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            string where = null;
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where = where + " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // The keyword clause is joined with "and" and grouped in parentheses, so its inner
            // "or" tests cannot loosen the channel and flag filters above.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma in the keyword makes it a list of terms, and a row matches when any term
                // occurs in any of the four columns.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty terms are removed, so "a,,b" gives ["a", "b"]. A keyword of only
                    // commas gives an empty array, and then no keyword clause is added.
                    string[] arr = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arr != null && arr.Length > 0)
                    {
                        where = where + " and (";
                        // Only the first Title test has no leading "or", which keeps the text
                        // after the opening parenthesis valid.
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (i == 0)
                            {
                                where = where + "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                            }
                            else
                            {
                                where = where + " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                            }
                        }
                        // The Author tests for every term follow all the Title tests. For ["a",
                        // "b"] the group reads Title a or Title b or Author a or Author b, then
                        // the same for Tags and Summary.
                        for (int i = 0; i < arr.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                        }
                        // Tags tests start with "or" because at least one Title test is already in
                        // the group.
                        for (int i = 0; i < arr.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                        }
                        // Summary tests finish the group, and the closing parenthesis is added
                        // right after this loop.
                        for (int i = 0; i < arr.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where = where + " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }
            // All three date branches keep their bounds inclusive: between includes both ends, and
            // the one-sided tests use >= and <=.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where = where + " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where = where + " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where = where + " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            string sql;
            // The count and the page query share the finished where clause, so the total includes
            // the keyword and date filters.
            sql = SqlString.SelectValue(conn.Type, ("Quote" + siteID), "count(ID)", where, "", "ID");
            int totalRecords = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, ("Quote" + siteID), "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalRecords, "ID");
            DataPaging dp = conn.SelectPaging(sql, totalRecords, pageNo, pageSize);
            if (dp != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl2 = null;
                string[] arrUrl = null;
                // Same Url, WapUrl and ImageUrl placeholder rewrite as in the first overload, with
                // the same input rules and the same exceptions.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// Works like the first overload with one more filter: IsPublished must equal isPublished.
        /// No keyword or date filtering is applied here.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            string where = null;
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where = where + " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string sql;
            // The count uses the where clause that includes the IsPublished test, so the total
            // matches what the page query returns.
            sql = SqlString.SelectValue(conn.Type, ("Quote" + siteID), "count(ID)", where, "", "ID");
            int totalRecords = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, ("Quote" + siteID), "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalRecords, "ID");
            DataPaging dp = conn.SelectPaging(sql, totalRecords, pageNo, pageSize);
            if (dp != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl2 = null;
                string[] arrUrl = null;
                // Same placeholder rewrite as in the first overload, with the same failure on a
                // malformed ImageUrl.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// Combines the IsPublished filter of the overload above with the keyword and creation date
        /// filters of the second overload. The where clause is built in the same order: channel,
        /// flags, keyword group, then dates.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                // Hands off to the IsPublished overload without keyword or dates, keeping the same
                // flags, order and paging arguments.
                return this.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            string where = null;
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where = where + " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // Same term splitting as the second overload, so a keyword of only commas adds
                    // no clause and the query keeps just the channel and flag filters.
                    string[] arr = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arr != null && arr.Length > 0)
                    {
                        where = where + " and (";
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (i == 0)
                            {
                                where = where + "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                            }
                            else
                            {
                                where = where + " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                            }
                        }
                        for (int i = 0; i < arr.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                        }
                        for (int i = 0; i < arr.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                        }
                        for (int i = 0; i < arr.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arr[i]) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where = where + " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }
            // Date bounds are inclusive here as well, and they are added after the keyword group.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where = where + " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where = where + " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where = where + " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            string sql;
            // The count runs on the full where clause, which includes the IsPublished, keyword and
            // date tests.
            sql = SqlString.SelectValue(conn.Type, ("Quote" + siteID), "count(ID)", where, "", "ID");
            int totalRecords = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, ("Quote" + siteID), "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalRecords, "ID");
            DataPaging dp = conn.SelectPaging(sql, totalRecords, pageNo, pageSize);
            if (dp != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl2 = null;
                string[] arrUrl = null;
                // Same placeholder rewrite as in the first overload.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// Takes an explicit list of channel IDs instead of looking up child channels, and has no
        /// IsPublished, keyword or date filter.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = this.GetConnection(siteID);
            // The IsImage test comes first here, but because every test is joined with "and", the
            // order does not change which rows match.
            string where = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            string sql;
            // The count and the page query use the same table name and where clause, as in the
            // other overloads.
            sql = SqlString.SelectValue(conn.Type, ("Quote" + siteID), "count(ID)", where, "", "ID");
            int totalRecords = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, ("Quote" + siteID), "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, totalRecords, "ID");
            DataPaging dp = conn.SelectPaging(sql, totalRecords, pageNo, pageSize);
            if (dp != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl2 = null;
                string[] arrUrl = null;
                // Same placeholder rewrite as in the first overload, applied to each row of the
                // returned page.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrUrl.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                    }
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            // Returns the page with its placeholders already rewritten, or null when
            // conn.SelectPaging returned null.
            return dp;
        }
	}
}
