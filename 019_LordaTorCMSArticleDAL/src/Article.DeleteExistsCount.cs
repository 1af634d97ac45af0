/*
 * Reads and writes rows of one site's article table, whose name is "Article" followed by the site
 * ID, so site 5 uses "Article5". Each site-scoped method calls Load(siteID), then
 * GetConnection(siteID), and uses the connection's Type to turn every argument into SQL text
 * through FieldValue. It then builds the statement with SqlString and runs it through the matching
 * Connection method. The statements cover updates, deletes and dropping the whole table, existence
 * checks, single-value lookups, the lead article's web and wap URLs, and counts filtered by status
 * flags, channel, author account, keyword and creation date. DeleteBySiteID also removes the
 * site's entry from the shared _dataIndex.
 */
using System;
using System.Data;

using LordaTor.DBUtility;
using LordaTor.CMS.DAL;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        /// <summary>
        /// Overwrites 22 editable columns of the article whose ID equals id in the site's table and
        /// returns what connection.Update returns. Creation fields, ChannelID, TopNumber and
        /// IsDeleted are not in the column list, so this overload leaves them unchanged.
        /// </summary>
        public int Update(int siteID, int id, string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string content, string url, string wapUrl, DateTime? updateDate, string source, string author, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, bool isChecked, bool isPassed, bool isPublished, int updateAccountID, string updateAccountName)
        {
            // Load(siteID) runs before GetConnection(siteID), the same order the other site-scoped
            // methods in this file use, so keep it when adding a method.
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            // The table is chosen per site by appending the number, so siteID 12 targets
            // "Article12".
            string tableName = "Article" + siteID;
            string sql;

            // fieldNames and fieldValues are matched by position, so column i gets value i.
            // Adding, removing or reordering a column means changing both arrays the same way, or
            // values land in the wrong columns.
            string[] fieldNames = new string[] {   "Title",   "TitleStyle",   "IsImage",   "IsMedia",   "IsOther",   "Content",   "Url",   "WapUrl",   "UpdateDate",   "Source",   "Author",   "Summary",   "ImageUrl",   "Tags",   "SeoTitle",   "SeoKeywords",   "SeoDescription",   "IsChecked",   "IsPassed",   "IsPublished",   "UpdateAccountID",   "UpdateAccountName" };
            string[] fieldValues = new string[] { 
                FieldValue.String(connection.Type, title),
                FieldValue.String(connection.Type, titleStyle),
                FieldValue.Bool(connection.Type, isImage),
                FieldValue.Bool(connection.Type, isMedia),
                FieldValue.Bool(connection.Type, isOther),
                FieldValue.String(connection.Type, content),
                FieldValue.String(connection.Type, url),
                FieldValue.String(connection.Type, wapUrl),
                FieldValue.DateTime(connection.Type, updateDate),
                FieldValue.String(connection.Type, source),
                FieldValue.String(connection.Type, author),
                FieldValue.String(connection.Type, summary),
                FieldValue.String(connection.Type, imageUrl),
                FieldValue.String(connection.Type, tags),
                FieldValue.String(connection.Type, seoTitle),
                FieldValue.String(connection.Type, seoKeywords),
                FieldValue.String(connection.Type, seoDescription),
                FieldValue.Bool(connection.Type, isChecked),
                FieldValue.Bool(connection.Type, isPassed),
                FieldValue.Bool(connection.Type, isPublished),
                FieldValue.Int(connection.Type, updateAccountID),
                FieldValue.String(connection.Type, updateAccountName)
            };
            // The WHERE text limits the update to the single row whose ID equals id.
            sql = SqlString.Update(connectionType, tableName, fieldNames, fieldValues, "ID=" + FieldValue.Int(connection.Type, id));

            return connection.Update(sql);
        }

        /// <summary>
        /// Moves one article to another channel by setting only its ChannelID column.
        /// </summary>
        public int Update(int siteID, int id, int channelID)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            string[] fieldNames = new string[] { "ChannelID" };
            string[] fieldValues = new string[] 
            {
                FieldValue.Int(connection.Type,channelID),
            };
            sql = SqlString.Update(connectionType, tableName, fieldNames, fieldValues, "ID=" + FieldValue.Int(connection.Type, id));

            return connection.Update(sql);
        }

        /// <summary>
        /// Moves several articles at once: every row whose ID is in ids gets the same ChannelID.
        /// </summary>
        public int Update(int siteID, int[] ids, int channelID)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            string[] fieldNames = new string[] { "ChannelID" };
            string[] fieldValues = new string[] 
            {
                FieldValue.Int(connection.Type,channelID),
            };
            // FieldValue.Ints renders the whole ids array as the contents of one SQL IN list.
            sql = SqlString.Update(connectionType, tableName, fieldNames, fieldValues, "ID in(" + FieldValue.Ints(connection.Type, ids) + ")");

            return connection.Update(sql);
        }

        /// <summary>
        /// Deletes the single article row whose ID equals id and returns what connection.Delete
        /// returns.
        /// </summary>
        public int Delete(int siteID, int id)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            sql = SqlString.Delete(connectionType, tableName, "ID=" + FieldValue.Int(connection.Type, id));

            return connection.Delete(sql);
        }

        /// <summary>
        /// Deletes every article row whose ID is in the ids array, in one statement.
        /// </summary>
        public int Delete(int siteID, int[] ids)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            sql = SqlString.Delete(connectionType, tableName, "ID in(" + FieldValue.Ints(connection.Type, ids) + ")");

            return connection.Delete(sql);
        }

        /// <summary>
        /// Deletes all articles of one channel, matched on ChannelID rather than on ID.
        /// </summary>
        public int DeleteByChannelID(int siteID, int channelID)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            sql = SqlString.Delete(connectionType, tableName, "ChannelID=" + FieldValue.Int(connection.Type, channelID));

            return connection.Delete(sql);
        }

        /// <summary>
        /// Deletes the articles of every channel listed in channelIDs, using one IN filter on
        /// ChannelID.
        /// </summary>
        public int DeleteByChannelID(int siteID, int[] channelIDs)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            sql = SqlString.Delete(connectionType, tableName, "ChannelID in(" + FieldValue.Ints(connection.Type, channelIDs) + ")");

            return connection.Delete(sql);
        }

        /// <summary>
        /// Removes a site's articles by dropping the site's whole table instead of deleting rows,
        /// so later calls for this site have no table to work on until one exists again.
        /// </summary>
        public void DeleteBySiteID(int siteID)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string sql;

            sql = SqlString.DropTable(connectionType, tableName);

            connection.DropTable(sql);
            // The site's entry in _dataIndex is removed after the drop, so the shared index no
            // longer holds this site's ID once its table is gone.
            _dataIndex.Remove(siteID);
        }

        /// <summary>
        /// Returns true when the channel holds at least one article row, in any state.
        /// </summary>
        public bool Exists(int siteID, int channelID)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string fieldName = "ID";
            string filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            string sql = SqlString.SelectValue(connectionType, tableName, fieldName, filter, "", "ID");

            // Any non-null value from SelectObject counts as a match, and anything else yields
            // false.
            object obj = connection.SelectObject(sql);
            if (obj != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the channel already holds an article with this exact title.
        /// </summary>
        public bool Exists(int siteID, int channelID, string title)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string fieldName = "ID";
            // The title is compared with "=", not "like", so only an identical title stored in
            // that channel matches.
            string filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID) + " and Title=" + FieldValue.String(connection.Type, title);
            string sql = SqlString.SelectValue(connectionType, tableName, fieldName, filter, "", "ID");

            object obj = connection.SelectObject(sql);
            if (obj != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks that article id belongs to one of the given channels and also has exactly the
        /// three given flag values.
        /// </summary>
        public bool Exists(int siteID, int[] channelIDs, int id, bool isDeleted, bool isChecked, bool isPassed)
        {
            // A null channel list returns false at once, before Load or any database call.
            if (channelIDs == null)
            {
                return false;
            }

            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter;
            string sql;

            // All five conditions are joined with "and", so a row must satisfy every one of them.
            filter = "ChannelID in(" + FieldValue.Ints(connection.Type, channelIDs) + ") and ID=" + FieldValue.Int(connection.Type, id)
                + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);
            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "ID", filter, "", "ID");

            object obj = connection.SelectObject(sql);
            if (obj != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the channel has any article whose TopNumber is less than or equal to
        /// maxTopNumber.
        /// </summary>
        public bool ExistsTopNumber(int siteID, int channelID, int maxTopNumber)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter;
            string sql;

            filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID)
                + " and TopNumber<=" + FieldValue.Int(connection.Type, maxTopNumber);
            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "ID", filter, "", "ID");

            object obj = connection.SelectObject(sql);
            if (obj != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up an article's ID by channel and exact title and returns it through SelectInt.
        /// </summary>
        public int GetID(int siteID, int channelID, string title)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID) + " and Title=" + FieldValue.String(connection.Type, title);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "ID", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Looks up the ID of the article in the channel whose TopNumber equals topNumber.
        /// </summary>
        public int GetID(int siteID, int channelID, int topNumber)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID) + " and TopNumber=" + FieldValue.Int(connection.Type, topNumber);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "ID", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Returns the ChannelID column of the article whose ID equals id.
        /// </summary>
        public int GetChannelID(int siteID, int id)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "ID=" + FieldValue.Int(connection.Type, id);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "ChannelID", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Returns the TopNumber column of the article whose ID equals id.
        /// </summary>
        public int GetTopNumber(int siteID, int id)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "ID=" + FieldValue.Int(connection.Type, id);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "TopNumber", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Returns the largest TopNumber in the channel that does not exceed maxTopNumber. With
        /// TopNumbers 1, 3 and 7 and a limit of 5, the rows 1 and 3 pass the filter and 3 is
        /// returned.
        /// </summary>
        public int GetMaxTopNumber(int siteID, int channelID, int maxTopNumber)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID) + " and TopNumber<=" + FieldValue.Int(connection.Type, maxTopNumber);
            // The selected field is the aggregate "max(TopNumber)", so the query yields one value
            // rather than a row per article.
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "max(TopNumber)", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Narrows a list of candidate IDs to those in the given channels that also have the given
        /// deleted, checked and passed flags, and returns the IDs found.
        /// </summary>
        public int[] GetIDs(int siteID, int[] channelIDs, int[] ids, bool isDeleted, bool isChecked, bool isPassed)
        {
            // Either list being null returns null at once, before Load or any database call.
            if (channelIDs == null || ids == null)
            {
                return null;
            }

            Load(siteID);

            Connection connection = GetConnection(siteID);

            string filter;
            string sql;

            filter = "ChannelID in(" + FieldValue.Ints(connection.Type, channelIDs) + ") and ID in(" + FieldValue.Ints(connection.Type, ids) + ")"
                + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);
            sql = SqlString.SelectTop(connection.Type, "Article" + siteID, "ID", filter, "", false, 0, "ID");

            DataTable dataTable = connection.SelectTop(sql);

            // A null table also yields null, while a table with no rows yields an empty array.
            if (dataTable != null)
            {
                int[] _ids = new int[dataTable.Rows.Count];

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Each row's ID value is converted with Convert.ToInt32 and stored in the same
                    // position the row had in the result.
                    _ids[i] = System.Convert.ToInt32(dataTable.Rows[i]["ID"]);
                }
                return _ids;
            }

            return null;
        }

        /// <summary>
        /// Returns the web and wap URLs of a channel's lead article, or null when no article
        /// matches.
        /// </summary>
        public string[] GetFirstUrls(int siteID, int channelID)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;

            string tableName = "Article" + siteID;
            string fieldNames = "ID,Url,WapUrl,CreateDate";
            // Only articles that are not deleted and are checked, passed and published are
            // considered.
            string filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID)
                + " and IsDeleted=" + FieldValue.Bool(connection.Type, false)
                + " and IsChecked=" + FieldValue.Bool(connection.Type, true)
                + " and IsPassed=" + FieldValue.Bool(connection.Type, true)
                + " and IsPublished=" + FieldValue.Bool(connection.Type, true);
            // The lowest TopNumber wins first, then the newest CreateDate, then the highest ID.
            // With two articles at TopNumber 1, the one created later is picked.
            string orderBys = "TopNumber asc,CreateDate desc,ID desc";
            // SelectRow is used, so only the single first row in that order is read.
            string sql = SqlString.SelectRow(connectionType, tableName, fieldNames, filter, orderBys, "ID");

            DataRow dataRow = connection.SelectRow(sql);
            if (dataRow != null)
            {
                // Index 0 holds the web URL and index 1 holds the wap URL.
                string[] moreUrls = new string[2];

                // An empty Url makes both addresses be built from the creation time and ID. The
                // stored WapUrl is not read in this case.
                if (string.IsNullOrEmpty(dataRow["Url"].ToString()))
                {
                    DateTime? createDate = Convert.ToDateTime(dataRow["CreateDate"]);

                    // Date parts are written without zero padding. Month 3 and day 7 give "3-7",
                    // hour 9, minute 5 and second 4 give "954", so ID 42 ends in
                    // "3-7/3_954_42.shtml" after the year and the site's base URL.
                    moreUrls[0] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dataRow["ID"].ToString() + ".shtml";
                    // Same path as the web URL, but placed after the site's wap base URL instead.
                    moreUrls[1] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + dataRow["ID"].ToString() + ".shtml";
                }
                else
                {
                    // Splitting on "{$site" and "}" with empty pieces dropped turns
                    // "{$site3}/news/a.shtml" into "3" and "/news/a.shtml".
                    string[] splitUrls = dataRow["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a split into exactly two pieces is read as a site reference. Any other
                    // shape keeps the stored Url unchanged.
                    if (splitUrls.Length == 2)
                    {
                        // The first piece is read as a site number with int.Parse, which throws
                        // FormatException when that piece is not a whole number. The base URL of
                        // that site is put in front of the remaining path.
                        moreUrls[0] = _site.GetUrl(int.Parse(splitUrls[0])) + splitUrls[1];
                    }
                    else
                    {
                        moreUrls[0] = dataRow["Url"].ToString();
                    }
                    // The stored WapUrl gets the same split, with the wap base URL used for the
                    // site reference.
                    string[] splitWapUrls = dataRow["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (splitWapUrls.Length == 2)
                    {
                        moreUrls[1] = _site.GetWapUrl(int.Parse(splitWapUrls[0])) + splitWapUrls[1];
                    }
                    else
                    {
                        moreUrls[1] = dataRow["WapUrl"].ToString();
                    }
                }
                return moreUrls;
            }

            return null;
        }

        /// <summary>
        /// Counts one account's articles in the site with the given deleted, checked and passed
        /// flags, optionally limited by creation date.
        /// </summary>
        public int GetCount(int siteID, int createAccountID, bool isDeleted, bool isChecked, bool isPassed, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter;
            string sql;

            filter = "CreateAccountID=" + FieldValue.Int(connection.Type, createAccountID) + " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted)
                + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);

            // With both bounds a SQL "between" is used, which includes both ends. With one bound,
            // ">=" or "<=" is used, and with neither no date condition is added.
            if (minCreateDate != null && maxCreateDate != null)
            {
                filter += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                filter += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                filter += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }

            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Counts articles across several channels with the given flags and optional creation-date
        /// bounds.
        /// </summary>
        public int GetCount(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            // A null channel list counts as zero without touching the database.
            if (channelIDs == null)
            {
                return 0;
            }

            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter;
            string sql;

            filter = "ChannelID in(" + FieldValue.Ints(connection.Type, channelIDs) + ") and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted)
                + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);

            // The date bounds follow the same three cases as in the account-based count above.
            if (minCreateDate != null && maxCreateDate != null)
            {
                filter += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                filter += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                filter += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }

            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Counts all articles in the site table with the given deleted, checked and passed flags
        /// and optional date bounds, without any channel or account condition.
        /// </summary>
        public int GetCount(int siteID, bool isDeleted, bool isChecked, bool isPassed, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter;
            string sql;

            filter = "IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked)
                + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed);

            if (minCreateDate != null && maxCreateDate != null)
            {
                filter += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                filter += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                filter += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }

            sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        public int GetCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            return 0;
        }

        public int GetCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetCount(isDeleted, isChecked, isPassed, isPublished);
            }

            return 0;
        }

        /// <summary>
        /// Counts the site's articles that match all four status flags, with no keyword or date
        /// condition.
        /// </summary>
        public int GetCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked)
                + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Counts the site's articles that match the four flags, optionally narrowed by keyword
        /// search and creation date.
        /// </summary>
        public int GetCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            // With no keyword and no date bound, the work goes to the flag-only overload above,
            // which builds the same four-flag filter.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
            }

            Load(siteID);

            Connection connection = GetConnection(siteID);
            string filter = "IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked)
                + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);

            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma switches to multi-term search. Text without a comma is searched as one
                // whole term, spaces included.
                if (keyword.IndexOf(',') > -1)
                {
                    // Empty pieces are dropped, so "a,,b" becomes "a" and "b". A lone "," gives no
                    // terms, and the length check below then adds no keyword condition at all.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // All the like tests sit in one pair of parentheses so their "or"s cannot
                        // override the "and" of the flag conditions. A row passes if any term
                        // appears in any of the four fields.
                        filter += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                // Each term goes through FieldValue.Format before being wrapped in
                                // "%" signs, so it is matched anywhere inside the Title.
                                filter += "Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                filter += " or Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                            }
                        }
                        // Author, then Tags, then Content tests are added in turn for every term,
                        // all joined by "or" to the Title tests.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            filter += " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            filter += " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Content is matched with '<' and '>' written as "&lt;" and "&gt;".
                            // The other fields are matched with the raw term.
                            filter += " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        // This closes the group opened before the Title tests.
                        filter += ")";
                    }
                }
                else
                {
                    // A single term is tested against the same four fields in one parenthesised
                    // "or" group, with the same escaping of '<' and '>' for Content only.
                    filter += " and (Title like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%")
                        + " or Author like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%")
                        + " or Tags like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword) + "%")
                        + " or Content like " + FieldValue.String(connection.Type, "%" + FieldValue.Format(connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                }
            }

            // Date bounds are added after the keyword group with the same three cases as in the
            // other counts.
            if (minCreateDate != null && maxCreateDate != null)
            {
                filter += " and CreateDate between " + FieldValue.DateTime(connection.Type, minCreateDate) + " and " + FieldValue.DateTime(connection.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                filter += " and CreateDate>=" + FieldValue.DateTime(connection.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                filter += " and CreateDate<=" + FieldValue.DateTime(connection.Type, maxCreateDate);
            }

            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", filter, "", "ID");

            return connection.SelectInt(sql);
        }

        /// <summary>
        /// Counts published-state articles of one channel, or of the channel IDs returned by
        /// _channel.GetChildIDs when isReadChildChannel is true.
        /// </summary>
        public int GetCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);

            Connection connection = GetConnection(siteID);

            string filter = null;
            if (isReadChildChannel)
            {
                // In child mode the filter uses exactly the IDs returned by GetChildIDs for this
                // site and channel, as one IN list.
                filter = "ChannelID in(" + FieldValue.Ints(connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                filter = "ChannelID=" + FieldValue.Int(connection.Type, channelID);
            }
            // The four flag conditions are added to whichever channel filter was chosen, so both
            // modes apply the same flags.
            filter += " and IsDeleted=" + FieldValue.Bool(connection.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(connection.Type, isChecked)
                + " and IsPassed=" + FieldValue.Bool(connection.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(connection.Type, isPublished);
            string sql = SqlString.SelectValue(connection.Type, "Article" + siteID, "count(ID)", filter, "", "ID");

            return connection.SelectInt(sql);
        }
    }
}
