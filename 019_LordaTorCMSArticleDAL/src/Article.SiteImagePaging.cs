/*
 * Reads one page of image articles (rows whose IsImage is true) from a per-site Article table and
 * turns the stored placeholder links into absolute URLs. Four overloads share one pipeline: build
 * a WHERE condition, count the matching rows, build a paging SELECT with that count, fetch a
 * DataPaging, then rewrite each row's Url, WapUrl and ImageUrl in place. The two overloads that
 * take a keyword and dates fall back to their plain counterparts when no keyword and neither date
 * is given. Site links are resolved through _site and file links through _server, both after
 * Load(siteID) has run.
 */
using System;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// 数据访问类:把CS转换为SQL、从SQL转换为CS。
    /// </summary>
    public partial class Article
    {
        #region 图片文章

        #region 分页读取多条

        /// <summary>
        /// 分页读取图片文章
        /// </summary>
        /// <param name="siteID">站点ID。-1为任意</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageNo">页号。首页为1</param>
        /// <returns>分页结构 <see cref="LordaTor.DataPaging"/></returns>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            // Load(siteID) is called first, ahead of GetConnection and of the _site and _server
            // lookups in the row loop; keep that order when adding steps.
            Load(siteID);

            // A null or empty order falls back to TopNumber ascending, then newest CreateDate,
            // with ID descending as the last tie-breaker, so rows with equal TopNumber and
            // CreateDate keep a fixed order from page to page.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // The connection's Type is passed to every FieldValue and SqlString call, so literals
            // and the paging statement are built for that connection's database type.
            Connection conn = GetConnection(siteID);

            //条件
            string condition = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted);

            //分页
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", condition, "", "ID");
            // The total of matching rows is fetched first with the same condition, because
            // SelectPaging takes it both when building the page query and when building the
            // DataPaging; both statements must share one condition or the count and the page
            // contents disagree.
            int count = conn.SelectInt(sql);
            // The column list is fixed and leaves out Content, so callers get list data only, even
            // though the keyword overloads search Content.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            //读取
            DataPaging dp = conn.SelectPaging(sql, count, pageNo, pageSize);
            // When dp is null the method returns null without touching any row.
            if (dp != null)
            {
                // These buffers are reused across rows; each is assigned before it is read within
                // a row.
                string imageUrl = null;
                string[] siteServerIDs = null;
                string[] fileParts = null;
                string[] siteParts = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    // An empty Url means no stored link, so Url and WapUrl are both generated from
                    // the row's CreateDate and ID under this siteID's base URLs; a non-empty Url
                    // sends both links to placeholder expansion instead.
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);

                        // The path is year/month-day/3_ followed by hour, minute and second joined
                        // without zero padding, then _ID.shtml; hour 9, minute 5, second 7 and ID
                        // 42 end the link with /3_957_42.shtml, and month and day are unpadded
                        // too.
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        // WapUrl gets the same path as Url; only the base differs, coming from
                        // GetWapUrl.
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored link such as {$site3}/a/b.shtml splits on both delimiters into
                        // "3" and "/a/b.shtml" and becomes GetUrl(3) + "/a/b.shtml"; the site
                        // number is taken from the link itself, not from siteID.
                        siteParts = dp.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only an exact two-part split is rewritten; a link without the
                        // placeholder splits into one part and is left as stored.
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }

                        // WapUrl is expanded on its own, so it may hold a placeholder while Url
                        // holds a literal link, or the other way round.
                        siteParts = dp.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }

                    // ImageUrl is resolved for every row, whichever branch handled Url.
                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // Expects the form {$fileA-B}path: {$file1-2}/img/x.jpg gives fileParts
                        // "1-2" and "/img/x.jpg", the dash split gives "1" and "2", and the cell
                        // becomes _server.GetUrl(1, 2) + "/img/x.jpg". Unlike the Url branch there
                        // is no part-count check here, so any non-empty ImageUrl must have this
                        // form.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // Because the DataTable cells were overwritten in place, the returned rows carry
            // absolute links rather than the stored placeholders.
            return dp;
        }

        /// <summary>
        /// 分页读取图片文章
        /// </summary>
        /// <param name="siteID">站点ID。-1为任意</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="keyword">关键字。,逗号分隔多个关键字搜索</param>
        /// <param name="minCreateDate">最早发布日期。null为任意</param>
        /// <param name="maxCreateDate">最晚发布日期。null为任意</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageNo">页号。首页为1</param>
        /// <returns>分页结构 <see cref="LordaTor.DataPaging"/></returns>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and neither date bound nothing is added to the base filter, so the
            // call goes to the five-argument overload, which builds the same query.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetImagePaging(siteID, isDeleted, order, pageSize, pageNo);
            }
            // From here the flow matches the first overload; only the condition gains keyword and
            // date clauses.
            Load(siteID);

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            Connection conn = GetConnection(siteID);

            //条件
            string condition = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted);

            // Keyword clauses are ANDed onto the base condition as one parenthesized OR group, so
            // a match in any searched field qualifies a row while the IsImage and IsDeleted
            // filters still hold.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-term mode; a keyword without commas takes the
                // single-term branch below.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blank terms, so "a,,b" gives "a" and "b"; spaces
                    // around a term are kept and become part of its pattern.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//以,分割。

                    // Input made only of commas, such as ",,", yields no terms, so no keyword
                    // clause is added and only the base and date filters apply.
                    if (keywords != null && keywords.Length > 0)
                    {
                        condition += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // The first clause opens the group without a leading or and every
                            // later clause starts with or, which keeps the parenthesized group
                            // well formed.
                            if (i == 0)
                            {
                                condition += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                condition += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        // Clauses are grouped by field, not by term: for "a,b" the group reads
                        // Title a, Title b, Author a, Author b, Tags a, Tags b, Content a, Content
                        // b, all joined by or.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            condition += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            condition += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // For Content only, < and > in a term are replaced with &lt; and &gt;
                            // before matching, so a term with angle brackets is compared against
                            // its entity form; Title, Author and Tags use the term unchanged.
                            condition += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        condition += ")";
                    }
                }
                else
                {
                    // Single term: the same four-field OR group as the multi-term path; keyword x
                    // gives Title, Author, Tags and Content each like %x%, with the Content
                    // pattern entity-encoded.
                    condition += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Both bounds give an inclusive between, one bound gives >= or <=, no bound adds
            // nothing; under between, a min later than max matches no rows.
            if (minCreateDate != null && maxCreateDate != null)
            {
                condition += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                condition += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                condition += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            //分页
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", condition, "", "ID");
            // Count and page query reuse the fully extended condition, so the total reflects the
            // keyword and date filters as well.
            int count = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            //读取
            DataPaging dp = conn.SelectPaging(sql, count, pageNo, pageSize);
            // Row post-processing is the same as in the first overload: generate or expand Url and
            // WapUrl, then resolve ImageUrl through _server.
            if (dp != null)
            {
                string imageUrl = null;
                string[] siteServerIDs = null;
                string[] fileParts = null;
                string[] siteParts = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);

                        // Same unpadded path scheme as the first overload, rooted at the requested
                        // siteID's base URL.
                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // The site number is parsed from the stored placeholder, so it may differ
                        // from siteID.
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

                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // Same {$fileA-B}path form required as in the first overload.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // Null when SelectPaging returned null; otherwise the page with its links rewritten.
            return dp;
        }

        /// <summary>
        /// 分页读取图片文章
        /// </summary>
        /// <param name="siteID">站点ID。-1为任意</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="isChecked">是否已经过审</param>
        /// <param name="isPassed">是否已经通过</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageNo">页号。首页为1</param>
        /// <returns>分页结构 <see cref="LordaTor.DataPaging"/></returns>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Same pipeline as the first overload, with two more equality filters on the review
            // flags.
            Load(siteID);

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // The condition built next requires exact matches on isDeleted, isChecked and isPassed
            // together with IsImage true; this overload has no way to leave a flag unfiltered.
            Connection conn = GetConnection(siteID);

            //条件
            string condition = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            //分页
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", condition, "", "ID");
            // Counted with the four-flag condition, so the total in the result reflects the review
            // filters.
            int count = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            //读取
            DataPaging dp = conn.SelectPaging(sql, count, pageNo, pageSize);
            if (dp != null)
            {
                string imageUrl = null;
                string[] siteServerIDs = null;
                string[] fileParts = null;
                string[] siteParts = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    // An empty Url triggers generation from CreateDate and ID, as in the first
                    // overload.
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);

                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A two-part split of {$siteN}rest is rewritten against site N; any other
                        // shape leaves the stored link untouched.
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

                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // Same ImageUrl expansion and form requirement as in the first overload.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // Null when SelectPaging returned null; otherwise the filtered page with absolute
            // links.
            return dp;
        }

        /// <summary>
        /// 分页读取图片文章
        /// </summary>
        /// <param name="siteID">站点ID。-1为任意</param>
        /// <param name="isDeleted">是否删除</param>
        /// <param name="isChecked">是否已经过审</param>
        /// <param name="isPassed">是否已经通过</param>
        /// <param name="keyword">关键字。,逗号分隔多个关键字搜索</param>
        /// <param name="minCreateDate">最早发布日期。null为任意</param>
        /// <param name="maxCreateDate">最晚发布日期。null为任意</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageNo">页号。首页为1</param>
        /// <returns>分页结构 <see cref="LordaTor.DataPaging"/></returns>
        public DataPaging GetImagePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // Without a keyword or date bound the call goes to the seven-argument overload, which
            // keeps the isChecked and isPassed filters.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetImagePaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }
            Load(siteID);

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // Besides the keyword and date clauses added below, the base condition carries all
            // four flag filters, as in the seven-argument overload.
            Connection conn = GetConnection(siteID);

            //条件
            string condition = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            if (!string.IsNullOrEmpty(keyword))
            {
                // Keyword handling matches the second overload: comma-separated terms become one
                // OR group over Title, Author, Tags and Content.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//以,分割。

                    // When the split leaves no terms, no group is added and the flag and date
                    // filters alone decide the result.
                    if (keywords != null && keywords.Length > 0)
                    {
                        condition += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                condition += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                condition += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            condition += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            condition += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // As in the second overload, only the Content pattern has < and >
                            // turned into entities.
                            condition += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        condition += ")";
                    }
                }
                else
                {
                    condition += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Date bounds are inclusive and are ANDed after the keyword group.
            if (minCreateDate != null && maxCreateDate != null)
            {
                condition += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                condition += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                condition += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            //分页
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", condition, "", "ID");
            // The total counts rows matching flags, keyword and dates together, and is handed to
            // both the paging SQL and SelectPaging.
            int count = conn.SelectInt(sql);
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, pageSize, pageNo, count, "ID");
            //读取
            DataPaging dp = conn.SelectPaging(sql, count, pageNo, pageSize);
            if (dp != null)
            {
                string imageUrl = null;
                string[] siteServerIDs = null;
                string[] fileParts = null;
                string[] siteParts = null;
                for (int i = 0; i < dp.Value.Rows.Count; i++)
                {
                    // Row rewriting repeats the first overload: generated links for an empty Url,
                    // placeholder expansion otherwise.
                    if (string.IsNullOrEmpty(dp.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dp.Value.Rows[i]["CreateDate"]);

                        dp.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                        dp.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dp.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // The site number in {$siteN} is parsed with int.Parse, so N must be an
                        // integer.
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

                    imageUrl = dp.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // The file placeholder must carry two dash-separated integers before the
                        // path for the _server lookup.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dp.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // Returns the same shape as the other overloads: null or a page whose links are
            // absolute.
            return dp;
        }
        #endregion

        #endregion
    }
}
