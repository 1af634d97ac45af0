/*
 * Reads pages of image articles from a per-site table named Article plus the site ID, either
 * across the whole site or within a channel. The results can be narrowed by keywords over title,
 * author, tags and body, and by creation time. Each overload calls Load for the site and builds a
 * WHERE string from boolean flags rendered by FieldValue for the connection's database type. It
 * then counts the matches and fetches one page through SqlString.SelectPaging and
 * connection.SelectPaging. Before the page is returned, every row is rewritten in place: empty Url
 * and WapUrl values are generated from creation time and ID, {$site...} placeholders become a site
 * base address, and {$file...} image placeholders become a file server address.
 */
using System;
using System.Data.SqlClient;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;
namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        #region 图片管理

        //图片管理
        //获得网站级所有的图片分页数据
        public DataPaging GetImagePaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            // Site-wide page of image articles filtered only by the state flags; the DataPaging
            // holds its rows in Value, and when SelectPaging returns null that null is passed back
            // unchanged.
            Load(siteID);
            // With no order given, rows sort by TopNumber ascending, then newest CreateDate, then
            // highest ID; the unique ID at the end gives a total order, so consecutive pages over
            // unchanged data don't overlap.
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            // Each flag is an equality test rendered through FieldValue.Bool for connection.Type,
            // so the literal matches that database's boolean form; IsImage is always forced true,
            // so only image articles match.
            string where = "IsImage=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);
            // The match count is read first because it is needed both to build the page SQL and to
            // build the DataPaging result; the table name is per site, e.g. siteID 5 queries
            // Article5.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int count = connection.SelectInt(sql);
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
            DataPaging list = connection.SelectPaging(sql, count, pageNo, pageSize);
            if (list != null)
            {
                string value = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                DateTime createDate;
                // Rows are patched inside the returned table itself, so callers receive resolved
                // addresses rather than the stored values.
                for (int i = 0; i < list.Value.Rows.Count; i++)
                {
                    // An empty Url means none was stored, so both addresses are generated as the
                    // site base, then year/month-day/3_, then hour, minute and second with no zero
                    // padding, then _ID.shtml; e.g. time 9:05:07 and ID 42 end in 3_957_42.shtml.
                    if (string.IsNullOrEmpty(list.Value.Rows[i]["Url"].ToString()))
                    {
                        createDate = Convert.ToDateTime(list.Value.Rows[i]["CreateDate"]);
                        list.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + list.Value.Rows[i]["ID"].ToString() + ".shtml";
                        // WapUrl is generated only in this branch, from the same path on
                        // GetWapUrl's base; a row with a stored Url but an empty WapUrl goes to
                        // the else branch, where the empty value splits into zero parts and stays
                        // empty.
                        list.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + list.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        value = list.Value.Rows[i]["Url"].ToString();
                        // Splitting on '{$site' and '}' with empty entries removed turns
                        // '{$site12}/news/a.shtml' into '12' and '/news/a.shtml', so exactly two
                        // parts means a placeholder prefix; a plain address yields one part and is
                        // kept as stored, and any further '}' yields more parts and also skips
                        // resolution.
                        siteParts = value.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            list.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        // WapUrl gets the same placeholder check on its own, resolved through
                        // GetWapUrl for the site ID written in the value, which need not equal
                        // siteID.
                        value = list.Value.Rows[i]["WapUrl"].ToString();
                        siteParts = value.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            list.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    // ImageUrl is resolved whenever it is non-empty, with no part-count check,
                    // unlike Url and WapUrl.
                    value = list.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // '{$file3-7}/img/a.jpg' splits into '3-7' and '/img/a.jpg', and the first
                        // part splits on '-' into the two IDs passed to _server.GetUrl, giving
                        // that server address followed by '/img/a.jpg'.
                        fileParts = value.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // A value without that shape throws: 'a.jpg' reaches int.Parse as
                        // non-numeric text and raises FormatException, and a placeholder with
                        // nothing after '}' leaves one part, so fileParts[1] raises
                        // IndexOutOfRangeException.
                        list.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return list;
        }
        //获得网站栏目级所有的图片分页数据
        public DataPaging GetImagePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            // Channel-level page of image articles; unlike the site-level overload, no IsPublished
            // condition is added, and the channel clause comes first so the flag tests can be
            // appended after ' and '.
            Load(siteID);
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            string where = null;
            // With isReadChildChannel, the channel set comes from _channel.GetChildIDs and is
            // rendered by FieldValue.Ints into an in(...) list; otherwise only rows whose
            // ChannelID equals channelID match.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            }
            where += " and IsImage=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);
            // Count and page queries share one where string, so the total handed to SelectPaging
            // describes exactly the rows being paged.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int count = connection.SelectInt(sql);
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
            DataPaging list = connection.SelectPaging(sql, count, pageNo, pageSize);
            if (list != null)
            {
                string value = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                DateTime createDate;
                // This is the same in-place address resolution as the site-level overload; a
                // change to the placeholder or generated-path rules has to be repeated in all
                // three loops of this file.
                for (int i = 0; i < list.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(list.Value.Rows[i]["Url"].ToString()))
                    {
                        createDate = Convert.ToDateTime(list.Value.Rows[i]["CreateDate"]);
                        list.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + list.Value.Rows[i]["ID"].ToString() + ".shtml";
                        list.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + list.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        value = list.Value.Rows[i]["Url"].ToString();
                        siteParts = value.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            list.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        value = list.Value.Rows[i]["WapUrl"].ToString();
                        siteParts = value.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            list.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    value = list.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        fileParts = value.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        list.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return list;
        }
        //获得网站级所有符合条件的图片分页数据
        public DataPaging GetImagePaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            // This shortcut hands off to the flag-only site overload, whose query carries no
            // keyword or date conditions.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
                return GetImagePaging(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
            Load(siteID);
            if (string.IsNullOrEmpty(order))
                order = "TopNumber asc,CreateDate desc,ID desc";
            LordaTor.DBUtility.Connection connection = GetConnection(siteID);
            string where = "IsImage=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);
            string[] keywordValues = null;
            if (!string.IsNullOrEmpty(keyword))
            {
                // A keyword without a comma goes to the else branch, which builds the same
                // four-column or group for that single term, including the angle-bracket
                // replacement for Content.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so 'red,,blue' gives two terms; a keyword made
                    // only of commas gives an empty array, and then no keyword condition is
                    // appended at all.
                    keywordValues = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywordValues != null && keywordValues.Length > 0)
                    {
                        where += " and (";
                        // All terms go into one parenthesised or group, ordered by column: every
                        // term against Title, then Author, Tags and Content. Only the first Title
                        // test omits the leading ' or ', which keeps the group well formed; e.g.
                        // 'a,b' gives (Title like %a% or Title like %b% or Author like %a% ... or
                        // Content like %b%).
                        for (int i = 0; i < keywordValues.Length; i++)
                        {
                            if (i == 0)
                                where += "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywordValues[i]) + "%");
                            else
                                where += " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywordValues[i]) + "%");
                        }
                        for (int i = 0; i < keywordValues.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywordValues[i]) + "%");
                        }
                        for (int i = 0; i < keywordValues.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywordValues[i]) + "%");
                        }
                        // Content terms have < and > replaced by &lt; and &gt; before formatting,
                        // so a term containing angle brackets is compared with their entity form
                        // in Content; the other three columns get the raw term.
                        for (int i = 0; i < keywordValues.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywordValues[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }
            // Creation-time conditions are rendered by FieldValue.DateTime for the connection
            // type; the between form includes both ends, and the single-bound forms use >= or <=.
            if (minCreateDate != null && maxCreateDate != null)
                where += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            else if (minCreateDate != null)
                where += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            else if (maxCreateDate != null)
                where += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            // Keyword and date conditions feed the count as well as the page query, so the paging
            // total reflects the filtered set.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", where, "", "ID");
            int count = connection.SelectInt(sql);
            sql = SqlString.SelectPaging(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, count, "ID");
            DataPaging list = connection.SelectPaging(sql, count, pageNo, pageSize);
            if (list != null)
            {
                string value = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] siteParts = null;
                DateTime createDate;
                // Rows are rewritten by the same rules as in the other two overloads, including
                // the exceptions on a malformed non-empty ImageUrl.
                for (int i = 0; i < list.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(list.Value.Rows[i]["Url"].ToString()))
                    {
                        createDate = Convert.ToDateTime(list.Value.Rows[i]["CreateDate"]);
                        list.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + list.Value.Rows[i]["ID"].ToString() + ".shtml";
                        list.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + list.Value.Rows[i]["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        value = list.Value.Rows[i]["Url"].ToString();
                        siteParts = value.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            list.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                        value = list.Value.Rows[i]["WapUrl"].ToString();
                        siteParts = value.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (siteParts.Length == 2)
                        {
                            list.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                        }
                    }
                    value = list.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        fileParts = value.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        list.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return list;
        }
        #endregion

    }
}
