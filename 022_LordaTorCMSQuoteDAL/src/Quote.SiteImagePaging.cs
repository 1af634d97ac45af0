/*
 * Pages through image records of one site's Quote table, filtering on deleted, checked, passed and
 * published flags and, in some overloads, on a keyword and a creation-date range. Each overload
 * builds a SQL where-clause string with FieldValue literals in the connection's dialect. It counts
 * the matching rows with a SelectValue query, then builds the page query with
 * SqlString.SelectPaging and runs it with that count. Before returning, each row's Url and WapUrl
 * are rewritten from a {$site…} placeholder through _site, and its ImageUrl from a {$file…}
 * placeholder through _server. Keyword-and-date overloads hand off to the matching flag-only
 * overload when their opening test holds.
 */
using System;
using LordaTor;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
    {
        #region 图片引用

        /// <summary>
        /// Filters only on IsImage and IsDeleted, then adds the keyword and CreateDate clauses; a
        /// record's checked, passed or published state is not constrained by this overload.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // When this test holds, the call goes to the five-argument overload, which receives
            // the site, the deleted flag, the order and the paging values but neither the keyword
            // nor the dates.
            if (string.IsNullOrEmpty(keyword) == true &&
                minCreateDate == null &&
                maxCreateDate == null)
            {
                return this.GetImagePaging(siteID, isDeleted, order, pageSize, pageNo);
            }

            // Load runs before the connection is fetched and before the row loop, which reads
            // _site and _server for the placeholder rewriting.
            Load(siteID);

            // Default ordering when none is given is TopNumber ascending, then newest CreateDate
            // first, with ID descending as the last key, so rows with equal TopNumber and
            // CreateDate still have a fixed order from page to page.
            if (string.IsNullOrEmpty(order) == true) order = "TopNumber asc,CreateDate desc,ID desc";

            // conn.Type is passed to every FieldValue and SqlString call, so booleans, strings and
            // dates are written as literals for that connection's database type.
            Connection conn = this.GetConnection(siteID);

            // The clause starts with the fixed image test, and every later filter is appended with
            // a leading " and ", so the order of the appends below does not matter.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted);

            if (string.IsNullOrEmpty(keyword) == false)
            {
                // A comma switches to multi-term search, in which a row qualifies when any one
                // term appears in any one of the four columns.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blanks, so "red,,car," yields two terms, and a
                    // keyword made only of commas yields none, in which case no keyword clause is
                    // added at all.
                    string[] strs = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (strs != null && strs.Length > 0)
                    {
                        // The opening parenthesis keeps the OR chain grouped, so it cannot
                        // override the AND conditions in front of it.
                        sqlWhere += " and (";

                        for (int i = 0; i < strs.Length; i++)
                        {
                            // Only the first Title term omits the " or " prefix because it follows
                            // the parenthesis directly; the Author, Tags and Summary loops always
                            // prefix " or " because at least one Title term comes before them.
                            if (i == 0)
                            {
                                // Each term goes through FieldValue.Format, is wrapped in % for a
                                // contains-match, and is then quoted by FieldValue.String. For
                                // "red,car" the group holds eight conditions: two each for Title,
                                // Author, Tags and Summary.
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                            }
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        // Closes the group opened before the loops; the two must stay paired or
                        // the generated SQL will not parse.
                        sqlWhere += ")";
                    }
                }
                else
                {
                    // Single-term case: the same contains-match is written once per column, giving
                    // four OR conditions inside one parenthesised group.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    ")";
                }
            }

            // Date filter: when both bounds are set, an inclusive between is used; otherwise the
            // else-if branches add a single >= or <= bound.
            if (minCreateDate != null &&
                maxCreateDate != null)
            {
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) +
                    " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            // Counts the matching rows in the site's own table, named "Quote" plus the site ID
            // (siteID 7 queries Quote7). The count must be taken first because the page query and
            // SelectPaging both take it as an argument.
            string sqlCmd = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");

            int dataCount = conn.SelectInt(sqlCmd);

            // The page query reuses the same where-clause and order as the count, so the total and
            // the paged rows describe the same set; ID is passed as the key column.
            sqlCmd = SqlString.SelectPaging(conn.Type, "Quote" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
                sqlWhere, order, false, pageSize, pageNo, dataCount, "ID");

            DataPaging result = conn.SelectPaging(sqlCmd, dataCount, pageNo, pageSize);

            // A null result skips all rewriting and is returned as it is.
            if (result != null)
            {
                // Scratch variables shared by every row of the loop.
                string url = null;

                string[] strs = null;

                string[] fileStrs = null;

                string[] serverStrs = null;

                for (int i = 0; i < result.Value.Rows.Count; i++)
                {
                    url = result.Value.Rows[i]["Url"].ToString();

                    // Url is stored as "{$site", a site number, "}" and a path. Splitting on both
                    // markers turns "{$site3}/news/1.html" into ["3", "/news/1.html"], which
                    // becomes _site.GetUrl(3) + "/news/1.html".
                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    // Only an exact two-piece split is rewritten: an empty value gives zero pieces
                    // and a value without "}" gives one, so both are left unchanged. The first
                    // piece must parse as an integer, or int.Parse throws.
                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["WapUrl"].ToString();

                    // WapUrl has the same placeholder form but resolves through GetWapUrl instead
                    // of GetUrl.
                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["ImageUrl"].ToString();

                    // An empty ImageUrl is left as stored.
                    if (string.IsNullOrEmpty(url) == false)
                    {
                        // ImageUrl is stored as "{$file", two hyphen-separated numbers, "}" and a
                        // path. "{$file2-5}/img/a.jpg" splits into ["2-5", "/img/a.jpg"] and then
                        // into ["2", "5"], giving _server.GetUrl(2, 5) + "/img/a.jpg".
                        strs = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

                        // Lengths are not checked here, so a non-empty value must carry the
                        // placeholder, both numbers and a trailing path; otherwise indexing or
                        // int.Parse throws and the whole call fails.
                        fileStrs = strs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                        result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileStrs[0]), int.Parse(fileStrs[1])) + strs[1];
                    }
                }
            }

            // Returns the page with its rows rewritten in place, or null when the connection
            // returned none.
            return result;
        }

        /// <summary>
        /// Flag-only overload: requires IsImage and matches IsDeleted, IsChecked and IsPassed
        /// exactly, with no keyword or date clause. The ten-argument overload below hands off to
        /// it.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Load runs first, as in the other overloads, so that _site and _server are in place
            // for the row rewriting.
            Load(siteID);

            if (string.IsNullOrEmpty(order) == true) order = "TopNumber asc,CreateDate desc,ID desc";

            Connection conn = this.GetConnection(siteID);

            // All four conditions are joined with AND, and each flag is written as the
            // connection's boolean literal for the passed value.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)+
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)+
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            // The count uses exactly the same where-clause as the page query that follows, and its
            // result is passed to both SelectPaging calls.
            string sqlCmd = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");

            int dataCount = conn.SelectInt(sqlCmd);

            sqlCmd = SqlString.SelectPaging(conn.Type, "Quote" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
                sqlWhere, order, false, pageSize, pageNo, dataCount, "ID");

            DataPaging result = conn.SelectPaging(sqlCmd, dataCount, pageNo, pageSize);

            if (result != null)
            {
                if (result != null)
                {
                    string url = null;

                    string[] strs = null;

                    string[] fileStrs = null;

                    string[] serverStrs = null;

                    // Rewrites each row in place in result.Value: Url and WapUrl through _site and
                    // ImageUrl through _server, using the same placeholder forms as in the first
                    // overload.
                    for (int i = 0; i < result.Value.Rows.Count; i++)
                    {
                        url = result.Value.Rows[i]["Url"].ToString();

                        serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                        if (serverStrs.Length == 2)
                        {
                            result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                        }

                        url = result.Value.Rows[i]["WapUrl"].ToString();

                        serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                        if (serverStrs.Length == 2)
                        {
                            result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                        }

                        url = result.Value.Rows[i]["ImageUrl"].ToString();

                        if (string.IsNullOrEmpty(url) == false)
                        {
                            strs = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

                            // As in the first overload, a non-empty ImageUrl must contain both
                            // hyphen-separated numbers and a path piece, or this row throws.
                            fileStrs = strs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                            result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileStrs[0]), int.Parse(fileStrs[1])) + strs[1];
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds keyword and CreateDate filters on top of the four flag conditions of the flag-only
        /// overload just above.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) == true &&
                minCreateDate == null &&
                maxCreateDate == null)
            {
                // When the opening test holds, the flags, order and paging values are passed
                // unchanged to the flag-only overload, which runs its own count and page queries.
                return GetImagePaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }

            Load(siteID);

            if (string.IsNullOrEmpty(order) == true) order = "TopNumber asc,CreateDate desc,ID desc";

            Connection conn = this.GetConnection(siteID);

            // The flag conditions come first, and every keyword or date clause below is appended
            // with " and ", so a row must pass all the flags as well as the search.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            // The keyword clause is built as in the first overload: comma-separated terms are
            // OR'ed across Title, Author, Tags and Summary inside one parenthesised group.
            if (string.IsNullOrEmpty(keyword) == false)
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // Blank pieces are dropped, so a keyword of only commas adds no group and
                    // leaves only the flag and date filters.
                    string[] strs = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (strs != null && strs.Length > 0)
                    {
                        sqlWhere += " and (";

                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (i == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                            }
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        sqlWhere += ")";
                    }
                }
                else
                {
                    // Single keyword without commas: four contains-matches, one per column, OR'ed
                    // in one group.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    ")";
                }
            }

            // Both bounds give an inclusive between; the else-if branches give a one-sided bound
            // on CreateDate.
            if (minCreateDate != null &&
                maxCreateDate != null)
            {
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) +
                    " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            // Counts matching rows in "Quote" plus siteID before paging, because SelectPaging
            // needs the total up front.
            string sqlCmd = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");

            int dataCount = conn.SelectInt(sqlCmd);

            sqlCmd = SqlString.SelectPaging(conn.Type, "Quote" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
                sqlWhere, order, false, pageSize, pageNo, dataCount, "ID");

            // The same count, page number and size are passed here as were passed to
            // SqlString.SelectPaging.
            DataPaging result = conn.SelectPaging(sqlCmd, dataCount, pageNo, pageSize);

            if (result != null)
            {
                string url = null;

                string[] strs = null;

                string[] fileStrs = null;

                string[] serverStrs = null;

                // Placeholder rewriting per row, identical to the other overloads, so all
                // overloads return addresses in the same resolved form.
                for (int i = 0; i < result.Value.Rows.Count; i++)
                {
                    url = result.Value.Rows[i]["Url"].ToString();

                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["WapUrl"].ToString();

                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["ImageUrl"].ToString();

                    if (string.IsNullOrEmpty(url) == false)
                    {
                        strs = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

                        fileStrs = strs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                        result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileStrs[0]), int.Parse(fileStrs[1])) + strs[1];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds an IsPublished test to the IsImage, IsDeleted, IsChecked and IsPassed conditions,
        /// so five ANDed conditions make up the where-clause.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Load(siteID);

            // The same default order is used here, so results match the other overloads when the
            // caller passes no order.
            if (string.IsNullOrEmpty(order) == true) order = "TopNumber asc,CreateDate desc,ID desc";

            Connection conn = this.GetConnection(siteID);

            // Each flag is matched exactly; for example, isPublished false selects only rows whose
            // IsPublished holds the false literal.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // The count and the page query share this where-clause and the "Quote" plus siteID
            // table name.
            string sqlCmd = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");

            int dataCount = conn.SelectInt(sqlCmd);

            // The column list is the same as in every other overload, so the returned rows have
            // one shape whichever overload is called.
            sqlCmd = SqlString.SelectPaging(conn.Type, "Quote" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
                sqlWhere, order, false, pageSize, pageNo, dataCount, "ID");

            DataPaging result = conn.SelectPaging(sqlCmd, dataCount, pageNo, pageSize);

            if (result != null)
            {
                string url = null;

                string[] strs = null;

                string[] fileStrs = null;

                string[] serverStrs = null;

                // Url and WapUrl are rewritten only when the placeholder split gives exactly two
                // pieces; ImageUrl whenever it is non-empty.
                for (int i = 0; i < result.Value.Rows.Count; i++)
                {
                    url = result.Value.Rows[i]["Url"].ToString();

                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["WapUrl"].ToString();

                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["ImageUrl"].ToString();

                    if (string.IsNullOrEmpty(url) == false)
                    {
                        strs = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

                        fileStrs = strs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                        result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileStrs[0]), int.Parse(fileStrs[1])) + strs[1];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keyword and date variant of the five-flag overload above; it hands off to that overload
        /// when its opening test holds.
        /// </summary>
        public DataPaging GetImagePaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
            string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) == true &&
                minCreateDate == null &&
                maxCreateDate == null)
            {
                // All the flags, the order and the paging values are forwarded unchanged; only the
                // keyword and the dates are dropped.
                return GetImagePaging(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }

            Load(siteID);

            if (string.IsNullOrEmpty(order) == true) order = "TopNumber asc,CreateDate desc,ID desc";

            Connection conn = this.GetConnection(siteID);

            // The five flag conditions come first, and the search clauses below narrow the result
            // further with AND.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // Same keyword handling as the other keyword overloads: comma-separated terms in one
            // OR group, otherwise a single four-column match.
            if (string.IsNullOrEmpty(keyword) == false)
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] strs = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (strs != null && strs.Length > 0)
                    {
                        // The parenthesis groups all Title, Author, Tags and Summary matches so
                        // they sit under a single AND.
                        sqlWhere += " and (";

                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (i == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                            }
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        for (int i = 0; i < strs.Length; i++)
                        {
                            sqlWhere += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, strs[i]) + "%");
                        }

                        sqlWhere += ")";
                    }
                }
                else
                {
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                    ")";
                }
            }

            // Date bounds are written with FieldValue.DateTime for conn.Type; the between form
            // includes both ends.
            if (minCreateDate != null &&
                maxCreateDate != null)
            {
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) +
                    " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            // Counts matches first, since SelectPaging takes the total as an argument when
            // building and running the page query.
            string sqlCmd = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", sqlWhere, "", "ID");

            int dataCount = conn.SelectInt(sqlCmd);

            sqlCmd = SqlString.SelectPaging(conn.Type, "Quote" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
                sqlWhere, order, false, pageSize, pageNo, dataCount, "ID");

            DataPaging result = conn.SelectPaging(sqlCmd, dataCount, pageNo, pageSize);

            if (result != null)
            {
                string url = null;

                string[] strs = null;

                string[] fileStrs = null;

                string[] serverStrs = null;

                // Each row's Url, WapUrl and ImageUrl placeholders are resolved in place before
                // the page is returned.
                for (int i = 0; i < result.Value.Rows.Count; i++)
                {
                    url = result.Value.Rows[i]["Url"].ToString();

                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["WapUrl"].ToString();

                    serverStrs = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);

                    if (serverStrs.Length == 2)
                    {
                        result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(serverStrs[0])) + serverStrs[1];
                    }

                    url = result.Value.Rows[i]["ImageUrl"].ToString();

                    if (string.IsNullOrEmpty(url) == false)
                    {
                        // For "{$file2-5}/img/a.jpg" the pieces are "2-5" and "/img/a.jpg", so
                        // _server.GetUrl(2, 5) prefixes the path.
                        strs = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

                        fileStrs = strs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                        result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileStrs[0]), int.Parse(fileStrs[1])) + strs[1];
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
