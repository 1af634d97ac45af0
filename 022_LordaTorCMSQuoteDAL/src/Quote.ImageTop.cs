/*
 * Runs ranked top-N queries for image and media entries, reading each site's own Quote table, and
 * turns the placeholder links stored in each row into full URLs. A querying method first calls
 * Load for the site, fills in a default sort order when none is given, and passes the order
 * through CheckOrder. It then gets the site's connection and builds a WHERE string from the
 * IsImage or IsMedia flag and four status flags, plus a channel, keyword or creation-date
 * condition in some overloads. SqlString.SelectTop builds the SQL from that string, and
 * con.SelectTop runs it. Each row's Url and WapUrl are then resolved through _site, and its
 * ImageUrl through _server.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
    public partial class Quote
    {
        /// <summary>
        /// Filtered image query over a whole site. A null or empty keyword and both dates left at
        /// null mean there is no filter, so the call goes to the unfiltered overload.
        /// </summary>
        public DataTable GetImageTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetImageTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            #region 初始化
            // Load is called with the same siteID that later picks the connection and the Quote
            // table, before any of them are used.
            Load(siteID);
            if (string.IsNullOrEmpty(order))//置顶信息定义为序号小的优先，而不是序号大的优先，在INFORMIXDB数据库的布局里，必须用以下方法处理，故在此特殊处理
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            // A caller's order and the default both pass through CheckOrder, and only its result
            // reaches SelectTop. An empty or null order is replaced first, so CheckOrder never
            // receives an empty one.
            order = CheckOrder(order);
            // con.Type goes into every FieldValue and SqlString call below, so each literal and
            // the SELECT itself are written for this connection's database type.
            Connection con = GetConnection(siteID);
            #endregion

            #region 构建查询条件
            //IsDeleted,IsChecked,IsPassed,IsPublished
            string where = "IsImage=" + FieldValue.Bool(con.Type, true) + " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            // The keyword clause is added as " and ( ... )". The parentheses keep its ORs
            // together: SQL binds AND tighter than OR, so without them one Author match would
            // select a row whatever its IsDeleted, IsChecked, IsPassed or IsPublished values.
            if (!string.IsNullOrEmpty(keyword))
            {
                // Example: "red,,car" splits into ["red", "car"], because the empty piece is
                // dropped. It yields Title tests for red and car, then Author, Tags and Summary
                // tests for each, eight LIKE tests in all, and any one of them is enough. A
                // keyword with no comma goes to the else branch, which builds the same four-column
                // test for the whole string.
                if (keyword.IndexOf(',') > -1)//按","分组搜索
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//搜索条件
                    // A keyword made only of commas, such as ",,", splits to an empty array. This
                    // test is then false and no keyword condition is added, so only the flags and
                    // the date terms filter.
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";

                        // Each piece goes through FieldValue.Format, is wrapped as %piece% and is
                        // quoted by FieldValue.String. It can therefore match anywhere inside the
                        // column, not only at its start.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // The first Title test has no leading "or" because it directly follows
                            // the opening parenthesis. The Author, Tags and Summary loops can
                            // prefix "or" every time, since at least one Title test always comes
                            // before them.
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                        }

                        // The Author, Tags and Summary tests for all pieces are appended after all
                        // the Title tests. The order of terms inside one OR group does not change
                        // which rows match.
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }

                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + ")";
                }
            }
            // null means that side has no bound. With both dates set, "between" keeps
            // both ends, so the range is inclusive.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(con.Type, minCreateDate) + " and " + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(con.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            #endregion

            #region 查询列表
            // The table name comes from the site ID, so siteID 7 reads table Quote7. The column
            // list is the same in every query of this file, so rows from any of them share one
            // shape, including the Url, WapUrl and ImageUrl columns rewritten below.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable list = con.SelectTop(sql);
            #endregion

            #region 完善数据
            // When con.SelectTop returns null, the method returns null unchanged, so callers must
            // handle null as well as an empty table.
            if (list != null)
            {
                string imageUrl = null;
                string[] file = null;
                string[] fileIDs = null;
                string[] urlFlag = null;
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    urlFlag = list.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only exactly two pieces lead to a rewrite. "{$site3}" with no path gives
                    // just ["3"] and stays as it is. "{$site3}/a}b" gives three pieces and also
                    // stays.
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    // WapUrl is parsed the same way but resolved with _site.GetWapUrl, so the same
                    // site number gets the base that call returns.
                    urlFlag = list.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    // ToString turns a DBNull cell into an empty string, so a missing ImageUrl is
                    // skipped by the check below instead of being parsed.
                    imageUrl = list.Rows[i]["ImageUrl"].ToString();

                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // A non-empty ImageUrl is read as "{$file<a>-<b>}<rest>". For example,
                        // "{$file2-15}/img/p.jpg" splits into ["2-15", "/img/p.jpg"].
                        file = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = file[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        // The first piece, split on '-', gives ["2", "15"]. Both numbers go to
                        // _server.GetUrl(2, 15), and the remaining "/img/p.jpg" is appended to its
                        // result.
                        list.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + file[1];
                    }
                }
            }
            #endregion

            // The returned table is the one con.SelectTop produced, with the three URL columns
            // overwritten in place.
            return list;
        }
        /// <summary>
        /// Unfiltered image query for one channel. The WHERE starts with a channel condition and
        /// then adds IsImage and the status flags, with no keyword or date terms. The sort default,
        /// the SelectTop call and the URL rewriting match the site-wide filtered query above.
        /// </summary>
        public DataTable GetImageTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            #region 初始化
            // Load, the default order and CheckOrder run in the same sequence as in the site-wide
            // query.
            Load(siteID);
            if (string.IsNullOrEmpty(order))//置顶信息定义为序号小的优先，而不是序号大的优先，在INFORMIXDB数据库的布局里，必须用以下方法处理，故在此特殊处理
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            order = CheckOrder(order);
            Connection con = GetConnection(siteID);
            #endregion

            #region 构建查询条件
            //IsDeleted,IsChecked,IsPassed,IsPublished
            string where = null;
            // When isReadChildChannel is true, the channel test becomes an IN list that
            // FieldValue.Ints builds from _channel.GetChildIDs(siteID, channelID). Otherwise only
            // rows whose ChannelID equals channelID match. The flag conditions are appended to
            // either form with " and ".
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(con.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(con.Type, channelID);
            }
            where += " and IsImage=" + FieldValue.Bool(con.Type, true) + " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            #endregion

            #region 查询列表
            // channelID only narrows the rows; the table is still chosen by siteID alone, so
            // Quote7 is read for any channel of site 7.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable list = con.SelectTop(sql);
            #endregion

            #region 完善数据
            if (list != null)
            {
                string imageUrl = null;
                string[] file = null;
                string[] fileIDs = null;
                string[] urlFlag = null;
                // Same rewriting as in the site-wide query: Url and WapUrl go through _site when
                // they split into exactly two pieces, and ImageUrl goes through _server whenever
                // it is non-empty.
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    urlFlag = list.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    urlFlag = list.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    imageUrl = list.Rows[i]["ImageUrl"].ToString();

                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        file = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = file[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        list.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + file[1];
                    }
                }
            }
            #endregion

            return list;
        }
        /// <summary>
        /// Filtered image query for one channel. With no keyword and both dates at null, it
        /// gives the same result as the unfiltered channel overload it calls.
        /// </summary>
        public DataTable GetImageTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetImageTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            #region 初始化
            // This overload joins the channel condition of the unfiltered channel query with the
            // keyword and date terms of the site-wide filtered query, in that order, so every
            // keyword match is still limited to the chosen channel or channels.
            Load(siteID);
            if (string.IsNullOrEmpty(order))//置顶信息定义为序号小的优先，而不是序号大的优先，在INFORMIXDB数据库的布局里，必须用以下方法处理，故在此特殊处理
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            order = CheckOrder(order);
            Connection con = GetConnection(siteID);
            #endregion

            #region 构建查询条件
            //IsDeleted,IsChecked,IsPassed,IsPublished
            string where = null;
            // The channel condition comes first, and every later term is joined to it with " and
            // ". A keyword group therefore can't pull in rows from other channels.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(con.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(con.Type, channelID);
            }
            where += " and IsImage=" + FieldValue.Bool(con.Type, true) + " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            // Keyword handling is the same as in the site-wide version: one or more pieces become
            // OR tests over Title, Author, Tags and Summary inside one parenthesised group.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)//按","分组搜索
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//搜索条件
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }

                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + ")";
                }
            }
            // null means that side is unbounded. With both sides set, "between" includes both
            // ends.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(con.Type, minCreateDate) + " and " + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(con.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            #endregion

            #region 查询列表
            // The WHERE string, the fixed column list and the checked order go into SelectTop
            // exactly as in the other image queries; only the WHERE content differs.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable list = con.SelectTop(sql);
            #endregion

            #region 完善数据
            if (list != null)
            {
                string imageUrl = null;
                string[] file = null;
                string[] fileIDs = null;
                string[] urlFlag = null;
                // Each row is rewritten one at a time in the DataTable the connection returned.
                // The caller receives that same table with its links resolved.
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    urlFlag = list.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    urlFlag = list.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    imageUrl = list.Rows[i]["ImageUrl"].ToString();

                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        file = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = file[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        list.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + file[1];
                    }
                }
            }
            #endregion

            return list;
        }

        public DataTable GetMediaTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            return null;
        }
        public DataTable GetMediaTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaTop(isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            return null;
        }
        /// <summary>
        /// Site-wide media query without keyword or date terms. It matches the image queries except
        /// that it selects rows with IsMedia true instead of IsImage. The rows still go through the
        /// ImageUrl rewriting, so an image placeholder stored on a media entry is resolved too.
        /// </summary>
        public DataTable GetMediaTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            #region 初始化
            Load(siteID);
            if (string.IsNullOrEmpty(order))//置顶信息定义为序号小的优先，而不是序号大的优先，在INFORMIXDB数据库的布局里，必须用以下方法处理，故在此特殊处理
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            order = CheckOrder(order);
            Connection con = GetConnection(siteID);
            #endregion

            #region 查询列表
            // This WHERE is built inside the query region and holds only IsMedia plus the four
            // status flags; no channel condition is added.
            string where = "IsMedia=" + FieldValue.Bool(con.Type, true) + " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable list = con.SelectTop(sql);
            #endregion

            #region 完善数据
            if (list != null)
            {
                string imageUrl = null;
                string[] file = null;
                string[] fileIDs = null;
                string[] urlFlag = null;
                // Same link resolution as in the image queries. A row whose Url and WapUrl have no
                // "{$site" placeholder keeps them unchanged.
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    urlFlag = list.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    urlFlag = list.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    imageUrl = list.Rows[i]["ImageUrl"].ToString();

                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        file = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = file[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        list.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + file[1];
                    }
                }
            }
            #endregion

            return list;
        }
        /// <summary>
        /// Filtered site-wide media query. With no keyword and both dates at null, it goes to
        /// the unfiltered overload.
        /// </summary>
        public DataTable GetMediaTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }

            #region 初始化
            // Filtered site-wide media query: the same steps as the filtered image query at the
            // top, with IsMedia as the type condition.
            Load(siteID);
            if (string.IsNullOrEmpty(order))//置顶信息定义为序号小的优先，而不是序号大的优先，在INFORMIXDB数据库的布局里，必须用以下方法处理，故在此特殊处理
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            order = CheckOrder(order);
            Connection con = GetConnection(siteID);
            #endregion

            #region 构建查询条件
            //IsDeleted,IsChecked,IsPassed,IsPublished
            string where = "IsMedia=" + FieldValue.Bool(con.Type, true) + " and IsDeleted=" + FieldValue.Bool(con.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(con.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(con.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(con.Type, isPublished);
            // The keyword group is appended after the IsMedia and status flags and is wrapped in
            // parentheses, so those flags still apply to every keyword match.
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)//按","分组搜索
                {
                    // RemoveEmptyEntries drops the empty pieces between adjacent commas and at
                    // either end, so ",photo," searches for "photo" alone.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//搜索条件
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                            }
                        }

                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keywords[i]) + "%");
                        }

                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Author like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Tags like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + " or Summary like " + FieldValue.String(con.Type, "%" + FieldValue.Format(con.Type, keyword) + "%") + ")";
                }
            }
            // null leaves that side open. With both dates set, the range includes both ends.
            if (minCreateDate != null && maxCreateDate != null)
            {
                where += " and CreateDate between " + FieldValue.DateTime(con.Type, minCreateDate) + " and " + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                where += " and CreateDate>=" + FieldValue.DateTime(con.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                where += " and CreateDate<=" + FieldValue.DateTime(con.Type, maxCreateDate);
            }
            #endregion

            #region 查询列表
            // Only the WHERE content changes between queries; the table, the column list and the
            // SelectTop arguments are the same as in the image queries.
            string sql = SqlString.SelectTop(con.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable list = con.SelectTop(sql);
            #endregion

            #region 完善数据
            if (list != null)
            {
                string imageUrl = null;
                string[] file = null;
                string[] fileIDs = null;
                string[] urlFlag = null;
                // Each row's Url, WapUrl and ImageUrl cells are overwritten in place before the
                // table is returned.
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    urlFlag = list.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["Url"] = _site.GetUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    urlFlag = list.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urlFlag.Length == 2)
                    {
                        list.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urlFlag[0])) + urlFlag[1];
                    }
                    imageUrl = list.Rows[i]["ImageUrl"].ToString();

                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // For example, "{$file1-4}/a.png" splits into ["1-4", "/a.png"], and the
                        // cell becomes _server.GetUrl(1, 4) + "/a.png".
                        file = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        fileIDs = file[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        list.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(fileIDs[0]), int.Parse(fileIDs[1])) + file[1];
                    }
                }
            }
            #endregion

            // As in the other queries, this returns null when con.SelectTop gave null; otherwise
            // it returns the table with its links resolved.
            return list;
        }
    }
}
