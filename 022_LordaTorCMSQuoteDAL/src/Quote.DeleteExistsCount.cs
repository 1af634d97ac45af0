/*
 * Updates, deletes, tests and counts quote rows for one site, where each site keeps its rows in
 * its own table named "Quote" plus the site ID, so site 7 uses Quote7. Most methods take the same
 * path: call Load(siteID), get the site's connection from GetConnection(siteID), build a SQL
 * string with the SqlString helpers from literals that FieldValue renders for that connection's
 * Type, and run it through the matching Connection method. The shared members used here are
 * _dataIndex, which DeleteBySiteID clears for the site, _site, read to resolve URL placeholders,
 * and _channel, read to list child channels.
 */
using System;
using System.Data;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
	{
        #region Update

        /// <summary>
        /// Overwrites eighteen editable columns of one row, matched by ID, in the site's table.
        /// fieldNames and fieldValues are parallel arrays: entry n of one must describe the same
        /// column as entry n of the other, so a column added to one must be added to the other at
        /// the same index. ChannelID, TopNumber, IsDeleted and CreateDate are not in the list and
        /// keep their stored values. Returns the int that myConnection.Update reports.
        /// </summary>
        public int Update(int siteID, int id, string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string url, string wapUrl, DateTime updateDate, string source, string author, string summary, string imageUrl, string tags, bool isChecked, bool isPassed, bool isPublished, int updateAccountID, string updateAccountName)
        {
            // Every method here that queries calls Load(siteID) before GetConnection(siteID); new
            // methods should keep that order.
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            LordaTor.DBUtility.ConnectionType connectionType = myConnection.Type;
            string tableName = "Quote" + siteID;
            string[] fieldNames = new string[] { "Title", "TitleStyle", "IsImage", "IsMedia", "IsOther", "Url", "WapUrl", "UpdateDate", "Source", "Author", "Summary", "ImageUrl", "Tags", "IsChecked", "IsPassed", "IsPublished", "UpdateAccountID", "UpdateAccountName" };
            // Each value is rendered as a SQL literal for the connection's Type, so the same call
            // yields text suited to the site's database kind; the helper used (String, Bool,
            // DateTime, Int) must match the column at the same index in fieldNames.
            string[] fieldValues = new string[]
            {
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, title),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, titleStyle),
                LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isImage),
                LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isMedia),
                LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isOther),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, url),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, wapUrl),
                LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, updateDate),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, source),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, author),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, summary),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, imageUrl),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, tags),
                LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked),
                LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed),
                LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPublished),
                LordaTor.DBUtility.FieldValue.Int(myConnection.Type, updateAccountID),
                LordaTor.DBUtility.FieldValue.String(myConnection.Type, updateAccountName)
            };
            // The WHERE clause is ID= followed by id rendered as an int literal, so only rows with
            // that ID change.
            string sqlString = LordaTor.DBUtility.SqlString.Update(connectionType, tableName, fieldNames, fieldValues, "ID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, id));
            return myConnection.Update(sqlString);
        }

        /// <summary>
        /// Moves one quote to another channel by rewriting only its ChannelID; every other column
        /// stays as stored.
        /// </summary>
        public int Update(int siteID, int id, int channelID)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Update(myConnection.Type, "Quote" + siteID, new string[] { "ChannelID" }, new string[] { LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) }, "ID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, id));
            return myConnection.Update(sqlString);
        }

        /// <summary>
        /// Moves many quotes in one statement: ids is rendered as a list inside ID in(...), so ids
        /// {3, 8} selects rows 3 and 8, and every match gets the same channelID.
        /// </summary>
        public int Update(int siteID, int[] ids, int channelID)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Update(myConnection.Type, "Quote" + siteID, new string[] { "ChannelID" }, new string[] { LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) }, "ID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, ids) + ")");
            return myConnection.Update(sqlString);
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes the row with the given ID and returns the int reported by myConnection.Delete.
        /// </summary>
        public int Delete(int siteID, int id)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Delete(myConnection.Type, "Quote" + siteID, "ID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, id));
            return myConnection.Delete(sqlString);
        }

        /// <summary>
        /// Deletes all rows whose ID appears in ids, in one DELETE built with an ID in(...) clause.
        /// </summary>
        public int Delete(int siteID, int[] ids)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Delete(myConnection.Type, "Quote" + siteID, "ID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, ids) + ")");
            return myConnection.Delete(sqlString);
        }

        /// <summary>
        /// Deletes by exact match on the stored Url column, so every row sharing that Url is
        /// removed; the comparison uses the value as stored, before any {$site...} resolution that
        /// GetFirstUrls applies on read.
        /// </summary>
        public int Delete(int siteID, string url)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Delete(myConnection.Type, "Quote" + siteID, "Url=" + LordaTor.DBUtility.FieldValue.String(myConnection.Type, url));
            return myConnection.Delete(sqlString);
        }

        /// <summary>
        /// Deletes every quote in one channel; rows of child channels are not included, because the
        /// clause is a plain ChannelID equality.
        /// </summary>
        public int DeleteByChannelID(int siteID, int channelID)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Delete(myConnection.Type, "Quote" + siteID, "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID));
            return myConnection.Delete(sqlString);
        }

        /// <summary>
        /// Deletes every quote in any of the listed channels with one ChannelID in(...) clause.
        /// </summary>
        public int DeleteByChannelID(int siteID, int[] channelIDs)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.Delete(myConnection.Type, "Quote" + siteID, "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, channelIDs) + ")");
            return myConnection.Delete(sqlString);
        }

        /// <summary>
        /// Removes all of a site's quotes by dropping its table rather than deleting rows, so the
        /// table itself no longer exists afterwards. The siteID entry in _dataIndex is removed only
        /// after DropTable returns, so if DropTable throws, the entry stays. Nothing is returned.
        /// </summary>
        public void DeleteBySiteID(int siteID)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.DropTable(myConnection.Type, "Quote" + siteID);
            myConnection.DropTable(sqlString);
            _dataIndex.Remove(siteID);
        }

        #endregion

        #region Exists

        /// <summary>
        /// True when at least one row has this ChannelID; SelectValue asks for one ID value and any
        /// non-null result from SelectObject counts as a match.
        /// </summary>
        public bool Exists(int siteID, int channelID)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ID", "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID), "", "ID");
            if (myConnection.SelectObject(sqlString) != null) return true;
            return false;
        }

        /// <summary>
        /// True when the channel already holds a quote whose Title equals title, compared as the
        /// database compares strings.
        /// </summary>
        public bool Exists(int siteID, int channelID, string title)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ID", "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + " and Title=" + LordaTor.DBUtility.FieldValue.String(myConnection.Type, title), "", "ID");
            if (myConnection.SelectObject(sqlString) != null) return true;
            return false;
        }

        /// <summary>
        /// Checks that one quote lies in any of the given channels and has exactly the given
        /// IsDeleted, IsChecked and IsPassed flags; IsPublished is not part of the test. A null
        /// channelIDs returns false before Load or any query runs.
        /// </summary>
        public bool Exists(int siteID, int[] channelIDs, int id, bool isDeleted, bool isChecked, bool isPassed)
        {
            if (channelIDs == null) return false;
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, channelIDs) + ") and ID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, id) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + "";
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ID", whereString, "", "ID");
            if (myConnection.SelectObject(sqlString) != null) return true;
            return false;
        }

        /// <summary>
        /// True when the channel has any row whose TopNumber is at most maxTopNumber: with
        /// TopNumbers 2 and 9 and maxTopNumber 5, the row with 2 matches.
        /// </summary>
        public bool ExistsTopNumber(int siteID, int channelID, int maxTopNumber)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ID", "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + " and TopNumber<=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, maxTopNumber), "", "ID");
            if (myConnection.SelectObject(sqlString) != null) return true;
            return false;
        }

        #endregion

        #region Get

        /// <summary>
        /// Returns the ID of a quote found by channel and exact title; the value comes from
        /// SelectInt, so the result when no row matches is whatever that method gives.
        /// </summary>
        public int GetID(int siteID, int channelID, string title)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ID", "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + " and Title=" + LordaTor.DBUtility.FieldValue.String(myConnection.Type, title), "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Looks up an ID by channel plus an exact TopNumber, where ExistsTopNumber and
        /// GetMaxTopNumber use &lt;= instead.
        /// </summary>
        public int GetID(int siteID, int channelID, int topNumber)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ID", "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + " and TopNumber=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, topNumber), "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Reads the ChannelID column of one row, found by ID.
        /// </summary>
        public int GetChannelID(int siteID, int id)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "ChannelID", "ID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, id), "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Reads the TopNumber column of one row, found by ID.
        /// </summary>
        public int GetTopNumber(int siteID, int id)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "TopNumber", "ID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, id), "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Returns the largest TopNumber in the channel that does not exceed maxTopNumber: with
        /// TopNumbers 1, 4 and 9 and maxTopNumber 5, rows 1 and 4 pass the filter and max gives 4.
        /// </summary>
        public int GetMaxTopNumber(int siteID, int channelID, int maxTopNumber)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "max(TopNumber)", "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + " and TopNumber<=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, maxTopNumber), "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Filters the given ids down to those that sit in one of channelIDs and carry exactly the
        /// three given flags, returning the surviving IDs in the order of the returned rows. If
        /// either array is null, null is returned before any query; a null table from SelectTop
        /// also yields null, while a table with no rows yields an empty array.
        /// </summary>
        public int[] GetIDs(int siteID, int[] channelIDs, int[] ids, bool isDeleted, bool isChecked, bool isPassed)
        {
            if (channelIDs == null || ids == null) return null;
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, channelIDs) + ") and ID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, ids) + ") and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + "";
            string sqlString = LordaTor.DBUtility.SqlString.SelectTop(myConnection.Type, "Quote" + siteID, "ID", whereString, "", false, 0, "ID");
            DataTable table = myConnection.SelectTop(sqlString);
            if (table != null)
            {
                int[] results = new int[table.Rows.Count];
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Each row holds the ID column requested in SelectTop; Convert.ToInt32 turns
                    // the provider's numeric type into int.
                    results[i] = System.Convert.ToInt32(table.Rows[i]["ID"]);
                }
                return results;
            }
            return null;
        }

        /// <summary>
        /// Returns {Url, WapUrl} of the first quote in the channel that is not deleted and is
        /// checked, passed and published, or null when no row matches. First means lowest
        /// TopNumber, then newest CreateDate, then highest ID, so of two rows both with TopNumber
        /// 1, the one created later wins.
        /// </summary>
        public string[] GetFirstUrls(int siteID, int channelID)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            LordaTor.DBUtility.ConnectionType connectionType = myConnection.Type;            
            string tableName = "Quote" + siteID + "";
            string fieldString = "Url,WapUrl";
            string whereString = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, false) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, true) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, true) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, true) + "";
            string sqlString = LordaTor.DBUtility.SqlString.SelectRow(connectionType, tableName, fieldString, whereString, "TopNumber asc,CreateDate desc,ID desc", "ID");
            DataRow row = myConnection.SelectRow(sqlString);
            if (row != null)
            {
                // urls[0] holds the web Url and urls[1] the WapUrl; each is resolved from its own
                // column independently.
                string[] urls = new string[2];

                //url
                string url = row["Url"].ToString();
                // Splitting on "{$site" and "}" with empty entries dropped turns "{$site3}/a.html"
                // into ["3", "/a.html"], which becomes _site.GetUrl(3) + "/a.html". Any other
                // piece count, such as a plain "/a.html" giving one piece, keeps the stored text.
                // With exactly two pieces the first must parse as an int, or int.Parse throws;
                // "x}y", for instance, splits into ["x", "y"].
                string[] r = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                if (r.Length == 2)
                {
                    urls[0] = _site.GetUrl(int.Parse(r[0])) + r[1];
                }
                else
                {
                    urls[0] = row["Url"].ToString();
                }

                //wapUrl
                string wapUrl = row["WapUrl"].ToString();
                // Same placeholder rule as for Url, but the site part comes from _site.GetWapUrl.
                r = wapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                if (r.Length == 2)
                {
                    urls[1] = _site.GetWapUrl(int.Parse(r[0])) + r[1];
                }
                else
                {
                    urls[1] = row["WapUrl"].ToString();
                }

                return urls;
            }
            return null;
        }
        #endregion

        #region Get Count

        /// <summary>
        /// Counts rows created by one account with the given IsDeleted, IsChecked and IsPassed
        /// flags, plus the CreateDate clause added by the branch below.
        /// </summary>
        public int GetCount(int siteID, int createAccountID, bool isDeleted, bool isChecked, bool isPassed, DateTime minCreateDate, DateTime maxCreateDate)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "CreateAccountID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, createAccountID) + " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + "";
            // null means "no bound". With both bounds set the test is BETWEEN, which
            // includes both ends. With one set it is >= or <=. With neither, no date filter is
            // added.
            if (minCreateDate != null && maxCreateDate != null)
            {
                whereString += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            else if (minCreateDate != null)
            {
                whereString += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + "";
            }
            else if (maxCreateDate != null)
            {
                whereString += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            // count(ID) counts the rows that pass every clause built above, and SelectInt reads
            // that single value.
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Same count as the account overload above but across all accounts of the site, built with
        /// the same three-way CreateDate branch.
        /// </summary>
        public int GetCount(int siteID, bool isDeleted, bool isChecked, bool isPassed, DateTime minCreateDate, DateTime maxCreateDate)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + "";
            if (minCreateDate != null && maxCreateDate != null)
            {
                whereString += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            else if (minCreateDate != null)
            {
                whereString += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + "";
            }
            else if (maxCreateDate != null)
            {
                whereString += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Counts rows in any of channelIDs with the given flags and CreateDate clause; a null
        /// channelIDs returns 0 before Load or any query.
        /// </summary>
        public int GetCount(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (channelIDs == null) return 0;
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, channelIDs) + ") and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + "";
            if (minCreateDate != null && maxCreateDate != null)
            {
                whereString += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            else if (minCreateDate != null)
            {
                whereString += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + "";
            }
            else if (maxCreateDate != null)
            {
                whereString += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Counts how many of ids lie in channelIDs and have the given flags, the count counterpart
        /// of GetIDs; if either array is null, 0 is returned without a query.
        /// </summary>
        public int GetCount(int siteID, int[] channelIDs, int[] ids, bool isDeleted, bool isChecked, bool isPassed)
        {
            if (channelIDs == null || ids == null) return 0;
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, channelIDs) + ") and ID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, ids) + ") and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + "";
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        public int GetCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            return 0;
        }

        public int GetCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) return GetCount(isDeleted, isChecked, isPassed, isPublished);
            return 0;
        }

        /// <summary>
        /// Counts the site's rows by the four flags IsDeleted, IsChecked, IsPassed and IsPublished,
        /// with no channel, keyword or date filter.
        /// </summary>
        public int GetCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPublished) + "";
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Counts rows by the four flags, then narrows them with an optional keyword search and the
        /// CreateDate clause.
        /// </summary>
        public int GetCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) return GetCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = "IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPublished) + "";
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma in keyword switches to multi-keyword search. All LIKE tests go into one
                // parenthesized OR group joined to the flags with and, so a row passes when any
                // keyword appears in any of Title, Author, Tags or Summary. For "a,b" the group
                // tests Title for a and b, then Author, Tags and Summary for each, eight tests in
                // all. Each keyword goes through FieldValue.Format before the % wrappers are
                // added, and FieldValue.String renders the whole pattern.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    // RemoveEmptyEntries drops blanks, so "a,,b" searches a and b, and an input of
                    // only commas such as ",," leaves no keywords and adds no text filter at all.
                    if (keywords != null && keywords.Length > 0)
                    {
                        whereString += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only the first Title test lacks the leading or, since it directly
                            // follows the opening parenthesis; the later loops can always prefix
                            // or because the Title loop has already written at least one test.
                            if (i == 0)
                            {
                                whereString += "Title like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                whereString += " or Title like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            whereString += " or Author like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            whereString += " or Tags like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            whereString += " or Summary like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keywords[i]) + "%");
                        }
                        whereString += ")";
                    }
                }
                else
                {
                    // Without a comma the whole keyword, spaces included, is one pattern, tested
                    // against the same four columns in one OR group.
                    whereString += " and (Title like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keyword) + "%");
                    whereString += " or Author like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keyword) + "%");
                    whereString += " or Tags like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keyword) + "%");
                    whereString += " or Summary like " + LordaTor.DBUtility.FieldValue.String(myConnection.Type, "%" + LordaTor.DBUtility.FieldValue.Format(myConnection.Type, keyword) + "%");
                    whereString += ")";
                }
            }
            if (minCreateDate != null && maxCreateDate != null)
            {
                whereString += " and CreateDate between " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + " and " + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            else if (minCreateDate != null)
            {
                whereString += " and CreateDate>=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, minCreateDate) + "";
            }
            else if (maxCreateDate != null)
            {
                whereString += " and CreateDate<=" + LordaTor.DBUtility.FieldValue.DateTime(myConnection.Type, maxCreateDate) + "";
            }
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        /// <summary>
        /// Counts by the four flags within one channel or, when isReadChildChannel is true, within
        /// the ID list that _channel.GetChildIDs returns for that channel; whether that list holds
        /// channelID itself is decided there.
        /// </summary>
        public int GetCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            LordaTor.DBUtility.Connection myConnection = GetConnection(siteID);
            string whereString = null;
            if (isReadChildChannel)
            {
                whereString = "ChannelID in(" + LordaTor.DBUtility.FieldValue.Ints(myConnection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                // Without child reading the clause is a plain equality, so only rows filed
                // directly under channelID count.
                whereString = "ChannelID=" + LordaTor.DBUtility.FieldValue.Int(myConnection.Type, channelID) + "";
            }
            whereString += " and IsDeleted=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isDeleted) + " and IsChecked=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isChecked) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPassed) + " and IsPublished=" + LordaTor.DBUtility.FieldValue.Bool(myConnection.Type, isPublished) + "";
            string sqlString = LordaTor.DBUtility.SqlString.SelectValue(myConnection.Type, "Quote" + siteID, "count(ID)", whereString, "", "ID");
            return myConnection.SelectInt(sqlString);
        }

        #endregion

    }
}
