/*
 * Reads articles from a per-site table, named "Article" followed by the site ID, and turns stored
 * placeholder tokens into real addresses before returning rows. GetRow fetches one article by
 * channel and title, or the first published article of the channel when no title is given. It also
 * expands {$site..} and {$file..} tokens in the content, link and image fields. GetPrevRow and
 * GetNextRow read the current article's channel, TopNumber and CreateDate, then search the
 * channel's list order in tiers for its neighbour, wrapping to the other end when needed. GetTop
 * returns IDs and creation times for a whole site, filtered by status flags.
 */
using System;
using System.Text;
using System.Data;
using System.Threading;
using System.Text.RegularExpressions;

namespace LordaTor.CMSArticle.DAL
{
    /// <summary>
    /// 数据访问类。
    /// </summary>
    public partial class Article
    {
        /// <summary>
        /// 获得指定内容的详细信息，不指定则是获得栏目的第一条内容的详细信息
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelID">栏目ID</param>
        /// <param name="title">内容标题</param>
        /// <returns>数据行</returns>
        public DataRow GetRow(int siteID, int channelID, string title)
        {
            // Each public method here calls Load for the site first and only then gets the
            // connection. The SQL text is built for conn.Type, so every value goes through
            // FieldValue formatting for that database type rather than being written literally.
            Load(siteID);
            DBUtility.Connection conn = GetConnection(siteID);

            string sqlString = null;

            // With no title, the first article of the channel in list order is taken: TopNumber
            // ascending, then newest CreateDate, then highest ID. It must also be not deleted,
            // checked, passed and published.
            if (string.IsNullOrEmpty(title))//获得栏目的第一条内容
            {
                sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Content,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "TopNumber asc,CreateDate desc,ID desc", "ID");
            }
            else
            {
                // With a title, only the channel and the exact title are matched. No status flag
                // is checked, so a deleted or unpublished article can come back, and no ordering
                // is passed.
                sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Content,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and Title=" + DBUtility.FieldValue.String(conn.Type, title), null, "ID");
            }

            // A null row skips all rewriting below and is returned as null.
            DataRow row = conn.SelectRow(sqlString);

            if (row != null)
            {
                string content = row["Content"].ToString();
                // The shortest token, such as {$site1}, is eight characters long, so content of
                // seven or fewer characters cannot hold one and is left as stored.
                if (content.Length > 7)
                {
                    // Group 1 holds the number of a {$site..} token; groups 2 and 3 hold the two
                    // numbers of a {$file..} token. The lazy \d+? still takes every digit, because
                    // a closing brace or a hyphen must follow.
                    Regex regex = new Regex(@"{\$site(\d+?)}|{\$file(\d+?)-(\d+?)}", RegexOptions.Singleline);
                    MatchCollection matchs = regex.Matches(content);

                    if (matchs.Count > 0)
                    {
                        // The content is rebuilt piece by piece: the text before the first match,
                        // then for each match its replacement followed by the text up to the next
                        // match, or up to the end after the last one. Example:
                        // "a{$site3}b{$file2-15}c" becomes "a" + URL of site 3 + "b" + server URL
                        // for 2 and 15 + "c".
                        StringBuilder retContent = new StringBuilder();
                        if (matchs[0].Index > 0)
                        {
                            // Leading text is copied only when the first token does not start the
                            // content.
                            retContent.Append(content.Substring(0, matchs[0].Index));
                        }
                        for (int i = 0; i < matchs.Count; i++)
                        {
                            // Only a site token contains the letter s. A file token such as
                            // {$file2-15} has none, so this check tells the two kinds apart.
                            if (matchs[i].Value.IndexOf('s') > -1)
                            {
                                // The WAP address is chosen per thread. The current managed thread
                                // ID must be a key in CurrentSiteID and its CurrentIsWapPage entry
                                // must be true; otherwise the normal site URL is used.
                                if (LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId])
                                {
                                    retContent.Append(_site.GetWapUrl(int.Parse(matchs[i].Groups[1].Value)));
                                }
                                else
                                {
                                    retContent.Append(_site.GetUrl(int.Parse(matchs[i].Groups[1].Value)));
                                }
                            }
                            else
                            {
                                // File tokens resolve through _server, with the number before the
                                // hyphen as the first argument and the number after it as the
                                // second.
                                retContent.Append(_server.GetUrl(int.Parse(matchs[i].Groups[2].Value), int.Parse(matchs[i].Groups[3].Value)));
                            }

                            if (i == matchs.Count - 1)
                            {
                                // After the last token, the remaining text is appended only if any
                                // is left; a token at the very end adds nothing more.
                                if (content.Length > matchs[i].Index + matchs[i].Value.Length)
                                {
                                    retContent.Append(content.Substring(matchs[i].Index + matchs[i].Value.Length));
                                }
                            }
                            else
                            {
                                // The length is the gap between the end of this match and the
                                // start of the next one, so two adjacent tokens give a zero-length
                                // substring.
                                retContent.Append(content.Substring(matchs[i].Index + matchs[i].Value.Length, matchs[i + 1].Index - (matchs[i].Index + matchs[i].Value.Length)));
                            }
                        }

                        // Only the in-memory row changes; the caller receives expanded content in
                        // place of the stored tokens.
                        row["Content"] = retContent.ToString();
                    }
                }

