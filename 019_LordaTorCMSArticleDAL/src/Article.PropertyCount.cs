/*
 * Counts rows in a site's own Article table, named "Article" followed by the site ID, whose
 * deleted, checked, passed and published flags match the caller's values exactly. Some methods
 * narrow the count to one channel or to a channel and its children, to rows with IsImage or
 * IsMedia set, to keywords, or to a creation-date range. Each method that takes a keyword and
 * dates first checks whether any of them was given and, if not, hands off to its overload without
 * those parameters. The methods that query call Load and then GetConnection for the site, build a
 * WHERE string with FieldValue helpers tied to the connection's database type, wrap it in a
 * count(ID) select through SqlString.SelectValue and run it with SelectInt.
 */
using System;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        /// <summary>
        /// Counts articles in one channel, or in the channel IDs that _channel.GetChildIDs returns
        /// when isReadChildChannel is true. Each flag is matched exactly, so passing false for
        /// isDeleted counts only rows whose IsDeleted is false; no value means "either".
        /// </summary>
        public int GetCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            // A null or empty keyword with both dates left at default(DateTime) means no extra
            // filter, so the call goes to the seven-argument GetCount overload and builds no SQL
            // here. Setting any one of the three is enough to take the full path below.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
            }

            // Load runs for the site before its connection is fetched, and each querying method in
            // this file keeps that order.
            Load(siteID);
            // conn.Type is passed to every FieldValue call below, so each number, boolean, string
            // and date literal is rendered for this connection's database type.
            Connection conn = GetConnection(siteID);

            #region 构造Where Sql
            // The channel test always starts the WHERE text, so every clause added later can begin
            // with " and ".
            string sqlWhere = null;
            if (isReadChildChannel)
            {
                // The child IDs come from _channel for this site and channel and are joined by
                // FieldValue.Ints into the IN list. For example, three child IDs give an IN list
                // of those three values, and a row in any of those channels passes this test.
                sqlWhere = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                // Without child channels the test is an exact equality on the single channelID.
                sqlWhere = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }

            // The four status flags are ANDed after the channel test, so a row must match the
            // channel and all four flags to be counted.
            sqlWhere = sqlWhere + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                                + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                                + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            #region 构造关键字Sql
            // Keyword matching runs only for a non-empty keyword. A call that reaches this point
            // with only dates set skips straight to the date clauses.
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma marks a list of keywords. Without one, the whole string, spaces
                // included, is searched as a single phrase by the else branch.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops the blanks between commas, so "news,,sport," yields
                    // just "news" and "sport". Entries are not trimmed: "news, sport" yields
                    // "news" and " sport" with its leading space.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // A keyword made only of commas, such as ",,", splits into no entries. The
                    // Length test then adds no keyword clause, and the count is limited only by
                    // the channel, flags and dates.
                    if (keywords != null && keywords.Length > 0)
                    {

                        // All keyword tests go inside one parenthesised group so their ORs stay
                        // within the preceding ANDs. The closing parenthesis is added after the
                        // four loops.
                        sqlWhere += " and (";


                        // The first Title test opens the group without " or ", and every later
                        // test in this and the next three loops is prefixed with " or ". For
                        // "news" and "sport" the group holds Title, Title, Author, Author, Tags,
                        // Tags, Content, Content, eight LIKE tests in all. A row that matches any
                        // one of them is counted.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                // Each keyword passes through FieldValue.Format and gets a % on
                                // each side so LIKE matches it anywhere in the column.
                                // FieldValue.String then writes the whole pattern as one string
                                // literal.
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }

                        // Every Author test follows all the Title tests. These loops can always
                        // prefix " or " because the first Title test has already opened the group.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        // Tags tests are appended the same way, one per keyword and in keyword
                        // order.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only the Content match turns < and > into &lt; and &gt; before
                            // formatting, so "a<b" is searched in Content as "a&lt;b", while
                            // Title, Author and Tags get the raw text.
                            sqlWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }

                        // Closes the group opened before the Title loop. It is reached only when
                        // at least one keyword survived the split, so the parentheses always pair.
                        sqlWhere += ")";
                    }
                }
                else
                {
                    // A single keyword produces the same four-column group with one test per
                    // column. For "news", a row is counted if its Title, Author, Tags or Content
                    // contains "news".
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%")
                             + ")";
                }
            }
            #endregion

            #region 构造日期范围Sql
            // default(DateTime) stands for "no bound" on either side. With both dates set the
            // range uses BETWEEN, which includes both ends.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
                // If minCreateDate is later than maxCreateDate, the BETWEEN test matches no row
                // and the count is zero.
                sqlWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != default(DateTime))
            {
                // With only a lower bound, rows created at or after minCreateDate are counted.
                sqlWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != default(DateTime))
            {
                // With only an upper bound, rows created at or before maxCreateDate are counted.
                sqlWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            #endregion
            #endregion

            // The table name is built from the site ID, so site 12 reads from Article12. The
            // select counts ID under the finished WHERE text.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            // SelectInt runs the statement on this site's connection, and its integer result is
            // returned as the count.
            return conn.SelectInt(sql);
        }
        public int GetImageCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            return 0;
        }
        public int GetImageCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetImageCount(isDeleted, isChecked, isPassed, isPublished);
            }
            return 0;
        }
        /// <summary>
        /// Counts image rows across the whole site table. There is no channel test, so the WHERE
        /// text starts with the IsImage test.
        /// </summary>
        public int GetImageCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            // IsImage is always required to be true; only the four status flags come from the
            // caller.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
        }
        /// <summary>
        /// Site-wide image count with keyword and date filters. When neither is given, it falls
        /// back to the six-argument overload above.
        /// </summary>
        public int GetImageCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetImageCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
            }
            Load(siteID);
            Connection conn = GetConnection(siteID);

            #region 构造Where Sql
            // Starts from the same IsImage and flag clauses as the overload above, then appends
            // the keyword and date clauses built as in GetCount.
            string sqlWhere = "IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            #region 构造关键字Sql
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // As in GetCount, "a,,b" gives two keywords and "," gives none, which leaves
                    // the keyword clause out.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {

                        // Opens the OR group that keeps all keyword tests together under the
                        // preceding ANDs.
                        sqlWhere += " and (";


                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Content is matched in its &lt;/&gt; form, as in GetCount.
                            sqlWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }

                        // Closes the keyword group, so the date clauses that follow are ANDed
                        // outside it.
                        sqlWhere += ")";
                    }
                }
                else
                {
                    // A keyword without commas is tested once against each of the four columns.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%")
                             + ")";
                }
            }
            #endregion

            #region 构造日期范围Sql
            // The date handling is unchanged: both bounds give BETWEEN, one bound gives >= or <=,
            // and neither adds nothing.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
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
            #endregion
            #endregion

            // Counts IDs in Article plus the site ID with the image, flag, keyword and date
            // filters applied.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
        }
        /// <summary>
        /// Channel-scoped image count: the channel test from GetCount, then IsImage set to true,
        /// then the four flags.
        /// </summary>
        public int GetImageCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string sqlWhere = null;
            if (isReadChildChannel)
            {
                sqlWhere = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                sqlWhere = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }

            // The IsImage test sits between the channel test and the flags. With
            // isReadChildChannel false and channel 4, the text begins with the equality on channel
            // 4, followed by the IsImage and flag tests.
            sqlWhere = sqlWhere + " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                                + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                                + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
        }
        /// <summary>
        /// Channel-scoped image count with keyword and dates. It builds GetCount's query with
        /// IsImage required, and falls back to the seven-argument overload above when neither
        /// filter is given.
        /// </summary>
        public int GetImageCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetImageCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
            }

            Load(siteID);
            Connection conn = GetConnection(siteID);

            #region 构造Where Sql
            string sqlWhere = null;
            if (isReadChildChannel)
            {
                // The IN list is built from _channel at call time, exactly as in GetCount.
                sqlWhere = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                sqlWhere = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }

            sqlWhere = sqlWhere + " and IsImage=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                                + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                                + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            #region 构造关键字Sql
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // The split and Length checks behave as in GetCount, so a keyword of only
                    // commas adds no keyword clause.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {

                        sqlWhere += " and (";


                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Content is matched in its &lt;/&gt; form.
                            sqlWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }

                        // Closing the group here keeps the date clauses outside the OR tests.
                        sqlWhere += ")";
                    }
                }
                else
                {
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%")
                             + ")";
                }
            }
            #endregion

            #region 构造日期范围Sql
            // A date equal to default(DateTime) is never written into the SQL; it only selects
            // which of the three forms applies.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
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
            #endregion
            #endregion

            // The count comes from the same per-site table as every other query here.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
        }

        public int GetMediaCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            return 0;
        }
        public int GetMediaCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetMediaCount(isDeleted, isChecked, isPassed, isPublished);
            }
            return 0;
        }
        /// <summary>
        /// Site-wide media count: the same shape as the site-wide image count, with IsMedia in
        /// place of IsImage.
        /// </summary>
        public int GetMediaCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            // IsMedia is fixed to true. Image and media counts run separate queries, so a row with
            // both flags set is included in each.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
        }
        /// <summary>
        /// Media count with keyword and date filters. The fallback and the SQL follow the site-wide
        /// image version, with IsMedia required.
        /// </summary>
        public int GetMediaCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == default(DateTime) && maxCreateDate == default(DateTime))
            {
                return GetMediaCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
            }
            Load(siteID);
            Connection conn = GetConnection(siteID);

            #region 构造Where Sql
            // The base clauses match the six-argument media overload; keyword and date clauses are
            // appended after them.
            string sqlWhere = "IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            #region 构造关键字Sql
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // Blank entries between commas are dropped before any LIKE test is built.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {

                        sqlWhere += " and (";


                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                sqlWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                sqlWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            sqlWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Content is matched in its &lt;/&gt; form.
                            sqlWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }

                        // Closes the keyword group opened before the Title loop.
                        sqlWhere += ")";
                    }
                }
                else
                {
                    // One keyword gives four LIKE tests, one per column, joined by OR.
                    sqlWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%")
                             + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%")
                             + ")";
                }
            }
            #endregion

            #region 构造日期范围Sql
            // Both bounds use BETWEEN; one bound uses >= or <=.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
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
            #endregion
            #endregion

            // Runs the media count against Article plus the site ID.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
        }
        /// <summary>
        /// Channel-scoped media count without keyword or date filters. It mirrors the
        /// channel-scoped image count with IsMedia required.
        /// </summary>
        public int GetMediaCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            
            string sqlWhere = null;
            if (isReadChildChannel)
            {
                // With child channels included, the IN list comes from _channel for this site and
                // channel.
                sqlWhere = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                sqlWhere = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            
            // The IsMedia test and the four flags are ANDed after the channel test, so all of them
            // must hold for a row to be counted.
            sqlWhere = sqlWhere + " and IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted)
                                + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked)
                                + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed)
                                + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            
            // Selects count(ID) from the site's table under the finished WHERE text, and SelectInt
            // returns it.
            string sql = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", sqlWhere, null, "ID");
            return conn.SelectInt(sql);
            
        }
    }
}
