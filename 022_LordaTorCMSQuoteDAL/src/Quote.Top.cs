/*
 * Reads the first N rows of a per-site Quote table into a DataTable, filtered by the deleted,
 * checked, passed and published flags and, per overload, by channel, keyword, creation dates or
 * the image flag. Each querying method calls Load, takes the site's Connection, builds a where
 * string with FieldValue helpers given con.Type, and runs the statement from SqlString.SelectTop
 * through con.SelectTop. Placeholders in Url, WapUrl and ImageUrl are then resolved in place
 * through _site and _server. The default order, the 26-column list and the rewrite loop are
 * repeated in each querying method, so a change to one must be copied to all.
 */
using System;
using System.Data;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote 
    {
        /// <summary>
        /// 获得前N条文章，不包含自定义字段。
        /// 来自方法重载。
        /// </summary>
        /// <param name="siteID">站点编号</param>
        /// <param name="isReadChildSite">是否读取子站点的信息</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            // Loading comes first; GetConnection and the _site and _server calls in the rewrite
            // loop all run after it, in that order.
            Load(siteID); //加载平台数据

            // A null or empty order falls back to the default below; any other value reaches
            // SqlString.SelectTop exactly as given, with no checking here.
            if (string.IsNullOrEmpty(order))
            {
                // Smallest TopNumber first, then newest CreateDate, with descending ID deciding
                // between rows created at the same moment.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // Every FieldValue call below is given con.Type, so each literal is written for this
            // connection's database type.
            Connection con = GetConnection(siteID); //获得内容数据库连接
            // The four flags are exact matches joined by and, so a row comes back only when it
            // equals all four: isDeleted false with the other three true keeps only rows that are
            // undeleted, checked, passed and published.
            string where = "IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type,isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type,isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type,isPublished);

            // The table name carries the site number, so siteID 7 reads table Quote7. The rewrite
            // loop below reads Url, WapUrl and ImageUrl by name, so removing any of them from this
            // column list makes the DataRow indexer throw.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            // A null result skips the rewrite block and is returned as null.
            DataTable dt = con.SelectTop(sql);

            //改写网址
            if (dt != null)
            {
                string image = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Rows are rewritten in place, one at a time; an exception on one row ends the
                // call, and the table is not returned even though earlier rows were already
                // changed.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Splitting on both "{$site" and "}" with empty entries dropped turns
                    // "{$site3}/news/1.html" into ["3", "/news/1.html"]. A plain "/news/1.html"
                    // gives one part, and an empty or DBNull value, whose ToString is "", gives
                    // none; both stay as stored.
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only an exact two-part split is rewritten: "{$site3}" alone gives ["3"], and
                    // a second "}" later in the value gives three parts, so both stay as stored. A
                    // two-part value whose first part is not an integer makes int.Parse throw.
                    if (siteParts.Length == 2)
                    {
                        // For the example above this stores _site.GetUrl(3) + "/news/1.html".
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    // WapUrl uses the same marker and split but is resolved through
                    // _site.GetWapUrl rather than GetUrl.
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }

                    // An empty or DBNull ImageUrl is skipped and left as stored; any other value
                    // goes to the two-number "{$file" parse below.
                    image = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(image))
                    {
                        fileParts = image.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The text before "}" must be two integers joined by '-'. For
                        // "{$file2-5}/img/x.jpg", fileParts is ["2-5", "/img/x.jpg"] and siteServerIDs is ["2",
                        // "5"], so the result is _server.GetUrl(2, 5) + "/img/x.jpg". A non-empty
                        // ImageUrl without that prefix makes int.Parse throw and stops the whole
                        // read. A value with nothing after "}" makes fileParts[1] throw.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // The DataTable returned is the same instance con.SelectTop gave, modified in place.
            return dt;
        }

        /// <summary>
        /// 获得前N条文章，不包含自定义字段。
        /// 来自方法重载。
        /// </summary>
        /// <param name="siteID">站点编号</param>
        /// <param name="isReadChildSite">是否读取子站点的信息</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">最小创建时间</param>
        /// <param name="maxCreateDate">最大创建时间</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            Load(siteID); //加载平台数据

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection con = GetConnection(siteID); //获得内容数据库连接
            // The state clause matches the first overload; keyword and date conditions are
            // appended after it, each with a leading " and ".
            string where = "IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            // A null or empty keyword adds no text filter.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma selects the list path even when only one part survives: "news," gives
                // ["news"] and the same four terms as the single path. Without a comma the else
                // branch builds one group: "news" becomes Title, Author, Tags and Summary likes,
                // each pattern made by FieldValue.Format, wrapped in % for a contains match and
                // quoted by FieldValue.String.
                if (keyword.IndexOf(',') > -1)
                {
                    // A keyword with commas, such as "a,b", becomes one parenthesized OR group:
                    // Title like '%a%' or Title like '%b%', then the same for Author, Tags and
                    // Summary. The parentheses keep the ORs from binding with the state conditions
                    // joined by "and". A keyword of only commas, such as ",,", leaves keywords empty and
                    // adds no keyword filter.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // Index 0 is handled apart because the first Title term follows "("
                        // directly and needs no " or "; every later term, including all Author,
                        // Tags and Summary terms, starts with " or ".
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                        }
                        // Terms are grouped by column, not by keyword: "a,b" gives Title a, Title
                        // b, Author a, Author b, Tags a, Tags b, Summary a, Summary b, so n
                        // keywords give 4n terms. Parts are not trimmed, so "a, b" searches for "
                        // b" with its leading space.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + ")";
                }
            }
            // Between in SQL includes both ends, so rows created exactly at minCreateDate or at
            // maxCreateDate are kept, and a minCreateDate later than maxCreateDate matches no
            // rows.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(con.Type, minCreateDate) + " and " + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(con.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(con.Type, maxCreateDate);
            }


            // Same table naming and 26 columns as the first overload, so the returned columns do
            // not change with the filters applied.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = con.SelectTop(sql);

            //改写网址
            if (dt != null)
            {
                string image = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Same in-place rewrite as the first overload; a change to the {$site or {$file
                // handling there must be repeated here.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }

                    image = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(image))
                    {
                        fileParts = image.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // siteServerIDs[1] is read with no length check, so a marker holding one
                        // number, such as "{$file2}/a.jpg", throws IndexOutOfRangeException, while
                        // "{$file2-5-9}/a.jpg" uses 2 and 5 and ignores the 9.
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return dt;
        }
        /// <summary>
        /// 获得前N条文章，不包含自定义字段。
        /// 来自方法重载。
        /// </summary>
        /// <param name="siteID">站点编号</param>
        /// <param name="channelID">栏目编号</param>
        /// <param name="isReadChildChannel">是否读取子栏目的信息</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            Load(siteID); //加载平台数据

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection con = GetConnection(siteID); //获得内容数据库连接
            // The channel condition starts the where string, so the state flags that follow are
            // joined to it with a leading " and ".
            string where = null;
            // With isReadChildChannel the filter is ChannelID in the list _channel.GetChildIDs
            // returns for siteID and channelID, formatted by FieldValue.Ints; otherwise it is a
            // single equality on channelID, so rows in sub-channels are left out.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(con.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(con.Type, channelID);
            }

            where += " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);

            // siteID still picks the table, Quote plus the site number, and channelID only narrows
            // rows within it.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = con.SelectTop(sql);

            //改写网址
            if (dt != null)
            {
                string image = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The rewrite does not depend on the channel filter; it is the same loop as in the
                // first overload.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }

                    image = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(image))
                    {
                        fileParts = image.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// 获得前N条文章，不包含自定义字段。
        /// 来自方法重载。
        /// </summary>
        /// <param name="siteID">站点编号</param>
        /// <param name="channelID">栏目编号</param>
        /// <param name="isReadChildChannel">是否读取子栏目的信息</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">最小创建时间</param>
        /// <param name="maxCreateDate">最大创建时间</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            Load(siteID); //加载平台数据

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection con = GetConnection(siteID); //获得内容数据库连接
            // Conditions are built in a fixed order: channel, the four state flags, the keyword
            // group, then dates; each after the first is joined with " and ".
            string where = null;
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(con.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(con.Type, channelID);
            }

            where += " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // The length check keeps input such as "," from writing " and (" with nothing
                    // inside, which would leave an empty "()" in the where string.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + ")";
                }
            }
            // Because the date conditions follow the closing parenthesis of the keyword group,
            // they restrict the whole group; a keyword match alone never satisfies them.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(con.Type, minCreateDate) + " and " + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(con.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(con.Type, maxCreateDate);
            }

            // Only the where string differs from the channel overload; table, columns, order and
            // the SelectTop arguments are the same.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = con.SelectTop(sql);

            //改写网址
            if (dt != null)
            {
                string image = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // Same in-place rewrite as the first overload.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    image = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(image))
                    {
                        fileParts = image.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// 获得前N条图片文章，不包含自定义字段
        /// 来自方法重载。
        /// </summary>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetImageTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            return null;
        }

        /// <summary>
        /// 获得前N条图片文章，不包含自定义字段
        /// 来自方法重载。
        /// </summary>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">最小创建时间</param>
        /// <param name="maxCreateDate">最大创建时间</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetImageTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetImageTop(isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            return null;
        }

        /// <summary>
        /// 获得前N条图片文章，不包含自定义字段
        /// 来自方法重载。
        /// </summary>
        /// <param name="siteID">站点编号</param>
        /// <param name="isReadChildSite">是否读取子站点的信息</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已审核</param>
        /// <param name="isPassed">是否通过了审核</param>
        /// <param name="isPublished">是否已发布</param>
        /// <param name="order">排序条件</param>
        /// <param name="top">获得前N条记录</param>
        /// <returns>表格 数据集</returns>
        public DataTable GetImageTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            // Load comes first here as in the other querying methods, ahead of the connection and
            // the rewrite lookups.
            Load(siteID); //加载平台数据

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection con = GetConnection(siteID); //获得内容数据库连接
            // IsImage is fixed to true and comes first, so only rows flagged as image articles are
            // read; apart from that the query is the same as the first site-level GetTop.
            string where = "IsImage=" + FieldValue.Bool(con.Type, true) + " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);

            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = con.SelectTop(sql);

            //改写网址
            if (dt != null)
            {
                string image = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                // The rewrite still checks ImageUrl on every row; a row flagged IsImage with an
                // empty ImageUrl is left as stored rather than parsed.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }

                    image = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(image))
                    {
                        fileParts = image.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // Returns the rewritten table, or null when con.SelectTop gave null.
            return dt;
        }

    }
}
