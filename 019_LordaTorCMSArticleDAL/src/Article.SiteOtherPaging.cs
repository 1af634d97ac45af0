/*
 * Pages through a site's articles flagged IsOther in four overloads: filtered by deletion state,
 * or by deletion, IsChecked and IsPassed. Each of these has a keyword-and-date variant that falls
 * back to its plain twin when no keyword and no date bound are given. Every path loads the site,
 * builds a condition from flags rendered by FieldValue, counts the matching rows in
 * Article{siteID} and passes that count to the paged select. The returned rows are rewritten in
 * place: an empty Url and WapUrl are generated from CreateDate and ID, {$site…} tokens are
 * resolved through _site, and {$file…} image tokens through _server. No overload filters on
 * IsPublished.
 */
using System;
using LordaTor.DBUtility;
using LordaTor.FileServer.DAL;
namespace LordaTor.CMSArticle.DAL
{
	/// <summary>
	/// 数据层：文章
	/// </summary>
	public partial class Article
	{
        #region 索引列表方法
        /// <summary>
        /// 查询分页符实例
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="order">排序自动完整</param>
        /// <param name="pageSize">每页个数</param>
        /// <param name="pageNo">查看页码</param>
        /// <returns>查询分页符实例</returns>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            // Load(siteID) comes first, before GetConnection and before _site and _server are used
            // in the row loop; the keyword overloads keep this order after their shortcut check.
            Load(siteID);

            //自动完成
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";

            // The connection's Type decides how FieldValue and SqlString render booleans, strings,
            // dates and paging syntax, so every fragment below is built from this one connection.
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // Only IsOther and IsDeleted are tested: isDeleted false selects IsOther true and
            // IsDeleted false, each in the connection's boolean form.
            string strExpression = "IsOther=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted);
            // Counts rows in the per-site table, e.g. siteID 12 reads Article12, with exactly the
            // condition the page query will use.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", strExpression, "", "ID");
            int totalNumber = connection.SelectInt(sql);

            // totalNumber goes into the page SQL and again into SelectPaging, so the count must be
            // taken before this call; without a caller order, rows sort by TopNumber ascending,
            // then newest CreateDate, then highest ID.
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strExpression, order, false, pageSize, pageNo, totalNumber, "ID");
            // When dp is null no row is touched and null goes back to the caller.
            DataPaging dp = connection.SelectPaging(sql, totalNumber, pageNo, pageSize);

