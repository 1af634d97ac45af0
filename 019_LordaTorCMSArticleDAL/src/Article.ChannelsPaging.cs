/*
 * Builds paged article lists from a per-site Article table. Rows are filtered by a set of channels
 * and exact status flags, and optionally by keyword terms and a creation-date range. When neither
 * keyword nor dates are given, the filtered GetPaging overloads hand off to a shorter overload.
 * Otherwise each one builds a condition string, counts the matching rows, and then fetches one
 * page using that same condition and an order clause that IsOrderClause has checked. Every
 * returned row is then rewritten in place: blank links are built from the creation time and ID,
 * and {$site…} and {$file…} placeholders are resolved through _site and _server, which are read
 * only after Load(siteID) has run.
 */
using System;
using System.Text.RegularExpressions;
using LordaTor.DBUtility;
using System.Resources;

using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        /// <summary>
        /// Returns one page of articles in the given channels whose deleted, checked and passed
        /// flags equal the arguments, narrowed by keyword and creation date. Unlike the overloads
        /// that take isPublished, it places no condition on IsPublished.
        /// </summary>
        public DataPaging GetPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and neither date bound, the flags, order and page go to the shorter
            // GetPaging overload. So everything below runs only when at least one extra filter is
            // present.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);

            //载入相关资料
            Load(siteID);

            // 相关变量
            if (string.IsNullOrEmpty(order) || !IsOrderClause(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            // The connection belongs to the site, and its Type is passed to every FieldValue and
            // SqlString call, so each literal and statement is built for that connection.
            Connection conn = GetConnection(siteID);
            // The base condition requires ChannelID to be in the list rendered by FieldValue.Ints
            // and each flag to equal its argument exactly. So isDeleted=false selects only
            // non-deleted rows rather than ignoring the flag.
            string condition = "ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            string sql;
            int recordCount; ;
            DataPaging paging;

            //关键字
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma turns the keyword into a list of terms. A keyword without a comma is
                // matched as a single term in the else branch, against the same four columns.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so "a,,b," yields two terms. A keyword made only
                    // of commas yields none, and no keyword condition is added.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // All terms are OR-ed inside one bracketed group that is AND-ed onto the
                        // base condition. For example, "a,b" gives (Title like %a% or Title like
                        // %b% or Author like %a% … or Content like %b%), so a row matches when any
                        // term appears in any of the four columns.
                        condition += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // The first Title test has no leading "or", which lets every later
                            // clause in the loops start with " or ".
                            if (i == 0)
                                condition += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            else
                                condition += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                            condition += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        for (int i = 0; i < keywords.Length; i++)
                            condition += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        // Content is matched with < and > written as &lt; and &gt;, so a term
                        // containing angle brackets matches the encoded form of those characters
                        // in Content.
                        for (int i = 0; i < keywords.Length; i++)
                            condition += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        condition += ")";
                    }
                }
                else
                    condition += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
            }

            //创建日期
            if (minCreateDate != null && maxCreateDate != null)
                condition += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            else if (minCreateDate != null)
                condition += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            else if (maxCreateDate != null)
                condition += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);

            //结果
            sql = SqlString.SelectValue(conn.Type,
                "Article" + siteID,
                "count(ID)", condition, "", "ID");
            // By this point the condition also holds the date range. With both bounds it uses
            // between, which includes both ends; with one bound it uses >= or <=. The count over
            // the full condition is taken first because recordCount is passed to both
            // SqlString.SelectPaging and conn.SelectPaging.
            recordCount = conn.SelectInt(sql);
            // Both statements read the site's own table, for example Article5 for siteID 5. The
            // column list leaves out Content, so the page carries the summary fields but not the
            // body.
            sql = SqlString.SelectPaging(conn.Type,
                "Article" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, recordCount, "ID");
            // A null result skips the row rewriting below and is returned as it is.
            paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 数据整理

            if (paging != null)
            {
                string url;
                string[] urls;
                string[] urls1;
                DateTime? dt;
                // Rows are changed in place inside paging.Value, so callers receive resolved Url,
                // WapUrl and ImageUrl values instead of the stored ones.
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // An empty Url means both links are built from CreateDate and ID. WapUrl is
                    // overwritten as well, even if it held a value.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        //重新整理URL
                        dt = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        // Date parts are not zero-padded. Month 3, day 7, time 9:05:04 and ID 42
                        // give the site URL, the year, then /3-7/3_954_42.shtml.
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {

                        // A stored Url such as {$site12}/news/a.shtml splits on "{$site" and "}"
                        // into "12" and "/news/a.shtml", giving _site.GetUrl(12) plus
                        // "/news/a.shtml". Any other piece count, such as a plain URL with no
                        // braces (one piece), leaves the value unchanged.
                        url = paging.Value.Rows[i]["Url"].ToString();
                        urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }
                        // WapUrl is resolved the same way but through GetWapUrl. The site number
                        // comes from the placeholder, not from siteID, so a row can point at
                        // another site's address.
                        url = paging.Value.Rows[i]["WapUrl"].ToString();
                        urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }
                    // A non-empty ImageUrl is expected in the form {$file3-5}/img/x.jpg. The first
                    // piece "3-5" splits into the two numbers passed to _server.GetUrl(3, 5), and
                    // "/img/x.jpg" is appended. A value not in this form makes the indexing or
                    // int.Parse throw.
                    url = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        urls = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        urls1 = urls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(urls1[0]), int.Parse(urls1[1])) + urls[1];
                    }
                }
            }

            #endregion
            return paging;
        }
        /// <summary>
        /// Lists articles like the keyword overloads but also requires IsPublished to equal
        /// isPublished, with no keyword or date conditions. The twelve-argument overload falls back
        /// to this method when it has no extra filters.
        /// </summary>
        public DataPaging GetPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            //载入相关资料
            Load(siteID);

            // 相关变量
            if (string.IsNullOrEmpty(order) || !IsOrderClause(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            // The order has already fallen back to "TopNumber asc,CreateDate desc,ID desc" when it
            // was blank or rejected by IsOrderClause: lowest TopNumber first, then newest, with
            // the highest ID breaking ties.
            Connection conn = GetConnection(siteID);
            // Same base condition as the keyword overloads, with the IsPublished test appended.
            string condition = "ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs)  + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string sql;
            int recordCount; ;
            DataPaging paging;

            //结果
            sql = SqlString.SelectValue(conn.Type,
                "Article" + siteID,
                "count(ID)", condition, "", "ID");
            // The count comes before the page, as in the other bodies. The row rewriting below is
            // identical to theirs too, so a change to the link rules has to be made in all three
            // GetPaging bodies.
            recordCount = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type,
                "Article" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, recordCount, "ID");
            paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);
            #region 数据整理

            if (paging != null)
            {
                string url;
                string[] urls;
                string[] urls1;
                DateTime? dt;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        //重新整理URL
                        dt = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {

                        url = paging.Value.Rows[i]["Url"].ToString();
                        urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }
                        url = paging.Value.Rows[i]["WapUrl"].ToString();
                        urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }
                    url = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        urls = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        urls1 = urls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(urls1[0]), int.Parse(urls1[1])) + urls[1];
                    }
                }
            }

            #endregion
            return paging;
        }
        /// <summary>
        /// Keyword and date search that also filters on IsPublished. Apart from that extra test,
        /// its condition is built exactly like the first overload's.
        /// </summary>
        public DataPaging GetPaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // Without a keyword or dates it goes to the nine-argument overload, which applies the
            // same flags including isPublished.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);

            //载入相关资料
            Load(siteID);

            // 相关变量
            if (string.IsNullOrEmpty(order) || !IsOrderClause(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            Connection conn = GetConnection(siteID);
            string condition = "ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs)  + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished); 
            string sql;
            int recordCount; ;
            DataPaging paging;

            //关键字
            if (!string.IsNullOrEmpty(keyword))
            {
                // Comma-separated terms are handled as in the first overload: empty pieces are
                // dropped and each term is tested against Title, Author, Tags and encoded Content.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        condition += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                                condition += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            else
                                condition += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                            condition += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        for (int i = 0; i < keywords.Length; i++)
                            condition += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        for (int i = 0; i < keywords.Length; i++)
                            condition += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        condition += ")";
                    }
                }
                else
                    condition += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
            }

            //创建日期
            if (minCreateDate != null && maxCreateDate != null)
                condition += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            else if (minCreateDate != null)
                condition += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            else if (maxCreateDate != null)
                condition += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);

            //结果
            sql = SqlString.SelectValue(conn.Type,
                "Article" + siteID,
                "count(ID)", condition, "", "ID");
            // recordCount counts matching rows across all pages. pageSize and pageNo shape only
            // the second query and the DataPaging built from it.
            recordCount = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type,
                "Article" + siteID,
                "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, recordCount, "ID");
            paging = conn.SelectPaging(sql, recordCount, pageNo, pageSize);

            #region 数据整理

            if (paging != null)
            {
                string url;
                string[] urls;
                string[] urls1;
                DateTime? dt;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // Link building and placeholder resolution follow the same rules as in the
                    // first overload, including the unpadded date parts.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        //重新整理URL
                        dt = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {

                        url = paging.Value.Rows[i]["Url"].ToString();
                        urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }
                        url = paging.Value.Rows[i]["WapUrl"].ToString();
                        urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }
                    // The same {$file…} form is required here; a non-empty ImageUrl that does not
                    // fit it throws during parsing.
                    url = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        urls = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        urls1 = urls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(urls1[0]), int.Parse(urls1[1])) + urls[1];
                    }
                }
            }

            #endregion
            return paging;
        }

        public DataPaging GetImagePaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            return null;
        }
        public DataPaging GetImagePaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetImagePaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            else
                return null;
        }

        /// <summary>
        /// Accepts only a comma-separated list of names made of word characters, each optionally in
        /// square brackets and followed by asc or desc in any case, with free whitespace. For
        /// example, "TopNumber asc, [ID] DESC" passes, while anything with parentheses, quotes or
        /// semicolons fails and the callers use the default order.
        /// </summary>
        private static bool IsOrderClause(string order)
        {
            return Regex.IsMatch(order, @"^\s*\[?\w+\]?(\s+(asc|desc))?\s*(,\s*\[?\w+\]?(\s+(asc|desc))?\s*)*$", RegexOptions.IgnoreCase);
        }
    }
}
