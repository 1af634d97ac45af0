/*
 * Pages through rows of a per-site article table, filtered by deletion, check, pass and publish
 * flags and optionally by keyword and creation-date range. Each overload builds a WHERE string for
 * the connection's database type and runs a count query with it. It then runs a page query that
 * takes that count, and rewrites each returned row's Url, WapUrl and ImageUrl in place. Stored
 * links are either empty, in which case a dated .shtml path is generated, or hold "{$site…}" and
 * "{$file…}" placeholders that are swapped for base URLs from _site and _server.
 */
using System;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSArticle.DAL
{
	/// <summary>
    /// 数据访问类:Article
	/// </summary>
    public partial class Article
    {
        /// <summary>
        /// Filters on the deletion flag plus an optional keyword and optional CreateDate bounds;
        /// keyword, either date and order may each be null or empty. pageNo and pageSize go
        /// unchanged to both the SQL builder and conn.SelectPaging.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // With no keyword and no date bound only the deletion filter is left, so the
            // five-argument overload handles the call. A keyword made only of commas is not empty
            // and does not take this path.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetPaging(siteID, isDeleted, order, pageSize, pageNo);
            }
            
            // Load is called for the site before the connection is taken and before _site and
            // _server are used to build links.
            Load(siteID);
            // The default order puts lower TopNumber first, then newest CreateDate. ID desc breaks
            // ties so rows keep one fixed order from page to page.
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            // conn.Type is passed to every FieldValue and SqlString call below, so all literals
            // and the paging SQL are built for this connection's database type.
            Connection conn = GetConnection(siteID);

            // The deletion term always starts the WHERE, and every later clause is appended with "
            // and ", so the string stays well formed whichever filters are added.
            string strWhere = "IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted);
            if (!string.IsNullOrEmpty(keyword))
            {
                // A comma means several keywords. For example, "cms,news" becomes one
                // parenthesised group: Title like %cms% or Title like %news% or Author like %cms%
                // or Author like %news%, then the Tags pair and the Content pair. Each pattern is
                // quoted by FieldValue.String, and the group is ANDed to the flag filter.
                if (keyword.IndexOf(',') > -1)
                {
                    // RemoveEmptyEntries drops blank pieces, so ",cms," yields one keyword and ","
                    // yields none.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // With zero keywords no keyword clause is added, so a keyword of only commas
                    // lists rows as if no keyword were given, while any date bounds still apply.
                    if (keywords != null && keywords.Length > 0)
                    {
                        strWhere += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only the first Title term lacks a leading " or ", because it
                            // directly follows the opening parenthesis. Every later term, in the
                            // Author, Tags and Content loops too, starts with " or ".
                            if (i == 0)
                            {
                                strWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                strWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            strWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            strWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%"); 
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Only for Content is each keyword converted first, < to &lt; and > to
                            // &gt;, before FieldValue.Format and the % wrapping. Title, Author and
                            // Tags match the keyword as typed.
                            strWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        // The closing parenthesis keeps all the OR terms together, so they act as
                        // one condition ANDed with the flag filter.
                        strWhere += ")";
                    }
                }
                else
                {
                    // Single keyword: the same four columns as the comma case, one term each. The
                    // Content term again uses the &lt;/&gt; converted keyword.
                    strWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") +
                        ")";
                }
            }
            // Both bounds give an inclusive between range. One bound alone gives an open-ended >=
            // or <= condition, and no bound adds nothing.
            if (minCreateDate != null && maxCreateDate != null)
            {
                strWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }            

            // The count uses the same WHERE as the page query, so recordCount is the number of
            // filtered rows in the table named "Article" plus siteID, for example Article7 for
            // site 7.
            string select = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", strWhere, "", "ID");
            int recordCount = conn.SelectInt(select);

            // recordCount is fed into the paging SQL and again into conn.SelectPaging with pageNo
            // and pageSize. Content is searched but is not in the selected column list, so it
            // never comes back in the rows.
            select = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, recordCount, "ID");

            DataPaging paging = conn.SelectPaging(select, recordCount, pageNo, pageSize);
            // A null result is returned as it is; otherwise the rows of paging.Value are edited in
            // place before the same object is returned.
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] sites = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // An empty Url means both links are generated from the site base URLs,
                    // CreateDate and ID. A folder named by year, then by month-day, holds a file
                    // named "3_" plus hour, minute and second plus "_" plus ID. The parts are not
                    // zero-padded: hour 9, minute 5, second 4 and ID 42 give 3_954_42.shtml.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        // WapUrl gets the same path under the WAP base URL and replaces whatever
                        // WapUrl was stored, because this branch is chosen by Url alone.
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml"; 
                    }
                    else
                    {
                        // A Url such as "{$site3}/news/a.shtml" splits on "{$site" and "}" into
                        // ["3", "/news/a.shtml"], giving _site.GetUrl(3) + "/news/a.shtml". The
                        // site number comes from the link, not from siteID. Any other piece count,
                        // such as the single piece from a plain absolute URL, leaves the stored
                        // value unchanged.
                        sites = paging.Value.Rows[i]["Url"].ToString().Split(new string[] {"{$site", "}"}, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(sites[0])) + sites[1];
                        }
                        // WapUrl is checked on its own with the same rule, so one link can be
                        // rewritten while the other is kept as stored.
                        sites = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(sites[0])) + sites[1];
                        }
                    }
                    // ImageUrl is decoded for every row, whichever Url branch ran.
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // "{$file2-5}/img/a.jpg" splits into ["2-5", "/img/a.jpg"]. The first
                        // piece splits on '-' into two numbers, giving _server.GetUrl(2, 5) +
                        // "/img/a.jpg". Unlike Url, any non-empty ImageUrl is parsed as this shape
                        // with no piece-count check.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[]{'-'}, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return paging;
        }

        /// <summary>
        /// Status-only listing: the deletion, check and pass flags are ANDed, with no keyword or
        /// date filter. Rows are rewritten by the same link rules as the keyword overload.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // All three flags are always part of the filter, so one call lists only rows that
            // match every flag value given.
            string strWhere = "IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);

            // Count first, then page, with the identical WHERE, so the total matches the rows
            // being paged.
            string select = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", strWhere, "", "ID");
            int recordCount = conn.SelectInt(select);

            // Same column list and paging call as the keyword overload, so callers get the same
            // row shape from every overload.
            select = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, recordCount, "ID");

            DataPaging paging = conn.SelectPaging(select, recordCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] sites = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // Same rule as above: an empty Url produces dated .shtml links under siteID's
                    // base URLs, and the WapUrl stored for that row is replaced.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml"; 
                    }
                    else
                    {
                        // Placeholder links resolve through the site number written inside
                        // "{$site…}". Links that do not split into exactly two pieces stay as
                        // stored.
                        sites = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(sites[0])) + sites[1];
                        }
                        sites = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(sites[0])) + sites[1];
                        }
                    }
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // ImageUrl follows the "{$fileA-B}path" shape, and the two numbers A and B
                        // are handed to _server.GetUrl in that order.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return paging;
        }

        /// <summary>
        /// Combines the three status flags with the keyword and date clauses of the first overload.
        /// With no keyword and no date bound it defers to the status-only overload.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int pageSize, int pageNo)
        {
            // A comma-only keyword is not empty, so it reaches the keyword code below, adds no
            // clause there, and still uses this overload's count and paging.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
            }

            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // The status flags open the WHERE; the keyword and date clauses are appended after
            // them with " and ".
            string strWhere = "IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
            if (!string.IsNullOrEmpty(keyword))
            {
                if (keyword.IndexOf(',') > -1)
                {
                    // Blank pieces are removed, so "a,,b" searches for just a and b.
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        // The open parenthesis is written only once at least one keyword survives,
                        // so it is always matched by the closing one below.
                        strWhere += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                strWhere += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                strWhere += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            strWhere += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            strWhere += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            // Content terms use the &lt;/&gt; converted keyword; the other three
                            // columns use it unchanged.
                            strWhere += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                        }
                        strWhere += ")";
                    }
                }
                else
                {
                    strWhere += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
                        " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") +
                        ")";
                }
            }
            // Both bounds are inclusive through between; a single bound gives >= or <=.
            if (minCreateDate != null && maxCreateDate != null)
            {
                strWhere += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != null)
            {
                strWhere += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != null)
            {
                strWhere += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }            

            // The count is taken over the fully filtered WHERE, so paging totals reflect keyword
            // and date filters too.
            string select = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", strWhere, "", "ID");
            int recordCount = conn.SelectInt(select);

            select = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, recordCount, "ID");

            // Paging uses the count just taken; if rows change between the two queries, the total
            // and the page rows can differ.
            DataPaging paging = conn.SelectPaging(select, recordCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] sites = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        // CreateDate is converted from the row value and supplies the year,
                        // month-day folder and unpadded time digits of the generated file name.
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml"; 
                    }
                    else
                    {
                        // Url and WapUrl placeholders are resolved separately, each through the
                        // site number it carries.
                        sites = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(sites[0])) + sites[1];
                        }
                        sites = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(sites[0])) + sites[1];
                        }
                    }
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // The first piece before "}" must hold the two '-'-separated numbers; the
                        // second piece is appended as the path.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            return paging;
        }

        /// <summary>
        /// Status listing with four flags: deletion, check, pass and publish are all ANDed, with no
        /// keyword or date filter.
        /// </summary>
        public DataPaging GetPaging(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }

            Connection conn = GetConnection(siteID);

            // Adding IsPublished narrows the result to rows whose publish flag equals isPublished,
            // in addition to the other three flags.
            string strWhere = "IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // Same count-then-page pattern over table "Article" plus siteID with the four-flag
            // WHERE.
            string select = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", strWhere, "", "ID");
            int recordCount = conn.SelectInt(select);

            select = SqlString.SelectPaging(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", strWhere, order, false, pageSize, pageNo, recordCount, "ID");

            // pageNo and pageSize are passed as given; the range of values they accept is decided
            // inside the connection's paging call.
            DataPaging paging = conn.SelectPaging(select, recordCount, pageNo, pageSize);
            if (paging != null)
            {
                string imageUrl = null;
                string[] fileParts = null;
                string[] siteServerIDs = null;
                string[] sites = null;
                for (int i = 0; i < paging.Value.Rows.Count; i++)
                {
                    // Rows without a stored Url get generated links under siteID's base URLs,
                    // built from CreateDate and ID as in the first overload.
                    if (string.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
                    {
                        DateTime? createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
                        paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml";
                        paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + "/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + paging.Value.Rows[i]["ID"].ToString() + ".shtml"; 
                    }
                    else
                    {
                        // "{$siteN}path" links are rewritten to that site's base URL plus path.
                        // The WAP link is handled right after in the same way but through
                        // GetWapUrl.
                        sites = paging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(sites[0])) + sites[1];
                        }
                        sites = paging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (sites.Length == 2)
                        {
                            paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(sites[0])) + sites[1];
                        }
                    }
                    imageUrl = paging.Value.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        // The ImageUrl placeholder is replaced by the file server base URL for the
                        // two numbers plus the stored path.
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }

            // The same paging object is returned, its rows now holding resolved links instead of
            // stored placeholders.
            return paging;
        }
	}
}
