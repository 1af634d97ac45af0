/*
 * Pages one site's Article table for rows flagged IsMedia, with no channel filter, through three
 * overloads. The first lists by status only, the second adds comma-separated keywords and a
 * creation-date range, and the third also requires a given IsPublished value. Each builds one
 * condition string, counts matching rows with it, then fetches the requested page with the same
 * condition and that count. The rows of the returned page are rewritten in place: Url and WapUrl
 * are generated when missing, and stored site and file tokens are turned into full URLs through
 * the static _site and _server helpers.
 */
using System;
using System.Data.SqlClient;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// 数据访问类:Article
    /// </summary>
    public partial class Article
    {
        #region GetMedia

        /// <summary>
        /// 分页获取媒体数据列表
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Load is called for the site before the connection is taken and before any query is
            // built, in the same order as every other overload.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                // The default order is lower TopNumber first, then newest CreateDate, then highest
                // ID, so each row has a fixed place across pages.
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);
            // Only IsDeleted, IsChecked and IsPassed are filtered here, so both published and
            // unpublished media rows are returned.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                        + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                        + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                        + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            // The count reads the per-site table, e.g. site 5 reads Article5. It runs before the
            // page query because SqlString.SelectPaging and conn.SelectPaging both take the total.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, "", "ID");
            int cnt = conn.SelectInt(sql);

            // The page query reuses sqlWhere unchanged, so the page and the total describe the
            // same set of rows.
            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, cnt, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, cnt, pageNo, pageSize);
            // A null result is returned as is; otherwise every row on the page is rewritten before
            // returning.
            if (dataPaging != null)
            {
                string imageUrl = null;
                // These holders are reassigned in each iteration before being read, so no value
                // carries over from one row to the next.
                string[] arrImageUrl = null, arrImageUrl2 = null, arrUrl = null;
                DateTime time;
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    // A row without a stored Url gets base URL + year + "/" + month-day + "/3_" +
                    // hour, minute and second without padding + "_" + ID + ".shtml". The year
                    // follows the base URL directly, with no "/" added. For ID 42 at 9:05:04 on
                    // month 3, day 7, the text after the year is "/3-7/3_954_42.shtml".
                    if (string.IsNullOrEmpty(dataPaging.Value.Rows[i]["Url"].ToString()))
                    {
                        time = Convert.ToDateTime(dataPaging.Value.Rows[i]["CreateDate"]);
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "" + time.Value.Year + "/" + time.Value.Month + "-" + time.Value.Day + "/3_" + time.Value.Hour + time.Value.Minute + time.Value.Second + "_" + dataPaging.Value.Rows[i]["ID"] + ".shtml";
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "" + time.Value.Year + "/" + time.Value.Month + "-" + time.Value.Day + "/3_" + time.Value.Hour + time.Value.Minute + time.Value.Second + "_" + dataPaging.Value.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        // "{$site12}/a.shtml" splits into "12" and "/a.shtml" and becomes site
                        // 12's base URL plus the path; any value that does not give exactly two
                        // pieces is kept as stored. WapUrl is handled the same way with the WAP
                        // base URL.
                        arrUrl = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        arrUrl = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }

                    // "{$file3-8}/p.jpg" gives "3-8" and "/p.jpg"; 3 and 8 go to _server.GetUrl
                    // and the path is appended. Piece counts are not checked, so a non-empty value
                    // in another form throws.
                    imageUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dataPaging;
        }

        /// <summary>
        /// 分页获取媒体数据列表
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);   
            }

            // From here the steps match the status-only overload, except that keyword and date
            // terms are appended to the condition before counting.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);
            // This is the same base condition as the status-only overload; further terms are
            // appended with " and ".
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) 
                        + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) 
                        + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                        + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-keyword mode. Empty pieces are dropped, so "a,,b"
                // gives two keywords, and a keyword of commas only gives none and adds no keyword
                // condition.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywordArr = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywordArr != null && keywordArr.Length > 0)
                    {
                        // The single or-group lists Title terms for all keywords, then Author,
                        // Tags and Content terms, so two keywords produce eight like terms. Only
                        // the first term lacks a leading " or ".
                        sqlWhere += " and (";

                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            if (i == 0)
                            {
                                // The keyword passes through FieldValue.Format before the %
                                // wildcards are added, and FieldValue.String then makes the whole
                                // pattern a literal.
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {                            
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywordArr[i]) + "%");
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            // Content is matched with < and > replaced by &lt; and &gt;, so "a<b"
                            // searches Content for "a&lt;b" while Title, Author and Tags use the
                            // raw keyword.
                            sqlWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywordArr[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }

                        sqlWhere += ")";
                    }
                }
                else
                {
                    // A single keyword gives four like terms, on Title, Author, Tags and Content,
                    // joined by or inside one parenthesised group.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                                    + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                                    + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                                    + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%")
                                    + ")";
                }
            }
            if (minCreateDate != null && maxCreateDate != null)
            {
                // between includes both ends, so rows created exactly at either bound are
                // returned.
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            // Counting uses the full condition, including keyword and date terms, so the total
            // matches the filtered page.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, "", "ID");
            int cnt = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, cnt, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, cnt, pageNo, pageSize);
            if (dataPaging != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null, arrImageUrl2 = null, arrUrl = null;
                DateTime time;
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    // Url and WapUrl are generated exactly as in the status-only overload: the
                    // year follows the base URL directly and the time parts are not padded.
                    if (string.IsNullOrEmpty(dataPaging.Value.Rows[i]["Url"].ToString()))
                    {
                        time = Convert.ToDateTime(dataPaging.Value.Rows[i]["CreateDate"]);
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "" + time.Value.Year + "/" + time.Value.Month + "-" + time.Value.Day + "/3_" + time.Value.Hour + time.Value.Minute + time.Value.Second + "_" + dataPaging.Value.Rows[i]["ID"] + ".shtml";
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "" + time.Value.Year + "/" + time.Value.Month + "-" + time.Value.Day + "/3_" + time.Value.Hour + time.Value.Minute + time.Value.Second + "_" + dataPaging.Value.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        // Site tokens are resolved as before; a value without exactly two pieces
                        // stays unchanged.
                        arrUrl = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        arrUrl = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }

                    // Image tokens are resolved as before and expect the "{$fileA-B}path" form.
                    imageUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dataPaging;
        }

        /// <summary>
        /// 分页获取媒体数据列表
        /// </summary>
        public DataPaging GetMediaPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // This overload follows the status-only flow, with one more status term.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);
            // IsPublished is added to the status filter, so unlike the first overload only rows
            // with the requested publish state are counted and paged.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true)
                        + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                        + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                        + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                        + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            // The count uses the same per-site table and condition as the page query built next.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, "", "ID");
            int cnt = conn.SelectInt(sql);

            sql = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", sqlWhere, order, false, pageSize, pageNo, cnt, "ID");
            DataPaging dataPaging = conn.SelectPaging(sql, cnt, pageNo, pageSize);
            if (dataPaging != null)
            {
                string imageUrl = null;
                string[] arrImageUrl = null, arrImageUrl2 = null, arrUrl = null;
                DateTime time;
                for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
                {
                    // A missing Url or WapUrl is built from the base URL, the unpadded creation
                    // time and the ID, with the year placed directly after the base URL.
                    if (string.IsNullOrEmpty(dataPaging.Value.Rows[i]["Url"].ToString()))
                    {
                        time = Convert.ToDateTime(dataPaging.Value.Rows[i]["CreateDate"]);
                        dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "" + time.Value.Year + "/" + time.Value.Month + "-" + time.Value.Day + "/3_" + time.Value.Hour + time.Value.Minute + time.Value.Second + "_" + dataPaging.Value.Rows[i]["ID"] + ".shtml";
                        dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "" + time.Value.Year + "/" + time.Value.Month + "-" + time.Value.Day + "/3_" + time.Value.Hour + time.Value.Minute + time.Value.Second + "_" + dataPaging.Value.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        // "{$site12}/a.shtml" becomes site 12's base URL plus "/a.shtml"; a value
                        // without exactly two pieces is left as stored.
                        arrUrl = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                        arrUrl = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrUrl.Length == 2)
                        {
                            dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arrUrl[0])) + arrUrl[1];
                        }
                    }

                    // ImageUrl must follow "{$fileA-B}path"; A and B are parsed as integers for
                    // _server.GetUrl, and a non-empty value in another form throws.
                    imageUrl = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        arrImageUrl = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        arrImageUrl2 = arrImageUrl[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrImageUrl2[0]), int.Parse(arrImageUrl2[1])) + arrImageUrl[1];
                    }
                }
            }
            return dataPaging;
        }

        #endregion
    }
}
