/*
 * Counts rows in a site's own Article table (named "Article" plus the site ID) that are flagged
 * IsMedia or IsOther and match given state flags, and reads single article rows by ID. The count
 * overloads that take a keyword and a date range hand off to their simpler siblings when neither
 * is given; otherwise they build a SQL where-clause as a string, with literals rendered by
 * FieldValue for the connection's database type, and run it through SqlString.SelectValue.
 * GetSimpleRow returns the row as stored, while GetEditRow and GetRow rewrite {$siteN} and
 * {$fileA-B} tokens in the content into real addresses via _site and _server. Where a site URL is
 * resolved, the choice between the wap address and the normal one comes from per-thread flags held
 * in CMS.DAL.Site.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
    public partial class Article
    {
        /// <summary>
        /// Returns the number of media articles in one channel, or in the set returned by
        /// _channel.GetChildIDs when isReadChildChannel is set, that match the four state flags
        /// and, optionally, a keyword search and a creation-date range.
        /// </summary>
        public int GetMediaCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            // With no keyword and no date bound, the extra clauses would add nothing, so the call
            // goes to the seven-argument overload that filters only on channel and flags.
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetMediaCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
            }
            else
            {
                // Load(siteID) runs before GetConnection(siteID) here and in every site-scoped
                // method below.
                Load(siteID);
                Connection conn = GetConnection(siteID);
                // Starting from null is harmless: in C#, null plus a string yields that string, so
                // the first += produces just the channel condition.
                string filterString = null;
                if (isReadChildChannel)
                {
                    // The child ID list is rendered by FieldValue.Ints into an SQL in(...) list,
                    // so one query covers the whole set.
                    filterString += "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
                }
                else
                {
                    filterString += "ChannelID=" + FieldValue.Int(conn.Type, channelID);
                }
                // IsMedia is always required to be true; the four caller flags are matched
                // exactly, so false means the column must be false, not that it is ignored.
                filterString += " and IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
                if (!string.IsNullOrEmpty(keyword))
                {
                    // A comma switches to multi-term search; for example "news,,sport" splits into
                    // "news" and "sport", because RemoveEmptyEntries drops the empty piece between
                    // the two commas.
                    if (keyword.IndexOf(',') > -1)
                    {
                        string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // A keyword made only of commas, such as ",", splits to an empty array;
                        // this check then adds no clause at all instead of an empty " and ()".
                        if (keywords != null && keywords.Length > 0)
                        {
                            // Every term is tried against Title, Author, Tags and Content, all
                            // joined by or inside one bracket, so a row matching any single term
                            // in any one of these columns is counted.
                            filterString += " and (";
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                // Only the first Title term has no leading " or ", so the bracket
                                // opens as "(Title like ..." and every later condition in the
                                // group can safely start with " or ".
                                if (i == 0)
                                {
                                    // The term passes through FieldValue.Format before the %
                                    // wildcards are added, so the wildcards themselves are not run
                                    // through it; FieldValue.String then turns the result into a
                                    // literal.
                                    filterString += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                                }
                                else
                                {
                                    filterString += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                                }
                            }
                            // Author, Tags and Content each get one condition per term; the
                            // bracket's order of columns does not change which rows match, since
                            // they are all joined by or.
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                // Content is searched with < and > turned into &lt; and &gt;,
                                // matching how markup characters appear in the stored content.
                                filterString += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                            }
                            // This closing bracket keeps the or-group apart from the
                            // and-conditions before and after it.
                            filterString += ")";
                        }
                    }
                    else
                    {
                        // Without a comma the whole keyword, spaces included, is one term, tested
                        // against the same four columns with the same escaping of < and > for
                        // Content.
                        filterString += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                    }
                }
                // Both bounds produce an SQL between, which includes both ends; a single bound
                // produces >= or <=, and no bound adds nothing.
                if (minCreateDate != null && maxCreateDate != null)
                {
                    filterString += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate.Value) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate.Value);
                }
                else if (minCreateDate != null)
                {
                    filterString += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate.Value);
                }
                else if (maxCreateDate != null)
                {
                    filterString += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate.Value);
                }
                // The table name is built from the site ID, so site 3 reads "Article3"; the select
                // returns count(ID) under the built filter.
                string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", filterString, "", "ID");
                // SelectInt reads the single count value the query returns.
                return conn.SelectInt(SQL);
            }
        }

        public int GetOtherCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            return 0;
        }

        public int GetOtherCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                return GetOtherCount(isDeleted, isChecked, isPassed, isPublished);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts "other" articles across the whole site table: unlike the channel overloads, no
        /// ChannelID condition is added, so every channel is included.
        /// </summary>
        public int GetOtherCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            // The filter starts with the IsOther condition, so any clause added later must begin
            // with " and".
            string filterString = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", filterString, "", "ID");
            return conn.SelectInt(SQL);
        }

        /// <summary>
        /// Site-wide "other" count with optional keyword and creation-date filters; the clause
        /// building matches GetMediaCount, apart from IsOther in place of the channel and IsMedia
        /// conditions.
        /// </summary>
        public int GetOtherCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                // No keyword and no date bound means only the state flags apply, so the
                // six-argument site-wide overload does the count.
                return GetOtherCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
            }
            else
            {
                Load(siteID);
                Connection conn = GetConnection(siteID);
                string filterString = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
                if (!string.IsNullOrEmpty(keyword))
                {
                    // Same comma rule as in GetMediaCount: empty pieces are dropped, and a keyword
                    // of only commas adds no search clause.
                    if (keyword.IndexOf(',') > -1)
                    {
                        string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (keywords != null && keywords.Length > 0)
                        {
                            filterString += " and (";
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                if (i == 0)
                                {
                                    filterString += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                                }
                                else
                                {
                                    filterString += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                                }
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                            }
                            filterString += ")";
                        }
                    }
                    else
                    {
                        filterString += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                    }
                }
                // The date bounds are applied after the keyword bracket and joined with and, so
                // both limits and the search must hold together.
                if (minCreateDate != null && maxCreateDate != null)
                {
                    filterString += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate.Value) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate.Value);
                }
                else if (minCreateDate != null)
                {
                    filterString += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate.Value);
                }
                else if (maxCreateDate != null)
                {
                    filterString += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate.Value);
                }
                // Same count query on the site's table, now carrying the keyword and date
                // conditions.
                string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", filterString, "", "ID");
                return conn.SelectInt(SQL);
            }
        }

        /// <summary>
        /// Counts "other" articles in one channel, or in the child ID set when isReadChildChannel
        /// is set, matching the four state flags with no keyword or date filter.
        /// </summary>
        public int GetOtherCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string filterString = null;
            if (isReadChildChannel)
            {
                // As in GetMediaCount, the channel condition comes first and the flag conditions
                // are appended with " and".
                filterString += "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                filterString += "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            filterString += " and IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
            string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", filterString, "", "ID");
            return conn.SelectInt(SQL);
        }

        /// <summary>
        /// The channel-scoped "other" count with keyword and date filters, built the same way as
        /// GetMediaCount but requiring IsOther instead of IsMedia.
        /// </summary>
        public int GetOtherCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate)
        {
            if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
            {
                // Nothing to search and no date bounds, so the seven-argument channel overload
                // gives the same count.
                return GetOtherCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
            }
            else
            {
                Load(siteID);
                Connection conn = GetConnection(siteID);
                string filterString = null;
                if (isReadChildChannel)
                {
                    filterString += "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
                }
                else
                {
                    filterString += "ChannelID=" + FieldValue.Int(conn.Type, channelID);
                }
                filterString += " and IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
                if (!string.IsNullOrEmpty(keyword))
                {
                    if (keyword.IndexOf(',') > -1)
                    {
                        // A comma-separated keyword becomes several terms; each is OR-ed across
                        // Title, Author, Tags and Content.
                        string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (keywords != null && keywords.Length > 0)
                        {
                            filterString += " and (";
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                if (i == 0)
                                {
                                    filterString += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                                }
                                else
                                {
                                    filterString += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                                }
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            for (int i = 0; i < keywords.Length; i++)
                            {
                                filterString += " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
                            }
                            filterString += ")";
                        }
                    }
                    else
                    {
                        filterString += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Content like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") + ")";
                    }
                }
                // Between when both bounds are set, otherwise a one-sided comparison; nothing is
                // added when neither is set, which only happens here when a keyword is present.
                if (minCreateDate != null && maxCreateDate != null)
                {
                    filterString += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate.Value) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate.Value);
                }
                else if (minCreateDate != null)
                {
                    filterString += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate.Value);
                }
                else if (maxCreateDate != null)
                {
                    filterString += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate.Value);
                }
                // Counts matching IDs in this site's Article table.
                string SQL = SqlString.SelectValue(conn.Type, "Article" + siteID, "count(ID)", filterString, "", "ID");
                return conn.SelectInt(SQL);
            }
        }

        /// <summary>
        /// Returns the article row exactly as stored, with {$site...} and {$file...} tokens left
        /// unexpanded in Content, Url and ImageUrl; returns whatever SelectRow gives when no row
        /// has that ID.
        /// </summary>
        public DataRow GetSimpleRow(int siteID, int id)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);

            // The same column list is read by GetEditRow and GetRow, so a column added to one
            // query for the other methods has to be added to all three.
            string SQL = SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Content,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ID=" + FieldValue.Int(conn.Type, id), null, "ID");
            return conn.SelectRow(SQL);
        }

        /// <summary>
        /// Reads a row for editing: Content has its tokens replaced, and a resolved image address
        /// is added as a new RealImageUrl column while ImageUrl keeps its stored token form.
        /// </summary>
        public DataRow GetEditRow(int siteID, int id)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);

            string SQL = SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Content,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ID=" + FieldValue.Int(conn.Type, id), null, "ID");
            DataRow dr = conn.SelectRow(SQL);
            // A missing article leaves dr null; it is returned unchanged and no rewriting is
            // attempted.
            if (dr != null)
            {
                string content = dr["Content"].ToString();
                // The shortest token, such as "{$site1}", is 8 characters long, so content of 7
                // characters or fewer cannot hold one and the regex pass is skipped.
                if (content.Length > 7)
                {
                    // Three alternatives: the page-break markup, {$siteN} with the site ID in
                    // group 1, and {$fileA-B} with its two numbers in groups 2 and 3; the lazy
                    // \d+? still takes every digit, because a } must follow.
                    Regex rge = new Regex(@"<eqml:pagebreak></eqml:pagebreak>|{\$site(\d+?)}|{\$file(\d+?)-(\d+?)}", RegexOptions.Singleline);
                    MatchCollection matches = rge.Matches(content);
                    if (matches.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        // Text before the first match is copied first; each loop pass then writes
                        // a replacement followed by the text up to the next match or to the end.
                        if (matches[0].Index > 0)
                        {
                            sb.Append(content.Substring(0, matches[0].Index));
                        }
                        for (int n = 0; n < matches.Count; n++)
                        {
                            // The page-break markup must be tested before the 's' test: it has no
                            // group 2 or 3, so falling through to the file branch would parse
                            // empty groups.
                            if (matches[n].Value == "<eqml:pagebreak></eqml:pagebreak>")
                            {
                                // Page breaks come out as the {$lordator_page_break_tag}
                                // placeholder in the edited content.
                                sb.Append("{$lordator_page_break_tag}");
                            }
                            else if (matches[n].Value.IndexOf('s') > -1)
                            {
                                // The thread's managed ID is the key; the wap address is used only
                                // when CurrentSiteID has an entry for this thread and
                                // CurrentIsWapPage holds true for it, otherwise the normal site
                                // URL is used.
                                if (CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] == true)
                                {
                                    // Group 1 holds the site number, so "{$site12}" resolves
                                    // through site 12.
                                    sb.Append(_site.GetWapUrl(int.Parse(matches[n].Groups[1].Value)));
                                }
                                else
                                {
                                    sb.Append(_site.GetUrl(int.Parse(matches[n].Groups[1].Value)));
                                }
                            }
                            else
                            {
                                // "{$file2-3}" calls _server.GetUrl(2, 3); a file token holds no
                                // 's', which is why the branch above can tell the two token kinds
                                // apart.
                                sb.Append(_server.GetUrl(int.Parse(matches[n].Groups[2].Value), int.Parse(matches[n].Groups[3].Value)));
                            }
                            // For "a{$site1}b{$file2-3}c" (21 characters), the site token spans
                            // indexes 1 to 8, so the text from index 9 up to the next match at 10
                            // gives "b"; the file token ends at 20 and 21 > 20, so the tail "c" is
                            // appended.
                            if (n == matches.Count - 1)
                            {
                                if (content.Length > matches[n].Index + matches[n].Value.Length)
                                {
                                    sb.Append(content.Substring(matches[n].Index + matches[n].Value.Length));
                                }
                            }
                            else
                            {
                                sb.Append(content.Substring(matches[n].Index + matches[n].Value.Length, matches[n + 1].Index - (matches[n].Index + matches[n].Value.Length)));
                            }
                        }
                        // Content is replaced only when at least one token matched; otherwise the
                        // stored text is kept as is.
                        dr["Content"] = sb.ToString();
                    }
                }
                string imageUrl = dr["ImageUrl"].ToString();
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    // A stored value such as "{$file2-3}/img/a.jpg" splits on "{$file" and "}"
                    // into "2-3" and "/img/a.jpg", and the first part is split again on '-' into
                    // the two numbers.
                    string[] imageUrls = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] servers = imageUrls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    // The resolved address goes into a new column on the row's table, so ImageUrl
                    // keeps its token form and can be saved back as stored.
                    dr.Table.Columns.Add("RealImageUrl");
                    // _server.GetUrl(2, 3) plus "/img/a.jpg" in the example above.
                    dr["RealImageUrl"] = _server.GetUrl(int.Parse(servers[0]), int.Parse(servers[1])) + imageUrls[1];
                }
            }
            return dr;
        }

        /// <summary>
        /// Reads a row for display: site and file tokens in Content, Url, WapUrl and ImageUrl are
        /// all replaced with real addresses.
        /// </summary>
        public DataRow GetRow(int siteID, int id)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);

            string SQL = SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Content,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ID=" + FieldValue.Int(conn.Type, id), null, "ID");
            DataRow dr = conn.SelectRow(SQL);
            if (dr != null)
            {
                string content = dr["Content"].ToString();
                if (content.Length > 7)
                {
                    // Unlike GetEditRow, the page-break markup is not in the pattern, so it passes
                    // through into Content unchanged.
                    Regex rge = new Regex(@"{\$site(\d+?)}|{\$file(\d+?)-(\d+?)}", RegexOptions.Singleline);
                    MatchCollection matches = rge.Matches(content);
                    if (matches.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        if (matches[0].Index > 0)
                        {
                            sb.Append(content.Substring(0, matches[0].Index));
                        }
                        for (int n = 0; n < matches.Count; n++)
                        {
                            // A site token is the only kind that contains 's'; file tokens take
                            // the else branch.
                            if (matches[n].Value.IndexOf('s') > -1)
                            {
                                // Same per-thread wap test as in GetEditRow, keyed by the current
                                // managed thread ID.
                                if (CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] == true)
                                {
                                    sb.Append(_site.GetWapUrl(int.Parse(matches[n].Groups[1].Value)));
                                }
                                else
                                {
                                    sb.Append(_site.GetUrl(int.Parse(matches[n].Groups[1].Value)));
                                }
                            }
                            else
                            {
                                sb.Append(_server.GetUrl(int.Parse(matches[n].Groups[2].Value), int.Parse(matches[n].Groups[3].Value)));
                            }
                            if (n == matches.Count - 1)
                            {
                                if (content.Length > matches[n].Index + matches[n].Value.Length)
                                {
                                    sb.Append(content.Substring(matches[n].Index + matches[n].Value.Length));
                                }
                            }
                            else
                            {
                                // Copies the text between this match's end and the next match's
                                // start, so no text is lost or repeated between tokens.
                                sb.Append(content.Substring(matches[n].Index + matches[n].Value.Length, matches[n + 1].Index - (matches[n].Index + matches[n].Value.Length)));
                            }
                        }
                        dr["Content"] = sb.ToString();
                    }
                }
                // An empty Url makes both Url and WapUrl be rebuilt from CreateDate and the ID, so
                // any stored WapUrl is replaced as well.
                if (string.IsNullOrEmpty(dr["Url"].ToString()))
                {
                    DateTime? createDate = Convert.ToDateTime(dr["CreateDate"]);
                    // The date parts are not zero-padded, so hour 9, minute 5 and second 4 give
                    // "954", and ID 42 ends the path with "_954_42.shtml" under the folder
                    // "year/month-day/".
                    dr["Url"] = _site.GetUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml";
                    dr["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml";
                }
                else
                {
                    string url = dr["Url"].ToString();
                    // A stored "{$site5}/a.shtml" splits into "5" and "/a.shtml", and the URL
                    // becomes site 5's address plus "/a.shtml".
                    string[] urls = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only an exact two-part split is rewritten; any other shape leaves the stored
                    // Url as it is.
                    if (urls.Length == 2)
                    {
                        dr["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                    }
                    string wapUrl = dr["WapUrl"].ToString();
                    urls = wapUrl.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    // WapUrl is resolved on its own, through the site's wap address instead of its
                    // normal one.
                    if (urls.Length == 2)
                    {
                        dr["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                    }
                }
                string imageUrl = dr["ImageUrl"].ToString();
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    // Same "{$fileA-B}rest" split as in GetEditRow, but here the resolved address
                    // overwrites ImageUrl itself instead of going into a new column.
                    string[] imageUrls = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] servers = imageUrls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    dr["ImageUrl"] = _server.GetUrl(int.Parse(servers[0]), int.Parse(servers[1])) + imageUrls[1];
                }
            }
            return dr;
        }
    }
}
