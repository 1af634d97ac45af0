/*
 * Business rules for quote records: validating and saving them, pinning and reordering them inside
 * a channel, moving them between channels, copying them to other sites, and moving them through
 * review, the recycle bin and permanent deletion. Every public method reports its outcome through
 * the ref message and a bool return, and turns exceptions into a failed result with the exception
 * text. Most methods first refuse to run while static pages are being published. Pin order is held
 * as a top number: int.MaxValue marks an unpinned quote, and pinned quotes in a channel use 1 up
 * to at most 2000000000. All pin changes run under one shared lock, and the multi-step ones also
 * run inside a DAL transaction that pairs BeginTransaction with CommitTransaction or
 * RollbackTransaction.
 */
using System;
using System.Data;
using LordaTor;

namespace LordaTor.CMSQuote.BLL
{
    public class Action
    {
        /// <summary>
        /// Shared by every method that reads and then rewrites top numbers, so that two requests in
        /// the same process cannot both read the same maximum or gap and then write clashing
        /// numbers. Because it is a static object, it serialises callers only within one process.
        /// </summary>
        private static object _setQuoteTopNumberLock = new object();

        /// <summary>
        /// Validates and normalises the fields, rejects a title that already exists in the channel,
        /// and rewrites the URLs into site or file-server placeholders where a known prefix
        /// matches. It then inserts the quote unpinned, with its review state taken from the
        /// channel. Each failed check sets a message and returns false before anything is written.
        /// </summary>
        public static bool AddQuote(ref string message, int siteID, int channelID, string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string url, string wapUrl, DateTime createDate, DateTime updateDate, string source, string author, string summary, string imageUrl, string tags, int createAccountID, string createAccountName)
        {
            // The same publishing guard opens most methods here. While publishing is in progress
            // the call fails at once, without touching the database.
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            // Validation, the duplicate lookup and the insert all sit in this try, so any DAL or
            // conversion exception becomes a false return that carries the exception text as the
            // message.
            try
            {
                if (title == null)
                {
                    message = "标题不能为空";
                    return false;
                }
                // The trimmed value replaces the argument, so the emptiness and length checks and
                // the stored title all use the trimmed text. For example, "  News  " becomes
                // "News" and is 4 characters long.
                title = title.Trim();
                if (title == "")
                {
                    message = "标题不能为空";
                    return false;
                }
                if (title.Length > 50)
                {
                    message = "标题不能超过50个字符";
                    return false;
                }
                // An optional field: null is allowed and passed through as null, and only a
                // non-null value is trimmed and checked for length.
                if (titleStyle != null)
                {
                    titleStyle = titleStyle.Trim();
                    if (titleStyle.Length > 50)
                    {
                        message = "标题样式不能超过50个字符";
                        return false;
                    }
                }
                if (source != null)
                {
                    source = source.Trim();
                    if (source.Length > 50)
                    {
                        message = "来源不能超过50个字符";
                        return false;
                    }
                }
                // The summary is checked for length but, unlike the other text fields, is not
                // trimmed, so surrounding whitespace counts toward the 255 limit and is stored as
                // given.
                if ((summary != null) && (summary.Length > 255))
                {
                    message = "摘要不能超过255个字符";
                    return false;
                }
                // Both the normal and the WAP target URLs are required. Each is trimmed before the
                // empty check, so a value made only of spaces is rejected the same way as null.
                if (url == null)
                {
                    message = "跳转网址不能为空";
                    return false;
                }
                url = url.Trim();
                if (url == "")
                {
                    message = "跳转网址不能为空";
                    return false;
                }
                if (url.Length > 255)
                {
                    message = "跳转网址不能超过255个字符";
                    return false;
                }
                if (wapUrl == null)
                {
                    message = "WAP跳转网址不能为空";
                    return false;
                }
                wapUrl = wapUrl.Trim();
                if (wapUrl == "")
                {
                    message = "WAP跳转网址不能为空";
                    return false;
                }
                if (wapUrl.Length > 255)
                {
                    message = "WAP跳转网址不能超过255个字符";
                    return false;
                }
                if (imageUrl != null)
                {
                    imageUrl = imageUrl.Trim();
                    if (imageUrl.Length > 150)
                    {
                        message = "封面图片地址不能超过255个字符";
                        return false;
                    }
                }
                if (tags != null)
                {
                    tags = tags.Trim();
                    if (tags.Length > 100)
                    {
                        message = "标签不能超过100个字符";
                        return false;
                    }
                }
                // The editor name is required, and it is recorded as both the creating and the
                // updating account in the insert further down.
                if (createAccountName == null)
                {
                    message = "编辑姓名不能为空";
                    return false;
                }
                createAccountName = createAccountName.Trim();
                if (createAccountName == "")
                {
                    message = "编辑姓名不能为空";
                    return false;
                }
                if (createAccountName.Length > 50)
                {
                    message = "编辑姓名不能超过50个字符";
                    return false;
                }

                DAL.Quote dalQuote = new DAL.Quote();
                // The duplicate check runs with the trimmed title against the given site and
                // channel, so the same title can still exist in another channel.
                if (dalQuote.Exists(siteID, channelID, title))
                {
                    message = "标题 " + title + " 已存在";
                    return false;
                }

                // These stay null unless at least one of the two URLs still needs prefix
                // conversion. The site data and file-server tables are loaded only then.
                int[] siteIDs = null;
                string[] urls = null;
                string[] wapUrls = null;
                DataTable[] dtFileServers = null;
                int serverType = 0;
                string rootPath = null;
                string serverUrl = null;
                // A URL that already begins with "{$site" or "{$file" is treated as already
                // converted. The guard below loads the arrays whenever either URL needs work, so
                // the loops further down never see null arrays.
                if (((url.StartsWith("{$site") == false) && (url.StartsWith("{$file") == false)) || ((wapUrl.StartsWith("{$site") == false) && (wapUrl.StartsWith("{$file") == false)))
                {
                    CMS.DAL.Site dalSite = new CMS.DAL.Site();
                    FileServer.DAL.Server dalFileServer = new FileServer.DAL.Server();
                    // The four arrays are parallel: index n holds the site ID, that site's URL,
                    // its WAP URL and its file-server table. Every loop below relies on that
                    // alignment. An empty ID list leaves both URLs unchanged.
                    siteIDs = dalSite.GetIDs(siteID);
                    urls = new string[siteIDs.Length];
                    wapUrls = new string[siteIDs.Length];
                    dtFileServers = new DataTable[siteIDs.Length];
                    for (int n = 0; n < siteIDs.Length; n++)
                    {
                        urls[n] = dalSite.GetUrl(siteIDs[n]);
                        wapUrls[n] = dalSite.GetWapUrl(siteIDs[n]);
                        dtFileServers[n] = dalFileServer.GetTop(siteIDs[n], 0);
                    }
                }
                // Conversion of the normal URL. The first matching prefix is replaced by a
                // placeholder. If nothing matches, the absolute URL is stored unchanged.
                if ((url.StartsWith("{$site") == false) && (url.StartsWith("{$file") == false))
                {
                    for (int n = 0; n < siteIDs.Length; n++)
                    {
                        // File-server rows are scanned from the last row to the first, so when
                        // several rows could match, the one nearer the end of the table wins.
                        for (int m = (dtFileServers[n].Rows.Count - 1); m > -1; m--)
                        {
                            serverType = System.Convert.ToInt32(dtFileServers[n].Rows[m]["Type"]);
                            // When the URL matches both the site URL and the WAP URL, the longer,
                            // more specific prefix must win. Suppose the site URL is S and the WAP
                            // URL is S plus "/wap". A URL starting with that WAP URL fails here,
                            // because the WAP URL is longer and also matches, so a WAP-type row
                            // can claim it instead.
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (url.StartsWith(urls[n]) && ((wapUrls[n].Length <= urls[n].Length) || (url.StartsWith(wapUrls[n]) == false)))
                                {
                                    url = "{$site" + siteIDs[n] + "}" + url.Substring(urls[n].Length);
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                // This is the mirror of the site-URL case. The WAP prefix is cut
                                // off only if it is at least as long as the site URL, or if the
                                // URL does not also start with the site URL.
                                if (url.StartsWith(wapUrls[n]) && ((urls[n].Length <= wapUrls[n].Length) || (url.StartsWith(urls[n]) == false)))
                                {
                                    url = "{$site" + siteIDs[n] + "}" + url.Substring(wapUrls[n].Length);
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dtFileServers[n].Rows[m]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                // In site-root-relative mode the file server lives under the site
                                // URL plus the row's RootPath. For example, with site ID 7, row ID
                                // 3, site URL S and RootPath "/files", the URL S + "/files/a.jpg"
                                // becomes "{$file7-3}/a.jpg".
                                rootPath = dtFileServers[n].Rows[m]["RootPath"].ToString();
                                if (url.StartsWith(urls[n] + rootPath))
                                {
                                    url = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + url.Substring(urls[n].Length + rootPath.Length);
                                    break;
                                }
                            }
                            else if (url.StartsWith(serverUrl = dtFileServers[n].Rows[m]["Url"].ToString()))
                            {
                                // Any other file server is matched on its own absolute Url column,
                                // which the condition above stores in serverUrl. That prefix is
                                // replaced with "{$file<siteID>-<rowID>}".
                                url = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + url.Substring(serverUrl.Length);
                                break;
                            }
                        }
                        // The inner break only leaves the row loop. This check stops the site loop
                        // too once a placeholder has been produced, so later sites cannot rewrite
                        // it.
                        if (url.StartsWith("{$site") || url.StartsWith("{$file"))
                        {
                            break;
                        }
                    }
                }
                // The WAP URL goes through exactly the same matching order and prefix rules as the
                // normal URL. It is converted on its own, so the two may resolve to different
                // sites or servers.
                if ((wapUrl.StartsWith("{$site") == false) && (wapUrl.StartsWith("{$file") == false))
                {
                    for (int n = 0; n < siteIDs.Length; n++)
                    {
                        for (int m = (dtFileServers[n].Rows.Count - 1); m > -1; m--)
                        {
                            serverType = System.Convert.ToInt32(dtFileServers[n].Rows[m]["Type"]);
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (wapUrl.StartsWith(urls[n]) && ((wapUrls[n].Length <= urls[n].Length) || (wapUrl.StartsWith(wapUrls[n]) == false)))
                                {
                                    wapUrl = "{$site" + siteIDs[n] + "}" + wapUrl.Substring(urls[n].Length);
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                if (wapUrl.StartsWith(wapUrls[n]) && ((urls[n].Length <= wapUrls[n].Length) || (wapUrl.StartsWith(urls[n]) == false)))
                                {
                                    wapUrl = "{$site" + siteIDs[n] + "}" + wapUrl.Substring(wapUrls[n].Length);
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dtFileServers[n].Rows[m]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                rootPath = dtFileServers[n].Rows[m]["RootPath"].ToString();
                                if (wapUrl.StartsWith(urls[n] + rootPath))
                                {
                                    wapUrl = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + wapUrl.Substring(urls[n].Length + rootPath.Length);
                                    break;
                                }
                            }
                            else if (wapUrl.StartsWith(serverUrl = dtFileServers[n].Rows[m]["Url"].ToString()))
                            {
                                wapUrl = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + wapUrl.Substring(serverUrl.Length);
                                break;
                            }
                        }
                        if (wapUrl.StartsWith("{$site") || wapUrl.StartsWith("{$file"))
                        {
                            break;
                        }
                    }
                }

                CMS.DAL.Channel dalChannel = new CMS.DAL.Channel();
                // Whether the target channel requires review decides the new record's state. A
                // reviewed channel gives false for both flags passed below, while any other
                // channel gives true.
                bool channelIsCheck = dalChannel.GetIsCheck(siteID, channelID);

                // int.MaxValue stores the quote as unpinned. The two review flags are the negation
                // of the channel's review setting, and the creator is recorded again as the last
                // updater.
                dalQuote.Add(siteID, channelID, title,  titleStyle, isImage, isMedia, isOther, url, wapUrl, createDate, updateDate, source, author, summary, imageUrl, tags, int.MaxValue, false, !channelIsCheck, !channelIsCheck, false, null, createAccountID, createAccountName, createAccountID, createAccountName);

                // The success message tells the editor whether the quote went straight through or
                // is now waiting in the review queue.
                if (channelIsCheck)
                {
                    message = "创建成功,已转到审核站,处于待审核状态";
                }
                else
                {
                    message = "创建成功";
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception text becomes the user-facing message, and any rows written before
                // the failure are left as they are, since this method uses no transaction.
                message = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Pins an unpinned quote to the end of its channel's pinned list. An already-pinned quote
        /// is left at its current position and still reports success.
        /// </summary>
        public static bool SetQuoteTopNumber(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                // The read of the maximum and the write of max + 1 happen under the shared lock,
                // so two pins in the same process cannot take the same number.
                lock (_setQuoteTopNumberLock)
                {
                    DAL.Quote dalQuote = new DAL.Quote();
                    int topNumber = dalQuote.GetTopNumber(siteID, id);
                    // Only an unpinned quote (int.MaxValue) is changed. Any other top number means
                    // the quote is pinned already, and it falls through to the success message.
                    if (topNumber == int.MaxValue)
                    {
                        int channelID = dalQuote.GetChannelID(siteID, id);
                        // If pinned quotes exist in the channel, the new one goes right after the
                        // highest. For example, with 1, 2 and 3 pinned it gets 4.
                        if (dalQuote.ExistsTopNumber(siteID, channelID, 2000000000))
                        {
                            int maxTopNumber = dalQuote.GetMaxTopNumber(siteID, channelID, 2000000000);
                            // 2000000000 is the highest allowed pinned number, so a channel whose
                            // maximum has reached it cannot take another pin. max + 1 therefore
                            // never reaches int.MaxValue, which would mean unpinned.
                            if (maxTopNumber == 2000000000)
                            {
                                message = "站点置顶序号已满,不能再添加置顶";
                                return false;
                            }
                            dalQuote.UpdateTopNumber(siteID, id, maxTopNumber + 1);
                        }
                        else
                        {
                            // The first pinned quote in a channel gets position 1.
                            dalQuote.UpdateTopNumber(siteID, id, 1);
                        }
                    }
                    message = "操作成功";
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Unpins one quote and closes the gap it leaves, so that the channel's pinned numbers stay
        /// contiguous. An unpinned quote is left untouched and the call still succeeds, which the
        /// delete methods rely on.
        /// </summary>
        public static bool CancelQuoteTopNumber(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            // The random transactionID ties this DAL instance to the transaction opened by Utilty under
            // the same ID.
            int transactionID = Random.Next(1, int.MaxValue);
            // The lock is taken before the top number is read, so the value read here is still
            // current when the transaction shifts the other quotes.
            lock (_setQuoteTopNumberLock)
            {
                try
                {
                    DAL.Quote dalQuote = new DAL.Quote(transactionID);
                    int topNumber = dalQuote.GetTopNumber(siteID, id);
                    // Only pinned quotes (at most 2000000000) need work. For an unpinned quote no
                    // transaction is opened and the method just reports success.
                    if (topNumber <= 2000000000)
                    {
                        int channelID = dalQuote.GetChannelID(siteID, id);
                        DAL.Utilty.BeginTransaction(siteID, transactionID);

                        // The quote is moved to int.MaxValue first, so it falls outside the range
                        // that the maximum lookup and the shift below work on.
                        dalQuote.UpdateTopNumber(siteID, id, int.MaxValue);
                        if (dalQuote.ExistsTopNumber(siteID, channelID, 2000000000))
                        {
                            // The numbers from the one just after the freed slot up to the current
                            // maximum are passed to the shift. For example, with 1 to 5 pinned and
                            // 3 cancelled, quotes 4 and 5 become 3 and 4.
                            dalQuote.DecTopNumber(siteID, channelID, topNumber + 1, dalQuote.GetMaxTopNumber(siteID, channelID, 2000000000));
                        }
                        DAL.Utilty.CommitTransaction(siteID, transactionID);
                    }
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    // Rollback undoes the unpin and the shift together, so a failure cannot leave
                    // a quote unpinned with the gap still open.
                    DAL.Utilty.RollbackTransaction(siteID, transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// The batch form unpins several quotes in one transaction, so either all of them are
        /// unpinned and renumbered or none are.
        /// </summary>
        public static bool CancelQuoteTopNumber(ref string message, int siteID, int[] ids)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            // A null array is rejected, while an empty array runs through with nothing to change
            // and reports success.
            if (ids == null)
            {
                message = "请先选择要取消置顶的引用";
                return false;
            }
            int transactionID = Random.Next(1, int.MaxValue);
            lock (_setQuoteTopNumberLock)
            {
                try
                {
                    DAL.Quote dalQuote = new DAL.Quote(transactionID);
                    DAL.Utilty.BeginTransaction(siteID, transactionID);
                    int id;
                    int topNumber, channelID;
                    for (int n = 0; n < ids.Length; n++)
                    {
                        id = ids[n];
                        topNumber = dalQuote.GetTopNumber(siteID, id);
                        // Each quote's number is read again after the earlier shifts in this same
                        // transaction, so the gaps close correctly one after another. For example,
                        // with 1 to 4 pinned and ids for 2 and 4: unpinning 2 turns 3 and 4 into 2
                        // and 3, and the second ID is then read as 3 and unpinned. A repeated ID
                        // reads as int.MaxValue the second time and is skipped.
                        if (topNumber <= 2000000000)
                        {
                            channelID = dalQuote.GetChannelID(siteID, id);
                            dalQuote.UpdateTopNumber(siteID, id, int.MaxValue);
                            if (dalQuote.ExistsTopNumber(siteID, channelID, 2000000000))
                            {
                                dalQuote.DecTopNumber(siteID, channelID, topNumber + 1, dalQuote.GetMaxTopNumber(siteID, channelID, 2000000000));
                            }
                        }
                    }
                    DAL.Utilty.CommitTransaction(siteID, transactionID);
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    DAL.Utilty.RollbackTransaction(siteID, transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Moves a pinned quote one place toward the end of the pinned list by swapping numbers
        /// with the quote just behind it. An unpinned quote is ignored and the call reports
        /// success.
        /// </summary>
        public static bool IncQuoteTopNumber(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            int transactionID = Random.Next(1, int.MaxValue);
            lock (_setQuoteTopNumberLock)
            {
                try
                {
                    DAL.Quote dalQuote = new DAL.Quote(transactionID);
                    // The current position is read under the lock so that the neighbour found
                    // below is the one actually next to it.
                    int topNumber = dalQuote.GetTopNumber(siteID, id);
                    if (topNumber <= 2000000000)
                    {
                        int channelID = dalQuote.GetChannelID(siteID, id);
                        if (dalQuote.ExistsTopNumber(siteID, channelID, 2000000000))
                        {
                            int maxTopNumber = dalQuote.GetMaxTopNumber(siteID, channelID, 2000000000);
                            // A quote already holding the highest pinned number cannot move
                            // further back, so the call fails with the "already last" message.
                            if (topNumber == maxTopNumber)
                            {
                                message = "已经到达最后面";
                                return false;
                            }
                            // The neighbour at topNumber + 1 is looked up and lowered, and then
                            // this quote is raised, inside one transaction. For example, if this
                            // quote is at 2 and the quote at 3 exists, afterwards the neighbour is
                            // at 2 and this quote is at 3.
                            DAL.Utilty.BeginTransaction(siteID, transactionID);
                            dalQuote.DecTopNumber(siteID, dalQuote.GetID(siteID, channelID, topNumber + 1));
                            dalQuote.IncTopNumber(siteID, id);
                            DAL.Utilty.CommitTransaction(siteID, transactionID);
                        }
                    }
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    DAL.Utilty.RollbackTransaction(siteID, transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Moves a pinned quote one place toward the front of the pinned list by swapping with the
        /// quote just before it.
        /// </summary>
        public static bool DecQuoteTopNumber(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            int transactionID = Random.Next(1, int.MaxValue);
            lock (_setQuoteTopNumberLock)
            {
                try
                {
                    DAL.Quote dalQuote = new DAL.Quote(transactionID);
                    int topNumber = dalQuote.GetTopNumber(siteID, id);
                    // Position 1 is checked first, so a quote already at the front fails with the
                    // "already first" message. An unpinned quote passes this check and is skipped
                    // by the pinned test below.
                    if (topNumber == 1)
                    {
                        message = "已经到达最前面";
                        return false;
                    }
                    if (topNumber <= 2000000000)
                    {
                        DAL.Utilty.BeginTransaction(siteID, transactionID);
                        // The quote at topNumber - 1 in the same channel is raised and this one is
                        // lowered. For example, this quote at 3 becomes 2, and the one at 2
                        // becomes 3.
                        dalQuote.IncTopNumber(siteID, dalQuote.GetID(siteID, dalQuote.GetChannelID(siteID, id), topNumber - 1));
                        dalQuote.DecTopNumber(siteID, id);
                        DAL.Utilty.CommitTransaction(siteID, transactionID);
                    }
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    DAL.Utilty.RollbackTransaction(siteID, transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Updates an existing quote with the same field checks and URL placeholder conversion that
        /// AddQuote uses. It then chooses the review state from the channel's review setting and
        /// the quote's current passed and deleted flags.
        /// </summary>
        public static bool UpdateQuote(ref string message, int siteID, int id, string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string url, string wapUrl, DateTime updateDate, string source, string author, string summary, string imageUrl, string tags, int updateAccountID, string updateAccountName)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (title == null)
                {
                    message = "标题不能为空";
                    return false;
                }
                title = title.Trim();
                if (title == "")
                {
                    message = "标题不能为空";
                    return false;
                }
                if (title.Length > 50)
                {
                    message = "标题不能超过50个字符";
                    return false;
                }
                if (titleStyle!=null)
                {
                    titleStyle = titleStyle.Trim();
                    if (titleStyle.Length > 50)
                    {
                        message = "标题样式不能超过50个字符";
                        return false;
                    }
                }
                if (source != null)
                {
                    source = source.Trim();
                    if (source.Length > 50)
                    {
                        message = "来源不能超过50个字符";
                        return false;
                    }
                }
                if (summary!=null && summary.Length>255)
                {
                    message = "摘要不能超过255个字符";
                    return false;
                }
                if (url==null)
                {
                    message = "跳转网址不能为空";
                    return false;
                }
                url = url.Trim();
                if (url == "")
                {
                    message = "跳转网址不能为空";
                    return false;
                }
                if (url.Length > 255)
                {
                    message = "跳转网址不能超过255个字符";
                    return false;
                }
                if (wapUrl == null)
                {
                    message = "WAP跳转网址不能为空";
                    return false;
                }
                wapUrl = wapUrl.Trim();
                if (wapUrl == "")
                {
                    message = "WAP跳转网址不能为空";
                    return false;
                }
                if (wapUrl.Length > 255)
                {
                    message = "WAP跳转网址不能超过255个字符";
                    return false;
                }
                if (imageUrl != null)
                {
                    imageUrl = imageUrl.Trim();
                    if (imageUrl.Length > 150)
                    {
                        message = "封面图片地址不能超过255个字符";
                        return false;
                    }
                }
                if (tags != null)
                {
                    tags = tags.Trim();
                    if (tags.Length > 100)
                    {
                        message = "标签不能超过100个字符";
                        return false;
                    }
                }
                if (updateAccountName == null)
                {
                    message = "编辑姓名不能为空";
                    return false;
                }
                updateAccountName = updateAccountName.Trim();
                if (updateAccountName == "")
                {
                    message = "编辑姓名不能为空";
                    return false;
                }
                if (updateAccountName.Length > 50)
                {
                    message = "编辑姓名不能超过50个字符";
                    return false;
                }

                DAL.Quote dalQuote = new DAL.Quote();
                // The stored row supplies the channel and the current title and status. This path
                // does not look up a pin or a transaction.
                DataRow drQuote = dalQuote.GetSimpleRow(siteID, id);
                int channelID = System.Convert.ToInt32(drQuote["ChannelID"]);

                // The duplicate check runs only when the title really changes, so saving a quote
                // with its own unchanged title is not reported as a clash with itself.
                if (title != drQuote["Title"].ToString())
                {
                    if (dalQuote.Exists(siteID, channelID, title))
                    {
                        message = "标题 " + title + " 已存在";
                        return false;
                    }
                }

                int[] siteIDs = null;
                string[] urls = null;
                string[] wapUrls = null;
                DataTable[] dtFileServers = null;
                int serverType = 0;
                string rootPath = null;
                string serverUrl = null;
                // Same conversion as in AddQuote: the site and file-server data are loaded when
                // either URL still lacks a placeholder, and each URL is matched independently
                // against them.
                if (((url.StartsWith("{$site") == false) && (url.StartsWith("{$file") == false)) || ((wapUrl.StartsWith("{$site") == false) && (wapUrl.StartsWith("{$file") == false)))
                {
                    CMS.DAL.Site dalSite = new CMS.DAL.Site();
                    FileServer.DAL.Server dalFileServer = new FileServer.DAL.Server();
                    siteIDs = dalSite.GetIDs(siteID);
                    urls = new string[siteIDs.Length];
                    wapUrls = new string[siteIDs.Length];
                    dtFileServers = new DataTable[siteIDs.Length];
                    for (int n = 0; n < siteIDs.Length; n++)
                    {
                        urls[n] = dalSite.GetUrl(siteIDs[n]);
                        wapUrls[n] = dalSite.GetWapUrl(siteIDs[n]);
                        dtFileServers[n] = dalFileServer.GetTop(siteIDs[n], 0);
                    }
                }
                // The normal URL is matched in the same order as in AddQuote: last file-server row
                // first, site or WAP prefix by row type, then the site-root-relative path or the
                // server's own Url.
                if ((url.StartsWith("{$site") == false) && (url.StartsWith("{$file") == false))
                {
                    for (int n = 0; n < siteIDs.Length; n++)
                    {
                        for (int m = (dtFileServers[n].Rows.Count - 1); m > -1; m--)
                        {
                            serverType = System.Convert.ToInt32(dtFileServers[n].Rows[m]["Type"]);
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (url.StartsWith(urls[n]) && ((wapUrls[n].Length <= urls[n].Length) || (url.StartsWith(wapUrls[n]) == false)))
                                {
                                    url = "{$site" + siteIDs[n] + "}" + url.Substring(urls[n].Length);
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                if (url.StartsWith(wapUrls[n]) && ((urls[n].Length <= wapUrls[n].Length) || (url.StartsWith(urls[n]) == false)))
                                {
                                    url = "{$site" + siteIDs[n] + "}" + url.Substring(wapUrls[n].Length);
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dtFileServers[n].Rows[m]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                rootPath = dtFileServers[n].Rows[m]["RootPath"].ToString();
                                if (url.StartsWith(urls[n] + rootPath))
                                {
                                    url = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + url.Substring(urls[n].Length + rootPath.Length);
                                    break;
                                }
                            }
                            else if (url.StartsWith(serverUrl = dtFileServers[n].Rows[m]["Url"].ToString()))
                            {
                                url = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + url.Substring(serverUrl.Length);
                                break;
                            }
                        }
                        if (url.StartsWith("{$site") || url.StartsWith("{$file"))
                        {
                            break;
                        }
                    }
                }
                // The WAP URL gets the same matching, and the first site that yields a placeholder
                // ends the outer loop.
                if ((wapUrl.StartsWith("{$site") == false) && (wapUrl.StartsWith("{$file") == false))
                {
                    for (int n = 0; n < siteIDs.Length; n++)
                    {
                        for (int m = (dtFileServers[n].Rows.Count - 1); m > -1; m--)
                        {
                            serverType = System.Convert.ToInt32(dtFileServers[n].Rows[m]["Type"]);
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (wapUrl.StartsWith(urls[n]) && ((wapUrls[n].Length <= urls[n].Length) || (wapUrl.StartsWith(wapUrls[n]) == false)))
                                {
                                    wapUrl = "{$site" + siteIDs[n] + "}" + wapUrl.Substring(urls[n].Length);
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                if (wapUrl.StartsWith(wapUrls[n]) && ((urls[n].Length <= wapUrls[n].Length) || (wapUrl.StartsWith(urls[n]) == false)))
                                {
                                    wapUrl = "{$site" + siteIDs[n] + "}" + wapUrl.Substring(wapUrls[n].Length);
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dtFileServers[n].Rows[m]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                rootPath = dtFileServers[n].Rows[m]["RootPath"].ToString();
                                if (wapUrl.StartsWith(urls[n] + rootPath))
                                {
                                    wapUrl = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + wapUrl.Substring(urls[n].Length + rootPath.Length);
                                    break;
                                }
                            }
                            else if (wapUrl.StartsWith(serverUrl = dtFileServers[n].Rows[m]["Url"].ToString()))
                            {
                                wapUrl = "{$file" + siteIDs[n] + "-" + dtFileServers[n].Rows[m]["ID"].ToString() + "}" + wapUrl.Substring(serverUrl.Length);
                                break;
                            }
                        }
                        if (wapUrl.StartsWith("{$site") || wapUrl.StartsWith("{$file"))
                        {
                            break;
                        }
                    }
                }

                CMS.DAL.Channel dalChannel = new CMS.DAL.Channel();
                bool channelIsCheck = dalChannel.GetIsCheck(siteID, channelID);
                // The current passed and deleted flags are read from the row loaded above, before
                // the update overwrites anything.
                bool isPassed = Convert.ToBool(drQuote["IsPassed"]);
                bool isDeleted = Convert.ToBool(drQuote["IsDeleted"]);

                // The first branch covers a channel that requires review, or a quote that has not
                // passed yet. Only a passed quote in a channel without review takes the final
                // branch.
                if (channelIsCheck || (isPassed == false))
                {
                    // Both sub-branches write the same flags. A passed and deleted quote gets a
                    // plain saved message, while a passed, not-deleted quote is told it has gone
                    // back to the review queue.
                    if (isPassed)
                    {
                        if (isDeleted)
                        {
                            dalQuote.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, false, false, false, updateAccountID, updateAccountName);
                            message = "保存成功";
                        }
                        else
                        {
                            dalQuote.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, false, false, false, updateAccountID, updateAccountName);
                            message = "保存成功,已转到审核站,处于待审核状态";
                        }
                    }
                    else
                    {
                        // A quote that has not passed is saved with the first status flag set and
                        // the others cleared, and gets the plain saved message.
                        dalQuote.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, true, false, false, updateAccountID, updateAccountName);
                        message = "保存成功";
                    }
                }
                else
                {
                    // A passed quote in a channel without review is saved with the first two
                    // status flags set.
                    dalQuote.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, true, true, false, updateAccountID, updateAccountName);
                    message = "保存成功";
                }
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Moves one quote to another channel inside a transaction. If the channel really changes,
        /// the quote is unpinned first so that the old channel's pinned numbers stay contiguous.
        /// </summary>
        public static bool MoveQuote(ref string message, int siteID, int id, int channelID)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            int transactionID = Random.Next(1, int.MaxValue);
            try
            {
                DAL.Quote dalQuote = new DAL.Quote(transactionID);
                // The old channel is read before the transaction opens. It is needed to find and
                // renumber the pinned list the quote is leaving.
                int oldChannelID = dalQuote.GetChannelID(siteID, id);
                DAL.Utilty.BeginTransaction(siteID, transactionID);
                // Moving within the same channel keeps the pin untouched, but the channel update
                // below still runs.
                if (oldChannelID != channelID)
                {
                    // Here the lock is taken after the transaction has begun, and it covers only
                    // the unpin and renumber steps.
                    lock (_setQuoteTopNumberLock)
                    {
                        int topNumber = dalQuote.GetTopNumber(siteID, id);
                        if (topNumber <= 2000000000)
                        {
                            dalQuote.UpdateTopNumber(siteID, id, int.MaxValue);
                            if (dalQuote.ExistsTopNumber(siteID, oldChannelID, 2000000000))
                            {
                                // This uses the same gap closing as CancelQuoteTopNumber, applied
                                // to the old channel. The quote keeps no pin in its new channel.
                                dalQuote.DecTopNumber(siteID, oldChannelID, topNumber + 1, dalQuote.GetMaxTopNumber(siteID, oldChannelID, 2000000000));
                            }
                        }
                    }
                }
                // The channel change and any unpinning commit together, or roll back together in
                // the catch.
                dalQuote.Update(siteID, id, channelID);
                DAL.Utilty.CommitTransaction(siteID, transactionID);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                DAL.Utilty.RollbackTransaction(siteID, transactionID);
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch move in one transaction. Each quote leaving a different channel is unpinned there
        /// first, and then every ID is assigned to the target channel in a single update.
        /// </summary>
        public static bool MoveQuote(ref string message, int siteID, int[] ids, int channelID)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            int transactionID = Random.Next(1, int.MaxValue);
            try
            {
                if (ids == null)
                {
                    message = "请先选择要移动的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote(transactionID);
                DAL.Utilty.BeginTransaction(siteID, transactionID);
                int id;
                int topNumber, oldChannelID;
                for (int n = 0; n < ids.Length; n++)
                {
                    id = ids[n];
                    oldChannelID = dalQuote.GetChannelID(siteID, id);
                    // Quotes already in the target channel keep their pins. Each of the others is
                    // unpinned in its own old channel, with the numbers read again after earlier
                    // shifts, as in the batch cancel.
                    if (oldChannelID != channelID)
                    {
                        lock (_setQuoteTopNumberLock)
                        {
                            topNumber = dalQuote.GetTopNumber(siteID, id);
                            if (topNumber <= 2000000000)
                            {
                                dalQuote.UpdateTopNumber(siteID, id, int.MaxValue);
                                if (dalQuote.ExistsTopNumber(siteID, oldChannelID, 2000000000))
                                {
                                    dalQuote.DecTopNumber(siteID, oldChannelID, topNumber + 1, dalQuote.GetMaxTopNumber(siteID, oldChannelID, 2000000000));
                                }
                            }
                        }
                    }
                }
                // The channel is updated for the whole array, including IDs that were already in
                // the target channel.
                dalQuote.Update(siteID, ids, channelID);
                DAL.Utilty.CommitTransaction(siteID, transactionID);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                DAL.Utilty.RollbackTransaction(siteID, transactionID);
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Copies one quote into another site and channel as a new, unpinned record. The stored
        /// URLs are carried over as they are, placeholders included.
        /// </summary>
        public static bool EliteQuote(ref string message, int siteID, int id, int toSiteID, int toChannelID, int createAccountID, string createAccountName)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                CMS.DAL.Channel dalChannel = new CMS.DAL.Channel();
                DAL.Quote dalQuote = new DAL.Quote();
                // The source row is read from the original site. A missing row or a missing column
                // surfaces as an exception and becomes a false return.
                DataRow drQuote = dalQuote.GetSimpleRow(siteID, id);
                // The duplicate check is made against the target channel, not the source, so a
                // copy into a different channel passes even if the title exists at the source.
                if (dalQuote.Exists(toSiteID, toChannelID, drQuote["Title"].ToString()))
                {
                    message = "标题 " + drQuote["Title"].ToString() + " 已存在";
                    return false;
                }
                // The review requirement is read using the target site together with the target
                // channel. A channel that requires review makes the copy pending, and one that
                // does not makes it pass directly.
                bool toIsChecked = !dalChannel.GetIsCheck(toSiteID, toChannelID);
                // The copy gets the current time as its create and update times, int.MaxValue as
                // unpinned, both review flags from the target channel, and the given account as
                // creator and updater.
                dalQuote.Add(toSiteID, toChannelID, drQuote["Title"].ToString(), drQuote["TitleStyle"].ToString(), Convert.ToBool(drQuote["IsImage"]), Convert.ToBool(drQuote["IsMedia"]), Convert.ToBool(drQuote["IsOther"]), drQuote["Url"].ToString(), drQuote["WapUrl"].ToString(), new DateTime(System.DateTime.Now), new DateTime(System.DateTime.Now), drQuote["Source"].ToString(), drQuote["Author"].ToString(), drQuote["Summary"].ToString(), drQuote["ImageUrl"].ToString(), drQuote["Tags"].ToString(), int.MaxValue, false, toIsChecked, toIsChecked, false, null, createAccountID, createAccountName, createAccountID, createAccountName);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch copy. A title that already exists in the target channel is skipped and reported,
        /// while the other quotes are still copied.
        /// </summary>
        public static bool EliteQuote(ref string message, int siteID, int[] ids, int toSiteID, int toChannelID, int createAccountID, string createAccountName)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = "请先选择要引用的对象";
                    return false;
                }
                CMS.DAL.Channel dalChannel = new CMS.DAL.Channel();
                DAL.Quote dalQuote = new DAL.Quote();
                DataRow drQuote;
                bool toIsChecked;
                for (int n = 0; n < ids.Length; n++)
                {
                    drQuote = dalQuote.GetSimpleRow(siteID, ids[n]);
                    // A duplicate does not stop the loop. Its title is added to the message and
                    // the next ID is processed.
                    if (dalQuote.Exists(toSiteID, toChannelID, drQuote["Title"].ToString()))
                    {
                        // Messages after the first one are joined with an HTML line break, so the
                        // combined text is meant for display in a page.
                        if (string.IsNullOrEmpty(message))
                        {
                            message = message + "标题 " + drQuote["Title"].ToString() + " 已存在";
                        }
                        else
                        {
                            message = message + "<br/>标题 " + drQuote["Title"].ToString() + " 已存在";
                        }
                        continue;
                    }
                    // The target channel's review setting is read again for each copy. It is the
                    // same for every item because the target site and channel do not change.
                    toIsChecked = !dalChannel.GetIsCheck(toSiteID, toChannelID);
                    dalQuote.Add(toSiteID, toChannelID, drQuote["Title"].ToString(), drQuote["TitleStyle"].ToString(), Convert.ToBool(drQuote["IsImage"]), Convert.ToBool(drQuote["IsMedia"]), Convert.ToBool(drQuote["IsOther"]), drQuote["Url"].ToString(), drQuote["WapUrl"].ToString(), new DateTime(System.DateTime.Now), new DateTime(System.DateTime.Now), drQuote["Source"].ToString(), drQuote["Author"].ToString(), drQuote["Summary"].ToString(), drQuote["ImageUrl"].ToString(), drQuote["Tags"].ToString(), int.MaxValue, false, toIsChecked, toIsChecked, false, null, createAccountID, createAccountName, createAccountID, createAccountName);
                }
                // Any duplicate leaves the method returning false, even though the quotes that
                // were not duplicates have been copied. Success is reported only when nothing was
                // skipped.
                if (string.IsNullOrEmpty(message))
                {
                    message = "操作成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Approves a quote in two separate DAL writes: it is marked as checked, then as passed
        /// with no rejection reason. There is no transaction, so a failure between the two calls
        /// can leave only the first applied.
        /// </summary>
        public static bool PassQuote(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsChecked(siteID, id, true);
                dalQuote.UpdateIsPassed(siteID, id, true, null);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch approval. The same two writes are applied to the whole ID array at once.
        /// </summary>
        public static bool PassQuote(ref string message, int siteID, int[] ids)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = "请先选择要审核的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsChecked(siteID, ids, true);
                dalQuote.UpdateIsPassed(siteID, ids, true, null);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Rejects a quote by marking it checked and not passed, and stores the reason given.
        /// Unlike approval, this method has no publishing guard and runs while pages are being
        /// published.
        /// </summary>
        public static bool UnPassQuote(ref string message, int siteID, int id, string noPassedReason)
        {
            try
            {
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsChecked(siteID, id, true);
                // The rejection reason is stored together with the not-passed flag. Approval
                // passes null in the same position.
                dalQuote.UpdateIsPassed(siteID, id, false, noPassedReason);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch rejection. Every ID gets the same reason. A null array fails with a message, while
        /// an empty one reports success.
        /// </summary>
        public static bool UnPassQuote(ref string message, int siteID, int[] ids, string noPassedReason)
        {
            try
            {
                if (ids == null)
                {
                    message = "请先选择要退稿的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsChecked(siteID, ids, true);
                dalQuote.UpdateIsPassed(siteID, ids, false, noPassedReason);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a quote back for review by clearing its checked flag only. Its passed flag is left
        /// as it is.
        /// </summary>
        public static bool ReCheckQuote(ref string message, int siteID, int id)
        {
            try
            {
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsChecked(siteID, id, false);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch resubmission for review. Like the single form, it has no publishing guard.
        /// </summary>
        public static bool ReCheckQuote(ref string message, int siteID, int[] ids)
        {
            try
            {
                if (ids == null)
                {
                    message = "请先选择要提交的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsChecked(siteID, ids, false);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Moves a quote to the recycle bin by setting its deleted flag, after first unpinning it
        /// so that the channel's pinned numbers stay contiguous.
        /// </summary>
        public static bool DeletedQuote(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                DAL.Quote dalQuote = new DAL.Quote();
                // Deletion goes ahead only if the unpin succeeds. An unpinned quote also counts as
                // success. On failure, the message set by the unpin call is kept and returned.
                if (CancelQuoteTopNumber(ref message, siteID, id))
                {
                    dalQuote.UpdateIsDeleted(siteID, id, true);
                    message = "删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch recycle: every quote is unpinned in one transaction, and the whole array is then
        /// flagged as deleted.
        /// </summary>
        public static bool DeletedQuote(ref string message, int siteID, int[] ids)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = "请先选择要放入回收站的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote();
                // If the batch unpin fails, it has already rolled back, and no quote is flagged as
                // deleted.
                if (CancelQuoteTopNumber(ref message, siteID, ids))
                {
                    dalQuote.UpdateIsDeleted(siteID, ids, true);
                    message = "删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Restores a quote from the recycle bin by clearing its deleted flag. Its pin was removed
        /// when it was recycled and is not restored, so it comes back unpinned.
        /// </summary>
        public static bool UnDeletedQuote(ref string message, int siteID, int id)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsDeleted(siteID, id, false);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch restore: the deleted flag is cleared for the whole array in one call.
        /// </summary>
        public static bool UnDeletedQuote(ref string message, int siteID, int[] ids)
        {
            if (CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = "请先选择要还原的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote();
                dalQuote.UpdateIsDeleted(siteID, ids, false);
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Permanently deletes a quote after unpinning it. This method has no publishing guard of
        /// its own, but the unpin call has one, so deletion still fails while publishing is in
        /// progress.
        /// </summary>
        public static bool DeleteQuote(ref string message, int siteID, int id)
        {
            try
            {
                DAL.Quote dalQuote = new DAL.Quote();
                // The record is removed only after the pinned numbers have been closed up.
                // Otherwise a gap would be left in the channel's pinned sequence.
                if (CancelQuoteTopNumber(ref message, siteID, id))
                {
                    dalQuote.Delete(siteID, id);
                    message = "删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch permanent delete: unpin all in one transaction, then delete the whole array.
        /// </summary>
        public static bool DeleteQuote(ref string message, int siteID, int[] ids)
        {
            try
            {
                if (ids == null)
                {
                    message = "请先选择要删除的引用";
                    return false;
                }
                DAL.Quote dalQuote = new DAL.Quote();
                // If the unpin fails, no rows are deleted, and its message is returned as it is.
                if (CancelQuoteTopNumber(ref message, siteID, ids))
                {
                    dalQuote.Delete(siteID, ids);
                    message = "删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
