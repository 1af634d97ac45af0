/*
 * Reads ranked article lists for one site from that site's own table, choosing rows by the status
 * flags (deleted, checked, passed, published) and optionally by channel, by updating account, by
 * keyword or by creation-date range. Every query method calls Load for the site and gets that
 * site's connection. It then builds a WHERE fragment whose literals are rendered by
 * DBUtility.FieldValue for the connection's database type, and passes it to SqlString.SelectTop.
 * Unless an order is given, rows are ranked by TopNumber ascending, then newest CreateDate and ID.
 * The full-list overloads then rewrite each returned row in place, expanding {$site…} and {$file…}
 * placeholders into real addresses, or building a default .shtml address when Url is empty.
 */
using System;
using System.Data;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        #region DataTable

        /// <summary>
        /// 获得文章顶部数据（用于最新发布排序）
        /// </summary>
        public DataTable GetTop(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            // Every overload calls Load with the same siteID before GetConnection; keep that order
            // when adding overloads.
            Load(siteID);
            DBUtility.Connection connection = GetConnection(siteID);
            DBUtility.ConnectionType type = connection.Type;
            // Each site has its own article table, so siteID 5 reads table Article5.
            string tableName = "Article" + siteID;
            string fields = "ID,Title,Url,CreateDate";
            // Only the four flag columns filter here and there is no channel condition, so
            // articles from every channel of the site are ranked together.
            string filter = "IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(connection.Type, isPublished);
            // Pinned ranking: lower TopNumber first, then newer CreateDate, with ID descending as
            // the final tie-breaker for rows created at the same moment.
            string sql = DBUtility.SqlString.SelectTop(type, tableName, fields, filter, "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed)
        {
            Load(siteID);
            DBUtility.Connection connection = GetConnection(siteID);
            // Starting from null works because C# string concatenation treats null as empty, so
            // the first += yields just the channel clause.
            string filter = null;
            // Two or more IDs become an IN list and exactly one becomes an equality test; an empty
            // array reaches channelIDs[0] and throws IndexOutOfRangeException, so callers must
            // pass at least one ID.
            if (channelIDs.Length > 1)
            {
                filter += "ChannelID in(" + DBUtility.FieldValue.Ints(connection.Type, channelIDs) + ")";
            }
            else
            {
                filter += "ChannelID=" + DBUtility.FieldValue.Int(connection.Type, channelIDs[0]);
            }
            // IsPublished is not part of this filter, so published and unpublished rows matching
            // the other flags both come back.
            filter += " and IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed);
            // Only ID and CreateDate are selected, so callers of this overload get no title or
            // address columns.
            string sql = DBUtility.SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,CreateDate", filter, "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(int siteID, int channelID, bool isDeleted, bool isChecked, bool isPassed)
        {
            Load(siteID);
            DBUtility.Connection connection = GetConnection(siteID);
            string filter = "ChannelID=" + DBUtility.FieldValue.Int(connection.Type, channelID);
            // As in the array overload, published state is not filtered here.
            filter += " and IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed);
            string sql = DBUtility.SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,Title,Url,CreateDate", filter, "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(int siteID, int channelID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            DBUtility.Connection connection = GetConnection(siteID);
            string filter = "ChannelID=" + DBUtility.FieldValue.Int(connection.Type, channelID);
            // Same channel filter as the overload above with IsPublished added as a fourth flag.
            filter += " and IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(connection.Type, isPublished);
            string sql = DBUtility.SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,Title,Url,CreateDate", filter, "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");
            return connection.SelectTop(sql);
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(int siteID, int updateAccountID, bool isDeleted, bool isChecked, bool isPassed, string order, int top)
        {
            Load(siteID);
            // A null or empty order falls back to most recently updated first.
            if (string.IsNullOrEmpty(order)) order = "UpdateDate desc";
            DBUtility.Connection connection = GetConnection(siteID);
            DBUtility.ConnectionType type = connection.Type;
            string tableName = "Article" + siteID;
            string fields = "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName";
            // Filters by the account that last updated the article rather than by channel.
            string filter = "UpdateAccountID=" + DBUtility.FieldValue.Int(connection.Type, updateAccountID) + " and IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed);
            string sql = DBUtility.SqlString.SelectTop(type, tableName, fields, filter, order, false, top, "ID");
            DataTable dt = connection.SelectTop(sql);
            // Rows are rewritten in place so callers receive usable addresses instead of stored
            // templates; a null table is returned unchanged.
            if (dt != null)
            {
                string imageUrl = null;
                string[] urlArr = null;
                string[] fileArr = null;
                string[] arr = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // An empty Url means no address was stored, so one is built from the creation
                    // time and ID under the requested site's base address.
                    if (string.IsNullOrEmpty(dt.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dt.Rows[i]["CreateDate"]);
                        // Parts are not zero-padded: month 3, day 7, hour 9, minute 5, second 8
                        // and ID 42 give /year/3-7/3_958_42.shtml after the site base.
                        dt.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + "" + createDate.Value.Minute + "" + createDate.Value.Second + "_" + dt.Rows[i]["ID"].ToString() + ".shtml";
                        // WapUrl gets the identical path with the base from GetWapUrl, so both
                        // generated addresses stay aligned.
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + "" + createDate.Value.Minute + "" + createDate.Value.Second + "_" + dt.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored Url like {$site3}/a/b.shtml splits on "{$site" and "}" into
                        // ["3", "/a/b.shtml"], giving GetUrl(3) + "/a/b.shtml"; the site in the
                        // placeholder may differ from siteID. A Url without the placeholder yields
                        // one part and is kept as stored.
                        arr = dt.Rows[i]["Url"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                        {
                            dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(arr[0])) + arr[1];
                        }
                        // WapUrl is expanded independently, so either one may carry a placeholder
                        // while the other does not.
                        arr = dt.Rows[i]["WapUrl"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                        {
                            dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arr[0])) + arr[1];
                        }
                    }
                    // ImageUrl is handled for every row, whichever Url branch ran.
                    imageUrl = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // A non-empty ImageUrl is read as {$fileA-B}rest: {$file2-5}/img/x.jpg
                        // splits into ["2-5", "/img/x.jpg"], then into 2 and 5, giving
                        // _server.GetUrl(2, 5) + "/img/x.jpg". The indexing and int.Parse require
                        // that form, and a value in any other form throws here.
                        urlArr = imageUrl.Split(new string[2] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileArr = urlArr[0].Split(new char[1] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileArr[0]), int.Parse(fileArr[1])) + urlArr[1];
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            return null;
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetTop(isDeleted, isChecked, isPassed, isPublished, order, top);
            }
            return null;
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            Load(siteID);
            // An empty order uses the same pinned ranking the other overloads hard-code.
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            DBUtility.Connection connection = GetConnection(siteID);
            string filter = "IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(connection.Type, isPublished);
            // Selects the full column set, matching the account overload, so the row rewrite below
            // can read Url, WapUrl, CreateDate, ID and ImageUrl.
            string sql = DBUtility.SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", filter, order, false, top, "ID");
            DataTable dt = connection.SelectTop(sql);
            // Same in-place address expansion as the account overload; the copies must change
            // together if the URL formats change.
            if (dt != null)
            {
                string imageUrl = null;
                string[] urlArr = null;
                string[] fileArr = null;
                string[] arr = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(dt.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dt.Rows[i]["CreateDate"]);
                        dt.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + "" + createDate.Value.Minute + "" + createDate.Value.Second + "_" + dt.Rows[i]["ID"].ToString() + ".shtml";
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + "" + createDate.Value.Minute + "" + createDate.Value.Second + "_" + dt.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        arr = dt.Rows[i]["Url"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                        {
                            dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(arr[0])) + arr[1];
                        }
                        arr = dt.Rows[i]["WapUrl"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                        {
                            dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arr[0])) + arr[1];
                        }
                    }
                    imageUrl = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        urlArr = imageUrl.Split(new string[2] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileArr = urlArr[0].Split(new char[1] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileArr[0]), int.Parse(fileArr[1])) + urlArr[1];
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 获得文章顶部数据
        /// </summary>
        public DataTable GetTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            // With no keyword and no date bounds the query is the plain flag-filtered one, so it
            // is delegated; any search criterion takes the fuller path below.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order)) order = "TopNumber asc,CreateDate desc,ID desc";
            DBUtility.Connection connection = GetConnection(siteID);
            string filter = "IsDeleted=" + DBUtility.FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(connection.Type, isPublished);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-term search: "a,,b" splits into ["a", "b"] with the
                // empty entry dropped. Every term is ORed against Title, then Author, then Tags,
                // then Content, all inside one parenthesised group that is ANDed onto the flag
                // filter. A keyword made only of commas yields no terms and adds no clause.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywordArr = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywordArr != null && keywordArr.Length > 0)
                    {
                        filter += " and (";
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            // The first Title term has no leading or, so the group opens as (Title
                            // like … and each later condition joins with or.
                            if (i == 0)
                                filter += "Title like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keywordArr[i]) + "%");
                            else
                                filter += " or Title like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keywordArr[i]) + "%");
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            filter += " or Author like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keywordArr[i]) + "%");
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            filter += " or Tags like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keywordArr[i]) + "%");
                        }
                        for (int i = 0; i < keywordArr.Length; i++)
                        {
                            // Content is matched with < and > turned into &lt; and &gt;, so a term
                            // with angle brackets matches content storing them as entities; Title,
                            // Author and Tags use the term as typed.
                            filter += " or Content like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keywordArr[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        // Closing the group keeps the ORed search terms from loosening the ANDed
                        // status conditions.
                        filter += ")";
                    }
                }
                else
                {
                    // Single-term form of the same search: one parenthesised OR across Title,
                    // Author, Tags and Content, with the same entity handling for Content.
                    filter += " and (Title like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keyword) + "%") + " or Content like " + DBUtility.FieldValue.String(connection.Type, "%" + DBUtility.FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Both bounds give an inclusive between, and one bound gives >= or <=. With neither,
            // dates are unrestricted, which is only reached here when a keyword is set.
            if (minCreateDate != null && maxCreateDate != null)
            {
                filter += " and CreateDate between " + DBUtility.FieldValue.DateTime(connection.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                filter += " and CreateDate>=" + DBUtility.FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                filter += " and CreateDate<=" + DBUtility.FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            // Same column list as the non-search overload, so both return identically shaped
            // tables.
            string sql = DBUtility.SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", filter, order, false, top, "ID");
            DataTable dt = connection.SelectTop(sql);
            // Same address and image expansion as the other full-list overloads.
            if (dt != null)
            {
                string imageUrl = null;
                string[] urlArr = null;
                string[] fileArr = null;
                string[] arr = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(dt.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(dt.Rows[i]["CreateDate"]);
                        dt.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + "" + createDate.Value.Minute + "" + createDate.Value.Second + "_" + dt.Rows[i]["ID"].ToString() + ".shtml";
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + "" + createDate.Value.Minute + "" + createDate.Value.Second + "_" + dt.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        arr = dt.Rows[i]["Url"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                        {
                            dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(arr[0])) + arr[1];
                        }
                        arr = dt.Rows[i]["WapUrl"].ToString().Split(new string[2] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                        {
                            dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(arr[0])) + arr[1];
                        }
                    }
                    imageUrl = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        urlArr = imageUrl.Split(new string[2] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileArr = urlArr[0].Split(new char[1] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileArr[0]), int.Parse(fileArr[1])) + urlArr[1];
                    }
                }
            }
            return dt;
        }

        #endregion
    }
}
