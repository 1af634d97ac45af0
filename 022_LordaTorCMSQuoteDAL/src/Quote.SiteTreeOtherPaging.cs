/*
 * Builds one page of quote rows flagged IsOther from a per-site table, filtered by state flags
 * and, in some overloads, by channel, keyword and creation date. Each method builds a where string
 * from values formatted for the connection's database type, counts the matching rows, then runs
 * the page query with the same where string and that total. The keyword and date overloads can
 * first hand the call to a matching shorter overload. Before returning, each row's Url, WapUrl and
 * ImageUrl placeholders are replaced with real addresses through the class's shared _site and
 * _server objects, and the channel overloads also use _channel.
 */
using System;
using LordaTor.DBUtility;
using LordaTor;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSQuote.DAL
{
	//{$class:Quote}
	public partial class Quote
	{
        //{$method:Quote.GetOtherPaging(int,bool,bool,bool,string,DateTime,DateTime,string,int,int)}
        /// <summary>
        /// 获得[站点编号]、[是删除？]、[是审核？]、[是发布？]、[关键字]、[最小创建时间]、[最大创建时间]、[排序]、[当前尺寸]、[当前页码]的分页信息
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // The call goes to the shorter overload only when keyword is empty and both date
            // comparisons hold. Otherwise the full filter below is built from the same site,
            // flags, order and paging values.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return this.GetOtherPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            // Load(siteID) runs first, before the connection is obtained and before the _site,
            // _server and _channel lookups later in the method.
            this.Load(siteID);
            // An empty order puts the lowest TopNumber first, then the newest rows. ID desc breaks
            // ties between equal dates, so rows keep a stable position from one page request to
            // the next.
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            // The connection's Type is passed to every FieldValue and SqlString call below. It
            // decides how flags, strings, dates and the paging SQL are written, so it must exist
            // before the where clause is built.
            Connection _f_connection = this.GetConnection(siteID);
            // Every query in this method requires IsOther to be true. This overload also matches
            // IsDeleted, IsChecked and IsPassed exactly, but it puts no condition on IsPublished.
            string sqlIf = "IsOther=" + FieldValue.Bool(_f_connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(_f_connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(_f_connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(_f_connection.Type, isPassed);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-keyword search. A keyword without commas takes the
                // single-term branch further down.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blank pieces, so "a,,b" gives ["a","b"]. A keyword
                    // of only commas, such as ",", gives an empty array, and no keyword group is
                    // added at all.
                    string[] keyWords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyWords != null && keyWords.Length > 0)
                    {
                        // The opening parenthesis keeps every OR term inside one group. Without
                        // it, the ORs would bind loosely against the flag conditions joined by
                        // "and", and rows in the wrong state could match.
                        sqlIf += " and (";
                        for (int i = 0; i < keyWords.Length; i++)
                        {
                            // Only the first Title term goes in without " or ", because it
                            // directly follows the opening parenthesis.
                            if (i == 0)
                                sqlIf += "Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                            else
                                sqlIf += " or Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        }
                        // The Author, Tags and Summary loops always start with " or ". They depend
                        // on the Title loop having already written the first term, so they must
                        // stay after it.
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Author like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Tags like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Summary like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        // For "red,blue" the group reads Title like %red% or Title like %blue%,
                        // then the same pair for Author, Tags and Summary: eight terms in all.
                        // FieldValue.Format is applied to each keyword before the % wildcards are
                        // added around it.
                        sqlIf += ")";
                    }
                }
                else
                {
                    // A single keyword is matched as a substring in any of the four text columns,
                    // inside one parenthesized group.
                    sqlIf += " and (" + "Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Summary like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + ")";
                }
            }
            // With both bounds the range uses between, which includes both ends. The single-bound
            // branches give an open-ended range on one side.
            if (minCreateDate != null && maxCreateDate != null)
                sqlIf += " and CreateDate between " + FieldValue.DateTime(_f_connection.Type, minCreateDate) + " and " + FieldValue.DateTime(_f_connection.Type, maxCreateDate);
            else if (minCreateDate != null)
                sqlIf += " and CreateDate>=" + FieldValue.DateTime(_f_connection.Type, minCreateDate);
            else if (maxCreateDate != null)
                sqlIf += " and CreateDate<=" + FieldValue.DateTime(_f_connection.Type, maxCreateDate);
            // Each site has its own table, named "Quote" plus the site number, for example Quote3
            // for site 3. This first query counts the rows matching the exact where string that
            // the page query will use.
            string sql = SqlString.SelectValue(_f_connection.Type, "Quote" + siteID, "count(ID)", sqlIf, "", "ID");
            // The total row count is read before the page query because both SelectPaging calls
            // below need it.
            int _f_top = _f_connection.SelectInt(sql);
            // The column list must include Url, WapUrl and ImageUrl, because the rewriting loop
            // reads those columns by name.
            sql = SqlString.SelectPaging(_f_connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlIf, order, false, pageSize, pageNo, _f_top, "ID");
            // The total is passed again here with pageNo and pageSize so the returned DataPaging
            // can carry paging details along with the rows.
            DataPaging data = _f_connection.SelectPaging(sql, _f_top, pageNo, pageSize);
            // A null result is returned as it is. Rewriting only happens when rows came back.
            if (data != null)
            {
                // These locals are reused for every row rather than declared inside the loop.
                string otherUrl = null;
                string[] refs = null;
                string[] filePath = null;
                string[] path = null;
                for (int i = 0; i < data.Value.Rows.Count; i++)
                {
                    // A database null in ImageUrl turns into an empty string through ToString, so
                    // it is treated like an empty value.
                    otherUrl = data.Value.Rows[i]["ImageUrl"].ToString();
                    #region OtherUrl
                    // An empty ImageUrl is left unchanged, so rows without an image never reach
                    // the file server lookup.
                    if (!string.IsNullOrEmpty(otherUrl))
                    {
                        // Splitting on both "{$file" and "}" with empty entries removed turns
                        // "{$file4-9}/pic/a.png" into ["4-9", "/pic/a.png"].
                        refs = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The "4-9" piece splits into ["4", "9"], and the result becomes
                        // _server.GetUrl(4, 9) + "/pic/a.png". A non-empty ImageUrl must have this
                        // form. Otherwise int.Parse throws, or a missing piece throws an index
                        // error, and the whole page read fails.
                        filePath = refs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The row is overwritten in place, so callers receive real addresses.
                        // Saving this table back would store addresses instead of placeholders.
                        data.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(filePath[0]), int.Parse(filePath[1])) + refs[1];
                    }
                    #endregion
                    #region Url
                    // "{$site12}/news/1.html" splits into ["12", "/news/1.html"], and the result
                    // becomes _site.GetUrl(12) + "/news/1.html".
                    path = data.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a split into exactly two pieces is rewritten. A plain address gives one
                    // piece, an empty value gives none, and "{$site12}" with nothing after it
                    // gives one piece, so each of these stays as stored. The first piece must
                    // still parse as an int.
                    if (path.Length == 2)
                        data.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(path[0])) + path[1];
                    #endregion
                    #region WapUrl
                    // WapUrl follows the same placeholder rule, but it takes the site's WAP
                    // address from _site.GetWapUrl.
                    path = data.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(path[0])) + path[1];
                    #endregion
                }
            }
            // The caller gets either null or the page with every row's addresses already resolved.
            return data;
        }

        //{$method:Quote.GetOtherPaging(int,bool,bool,bool,bool,bool,string,int,int)}
        /// <summary>
        /// 获得[站点编号]、[是过滤子站点？]、[是删除？]、[是审核？]、[是发布？]、[是发布？]、[排序]、[当前范围]、[当前页码]的分页信息
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // This is the target of the keyword-and-date overload below when no extra filter
            // applies. Its flow matches the method above except for the where clause.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            Connection _f_connection = this.GetConnection(siteID);
            // Unlike the first overload, this one also matches IsPublished, so all four state
            // flags must equal the arguments exactly.
            string sqlIf = "IsOther=" + FieldValue.Bool(_f_connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(_f_connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(_f_connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(_f_connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(_f_connection.Type, isPublished);
            // The count and page queries share sqlIf, so the total always describes the same
            // filter as the returned rows.
            string sql = SqlString.SelectValue(_f_connection.Type, "Quote" + siteID, "count(ID)", sqlIf, "", "ID");
            int _f_top = _f_connection.SelectInt(sql);
            sql = SqlString.SelectPaging(_f_connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlIf, order, false, pageSize, pageNo, _f_top, "ID");
            DataPaging data = _f_connection.SelectPaging(sql, _f_top, pageNo, pageSize);
            if (data != null)
            {
                string otherUrl = null;
                string[] refs = null;
                string[] filePath = null;
                string[] path = null;
                for (int i = 0; i < data.Value.Rows.Count; i++)
                {
                    otherUrl = data.Value.Rows[i]["ImageUrl"].ToString();
                    #region OtherUrl
                    if (!string.IsNullOrEmpty(otherUrl))
                    {
                        // The same "{$fileA-B}" rule applies: a non-empty ImageUrl without both
                        // integers and a trailing path stops the read with an exception.
                        refs = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        filePath = refs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        data.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(filePath[0]), int.Parse(filePath[1])) + refs[1];
                    }
                    #endregion
                    #region Url
                    // Url and WapUrl are resolved through _site exactly as in the first overload.
                    path = data.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(path[0])) + path[1];
                    #endregion
                    #region WapUrl
                    path = data.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(path[0])) + path[1];
                    #endregion
                }
            }
            // Returns the rewritten page, or null when SelectPaging returned null.
            return data;
        }

        //{$method:Quote.GetOtherPaging(int,bool,bool,bool,bool,bool,string,DateTime,DateTime,string,int,int)}
        /// <summary>
        /// 获得[站点编号]、[是过滤子站点？]、[是删除？]、[是审核？]、[是发布？]、[是发布？]、[关键字]、[最小创建时间]、[最大创建时间]、[排序]、[当前尺寸]、[当前页码]的分页信息
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // The hand-off goes to the overload with isPublished, so the fallback keeps the
            // IsPublished condition.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return this.GetOtherPaging(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            Connection _f_connection = this.GetConnection(siteID);
            // The base condition is IsOther true plus all four state flags. The keyword and date
            // parts below are appended to it with "and".
            string sqlIf = "IsOther=" + FieldValue.Bool(_f_connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(_f_connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(_f_connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(_f_connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(_f_connection.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // Comma splitting, the parenthesized OR group and the column order all follow
                    // the same rules as the first overload.
                    string[] keyWords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyWords != null && keyWords.Length > 0)
                    {
                        sqlIf += " and (";
                        for (int i = 0; i < keyWords.Length; i++)
                        {
                            if (i == 0)
                                sqlIf += "Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                            else
                                sqlIf += " or Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        }
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Author like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Tags like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Summary like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        // The closing parenthesis is only added inside the keyWords.Length check,
                        // so the opening and closing brackets always come in pairs.
                        sqlIf += ")";
                    }
                }
                else
                {
                    sqlIf += " and (" + "Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Summary like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + ")";
                }
            }
            // The date conditions come after the keyword group, so a range limits the rows that
            // match any keyword.
            if (minCreateDate != null && maxCreateDate != null)
                sqlIf += " and CreateDate between " + FieldValue.DateTime(_f_connection.Type, minCreateDate) + " and " + FieldValue.DateTime(_f_connection.Type, maxCreateDate);
            else if (minCreateDate != null)
                sqlIf += " and CreateDate>=" + FieldValue.DateTime(_f_connection.Type, minCreateDate);
            else if (maxCreateDate != null)
                sqlIf += " and CreateDate<=" + FieldValue.DateTime(_f_connection.Type, maxCreateDate);
            // The count uses the fully built sqlIf, including the keyword and date parts, so
            // paging totals reflect the narrowed result.
            string sql = SqlString.SelectValue(_f_connection.Type, "Quote" + siteID, "count(ID)", sqlIf, "", "ID");
            int _f_top = _f_connection.SelectInt(sql);
            sql = SqlString.SelectPaging(_f_connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlIf, order, false, pageSize, pageNo, _f_top, "ID");
            DataPaging data = _f_connection.SelectPaging(sql, _f_top, pageNo, pageSize);
            if (data != null)
            {
                string otherUrl = null;
                string[] refs = null;
                string[] filePath = null;
                string[] path = null;
                for (int i = 0; i < data.Value.Rows.Count; i++)
                {
                    otherUrl = data.Value.Rows[i]["ImageUrl"].ToString();
                    #region OtherUrl
                    if (!string.IsNullOrEmpty(otherUrl))
                    {
                        refs = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        filePath = refs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The file server address is built from the two integers before "}", with
                        // the remaining path appended unchanged.
                        data.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(filePath[0]), int.Parse(filePath[1])) + refs[1];
                    }
                    #endregion
                    #region Url
                    path = data.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(path[0])) + path[1];
                    #endregion
                    #region WapUrl
                    path = data.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(path[0])) + path[1];
                    #endregion
                }
            }
            // Returns the rewritten page, or null when nothing was read.
            return data;
        }

        //{$method:Quote.GetOtherPaging(int,int,bool,bool,bool,bool,string,int,int)}
        /// <summary>
        /// 获得[站点编号]、[当前栏目编号]、[是过滤子栏目？]、[是删除？]、[是审核？]、[是发布？]、[排序]、[当前尺寸]、[当前页码]的分页信息
        /// </summary>
        public DataPaging GetOtherPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // This channel overload is the fallback target for the channel keyword overload below.
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            Connection _f_connection = this.GetConnection(siteID);
            // With isReadChildChannel true, the condition becomes ChannelID in(...) over the ids
            // from _channel.GetChildIDs(siteID, channelID), written by FieldValue.Ints. Otherwise
            // it is a single equality, for example ChannelID=5. This overload checks IsDeleted,
            // IsChecked and IsPassed but not IsPublished.
            string sqlIf = "IsOther=" + FieldValue.Bool(_f_connection.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(_f_connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(_f_connection.Type, channelID)) + " and IsDeleted=" + FieldValue.Bool(_f_connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(_f_connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(_f_connection.Type, isPassed);
            // The channel condition is part of sqlIf, so the count and the page cover the same
            // channel set.
            string sql = SqlString.SelectValue(_f_connection.Type, "Quote" + siteID, "count(ID)", sqlIf, "", "ID");
            int _f_top = _f_connection.SelectInt(sql);
            sql = SqlString.SelectPaging(_f_connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlIf, order, false, pageSize, pageNo, _f_top, "ID");
            DataPaging data = _f_connection.SelectPaging(sql, _f_top, pageNo, pageSize);
            if (data != null)
            {
                string otherUrl = null;
                string[] refs = null;
                string[] filePath = null;
                string[] path = null;
                // The per-row rewriting of ImageUrl, Url and WapUrl is the same as in the site
                // overloads.
                for (int i = 0; i < data.Value.Rows.Count; i++)
                {
                    otherUrl = data.Value.Rows[i]["ImageUrl"].ToString();
                    #region OtherUrl
                    if (!string.IsNullOrEmpty(otherUrl))
                    {
                        refs = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        filePath = refs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        data.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(filePath[0]), int.Parse(filePath[1])) + refs[1];
                    }
                    #endregion
                    #region Url
                    path = data.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(path[0])) + path[1];
                    #endregion
                    #region WapUrl
                    path = data.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(path[0])) + path[1];
                    #endregion
                }
            }
            // Returns the page for the chosen channel scope, or null.
            return data;
        }

        //{$method:Quote.GetOtherPaging(int,int,bool,bool,bool,bool,string,DateTime,DateTime,string,int,int)}
        public DataPaging GetOtherPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // The fallback passes channelID and isReadChildChannel unchanged, so the channel scope
            // is the same whichever overload builds the query.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return this.GetOtherPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            this.Load(siteID);
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            Connection _f_connection = this.GetConnection(siteID);
            // The channel condition comes first here, then the flags. Keyword and date terms are
            // appended after it, so every one of them is also limited to the chosen channels.
            string sqlIf = "IsOther=" + FieldValue.Bool(_f_connection.Type, true) + " and ChannelID" + (isReadChildChannel ? " in(" + FieldValue.Ints(_f_connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")" : "=" + FieldValue.Int(_f_connection.Type, channelID)) + " and IsDeleted=" + FieldValue.Bool(_f_connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(_f_connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(_f_connection.Type, isPassed);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // A keyword such as "news,sport" produces one grouped OR over Title, Author,
                    // Tags and Summary for each term, just as in the site overloads.
                    string[] keyWords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyWords != null && keyWords.Length > 0)
                    {
                        sqlIf += " and (";
                        for (int i = 0; i < keyWords.Length; i++)
                        {
                            if (i == 0)
                                sqlIf += "Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                            else
                                sqlIf += " or Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        }
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Author like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Tags like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        for (int i = 0; i < keyWords.Length; i++)
                            sqlIf += " or Summary like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyWords[i]) + "%");
                        // This closes the group opened by " and (" a few steps earlier. Any change
                        // to the loops must keep exactly one opening and one closing parenthesis.
                        sqlIf += ")";
                    }
                }
                else
                {
                    sqlIf += " and (" + "Title like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + " or Summary like " + FieldValue.String(_f_connection.Type, "%" + FieldValue.Format(_f_connection.Type, keyword) + "%") + ")";
                }
            }
            // Between includes both bounds, and a single-bound branch gives an open-ended range.
            if (minCreateDate != null && maxCreateDate != null)
                sqlIf += " and CreateDate between " + FieldValue.DateTime(_f_connection.Type, minCreateDate) + " and " + FieldValue.DateTime(_f_connection.Type, maxCreateDate);
            else if (minCreateDate != null)
                sqlIf += " and CreateDate>=" + FieldValue.DateTime(_f_connection.Type, minCreateDate);
            else if (maxCreateDate != null)
                sqlIf += " and CreateDate<=" + FieldValue.DateTime(_f_connection.Type, maxCreateDate);
            // The count query runs against the same per-site table and the complete sqlIf, so the
            // total matches the filtered channel rows.
            string sql = SqlString.SelectValue(_f_connection.Type, "Quote" + siteID, "count(ID)", sqlIf, "", "ID");
            int _f_top = _f_connection.SelectInt(sql);
            sql = SqlString.SelectPaging(_f_connection.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlIf, order, false, pageSize, pageNo, _f_top, "ID");
            DataPaging data = _f_connection.SelectPaging(sql, _f_top, pageNo, pageSize);
            if (data != null)
            {
                string otherUrl = null;
                string[] refs = null;
                string[] filePath = null;
                string[] path = null;
                for (int i = 0; i < data.Value.Rows.Count; i++)
                {
                    otherUrl = data.Value.Rows[i]["ImageUrl"].ToString();
                    #region OtherUrl
                    if (!string.IsNullOrEmpty(otherUrl))
                    {
                        refs = otherUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        filePath = refs[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The ImageUrl rewrite requires the "{$fileA-B}path" form for any
                        // non-empty value, as in every overload here.
                        data.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(filePath[0]), int.Parse(filePath[1])) + refs[1];
                    }
                    #endregion
                    #region Url
                    path = data.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 2)
                        data.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(path[0])) + path[1];
                    #endregion
                    #region WapUrl
                    path = data.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // WapUrl is only replaced when the split gives exactly a site number and a
                    // path.
                    if (path.Length == 2)
                        data.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(path[0])) + path[1];
                    #endregion
                }
            }
            // Returns the page with resolved addresses, or null when the page query returned
            // nothing.
            return data;
        }

    }
}