                // An empty Url means no fixed address is stored, so both links are derived from
                // the site and WAP base URLs, the creation time and the ID. Parts are not zero
                // padded: month 3 and day 7 give "3-7", and 9:05:04 with ID 42 gives
                // "3_954_42.shtml".
                if (string.IsNullOrEmpty(row["Url"].ToString()))
                {
                    DateTime? ctime = Convert.ToDateTime(row["CreateDate"]);
                    row["Url"] = _site.GetUrl(siteID) + ctime.Value.Year + "/" + ctime.Value.Month + "-" + ctime.Value.Day + "/3_" + ctime.Value.Hour + ctime.Value.Minute + ctime.Value.Second + "_" + row["ID"].ToString() + ".shtml";
                    row["WapUrl"] = _site.GetWapUrl(siteID) + ctime.Value.Year + "/" + ctime.Value.Month + "-" + ctime.Value.Day + "/3_" + ctime.Value.Hour + ctime.Value.Minute + ctime.Value.Second + "_" + row["ID"].ToString() + ".shtml";
                }
                else
                {
                    // A stored link such as "{$site3}/about.shtml" splits into "3" and
                    // "/about.shtml" and becomes the URL of site 3 plus that path. A link with no
                    // token splits into one piece and is kept as stored. A value that is only a
                    // token, with nothing after it, is kept the same way.
                    string[] urls = row["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urls.Length == 2)
                    {
                        row["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                    }

                    // WapUrl is split and resolved on its own, so a token in one field has no
                    // effect on the other.
                    urls = row["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (urls.Length == 2)
                    {
                        row["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                    }
                }

                string imageUrl = row["ImageUrl"].ToString();
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    // A non-empty ImageUrl is expected to be a file token followed by a path. For
                    // example, "{$file2-15}/a.jpg" splits into "2-15" and "/a.jpg", then into "2"
                    // and "15", giving the server URL for 2 and 15 plus "/a.jpg".
                    string[] urls = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] serverIDAndFileID = urls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    row["ImageUrl"] = _server.GetUrl(int.Parse(serverIDAndFileID[0]), int.Parse(serverIDAndFileID[1])) + urls[1];
                }
            }

            return row;
        }

        /// <summary>
        /// 获得指定内容上一条内容信息
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="id">内容ID</param>
        /// <returns>数据行</returns>
        public DataRow GetPrevRow(int siteID, int id)
        {
            Load(siteID);
            DBUtility.Connection conn = GetConnection(siteID);

            // The current article is read by ID alone, with no status filter, only to learn its
            // channel, TopNumber and CreateDate. If no row has that ID, the method returns null.
            string sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ChannelID,CreateDate,TopNumber", "ID=" + DBUtility.FieldValue.Int(conn.Type, id), null, "ID");

            DataRow nowRow = conn.SelectRow(sqlString);

            if (nowRow != null)
            {
                // Convert.ToInt32 and Convert.ToDateTime are applied directly, so the stored
                // ChannelID, TopNumber and CreateDate must hold values rather than DBNull.
                int channelID = System.Convert.ToInt32(nowRow["ChannelID"]);
                int topNumber = System.Convert.ToInt32(nowRow["TopNumber"]);
                DateTime? ctime = Convert.ToDateTime(nowRow["CreateDate"]);

                DataRow row;

                // The channel list order is TopNumber asc, CreateDate desc, ID desc, so the
                // previous article is searched in three tiers: the same TopNumber and CreateDate
                // with a larger ID, then the same TopNumber with a later CreateDate, then a
                // smaller TopNumber. Each tier runs only when the one before it found nothing.
                // The tie-break on ID keeps two articles sharing TopNumber and CreateDate linked.
                sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and TopNumber=" + DBUtility.FieldValue.Int(conn.Type, topNumber) + " and CreateDate=" + DBUtility.FieldValue.DateTime(conn.Type, ctime) + " and ID>" + DBUtility.FieldValue.Int(conn.Type, id) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "ID asc", "ID");
                row = conn.SelectRow(sqlString);
                if (row == null)
                {
                    // Among later CreateDates in the same TopNumber group, sorting by CreateDate
                    // asc and then ID asc picks the one closest in time. That is the article
                    // directly above the current one in the list.
                    sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and TopNumber=" + DBUtility.FieldValue.Int(conn.Type, topNumber) + " and CreateDate>" + DBUtility.FieldValue.DateTime(conn.Type, ctime) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "CreateDate asc,ID asc", "ID");
                    row = conn.SelectRow(sqlString);
                }
                if (row == null)
                {
                    // A smaller TopNumber: the nearest earlier article is the last one of the
                    // largest such TopNumber group.
                    sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and TopNumber<" + DBUtility.FieldValue.Int(conn.Type, topNumber) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "TopNumber desc,CreateDate asc,ID asc", "ID");
                    row = conn.SelectRow(sqlString);
                }
                if (row == null)
                {
                    // When nothing comes before the current article, the search wraps around. This
                    // order is the reverse of the list, so it returns the channel's last article.
                    // If that article is the current one, for example when the channel holds only
                    // this article, the result is cleared to null.
                    sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "TopNumber desc,CreateDate asc,ID asc", "ID");
                    row = conn.SelectRow(sqlString);
                    if (row != null && System.Convert.ToInt32(row["ID"]) == id)
                    {
                        row = null;
                    }
                }
                // Neighbour rows are selected without Content or NoPassedReason, so only the links
                // and the image are rewritten here, in the same way as in GetRow.
                if (row != null)
                {
                    if (string.IsNullOrEmpty(row["Url"].ToString()))
                    {
                        // ctime now holds the neighbour's own creation time; the current article's
                        // time is no longer used after the search.
                        ctime = Convert.ToDateTime(row["CreateDate"]);
                        row["Url"] = _site.GetUrl(siteID) + ctime.Value.Year + "/" + ctime.Value.Month + "-" + ctime.Value.Day + "/3_" + ctime.Value.Hour + ctime.Value.Minute + ctime.Value.Second + "_" + row["ID"].ToString() + ".shtml";
                        row["WapUrl"] = _site.GetWapUrl(siteID) + ctime.Value.Year + "/" + ctime.Value.Month + "-" + ctime.Value.Day + "/3_" + ctime.Value.Hour + ctime.Value.Minute + ctime.Value.Second + "_" + row["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        string[] urls = row["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            row["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }

                        urls = row["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            row["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }

                    string imageUrl = row["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        string[] urls = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        string[] serverIDAndFileID = urls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        row["ImageUrl"] = _server.GetUrl(int.Parse(serverIDAndFileID[0]), int.Parse(serverIDAndFileID[1])) + urls[1];
                    }
                }

                return row;
            }

            return null;
        }

        /// <summary>
        /// 获得指定内容的下一条内容信息
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="id">内容ID</param>
        /// <returns>数据行</returns>
        public DataRow GetNextRow(int siteID, int id)
        {
            Load(siteID);
            DBUtility.Connection conn = GetConnection(siteID);

            // Same lookup as in GetPrevRow: only the channel, TopNumber and CreateDate of the
            // given ID are read, and a missing ID returns null.
            string sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ChannelID,CreateDate,TopNumber", "ID=" + DBUtility.FieldValue.Int(conn.Type, id), null, "ID");

            DataRow nowRow = conn.SelectRow(sqlString);

            if (nowRow != null)
            {
                int channelID = System.Convert.ToInt32(nowRow["ChannelID"]);
                int topNumber = System.Convert.ToInt32(nowRow["TopNumber"]);
                DateTime? ctime = Convert.ToDateTime(nowRow["CreateDate"]);

                DataRow row;

                // Mirror of the previous-article search: an equal CreateDate with a smaller ID
                // first, then the same TopNumber with an earlier CreateDate, then a larger
                // TopNumber.
                sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and TopNumber=" + DBUtility.FieldValue.Int(conn.Type, topNumber) + " and CreateDate=" + DBUtility.FieldValue.DateTime(conn.Type, ctime) + " and ID<" + DBUtility.FieldValue.Int(conn.Type, id) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "ID desc", "ID");
                row = conn.SelectRow(sqlString);
                if (row == null)
                {
                    // Among earlier CreateDates in the same TopNumber group, sorting newest first
                    // with the highest ID gives the article directly below the current one in the
                    // list.
                    sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and TopNumber=" + DBUtility.FieldValue.Int(conn.Type, topNumber) + " and CreateDate<" + DBUtility.FieldValue.DateTime(conn.Type, ctime) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "CreateDate desc,ID desc", "ID");
                    row = conn.SelectRow(sqlString);
                }
                if (row == null)
                {
                    // For a larger TopNumber, the channel's list order puts the first article of
                    // the next TopNumber group at the top.
                    sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and TopNumber>" + DBUtility.FieldValue.Int(conn.Type, topNumber) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "TopNumber asc,CreateDate desc,ID desc", "ID");
                    row = conn.SelectRow(sqlString);
                }
                if (row == null)
                {
                    // Wrap-around case: in list order this returns the channel's first article,
                    // which is cleared to null when it is the current article itself.
                    sqlString = DBUtility.SqlString.SelectRow(conn.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,SeoTitle,SeoKeywords,SeoDescription,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, false) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, true), "TopNumber asc,CreateDate desc,ID desc", "ID");
                    row = conn.SelectRow(sqlString);
                    if (row != null && System.Convert.ToInt32(row["ID"]) == id)
                    {
                        row = null;
                    }
                }
                // Links and the image are rewritten exactly as in GetPrevRow; a null row is
                // returned without change.
                if (row != null)
                {
                    if (string.IsNullOrEmpty(row["Url"].ToString()))
                    {
                        ctime = Convert.ToDateTime(row["CreateDate"]);
                        row["Url"] = _site.GetUrl(siteID) + ctime.Value.Year + "/" + ctime.Value.Month + "-" + ctime.Value.Day + "/3_" + ctime.Value.Hour + ctime.Value.Minute + ctime.Value.Second + "_" + row["ID"].ToString() + ".shtml";
                        row["WapUrl"] = _site.GetWapUrl(siteID) + ctime.Value.Year + "/" + ctime.Value.Month + "-" + ctime.Value.Day + "/3_" + ctime.Value.Hour + ctime.Value.Minute + ctime.Value.Second + "_" + row["ID"].ToString() + ".shtml";
                    }
                    else
                    {
                        string[] urls = row["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            row["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
                        }

                        urls = row["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        if (urls.Length == 2)
                        {
                            row["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
                        }
                    }

                    string imageUrl = row["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        string[] urls = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        string[] serverIDAndFileID = urls[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        row["ImageUrl"] = _server.GetUrl(int.Parse(serverIDAndFileID[0]), int.Parse(serverIDAndFileID[1])) + urls[1];
                    }
                }

                return row;
            }

            return null;
        }

        /// <summary>
        /// 获得列表数据
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="isDeleted">是否已删除，true表示获得已删除的，false表示未被删除的</param>
        /// <param name="isChecked">是否已审核，true表示获得已审核的，false表示未被审核的</param>
        /// <param name="isPassed">是否通过，true表示获得已通过的，false表示未通过的</param>
        /// <returns>数据表</returns>
        public DataTable GetTop(int siteID, bool isDeleted, bool isChecked, bool isPassed)
        {
            Load(siteID);
            DBUtility.Connection conn = GetConnection(siteID);
            // Only ID and CreateDate are selected, from the whole site table rather than one
            // channel, in the same list order used elsewhere. The three flags filter exactly as
            // passed, and IsPublished is not part of the condition.
            string sqlString = DBUtility.SqlString.SelectTop(conn.Type, "Article" + siteID, "ID,CreateDate", "IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed), "TopNumber asc,CreateDate desc,ID desc", false, 0, "ID");

            return conn.SelectTop(sqlString);
        }
    }
}
