/*
 * Returns one page of entries from a site's Quote table, limited to media entries or to other
 * entries, and turns the URL placeholders in each returned row into full addresses. Each method
 * that queries first calls Load for the site and falls back to a default order. It then builds a
 * where clause from the flag arguments and, in the search overloads, from comma-separated keywords
 * and creation dates, counts the matches, and asks the connection for one page using that count.
 * The rows of that page are rewritten in memory: ImageUrl through _server.GetUrl, Url through
 * _site.GetUrl and WapUrl through _site.GetWapUrl.
 */
using System;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
    {
        /// <summary>
        /// Lists a site's media entries (IsMedia true) whose ChannelID is in channelIDs and whose
        /// four status flags equal the arguments exactly. A false argument therefore selects rows
        /// where that flag is false; it does not ignore the flag. The result is null when the
        /// connection returns no page; otherwise its rows carry rewritten URLs.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Load(siteID) is called before the connection is fetched and before _server and _site
            // are used in the rewrite loop; every site-based method here keeps that order.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                // Default sort: lowest TopNumber first, then newest CreateDate, then higher ID, so
                // rows that tie on TopNumber and CreateDate still come back in a fixed order from
                // page to page.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection aConnection = GetConnection(siteID);
            // Every condition is joined with and. Boolean values and the ID list are written
            // through DBUtility.FieldValue for aConnection.Type, so the literal text depends on
            // the kind of database behind the site's connection.
            string aWhere = "IsMedia=" + DBUtility.FieldValue.Bool(aConnection.Type, true) + " and ChannelID in(" + DBUtility.FieldValue.Ints(aConnection.Type, channelIDs) + ") and IsDeleted=" + DBUtility.FieldValue.Bool(aConnection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(aConnection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(aConnection.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(aConnection.Type, isPublished);
            // Count query on the per-site table, for example Quote5 when siteID is 5. It uses the
            // same where clause as the page query, so the total matches the rows that can be
            // paged.
            string aSqlString = DBUtility.SqlString.SelectValue(aConnection.Type, "Quote" + siteID, "count(ID)", aWhere, "", "ID");
            int aCount = aConnection.SelectInt(aSqlString);
            // The count goes into the paging SQL builder as well as into SelectPaging below. The
            // column list must keep ImageUrl, Url and WapUrl, because the loop below reads them by
            // name and the DataRow indexer throws for a missing column.
            aSqlString = DBUtility.SqlString.SelectPaging(aConnection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", aWhere, order, false, pageSize, pageNo, aCount, "ID");
            // Mind the argument order: the connection's SelectPaging takes pageNo before pageSize,
            // while SqlString.SelectPaging above takes pageSize before pageNo.
            DataPaging aDataPaging = aConnection.SelectPaging(aSqlString, aCount, pageNo, pageSize);
            // A null page goes back to the caller unchanged and the rewrite is skipped.
            if (aDataPaging != null)
            {
                // Scratch variables shared by every row; each one is reassigned before it is read
                // in an iteration.
                string serverUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                for (int i = 0; i < aDataPaging.Value.Rows.Count; i++)
                {
                    // A database null comes back as DBNull, whose ToString is empty, so rows with
                    // no ImageUrl skip the file rewrite.
                    serverUrl = aDataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        // The file placeholder has the form "{$file<a>-<b>}<path>". For example,
                        // "{$file3-7}/v/a.mp4" splits into "3-7" and "/v/a.mp4". Text after the
                        // closing brace is required, because fileParts[1] is read unconditionally.
                        fileParts = serverUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The two IDs are split on the hyphen; with "3-7" the call becomes
                        // _server.GetUrl(3, 7). A missing second ID or non-numeric text makes the
                        // index or int.Parse throw, and no page is returned.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The assignment changes only the in-memory row of the returned page;
                        // nothing here writes it back to the table.
                        aDataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    // Site placeholder in Url: "{$site2}/news/1.html" splits into "2" and
                    // "/news/1.html", which gives _site.GetUrl(2) followed by the path.
                    siteParts = aDataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a two-part result is rewritten. A value with no placeholder splits into
                    // one part and an empty value into none, so both stay as stored. A placeholder
                    // with nothing after its brace also gives one part and is left alone.
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // WapUrl uses the same placeholder form but resolves the site through
                    // _site.GetWapUrl instead of GetUrl.
                    siteParts = aDataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            return aDataPaging;
        }
        /// <summary>
        /// Search version of the media list. It uses the same channel and flag filter, narrows it
        /// by keywords and a creation date range, and then counts, pages and rewrites the rows just
        /// as the overload above does.
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection aConnection = GetConnection(siteID);
            // Base clause identical to the unfiltered media overload; the keyword and date
            // conditions below are appended to it with and.
            string aWhere = "IsMedia=" + DBUtility.FieldValue.Bool(aConnection.Type, true) + " and ChannelID in(" + DBUtility.FieldValue.Ints(aConnection.Type, channelIDs) + ") and IsDeleted=" + DBUtility.FieldValue.Bool(aConnection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(aConnection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(aConnection.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(aConnection.Type, isPublished);
            string[] keys;
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-term search. Without one, the whole keyword is a
                // single term, spaces included.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so "a,,b" gives two terms and "a," gives one. A
                    // keyword made only of commas gives none and adds no keyword condition at all.
                    keys = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keys != null && keys.Length > 0)
                    {
                        // All terms across all four columns sit in one bracketed group of or
                        // conditions, so a row matches when any term occurs in any of Title,
                        // Author, Tags or Summary. With terms a and b the group reads Title like
                        // %a% or Title like %b%, followed by the Author, Tags and Summary pairs.
                        aWhere += " and (";
                        for (int i = 0; i < keys.Length; i++)
                        {
                            // Only the first Title condition has no leading or, which keeps the
                            // group valid; the later loops rely on this and always prefix or.
                            if (i == 0)
                            {
                                aWhere += "Title like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                            }
                            else
                            {
                                aWhere += " or Title like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keys.Length; i++)
                        {
                            aWhere += " or Author like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                        }
                        for (int i = 0; i < keys.Length; i++)
                        {
                            aWhere += " or Tags like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                        }
                        for (int i = 0; i < keys.Length; i++)
                        {
                            aWhere += " or Summary like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                        }
                        // Closes the group opened before the Title loop; without it the brackets
                        // in the statement are unbalanced.
                        aWhere += ")";
                    }
                }
                else
                {
                    // Single-term form: the term passes through FieldValue.Format, is wrapped in %
                    // wildcards and quoted by FieldValue.String, and is then matched against the
                    // same four columns.
                    aWhere += " and (Title like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + " or Author like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + " or Tags like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + " or Summary like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + ")";
                }
            }
            if (minCreateDate != null && maxCreateDate != null)
            {
                // SQL between includes both ends, so rows created exactly at minCreateDate or at
                // maxCreateDate fall inside the range.
                aWhere += " and CreateDate between " + DBUtility.FieldValue.DateTime(aConnection.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(aConnection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                aWhere += " and CreateDate>=" + DBUtility.FieldValue.DateTime(aConnection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                aWhere += " and CreateDate<=" + DBUtility.FieldValue.DateTime(aConnection.Type, maxCreateDate);
            }
            // The count uses the full clause, keywords and dates included, so the page total
            // describes the filtered result and not the whole channel list.
            string aSqlString = DBUtility.SqlString.SelectValue(aConnection.Type, "Quote" + siteID, "count(ID)", aWhere, "", "ID");
            int aCount = aConnection.SelectInt(aSqlString);
            aSqlString = DBUtility.SqlString.SelectPaging(aConnection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", aWhere, order, false, pageSize, pageNo, aCount, "ID");
            // As in the first overload, pageNo comes before pageSize in this call.
            DataPaging aDataPaging = aConnection.SelectPaging(aSqlString, aCount, pageNo, pageSize);
            if (aDataPaging != null)
            {
                string serverUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                for (int i = 0; i < aDataPaging.Value.Rows.Count; i++)
                {
                    serverUrl = aDataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        fileParts = serverUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // Same file placeholder rewrite as in the unfiltered overload, so a
                        // malformed ImageUrl throws here too.
                        aDataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        // Url and WapUrl are resolved per row from their own site ID, so rows in
                        // one page may point at different sites.
                        aDataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            return aDataPaging;
        }
        public DataPaging GetOtherPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            return null;
        }
        public DataPaging GetOtherPaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetOtherPaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            return null;
        }
        /// <summary>
        /// Lists a site's entries flagged IsOther, filtered only by IsDeleted. Channel, check, pass
        /// and publish state are not part of this query, so entries in all of those states appear
        /// together.
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection aConnection = GetConnection(siteID);
            // Only two conditions here; there is no channel list, so an empty channel set cannot
            // arise for this list.
            string aWhere = "IsOther=" + DBUtility.FieldValue.Bool(aConnection.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(aConnection.Type, isDeleted);
            string aSqlString = DBUtility.SqlString.SelectValue(aConnection.Type, "Quote" + siteID, "count(ID)", aWhere, "", "ID");
            int aCount = aConnection.SelectInt(aSqlString);
            // Same column list and default order as the media lists, so callers can read media
            // pages and other pages in the same way.
            aSqlString = DBUtility.SqlString.SelectPaging(aConnection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", aWhere, order, false, pageSize, pageNo, aCount, "ID");
            DataPaging aDataPaging = aConnection.SelectPaging(aSqlString, aCount, pageNo, pageSize);
            if (aDataPaging != null)
            {
                string serverUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                for (int i = 0; i < aDataPaging.Value.Rows.Count; i++)
                {
                    // For these entries the file placeholder is read from ImageUrl, as in the
                    // other lists, in the "{$file<a>-<b>}<path>" form.
                    serverUrl = aDataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        fileParts = serverUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The text after the closing brace becomes the tail of the address that
                        // _server.GetUrl returns for the two IDs.
                        aDataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        // A Url with no placeholder keeps its stored value, as in the media lists.
                        aDataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            return aDataPaging;
        }
        /// <summary>
        /// Keyword and date search over the IsOther entries, with IsDeleted as the only flag. The
        /// search clause is built the same way as in the media search.
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetOtherPaging(siteID, isDeleted, order, pageSize, pageNo);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection aConnection = GetConnection(siteID);
            // The keyword and date conditions are appended to this two-condition base with and.
            string aWhere = "IsOther=" + DBUtility.FieldValue.Bool(aConnection.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(aConnection.Type, isDeleted);
            string[] keys;
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // With k terms the group holds 4k like conditions, k per column; two terms
                    // give eight.
                    keys = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keys != null && keys.Length > 0)
                    {
                        aWhere += " and (";
                        for (int i = 0; i < keys.Length; i++)
                        {
                            if (i == 0)
                            {
                                aWhere += "Title like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                            }
                            else
                            {
                                aWhere += " or Title like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keys.Length; i++)
                        {
                            aWhere += " or Author like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                        }
                        for (int i = 0; i < keys.Length; i++)
                        {
                            aWhere += " or Tags like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                        }
                        for (int i = 0; i < keys.Length; i++)
                        {
                            aWhere += " or Summary like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keys[i]) + "%");
                        }
                        aWhere += ")";
                    }
                }
                else
                {
                    // One term produces exactly four like conditions inside a single bracketed
                    // group.
                    aWhere += " and (Title like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + " or Author like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + " or Tags like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + " or Summary like " + DBUtility.FieldValue.String(aConnection.Type, "%" + DBUtility.FieldValue.Format(aConnection.Type, keyword) + "%") + ")";
                }
            }
            if (minCreateDate != null && maxCreateDate != null)
            {
                // Both bounds are inclusive here as well.
                aWhere += " and CreateDate between " + DBUtility.FieldValue.DateTime(aConnection.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(aConnection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                aWhere += " and CreateDate>=" + DBUtility.FieldValue.DateTime(aConnection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                aWhere += " and CreateDate<=" + DBUtility.FieldValue.DateTime(aConnection.Type, maxCreateDate);
            }
            // Count and page queries share aWhere, so the keyword group limits both the total and
            // the rows.
            string aSqlString = DBUtility.SqlString.SelectValue(aConnection.Type, "Quote" + siteID, "count(ID)", aWhere, "", "ID");
            int aCount = aConnection.SelectInt(aSqlString);
            aSqlString = DBUtility.SqlString.SelectPaging(aConnection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", aWhere, order, false, pageSize, pageNo, aCount, "ID");
            DataPaging aDataPaging = aConnection.SelectPaging(aSqlString, aCount, pageNo, pageSize);
            if (aDataPaging != null)
            {
                string serverUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                for (int i = 0; i < aDataPaging.Value.Rows.Count; i++)
                {
                    serverUrl = aDataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        fileParts = serverUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The IDs in ImageUrl come from the stored placeholder, not from siteID,
                        // so an image can resolve through another site's server entry.
                        aDataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            return aDataPaging;
        }
        /// <summary>
        /// IsOther list filtered by IsDeleted, IsChecked and IsPassed, each matched exactly. Unlike
        /// the media lists, IsPublished is not filtered, so published and unpublished entries both
        /// appear.
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection aConnection = GetConnection(siteID);
            // Three flag conditions joined with and on top of IsOther; there is no keyword or date
            // filter in this overload.
            string aWhere = "IsOther=" + DBUtility.FieldValue.Bool(aConnection.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(aConnection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(aConnection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(aConnection.Type, isPassed);
            string aSqlString = DBUtility.SqlString.SelectValue(aConnection.Type, "Quote" + siteID, "count(ID)", aWhere, "", "ID");
            int aCount = aConnection.SelectInt(aSqlString);
            aSqlString = DBUtility.SqlString.SelectPaging(aConnection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", aWhere, order, false, pageSize, pageNo, aCount, "ID");
            DataPaging aDataPaging = aConnection.SelectPaging(aSqlString, aCount, pageNo, pageSize);
            if (aDataPaging != null && aDataPaging != null)
            {
                string serverUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Same rewrite loop as the other lists: ImageUrl goes through _server, and Url and
                // WapUrl go through _site, each only when its placeholder is present.
                for (int i = 0; i < aDataPaging.Value.Rows.Count; i++)
                {
                    serverUrl = aDataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        fileParts = serverUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        aDataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = aDataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        aDataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
            }
            // Returns null when the connection gave no page, otherwise the page with its URLs
            // rewritten.
            return aDataPaging;
        }
    }
}
