/*
 * Reads the top rows of media articles from a site's own Article table and rewrites their link and
 * image columns into full addresses before returning them. All three GetMediaTop overloads follow
 * one path: call Load for the site, fall back to a default sort order, build a WHERE text from the
 * flag filters, run a top-N select through the site's connection, then walk the returned rows. The
 * keyword/date overload hands off to the plain one when its guard holds; otherwise it adds keyword
 * LIKE groups and CreateDate bounds. The channel overload narrows the rows by ChannelID. In each
 * row, Url and WapUrl are either built from CreateDate and ID or expanded from a {$site...}
 * placeholder, and ImageUrl is expanded from a {$file...} placeholder.
 */
using System;
using System.Data;
using LordaTor.DBUtility;
using System.Data.SqlClient;
using LordaTor;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// 媒体和其它及媒体文章管理类
    /// </summary>
    public partial class Article
    {
        #region 媒体和其它及媒体文章扩展管理方法

        /// <summary>
        /// 获取媒体文章的前几条信息
        /// </summary>
        public DataTable GetMediaTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            // Load is called with the site ID before the connection is fetched or any row is
            // rewritten.
            Load(siteID);
            // A null or empty order falls back to TopNumber ascending, then newest CreateDate,
            // with the larger ID breaking ties.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            
            //查询条件
            Connection conn = GetConnection(siteID);
            // IsMedia is always fixed to true, and each caller flag is ANDed in through
            // FieldValue.Bool, which renders the boolean for the connection's database type.
            string where = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                    + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                    + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                    + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                    + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            //查询表
            string table = "Article" + siteID;
            // This column list is the shape of the returned DataTable, and the row loop below
            // reads Url, WapUrl, CreateDate, ID and ImageUrl from it. Each site has its own table,
            // so site 5 reads Article5.
            string fields = "ID,ChannelID,Title,TitleStyle,IsMedia,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName";
            // SelectTop builds the dialect-specific top-N statement from the table, columns,
            // filter and order, with ID passed as the key column and top as the row count.
            string cmdText = SqlString.SelectTop(conn.Type, table, fields, where, order, false, top, "ID");
            DataTable table1 = conn.SelectTop(cmdText);
            // A null result is returned unchanged. Only a non-null table has its rows rewritten in
            // place.
            if (table1 != null)
            {
                string file = null;
                string[] files = null;
                string[] urls = null;
                string[] siteServerIDs = null;
                for (int i = 0; i < table1.Rows.Count; i++)
                {
                    // An empty Url means no link was stored, so Url and WapUrl are built from the
                    // site's base addresses plus CreateDate and ID.
                    if (string.IsNullOrEmpty(table1.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(table1.Rows[i]["CreateDate"]);
                        // The parts are not zero-padded. Month 3, day 7 gives "3-7", time 9:05:04
                        // gives "954", and with ID 42 the tail becomes "/3_954_42.shtml" after the
                        // year folder.
                        table1.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day
                            + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + table1.Rows[i]["ID"].ToString() + ".shtml";
                        table1.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day
                            + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + table1.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored "{$site5}/a/b.shtml" splits on "{$site" and "}", with empty
                        // pieces dropped, into ["5", "/a/b.shtml"]. That becomes the base URL of
                        // site 5 plus "/a/b.shtml".
                        urls = table1.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only a two-piece split is expanded. A plain address with no placeholder
                        // splits into one piece and is left as stored.
                        if (urls.Length == 2)
                        {
                            table1.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }
                        // WapUrl is expanded separately with GetWapUrl, so its placeholder may
                        // name a different site from the one in Url.
                        urls = table1.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            table1.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }
                    // ImageUrl is rewritten whenever it is non-empty, whether or not Url was built
                    // or expanded above.
                    file = table1.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(file))
                    {
                        // A value like "{$file2-3}/img/x.jpg" splits into ["2-3", "/img/x.jpg"].
                        files = file.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The first piece splits on '-' into two numbers, here 2 and 3. Both are
                        // passed to _server.GetUrl, and the remaining path is appended to its
                        // result.
                        siteServerIDs = files[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        table1.Rows[i]["ImageUrl"] =
                            _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1]))
                            + files[1];
                    }
                }
            }
            // The rows returned carry resolved addresses, not the placeholders stored in the
            // database.
            return table1;
        }

        /// <summary>
        /// 获取媒体文章的前几条信息
        /// </summary>
        public DataTable GetMediaTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            // With no keyword and both dates left at null, no filter applies, so the
            // call goes to the unfiltered overload and gives the same result.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            // From here the method repeats the first overload's steps, with keyword and date
            // conditions added to the filter.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            
            //查询条件
            Connection conn = GetConnection(siteID);
            string where = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                    + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                    + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                    + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                    + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // The keyword conditions form one parenthesized OR group that is ANDed onto the flag
            // filter.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma marks a list of terms. Each term gets its own LIKE test, grouped by
                // column: all Title tests, then Author, Tags and Content.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so "a,,b" gives two terms. A keyword of only
                    // commas gives none, and then no keyword condition is added at all.
                    string[] arrayKeyword = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrayKeyword != null && arrayKeyword.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < arrayKeyword.Length; i++)
                        {
                            // The first Title test has no leading "or", so the group opens without
                            // a dangling operator.
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arrayKeyword[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arrayKeyword[i]) + "%");
                            }
                        }
                        for (int i = 0; i < arrayKeyword.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arrayKeyword[i]) + "%");
                        }
                        for (int i = 0; i < arrayKeyword.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arrayKeyword[i]) + "%");
                        }
                        // For Content, the term is matched with < and > written as &lt; and &gt;,
                        // while Title, Author and Tags are matched against the raw term.
                        for (int i = 0; i < arrayKeyword.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, arrayKeyword[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%")
                        + ")";
                }
            }
            // null means "no bound". When both bounds are given, BETWEEN includes
            // both ends; when only one is given, it becomes an open-ended >= or <=.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }


            //查询表
            string table = "Article" + siteID;
            string fields = "ID,ChannelID,Title,TitleStyle,IsMedia,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName";
            // From here the select and the row rewriting match the first overload step for step.
            string cmdText = SqlString.SelectTop(conn.Type, table, fields, where, order, false, top, "ID");
            DataTable table1 = conn.SelectTop(cmdText);
            if (table1 != null)
            {
                string file = null;
                string[] files = null;
                string[] urls = null;
                string[] siteServerIDs = null;
                for (int i = 0; i < table1.Rows.Count; i++)
                {
                    // Rows without a stored Url get Url and WapUrl built from CreateDate and ID,
                    // as in the first overload.
                    if (string.IsNullOrEmpty(table1.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(table1.Rows[i]["CreateDate"]);
                        table1.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day
                            + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + table1.Rows[i]["ID"].ToString() + ".shtml";
                        table1.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day
                            + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + table1.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // The {$site...} expansion works as in the first overload. Values that do
                        // not split into exactly two pieces stay as stored.
                        urls = table1.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            table1.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }
                        urls = table1.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            table1.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }
                    file = table1.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(file))
                    {
                        // ImageUrl expansion is the same {$file site-server} form as in the first
                        // overload.
                        files = file.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = files[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        table1.Rows[i]["ImageUrl"] =
                            _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1]))
                            + files[1];
                    }
                }
            }
            return table1;
        }
        /// <summary>
        /// 获取媒体文章的前几条信息
        /// </summary>
        public DataTable GetMediaTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            // This overload filters by channel instead of by keyword or date, and the flag filters
            // are the same as in the other two.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            
            //查询条件
            Connection conn = GetConnection(siteID);
            // The channel condition comes first, and the IsMedia and flag conditions are appended
            // after it with "and".
            string where = null;
            // When child channels are wanted, the IDs from _channel.GetChildIDs for this site and
            // channel are written as a ChannelID in(...) list. Otherwise only an exact ChannelID
            // match is kept.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where = where
                    + " and IsMedia=" + FieldValue.Bool(conn.Type, true)
                    + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                    + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                    + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                    + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            //查询表
            string table = "Article" + siteID;
            // The same column list is selected, so every overload returns a table with identical
            // columns.
            string fields = "ID,ChannelID,Title,TitleStyle,IsMedia,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName";
            string cmdText = SqlString.SelectTop(conn.Type, table, fields, where, order, false, top, "ID");
            DataTable table1 = conn.SelectTop(cmdText);
            if (table1 != null)
            {
                string file = null;
                string[] files = null;
                string[] urls = null;
                string[] siteServerIDs = null;
                // Each row is rewritten in place exactly as in the first overload: Url and WapUrl
                // are built or expanded, then ImageUrl is expanded.
                for (int i = 0; i < table1.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(table1.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(table1.Rows[i]["CreateDate"]);
                        table1.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day
                            + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + table1.Rows[i]["ID"].ToString() + ".shtml";
                        table1.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day
                            + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + table1.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        urls = table1.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            table1.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }
                        urls = table1.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            table1.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }
                    // An empty ImageUrl is left as is. A non-empty one is expected in the {$file
                    // site-server} form.
                    file = table1.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(file))
                    {
                        files = file.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = files[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        table1.Rows[i]["ImageUrl"] =
                            _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1]))
                            + files[1];
                    }
                }
            }
            // The caller gets null when the select returned null, and otherwise the table with
            // resolved addresses.
            return table1;
        }

        #endregion
    }
}
