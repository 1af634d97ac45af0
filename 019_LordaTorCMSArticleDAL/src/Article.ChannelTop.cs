/*
 * Reads the first N rows of a site's article table as a DataTable and turns the stored link fields
 * into full addresses before returning them. Each querying method calls Load for the site and
 * takes that site's connection. It builds a WHERE string from flag values that FieldValue formats
 * for the connection's database type, and hands it to SqlString.SelectTop against the table named
 * "Article" plus the site ID. The returned rows are then walked once, and an empty Url or a
 * {$site...} or {$file...} placeholder is replaced with an address from _site or _server. The
 * keyword-and-date overload of GetTop passes the call to the plain overload when it has no filter
 * to add.
 */
using System;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
	/// <summary>
	/// 数据访问类:Article
	/// </summary>
	public partial class Article
	{
        /// <summary>
        /// 读取指定数量指定条件的信息文章DataTable
        /// </summary>
        public DataTable GetTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            // Load runs before the connection is taken and before _channel, _site and _server are
            // used further down.
            this.Load(siteID);

            // A null or empty order falls back to ascending TopNumber, then newest CreateDate,
            // with descending ID breaking any remaining ties.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            // connection.Type is passed to every FieldValue and SqlString call, so literals and
            // the top-N syntax are written for that database.
            Connection connection = GetConnection(siteID);

            string where = null;
            // With isReadChildChannel set, the channel filter is an IN list built from
            // _channel.GetChildIDs. Otherwise it matches channelID exactly. Each of the four
            // status flags is then ANDed on as an equality test, so passing false selects rows
            // where that flag is false; it does not drop the filter.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            }
            where += " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);

            // The table name is "Article" followed by the site ID, so siteID 3 reads Article3; top
            // caps the row count and ID is given as the key column.
            string select = SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");

            DataTable data = connection.SelectTop(select);

            // A null result is returned as it is; otherwise the rows are edited in place and the
            // same table is returned.
            if (data != null)
            {
                string imageUrl = null;
                string[] keys = null;
                string[] values = null;
                string[] url = null;
                DateTime? dt;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // An empty Url is rebuilt from CreateDate and ID, and WapUrl is overwritten
                    // too, whatever it held. For month 3, day 7, time 9:05:02 and ID 42 the tail
                    // is year + "/3-7/3_952_42.shtml", because no part is zero-padded.
                    if (string.IsNullOrEmpty((data.Rows[i]["Url"].ToString())))
                    {
                        dt = Convert.ToDateTime(data.Rows[i]["CreateDate"]);
                        data.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + data.Rows[i]["ID"] + ".shtml";
                        data.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + data.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        // A stored Url such as "{$site3}/a/b.shtml" splits into "3" and
                        // "/a/b.shtml", and becomes _site.GetUrl(3) followed by "/a/b.shtml".
                        url = data.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only a split into exactly two pieces is rewritten; a value with no
                        // braces gives one piece and is kept as stored.
                        if (url.Length == 2)
                        {
                            data.Rows[i]["Url"] = _site.GetUrl(int.Parse(url[0])) + url[1];
                        }

                        // WapUrl is checked on its own, so an empty WapUrl next to a filled Url
                        // gives zero pieces and stays empty.
                        url = data.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (url.Length == 2)
                        {
                            data.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(url[0])) + url[1];
                        }
                    }

                    // ImageUrl is rewritten no matter which Url branch ran.
                    imageUrl = data.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // "{$file2-7}/img/x.jpg" gives keys "2-7" and "/img/x.jpg", then values
                        // "2" and "7", so the result is _server.GetUrl(2, 7) followed by
                        // "/img/x.jpg". There is no length check here: a value not in this form
                        // makes the indexing or int.Parse throw.
                        keys = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = keys[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        data.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + keys[1];
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// 读取指定数量指定条件的信息文章DataTable
        /// </summary>
        public DataTable GetTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            // With no keyword and neither date bound there is nothing extra to filter on, so the
            // simpler overload does all the work.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            // From here the steps match the simpler overload until the keyword and date clauses
            // are appended.
            this.Load(siteID);

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection connection = GetConnection(siteID);

            string where = null;

            // The channel and status clauses are built exactly as in the simpler overload, so both
            // overloads filter the same base set.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            }
            where += " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);

            // Each keyword term is run through FieldValue.Format, then wrapped in % wildcards and
            // quoted with FieldValue.String, so it matches anywhere inside the column.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma makes a list of terms, all ORed inside one parenthesised group that is
                // ANDed to the base filter. "a,b" gives (Title like '%a%' or Title like '%b%' or
                // Author like '%a%' ... or Content like '%b%').
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // A keyword made only of commas, such as ",,", splits into an empty array, so
                    // no keyword clause is added and only the base and date filters apply.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // The first Title term has no leading "or", so the group opened just
                            // above starts with a valid condition.
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                        }

                        // The Author terms follow all the Title terms inside the same group, so
                        // one term matching any of the four columns is enough.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        // The Tags terms come next, still inside the open parenthesis that is
                        // closed after the Content terms.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        // Content is compared with the term HTML-escaped for angle brackets, so a
                        // term containing "<b>" matches the stored "&lt;b&gt;".
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%") + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }

            // With both bounds set, BETWEEN includes both ends. With one bound only, the open side
            // is left unlimited through >= or <=.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }

            // The column list matches the simpler overload, so both overloads return tables of the
            // same shape.
            string select = SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");

            DataTable data = connection.SelectTop(select);

            // The row walk below repeats the simpler overload's: an empty Url is rebuilt from
            // CreateDate, and placeholders in Url, WapUrl and ImageUrl are expanded.
            if (data != null)
            {
                string imageUrl = null;
                string[] keys = null;
                string[] values = null;
                string[] url = null;
                DateTime? dt;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // As above, an empty Url rebuilds both Url and WapUrl from the time parts and
                    // ID, with no zero padding.
                    if (string.IsNullOrEmpty((data.Rows[i]["Url"].ToString())))
                    {
                        dt = Convert.ToDateTime(data.Rows[i]["CreateDate"]);
                        data.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + data.Rows[i]["ID"] + ".shtml";
                        data.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + data.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        // Only a two-piece split such as "3" and a path tail is rewritten;
                        // anything else is kept.
                        url = data.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (url.Length == 2)
                        {
                            data.Rows[i]["Url"] = _site.GetUrl(int.Parse(url[0])) + url[1];
                        }

                        url = data.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (url.Length == 2)
                        {
                            data.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(url[0])) + url[1];
                        }
                    }

                    imageUrl = data.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // This expects the "{$file<a>-<b>}<tail>" form. Other non-empty values
                        // throw on indexing or parsing.
                        keys = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = keys[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        data.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + keys[1];
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// 读取图片信息文章的DataTable
        /// </summary>
        public DataTable GetImageTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            return null;
        }

        /// <summary>
        /// 读取指定关键字指定条件的图片信息文章DataTable
        /// </summary>
        public DataTable GetImageTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top)
        {
            // With no keyword and neither date bound, the call goes to the six-argument overload
            // with the same flags, order and top.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetImageTop(isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            return null;
        }

        /// <summary>
		/// 读取图片信息文章的DataTable
		/// </summary>
        public DataTable GetImageTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
		{
            // This overload has no channel filter, so it reads across every channel in the site's
            // table.
            this.Load(siteID);

            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection connection = GetConnection(siteID);

            // IsImage is always required to be true here; the four status flags are ANDed on as
            // equality tests, as in GetTop.
            string where = "IsImage=" + FieldValue.Bool(connection.Type, true) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);

            // The same column list and top-N call as GetTop are used, so callers get the same
            // table shape.
            string select = SqlString.SelectTop(connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");

            DataTable data = connection.SelectTop(select);

            if (data != null)
            {
                string imageUrl = null;
                string[] keys = null;
                string[] values = null;
                string[] url = null;
                DateTime? dt;
                // The link rewriting repeats GetTop's, including rebuilding both links when Url is
                // empty.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty((data.Rows[i]["Url"].ToString())))
                    {
                        dt = Convert.ToDateTime(data.Rows[i]["CreateDate"]);
                        data.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + data.Rows[i]["ID"] + ".shtml";
                        data.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + data.Rows[i]["ID"] + ".shtml";
                    }
                    else
                    {
                        url = data.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (url.Length == 2)
                        {
                            data.Rows[i]["Url"] = _site.GetUrl(int.Parse(url[0])) + url[1];
                        }

                        url = data.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (url.Length == 2)
                        {
                            data.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(url[0])) + url[1];
                        }
                    }

                    imageUrl = data.Rows[i]["ImageUrl"].ToString();
                    // An empty ImageUrl is left as it is; a non-empty one must follow the
                    // {$file<a>-<b>} form or parsing throws.
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        keys = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        values = keys[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        data.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(values[0]), int.Parse(values[1])) + keys[1];
                    }
                }
            }

            return data;
		}
	}
}
