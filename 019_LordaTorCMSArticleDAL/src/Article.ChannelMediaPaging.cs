/*
 * Builds paged lists of media articles (rows whose IsMedia flag is true) from the per-site table
 * named "Article" plus the site ID. Each overload calls Load and GetConnection for the site and
 * builds a where clause from status flags. The keyword overloads also add a keyword search and a
 * CreateDate range. A count query runs first, and its result feeds the paging query. Before the
 * page is returned, every row is rewritten in place: an empty Url and WapUrl are generated, and
 * {$site…} and {$file…} placeholders in Url, WapUrl and ImageUrl are expanded through _site and
 * _server.
 */
using System;
using LordaTor;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
    ///<summary>
    ///文章相关组件
    ///</summary>
    public partial class Article
    {
        ///<summary>
        ///取得图片文章分页列表
        ///</summary>
        public DataPaging GetMediaPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // This holds only when the keyword is empty and both date bounds compare equal to
            // null. In that case there is no extra filter to build, so the shorter GetMediaPaging
            // overload without keyword and dates is used instead.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaPaging(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            }
            // Load runs first, before GetConnection and before the _site and _server lookups in
            // the row loop, the same order the other overloads keep.
            Load(siteID);

            //排序缺省
            if (string.IsNullOrEmpty(order))
            {
                // The default order puts the lowest TopNumber first and then the newest
                // CreateDate. ID descending breaks ties between rows with equal dates.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            //读取连接
            Connection conn = GetConnection(siteID);

            //读取条件
            string where = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            // The keyword search is added only for a non-empty keyword. A comma in it switches to
            // the multi-keyword form below.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blank pieces, so "a,,b" gives [a, b]. The keyword
                    // ",," gives an empty array, and the length check then adds no keyword clause
                    // at all.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // The first Title term opens the parenthesised group without "or", and
                        // every later term is joined with "or". As a result, all fields and
                        // keywords form one OR group that is ANDed with the status flags.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        // The group is filled field by field, not keyword by keyword. For [a, b]
                        // the order is Title a, Title b, Author a, Author b, Tags a, Tags b,
                        // Content a, Content b, each a like test on %keyword%.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // For Content only, < and > are turned into &lt; and &gt; before matching,
                        // so such a keyword is searched in entity-encoded form. Title, Author and
                        // Tags use the keyword unchanged.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // When both bounds are set, the between test is inclusive at both ends. A single bound
            // gives >= or <=. Because the between case is tested first, it wins when both bounds
            // are present.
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
            //条件
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            // The total count uses the same where clause as the page query. It is passed to both
            // SelectPaging calls, so the page metadata reflects every matching row, not just this
            // page.
            int rowCount = conn.SelectInt(sql);

            //分页
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, rowCount, "ID");
            // The page rows are read from dp.Value. When dp is null, the post-processing is
            // skipped and null is returned.
            DataPaging dp = conn.SelectPaging(sql, rowCount, pageNo, pageSize);

            if (dp != null)
            {
                //循环变量
                string content = null;
                string[] contents = null;
                string[] arrContent = null;
                string[] arrFile = null;

                // Url, WapUrl and ImageUrl are overwritten in the returned table itself, so
                // callers receive resolved addresses rather than the stored values.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //处理Url及WapUrl
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime y = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        // A missing Url is generated under the site root as
                        // Year/Month-Day/3_HourMinuteSecond_ID.shtml, with no zero padding. For
                        // example, 9:05:07 with ID 42 ends in 3_957_42.shtml. WapUrl gets the same
                        // path under the WAP root.
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + y.Value.Year + "/" + y.Value.Month + "-" + y.Value.Day + "/3_" + y.Value.Hour + y.Value.Minute + y.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + y.Value.Year + "/" + y.Value.Month + "-" + y.Value.Day + "/3_" + y.Value.Hour + y.Value.Minute + y.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // Splitting on "{$site" and "}" turns "{$site3}/a/b.shtml" into ["3",
                        // "/a/b.shtml"], which becomes _site.GetUrl(3) + "/a/b.shtml". A plain
                        // address splits into one part and is left as stored.
                        contents = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (contents.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(contents[0])) + contents[1];
                        }
                        // WapUrl is checked for its own placeholder separately, because a stored
                        // Url and WapUrl may each carry one or not.
                        contents = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (contents.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(contents[0])) + contents[1];
                        }
                    }

                    //替换ImageUrl
                    content = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(content))
                    {
                        // "{$file2-5}/x.jpg" splits into ["2-5", "/x.jpg"]. The first part then
                        // splits on '-' into 2 and 5, and the result is _server.GetUrl(2, 5) +
                        // "/x.jpg".
                        arrContent = content.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrFile = arrContent[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrFile[0]), int.Parse(arrFile[1])) + arrContent[1];
                    }
                }
            }
            //返回
            return dp;
        }

        ///<summary>
        ///取得图片文章分页列表
        ///</summary>
        public DataPaging GetMediaPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // This overload takes no keyword or dates and adds no IsPublished condition. It
            // filters only by channel plus the media and status flags.
            Load(siteID);

            //排序缺省
            if (string.IsNullOrEmpty(order))
            {
                // The default order is the same as in the keyword overloads, so falling back here
                // keeps the ordering callers expect.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            //读取连接
            Connection conn = GetConnection(siteID);

            //读取条件
            string where = null;
            // With isReadChildChannel set, the channel filter becomes an IN list of the IDs
            // returned by _channel.GetChildIDs for this site and channel. Otherwise only rows
            // whose ChannelID equals channelID match.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            //条件
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            // The count comes first because its value is a required input to the paging query and
            // to the returned DataPaging.
            int rowCount = conn.SelectInt(sql);

            //分页
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, rowCount, "ID");
            DataPaging dp = conn.SelectPaging(sql, rowCount, pageNo, pageSize);

            // Each row is rewritten as in the site-wide overload: Url and WapUrl are generated or
            // expanded, then ImageUrl is resolved.
            if (dp != null)
            {
                //循环变量
                string content = null;
                string[] contents = null;
                string[] arrContent = null;
                string[] arrFile = null;

                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //处理Url及WapUrl
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime y = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        // Generated addresses always use the siteID argument. The placeholder
                        // addresses below may name a different site through their own number.
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + y.Value.Year + "/" + y.Value.Month + "-" + y.Value.Day + "/3_" + y.Value.Hour + y.Value.Minute + y.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + y.Value.Year + "/" + y.Value.Month + "-" + y.Value.Day + "/3_" + y.Value.Hour + y.Value.Minute + y.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        contents = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (contents.Length == 2)
                        {
                            // The text between "{$site" and "}" is parsed as an int to choose
                            // whose site root is prefixed to the rest of the address.
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(contents[0])) + contents[1];
                        }
                        contents = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (contents.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(contents[0])) + contents[1];
                        }
                    }

                    //替换ImageUrl
                    content = dp.Value.Rows[i]["ImageUrl"].ToString();
                    // Only a non-empty ImageUrl is resolved, so a row with no image keeps an empty
                    // ImageUrl.
                    if (!string.IsNullOrEmpty(content))
                    {
                        arrContent = content.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrFile = arrContent[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrFile[0]), int.Parse(arrFile[1])) + arrContent[1];
                    }
                }
            }

            //返回
            return dp;
        }

        ///<summary>
        ///取得图片文章分页列表
        ///</summary>
        public DataPaging GetMediaPaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and no date bound, the call is handed to the channel overload with
            // the same channel and status arguments and no extra filters.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            Load(siteID);

            //排序缺省
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            //读取连接
            Connection conn = GetConnection(siteID);

            //读取条件
            string where = null;
            // The channel filter is built first, then the status flags, then the keyword and date
            // terms are ANDed on. Each later clause can only narrow the channel set.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // The keyword clause is built term for term as in the site-wide overload. A single
            // keyword "x" produces one group of four like tests on Title, Author, Tags and
            // Content.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // An input made only of commas yields no keywords. The channel and status
                    // conditions then stand alone, apart from any date terms.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // As in the site-wide overload, only the Content terms match the keyword
                        // with < and > entity-encoded.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // A row matches the date filter only when its CreateDate falls within the given bound
            // or bounds, inclusive.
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

            //条件
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            // The count and page queries share the final where clause, including the keyword and
            // date terms, so the page total matches the rows being paged.
            int rowCount = conn.SelectInt(sql);

            //分页
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, rowCount, "ID");
            DataPaging dp = conn.SelectPaging(sql, rowCount, pageNo, pageSize);

            if (dp != null)
            {
                //循环变量
                string content = null;
                string[] contents = null;
                string[] arrContent = null;
                string[] arrFile = null;

                // The rows are post-processed exactly as in the other two overloads before the
                // page is returned.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //处理Url及WapUrl
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime y = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + y.Value.Year + "/" + y.Value.Month + "-" + y.Value.Day + "/3_" + y.Value.Hour + y.Value.Minute + y.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + y.Value.Year + "/" + y.Value.Month + "-" + y.Value.Day + "/3_" + y.Value.Hour + y.Value.Minute + y.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        contents = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only a two-part split is rewritten. An address without a "{$site…}"
                        // prefix is left as stored.
                        if (contents.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(contents[0])) + contents[1];
                        }
                        contents = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (contents.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(contents[0])) + contents[1];
                        }
                    }

                    //替换ImageUrl
                    content = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(content))
                    {
                        // The ImageUrl placeholder carries two numbers joined by '-', and both are
                        // passed to _server.GetUrl. The text after "}" is appended unchanged.
                        arrContent = content.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrFile = arrContent[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrFile[0]), int.Parse(arrFile[1])) + arrContent[1];
                    }
                }
            }

            //返回
            return dp;
        }
    }
}
