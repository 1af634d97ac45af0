/*
 * Fetches the top N media or "other" articles from one site's Article table and turns the stored
 * link fields of each row into full URLs. The keyword-aware overloads pass straight to the plain
 * overload when no keyword and no date bound is given. Otherwise they call Load and GetConnection
 * for the site, choose a default order, and build a WHERE string. That string holds flag filters,
 * an optional keyword search over Title, Author, Tags and Content, and an optional CreateDate
 * range, with every value rendered by FieldValue for the connection's type. After
 * SqlString.SelectTop builds the query and the connection runs it, every row's Url, WapUrl and
 * ImageUrl are rewritten in place through _site and _server before the table is returned.
 */
using System;
using System.Data;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        /// <summary>
        /// Returns up to top rows that have IsMedia set, limited to one channel or to the IDs that
        /// _channel.GetChildIDs returns for it, filtered by the four state flags, and optionally by
        /// keyword and CreateDate range. Link fields are rewritten before return.
        /// </summary>
        public DataTable GetMediaTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            // Only a call with no keyword and neither date bound is passed on. Supplying either
            // date alone is enough to take the full query path below.
            if (string.IsNullOrEmpty(keyword)
                && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
            }
            // Load runs before GetConnection and before the _site and _channel lookups, so it
            // stays at the top of the query path.
            Load(siteID);
            // The default order puts the lowest TopNumber first, then the newest CreateDate, then
            // the highest ID to break ties.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);
            // The WHERE string always starts with a channel test, so every later clause can be
            // appended with a leading " and ".
            string where = null;
            // With child channels, the ID list from _channel is rendered as an IN list. Otherwise
            // a single equality test on channelID is used.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsMedia=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted)
                + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed)
                + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);
            // Every keyword is wrapped in % on both sides, so it matches anywhere in the column.
            // FieldValue.Format is applied to the raw keyword before the % signs are added.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma anywhere in the keyword switches to multi-keyword mode. A keyword
                // without commas goes to the single four-column clause in the else branch.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blanks, so "a,,b" yields ["a","b"]. A keyword of
                    // only commas, such as ",", yields an empty array. In that case no keyword
                    // clause is added at all, and only the flags and dates filter.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        // Only the first Title test has no leading " or ", because it follows the
                        // opening parenthesis directly. For ["a","b"] the group reads "(Title like
                        // %a% or Title like %b% or Author like %a% or ... or Content like %b%)",
                        // ordered by column rather than by keyword.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // For Content only, < and > in each keyword become &lt; and &gt; before
                        // matching, so the pattern is compared with Content that stores those
                        // characters as entities.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Content like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // With both bounds the range is BETWEEN, which is inclusive at both ends. With one
            // bound it is >= or <=, and with none no date clause is added.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            // The table name is "Article" followed by the site ID, so site 5 reads Article5. The
            // column list does not include Content, so the search can match text that the result
            // rows do not carry.
            string sql = LordaTor.DBUtility.SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsMedia,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            // The query runs on the connection chosen for this site. The loop below is skipped
            // when SelectTop returns null, and null is then returned as is.
            DataTable dataTable = conn.SelectTop(sql);
            if (dataTable != null)
            {
                // These working variables are declared once and overwritten on every row, so each
                // row's values come only from its own fields.
                string imageUrlOld = null;
                string[] urlParts = null;
                string[] wapUrlParts = null;
                string[] fileParts = null;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // An empty Url means the row has no stored link. Both Url and WapUrl are then
                    // generated from CreateDate and ID, and any stored WapUrl is replaced.
                    if (string.IsNullOrEmpty(dataTable.Rows[i]["Url"].ToString()))
                    {
                        DateTime? dateTime = Convert.ToDateTime(dataTable.Rows[i]["CreateDate"]);
                        // The path is the site URL, "/", the year, "/month-day", "/3_", then hour,
                        // minute and second joined without padding, "_ID.shtml". For month 3, day
                        // 7, time 9:05:03 and ID 42 the tail is "/3-7/3_953_42.shtml". The same
                        // prefix rule on _site.GetWapUrl builds WapUrl.
                        dataTable.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + dateTime.Value.Year + "/" + dateTime.Value.Month + "-" + dateTime.Value.Day
                            + "/3_" + dateTime.Value.Hour + dateTime.Value.Minute + dateTime.Value.Second + "_" + dataTable.Rows[i]["ID"].ToString() + ".shtml";
                        dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + dateTime.Value.Year + "/" + dateTime.Value.Month + "-" + dateTime.Value.Day
                            + "/3_" + dateTime.Value.Hour + dateTime.Value.Minute + dateTime.Value.Second + "_" + dataTable.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored link such as "{$site5}/a/b.shtml", split on "{$site" and "}"
                        // with empties removed, gives ["5", "/a/b.shtml"].
                        urlParts = dataTable.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only an exact two-part split is rewritten, to the URL of the embedded
                        // site ID plus the remaining path. A link without the placeholder usually
                        // splits into one part and is left unchanged. If the first part is not
                        // numeric, int.Parse throws and the whole call fails.
                        if (urlParts.Length == 2)
                        {
                            dataTable.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlParts[0])) + urlParts[1];
                        }
                        // WapUrl is resolved separately with the same placeholder rule, so one of
                        // the two links can be rewritten while the other is kept as stored.
                        wapUrlParts = dataTable.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (wapUrlParts.Length == 2)
                        {
                            dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(wapUrlParts[0])) + wapUrlParts[1];
                        }
                    }
                    // ImageUrl is resolved for every row, whichever branch handled the links. An
                    // empty value is left empty.
                    imageUrlOld = dataTable.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrlOld))
                    {
                        // A value such as "{$file3-7}/img/x.jpg" splits into ["3-7",
                        // "/img/x.jpg"]. Unlike the site links, the part count is not checked
                        // here.
                        fileParts = imageUrlOld.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // The "3-7" part splits on '-' into ["3","7"], which become the two
                        // integer arguments of _server.GetUrl. The result is "/img/x.jpg" appended
                        // to the URL that _server.GetUrl(3,7) returns. A value without this form
                        // makes the indexing or int.Parse throw.
                        string[] siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataTable.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // The returned table is the same one the connection produced, with its link columns
            // already overwritten.
            return dataTable;
        }

        public DataTable GetOtherTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            return null;
        }

        /// <summary>
        /// 获取文章稿件最新的top N条
        /// </summary>
        public DataTable GetOtherTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword)
                && minCreateDate == null && maxCreateDate == null)
            {
                return GetOtherTop(isDeleted,isChecked,isPassed,isPublished,order,top);
            }
            return null;
        }

        /// <summary>
        /// Returns up to top rows that have IsOther set and match the four state flags in the
        /// site's Article table. Unlike GetMediaTop, there is no channel test, keyword or date
        /// filter.
        /// </summary>
        public DataTable GetOtherTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            // Load is called before GetConnection and before the _site and _server lookups in the
            // row loop, as in the other query paths.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);
            // The WHERE string starts with the IsOther test rather than a channel test, so every
            // flag clause is appended with a leading " and ".
            string where = "IsOther=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, true)
                + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted)
                + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed)
                + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);
            // The query reads the same per-site table and column set as GetMediaTop, with IsOther
            // in the fifth position.
            string sql = LordaTor.DBUtility.SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dataTable = conn.SelectTop(sql);
            if (dataTable != null)
            {
                string imageUrlOld = null;
                string[] urlParts = null;
                string[] wapUrlParts = null;
                string[] fileParts = null;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Rows are rewritten exactly as in GetMediaTop. An empty Url is generated from
                    // CreateDate and ID, a "{$siteN}" link is resolved through _site, and a
                    // "{$fileA-B}" ImageUrl is resolved through _server.
                    if (string.IsNullOrEmpty(dataTable.Rows[i]["Url"].ToString()))
                    {
                        DateTime? dateTime = Convert.ToDateTime(dataTable.Rows[i]["CreateDate"]);
                        dataTable.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + dateTime.Value.Year + "/" + dateTime.Value.Month + "-" + dateTime.Value.Day
                            + "/3_" + dateTime.Value.Hour + dateTime.Value.Minute + dateTime.Value.Second + "_" + dataTable.Rows[i]["ID"].ToString() + ".shtml";
                        dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + dateTime.Value.Year + "/" + dateTime.Value.Month + "-" + dateTime.Value.Day
                            + "/3_" + dateTime.Value.Hour + dateTime.Value.Minute + dateTime.Value.Second + "_" + dataTable.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        urlParts = dataTable.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urlParts.Length == 2)
                        {
                            dataTable.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlParts[0])) + urlParts[1];
                        }
                        wapUrlParts = dataTable.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (wapUrlParts.Length == 2)
                        {
                            dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(wapUrlParts[0])) + wapUrlParts[1];
                        }
                    }
                    imageUrlOld = dataTable.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrlOld))
                    {
                        fileParts = imageUrlOld.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        string[] siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataTable.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // Callers get the rewritten table, or null when the connection returned none.
            return dataTable;
        }

        /// <summary>
        /// 获取文章稿件最新的top N条
        /// </summary>
        public DataTable GetOtherTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            // With no keyword and no date bound, the work goes to the eight-argument overload,
            // which filters only on the flags. Any keyword or single date bound takes the full
            // path below.
            if (string.IsNullOrEmpty(keyword)
                && minCreateDate == null && maxCreateDate == null)
            {
                return GetOtherTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            LordaTor.DBUtility.Connection conn = GetConnection(siteID);
            // Filtering starts from IsOther and the four state flags, with no channel restriction.
            // The keyword and date clauses below are appended to this with " and ".
            string where = "IsOther=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, true)
                + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isDeleted)
                + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPassed)
                + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(conn.Type, isPublished);
            // The keyword search works as in GetMediaTop. Comma input is split with empty entries
            // dropped, a comma-only keyword adds no clause, and each keyword is searched across
            // Title, Author, Tags and Content inside one parenthesised OR group.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        // Content patterns again have < and > replaced by &lt; and &gt;, unlike
                        // the Title, Author and Tags patterns.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Author like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Tags like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword) + "%")
                        + " or Content like " + LordaTor.DBUtility.FieldValue.String(conn.Type, "%" + LordaTor.DBUtility.FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // CreateDate bounds are inclusive. Both bounds give BETWEEN, and a single bound gives
            // >= or <=.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            // The table name is built from siteID alone, so only that site's Article table is
            // read.
            string sql = LordaTor.DBUtility.SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dataTable = conn.SelectTop(sql);
            if (dataTable != null)
            {
                string imageUrlOld = null;
                string[] urlParts = null;
                string[] wapUrlParts = null;
                string[] fileParts = null;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Rows with no stored Url get both links generated from the site URLs,
                    // CreateDate and ID, in the same "/year/month-day/3_hms_ID.shtml" form.
                    if (string.IsNullOrEmpty(dataTable.Rows[i]["Url"].ToString()))
                    {
                        DateTime? dateTime = Convert.ToDateTime(dataTable.Rows[i]["CreateDate"]);
                        dataTable.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + dateTime.Value.Year + "/" + dateTime.Value.Month + "-" + dateTime.Value.Day
                            + "/3_" + dateTime.Value.Hour + dateTime.Value.Minute + dateTime.Value.Second + "_" + dataTable.Rows[i]["ID"].ToString() + ".shtml";
                        dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + dateTime.Value.Year + "/" + dateTime.Value.Month + "-" + dateTime.Value.Day
                            + "/3_" + dateTime.Value.Hour + dateTime.Value.Minute + dateTime.Value.Second + "_" + dataTable.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        // A stored link is rewritten only when the "{$site" and "}" split gives
                        // exactly two parts. The embedded number selects the site whose base URL
                        // replaces the placeholder.
                        urlParts = dataTable.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urlParts.Length == 2)
                        {
                            dataTable.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlParts[0])) + urlParts[1];
                        }
                        wapUrlParts = dataTable.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (wapUrlParts.Length == 2)
                        {
                            dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(wapUrlParts[0])) + wapUrlParts[1];
                        }
                    }
                    imageUrlOld = dataTable.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrlOld))
                    {
                        // The "{$fileA-B}" placeholder is replaced by _server.GetUrl(A, B). Both
                        // numbers must parse as integers, or the call throws.
                        fileParts = imageUrlOld.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        string[] siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dataTable.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            // The returned table holds the rewritten Url, WapUrl and ImageUrl values in place of
            // the stored ones.
            return dataTable;
        }
    }
}