            if (dp != null)
            {
                //循环判断图片路径
                string tmpImageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl1 = null;
                string[] arrUrl = null;
                // These holders are declared once and reassigned for each row.
                DateTime dtTime;

                // Each row of the current page is edited in memory; nothing here writes back to
                // the table.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //根据标识判断站点
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        // Rows with an empty Url get both links generated: month 11, day 3, time
                        // 8:05:30 and ID 7 give the base URL, the year, then
                        // '/11-3/3_8530_7.shtml', because hour, minute and second are joined
                        // unpadded.
                        dtTime = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        //不存在
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        // WapUrl uses the same path on the site's WAP base and replaces any stored
                        // WapUrl.
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        //拆分URL地址
                        arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // '{$site4}/news/x.shtml' splits into ['4','/news/x.shtml'] and becomes
                        // _site.GetUrl(4) followed by the path; a plain absolute URL yields one
                        // part and is kept as stored.
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        //拆分WAP地址
                        arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // WapUrl is checked on its own, so one link can be token-based while the
                        // other is literal; an empty WapUrl yields no parts and stays empty.
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }
                    //拆分图片地址
                    tmpImageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    // Image links are resolved whether the Url was generated or read from the row.
                    if (!string.IsNullOrEmpty(tmpImageUrl))
                    {
                        // '{$file2-9}/up/a.jpg' yields ['2-9','/up/a.jpg'], and '2-9' splits on
                        // '-' into 2 and 9 for _server.GetUrl(2, 9) with the path appended. With
                        // no part-count check, a non-empty ImageUrl must carry this token or the
                        // indexing or parsing throws.
                        arrImageUrl = tmpImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl1 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl1[0]), int.Parse(arrImageUrl1[1])) + arrImageUrl[1];

                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// 查询分页符实例
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="keyword">检索关键字, 符分割</param>
        /// <param name="minCreateDate">最小创建日期</param>
        /// <param name="maxCreateDate">最大创建日期</param>
        /// <param name="order">排序自动完整</param>
        /// <param name="pageSize">每页个数</param>
        /// <param name="pageNo">查看页码</param>
        /// <returns>查询分页符实例</returns>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            //如果没有检索条件
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetOtherPaging(siteID, isDeleted, order, pageSize, pageNo);

            //关联站点
            Load(siteID);

            //自动完成
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";

            // Execution gets here only with a keyword or at least one date bound; the empty case
            // was already sent to the first overload.
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // This starts from the same IsOther and IsDeleted condition as the plain overload, so
            // search terms can only narrow that set.
            string strExpression = "IsOther=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted);
            string sql;
            if (!string.IsNullOrEmpty(keyword))
            {
                //判断关键字
                if (keyword.IndexOf(',') > -1)
                {
                    // 'news,,sport' becomes ['news','sport'] because empty entries are removed;
                    // input made only of commas leaves an empty array, adds no clause and, without
                    // dates, returns the unfiltered listing.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // The OR group is wrapped in parentheses so it combines as one term with
                        // the preceding AND conditions.
                        strExpression += " and (";

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // The first Title term follows the opening parenthesis without 'or',
                            // and every later term in all four loops starts with one; two keywords
                            // give eight terms, two each for Title, Author, Tags and Content.
                            if (i == 0)
                                strExpression += "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            else
                                strExpression += " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                            strExpression += " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        for (int i = 0; i < keywords.Length; i++)
                            strExpression += " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        // Content terms turn < and > into &lt; and &gt; before FieldValue.Format,
                        // so those characters are matched in entity form; the other columns use
                        // the keyword as typed.
                        for (int i = 0; i < keywords.Length; i++)
                            strExpression += " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");

                        strExpression += ")";
                    }

                }
                else
                {
                    // Without a comma the whole keyword, spaces included, is one term in the same
                    // four columns; 'a b' looks for the exact substring 'a b'.
                    strExpression += " and (Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }

            }

            //创建日期
            if (minCreateDate != null && maxCreateDate != null)
            {
                // Both bounds give an inclusive BETWEEN and a single bound gives >= or <=, each
                // value rendered by FieldValue.DateTime in the connection's date syntax.
                strExpression += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strExpression += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strExpression += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            // The count includes the keyword and date clauses, so totals and page numbers refer to
            // the filtered set.
            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", strExpression, "", "ID");
            int totalNumber = connection.SelectInt(sql);

            // The column list and paging arguments match the plain overload; only strExpression
            // differs.
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strExpression, order, false, pageSize, pageNo, totalNumber, "ID");
            DataPaging dp = connection.SelectPaging(sql, totalNumber, pageNo, pageSize);

            if (dp != null)
            {
                //循环判断图片路径
                string tmpImageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl1 = null;
                string[] arrUrl = null;
                DateTime dtTime;

                // Row post-processing matches the plain overload: generated or token-resolved Url
                // and WapUrl, then ImageUrl resolved through _server.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //根据标识判断站点
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        // The unpadded time also applies here: 10:00:05 contributes '1005' to the
                        // generated name.
                        dtTime = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        //不存在
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        //拆分URL地址
                        arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        //拆分WAP地址
                        arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }
                    //拆分图片地址
                    tmpImageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tmpImageUrl))
                    {
                        // The same '{$fileA-B}path' form is required for any non-empty ImageUrl.
                        arrImageUrl = tmpImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl1 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl1[0]), int.Parse(arrImageUrl1[1])) + arrImageUrl[1];

                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// 查询分页符实例
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已录入</param>
        /// <param name="isPassed">是否已审核</param>
        /// <param name="order">排序自动完整</param>
        /// <param name="pageSize">每页个数</param>
        /// <param name="pageNo">查看页码</param>
        /// <returns>查询分页符实例</returns>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Same flow as the first overload with two extra workflow flags; Load still precedes
            // GetConnection.
            Load(siteID);

            //自动完成
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";

            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // Adds IsChecked and IsPassed equality tests: isChecked true with isPassed false
            // selects checked rows that were not passed.
            string strExpression = "IsOther=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);
            // The count and the page query share strExpression; changing one without the other
            // would make totals disagree with the rows returned.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", strExpression, "", "ID");
            int totalNumber = connection.SelectInt(sql);

            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strExpression, order, false, pageSize, pageNo, totalNumber, "ID");
            // totalNumber is reused for both the SQL text and the DataPaging result, as in the
            // other overloads.
            DataPaging dp = connection.SelectPaging(sql, totalNumber, pageNo, pageSize);

            if (dp != null)
            {
                //循环判断图片路径
                string tmpImageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl1 = null;
                string[] arrUrl = null;
                DateTime dtTime;
                // Every row on the page is rewritten in place, with the same rules as the first
                // overload.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //根据标识判断站点
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        // Only rows whose Url is empty use CreateDate and ID; the generated WapUrl
                        // overwrites whatever was stored.
                        dtTime = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        //不存在
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        //拆分URL地址
                        arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only a value that splits into exactly two parts, site ID and path, is
                        // resolved; others stay as stored.
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        //拆分WAP地址
                        arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }
                    //拆分图片地址
                    tmpImageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tmpImageUrl))
                    {
                        // The site and image tokens are resolved independently, so a row can have
                        // a generated Url and a resolved ImageUrl at once.
                        arrImageUrl = tmpImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl1 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl1[0]), int.Parse(arrImageUrl1[1])) + arrImageUrl[1];
                    }
                }
            }
            return dp;
        }

        /// <summary>
        /// 查询分页符实例
        /// </summary>
        /// <param name="siteID">站点标识</param>
        /// <param name="isDeleted">是否已删除</param>
        /// <param name="isChecked">是否已录入</param>
        /// <param name="isPassed">是否已审核</param>
        /// <param name="keyword">检索关键字, 符分割</param>
        /// <param name="minCreateDate">最小创建日期</param>
        /// <param name="maxCreateDate">最大创建日期</param>
        /// <param name="order">排序自动完整</param>
        /// <param name="pageSize">每页个数</param>
        /// <param name="pageNo">查看页码</param>
        /// <returns>查询分页符实例</returns>
        public DataPaging GetOtherPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            //如果没有检索条件
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetOtherPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);

            //关联站点
            Load(siteID);

            //自动完成
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";

            // Execution gets here only with a keyword or a date bound; otherwise the check above
            // hands the call to the isChecked/isPassed overload without search terms.
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // The base condition is identical to that overload's, so keyword and date clauses only
            // narrow its rows.
            string strExpression = "IsOther=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);
            string sql;
            if (!string.IsNullOrEmpty(keyword))
            {
                //判断关键字
                if (keyword.IndexOf(',') > -1)
                {
                    // Only empty entries are removed, so ', news ,' keeps ' news ' with its spaces
                    // inside the LIKE pattern.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // An all-comma keyword leaves no entries and skips the keyword clause
                    // entirely.
                    if (keywords != null && keywords.Length > 0)
                    {
                        strExpression += " and (";

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                                strExpression += "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            else
                                strExpression += " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                            strExpression += " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        for (int i = 0; i < keywords.Length; i++)
                            strExpression += " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        // Content is again searched with < and > entity-encoded, while Title,
                        // Author and Tags use the raw term.
                        for (int i = 0; i < keywords.Length; i++)
                            strExpression += " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");

                        strExpression += ")";
                    }

                }
                else
                {
                    // The single-keyword form builds the same four-column OR group in one
                    // expression.
                    strExpression += " and (Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }

            }

            //创建日期
            if (minCreateDate != null && maxCreateDate != null)
            {
                // An inclusive range applies when both dates are set; either bound alone still
                // filters.
                strExpression += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strExpression += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strExpression += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }

            // The count runs on the finished condition, before the page query that needs its
            // total.
            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", strExpression, "", "ID");
            int totalNumber = connection.SelectInt(sql);

            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strExpression, order, false, pageSize, pageNo, totalNumber, "ID");
            DataPaging dp = connection.SelectPaging(sql, totalNumber, pageNo, pageSize);

            if (dp != null)
            {
                //循环判断图片路径
                string tmpImageUrl = null;
                string[] arrImageUrl = null;
                string[] arrImageUrl1 = null;
                string[] arrUrl = null;
                DateTime dtTime;

                // The rows get the same Url, WapUrl and ImageUrl rewriting as the other three
                // overloads.
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    //根据标识判断站点
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        dtTime = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);
                        //不存在
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dtTime.Value.Year + "/" + dtTime.Value.Month + "-" + dtTime.Value.Day + "/3_" + dtTime.Value.Hour + dtTime.Value.Minute + dtTime.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        //拆分URL地址
                        arrUrl = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        //拆分WAP地址
                        arrUrl = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }
                    //拆分图片地址
                    tmpImageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(tmpImageUrl))
                    {
                        // A non-empty ImageUrl again must have the '{$fileA-B}path' form for the
                        // split, index and int.Parse steps to succeed.
                        arrImageUrl = tmpImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl1 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl1[0]), int.Parse(arrImageUrl1[1])) + arrImageUrl[1];

                    }
                }
            }
            return dp;
        }
        #endregion
    }
}
