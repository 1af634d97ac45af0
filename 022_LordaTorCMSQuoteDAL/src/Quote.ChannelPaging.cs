/*
 * Builds paged listings from a site's Quote table (named "Quote" plus the site ID), filtered by
 * review-state flags and optionally by channel, keyword and creation-date range. Each
 * keyword-and-date overload falls back to its plainer overload when no keyword and neither date is
 * given. Otherwise every overload runs the same steps: Load(siteID), a default sort, the site
 * connection, a WHERE text, a count query, then a page query that takes that count. The WHERE text
 * is assembled as a string, with each value passed through the FieldValue helpers for the
 * connection's database type. After the fetch, three passes over the returned rows replace stored
 * placeholders in Url, WapUrl and ImageUrl with full addresses from the _site and _server lookups.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
    /// <summary>
    /// 数据访问类:Quote
    /// </summary>
    public partial class Quote
    {
        #region  分类句子
        /// <summary>
        /// 分页获取句子
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // default(DateTime) means "no bound". With no keyword and neither bound there is
            // nothing beyond the flags to filter on, so the call goes to the overload that takes
            // only the flags, order and paging arguments, with the same values passed through.
            if (string.IsNullOrEmpty(keyword) && minCreateDate==default(DateTime) && maxCreateDate == default(DateTime))
            {
                // That overload's result is returned unchanged, and none of the steps below run.
                return GetPaging(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished,order, pageSize, pageNo);
            }
            // Load(siteID) runs before the connection is fetched and before _site and _server are
            // used for URL expansion further down.
            Load(siteID);
            // A null or empty order falls back to pinned rows first (TopNumber ascending), then
            // newest CreateDate, with ID descending as the last tie-break so rows with equal dates
            // keep a fixed order across pages.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // conn.Type goes to every FieldValue and SqlString call below, so each literal and
            // each statement is built for the kind of database this site's connection uses.
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);
            // In this site-wide overload the clause starts with the four state flags and has no
            // channel condition.
            string strWhere = "IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);
            // The keyword is optional here because this point is also reached when only a date
            // bound is set.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-term search. Each term is matched against Title,
                // Author, Tags and Summary, and a row qualifies if any term appears in any of
                // those columns.
                if (keyword.IndexOf(',')>-1)
                {
                    // RemoveEmptyEntries drops blanks, so "a,,b" gives two terms and "a," gives
                    // one. Terms are not trimmed, so "a, b" keeps the space in " b".
                    string[] keywordArr = keyword.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                    // A keyword made only of commas gives zero terms. The whole group is then
                    // skipped, and only the flag and date conditions apply.
                    if (keywordArr != null && keywordArr.Length>0)
                    {
                        // The terms go into one parenthesised OR group, so the group joins the
                        // preceding and-conditions as a single condition.
                        strWhere+=" and (";
                        for (int i=0;i<keywordArr.Length;i++)
                        {
                            // Only the very first predicate in the group has no leading "or". This
                            // is why the Title loop runs first; the later loops can always prefix
                            // "or" because at least one term exists.
                            if (i == 0)
                            {
                                // Each term goes through FieldValue.Format, gets % on both sides
                                // for a contains match, and is then made into a literal by
                                // FieldValue.String.
                                strWhere += "Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }   
                            else
                            {
                                strWhere += " or Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                        }
                        // For "a,b" the group holds Title like a, Title like b, Author like a,
                        // Author like b, and then the same pairs for Tags and Summary, eight
                        // predicates in all. n terms give 4n predicates.
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Summary like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }
                        // Closes the group. This sits inside the term-count check, so every opened
                        // parenthesis is closed.
                        strWhere += ")";
                    }
                }
                else
                {
                    // Without a comma the keyword is used whole, spaces included, as one
                    // contains-match across the same four columns. For example, "spring rain"
                    // matches only that exact substring.
                    strWhere += " and (Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }
            // Both bounds give "between", which includes both ends. Only a minimum gives >=, only
            // a maximum gives <=, and neither adds nothing. A maximum earlier than the minimum is
            // passed on as given.
            if (minCreateDate!=default(DateTime) && maxCreateDate!=default(DateTime))
            {
                strWhere+=" and CreateDate between "+LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate)+" and "+LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != default(DateTime))
            {
                strWhere+=" and CreateDate<="+LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            // The count uses exactly the same WHERE text as the page query, so total agrees with
            // the rows being paged. For siteID 3 both statements target table Quote3.
            string sqlText = LordaTor.DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
            // total must be known before the page query is built, because SelectPaging takes it as
            // an argument.
            int total = conn.SelectInt(sqlText);
            // The column list is the same in every overload. Url, WapUrl and ImageUrl must stay in
            // it, because the passes below read and rewrite them.
            sqlText = LordaTor.DBUtility.SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, total, "ID");
            // pageNo and pageSize are passed on here without any checks.
            LordaTor.DataPaging paging = conn.SelectPaging(sqlText, total, pageNo, pageSize);
            
            // A null result is returned as it is, and the URL passes are skipped.
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Url values stored as "{$site<id>}<path>" are expanded. "{$site5}/news/1.html"
                // splits on "{$site" and "}" into "5" and "/news/1.html", and becomes
                // _site.GetUrl(5) followed by "/news/1.html".
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only exactly two parts are rewritten. A plain address gives one part, an
                    // empty or null value gives none, and a placeholder with no path after it
                    // gives one, so all of these stay unchanged. A non-numeric id in a two-part
                    // value still throws from int.Parse.
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
                // The same expansion for the mobile address, using _site.GetWapUrl instead of
                // GetUrl.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }

                // ImageUrl values of the form "{$file<a>-<b>}<path>" are expanded.
                // "{$file2-7}/up/a.jpg" gives "2-7" and "/up/a.jpg". The first part splits on '-'
                // into 2 and 7, and the value becomes _server.GetUrl(2, 7) followed by
                // "/up/a.jpg".
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    // Empty values are skipped. Unlike the Url passes there is no part-count
                    // check, so any non-empty value must have that shape, or the indexing or
                    // int.Parse throws and the whole call fails.
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            
            // The rows are edited in place, so the caller gets full addresses where the table
            // stores placeholders.
            return paging;
        }

        
        /// <summary>
        /// 分页获取句子
        /// </summary>
        public DataPaging GetPaging(int siteID,int channelID,bool isReadChildChannel,bool isDeleted,bool isChecked,bool isPassed,string order,int pageSize,int pageNo)
        {
            // Channel-scoped listing without keyword, date or published filter. It follows the
            // same steps as the site-wide overload, but the clause starts with the channel and
            // checks only the deleted, checked and passed flags, so both published and unpublished
            // rows come back.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);
            string strWhere = null;
            // With isReadChildChannel, the channel condition becomes an in-list of the IDs that
            // _channel.GetChildIDs returns for this site and channel, formatted by
            // FieldValue.Ints. Otherwise only rows whose ChannelID equals channelID match.
            if (isReadChildChannel)
            {
                strWhere = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                strWhere = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
            }
            // No IsPublished term here. The keyword overload that falls back to this one checks
            // the same three flags, so its two paths filter alike.
            strWhere += " and IsDeleted="+LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted)+" and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed);
            // As in every overload, the count runs first with the same clause, and its result
            // feeds the page query below.
            string sqlText = LordaTor.DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
            int total = conn.SelectInt(sqlText);
            sqlText = LordaTor.DBUtility.SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, total, "ID");
            // SelectPaging gets the same total, pageNo and pageSize that went into building the
            // statement.
            LordaTor.DataPaging paging = conn.SelectPaging(sqlText, total, pageNo, pageSize);
            
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The three URL passes repeat the site-wide overload's logic. A change to the
                // placeholder format has to be made in each overload's copy.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
                
                // ImageUrl here has the same "{$file<a>-<b>}" rule and the same need for a
                // well-formed non-empty value.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            
            // The returned paging carries the expanded addresses, or is null if SelectPaging gave
            // null.
            return paging;
        }

        /// <summary>
        /// 分页获取句子
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // Keyword-and-date variant of the three-flag channel listing. With no keyword and
            // neither date bound, it returns the three-flag overload's result directly.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            // From here on the steps mirror the site-wide keyword overload, with the channel
            // condition placed at the front of the clause.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);

            string strWhere = null;
            // The child-channel choice works as in the three-flag overload: an in-list from
            // _channel.GetChildIDs, or an exact ChannelID match.
            if (isReadChildChannel)
            {
                strWhere = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                strWhere = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
            }
            // Three flags only, matching the overload this one falls back to.
            strWhere += " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed);
            // This point can be reached with only dates set, so the keyword group is optional.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // "tea,,cup" gives the terms "tea" and "cup". ",tea" gives only "tea", and
                    // that single term still goes through the multi-term loops.
                    string[] keywordArr = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // An all-comma keyword leaves zero terms, and then no keyword group is added.
                    if (keywordArr != null && keywordArr.Length > 0)
                    {
                        strWhere += " and (";
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            if (i == 0)
                            {
                                // The first Title predicate has no "or", so the group always opens
                                // with a bare predicate.
                                strWhere += "Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                            else
                            {
                                strWhere += " or Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Summary like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }
                        // The group is closed only where it was opened, inside the term-count
                        // check.
                        strWhere += ")";
                    }
                }
                else
                {
                    // A keyword without a comma is matched whole against the four columns in one
                    // group.
                    strWhere += " and (Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }
            // Same bound handling as above. With minCreateDate set and maxCreateDate left at
            // default, for example, only rows created on or after that moment match.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            // Counting with the identical clause keeps total consistent with the rows returned for
            // the page.
            string sqlText = LordaTor.DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
            int total = conn.SelectInt(sqlText);
            sqlText = LordaTor.DBUtility.SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, total, "ID");
            // The page query runs only after total is known.
            LordaTor.DataPaging paging = conn.SelectPaging(sqlText, total, pageNo, pageSize);

            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The Url and WapUrl passes expand "{$site<id>}" prefixes and leave values that do
                // not split into exactly two parts alone.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }

                // ImageUrl expansion requires every non-empty value to carry a "{$file<a>-<b>}"
                // prefix.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            
            // The rows come back with their addresses already expanded.
            return paging;
        }

        /// <summary>
        /// 分页获取句子
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Four-flag channel listing without keyword or date. It works like the three-flag
            // overload but also filters on IsPublished.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);

            string strWhere = null;
            if (isReadChildChannel)
            {
                // The in-list holds whatever _channel.GetChildIDs returns for this site and
                // channel.
                strWhere = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                strWhere = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
            }
            // IsPublished is the fourth flag and the only difference from the three-flag channel
            // clause.
            strWhere += " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);
            // The count and page queries share this clause and the table "Quote" plus the site ID.
            string sqlText = LordaTor.DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
            int total = conn.SelectInt(sqlText);
            sqlText = LordaTor.DBUtility.SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, total, "ID");
            // The total from the count query is passed in here as well as into the statement.
            LordaTor.DataPaging paging = conn.SelectPaging(sqlText, total, pageNo, pageSize);

            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The Url, WapUrl and ImageUrl passes follow the same placeholder rules as in the
                // other overloads.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }

                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            
            // The paging object is returned with its rows rewritten in place.
            return paging;
        }

        /// <summary>
        /// 分页获取句子
        /// </summary>
        public DataPaging GetPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // Full filter set: channel, four flags, keyword and date range. With no keyword and no
            // date bound, it falls back to the four-flag channel overload.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            // The steps from here match the other keyword overloads, with the channel condition
            // first and all four flags.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);

            string strWhere = null;
            if (isReadChildChannel)
            {
                // The child-channel in-list or the exact ChannelID match is chosen the same way as
                // in the other channel overloads.
                strWhere = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                strWhere = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
            }
            // All four state flags are required to match, in addition to the channel.
            strWhere += " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // With a comma, each non-empty term is matched against all four columns; "x,y,z"
                // gives twelve OR'd predicates.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywordArr = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Zero terms after splitting means no keyword group at all.
                    if (keywordArr != null && keywordArr.Length > 0)
                    {
                        strWhere += " and (";
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            // The first Title predicate is bare, and every later predicate is
                            // prefixed with "or".
                            if (i == 0)
                            {
                                strWhere += "Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                            else
                            {
                                strWhere += " or Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            strWhere += " or Summary like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }
                        // The group is closed inside the term-count check.
                        strWhere += ")";
                    }
                }
                else
                {
                    // A single keyword is matched whole, as one substring, across Title, Author,
                    // Tags and Summary.
                    strWhere += " and (Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }
            // The date bound rules are the same: "between" when both are set, a one-sided
            // comparison when only one is set.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != default(DateTime))
            {
                strWhere += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            // The count runs with the final clause, keyword and dates included, before paging.
            string sqlText = LordaTor.DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
            int total = conn.SelectInt(sqlText);
            sqlText = LordaTor.DBUtility.SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, total, "ID");
            // The page query uses the total from the count query.
            LordaTor.DataPaging paging = conn.SelectPaging(sqlText, total, pageNo, pageSize);

            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Only two-part "{$site<id>}<path>" values are rewritten, for both Url and WapUrl.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    siteParts = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                }

                // A non-empty ImageUrl without the "{$file<a>-<b>}" shape throws here, and the
                // whole call fails.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            
            // Returns the page with full addresses, or null if SelectPaging gave null.
            return paging;
        }
        #endregion
    }
}
