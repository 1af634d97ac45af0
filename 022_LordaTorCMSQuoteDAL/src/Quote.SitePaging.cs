/*
 * Reads rows from a per-site quote table, for example "Quote7" for site 7, and returns either the
 * first N rows or one page of rows. Each querying method builds a SQL WHERE string from status
 * flags and optional keyword and date filters, then runs it on the connection returned by
 * GetConnection(siteID). The paging methods run a count query first and pass that count into the
 * paging SQL and the result. Before returning, every row has its Url, WapUrl and ImageUrl
 * placeholder text rewritten into addresses from the shared _site and _server helpers.
 * Load(siteID) is always called before GetConnection(siteID).
 */
using System;
using System.Data;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
    {
        /// <summary>
        /// Returns up to top rows flagged IsOther, from one channel or from the IDs that
        /// _channel.GetChildIDs returns for it. Results can be filtered by status flags, a keyword
        /// and a creation-date range. Rows come back as a DataTable whose URL columns have already
        /// been resolved.
        /// </summary>
        public DataTable GetOtherTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == null) && (maxCreateDate == null))
            {
                return GetOtherTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            // Load(siteID) is called before GetConnection(siteID) here and in every other method
            // of this file that queries the database.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                // With no caller order, rows sort by TopNumber ascending, then newest CreateDate
                // first, and ID descending breaks any remaining ties.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // Every FieldValue and SqlString call below receives c.Type, so each literal and
            // statement is rendered for this connection's database type.
            Connection c = this.GetConnection(siteID);
            string condition = null;
            if (isReadChildChannel)
            {
                // When child channels are included, the channel test becomes an IN list of the IDs
                // returned by _channel.GetChildIDs(siteID, channelID), formatted by
                // FieldValue.Ints.
                condition = "ChannelID in(" + FieldValue.Ints(c.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                condition = "ChannelID=" + FieldValue.Int(c.Type, channelID);
            }
            // The status flags are joined with "and" after the channel test; IsOther is always
            // required to be true in this method, whatever the other flags are.
            condition += " and IsOther=" + FieldValue.Bool(c.Type, true) + " and IsDeleted=" + FieldValue.Bool(c.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(c.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(c.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(c.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A keyword containing a comma is treated as a list of alternatives; without a
                // comma the whole string is one search term.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blanks, so "a,,b," yields ["a","b"], and a keyword
                    // of just "," yields an empty array.
                    string[] firstKeywords = keyword.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // An empty split result, such as from ",", adds no keyword clause at all, so
                    // rows are then filtered only by the flags and dates.
                    if ((firstKeywords != null) && (firstKeywords.Length > 0))
                    {
                        // The OR terms are wrapped in parentheses so that they stay inside the AND
                        // chain instead of loosening the flag filters before them.
                        condition += " and (";
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            // Only the very first term has no leading "or"; every later term,
                            // including those for the other columns, starts with " or ".
                            if (i == 0)
                            {
                                // Each keyword goes through FieldValue.Format before the %
                                // wildcards are added, and the whole pattern goes through
                                // FieldValue.String, giving a contains-match.
                                condition += "Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                            }
                            else
                            {
                                condition += " or Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                            }
                        }
                        // The terms are grouped by column: for "a,b" the clause reads Title a,
                        // Title b, Author a, Author b, Tags a, Tags b, Summary a, Summary b, all
                        // joined by or.
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Author like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Tags like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Summary like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        condition += ")";
                    }
                }
                else
                {
                    // A single keyword k yields " and (Title like %k% or Author like %k% or Tags
                    // like %k% or Summary like %k%)", with each pattern formatted as above.
                    condition += " and (Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Author like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Tags like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Summary like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + ")";
                }
            }
            if ((minCreateDate != null) && (maxCreateDate != null))
            {
                // SQL BETWEEN includes both ends, so rows created exactly at minCreateDate or at
                // maxCreateDate both match.
                condition += " and CreateDate between " + FieldValue.DateTime(c.Type, minCreateDate) + " and " + FieldValue.DateTime(c.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                condition += " and CreateDate>=" + FieldValue.DateTime(c.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                condition += " and CreateDate<=" + FieldValue.DateTime(c.Type, maxCreateDate);
            }

            // The table name is "Quote" followed by the site ID, so each site reads its own table;
            // "ID" is passed to SqlString.SelectTop together with the condition, the order and
            // top.
            string commandText = SqlString.SelectTop(c.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, top, "ID");

            // A null result from SelectTop skips the URL rewriting below and is returned as null.
            DataTable dt = c.SelectTop(commandText);
            if (dt != null)
            {

                string tempValue = null;
                string[] urlParts = null;
                string[] values = null;
                string[] ids = null;
                // Each row's URL columns are rewritten in place in the returned table, so callers
                // receive resolved addresses rather than stored placeholders.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string tempUrl = dt.Rows[i]["Url"].ToString();
                    // Splitting "{$site3}/news/1.html" on "{$site" and "}" with empty entries
                    // removed gives ["3", "/news/1.html"].
                    ids = tempUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        // For the example above this becomes _site.GetUrl(3) + "/news/1.html";
                        // int.Parse throws FormatException if the text between "{$site" and "}" is
                        // not a number.
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(ids[0])) + ids[1];
                    }
                    string tempWapUrl = dt.Rows[i]["WapUrl"].ToString();
                    ids = tempWapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        // WapUrl follows the same placeholder form as Url but is resolved through
                        // _site.GetWapUrl instead of GetUrl.
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(ids[0])) + ids[1];
                    }
                    tempValue = dt.Rows[i]["ImageUrl"].ToString();
                    // An empty ImageUrl is left as it is; any non-empty value is expected to carry
                    // a file placeholder.
                    if (!string.IsNullOrEmpty(tempValue))
                    {
                        // For "{$file2-5}/img/a.jpg" the split gives urlParts ["2-5",
                        // "/img/a.jpg"], and splitting "2-5" on '-' gives values ["2", "5"].
                        urlParts = tempValue.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = urlParts[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // This yields _server.GetUrl(2, 5) + "/img/a.jpg". There is no length
                        // check here, so a value without a path after the brace, or without a
                        // dash, throws IndexOutOfRangeException.
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + urlParts[1];
                    }
                }
            }

            return dt;
        }

        public DataPaging GetPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            return null;
        }

        public DataPaging GetPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == null) && (maxCreateDate == null))
            {
                return this.GetPaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }

            return null;
        }

        /// <summary>
        /// Returns one page of rows filtered only by IsDeleted, sorted by order or by the default
        /// order. URL columns are resolved the same way as in GetOtherTop.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection c = this.GetConnection(siteID);
            // Only the deletion flag is tested here, so checked, passed and published rows are all
            // mixed together.
            string condition = "IsDeleted=" + FieldValue.Bool(c.Type, isDeleted);
            // Before any page is read, count(ID) is taken with the same condition, giving the
            // total number of matching rows.
            string commandText = SqlString.SelectValue(c.Type, "Quote" + siteID, "count(ID)", condition, "", "ID");
            int count = c.SelectInt(commandText);
            // The total count is passed into SelectPaging along with pageSize and pageNo, so the
            // paging SQL is built knowing how many rows exist.
            commandText = SqlString.SelectPaging(c.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            // c.SelectPaging gets the same count, pageNo and pageSize, and the page rows are then
            // read from dp.Value.
            DataPaging dp = c.SelectPaging(commandText, count, pageNo, pageSize);
            if (dp != null)
            {
                string tempValue = null;
                string[] urlParts = null;
                string[] values = null;
                string[] ids = null;
                // Each row on the page gets the same Url, WapUrl and ImageUrl rewriting as in
                // GetOtherTop, applied directly to dp.Value.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    string tempUrl = dp.Value.Rows[i]["Url"].ToString();
                    ids = tempUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(ids[0])) + ids[1];
                    }
                    string tempWapUrl = dp.Value.Rows[i]["WapUrl"].ToString();
                    ids = tempWapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(ids[0])) + ids[1];
                    }
                    tempValue = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tempValue))
                    {
                        urlParts = tempValue.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = urlParts[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // As in GetOtherTop, a stored image value must have both a "server-file"
                        // pair and a trailing path, or indexing urlParts[1] or values[1] throws.
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + urlParts[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// Like the IsDeleted-only overload, but adds the keyword and creation-date filters used in
        /// GetOtherTop before counting and paging.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == null) && (maxCreateDate == null))
            {
                return this.GetPaging(siteID, isDeleted, order, pageSize, pageNo);
            }

            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection c = this.GetConnection(siteID);
            // The base condition is the deletion flag alone; the keyword and date clauses below
            // are appended to it with "and".
            string condition = "IsDeleted=" + FieldValue.Bool(c.Type, isDeleted);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] firstKeywords = keyword.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if ((firstKeywords != null) && (firstKeywords.Length > 0))
                    {
                        // The comma-separated keyword clause is built the same way as in
                        // GetOtherTop, as one parenthesized OR group covering Title, Author, Tags
                        // and Summary.
                        condition += " and (";
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                condition += "Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                            }
                            else
                            {
                                condition += " or Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Author like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Tags like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Summary like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        condition += ")";
                    }
                }
                else
                {
                    condition += " and (Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Author like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Tags like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Summary like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + ")";
                }
            }
            if ((minCreateDate != null) && (maxCreateDate != null))
            {
                // Both date bounds are inclusive here too, because the comparison is written with
                // BETWEEN.
                condition += " and CreateDate between " + FieldValue.DateTime(c.Type, minCreateDate) + " and " + FieldValue.DateTime(c.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                condition += " and CreateDate>=" + FieldValue.DateTime(c.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                condition += " and CreateDate<=" + FieldValue.DateTime(c.Type, maxCreateDate);
            }
            // The count is taken with exactly the same condition as the page query, so the total
            // matches the filtered rows being paged.
            string commandText = SqlString.SelectValue(c.Type, "Quote" + siteID, "count(ID)", condition, "", "ID");
            int count = c.SelectInt(commandText);
            commandText = SqlString.SelectPaging(c.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            // With, say, count 45 and pageSize 10, SelectPaging receives 45, pageNo and 10
            // together with the SQL built from them.
            DataPaging dp = c.SelectPaging(commandText, count, pageNo, pageSize);

            if (dp != null)
            {
                string tempValue = null;
                string[] urlParts = null;
                string[] values = null;
                string[] ids = null;
                // URL placeholders in each returned row are resolved in place, with the same split
                // rules and the same parse failures as in GetOtherTop.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    string tempUrl = dp.Value.Rows[i]["Url"].ToString();
                    ids = tempUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(ids[0])) + ids[1];
                    }
                    string tempWapUrl = dp.Value.Rows[i]["WapUrl"].ToString();
                    ids = tempWapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(ids[0])) + ids[1];
                    }
                    tempValue = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tempValue))
                    {
                        urlParts = tempValue.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = urlParts[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The image address combines the two numbers from the "{$fileA-B}" prefix,
                        // passed to _server.GetUrl, with the path text that follows the closing
                        // brace.
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + urlParts[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// Returns one page filtered by the deleted, checked and passed flags, with no keyword or
        /// date filter; rows come back with resolved URL columns.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection c = this.GetConnection(siteID);
            // All three flags must match exactly; IsPublished is not tested here, so both
            // published and unpublished rows are returned.
            string condition = "IsDeleted=" + FieldValue.Bool(c.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(c.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(c.Type, isPassed);
            string commandText = SqlString.SelectValue(c.Type, "Quote" + siteID, "count(ID)", condition, "", "ID");
            // The total matching row count is fetched before the page and is then handed to both
            // SqlString.SelectPaging and c.SelectPaging.
            int count = c.SelectInt(commandText);
            commandText = SqlString.SelectPaging(c.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            DataPaging dp = c.SelectPaging(commandText, count, pageNo, pageSize);

            if (dp != null)
            {
                if (dp != null)
                {
                    string tempValue = null;
                    string[] urlParts = null;
                    string[] values = null;
                    string[] ids = null;
                    // Rows on this page have their Url, WapUrl and ImageUrl placeholders rewritten
                    // in place, exactly as in the other paging methods.
                    for (int i = 0; i < dp.Value.Rows.Count; i++)
                    {
                        string tempUrl = dp.Value.Rows[i]["Url"].ToString();
                        ids = tempUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (ids.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(ids[0])) + ids[1];
                        }
                        string tempWapUrl = dp.Value.Rows[i]["WapUrl"].ToString();
                        ids = tempWapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (ids.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(ids[0])) + ids[1];
                        }
                        tempValue = dp.Value.Rows[i]["ImageUrl"].ToString();
                        if (!string.IsNullOrEmpty(tempValue))
                        {
                            urlParts = tempValue.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                            values = urlParts[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            // This is the same image rewriting: the two numbers taken from
                            // "{$fileA-B}" go to _server.GetUrl, and the remaining path is
                            // appended.
                            dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + urlParts[1];
                        }
                    }
                }
            }

            return dp;
        }

        /// <summary>
        /// Like the deleted/checked/passed overload, but narrows the rows further with the keyword
        /// and creation-date filters before counting and paging.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == null) && (maxCreateDate == null))
            {
                return this.GetPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }

            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection c = this.GetConnection(siteID);
            // The three status flags form the base condition; the keyword group and the date
            // bounds are then appended to it with "and".
            string condition = "IsDeleted=" + FieldValue.Bool(c.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(c.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(c.Type, isPassed);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] firstKeywords = keyword.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // An input such as ",," produces no keywords after the split, so no keyword
                    // clause is added and only the flags and dates apply.
                    if ((firstKeywords != null) && (firstKeywords.Length > 0))
                    {
                        condition += " and (";
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                condition += "Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                            }
                            else
                            {
                                condition += " or Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Author like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Tags like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        for (int i = 0; i < firstKeywords.Length; i++)
                        {
                            condition += " or Summary like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, firstKeywords[i]) + "%");
                        }
                        condition += ")";
                    }
                }
                else
                {
                    // A keyword without commas is searched as one whole string across all four
                    // columns, so "red car" matches only that exact substring.
                    condition += " and (Title like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Author like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Tags like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + " or Summary like " + FieldValue.String(c.Type, "%" + FieldValue.Format(c.Type, keyword) + "%") + ")";
                }
            }
            if ((minCreateDate != null) && (maxCreateDate != null))
            {
                condition += " and CreateDate between " + FieldValue.DateTime(c.Type, minCreateDate) + " and " + FieldValue.DateTime(c.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                condition += " and CreateDate>=" + FieldValue.DateTime(c.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                condition += " and CreateDate<=" + FieldValue.DateTime(c.Type, maxCreateDate);
            }
            // The count and page queries share the one condition string built above, so any new
            // filter must be added before this point to affect both.
            string commandText = SqlString.SelectValue(c.Type, "Quote" + siteID, "count(ID)", condition, "", "ID");
            int count = c.SelectInt(commandText);
            commandText = SqlString.SelectPaging(c.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            DataPaging dp = c.SelectPaging(commandText, count, pageNo, pageSize);

            if (dp != null)
            {

                string tempValue = null;
                string[] urlParts = null;
                string[] values = null;
                string[] ids = null;
                // Every row on the page is rewritten in place, so the DataPaging object returned
                // below holds resolved addresses rather than placeholders.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    string tempUrl = dp.Value.Rows[i]["Url"].ToString();
                    ids = tempUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(ids[0])) + ids[1];
                    }
                    string tempWapUrl = dp.Value.Rows[i]["WapUrl"].ToString();
                    ids = tempWapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(ids[0])) + ids[1];
                    }
                    tempValue = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tempValue))
                    {
                        urlParts = tempValue.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = urlParts[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + urlParts[1];
                    }
                }
            }

            return dp;
        }

        /// <summary>
        /// Returns one page of rows whose deleted, checked, passed and published flags all equal
        /// the given values, sorted by order or the default order.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection c = this.GetConnection(siteID);
            // All four status flags are joined with "and", so each row must match every one of the
            // given values exactly.
            string condition = "IsDeleted=" + FieldValue.Bool(c.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(c.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(c.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(c.Type, isPublished);
            string commandText = SqlString.SelectValue(c.Type, "Quote" + siteID, "count(ID)", condition, "", "ID");
            // The count query and the paging query both use this condition, and the count is
            // passed on so the page and its total describe the same rows.
            int count = c.SelectInt(commandText);
            commandText = SqlString.SelectPaging(c.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            DataPaging dp = c.SelectPaging(commandText, count, pageNo, pageSize);

            if (dp != null)
            {
                string tempValue = null;
                string[] urlParts = null;
                string[] values = null;
                string[] ids = null;
                // URL placeholders in each page row are resolved with the same rules as in
                // GetOtherTop; values without placeholders are left as stored.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    string tempUrl = dp.Value.Rows[i]["Url"].ToString();
                    ids = tempUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(ids[0])) + ids[1];
                    }
                    string tempWapUrl = dp.Value.Rows[i]["WapUrl"].ToString();
                    ids = tempWapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length == 2)
                    {
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(ids[0])) + ids[1];
                    }
                    tempValue = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tempValue))
                    {
                        urlParts = tempValue.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = urlParts[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // A stored ImageUrl like "{$file2-5}/img/a.jpg" becomes _server.GetUrl(2,
                        // 5) followed by "/img/a.jpg".
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + urlParts[1];
                    }
                }
            }
            return dp;
        }
    }
}
