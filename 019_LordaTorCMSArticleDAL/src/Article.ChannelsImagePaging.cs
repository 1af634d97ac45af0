/*
 * Reads pages of articles flagged IsImage from a site's own Article table. Rows are limited to an
 * explicit array of channel IDs and to the deleted, checked and passed flags, plus the published
 * flag in one overload. The search overload adds keyword and creation date terms, treats
 * default(DateTime) as an unset date, and falls back to the plain overload when nothing is given.
 * Each method calls Load, builds one WHERE string, counts matching rows, then fetches the page
 * with that count. Before returning, Url, WapUrl and ImageUrl in every row are rewritten in place
 * into full addresses through _site and _server.
 */
using System;
using LordaTor.DBUtility;
using LordaTor.FileServer.DAL;
using LordaTor.CMS.DAL;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// Article:数据层
    /// </summary>
    public partial class Article
    {
        #region GetImagePaging 图片信息
        /// <summary>
        /// 取得图片信息集
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelIDs">栏目ID集</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="isChecked">是否审核</param>
        /// <param name="isPassed">内容是否通过</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageNo">当前页号</param>
        /// <returns>图片信息集</returns>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Load is called for the site before the connection is fetched and before any _site or
            // _server use.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                // Without an order, lower TopNumber comes first, then newer CreateDate, then
                // higher ID as the final key.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // The table name is 'Article' plus the site ID, so site 5 reads Article5. channelIDs
            // go into the IN list exactly as given; there is no child channel lookup as in the
            // IsOther listings.
            Connection conn = GetConnection(siteID);
            //条件
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            //根据条件,读取满足条件的记录数
            string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count uses the same WHERE as the page query. SelectPaging needs the count both
            // to build the page SQL and to fill the DataPaging.
            int count = conn.SelectInt(SQL);
            //按条件取得数据集
            SQL = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, count, "ID");
            DataPaging dp = conn.SelectPaging(SQL, count, pageNo, pageSize);
            //格式化链接
            if (dp != null)
            {
                // For each row, an empty Url is built from CreateDate and ID under the site's base
                // and WAP base. A '{$siteN}' value becomes that site's base plus the rest, and a
                // '{$fileA-B}' image becomes _server.GetUrl(A, B) plus the rest. Rows are changed
                // in place in the DataTable.
                string imageUrl = null;
                string[] fileParts = null; string[] siteServerIDs = null; string[] siteParts = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    // Example: ID 42 created at month 11, day 2, hour 14, minute 30, second 0
                    // yields the base, the year, then '/11-2/3_14300_42.shtml'. The time parts are
                    // joined without padding, and WapUrl is overwritten too.
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);//创建日期
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else//格式化链接
                    {
                        // Only a value that splits into exactly two parts, a site ID and the
                        // remainder, is replaced. A value without the placeholder is one part and
                        // stays as stored, and a non-numeric site ID makes int.Parse throw.
                        siteParts = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        // WapUrl is checked on its own, so it can resolve even when Url did not.
                        siteParts = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    //格式化资源文件URL
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // ImageUrl has no part-count check. '{$file2-9}/u/p.png' gives 2, 9 and
                        // '/u/p.png', but a non-empty value lacking a second part or the '-' pair
                        // throws.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // A null page is returned unchanged; otherwise the same DataPaging comes back with its
            // rows already rewritten.
            return dp;
        }
        #endregion

        #region GetImagePaging 图片信息
        /// <summary>
        /// 取得图片信息集
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelIDs">栏目ID集</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="isChecked">是否审核</param>
        /// <param name="isPassed">内容是否通过</param>
        /// <param name="keyword">关键词</param>
        /// <param name="minCreateDate">最小创建日期</param>
        /// <param name="maxCreateDate">最大创建日期</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageNo">当前页号</param>
        /// <returns>图片信息集</returns>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // The search is skipped when the keyword is empty and both dates equal
            // default(DateTime). A caller wanting no date limit must pass default(DateTime); any
            // real date, however early, adds a CreateDate term.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                // This falls back to the first listing, without a published filter.
                return GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = GetConnection(siteID);
            //原始条件
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            //关键词条件
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma splits the keyword into terms and drops empty ones, so 'a,,b' gives 'a'
                // and 'b'. Input of only commas gives no terms, and then no keyword clause is
                // added.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // One parenthesised OR group holds every term against Title, then Author,
                        // Tags and Content, so it is ANDed as a unit with the status filters. The
                        // first Title term has no leading 'or'.
                        sqlWhere += " and (";
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            if (k == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                            }
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k]) + "%");
                        }
                        for (int k = 0; k < keywords.Length; k++)
                        {
                            // Content terms have < and > turned into &lt; and &gt;, so they match
                            // the entity form of those characters in stored content.
                            sqlWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[k].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        sqlWhere += ")";
                    }
                }
                else
                {
                    // A single keyword makes the same four-column OR group, one term per column,
                    // with the same Content encoding.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            //日期条件
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
                // Both dates set give an inclusive between. If only one is set, the bound is an
                // open-ended >= or <=.
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != default(DateTime))
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != default(DateTime))
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            //根据条件,读取满足条件的记录数
            string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count includes the keyword and date terms, so page totals reflect the search
            // rather than the whole channel set.
            int count = conn.SelectInt(SQL);
            //按条件取得数据集
            SQL = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, count, "ID");
            DataPaging dp = conn.SelectPaging(SQL, count, pageNo, pageSize);
            //格式化链接
            if (dp != null)
            {
                string imageUrl = null;
                string[] fileParts = null; string[] siteServerIDs = null; string[] siteParts = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);//创建日期
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else//格式化链接
                    {
                        siteParts = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    //格式化资源文件URL
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return dp;
        }
        #endregion

        #region GetImagePaging 图片信息
        /// <summary>
        /// 取得图片信息集
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelIDs">栏目ID集</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="isChecked">是否审核</param>
        /// <param name="isPassed">内容是否通过</param>
        /// <param name="isPublished">是否发布</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageNo">当前页号</param>
        /// <returns>图片信息集</returns>
        public DataPaging GetImagePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Works like the first listing with an added IsPublished equality in the WHERE. The
            // search overload never reaches it, because its fallback goes to the unpublished
            // listing.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = GetConnection(siteID);
            //条件
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            //根据条件,读取满足条件的记录数
            string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, "", "ID");
            // The count is taken with the published term included, so page numbering follows only
            // the rows that pass every flag.
            int count = conn.SelectInt(SQL);
            //按条件取得数据集
            SQL = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, count, "ID");
            DataPaging dp = conn.SelectPaging(SQL, count, pageNo, pageSize);
            //格式化链接
            if (dp != null)
            {
                string imageUrl = null;
                string[] fileParts = null; string[] siteServerIDs = null; string[] siteParts = null;
                // Row rewriting matches the other two listings in this file; a DBNull CreateDate
                // on an empty-Url row makes Convert.ToDateTime throw.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);//创建日期
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else//格式化链接
                    {
                        siteParts = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        siteParts = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    //格式化资源文件URL
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // A null page is returned as is, with no rows touched.
            return dp;
        }
        #endregion
    }
}
